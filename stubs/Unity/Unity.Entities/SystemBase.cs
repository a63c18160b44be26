// Stand-in for Unity's Unity.Entities.SystemBase (engine stand-in written for this project, not Unity's code).
using Unity.Jobs;

namespace Unity.Entities
{
    // A managed system: the world creates it, then calls OnCreate once, OnUpdate per world update, OnDestroy at the end.
    public abstract class SystemBase
    {
        internal SystemState state;

        public World World => state.world;
        public EntityManager EntityManager => state.EntityManager;
        public bool Enabled { get => state.Enabled; set => state.Enabled = value; }
        public ref SystemState CheckedStateRef => ref state;
        public JobHandle Dependency { get => state.Dependency; set => state.Dependency = value; }

        protected virtual void OnCreate() { }
        protected abstract void OnUpdate();
        protected virtual void OnDestroy() { }

        public ComponentLookup<T> GetComponentLookup<T>(bool isReadOnly = false) where T : struct, IComponentData
            => state.GetComponentLookup<T>(isReadOnly);

        protected internal EntityQuery GetEntityQuery(params ComponentType[] componentTypes) => state.GetEntityQuery(componentTypes);

        public void RequireForUpdate<T>() where T : struct, IComponentData => state.RequireForUpdate<T>();

        internal void CallCreate() => OnCreate();
        internal void CallUpdate() => OnUpdate();
        internal void CallDestroy() => OnDestroy();
    }
}
