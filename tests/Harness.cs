using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scenes on a clean engine with a fresh save folder and records the log.
/// </summary>
public static class Harness
{
    static readonly List<(LogType type, string text)> log = new List<(LogType, string)>();

    static Harness()
    {
        Debug.writeToConsole = false;
        System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        System.Threading.ThreadPool.SetMinThreads(16, 16); // the game's background tasks spin while waiting

        Application.logMessageReceived += (text, stack, type) => { lock (log) log.Add((type, text)); };
    }

    /// <summary>A clean start of scene Main with its own empty save folder, one frame run.</summary>
    public static void StartMain()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Restart();
    }

    /// <summary>The next start of the game: same save folder, everything else new.</summary>
    public static void Restart()
    {
        lock (log) log.Clear();
        Scenes.Start();
        Engine.Frame();
    }

    /// <summary>Main, then New Game, until OutdoorsScene is loaded and the player is handed over.</summary>
    public static void StartOutdoors()
    {
        StartMain();
        Assert.Equal("", Program.Execute("click NewGame"));
        Assert.True(Engine.RunUntil(() => Get<string>(LevelManager.instance, "currentLoadedScene") == Scenes.Outdoors
            && !Get<UnityEngine.UIElements.UIDocument>(Interaction_UI.instance, "ProgressBar").gameObject.activeSelf));
    }

    public static bool Logged(LogType type, string part, int times = 1)
    {
        lock (log) return log.Count(l => l.type == type && l.text.Contains(part)) >= times;
    }

    public static List<(LogType type, string text)> Errors()
    {
        lock (log) return log.Where(l => l.type == LogType.Error || l.type == LogType.Exception).ToList();
    }

    public static T Get<T>(object target, string field)
        => (T)target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(target);
}
