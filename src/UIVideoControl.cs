/*
 * Shows the video settings panel inside the parent's shared container, loads toggles, sliders and
 * dropdowns from VideoManager, and forwards each change straight to VideoManager so it takes
 * effect at once. Dropdown choices come from VideoManager's resolution and quality lists.
 * Disabling empties the container and asks VideoManager to save, so the settings persist when the
 * panel closes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

public class UIVideoControl : MonoBehaviour
{
    [SerializeField]
    private UIDocument parentDocument;
    [SerializeField]
    private UIDocument videoDocument;

    private void OnEnable()
    {
        // Container leeren, damit nicht überlappt
        var container = parentDocument.rootVisualElement.Q<VisualElement>("Container");
        container.Clear();
        container.Add(videoDocument.rootVisualElement);
        
        // VisualElement für das Dokument holen
        var root = videoDocument.rootVisualElement;

        // Referenzen auf Elemente holen (nur einmal pro Element!)
        var fullscreenToggle = root.Q<Toggle>("Fullscreen");
        var vsyncToggle = root.Q<Toggle>("VSync");
        var bloomToggle = root.Q<Toggle>("Bloom");
        var motionBlurToggle = root.Q<Toggle>("MotionBlur");
        var gammaSlider = root.Q<Slider>("Gamma");
        var brightnessSlider = root.Q<Slider>("Brightness");
        var fovSlider = root.Q<Slider>("FOV");

        // Aktuelle Werte aus VideoManager holen und ins UI setzen (ohne Event auszulösen)
        fullscreenToggle.SetValueWithoutNotify(VideoManager.Instance.GetFullscreen());
        vsyncToggle.SetValueWithoutNotify(VideoManager.Instance.GetVSync());
        bloomToggle.SetValueWithoutNotify(VideoManager.Instance.GetBloom());
        motionBlurToggle.SetValueWithoutNotify(VideoManager.Instance.GetMotionBlur());
        brightnessSlider.SetValueWithoutNotify(VideoManager.Instance.GetBrightness());
        gammaSlider.SetValueWithoutNotify(VideoManager.Instance.GetGammaSliderValue());
        fovSlider.SetValueWithoutNotify(VideoManager.Instance.GetFOV());

        // Event-Callbacks: bei Änderung sofort VideoManager aufrufen
        fullscreenToggle.RegisterValueChangedCallback(evt => VideoManager.Instance.SetFullscreen(evt.newValue));
        vsyncToggle.RegisterValueChangedCallback(evt => VideoManager.Instance.SetVSync(evt.newValue));
        bloomToggle.RegisterValueChangedCallback(evt => VideoManager.Instance.SetBloom(evt.newValue));
        motionBlurToggle.RegisterValueChangedCallback(evt => VideoManager.Instance.SetMotionBlur(evt.newValue));
        brightnessSlider.RegisterValueChangedCallback(evt => VideoManager.Instance.SetBrightness(evt.newValue));
        gammaSlider.RegisterValueChangedCallback(evt => VideoManager.Instance.SetGamma(evt.newValue));
        fovSlider.RegisterValueChangedCallback(evt => VideoManager.Instance.SetFOV(evt.newValue));
    
        // Dropdown-Felder finden
        var resolutionDropdown = root.Q<DropdownField>("Resolution");
        var qualityDropdown = root.Q<DropdownField>("Quality");

        // Optionen aus VideoManager setzen
        resolutionDropdown.choices = VideoManager.Instance.Resolutions;
        qualityDropdown.choices = VideoManager.Instance.QualityLevels;

        // Aktuelle Werte setzen (aus VideoManager holen)
        var currentResolution = VideoManager.Instance.GetResolution();
        // A stored resolution absent from the list falls back to the first choice; with an empty
        // list FirstOrDefault yields null.
        resolutionDropdown.SetValueWithoutNotify(resolutionDropdown.choices.Contains(currentResolution) ? currentResolution : resolutionDropdown.choices.FirstOrDefault());

        // An unknown quality gets the same fallback and shows the first entry of QualityLevels.
        var currentQuality = VideoManager.Instance.GetQuality();
        qualityDropdown.SetValueWithoutNotify(qualityDropdown.choices.Contains(currentQuality) ? currentQuality : qualityDropdown.choices.FirstOrDefault());

        // Event-Callbacks: bei Änderung sofort VideoManager aufrufen
        resolutionDropdown.RegisterValueChangedCallback(evt => VideoManager.Instance.SetResolution(evt.newValue));
        qualityDropdown.RegisterValueChangedCallback(evt => VideoManager.Instance.SetQuality(evt.newValue));
    }

    private void OnDisable()
    {
        // Container leeren, damit nicht überlappt
        var container = parentDocument.rootVisualElement.Q<VisualElement>("Container");
        container.Clear();
        // Changes were already sent to VideoManager by the callbacks while the panel was open;
        // this call saves them as the panel closes.
        VideoManager.Instance.SaveVideoSettings();
    }
}
