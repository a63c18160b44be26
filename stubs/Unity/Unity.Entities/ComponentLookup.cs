// Stand-in for Unity's Unity.Entities.ComponentLookup<T> (engine stand-in written for this project, not Unity's code).
using System;

namespace Unity.Entities
{
    // Random access to one component type of every entity of a world (prefab entities included).
    public struct ComponentLookup<T> where T : struct, IComponentData
    {
        EntityStore store;
        readonly bool readOnly;

        internal ComponentLookup(EntityStore store, bool isReadOnly)
        {
            this.store = store;
            readOnly = isReadOnly;
        }

        public void Update(ref SystemState state) => Rebind(state.world.store);
        public void Update(SystemBase system) => Rebind(system.CheckedStateRef.world.store);

        void Rebind(EntityStore s)
        {
            s.CheckAlive();
            store = s;
        }

        EntityStore Store
        {
            get
            {
                if (store == null) throw new InvalidOperationException($"The ComponentLookup<{typeof(T).Name}> was not created.");
                store.CheckAlive();
                return store;
            }
        }

        public bool HasComponent(Entity entity) => Store.Find(entity)?.components.ContainsKey(typeof(T)) ?? false;

        public bool TryGetComponent(Entity entity, out T componentData)
        {
            var r = Store.Find(entity);
            if (r != null && r.components.TryGetValue(typeof(T), out var v))
            {
                componentData = (T)v;
                return true;
            }
            componentData = default;
            return false;
        }

        public T this[Entity entity]
        {
            get
            {
                if (TryGetComponent(entity, out var v)) return v;
                throw new ArgumentException($"A component with type:{typeof(T).Name} has not been added to the entity {entity}.");
            }
            set
            {
                if (readOnly) throw new InvalidOperationException($"The ComponentLookup<{typeof(T).Name}> is read-only; it cannot be written to.");
                var r = Store.Find(entity);
                if (r == null || !r.components.ContainsKey(typeof(T)))
                    throw new ArgumentException($"A component with type:{typeof(T).Name} has not been added to the entity {entity}.");
                r.components[typeof(T)] = value;
            }
        }
    }
}
