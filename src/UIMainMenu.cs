/*
 * Wires the main menu's five buttons to handlers that close or switch menus through UIManager,
 * play a click sound, and then resume play, load the outdoor scene or quit. Continuing and
 * starting a new game both reactivate the economy and time manager objects.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class UIMainMenu : MonoBehaviour
{
    [SerializeField]
    private UIDocument mainMenuDocument;
    private void OnEnable()
    {
        VisualElement root = mainMenuDocument.rootVisualElement;
        AudioManager audio = AudioManager.Instance;

        // Finde die Buttons im Dokumentbaum
        var continueButton = root.Q<Button>("Continue");
        var newGameButton = root.Q<Button>("NewGame");
        var loadGameButton = root.Q<Button>("LoadGame");
        var optionsButton = root.Q<Button>("Options");
        var exitButton = root.Q<Button>("Exit");

        // Registriere Klick-Events
        continueButton.RegisterCallback<ClickEvent>(OnContinue);
        newGameButton.RegisterCallback<ClickEvent>(OnNewGame);
        loadGameButton.RegisterCallback<ClickEvent>(OnLoadGame);
        optionsButton.RegisterCallback<ClickEvent>(OnOptions);
        exitButton.RegisterCallback<ClickEvent>(OnExit);

        continueButton.Hover();
        newGameButton.Hover();
        loadGameButton.Hover();
        optionsButton.Hover();
        exitButton.Hover();
    }

    private void OnContinue(ClickEvent evt)
    {
        // The menu is closed before the economy and time managers are turned back on, which
        // resumes the running game.
        UIManager.Instance.CloseMenu();
        AudioManager.Instance.Play(UISoundType.ButtonClick);

        // Spiel fortsetzen
        EconomyManager.Instance.gameObject.SetActive(true);
        TimeManager.Instance.gameObject.SetActive(true);
    }

    private void OnNewGame(ClickEvent evt)
    {
        UIManager.Instance.CloseMenu();
        // The scene is loaded by its name as a string, so it must match a scene LevelManager can
        // load.
        LevelManager.instance.LoadLevel("OutdoorsScene");
        AudioManager.Instance.Play(UISoundType.ButtonClick);
        // Spiel fortsetzen
        EconomyManager.Instance.gameObject.SetActive(true);
        TimeManager.Instance.gameObject.SetActive(true);
        
    }

    private void OnLoadGame(ClickEvent evt)
    {
        UIManager.Instance.OpenLoading();
        AudioManager.Instance.Play(UISoundType.ButtonClick);
    }

    private void OnOptions(ClickEvent evt)
    {
        UIManager.Instance.OpenOptions();
        AudioManager.Instance.Play(UISoundType.ButtonClick);
    }

    private void OnExit(ClickEvent evt)
    {
        // The click sound starts before Application.Quit, which the Unity Editor ignores, so in
        // the Editor only the sound plays.
        AudioManager.Instance.Play(UISoundType.ButtonClick);
        Application.Quit();
    }
}
