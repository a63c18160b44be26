// Stand-in for Unity's AudioClip (a buffer of interleaved PCM samples), AudioSource (playback timed on AudioSettings.dspTime, no sound output), AudioRolloffMode, AudioListener, AudioLowPassFilter and AudioSettings (engine stand-in written for this project, not Unity's code).
using System;
using UnityEngine.Audio;

namespace UnityEngine;

public sealed class AudioClip : Object
{
    float[] data;

    public int samples { get; private set; }
    public int channels { get; private set; }
    public int frequency { get; private set; }
    public float length => (float)samples / frequency;

    AudioClip() { }

    public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        => new() { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

    // offsetSamples counts sample frames; the data is interleaved by channel. Reading or writing past the end wraps to the start.
    public bool SetData(float[] data, int offsetSamples)
    {
        for (int i = 0; i < Math.Min(data.Length, this.data.Length); i++) this.data[(offsetSamples * channels + i) % this.data.Length] = data[i];
        return true;
    }

    public bool GetData(float[] data, int offsetSamples)
    {
        for (int i = 0; i < data.Length; i++) data[i] = this.data[(offsetSamples * channels + i) % this.data.Length];
        return true;
    }
}

public enum AudioRolloffMode { Logarithmic, Linear, Custom }

public class AudioSource : Behaviour
{
    AudioClip m_Clip;
    float m_Volume = 1f;
    public float pitch = 1f, spatialBlend, minDistance = 1f, maxDistance = 500f, dopplerLevel = 1f, spread;
    public bool loop, playOnAwake = true;
    public AudioRolloffMode rolloffMode;
    public AudioMixerGroup outputAudioMixerGroup;

    // The main clip plays until mainEnd (or on, when looping); one-shots until the last of them ends.
    [NonSerialized] bool playing, wasLive;
    [NonSerialized] double mainEnd, oneShotEnd;

    // Stand-in only: what this source was last asked to play (Play, PlayScheduled or PlayOneShot) and how often.
    [field: NonSerialized] public AudioClip lastPlayedClip { get; private set; }
    [field: NonSerialized] public int playCount { get; private set; }

    public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }

    // Changing the clip stops the current playback.
    public AudioClip clip
    {
        get => m_Clip;
        set
        {
            if (!ReferenceEquals(m_Clip, value)) playing = false;
            m_Clip = value;
        }
    }

    public bool isPlaying => isActiveAndEnabled && (playing && (loop || AudioSettings.dspTime < mainEnd) || AudioSettings.dspTime < oneShotEnd);

    double End(AudioClip c, double start) => start + (Math.Abs(pitch) < 1e-6f ? double.PositiveInfinity : c.length / Math.Abs((double)pitch));

    public void Play() => PlayScheduled(AudioSettings.dspTime);

    public void PlayScheduled(double time)
    {
        if (!isActiveAndEnabled || m_Clip == null) return;
        playing = true;
        mainEnd = End(m_Clip, Math.Max(time, AudioSettings.dspTime));
        Played(m_Clip);
    }

    public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
    {
        if (!isActiveAndEnabled || clip == null) return;
        oneShotEnd = Math.Max(oneShotEnd, End(clip, AudioSettings.dspTime));
        Played(clip);
    }

    void Played(AudioClip c) => (lastPlayedClip, playCount) = (c, playCount + 1);

    public void Stop() => (playing, oneShotEnd) = (false, 0);

    // Enabling starts the clip when playOnAwake is set; disabling stops playback.
    internal override void OnEnabledChanged()
    {
        bool live = isActiveAndEnabled && !gameObject.IsDormant && !Engine.Suppressed;
        if (live == wasLive) return;
        wasLive = live;
        if (!live) Stop();
        else if (playOnAwake) Play();
    }
}

public class AudioListener : Behaviour { }

public class AudioLowPassFilter : Behaviour
{
    public float cutoffFrequency = 5000f;
}

public static class AudioSettings
{
    public static double dspTime => Time.realtimeSinceStartupAsDouble;
}
