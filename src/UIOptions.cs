using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Options menu: the Video and Controls buttons switch between the two pages, Back returns to the
/// menu opened before.
/// </summary>
public class UIOptions : MonoBehaviour
{
    [SerializeField] private UIDocument optionsDocument;
    [SerializeField] private GameObject videoPage;
    [SerializeField] private GameObject controlsPage;

    private void OnEnable()
    {
        VisualElement root = optionsDocument.rootVisualElement;
        root.Q<Button>("Video").RegisterCallback<ClickEvent>(evt => ShowPage(videoPage, controlsPage));
        root.Q<Button>("Controls").RegisterCallback<ClickEvent>(evt => ShowPage(controlsPage, videoPage));
        root.Q<Button>("Back").RegisterCallback<ClickEvent>(evt => UIManager.Instance.CloseMenuOpenLast());
    }

    private void ShowPage(GameObject show, GameObject hide)
    {
        // The page being left is hidden first, so it clears the shared container before the other fills it.
        hide.SetActive(false);
        show.SetActive(true);
        AudioManager.Instance.Play(UISoundType.TabSwitch);
    }
}
