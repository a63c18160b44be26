// Stand-in for Unity's Unity.Entities.EntityManager (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;

namespace Unity.Entities
{
    // A view of one world's entities; copies share the world. Structural changes take effect at once.
    public struct EntityManager
    {
        internal EntityStore store;

        internal EntityManager(EntityStore store) { this.store = store; }

        EntityStore Store
        {
            get
            {
                if (store == null) throw new InvalidOperationException("This EntityManager does not belong to a World.");
                store.CheckAlive();
                return store;
            }
        }

        public Entity CreateEntity(params ComponentType[] types)
        {
            var s = Store;
            foreach (var t in types) EntityStore.CheckComponentType(t.type);
            var r = s.Create();
            foreach (var t in types) r.Put(t.type, Activator.CreateInstance(t.type));
            return r.entity;
        }

        public bool Exists(Entity entity) => Store.Find(entity) != null;

        public bool HasComponent<T>(Entity entity) => Store.Find(entity)?.components.ContainsKey(typeof(T)) ?? false;

        // Adds T with its default value; false (and no change) when the entity already has it.
        public bool AddComponent<T>(Entity entity) where T : struct, IComponentData
        {
            var r = Store.Get(entity);
            if (r.components.ContainsKey(typeof(T))) return false;
            r.Put(typeof(T), default(T));
            return true;
        }

        // Adds T and sets its value (the value is set even when the entity had T already).
        public bool AddComponentData<T>(Entity entity, T componentData) where T : struct, IComponentData
        {
            var r = Store.Get(entity);
            bool added = !r.components.ContainsKey(typeof(T));
            r.Put(typeof(T), componentData);
            return added;
        }

        public bool RemoveComponent<T>(Entity entity) where T : struct, IComponentData
            => Store.Get(entity).Drop(typeof(T));

        public T GetComponentData<T>(Entity entity) where T : struct, IComponentData
        {
            var r = Store.Get(entity);
            if (!r.components.TryGetValue(typeof(T), out var v))
                throw new ArgumentException($"A component with type:{typeof(T).Name} has not been added to the entity {entity}.");
            return (T)v;
        }

        public void SetComponentData<T>(Entity entity, T componentData) where T : struct, IComponentData
        {
            var r = Store.Get(entity);
            if (!r.components.ContainsKey(typeof(T)))
                throw new ArgumentException($"A component with type:{typeof(T).Name} has not been added to the entity {entity}.");
            r.components[typeof(T)] = componentData;
        }

        // Destroys the entity; an instantiated or prefab root takes the rest of its group with it.
        public void DestroyEntity(Entity entity)
        {
            Store.Get(entity);
            store.Destroy(entity);
        }

        // Copies the entity, and when it is the root of a group (a baked prefab or an instance of one) every
        // member of the group; the copies lose Prefab and their Entity fields that pointed inside the group
        // point at the matching copies. Returns the copy of the given entity.
        public Entity Instantiate(Entity srcEntity)
        {
            var s = Store;
            s.Get(srcEntity);
            var members = s.GroupOf(srcEntity) ?? new List<Entity> { srcEntity };
            var map = new Dictionary<Entity, Entity>();
            var copies = new List<EntityStore.Record>();
            foreach (var m in members)
            {
                var src = s.Find(m);
                if (src == null) continue;
                var r = s.Create();
                r.owner = src.owner;
                foreach (var kv in src.components)
                    if (kv.Key != typeof(Prefab)) r.Put(kv.Key, EntityStore.Copy(kv.Value));
                map[m] = r.entity;
                copies.Add(r);
            }
            Func<Entity, Entity> remap = e => map.TryGetValue(e, out var c) ? c : e;
            foreach (var r in copies)
                foreach (var t in new List<Type>(r.components.Keys))
                    if (EntityFields.HasAny(t)) r.components[t] = EntityFields.Remap(r.components[t], remap);
            var root = map[srcEntity];
            if (copies.Count > 1)
            {
                var group = new List<Entity>();
                foreach (var r in copies) group.Add(r.entity);
                s.SetGroup(root, group);
            }
            return root;
        }

        public EntityQuery CreateEntityQuery(params ComponentType[] requiredComponents)
            => new EntityQuery(Store, requiredComponents, null);
    }
}
