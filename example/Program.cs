// The start: does the engine's part. It loads scene "Main", runs the player loop at real pace, prints the
// log and reads typed commands that stand in for mouse and keyboard (see README).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UIElements;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = Environment.GetEnvironmentVariable("GAME_DATA");
        if (!string.IsNullOrEmpty(data)) Application.persistentDataPath = data;

        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };

        Scenes.Start();
        reader.Start();

        var clock = Stopwatch.StartNew();
        double nextFrame = 0;
        float waitUntil = 0;
        while (!Application.quitRequested)
        {
            if (Time.time >= waitUntil)
            {
                if (lines.TryTake(out string line))
                {
                    string[] parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 2 && parts[0] == "wait")
                        waitUntil = Time.time + float.Parse(parts[1], CultureInfo.InvariantCulture);
                    else if (parts.Length > 0)
                    {
                        Console.WriteLine("> " + line.Trim());
                        string output = Execute(line);
                        if (output.Length > 0) Console.Write(output);
                    }
                }
                else if (lines.IsCompleted) Application.Quit();
            }

            Engine.Frame();
            nextFrame += Time.step * 1000.0;
            double sleep = nextFrame - clock.Elapsed.TotalMilliseconds;
            if (sleep > 0) Thread.Sleep((int)sleep);
        }
        return 0;
    }

    /// <summary>
    /// Runs one typed command (all but wait) and returns what it prints.
    /// </summary>
    public static string Execute(string line)
    {
        string[] p = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0) return "";
        float F(int i) => float.Parse(p[i], CultureInfo.InvariantCulture);
        try
        {
            switch (p[0])
            {
                case "click":
                    if (Find<Button>(p[1]) is Button button) { button.Click(); return ""; }
                    return $"no button {p[1]}\n";
                case "set":
                    if (Find<VisualElement>(p[1]) is VisualElement field) { field.SetFromText(string.Join(" ", p.Skip(2))); return ""; }
                    return $"no field {p[1]}\n";
                case "press":
                    return Report(InputSystem.PressAction(p[1], p.Skip(2).Select((_, i) => F(i + 2)).ToArray()), p[1]);
                case "release":
                    return Report(InputSystem.ReleaseAction(p[1]), p[1]);
                case "key":
                    return Report(InputSystem.PressControl(p[1]), p[1]);
                case "mouse":
                    InputSystem.SetPointer(F(1), F(2));
                    return "";
                case "look":
                    return Look();
                case "quit":
                    Application.Quit();
                    return "";
                default:
                    return $"unknown command {p[0]}\n";
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is InvalidOperationException)
        {
            return $"{p[0]}: {e.Message}\n";
        }
    }

    static string Report(int taken, string name) => taken > 0 ? "" : $"nothing took {name}\n";

    /// <summary>The enabled UI documents shown on their own (a page moved into another document is shown there).</summary>
    static UIDocument[] Screens()
        => UnityEngine.Object.FindObjectsByType<UIDocument>(FindObjectsSortMode.None).Where(d => d.rootVisualElement.parent == null).ToArray();

    static T Find<T>(string name) where T : VisualElement
        => Screens().Select(d => d.rootVisualElement.Q<T>(name)).FirstOrDefault(e => e != null);

    static string Look()
    {
        var text = new StringBuilder();
        foreach (var document in Screens())
        {
            text.AppendLine($"[{document.gameObject.name}]");
            text.Append(document.rootVisualElement.Describe());
        }
        return text.ToString();
    }
}
