/*
 * Plays 3D sound effects by type from a fixed pool of AudioSources, blending a near clip and a far
 * clip by their distance to the listener, and runs looping sounds that hold pool slots until they
 * are stopped. OnEnable builds the pool once and loads every SoundObject under an Addressables
 * label into a lookup by type; Ready stays false until that load attempt ends, and the play calls
 * do nothing until then. One-shots take slots round-robin and mark them busy until their clip
 * ends, while loops reserve their slot so one-shots skip it; ReleaseSlot clears both marks. pool,
 * busyUntil and slotIsLoop are parallel lists indexed by slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Audio;

public class AudioManager3D : MonoBehaviour
{
    [Header("Loading")]
    [SerializeField] private AssetLabelReference addressablesLabel; // z.B. "msound"
    [SerializeField] private bool logLoading = true;

    [Header("Global")]
    [SerializeField] private AudioMixerGroup sfxGroup;
    /// <summary>
    /// Read only when the pool is first built; later enables reuse the existing pool and never
    /// resize it.
    /// </summary>
    [SerializeField, Min(1)] private int poolSize = 48;

    [Header("Schalllaufzeit (optional)")]
    [SerializeField] private bool useSpeedOfSound = false; // 3D-Feinschliff
    /// <summary>
    /// Used only as delay = distance / speed, so 343 gives about 0.29 s for a source 100 m away.
    /// </summary>
    [SerializeField, Min(1f)] private float speedOfSound = 343f; // m/s

    public static AudioManager3D Instance { get; private set; }
    public bool Ready { get; private set; }

    private readonly List<AudioSource> pool = new();
    private readonly List<double> busyUntil = new();       // non-loop: <= now frei
    private readonly List<bool> slotIsLoop = new();        // true = Loop-Reservierung (niemals stehlen)
    private readonly Dictionary<SoundType, SoundObject> map = new();

    // Non-Repeat innerhalb desselben Typs (pro Band)
    private readonly Dictionary<SoundType, AudioClip> lastNear = new();
    private readonly Dictionary<SoundType, AudioClip> lastFar = new();

    /// <summary>
    /// Start index for the round-robin scans. GrabOneShot and FindFreeNonLoopSlot both scan from
    /// it, but only GrabOneShot advances it.
    /// </summary>
    private int next; // Round-Robin für One-Shots
    private AsyncOperationHandle<IList<SoundObject>> loadHandle; // the label's load of the last enable

    /// <summary>
    /// Instance is assigned without a check, so the last AudioManager3D to wake becomes Instance.
    /// </summary>
    private void Awake() => Instance = this;

    private async void OnEnable()
    {
        // Pool erzeugen
        if (pool.Count == 0)
        {
            // Each slot gets its own child GameObject, so every source can be placed at its own
            // position; the mixer group is applied only when one is set.
            for (int i = 0; i < poolSize; i++)
            {
                var go = new GameObject($"SFX_{i}");
                go.transform.parent = transform;
                var src = go.AddComponent<AudioSource>();
                src.playOnAwake = false;
                src.loop = false;
                if (sfxGroup) src.outputAudioMixerGroup = sfxGroup;
                pool.Add(src);
                busyUntil.Add(0);
                slotIsLoop.Add(false);
            }
        }

        // Every enable clears the lookup and the per-band clip history, so the lookup is rebuilt
        // from a fresh load.
        Ready = false;
        map.Clear();
        lastNear.Clear();
        lastFar.Clear();

        // The load of an earlier enable is released before the label is loaded again.
        if (loadHandle.IsValid()) Addressables.Release(loadHandle);
        var handle = loadHandle = Addressables.LoadAssetsAsync<SoundObject>(addressablesLabel, null);
        IList<SoundObject> list = null;
        try
        {
            list = await handle.Task;
        }
        catch (System.Exception e)
        {
            Debug.LogError("[AudioManager3D] LoadAssetsAsync failed: " + e.Message);
        }

        // list stays null when the load threw; the lookup then stays empty, but Ready still turns
        // true below.
        if (list != null)
        {
            foreach (var so in list)
            {
                if (!so || !so.HasClip)
                {
                    if (logLoading) Debug.LogWarning($"[AudioManager3D] Ungültiges SoundObject: {(so ? so.name : "null")} (keine Clips)");
                    continue;
                }
                // For a duplicate type, the first SoundObject in load order is kept and later ones
                // are skipped.
                if (map.ContainsKey(so.type))
                {
                    if (logLoading) Debug.LogWarning($"[AudioManager3D] Doppelter SoundType {so.type}, überspringe {so.name}");
                    continue;
                }

                map[so.type] = so;
                lastNear[so.type] = null;
                lastFar[so.type] = null;
                if (logLoading) Debug.Log($"[AudioManager3D] Registriert: {so.type} ← {so.name}");
            }
        }

        Ready = true;
    }

    /// <summary>
    /// 2-Band-One-Shot: Near/Near+Far crossfaded oder klarer Hard-Switch.
    /// </summary>
    public void Play(SoundType type, Vector3 pos, float volumeOverride = -1f, float pitchOverride = -1f)
    {
        if (!Ready) return;
        if (!map.TryGetValue(type, out var so) || !so.HasClip) return;

        // The listener is looked up on every call; with no listener nothing plays, and with
        // several, any one of them may be used.
        var listener = Object.FindAnyObjectByType<AudioListener>();
        if (!listener) return;

        float d = Vector3.Distance(pos, listener.transform.position);

        // Berechne Gewichtungen (0..1)
        float wNear = 0f, wFar = 0f;

        // Both weights are computed whichever bands exist, so a missing band can hand its weight to
        // the other below.
        // Near weight is 1 up to NearMaxDistance and then falls linearly over CrossfadeWidth.
        // Example: NearMax 20 and width 10 at d=25 give wNear 0.5.
        if (d <= so.NearMaxDistance) wNear = 1f;
        else if (so.EnableCrossfade && so.CrossfadeWidth > 0f)
            wNear = 1f - Mathf.Clamp01((d - so.NearMaxDistance) / so.CrossfadeWidth);

        // Far weight is 0 past FarMaxDistance, 1 from FarMinDistance up to it, and below
        // FarMinDistance it ramps up over CrossfadeWidth. Example: FarMin 30 and width 10 at d=25
        // give (25 - 20) / 10 = 0.5.
        if (d <= so.FarMaxDistance)
        {
            if (d >= so.FarMinDistance) wFar = 1f;
            else if (so.EnableCrossfade && so.CrossfadeWidth > 0f)
                wFar = Mathf.Clamp01((d - (so.FarMinDistance - so.CrossfadeWidth)) / so.CrossfadeWidth);
        }

        // Fallbacks, wenn Clips eines Bands fehlen
        if (!so.HasNear && so.HasFar && (wNear > 0f || wFar > 0f))
        {
            // Far statt Near nutzen
            wFar = Mathf.Max(wFar, wNear);
            wNear = 0f;
        }
        // Each fallback runs only when some weight is above zero, so a sound out of range of both
        // bands stays silent. The two fallbacks need opposite band presence, so at most one of
        // them applies.
        if (!so.HasFar && so.HasNear && (wNear > 0f || wFar > 0f))
        {
            // Near statt Far nutzen
            wNear = Mathf.Max(wNear, wFar);
            wFar = 0f;
        }

        // Silent when d lies beyond both the near fade-out and FarMaxDistance, or in a gap between
        // the bands with crossfade off.
        if (wNear <= 0f && wFar <= 0f) return;

        // Normieren
        float denom = wNear + wFar;
        // Only a sum above 1 is scaled down, so overlapping bands never exceed full volume, while
        // a lower sum in a gap is kept. Example: wNear 0.5 and wFar 1 become 0.33 and 0.67.
        if (denom > 1f)
        {
            wNear /= denom;
            wFar /= denom;
        }

        // Schallzeit (nur relativ zwischen Bändern relevant)
        double now = AudioSettings.dspTime;
        // Both voices are scheduled with this same delay; 343 m at 343 m/s gives 1 s.
        double delay = 0;
        if (useSpeedOfSound)
            delay = d / Mathf.Max(1f, speedOfSound);

        // A negative override means the SoundObject default is used; the volume override is
        // clamped to 0..1, but the pitch override is not clamped.
        float finalVol = (volumeOverride >= 0f) ? Mathf.Clamp01(volumeOverride) : so.defaultVolume;
        float finalPitch = (pitchOverride >= 0f) ? pitchOverride : so.defaultPitch;

        // ---- Near voice ----
        if (wNear > 0f && so.HasNear)
        {
            lastNear.TryGetValue(type, out var nPrev);
            AudioClip nc = so.GetRandomNearClip(nPrev);
            // When no near clip is returned, its weight moves to the far band only if that band
            // already had weight; otherwise the near voice stays silent.
            if (nc == null && wFar > 0f)
            {
                // Kein Near-Clip: auf Far ausweichen
                wFar = Mathf.Max(wFar, wNear);
                wNear = 0f;
            }
            else if (nc != null)
            {
                // If no slot is free, GrabOneShot takes the non-loop slot that ends earliest,
                // which cuts that sound off.
                var src = GrabOneShot(now, out var idx);
                ConfigureSource(src, so, pos, nc, finalVol * wNear, finalPitch, applyFarLPF: false);
                if (delay > 0) src.PlayScheduled(now + delay); else src.Play();
                // Playback time scales with pitch, so a 2 s clip at pitch 2 lasts 1 s; the pitch
                // is floored at 0.01 in magnitude to avoid division by zero. The slot stays busy
                // from its scheduled start until the end of the clip.
                double dur = nc.length / Mathf.Max(0.01f, Mathf.Abs(src.pitch));
                busyUntil[idx] = (delay > 0 ? now + delay : now) + dur;
                lastNear[type] = nc;
            }
        }

        // ---- Far voice ----
        if (wFar > 0f && so.HasFar)
        {
            lastFar.TryGetValue(type, out var fPrev);
            AudioClip fc = so.GetRandomFarClip(fPrev);
            if (fc != null)
            {
                var src = GrabOneShot(now, out var idx);
                // Only the far voice may get the low-pass filter, with the cutoff taken from the
                // SoundObject.
                ConfigureSource(src, so, pos, fc, finalVol * wFar, finalPitch, applyFarLPF: so.farUseLowPass, farCutoff: so.farLowPassCutoff);
                if (delay > 0) src.PlayScheduled(now + delay); else src.Play();
                double dur = fc.length / Mathf.Max(0.01f, Mathf.Abs(src.pitch));
                busyUntil[idx] = (delay > 0 ? now + delay : now) + dur;
                lastFar[type] = fc;
            }
        }
    }

    /// <summary>Float3-Overload für One-Shots.</summary>
    public void Play(SoundType type, Unity.Mathematics.float3 pos, float volumeOverride = -1f, float pitchOverride = -1f)
        => Play(type, new Vector3(pos.x, pos.y, pos.z), volumeOverride, pitchOverride);

    // ---------- Loop-API (mehrere parallele Loops je Typ) ----------

    /// <summary>Startet einen Loop und gibt den 0-basierten Index zurück (-1 bei Fehler).</summary>
    public int PlayLoop(SoundType type, Vector3 pos, float volumeOverride = -1f, float pitchOverride = -1f)
    {
        // Handles are slot + 1, so that 0 can signal failure. This maps a handle back to a 0-based
        // index, for example handle 5 to index 4, and failure to -1.
        int handle = PlayLoopHandle(type, pos, volumeOverride, pitchOverride);
        return handle > 0 ? handle - 1 : -1;
    }

    /// <summary>Float3-Overload 0-basiert.</summary>
    public int PlayLoop(SoundType type, Unity.Mathematics.float3 pos, float volumeOverride = -1f, float pitchOverride = -1f)
        => PlayLoop(type, new Vector3(pos.x, pos.y, pos.z), volumeOverride, pitchOverride);

    /// <summary>Update 0-basiert (automatisch +1 → Handle-Intern).</summary>
    public void UpdatePos(int index, Vector3 pos, float volume = -1f, float pitch = -1f)
    {
        // Converts the index back to a handle after the range check, so UpdateLoop sees slot =
        // index.
        if (index < 0 || index >= pool.Count) return;
        UpdateLoop(index + 1, pos, volume, pitch);
    }

    /// <summary>Float3-Overload 0-basiert.</summary>
    public void UpdatePos(int index, Unity.Mathematics.float3 pos, float volume = -1f, float pitch = -1f)
        => UpdatePos(index, new Vector3(pos.x, pos.y, pos.z), volume, pitch);

    /// <summary>Stop 0-basiert (automatisch +1 → Handle-Intern).</summary>
    public void Stop(int index, float fadeOutSeconds = 0.05f)
    {
        if (index < 0 || index >= pool.Count) return;
        StopLoop(index + 1, fadeOutSeconds);
    }

    // ---------- Loop-API (handle-basiert) ----------

    /// <summary>Startet einen Loop und gibt ein Handle zurück. 0 bei Fehler.</summary>
    public int PlayLoopHandle(SoundType type, Vector3 pos, float volumeOverride = -1f, float pitchOverride = -1f)
    {
        if (!Ready) return 0;
        if (!map.TryGetValue(type, out var so) || !so.HasClip) return 0;

        // Voller Loop (2D/3D egal): bevorzugt der Near-Band-Clip, sonst Far
        AudioClip clip = so.HasNear ? so.GetRandomNearClip(null) : so.GetRandomFarClip(null);
        if (!clip) return 0;

        double now = AudioSettings.dspTime;

        // The slot is chosen in this order: a free non-loop slot, then the non-loop slot that ends
        // earliest (its one-shot is cut off), then slot 0 when every slot holds a loop, in which
        // case slot 0 is reconfigured with the new clip.
        int slot = FindFreeNonLoopSlot(now);
        if (slot < 0) slot = FindEarliestNonLoopSlot();
        if (slot < 0) slot = 0;

        var src = pool[slot];
        ConfigureSource(
            src, so, pos, clip,
            volume: (volumeOverride >= 0f) ? Mathf.Clamp01(volumeOverride) : so.defaultVolume,
            pitch: (pitchOverride >= 0f) ? pitchOverride : so.defaultPitch,
            applyFarLPF: false);

        // loop is set after ConfigureSource because ConfigureSource always resets it to false.
        src.loop = true;
        src.Play();

        slotIsLoop[slot] = true;
        // MaxValue keeps the busyUntil <= now test false, and slotIsLoop makes every one-shot
        // search skip this slot.
        busyUntil[slot] = double.MaxValue;

        return slot + 1;
    }

    /// <summary>Float3-Overload (Handle-basiert).</summary>
    public int PlayLoopHandle(SoundType type, Unity.Mathematics.float3 pos, float volumeOverride = -1f, float pitchOverride = -1f)
        => PlayLoopHandle(type, new Vector3(pos.x, pos.y, pos.z), volumeOverride, pitchOverride);

    /// <summary>Aktualisiert Position/Volume/Pitch eines laufenden Loops (handle-basiert).</summary>
    public void UpdateLoop(int handle, Vector3 pos, float volume = -1f, float pitch = -1f)
    {
        if (handle <= 0) return;
        int slot = handle - 1;
        if (slot < 0 || slot >= pool.Count) return;

        var src = pool[slot];
        // Does nothing once the source has stopped; it does not check that the slot still holds a
        // loop.
        if (!src || !src.isPlaying) return;

        src.transform.position = pos;
        // A negative volume or pitch leaves that value unchanged.
        if (volume >= 0f) src.volume = Mathf.Clamp01(volume);
        if (pitch >= 0f) src.pitch = pitch;
    }

    /// <summary>Float3-Overload (Handle-basiert).</summary>
    public void UpdateLoop(int handle, Unity.Mathematics.float3 pos, float volume = -1f, float pitch = -1f)
        => UpdateLoop(handle, new Vector3(pos.x, pos.y, pos.z), volume, pitch);

    /// <summary>Stoppt einen Loop (mit optionalem Fade-Out) (handle-basiert).</summary>
    public void StopLoop(int handle, float fadeOutSeconds = 0.05f)
    {
        if (handle <= 0) return;
        int slot = handle - 1;
        if (slot < 0 || slot >= pool.Count) return;

        var src = pool[slot];
        // If the source was destroyed, only the slot marks are cleared.
        if (!src) { ReleaseSlot(slot); return; }

        // StartCoroutine needs an active GameObject, so an inactive manager, a stopped source or a
        // zero fade stops the source at once. During a fade, the slot stays marked as a loop until
        // FadeAndStop releases it.
        if (fadeOutSeconds > 0f && src.isPlaying && gameObject.activeInHierarchy)
            StartCoroutine(FadeAndStop(slot, fadeOutSeconds));
        else
        {
            src.Stop();
            ReleaseSlot(slot);
        }
    }

    // Optional: Cluster-API weiterleiten (falls du in Blob-Erzeugung Werte holen willst)
    public bool TryGet(SoundType type, out SoundObject so)
    {
        so = null;
        if (!Ready) return false;
        return map.TryGetValue(type, out so);
    }
    public bool TryGetClusterSettings(SoundType type, out float radius, out int maxVoices, out float boost)
    {
        // On failure the outputs keep these defaults: radius 0, one voice and no boost.
        radius = 0f; maxVoices = 1; boost = 0f;
        if (!Ready) return false;
        if (!map.TryGetValue(type, out var so) || so == null) return false;

        radius = so.clusterRadius;
        // A configured voice count below 1 is raised to 1.
        maxVoices = Mathf.Max(1, so.maxVoicesPerFrame);
        boost = so.crowdingBoost;
        return true;
    }

    // ---------- internes ----------
    public AudioMixerGroup SFXGroup => sfxGroup;

    private AudioSource GrabOneShot(double now, out int index)
    {
        // Wir suchen einen freien, NICHT-Loop, NICHT-busy Slot (Round-Robin), wenn keiner → nutze Slot mit frühestem busyUntil (auch non-loop)
        for (int n = 0; n < pool.Count; n++)
        {
            // The scan starts at next and wraps around; with 48 slots and next at 47 it checks 47,
            // then 0, then 1, and so on.
            int i = (next + n) % pool.Count;
            if (slotIsLoop[i]) continue;
            if (busyUntil[i] <= now)
            {
                // Moving next past the chosen slot spreads consecutive one-shots across the pool.
                next = (i + 1) % pool.Count;
                index = i;
                return pool[i];
            }
        }

        // Kein freier One-Shot: nutze frühesten non-loop Slot (überschreiben aber ggf. knisternd)
        int best = FindEarliestNonLoopSlot();
        // best is -1 only when every slot is a loop, so the one-shot then takes slot 0 even though
        // it holds a loop.
        if (best < 0) best = 0; // Fallback (superselten)
        index = best;
        next = (best + 1) % pool.Count;
        return pool[best];
    }

    // Gibt einen freien, non-loop Slot mit busyUntil <= now zurück, sonst -1
    private int FindFreeNonLoopSlot(double now)
    {
        // Same scan as GrabOneShot, but it leaves next unchanged.
        for (int n = 0; n < pool.Count; n++)
        {
            int i = (next + n) % pool.Count;
            if (slotIsLoop[i]) continue;
            if (busyUntil[i] <= now) return i;
        }
        return -1;
    }

    // Gibt den non-loop Slot mit frühestem busyUntil zurück
    private int FindEarliestNonLoopSlot()
    {
        int idx = -1;
        double best = double.MaxValue;

        for (int i = 0; i < pool.Count; i++)
        {
            if (slotIsLoop[i]) continue;
            // The strict < keeps the lowest index on ties; the result is -1 when every slot is a
            // loop.
            if (busyUntil[i] < best)
            {
                best = busyUntil[i];
                idx = i;
            }
        }
        return idx;
    }

    private void ConfigureSource(AudioSource src, SoundObject so, Vector3 pos, AudioClip clip, float volume, float pitch, bool applyFarLPF, float farCutoff = 1200f)
    {
        src.transform.position = pos;
        src.clip = clip;

        src.spatialBlend = so.spatialBlend;
        src.minDistance = so.minDistance;
        src.maxDistance = so.maxDistance;
        src.dopplerLevel = so.dopplerLevel;
        src.spread = so.spread;
        src.rolloffMode = so.rolloff;

        src.volume = volume;
        src.pitch = pitch;

        // Far-Clip optional muffeln
        var lpf = src.GetComponent<AudioLowPassFilter>();
        // The filter is added the first time a slot needs it and is afterwards only enabled or
        // disabled, never removed.
        if (applyFarLPF)
        {
            if (!lpf) lpf = src.gameObject.AddComponent<AudioLowPassFilter>();
            lpf.cutoffFrequency = farCutoff;
            lpf.enabled = true;
        }
        else if (lpf)
        {
            lpf.enabled = false;
        }

        // Loop nur dann in True setzen, wenn explizit eine Loop-Quelle ist
        src.loop = false;
    }

    /// <summary>
    /// Fades linearly from the current volume to 0 over t seconds and ends early if the source
    /// stops on its own; at 60 fps, 0.05 s takes about three frames. It advances with scaled
    /// deltaTime, so while timeScale is 0 the volume stays where it is.
    /// </summary>
    private IEnumerator FadeAndStop(int slot, float t)
    {
        var s = pool[slot];
        if (!s) yield break;
        float start = s.volume;
        float time = 0f;

        while (time < t && s.isPlaying)
        {
            time += Time.deltaTime;
            s.volume = Mathf.Lerp(start, 0f, time / t);
            yield return null;
        }

        s.Stop();
        ReleaseSlot(slot);
    }

    private void ReleaseSlot(int slot)
    {
        // Clearing both marks makes the slot free at once for one-shots and loops.
        busyUntil[slot] = 0;
        slotIsLoop[slot] = false;

        var s = pool[slot];
        if (!s) return;

        s.loop = false;
        s.clip = null;

        var lpf = s.GetComponent<AudioLowPassFilter>();
        if (lpf) lpf.enabled = false;
    }
}
