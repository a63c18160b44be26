// Stand-in for Unity's Unity.Entities.World, SimulationSystemGroup, ISystem, SystemBase, SystemState, SystemAPI and TimeData (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Jobs;

namespace Unity.Entities
{
    // The one system group the stand-in world runs: every system updates in it, ordered by
    // UpdateBefore/UpdateAfter, and the end-simulation command buffer system plays back last.
    public class SimulationSystemGroup { }

    public class World : IDisposable
    {
        static World defaultWorld;

        internal readonly EntityStore store = new EntityStore();
        readonly List<(ISystem system, SystemState state)> systems = new List<(ISystem, SystemState)>();

        public bool IsCreated { get; private set; } = true;
        public EntityManager EntityManager => new EntityManager { store = store };
        public TimeData Time { get; private set; }

        // Made on first use: every ISystem struct and SystemBase class of the loaded game assemblies,
        // ordered by UpdateBefore/UpdateAfter (else by full name), then the command buffer system.
        public static World DefaultGameObjectInjectionWorld
        {
            get
            {
                if (defaultWorld == null)
                {
                    defaultWorld = new World();
                    var left = GameTypes().Where(t => typeof(ISystem).IsAssignableFrom(t)).OrderBy(t => t.FullName, StringComparer.Ordinal).ToList();
                    var order = new List<Type> { typeof(EndSimulationEntityCommandBufferSystem) };
                    while (left.Count > 0)
                    {
                        var next = left.FirstOrDefault(t => !left.Any(o => RunsBefore(o, t))) ?? left[0];
                        order.Add(next);
                        left.Remove(next);
                    }
                    // The command buffer system is created first (its singleton exists for the others' OnCreate) and updates last.
                    foreach (var t in order)
                    {
                        var s = ((ISystem)Activator.CreateInstance(t, true), new SystemState { world = defaultWorld });
                        defaultWorld.Call(s, 0);
                        defaultWorld.systems.Add(s);
                    }
                    defaultWorld.systems.Add(defaultWorld.systems[0]);
                    defaultWorld.systems.RemoveAt(0);
                }
                return defaultWorld;
            }
        }

        static bool RunsBefore(Type a, Type b) => a != b &&
            (a.GetCustomAttributes<UpdateBeforeAttribute>().Any(x => x.SystemType == b) || b.GetCustomAttributes<UpdateAfterAttribute>().Any(x => x.SystemType == a));

        // The non-abstract types of the loaded assemblies that reference this stand-in.
        internal static IEnumerable<Type> GameTypes()
        {
            var standIn = typeof(World).Assembly;
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a != standIn && !a.IsDynamic && a.GetReferencedAssemblies().Any(n => n.Name == standIn.GetName().Name))
                .SelectMany(a =>
                {
                    try { return a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
                })
                .Where(t => !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters);
        }

        // Called by the player loop once per frame, after Update.
        internal static void EngineUpdate() => defaultWorld?.Update();

        // Called by Engine.Reset: the next access makes a fresh default world.
        internal static void EngineReset() => defaultWorld?.Dispose();

        // phase: 0 create, 1 update, 2 destroy. An exception is logged and the world goes on, as in Unity.
        void Call((ISystem system, SystemState state) s, int phase)
        {
            SystemAPI.current = s.state;
            var state = s.state;
            try
            {
                if (phase == 0) s.system.OnCreate(ref state);
                else if (phase == 1) s.system.OnUpdate(ref state);
                else s.system.OnDestroy(ref state);
            }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }

        // One update of the simulation group: time advances by the frame's delta time, then each system
        // whose RequireForUpdate components exist updates in order.
        public void Update()
        {
            float dt = UnityEngine.Time.deltaTime;
            Time = new TimeData { ElapsedTime = Time.ElapsedTime + dt, DeltaTime = dt };
            foreach (var s in systems)
                if (s.state.required.All(q => !q.IsEmpty)) Call(s, 1);
        }

        public T GetExistingSystemManaged<T>() where T : SystemBase => systems.Select(s => s.system).OfType<T>().FirstOrDefault();

        public void Dispose()
        {
            if (!IsCreated) return;
            IsCreated = false;
            for (int i = systems.Count - 1; i >= 0; i--) Call(systems[i], 2);
            store.Clear();
            if (defaultWorld == this) defaultWorld = null;
        }
    }

    // A system kept by the world (structs boxed, so their fields persist between calls) and called with its SystemState.
    public interface ISystem
    {
        void OnCreate(ref SystemState state) { }
        void OnUpdate(ref SystemState state) { }
        void OnDestroy(ref SystemState state) { }
    }

    // A managed system: OnCreate once, OnUpdate per world update, OnDestroy at the end.
    public abstract class SystemBase : ISystem
    {
        SystemState state;

        public EntityManager EntityManager => state.EntityManager;

        protected virtual void OnCreate() { }
        protected abstract void OnUpdate();
        protected virtual void OnDestroy() { }

        protected internal EntityQuery GetEntityQuery(params ComponentType[] componentTypes) => state.GetEntityQuery(componentTypes);

        void ISystem.OnCreate(ref SystemState s) { state = s; OnCreate(); }
        void ISystem.OnUpdate(ref SystemState s) => OnUpdate();
        void ISystem.OnDestroy(ref SystemState s) => OnDestroy();
    }

    public struct TimeData
    {
        public double ElapsedTime;
        public float DeltaTime;
    }

    public struct WorldUnmanaged
    {
        internal World world;
        public TimeData Time => world.Time;
    }

    // One per system: its world and the components it requires to update.
    public sealed class SystemState
    {
        internal World world;
        internal readonly List<EntityQuery> required = new List<EntityQuery>();

        public WorldUnmanaged WorldUnmanaged => new WorldUnmanaged { world = world };
        public EntityManager EntityManager => world.EntityManager;
        public JobHandle Dependency { get; set; }

        public ComponentLookup<T> GetComponentLookup<T>(bool isReadOnly = false) where T : struct, IComponentData => new ComponentLookup<T>(world.store);
        public EntityQuery GetEntityQuery(params ComponentType[] componentTypes) => new EntityQuery(world.store, componentTypes);

        // The system skips its updates while no (non-prefab) entity has a T.
        public void RequireForUpdate<T>() where T : struct, IComponentData => required.Add(GetEntityQuery(typeof(T)));
    }

    // Acts on the world of the system that is being created or updated (the world sets it before each call).
    public static class SystemAPI
    {
        internal static SystemState current;

        public static TimeData Time => current.world.Time;
        public static T GetSingleton<T>() where T : struct, IComponentData => current.GetEntityQuery(typeof(T)).GetSingleton<T>();
    }
}
