// Stand-in for Unity's UnityEngine.Application (engine stand-in written for this project, not Unity's code).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>Settable in the stand-in, so a run or a test can point the save files at its own folder.</summary>
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityStandIn");

        /// <summary>True once Quit was called; the player loop ends at the end of that frame.</summary>
        public static bool quitRequested { get; internal set; }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            quitRequested = true;
        }

        internal static void RaiseLog(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
    }
}
