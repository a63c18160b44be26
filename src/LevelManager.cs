/*
 * Keeps one level scene loaded additively beside the scene holding this manager. LoadLevel first
 * unloads the scene named in currentLoadedScene if it is still loaded, then loads the new one
 * additively and polls it each frame to feed the progress dialog. It then records the new name,
 * resets the UI and invokes the callback. UnloadCurrentLevel removes the recorded scene and
 * forgets its name. Loads of "MainMenu" skip the progress dialog entirely.
 */
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
    // Singleton
    public static LevelManager instance;

    [Tooltip("Name der aktuell geladenen Levelszenen (nicht GameManager!)")]
    [SerializeField] private string currentLoadedScene;

    private void Awake()
    {
        // The first instance to wake becomes the singleton; any later one logs an error and
        // destroys only this component.
        if (instance == null) instance = this;
        else
        {
            Debug.LogError("LevelManager darf nur einmal existieren.");
            Destroy(this);
        }
    }

    #region Utility
    /// <summary>
    /// The method is async void, so callers cannot await it; code that must run after the new scene
    /// is ready belongs in onCompleted.
    /// </summary>
    public async void LoadLevel(string sceneName, System.Action onCompleted = null)
    {
        if (sceneName != "MainMenu") Interaction_UI.instance?.ShowProgressDialog(new Interaction { info_text = new InteractionInfo { progressBar = "Szene wird geladen..." } });

        // Alte Sceneladen auslagern
        if (!string.IsNullOrEmpty(currentLoadedScene))
        {
            // Überprüfung ob noch geladen ist
            Scene currentScene = SceneManager.GetSceneByName(currentLoadedScene);
            if (currentScene.isLoaded)
            {
                // Async variante:
                await SceneManager.UnloadSceneAsync(currentLoadedScene);
            }
        }

        // Neue Scene laden
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

        // Unity reports progress from 0 to 1, so it is scaled to a percentage; for example, 0.45
        // becomes 45.
        while (!operation.isDone)
        {
            if (sceneName != "MainMenu") Interaction_UI.instance?.UpdateProgressUI(operation.progress * 100f);
            // Yielding lets the frame continue instead of blocking while the operation runs.
            await Task.Yield();
        }

        // Letzte Szene aktualisieren
        currentLoadedScene = sceneName;

        if (sceneName != "MainMenu")
        {
            Interaction_UI.instance?.UpdateProgressUI(100f);
            if (Interaction_UI.instance != null) await Interaction_UI.instance.HideProgressDialog(true);
        }

        // Runs after the dialog is hidden and before the callback, for every scene including
        // "MainMenu".
        UIManager.Instance.Reset();

        onCompleted?.Invoke();
    }

    public async void UnloadCurrentLevel()
    {
        if (!string.IsNullOrEmpty(currentLoadedScene))
        {
            Scene currentScene = SceneManager.GetSceneByName(currentLoadedScene);
            if (currentScene.isLoaded)
            {
                // Async variante:
                await SceneManager.UnloadSceneAsync(currentScene);
            }
            // The name is cleared even when the scene was already unloaded, so the next LoadLevel
            // skips the unload step.
            currentLoadedScene = null;
        }
    }
    #endregion
}
