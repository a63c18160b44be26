// The stand-in's player loop (engine stand-in written for this project, not Unity's code): object lifecycle,
// frames, coroutines, Invoke, destroys and the main-thread SynchronizationContext. The example and the tests
// drive it through Engine.Reset, Engine.Frame and Engine.RunUntil.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        static MainThreadContext context = new MainThreadContext();
        static int suppress;

        /// <summary>True while a scene is being built or a clone assembled: nothing is woken then.</summary>
        public static bool Suppressed => suppress > 0;

        sealed class SuppressScope : IDisposable { public void Dispose() => suppress--; }
        internal static IDisposable Suppress() { suppress++; return new SuppressScope(); }

        /// <summary>Destroys everything, clears scenes and registrations, starts a new ECS world and sets time to 0.</summary>
        public static void Reset()
        {
            suppress = 0;
            foreach (var g in gameObjects)
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            gameObjects.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            invokes.Clear();
            context = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(context);
            Time.Reset();
            Application.quitRequested = false;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            SceneManager.Reset();
            EngineHooks.Reset();
        }

        /// <summary>Makes an object that is a prefab asset: it and its children are never woken or updated.</summary>
        public static GameObject CreatePrefab(string name)
        {
            var g = new GameObject(name) { dormant = true };
            g.sceneHandle = 0;
            return g;
        }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.Advance();
            foreach (var mb in Snapshot())
                if (mb.onEnableCalled && !mb.started && Alive(mb))
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            // FixedUpdate runs exactly once per frame here, and physics steps once after it. Unity
            // runs FixedUpdate zero or more times per frame to keep pace with its fixed timestep.
            foreach (var mb in Snapshot()) if (mb.started && mb.onEnableCalled && Alive(mb)) Send(mb, "FixedUpdate");
            EngineHooks.AfterFixedUpdate();
            foreach (var mb in Snapshot()) if (mb.started && mb.onEnableCalled && Alive(mb)) Send(mb, "Update");
            RunCoroutines(false);
            SceneManager.Tick();
            foreach (var inv in invokes.Where(i => i.at <= Time.time + 1e-4f).ToList())
            {
                invokes.Remove(inv);
                // When no method matches the name, Send returns false and nothing is logged here,
                // whereas Unity reports an error for an Invoke it cannot call.
                if (Alive(inv.owner)) Send(inv.owner, inv.method);
            }
            EngineHooks.AfterUpdate();
            context.Drain();
            RunCoroutines(true);
            ProcessDestroys();
        }

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        /// <summary>Runs frames for the given game time.</summary>
        public static void RunFor(float seconds) => Frames(Mathf.CeilToInt(seconds / Time.step));

        /// <summary>
        /// Runs frames until the condition holds or the real-time timeout passes; pauses a millisecond per frame
        /// so background tasks (file IO, Task.Delay) can finish. Returns whether the condition held.
        /// </summary>
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10f)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > timeoutSeconds) return false;
                Frame();
                Thread.Sleep(1);
            }
            return true;
        }

        static List<MonoBehaviour> Snapshot() => behaviours.ToList();

        static bool Alive(Component c) => !c.destroyed && c.go != null && !c.go.destroyed && c.go.activeInHierarchy && !c.go.IsDormant
            && (!(c is Behaviour b) || b.enabled);

        // ---------------- registration and lifecycle ----------------

        internal static void RegisterGameObject(GameObject g) => gameObjects.Add(g);

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            if (!Suppressed && !c.go.IsDormant && c.go.activeInHierarchy) WakeComponent(c);
        }

        static void WakeComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Serializer.FillDefaults(mb);
                    Send(mb, "Awake");
                }
                if (!mb.destroyed && mb.enabled && !mb.onEnableCalled && mb.go.activeInHierarchy)
                {
                    mb.onEnableCalled = true;
                    Send(mb, "OnEnable");
                }
            }
            else if (c is Behaviour b && b.enabled) b.OnEnabledChanged();
        }

        /// <summary>Wakes a hierarchy that became active: Awake and OnEnable per component, object by object.</summary>
        internal static void Activate(GameObject g)
        {
            if (g.destroyed || g.IsDormant || !g.activeInHierarchy) return;
            foreach (var c in g.components.ToList())
            {
                WakeComponent(c);
                if (!g.activeInHierarchy || g.IsDormant) return;
            }
            foreach (var child in g.transform.children.ToList()) Activate(child.go);
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (var c in g.components.ToList())
            {
                if (c is MonoBehaviour mb)
                {
                    StopAllCoroutines(mb);
                    if (mb.onEnableCalled)
                    {
                        mb.onEnableCalled = false;
                        Send(mb, "OnDisable");
                    }
                }
                else if (c is Behaviour b) b.OnEnabledChanged();
            }
            foreach (var child in g.transform.children.ToList())
                if (child.go.activeSelf) Deactivate(child.go);
        }

        internal static void HierarchyChanged(GameObject g, bool wasActive)
        {
            if (Suppressed || g.IsDormant || g.destroyed) return;
            bool now = g.activeInHierarchy;
            if (!wasActive && now) Activate(g);
            else if (wasActive && !now) Deactivate(g);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (Suppressed || mb.destroyed || mb.go.IsDormant || !mb.awoken) return;
            if (mb.enabled && !mb.onEnableCalled && mb.go.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Send(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Send(mb, "OnDisable");
            }
        }

        /// <summary>Wakes the objects of a scene that was just built, root by root in creation order.</summary>
        internal static void WakeScene(int sceneHandle)
        {
            foreach (var g in gameObjects.Where(g => !g.destroyed && g.transform.parent == null && g.sceneHandle == sceneHandle).ToList())
                Activate(g);
        }

        internal static IEnumerable<GameObject> LiveGameObjects(bool includeInactive)
            => gameObjects.Where(g => !g.destroyed && !g.IsDormant && (includeInactive || g.activeInHierarchy)).ToList();

        internal static IEnumerable<Object> LiveObjects()
            => LiveGameObjects(false).SelectMany(g => g.components.Where(c => !c.destroyed && (!(c is Behaviour b) || b.enabled)).Cast<Object>().Prepend(g));

        /// <summary>Components of type T on live, active, non-dormant objects (physics, audio and UI use this).</summary>
        internal static IEnumerable<T> ActiveComponents<T>() where T : Component
            => LiveGameObjects(false).SelectMany(g => g.components).OfType<T>().Where(c => !c.destroyed);

        internal static IEnumerable<GameObject> SceneObjects(int sceneHandle)
            => gameObjects.Where(g => !g.destroyed && g.Root.sceneHandle == sceneHandle).ToList();

        // ---------------- messages ----------------

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (methodCache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            methodCache[key] = m;
            return m;
        }

        /// <summary>Calls a message method found by name (private or public); an exception is logged as in Unity.</summary>
        public static bool Send(Component target, string method, params object[] args)
        {
            var m = FindMethod(target.GetType(), method, args.Length);
            if (m == null) return false;
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }

        // ---------------- destroy ----------------

        internal static void ScheduleDestroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed || obj.destroyPending) return;
            obj.destroyPending = true;
            pendingDestroy.Add(obj);
        }

        static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToList();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject g)
            {
                var all = g.SelfAndDescendants(true).ToList();
                bool live = !g.IsDormant;
                if (live)
                {
                    foreach (var x in all)
                        foreach (var mb in x.components.OfType<MonoBehaviour>().ToList())
                            if (mb.onEnableCalled) { mb.onEnableCalled = false; StopAllCoroutines(mb); Send(mb, "OnDisable"); }
                    foreach (var x in all)
                        foreach (var mb in x.components.OfType<MonoBehaviour>().ToList())
                            if (mb.awoken) Send(mb, "OnDestroy");
                }
                g.transform.parentTransform?.children.Remove(g.transform);
                g.transform.parentTransform = null;
                foreach (var x in all)
                {
                    x.destroyed = true;
                    foreach (var c in x.components) c.destroyed = true;
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && !c.go.IsDormant)
                {
                    StopAllCoroutines(mb);
                    if (mb.onEnableCalled) { mb.onEnableCalled = false; Send(mb, "OnDisable"); }
                    if (mb.awoken) Send(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.go.components.Remove(c);
            }
            else obj.destroyed = true;
            gameObjects.RemoveAll(x => x.destroyed);
            behaviours.RemoveAll(x => x.destroyed);
        }

        // ---------------- coroutines and Invoke ----------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            c.waitingOn = null;
            while (c.stack.Count > 0)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!more) { c.stack.Pop(); continue; }
                object cur = top.Current;
                if (cur is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.waitingOn = cur;
                c.lastStepFrame = Time.frameCount;
                return;
            }
            c.done = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
                object w = c.waitingOn;
                // Only null, a finished Coroutine, a done AsyncOperation or WaitForEndOfFrame ever
                // resume a coroutine here. Unity treats any other yielded value, such as 0, like
                // null and resumes next frame, but in this stub such a coroutine waits forever.
                bool ready = endOfFrame
                    ? w is WaitForEndOfFrame
                    : c.lastStepFrame < Time.frameCount && (w == null
                        || (w is Coroutine inner && inner.done)
                        || (w is AsyncOperation op && op.isDone));
                if (ready) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines) if (c.owner == (object)owner) c.done = true;
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay) => invokes.Add((owner, method, Time.time + delay));

        /// <summary>Queues an action to run on the main thread at this frame's continuation point.</summary>
        public static void Post(Action action) => context.Post(_ => action(), null);

        sealed class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            /// <summary>
            /// Send runs the callback at once on the calling thread. Unity's main-thread context
            /// does that only on the main thread; from another thread it queues the work and blocks
            /// until the player loop runs it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;

            public void Drain()
            {
                int n = queue.Count;
                for (int i = 0; i < n && queue.TryDequeue(out var item); i++)
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
