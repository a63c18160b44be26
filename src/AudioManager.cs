/*
 * Plays UI sounds by type through one shared AudioSource and keeps five linear mixer volumes,
 * which it applies in decibels and saves to or loads from a binary file. Awake claims the static
 * instance and builds the type-to-clip lookup that Play reads. Start then loads the saved values
 * and applies them through the same public setters, so the stored fields and the mixer stay in
 * step. The save and load delegates must handle the five floats in the same order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance { get; private set; }

    [Header("Mixer")]
    public AudioMixer audioMixer;

    [Header("Audio Sources")]
    public AudioSource UISource;
    public AudioSource MusicSource;
    public AudioSource BackgroundSource;

    [Header("Clips")]
    public SoundEntry[] soundEntries;

    private Dictionary<UISoundType, AudioClip> soundDict;

    [Header("Save/Load")]
    [SerializeField] private FileManager fileManager = new FileManager();

    private float savedMasterVolume = .5f;
    private float savedSFXVolume = .5f;
    private float savedUIVolume = .51f;
    private float savedBackgroundVolume = .51f;
    private float savedMusicVolume = .51f;

    private float lastHoverTime;
    private float hoverCooldown = .07f;

    void Awake()
    {
        // A second AudioManager destroys its own GameObject and returns before it touches Instance
        // or the dictionary, so the first one stays the only instance.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;

        soundDict = new Dictionary<UISoundType, AudioClip>();
        // When two entries share a type, the later entry overwrites the earlier one, so the last
        // matching entry in the array wins.
        foreach (var entry in soundEntries)
            soundDict[entry.type] = entry.clip;
    }

    void Start()
    {
        LoadAudioSettings();
    }

    public void Play(UISoundType type)
    {
        // A type with no entry, or whose entry has no clip, plays nothing; PlayOneShot lets
        // several clips overlap on UISource.
        if (soundDict.TryGetValue(type, out var clip) && clip != null)
            UISource.PlayOneShot(clip);
    }

    public void PlayHover(UISoundType type)
    {
        // Unscaled time keeps the throttle working while timeScale is 0. With the 0.07 s cooldown,
        // hovers at 1.00 and 1.05 play once, and a hover at 1.08 plays again, because only played
        // hovers move lastHoverTime. All types share this one cooldown.
        if (Time.unscaledTime - lastHoverTime < hoverCooldown)
            return; // zu früh, ignorieren

        lastHoverTime = Time.unscaledTime;
        Play(type);
    }

    /// <summary>
    /// Each setter stores the raw value for saving and for the getters, then applies it to the
    /// mixer parameter named by the string.
    /// </summary>
    public void SetMasterVolume(float volume) { savedMasterVolume = volume; SetVolume("MasterVolume", volume); }
    public void SetSFXVolume(float volume) { savedSFXVolume = volume; SetVolume("SFXVolume", volume); }
    public void SetUIVolume(float volume) { savedUIVolume = volume; SetVolume("UIVolume", volume); }
    public void SetBackgroundVolume(float volume) { savedBackgroundVolume = volume; SetVolume("BackgroundVolume", volume); }
    public void SetMusicVolume(float volume) { savedMusicVolume = volume; SetVolume("MusicVolume", volume); }

    private void SetVolume(string exposedParam, float volume)
    {
        // Converts linear volume to decibels: 1 gives 0 dB and 0.5 gives about -6 dB. A volume of
        // 0 is clamped to 0.0001, which gives -80 dB instead of Log10(0).
        float dB = Mathf.Log10(Mathf.Clamp(volume, 0.0001f, 1f)) * 20f;
        audioMixer.SetFloat(exposedParam, dB);
        Debug.Log($"{exposedParam} volume set to {volume} ({dB} dB)");
    }

    // ---------- Async Save/Load ----------
    public async void SaveAudioSettings()
    {
        // The fields are written in this fixed order, and LoadAudioSettings reads them back in the
        // same order, so adding or reordering a volume means changing both delegates.
        await fileManager.SaveAsync(writer =>
        {
            writer.Write(savedMasterVolume);
            writer.Write(savedSFXVolume);
            writer.Write(savedUIVolume);
            writer.Write(savedBackgroundVolume);
            writer.Write(savedMusicVolume);
        });
    }

    public async void LoadAudioSettings()
    {
        // With no file, the field initial values stay and nothing is sent to the mixer, so the
        // mixer keeps its own current values.
        if (!fileManager.Exists)
        {
            Debug.Log("No audio settings file found, using defaults.");
            return;
        }

        await fileManager.LoadAsync(reader =>
        {
            savedMasterVolume = reader.ReadSingle();
            savedSFXVolume = reader.ReadSingle();
            savedUIVolume = reader.ReadSingle();
            savedBackgroundVolume = reader.ReadSingle();
            savedMusicVolume = reader.ReadSingle();

            // Calling the setters reassigns the same fields and also pushes each value to the
            // mixer.
            SetMasterVolume(savedMasterVolume);
            SetSFXVolume(savedSFXVolume);
            SetUIVolume(savedUIVolume);
            SetBackgroundVolume(savedBackgroundVolume);
            SetMusicVolume(savedMusicVolume);
        });

        Debug.Log("Audio settings loaded.");
    }

    /// <summary>
    /// The getters return the last value set or loaded, not a value read back from the mixer.
    /// </summary>
    public float GetSavedMasterVolume() => savedMasterVolume;
    public float GetSavedSFXVolume() => savedSFXVolume;
    public float GetSavedUIVolume() => savedUIVolume;
    public float GetSavedBackgroundVolume() => savedBackgroundVolume;
    public float GetSavedMusicVolume() => savedMusicVolume;
}
