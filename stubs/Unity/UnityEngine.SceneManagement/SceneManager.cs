// Stand-in for Unity's scene loading (UnityEngine.SceneManagement): scenes are registered builders that the
// example supplies; loading builds one, then wakes it (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal int handleValue;
        internal string sceneName;

        public int handle => handleValue;
        public string name => sceneName;
        public bool isLoaded => SceneManager.IsLoaded(handleValue);
    }

    public static class SceneManager
    {
        sealed class SceneData { public int handle; public string name; public bool loaded; }

        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly List<(AsyncOperation op, Action<AsyncOperation> step)> operations = new List<(AsyncOperation, Action<AsyncOperation>)>();
        static int nextHandle = 1;
        static SceneData loading, active;

        /// <summary>Stand-in: registers the code that builds a scene, as a scene asset would be in Unity.</summary>
        public static void RegisterScene(string name, Action build) => builders[name] = build;

        internal static int HandleForNewObject() => loading?.handle ?? active?.handle ?? 0;
        internal static bool IsLoaded(int handle) => scenes.Any(s => s.handle == handle && s.loaded);

        internal static Scene SceneOf(int handle)
        {
            var s = scenes.FirstOrDefault(x => x.handle == handle);
            return s == null ? default : new Scene { handleValue = s.handle, sceneName = s.name };
        }

        public static Scene GetSceneByName(string name)
        {
            var s = scenes.LastOrDefault(x => x.name == name && x.loaded);
            return s == null ? default : SceneOf(s.handle);
        }

        /// <summary>
        /// This stub builds the scene at once, inside the call, whereas Unity's LoadScene finishes
        /// loading in the next frame.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in scenes.Where(x => x.loaded).ToList()) Unload(s);
            Build(name);
        }

        static SceneData Build(string name)
        {
            if (!builders.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var data = new SceneData { handle = nextHandle++, name = name, loaded = true };
            scenes.Add(data);
            if (active == null) active = data;
            var outer = loading;
            loading = data;
            try
            {
                using (Engine.Suppress()) build();
            }
            finally { loading = outer; }
            if (!Engine.Suppressed) Engine.WakeScene(data.handle);
            Debug.Log($"Scene '{name}' loaded.");
            return data;
        }

        static void Unload(SceneData s)
        {
            foreach (var g in Engine.SceneObjects(s.handle).Where(g => g.transform.parent == null))
                Engine.DestroyNow(g);
            s.loaded = false;
            if (active == s) active = scenes.FirstOrDefault(x => x.loaded);
            Debug.Log($"Scene '{s.name}' unloaded.");
        }

        /// <summary>Builds the scene over three frames (progress 0, 0.45, 0.9), then wakes it and completes.</summary>
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!builders.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            int ticks = 0;
            Debug.Log($"Loading scene '{name}' ({mode}).");
            return Start(op =>
            {
                ticks++;
                if (ticks < 3) { op.progress = 0.45f * ticks; Debug.Log($"Loading scene '{name}': {op.progress:P0}"); return; }
                if (mode == LoadSceneMode.Single)
                    foreach (var s in scenes.Where(x => x.loaded).ToList()) Unload(s);
                Build(name);
                op.Complete();
            });
        }

        public static AsyncOperation UnloadSceneAsync(string name) => UnloadSceneAsync(GetSceneByName(name));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // This stub unloads any loaded scene, the last one included, whereas Unity refuses to
            // unload the last loaded scene.
            var s = scenes.FirstOrDefault(x => x.handle == scene.handle && x.loaded);
            if (s == null)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            return Start(op =>
            {
                Unload(s);
                op.Complete();
            });
        }

        static AsyncOperation Start(Action<AsyncOperation> step)
        {
            var op = new AsyncOperation();
            operations.Add((op, step));
            return op;
        }

        internal static void Tick()
        {
            foreach (var (op, step) in operations.ToList())
            {
                step(op);
                if (op.isDone) operations.RemoveAll(x => x.op == op);
            }
        }

        internal static void Reset()
        {
            builders.Clear();
            scenes.Clear();
            operations.Clear();
            loading = active = null;
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        readonly List<Action> continuations = new List<Action>();

        public bool isDone { get; private set; }
        public float progress { get; internal set; }

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
            foreach (var c in continuations.ToList()) c();
            continuations.Clear();
        }

        public Awaiter GetAwaiter() => new Awaiter(this);

        public readonly struct Awaiter : System.Runtime.CompilerServices.INotifyCompletion
        {
            readonly AsyncOperation op;
            public Awaiter(AsyncOperation op) { this.op = op; }
            public bool IsCompleted => op.isDone;
            public void OnCompleted(Action continuation) => op.continuations.Add(continuation);
            public void GetResult() { }
        }
    }
}
