// Stand-in for Unity's Unity.Entities.ISystem, SystemState, WorldUnmanaged and TimeData (engine stand-in written for this project, not Unity's code).
using System.Collections.Generic;
using Unity.Jobs;

namespace Unity.Entities
{
    // An unmanaged-style system: a struct the world keeps (boxed) and calls with its SystemState.
    public interface ISystem
    {
        void OnCreate(ref SystemState state) { }
        void OnUpdate(ref SystemState state) { }
        void OnDestroy(ref SystemState state) { }
    }

    public readonly struct TimeData
    {
        public readonly double ElapsedTime;
        public readonly float DeltaTime;

        public TimeData(double elapsedTime, float deltaTime)
        {
            ElapsedTime = elapsedTime;
            DeltaTime = deltaTime;
        }
    }

    public readonly struct WorldUnmanaged
    {
        internal readonly World world;
        internal WorldUnmanaged(World world) { this.world = world; }
        public TimeData Time => world.Time;
    }

    // One per system: its world, its queries and the conditions for it to update.
    public sealed class SystemState
    {
        internal readonly World world;
        internal readonly List<EntityQuery> queries = new List<EntityQuery>();
        internal readonly List<EntityQuery> required = new List<EntityQuery>();

        internal SystemState(World world) { this.world = world; }

        public World World => world;
        public WorldUnmanaged WorldUnmanaged => new WorldUnmanaged(world);
        public EntityManager EntityManager => world.EntityManager;
        public bool Enabled { get; set; } = true;
        public JobHandle Dependency { get; set; }

        public ComponentLookup<T> GetComponentLookup<T>(bool isReadOnly = false) where T : struct, IComponentData
            => new ComponentLookup<T>(world.store, isReadOnly);

        public EntityQuery GetEntityQuery(params ComponentType[] componentTypes)
        {
            var q = new EntityQuery(world.store, componentTypes, null);
            queries.Add(q);
            return q;
        }

        // The system skips its updates while no (non-prefab) entity has a T.
        public void RequireForUpdate<T>() where T : struct, IComponentData
            => required.Add(new EntityQuery(world.store, new ComponentType[] { typeof(T) }, null));

        internal bool ShouldRun(bool requireMatchingQueries)
        {
            if (!Enabled) return false;
            if (required.Count > 0)
            {
                foreach (var q in required) if (q.IsEmpty) return false;
                return true;
            }
            if (requireMatchingQueries && queries.Count > 0)
            {
                foreach (var q in queries) if (!q.IsEmpty) return true;
                return false;
            }
            return true;
        }
    }
}
