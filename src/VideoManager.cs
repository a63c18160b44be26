/*
 * Holds display and post-processing settings and applies each one through its setter to Screen,
 * QualitySettings, the main camera or the LiftGammaGain, Bloom and MotionBlur components of the
 * global HDRP volume profile. Awake fills the dropdown lists from the screen's resolutions and the
 * quality names. Start records the current screen state and then loads the saved file, whose
 * values go back through the same setters. SaveVideoSettings and LoadVideoSettings share a fixed
 * field order through FileManager. Instance is assigned in every Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

public class VideoManager : MonoBehaviour
{
    public static VideoManager Instance { get; private set; }

    // Dropdown-Listen
    [field: SerializeField]
    public List<string> Resolutions { get; private set; } = new List<string>();

    [field: SerializeField]
    public List<string> QualityLevels { get; private set; } = new List<string>();

    [Header("Save/Load")]
    [SerializeField] private FileManager fileManager = new FileManager();

    [Header("Global HDRP Volume")]
    [SerializeField] private Volume globalVolume;

    [SerializeField] private float brightness = 0.0f;
    [SerializeField] private float gamma = 0.0f;
    [SerializeField] private float fov = 60.0f;

    [SerializeField] private bool fullscreen;
    [SerializeField] private bool vSync;
    [SerializeField] private bool bloom;
    [SerializeField] private bool motionBlur;
    [SerializeField] private string resolution;
    [SerializeField] private string quality;

    private void Awake()
    {
        Instance = this;

        // Dropdown-Infos füllen
        foreach (var res in Screen.resolutions)
            Resolutions.Add($"{res.width}x{res.height} @{res.refreshRateRatio}Hz");

        QualityLevels.AddRange(QualitySettings.names);

        if (globalVolume == null)
            Debug.LogWarning("VideoManager: Kein globalVolume referenziert.");
    }

    private void Start()
    {
        fullscreen = Screen.fullScreen;
        vSync = QualitySettings.vSyncCount > 0;
        resolution = $"{Screen.currentResolution.width}x{Screen.currentResolution.height} @{Screen.currentResolution.refreshRateRatio}Hz";
        // The current level's index selects its name, matching the QualityLevels entries that
        // SetQuality looks up.
        quality = QualitySettings.names[QualitySettings.GetQualityLevel()];

        LoadVideoSettings();
    }

    // UI Setter

    public void SetFullscreen(bool value)
    {
        fullscreen = value;
        Screen.fullScreen = value;
    }

    public void SetVSync(bool value)
    {
        vSync = value;
        QualitySettings.vSyncCount = value ? 1 : 0;
    }

    public void SetResolution(string resString)
    {
        // An unchanged string applies nothing, which is why LoadVideoSettings keeps the loaded
        // value apart from this field.
        if (resolution == resString) return;
        resolution = resString;

        // Example: "1920x1080 @60Hz" splits into "1920", "1080 " and "60Hz"; cutting the second at
        // 'H' and trimming gives 1080. The refresh part is not used.
        string[] parts = resString.Split(new[] { 'x', '@' });
        if (parts.Length >= 2 &&
            int.TryParse(parts[0], out int width) &&
            int.TryParse(parts[1].Split('H')[0].Trim(), out int height))
        {
            // If parsing fails, the field keeps the new string but the screen stays as it was.
            Screen.SetResolution(width, height, fullscreen);
        }
    }

    public void SetQuality(string q)
    {
        quality = q;
        // An unknown name still becomes the stored quality but leaves the level unchanged.
        int index = QualityLevels.IndexOf(q);
        if (index >= 0)
            QualitySettings.SetQualityLevel(index);
        // A quality level brings its own VSync count, so the chosen VSync is applied again.
        QualitySettings.vSyncCount = vSync ? 1 : 0;
    }

    public void SetFOV(float value)
    {
        fov = value;
        if (Camera.main != null)
            Camera.main.fieldOfView = value;
    }

    public void SetBrightness(float sliderValue)
    {
        brightness = sliderValue;

        if (TryGet<LiftGammaGain>(out var lgg))
        {
            var current = lgg.gain.value;
            // Only the w component of the gain vector takes the slider value; x, y and z stay as
            // they were.
            current.w = brightness;
            lgg.gain.Override(current);
        }
    }

    public void SetGamma(float sliderValue)
    {
        gamma = sliderValue;

        if (TryGet<LiftGammaGain>(out var lgg))
        {
            var current = lgg.gamma.value;
            current.w = gamma;
            lgg.gamma.Override(current);
        }
    }

    public void SetBloom(bool value)
    {
        bloom = value;

        if (TryGet<Bloom>(out var bloomEffect))
        {
            bloomEffect.active = value;
        }
    }

    public void SetMotionBlur(bool value)
    {
        motionBlur = value;

        if (TryGet<MotionBlur>(out var mb))
        {
            mb.active = value;
        }
    }

    // Hilfsmethode für HDRP Volume Components
    private bool TryGet<T>(out T component) where T : VolumeComponent
    {
        // The out value must be set on every path; false means no volume, no profile or no such
        // component, and the setters then only store the field.
        component = null;
        return globalVolume != null &&
               globalVolume.profile != null &&
               globalVolume.profile.TryGet(out component);
    }

    // Save / Load

    public async void SaveVideoSettings()
    {
        // LoadVideoSettings reads in exactly this order, so a new field must be added to both, and
        // older files would then be read wrongly.
        await fileManager.SaveAsync(writer =>
        {
            // Schreibe die Felder in der ‚festgelegten’ Reihenfolge:
            writer.Write(fullscreen);
            writer.Write(vSync);
            writer.Write(bloom);
            writer.Write(motionBlur);
            writer.Write(brightness);
            writer.Write(gamma);
            writer.Write(fov);
            // Null strings are written as empty, since BinaryWriter cannot write a null string.
            writer.Write(resolution ?? "");
            writer.Write(quality ?? "");
        });

        Debug.Log("Video settings saved.");
    }

    public async void LoadVideoSettings()
    {
        if (!fileManager.Exists)
        {
            Debug.Log("No video settings file found, using defaults.");
            return;
        }

        // Im Hintergrund laden
        string loadedResolution = resolution;
        // The result of LoadAsync is ignored; without a file the setters below reapply the current
        // fields.
        await fileManager.LoadAsync(reader =>
        {
            // Exakt in derselben Reihenfolge wie beim Schreiben:
            fullscreen = reader.ReadBoolean();
            vSync = reader.ReadBoolean();
            bloom = reader.ReadBoolean();
            motionBlur = reader.ReadBoolean();
            brightness = reader.ReadSingle();
            gamma = reader.ReadSingle();
            fov = reader.ReadSingle();
            loadedResolution = reader.ReadString();
            quality = reader.ReadString();
        });

        // Einstellungen anwenden
        SetFullscreen(fullscreen);
        SetVSync(vSync);
        SetBloom(bloom);
        SetMotionBlur(motionBlur);
        SetBrightness(brightness);
        SetGamma(gamma);
        SetFOV(fov);
        SetResolution(loadedResolution);
        SetQuality(quality);
    }

    // Getter / Setter Hilfsmethoden

    public bool GetFullscreen() => fullscreen;
    public bool GetVSync() => vSync;
    public bool GetBloom() => bloom;
    public bool GetMotionBlur() => motionBlur;
    public float GetBrightness() => brightness;
    public float GetGamma() => gamma;
    public float GetFOV() => fov;
    public string GetResolution() => resolution;
    public string GetQuality() => quality;

    /// <summary>
    /// Returns the same value as GetGamma.
    /// </summary>
    public float GetGammaSliderValue() => gamma;
}
