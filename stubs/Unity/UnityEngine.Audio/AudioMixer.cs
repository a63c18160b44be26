// Stand-in for Unity's AudioMixer and AudioMixerGroup (UnityEngine.Audio): exposed float parameters stored by name (engine stand-in written for this project, not Unity's code).
using System.Collections.Generic;

namespace UnityEngine.Audio;

public class AudioMixer : Object
{
    readonly Dictionary<string, float> parameters = new();

    public AudioMixer(string name) { this.name = name; }

    public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
    public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
}

public class AudioMixerGroup : Object
{
    public AudioMixer audioMixer { get; }

    public AudioMixerGroup(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }
}
