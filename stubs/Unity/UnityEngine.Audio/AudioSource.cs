// Stand-in for Unity's UnityEngine.AudioSource and AudioRolloffMode: playback timed on AudioSettings.dspTime, no sound output (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        float m_Volume = 1f;
        float m_Pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public float dopplerLevel = 1f;
        public float spread;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        public AudioMixerGroup outputAudioMixerGroup;

        [NonSerialized] bool mainPlaying;
        [NonSerialized] double mainEnd;
        [NonSerialized] readonly List<double> oneShotEnds = new List<double>();
        [NonSerialized] bool wasLive;

        // Stand-in only: what this source was last asked to play (Play, PlayScheduled or PlayOneShot) and how often.
        [NonSerialized] AudioClip m_LastPlayedClip;
        [NonSerialized] int m_PlayCount;
        public AudioClip lastPlayedClip => m_LastPlayedClip;
        public int playCount => m_PlayCount;

        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = Mathf.Clamp(value, -3f, 3f); }

        public AudioClip clip
        {
            get => m_Clip;
            set
            {
                if (ReferenceEquals(m_Clip, value)) return;
                m_Clip = value;
                mainPlaying = false;   // changing the clip stops the current playback
            }
        }

        public bool isPlaying
        {
            get
            {
                if (!isActiveAndEnabled) return false;
                double now = AudioSettings.dspTime;
                if (mainPlaying && (loop || now < mainEnd)) return true;
                foreach (var end in oneShotEnds) if (now < end) return true;
                return false;
            }
        }

        static double Duration(AudioClip c, float pitch)
            => Math.Abs(pitch) < 1e-6f ? double.PositiveInfinity : c.length / Math.Abs((double)pitch);

        public void Play() => PlayScheduled(AudioSettings.dspTime);

        public void PlayScheduled(double time)
        {
            if (!CanPlay("Play")) return;
            if (m_Clip == null) return;
            double start = Math.Max(time, AudioSettings.dspTime);
            mainPlaying = true;
            mainEnd = start + Duration(m_Clip, pitch);
            m_LastPlayedClip = m_Clip;
            m_PlayCount++;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogError("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!CanPlay("PlayOneShot")) return;
            double now = AudioSettings.dspTime;
            oneShotEnds.RemoveAll(e => e <= now);
            oneShotEnds.Add(now + Duration(clip, pitch));
            m_LastPlayedClip = clip;
            m_PlayCount++;
        }

        public void Stop()
        {
            mainPlaying = false;
            oneShotEnds.Clear();
        }

        bool CanPlay(string what)
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning($"Can not {what}: the AudioSource on '{name}' is disabled or its GameObject is inactive.");
            return false;
        }

        // Enabling starts the clip when playOnAwake is set; disabling stops playback.
        internal override void OnEnabledChanged()
        {
            bool live = isActiveAndEnabled && !gameObject.IsDormant && !Engine.Suppressed;
            if (live == wasLive) return;
            wasLive = live;
            if (!live) Stop();
            else if (playOnAwake && m_Clip != null) Play();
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
}
