// Stand-in for Unity's UnityEngine.Debug console log (engine stand-in written for this project, not Unity's code).
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static readonly object gate = new object();

        /// <summary>Stand-in switch: when false the log goes only to Application.logMessageReceived.</summary>
        public static bool writeToConsole = true;

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            lock (gate)
            {
                if (writeToConsole)
                {
                    string prefix = type switch
                    {
                        LogType.Warning => "[Warning] ",
                        LogType.Error => "[Error] ",
                        LogType.Exception => "[Exception] ",
                        _ => ""
                    };
                    Console.WriteLine(prefix + text);
                }
                // The stack trace handed to logMessageReceived is always empty in this stub,
                // unlike Unity, which can pass the call stack as a string.
                Application.RaiseLog(text, type);
            }
        }
    }
}
