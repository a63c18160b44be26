// Stand-in for Unity's UnityEngine.Audio.AudioMixer and AudioMixerGroup: exposed float parameters stored by name (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        [NonSerialized] readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public AudioMixer() { }
        public AudioMixer(string name) { this.name = name; }

        public bool SetFloat(string name, float value)
        {
            if (name == null) return false;
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            return name != null && parameters.TryGetValue(name, out value);
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; }

        public AudioMixerGroup(AudioMixer mixer, string name)
        {
            audioMixer = mixer;
            this.name = name;
        }
    }
}
