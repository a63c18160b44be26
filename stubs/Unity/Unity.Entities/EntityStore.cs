// Part of the stand-in for Unity's Unity.Entities: the entity table behind EntityManager, queries, lookups and jobs (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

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
            public bool alive = true;
            public EntityStore store;

            // Adds or sets a component; adding a type changes which queries match, so it bumps the store's version.
            public void Put(Type type, object value)
            {
                if (!components.ContainsKey(type)) store.version++;
                components[type] = value;
            }

            public bool Drop(Type type)
            {
                if (!components.Remove(type)) return false;
                store.version++;
                return true;
            }
        }

        readonly List<Record> slots = new List<Record>();
        readonly List<int> versions = new List<int>();
        readonly Stack<int> freeIndices = new Stack<int>();
        readonly List<Record> ordered = new List<Record>();
        int deadInOrdered;
        // Prefab and instance groups: root -> every member, root first (Unity keeps this in LinkedEntityGroup).
        readonly Dictionary<Entity, List<Entity>> groups = new Dictionary<Entity, List<Entity>>();
        internal bool disposed;
        // Bumped by every structural change; query results are cached per version.
        int version;
        readonly Dictionary<string, (int version, List<Record> records)> matchCache = new Dictionary<string, (int, List<Record>)>();

        internal void CheckAlive()
        {
            if (disposed) throw new ObjectDisposedException("World", "The World that owns this EntityManager has been disposed.");
        }

        internal Record Create()
        {
            CheckAlive();
            int index;
            if (freeIndices.Count > 0) index = freeIndices.Pop();
            else
            {
                index = slots.Count;
                slots.Add(null);
                versions.Add(1);
            }
            var r = new Record { entity = new Entity { Index = index, Version = versions[index] }, store = this };
            version++;
            slots[index] = r;
            ordered.Add(r);
            return r;
        }

        internal Record Find(Entity e)
        {
            CheckAlive();
            if (e.Index < 0 || e.Index >= slots.Count) return null;
            var r = slots[e.Index];
            return r != null && r.entity.Version == e.Version ? r : null;
        }

        internal Record Get(Entity e)
        {
            var r = Find(e);
            if (r == null) throw new ArgumentException($"{e} does not exist (it was destroyed or never created).");
            return r;
        }

        internal void Destroy(Entity e)
        {
            var r = Find(e);
            if (r == null) return;
            if (groups.TryGetValue(e, out var members))
            {
                groups.Remove(e);
                foreach (var m in members) if (m != e) Destroy(m);
            }
            r.alive = false;
            version++;
            slots[e.Index] = null;
            versions[e.Index] = e.Version + 1;
            freeIndices.Push(e.Index);
            deadInOrdered++;
            if (deadInOrdered > 64 && deadInOrdered > ordered.Count / 2)
            {
                ordered.RemoveAll(x => !x.alive);
                deadInOrdered = 0;
            }
        }

        // Live entities in creation order (a snapshot, so callers may change the table while walking it).
        internal List<Record> All()
        {
            CheckAlive();
            var list = new List<Record>(ordered.Count - deadInOrdered);
            foreach (var r in ordered) if (r.alive) list.Add(r);
            return list;
        }

        // The live entities having all of `all` and none of `none` (prefabs only when Prefab is in `all`), in
        // creation order. The list is shared until the next structural change: callers must not change it.
        internal List<Record> Match(Type[] all, Type[] none)
        {
            CheckAlive();
            string key = Key(all, none);
            if (matchCache.TryGetValue(key, out var hit) && hit.version == version) return hit.records;
            var list = Scan(all, none);
            matchCache[key] = (version, list);
            return list;
        }

        static string Key(Type[] all, Type[] none)
        {
            var sb = new System.Text.StringBuilder();
            foreach (var t in all) sb.Append(t.TypeHandle.Value.ToInt64()).Append(',');
            sb.Append('|');
            if (none != null) foreach (var t in none) sb.Append(t.TypeHandle.Value.ToInt64()).Append(',');
            return sb.ToString();
        }

        List<Record> Scan(Type[] all, Type[] none)
        {
            bool wantsPrefabs = Array.IndexOf(all, typeof(Prefab)) >= 0;
            var list = new List<Record>();
            foreach (var r in ordered)
            {
                if (!r.alive) continue;
                if (!wantsPrefabs && r.components.ContainsKey(typeof(Prefab))) continue;
                bool ok = true;
                foreach (var t in all) if (!r.components.ContainsKey(t)) { ok = false; break; }
                if (ok && none != null)
                    foreach (var t in none) if (r.components.ContainsKey(t)) { ok = false; break; }
                if (ok) list.Add(r);
            }
            return list;
        }

        internal List<Entity> GroupOf(Entity root) => groups.TryGetValue(root, out var g) ? g : null;
        internal void SetGroup(Entity root, List<Entity> members) => groups[root] = members;

        internal void Clear()
        {
            slots.Clear();
            versions.Clear();
            freeIndices.Clear();
            ordered.Clear();
            groups.Clear();
            matchCache.Clear();
            disposed = true;
        }

        internal static void CheckComponentType(Type t)
        {
            if (t == null || !t.IsValueType || !typeof(IComponentData).IsAssignableFrom(t))
                throw new ArgumentException($"{t?.Name ?? "null"} is not an IComponentData struct.");
        }

        internal static object Copy(object boxed) => RuntimeHelpers.GetObjectValue(boxed);
    }

    // Finds Entity fields inside component values (also inside nested structs) and rewrites them; used to point
    // instantiated groups at their own members and command-buffer placeholders at the real entities.
    internal static class EntityFields
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        static FieldInfo[] Fields(Type t)
        {
            lock (cache)
            {
                if (cache.TryGetValue(t, out var f)) return f;
                cache[t] = Array.Empty<FieldInfo>();  // guards recursion while the type is being looked at
                var list = new List<FieldInfo>();
                if (t.IsValueType && !t.IsPrimitive && !t.IsEnum)
                    foreach (var fi in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        if (fi.FieldType == typeof(Entity) || (fi.FieldType.IsValueType && Fields(fi.FieldType).Length > 0))
                            list.Add(fi);
                return cache[t] = list.ToArray();
            }
        }

        internal static bool HasAny(Type t) => t == typeof(Entity) || Fields(t).Length > 0;

        // Rewrites the Entity fields of a boxed value in place and returns the box.
        internal static object Remap(object boxed, Func<Entity, Entity> map)
        {
            if (boxed == null) return null;
            foreach (var f in Fields(boxed.GetType()))
            {
                if (f.FieldType == typeof(Entity))
                {
                    var e = (Entity)f.GetValue(boxed);
                    var m = map(e);
                    if (m != e) f.SetValue(boxed, m);
                }
                else f.SetValue(boxed, Remap(f.GetValue(boxed), map));
            }
            return boxed;
        }
    }
}
