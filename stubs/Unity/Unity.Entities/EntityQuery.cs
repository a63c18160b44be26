// Stand-in for Unity's Unity.Entities.EntityQuery (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using Unity.Collections;

namespace Unity.Entities
{
    // The live entities that have every required component (and none of the excluded ones); prefab entities
    // are left out unless Prefab itself is required. Results are in creation order.
    public struct EntityQuery
    {
        internal readonly EntityStore store;
        internal readonly Type[] all;
        internal readonly Type[] none;

        internal EntityQuery(EntityStore store, ComponentType[] required, Type[] excluded)
        {
            this.store = store;
            all = new Type[required?.Length ?? 0];
            for (int i = 0; i < all.Length; i++)
            {
                EntityStore.CheckComponentType(required[i].type);
                all[i] = required[i].type;
            }
            none = excluded;
        }

        internal List<EntityStore.Record> Matches()
        {
            if (store == null) throw new InvalidOperationException("The EntityQuery was not created.");
            return store.Match(all, none);
        }

        public int CalculateEntityCount() => Matches().Count;
        public bool IsEmpty => Matches().Count == 0;
        public bool IsEmptyIgnoreFilter => IsEmpty;

        public NativeArray<Entity> ToEntityArray(Allocator allocator)
        {
            var m = Matches();
            var result = new NativeArray<Entity>(m.Count, allocator);
            for (int i = 0; i < m.Count; i++) result[i] = m[i].entity;
            return result;
        }

        public NativeArray<T> ToComponentDataArray<T>(Allocator allocator) where T : struct, IComponentData
        {
            CheckInQuery(typeof(T));
            var m = Matches();
            var result = new NativeArray<T>(m.Count, allocator);
            for (int i = 0; i < m.Count; i++) result[i] = (T)m[i].components[typeof(T)];
            return result;
        }

        public T GetSingleton<T>() where T : struct, IComponentData
        {
            CheckInQuery(typeof(T));
            return (T)Single(typeof(T)).components[typeof(T)];
        }

        public Entity GetSingletonEntity() => Single(all.Length > 0 ? all[0] : null).entity;

        void CheckInQuery(Type t)
        {
            if (Array.IndexOf(all, t) < 0)
                throw new InvalidOperationException($"Trying to get {t.Name} from an EntityQuery that does not require it.");
        }

        EntityStore.Record Single(Type t)
        {
            var m = Matches();
            if (m.Count != 1)
                throw new InvalidOperationException(
                    $"GetSingleton{(t == null ? "" : "<" + t.Name + ">")}() requires that exactly one entity exists that matches this query, but there are {m.Count}.");
            return m[0];
        }
    }
}
