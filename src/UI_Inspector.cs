using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Shows the inspection panel, either fullscreen or windowed, and fills its title from the
/// inspected item.
/// </summary>
public class UI_Inspector : MonoBehaviour
{
    [SerializeField]
    private UIDocument Fullscreen;              // Reference to the fullscreen UI document.

    [SerializeField]
    private UIDocument Windowed;                // Reference to the windowed UI document.

    [SerializeField]
    private RenderTexture texture;              // Render texture for display.

    private VisualElement container;            // The container element for UI elements.

    /// <summary>
    /// Holds the most recently awoken instance, so only one is expected to exist in a scene.
    /// </summary>
    public static UI_Inspector instance;        // Singleton instance of UI_Inspector. 

    private void Awake()
    {
        instance = this;  // Set singleton instance to this UI_Inspector.
    }

    /// <summary>
    /// Inspect the selected item and display it in the UI.
    /// </summary>
    /// <param name="windowed">If true, display the UI in a windowed mode; otherwise, display it in fullscreen mode.</param>
    public void Inspect(bool windowed)
    { 

        if (windowed)
        {
            container = StartWindowed();
            Button button = Windowed.rootVisualElement.Q<Button>("Close");

            ShowTitle();
            async void ShowTitle()
            {
                // Waits across frames until Inspector has an item with a name. If a name never
                // arrives, this loop runs forever.
                while (Inspector.Instance.GetItem().name == null)
                {
                    await Task.Yield();
                }

                container.Q<Label>("Title").text = Inspector.Instance.GetItem().name;
                // A handler is added on every Inspect call. Repeated inspections can therefore
                // invoke Close several times per click.
                button.RegisterCallback<ClickEvent>(Close);
            }
        }
        else
        {
            container = StartFullScreen();

            Button button = Fullscreen.rootVisualElement.Q<Button>("Close");

            ShowTitle();
            async void ShowTitle()
            {
                while (Inspector.Instance.GetItem().name == null)
                {
                    await Task.Yield();
                }

                container.Q<Label>("Title").text = Inspector.Instance.GetItem().name;
                button.RegisterCallback<ClickEvent>(Close);
            }
        }
    }

    /// <summary>
    /// Initialize and start the fullscreen UI.
    /// </summary>
    /// <returns>The root visual element of the fullscreen UI.</returns>
    VisualElement StartFullScreen()
    {
        Fullscreen.gameObject.SetActive(true);
        return Fullscreen.rootVisualElement;
    }

    /// <summary>
    /// Initialize and start the windowed UI.
    /// </summary>
    /// <returns>The root visual element of the windowed UI.</returns>
    VisualElement StartWindowed()
    {
        Windowed.gameObject.SetActive(true);
        return Windowed.rootVisualElement;
    }

    /// <summary>
    /// Close the inspection UI and clear the inspection result.
    /// </summary>
    public void Close(ClickEvent ev)
    {
        Fullscreen.gameObject.SetActive(false);
        Windowed.gameObject.SetActive(false);
        // GetInfoLabel and SetInfoLabel throw after this until Inspect is called again.
        container = null;

        Inspector.Instance.Clear();
    }

    /// <summary>
    /// Get the information label of the container.
    /// </summary>
    /// <returns>The information label.</returns>
    public Label GetInfoLabel()
    {
        return container.Q<Label>("Title");
    }

    /// <summary>
    /// Set the text of the information label of the container.
    /// </summary>
    /// <param name="text">The text to set.</param>
    /// <returns>The information label.</returns>
    public Label SetInfoLabel(string text)
    {
        Label label = GetInfoLabel();
        label.text = text;
        return label;
    }
}
