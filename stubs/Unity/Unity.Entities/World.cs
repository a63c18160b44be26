// Stand-in for Unity's Unity.Entities.World, its default world and SimulationSystemGroup (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Unity.Entities
{
    // Marks the one system group the stand-in world runs: every system updates in it, ordered by
    // UpdateBefore/UpdateAfter, and the end-simulation command buffer system plays back last.
    public class SimulationSystemGroup
    {
        SimulationSystemGroup() { }
    }

    public class World : IDisposable
    {
        sealed class SystemEntry
        {
            public Type type;
            public SystemState state;
            public ISystem unmanaged;   // the boxed struct, so its fields persist between calls
            public SystemBase managed;
            public bool requireMatching;
        }

        static World defaultWorld;

        internal readonly EntityStore store = new EntityStore();
        readonly List<SystemEntry> systems = new List<SystemEntry>();
        double elapsed;

        public bool IsCreated => !store.disposed;
        public EntityManager EntityManager => new EntityManager(store);
        public TimeData Time { get; private set; }

        World() { }

        // Made on first use: every ISystem struct and SystemBase class of the loaded game assemblies (those
        // that reference this stand-in), except [DisableAutoCreation] ones, plus the command buffer system.
        public static World DefaultGameObjectInjectionWorld
        {
            get
            {
                if (defaultWorld == null || !defaultWorld.IsCreated)
                {
                    defaultWorld = new World();
                    defaultWorld.CreateSystems(DiscoverSystems());
                }
                return defaultWorld;
            }
        }

        // Called by the player loop once per frame, after Update.
        internal static void EngineUpdate()
        {
            if (defaultWorld != null && defaultWorld.IsCreated) defaultWorld.Update();
        }

        // Called by Engine.Reset: the next access makes a fresh default world.
        internal static void EngineReset()
        {
            defaultWorld?.Dispose();
            defaultWorld = null;
        }

        static List<Type> DiscoverSystems()
        {
            var standIn = typeof(World).Assembly;
            string standInName = standIn.GetName().Name;
            var found = new List<Type>();
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm == standIn || asm.IsDynamic || !asm.GetReferencedAssemblies().Any(n => n.Name == standInName)) continue;
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                {
                    if (t.IsAbstract || t.ContainsGenericParameters || t.IsDefined(typeof(DisableAutoCreationAttribute), false)) continue;
                    if ((t.IsValueType && typeof(ISystem).IsAssignableFrom(t)) || (t.IsClass && typeof(SystemBase).IsAssignableFrom(t)))
                        found.Add(t);
                }
            }
            return found;
        }

        // Orders by UpdateBefore/UpdateAfter among the given systems, otherwise by full type name.
        static List<Type> Sort(List<Type> types)
        {
            var byName = types.Distinct().OrderBy(t => t.FullName, StringComparer.Ordinal).ToList();
            var after = byName.ToDictionary(t => t, t => new HashSet<Type>());   // t runs after these
            foreach (var t in byName)
            {
                foreach (UpdateBeforeAttribute a in t.GetCustomAttributes(typeof(UpdateBeforeAttribute), false))
                    if (after.ContainsKey(a.SystemType) && a.SystemType != t) after[a.SystemType].Add(t);
                foreach (UpdateAfterAttribute a in t.GetCustomAttributes(typeof(UpdateAfterAttribute), false))
                    if (after.ContainsKey(a.SystemType) && a.SystemType != t) after[t].Add(a.SystemType);
            }
            var result = new List<Type>();
            var left = new List<Type>(byName);
            while (left.Count > 0)
            {
                var next = left.FirstOrDefault(t => after[t].All(result.Contains));
                if (next == null)
                {
                    UnityEngine.Debug.LogError("Systems with circular UpdateBefore/UpdateAfter: " + string.Join(", ", left.Select(t => t.Name)));
                    result.AddRange(left);
                    break;
                }
                result.Add(next);
                left.Remove(next);
            }
            return result;
        }

        void CreateSystems(List<Type> types)
        {
            var entries = new List<SystemEntry> { NewEntry(typeof(EndSimulationEntityCommandBufferSystem)) };
            foreach (var t in Sort(types)) entries.Add(NewEntry(t));
            // The command buffer system is created first (its singleton exists for the others' OnCreate) and updates last.
            foreach (var e in entries) Call(e, 0);
            for (int i = 1; i < entries.Count; i++) systems.Add(entries[i]);
            systems.Add(entries[0]);
        }

        SystemEntry NewEntry(Type t)
        {
            var e = new SystemEntry
            {
                type = t,
                state = new SystemState(this),
                requireMatching = t.IsDefined(typeof(RequireMatchingQueriesForUpdateAttribute), false),
            };
            if (t.IsValueType) e.unmanaged = (ISystem)Activator.CreateInstance(t);
            else
            {
                e.managed = (SystemBase)Activator.CreateInstance(t, true);
                e.managed.state = e.state;
            }
            return e;
        }

        // phase: 0 create, 1 update, 2 destroy. An exception is logged and the world goes on, as in Unity.
        void Call(SystemEntry e, int phase)
        {
            var outer = SystemAPI.current;
            SystemAPI.current = e.state;
            try
            {
                var s = e.state;
                if (e.managed != null)
                {
                    if (phase == 0) e.managed.CallCreate();
                    else if (phase == 1) e.managed.CallUpdate();
                    else e.managed.CallDestroy();
                }
                else if (phase == 0) e.unmanaged.OnCreate(ref s);
                else if (phase == 1) e.unmanaged.OnUpdate(ref s);
                else e.unmanaged.OnDestroy(ref s);
            }
            catch (Exception ex) { UnityEngine.Debug.LogException(ex); }
            finally { SystemAPI.current = outer; }
        }

        // One update of the simulation group: time advances by the frame's delta time, then each system
        // whose conditions hold updates in order.
        public void Update()
        {
            store.CheckAlive();
            float dt = UnityEngine.Time.deltaTime;
            elapsed += dt;
            Time = new TimeData(elapsed, dt);
            foreach (var e in systems.ToList())
            {
                if (!IsCreated) return;
                if (e.state.ShouldRun(e.requireMatching)) Call(e, 1);
            }
        }

        public T GetExistingSystemManaged<T>() where T : SystemBase
        {
            foreach (var e in systems) if (e.managed is T t) return t;
            return null;
        }

        public void Dispose()
        {
            if (!IsCreated) return;
            for (int i = systems.Count - 1; i >= 0; i--) Call(systems[i], 2);
            systems.Clear();
            store.Clear();
            if (defaultWorld == this) defaultWorld = null;
        }
    }
}
