// Stand-in for Unity's UnityEngine.Time: one fixed step per frame of the stand-in player loop (not Unity's code).
// As in Unity, the frame's times (and Instantiate) can only be used on the main thread, the thread that reset the engine.
namespace UnityEngine
{
    public static class Time
    {
        public const float step = 0.02f;

        static volatile float realtime;
        static float time_, unscaledTime_;
        static int frameCount_;
        static int mainThread = System.Environment.CurrentManagedThreadId;

        internal static void RequireMainThread(string name)
        {
            if (System.Environment.CurrentManagedThreadId != mainThread)
                throw new UnityException($"{name} can only be called from the main thread.");
        }

        static T MainThread<T>(T value, string name)
        {
            RequireMainThread("get_" + name);
            return value;
        }

        public static float deltaTime => MainThread(step, nameof(deltaTime));
        public static float time => MainThread(time_, nameof(time));
        public static float unscaledTime => MainThread(unscaledTime_, nameof(unscaledTime));
        public static float realtimeSinceStartup => MainThread(realtime, nameof(realtimeSinceStartup));
        public static double realtimeSinceStartupAsDouble => realtime;
        public static int frameCount => MainThread(frameCount_, nameof(frameCount));

        internal static void Advance()
        {
            frameCount_++;
            time_ += step;
            unscaledTime_ += step;
            realtime += step;
        }

        internal static void Reset()
        {
            mainThread = System.Environment.CurrentManagedThreadId;
            frameCount_ = 0;
            time_ = 0;
            unscaledTime_ = 0;
            realtime = 0;
        }
    }

    public class UnityException : System.Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
