// Stand-in for Unity's UnityEngine.Time: one fixed step per frame of the stand-in player loop (not Unity's code).
namespace UnityEngine
{
    public static class Time
    {
        public const float step = 0.02f;

        static volatile float realtime;

        public static float deltaTime => step;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup => realtime;
        public static double realtimeSinceStartupAsDouble => realtime;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            time += step;
            unscaledTime += step;
            realtime += step;
        }

        internal static void Reset()
        {
            frameCount = 0;
            time = 0;
            unscaledTime = 0;
            realtime = 0;
        }
    }
}
