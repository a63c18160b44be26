using UnityEngine;

/// <summary>
/// A 3D sound type with a near and a far band of clips and the spatial settings AudioManager3D copies
/// onto its pooled sources.
/// </summary>
[CreateAssetMenu(fileName = "NewSound", menuName = "Audio/Sound Object")]
public class SoundObject : ScriptableObject
{
    public SoundType type;

    [Header("Clips")]
    public AudioClip[] nearClips;
    public AudioClip[] farClips;

    [Header("Bänder (Meter)")]
    [SerializeField] private float nearMaxDistance = 20f;
    [SerializeField] private float farMinDistance = 30f;
    [SerializeField] private float farMaxDistance = 500f;
    [SerializeField] private bool enableCrossfade = true;
    [SerializeField] private float crossfadeWidth = 10f;

    [Header("Quelle")]
    [Range(0f, 1f)] public float defaultVolume = 1f;
    public float defaultPitch = 1f;
    [Range(0f, 1f)] public float spatialBlend = 1f;
    public float minDistance = 1f;
    public float maxDistance = 500f;
    public float dopplerLevel = 1f;
    public float spread = 0f;
    public AudioRolloffMode rolloff = AudioRolloffMode.Logarithmic;

    [Header("Fern-Band")]
    public bool farUseLowPass = true;
    public float farLowPassCutoff = 1200f;

    [Header("Cluster")]
    public float clusterRadius = 5f;
    public int maxVoicesPerFrame = 4;
    public float crowdingBoost = 0f;

    public bool HasNear => nearClips != null && nearClips.Length > 0;
    public bool HasFar => farClips != null && farClips.Length > 0;
    public bool HasClip => HasNear || HasFar;

    public float NearMaxDistance => nearMaxDistance;
    public float FarMinDistance => farMinDistance;
    public float FarMaxDistance => farMaxDistance;
    public bool EnableCrossfade => enableCrossfade;
    public float CrossfadeWidth => crossfadeWidth;

    public AudioClip GetRandomNearClip(AudioClip avoid) => GetRandomClip(nearClips, avoid);
    public AudioClip GetRandomFarClip(AudioClip avoid) => GetRandomClip(farClips, avoid);

    /// <summary>
    /// A random clip of the band; with more than one clip it is never the one to avoid. Null for an
    /// empty band.
    /// </summary>
    private static AudioClip GetRandomClip(AudioClip[] clips, AudioClip avoid)
    {
        if (clips == null || clips.Length == 0) return null;
        if (clips.Length == 1) return clips[0];

        int index = Random.Range(0, clips.Length);
        if (clips[index] == avoid)
            index = (index + Random.Range(1, clips.Length)) % clips.Length;
        return clips[index];
    }
}
