// Stand-in for Unity's Unity.Entities.EntityManager, EntityQuery, ComponentLookup and the entity table behind them (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Unity.Collections;

namespace Unity.Entities
{
    // Each entity keeps its components boxed in a dictionary; entities are listed in creation order.
    internal sealed class EntityStore
    {
        internal sealed class Record
        {
            public Entity entity;
            public readonly Dictionary<Type, object> components = new Dictionary<Type, object>();
            public object owner;   // the SubScene that baked it (copied to instances), else null
        }

        readonly Dictionary<Entity, Record> byEntity = new Dictionary<Entity, Record>();
        internal readonly List<Record> ordered = new List<Record>();
        // Prefab and instance groups: root -> every member (Unity keeps this in LinkedEntityGroup).
        internal readonly Dictionary<Entity, List<Entity>> groups = new Dictionary<Entity, List<Entity>>();
        int last;

        internal Record Create()
        {
            var r = new Record { entity = new Entity { Index = ++last, Version = 1 } };
            byEntity[r.entity] = r;
            ordered.Add(r);
            return r;
        }

        internal Record Find(Entity e) => byEntity.GetValueOrDefault(e);
        internal Record Get(Entity e) => Find(e) ?? throw new ArgumentException($"{e} does not exist.");

        // A group's root takes the rest of its group with it.
        internal void Destroy(Entity e)
        {
            if (!byEntity.Remove(e, out var r)) return;
            ordered.Remove(r);
            if (groups.Remove(e, out var members)) foreach (var m in members) Destroy(m);
        }

        // A snapshot of the live entities having all of `all` and none of `none` (prefabs only when Prefab is
        // in `all`), in creation order.
        internal List<Record> Match(Type[] all, Type[] none)
        {
            var skip = all.Contains(typeof(Prefab)) ? none : none.Append(typeof(Prefab)).ToArray();
            return ordered.Where(r => all.All(r.components.ContainsKey) && !skip.Any(r.components.ContainsKey)).ToList();
        }

        internal void Clear()
        {
            byEntity.Clear();
            ordered.Clear();
            groups.Clear();
        }

        static readonly Dictionary<Type, FieldInfo[]> entityFields = new Dictionary<Type, FieldInfo[]>();

        // Rewrites the Entity fields of a boxed component in place (instances pointing at their own group,
        // command-buffer placeholders at the real entities).
        internal static void Remap(object boxed, Func<Entity, Entity> map)
        {
            var t = boxed.GetType();
            if (!entityFields.TryGetValue(t, out var fields))
                entityFields[t] = fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => f.FieldType == typeof(Entity)).ToArray();
            foreach (var f in fields) f.SetValue(boxed, map((Entity)f.GetValue(boxed)));
        }
    }

    // A view of one world's entities; copies share the world. Structural changes take effect at once.
    public struct EntityManager
    {
        internal EntityStore store;

        public Entity CreateEntity(params ComponentType[] types)
        {
            var r = store.Create();
            foreach (var t in types) r.components[t.type] = Activator.CreateInstance(t.type);
            return r.entity;
        }

        public bool Exists(Entity entity) => store.Find(entity) != null;
        public bool HasComponent<T>(Entity entity) => store.Find(entity)?.components.ContainsKey(typeof(T)) == true;

        // Adds T with its default value; false (and no change) when the entity already has it.
        public bool AddComponent<T>(Entity entity) where T : struct, IComponentData
            => store.Get(entity).components.TryAdd(typeof(T), default(T));

        // Adds T and sets its value (the value is set even when the entity had T already).
        public bool AddComponentData<T>(Entity entity, T componentData) where T : struct, IComponentData
        {
            var c = store.Get(entity).components;
            bool added = !c.ContainsKey(typeof(T));
            c[typeof(T)] = componentData;
            return added;
        }

        public bool RemoveComponent<T>(Entity entity) where T : struct, IComponentData
            => store.Get(entity).components.Remove(typeof(T));

        public T GetComponentData<T>(Entity entity) where T : struct, IComponentData
            => store.Get(entity).components.TryGetValue(typeof(T), out var v) ? (T)v : throw Missing<T>(entity);

        public void SetComponentData<T>(Entity entity, T componentData) where T : struct, IComponentData
        {
            var c = store.Get(entity).components;
            if (!c.ContainsKey(typeof(T))) throw Missing<T>(entity);
            c[typeof(T)] = componentData;
        }

        static ArgumentException Missing<T>(Entity e) => new ArgumentException($"{e} has no {typeof(T).Name}.");

        public void DestroyEntity(Entity entity) => store.Destroy(entity);

        // Copies the entity, and when it is the root of a group (a baked prefab or an instance of one) every
        // member of the group; the copies lose Prefab and their Entity fields that pointed inside the group
        // point at the matching copies. Returns the copy of the given entity.
        public Entity Instantiate(Entity srcEntity)
        {
            var s = store;
            var map = new Dictionary<Entity, Entity>();
            var copies = new List<EntityStore.Record>();
            foreach (var m in s.groups.GetValueOrDefault(srcEntity) ?? new List<Entity> { srcEntity })
            {
                var src = s.Find(m);
                if (src == null) continue;
                var r = s.Create();
                r.owner = src.owner;
                foreach (var kv in src.components)
                    if (kv.Key != typeof(Prefab)) r.components[kv.Key] = RuntimeHelpers.GetObjectValue(kv.Value);
                map[m] = r.entity;
                copies.Add(r);
            }
            foreach (var r in copies)
                foreach (var v in r.components.Values) EntityStore.Remap(v, e => map.GetValueOrDefault(e, e));
            var root = map[srcEntity];
            if (copies.Count > 1) s.groups[root] = copies.Select(r => r.entity).ToList();
            return root;
        }

        public EntityQuery CreateEntityQuery(params ComponentType[] requiredComponents) => new EntityQuery(store, requiredComponents);
    }

    // The live entities that have every required component; prefab entities are left out unless Prefab itself
    // is required. Results are in creation order.
    public struct EntityQuery
    {
        readonly EntityStore store;
        readonly Type[] all;

        internal EntityQuery(EntityStore store, ComponentType[] required)
        {
            this.store = store;
            all = required.Select(c => c.type).ToArray();
        }

        List<EntityStore.Record> Matches => store.Match(all, Type.EmptyTypes);

        public int CalculateEntityCount() => Matches.Count;
        public bool IsEmpty => Matches.Count == 0;
        public bool IsEmptyIgnoreFilter => IsEmpty;

        public NativeArray<Entity> ToEntityArray(Allocator allocator) => ToArray(allocator, r => r.entity);
        public NativeArray<T> ToComponentDataArray<T>(Allocator allocator) where T : struct, IComponentData
            => ToArray(allocator, r => (T)r.components[typeof(T)]);

        NativeArray<T> ToArray<T>(Allocator allocator, Func<EntityStore.Record, T> get) where T : struct
        {
            var m = Matches;
            var result = new NativeArray<T>(m.Count, allocator);
            for (int i = 0; i < m.Count; i++) result[i] = get(m[i]);
            return result;
        }

        public T GetSingleton<T>() where T : struct, IComponentData => (T)Single.components[typeof(T)];
        public Entity GetSingletonEntity() => Single.entity;

        EntityStore.Record Single
        {
            get
            {
                var m = Matches;
                return m.Count == 1 ? m[0] : throw new InvalidOperationException($"GetSingleton needs exactly one matching entity, not {m.Count}.");
            }
        }
    }

    // Random access to one component type of every entity of a world (prefab entities included).
    public struct ComponentLookup<T> where T : struct, IComponentData
    {
        EntityStore store;

        internal ComponentLookup(EntityStore store) { this.store = store; }

        public void Update(ref SystemState state) => store = state.world.store;
        public bool HasComponent(Entity entity) => new EntityManager { store = store }.HasComponent<T>(entity);
        public T this[Entity entity] => new EntityManager { store = store }.GetComponentData<T>(entity);
    }
}
