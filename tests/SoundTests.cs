/*
 * Checks both audio managers and the siren generator. The 2D AudioManager plays UI sounds,
 * converts linear volumes to mixer decibels and round-trips them through a save file. The 3D
 * manager picks clips from near and far bands weighted by distance, avoids repeating the last
 * clip, and keeps looping sources separate from one-shot sources. Sound objects loaded by label
 * are checked for missing clips and duplicate types, and the generated siren is checked by
 * counting zero crossings.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using Xunit;

public class SoundTests
{
    [Fact]
    public void UiSoundsVolumesInDecibelsAndSettingsRoundTrip()
    {
        Harness.StartMain();
        AudioManager audio = AudioManager.Instance;
        audio.Play(UISoundType.Error);
        Assert.Same(audio.soundEntries.First(e => e.type == UISoundType.Error).clip, audio.UISource.lastPlayedClip);

        audio.SetMasterVolume(1f);
        audio.SetSFXVolume(0.5f);
        audio.SetUIVolume(0f);
        audio.SetBackgroundVolume(0.25f);
        audio.SetMusicVolume(0.75f);
        // Reads a mixer parameter by name; the result of GetFloat is ignored.
        float Db(string name) { audio.audioMixer.GetFloat(name, out float v); return v; }
        Assert.Equal(0f, Db("MasterVolume"), 3);
        // A linear 0.5 becomes 20·log10(0.5) ≈ -6.02 dB; 1 becomes 0 dB.
        Assert.Equal(-6.02f, Db("SFXVolume"), 2);
        // Zero cannot become a logarithm, so it is held at -80 dB.
        Assert.Equal(-80f, Db("UIVolume"), 3);

        audio.SaveAudioSettings();
        Assert.True(Engine.RunUntil(() => File.Exists(Path.Combine(Application.persistentDataPath, "Saves", "audio.ledzip"))));
        Engine.RunFor(0.2f);

        Harness.Restart();
        Assert.True(Engine.RunUntil(() => Harness.Logged(LogType.Log, "Audio settings loaded.")));
        audio = AudioManager.Instance;
        // Every saved linear value is read back exactly after the restart.
        Assert.Equal(new[] { 1f, 0.5f, 0f, 0.25f, 0.75f }, new[] { audio.GetSavedMasterVolume(), audio.GetSavedSFXVolume(),
            audio.GetSavedUIVolume(), audio.GetSavedBackgroundVolume(), audio.GetSavedMusicVolume() });
        Assert.Equal(-6.02f, Db("SFXVolume"), 2);
    }

    /// <summary>
    /// Returns only the sources under the 3D manager that are playing now, so finished one-shots do
    /// not count.
    /// </summary>
    static AudioSource[] Playing() => AudioManager3D.Instance.GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying).ToArray();

    [Fact]
    public void ThreeDSoundWeighsBandsByDistanceAndKeepsLoopSlots()
    {
        Harness.StartOutdoors();
        var sounds = AudioManager3D.Instance;
        Vector3 ear = Camera.main.transform.position;

        sounds.Play(SoundType.ExplosionSmall, ear + Vector3.forward * 5);
        var near = Assert.Single(Playing());
        Assert.StartsWith("ExplosionSmall_", near.clip.name);
        // At 5 m only the near band plays, at full volume.
        Assert.Equal(1f, near.volume);
        sounds.Play(SoundType.ExplosionSmall, ear + Vector3.forward * 5);
        Assert.Equal(2, Playing().Select(s => s.clip).Distinct().Count()); // no repeat of the last clip

        // Each 1.5 s wait lets earlier one-shots end so Playing() holds only the new sound.
        Engine.RunFor(1.5f);
        sounds.Play(SoundType.ExplosionSmall, ear + Vector3.forward * 25);
        // At 25 m the near and far bands are weighted equally, 0.5 each.
        Assert.Equal(new[] { 0.5f, 0.5f }, Playing().Select(s => s.volume));
        Engine.RunFor(1.5f);
        sounds.Play(SoundType.ExplosionBig, ear + Vector3.forward * 5); // far band only: it takes the near weight
        Assert.Equal("ExplosionBig_Far", Assert.Single(Playing()).clip.name);
        Engine.RunFor(1.5f);
        sounds.Play(SoundType.WeaponFire, ear + Vector3.forward * 27); // near band only, in the crossfade zone
        // WeaponFire has no far clips, so at 27 m its near clip plays alone at 0.7.
        Assert.Equal(0.7f, Assert.Single(Playing()).volume, 3);

        Engine.RunFor(1.5f);
        int loop = sounds.PlayLoop(SoundType.WeaponFire, ear);
        AudioSource loopSource = Assert.Single(Playing());
        Assert.True(loopSource.loop);
        // Twenty one-shots in a row must not take the looping source.
        for (int i = 0; i < 20; i++) sounds.Play(SoundType.ExplosionSmall, ear);
        Assert.True(loopSource.loop && loopSource.clip.name.StartsWith("WeaponFire_"));
        sounds.UpdatePos(loop, ear + Vector3.up * 3);
        Assert.Equal(ear + Vector3.up * 3, loopSource.transform.position);
        sounds.Stop(loop, 0.2f);
        Engine.RunFor(0.4f);
        Assert.False(loopSource.isPlaying);
        // Stop fades over 0.2 s, then stops the source and clears its clip so the slot can be
        // reused.
        Assert.Null(loopSource.clip);

        Assert.True(sounds.TryGet(SoundType.WeaponFire, out SoundObject fire));
        Assert.True(sounds.TryGetClusterSettings(SoundType.WeaponFire, out float radius, out int voices, out _));
        // The cluster settings reported for a type are the sound object's clusterRadius and
        // maxVoicesPerFrame.
        Assert.Equal((fire.clusterRadius, fire.maxVoicesPerFrame), (radius, voices));
        Assert.False(sounds.TryGet(SoundType.MGFire, out _));
    }

    [Fact]
    public void SoundObjectsWithoutClipsOrRepeatedTypesAreSkipped()
    {
        // The engine is reset and the extra sound objects are registered under the sound label
        // before Main loads, so the manager loads them with the scene's own.
        Engine.Reset();
        Scenes.Register();
        var empty = ScriptableObject.CreateInstance<SoundObject>();
        empty.type = SoundType.MGFire;
        var repeat = ScriptableObject.CreateInstance<SoundObject>();
        repeat.type = SoundType.WeaponFire;
        // A 10-sample mono clip gives this object a clip, so only its duplicate type gets it
        // skipped.
        repeat.nearClips = new[] { AudioClip.Create("Other", 10, 1, 44100, false) };
        Addressables.Register(Scenes.SoundLabel, empty);
        Addressables.Register(Scenes.SoundLabel, repeat);
        SceneManager.LoadScene(Scenes.Main);
        Assert.True(Engine.RunUntil(() => AudioManager3D.Instance.Ready));

        Assert.True(Harness.Logged(LogType.Warning, "keine Clips"));
        Assert.True(Harness.Logged(LogType.Warning, "Doppelter SoundType WeaponFire, überspringe WeaponFire"));
        // An object with no clips is not registered, so its type cannot be found.
        Assert.False(AudioManager3D.Instance.TryGet(SoundType.MGFire, out _));
        AudioManager3D.Instance.TryGet(SoundType.WeaponFire, out SoundObject fire);
        Assert.Same(repeat, fire); // the first one loaded is kept
    }

    [Fact]
    public void SirenSweepsBetween400And800HzAndLoops()
    {
        Harness.StartOutdoors();
        var siren = Object.FindAnyObjectByType<SirenGenerator>();
        siren.GenerateAndPlayLoop();
        AudioSource source = siren.GetComponent<AudioSource>();
        Assert.True(source.isPlaying && source.loop);
        // The loop holds 88200 samples, 2 s at 44100 Hz.
        Assert.Equal(88200, source.clip.samples);

        var samples = new float[source.clip.samples];
        source.clip.GetData(samples, 0);
        Assert.Equal(0f, samples[0]);
        // Starting and ending at zero lets the loop repeat without a click.
        Assert.Equal(0f, samples[^1], 3);
        // Zero crossings in 0.85–0.95 s: the frequency there sweeps 740–780 Hz.
        int from = (int)(0.85f * 44100), to = (int)(0.95f * 44100), crossings = 0;
        for (int i = from + 1; i < to; i++) if (samples[i - 1] < 0 != samples[i] < 0) crossings++;
        // Each cycle crosses zero twice, so over the 0.1 s window e.g. 150 crossings give 150 / 2
        // / 0.1 = 750 Hz.
        float hz = crossings / 2f / 0.1f;
        Assert.InRange(hz, 730f, 790f);
    }
}
