using UnityEngine;
using UnityEngine.Audio;

[RequireComponent(typeof(AudioSource))]
public class SirenGenerator : MonoBehaviour
{
    [SerializeField] private float duration = 2.0f;        // Time in seconds
    [SerializeField] private int sampleRate = 44100;       // CD-quality
    [SerializeField] private float minFrequency = 400f;    // Hz
    [SerializeField] private float maxFrequency = 800f;    // Hz

    private AudioSource audioSource;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
        audioSource.loop = true;
    }

    [ContextMenu("▶️ Generate Siren Loop")]
    public void GenerateAndPlayLoop()
    {
        AudioClip sirenClip = GenerateSingleSirenClip();
        audioSource.clip = sirenClip;
        audioSource.Play();
    }

    private AudioClip GenerateSingleSirenClip()
    {
        // At 2 seconds and 44100 Hz this gives 88200 mono samples.
        int sampleCount = Mathf.FloorToInt(duration * sampleRate);
        float[] samples = new float[sampleCount];
        float phase = 0f;

        for (int i = 0; i < sampleCount; i++)
        {
            float t = (float)i / sampleRate;

            // Frequency interpolation (classic siren wail)
            float freq = Mathf.Lerp(minFrequency, maxFrequency, Mathf.PingPong(t, 1f));

            // Envelope to avoid clicks at loop edges (fade in/out)
            float envelope = Mathf.SmoothStep(0f, 1f, (float)i / sampleCount);
            envelope *= Mathf.SmoothStep(1f, 0f, (float)i / sampleCount); // fade-out

            // The phase is accumulated sample by sample, so the pitch heard is freq itself.
            phase += 2f * Mathf.PI * freq / sampleRate;
            samples[i] = Mathf.Sin(phase) * envelope;
        }

        AudioClip clip = AudioClip.Create("SirenLoop", sampleCount, 1, sampleRate, false);
        clip.SetData(samples, 0);
        return clip;
    }
}
