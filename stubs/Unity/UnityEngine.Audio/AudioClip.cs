// Stand-in for Unity's UnityEngine.AudioClip: a buffer of interleaved PCM samples (engine stand-in written for this project, not Unity's code).
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [NonSerialized] float[] data = new float[0];

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0");
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                data = new float[lengthSamples * channels]
            };
        }

        // offsetSamples counts sample frames; the data is interleaved by channel. Writing past the end wraps to the start.
        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null || offsetSamples < 0 || offsetSamples >= samples)
            {
                Debug.LogError("AudioClip.SetData failed; the offset is outside the clip or the data is null.");
                return false;
            }
            int start = offsetSamples * channels, n = Math.Min(data.Length, this.data.Length);
            for (int i = 0; i < n; i++) this.data[(start + i) % this.data.Length] = data[i];
            return true;
        }

        // Reading past the end wraps around to the start of the clip.
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null || offsetSamples < 0 || offsetSamples >= samples)
            {
                Debug.LogError("AudioClip.GetData failed; the offset is outside the clip or the data is null.");
                return false;
            }
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++) data[i] = this.data[(start + i) % this.data.Length];
            return true;
        }
    }
}
