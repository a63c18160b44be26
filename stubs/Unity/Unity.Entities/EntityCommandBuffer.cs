// Stand-in for Unity's Unity.Entities.EntityCommandBuffer and its ParallelWriter (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using Unity.Collections;

namespace Unity.Entities
{
    // Records structural changes to play back later on an EntityManager. Copies share one buffer.
    // Entities made in the buffer are placeholders (negative Index) until playback gives them real entities;
    // Entity fields of recorded component values that hold placeholders are rewritten then too.
    // Playback runs the commands ordered by sort key, then by recording order; commands recorded without a
    // sort key (not through the ParallelWriter) use int.MaxValue. A command on an entity that no longer
    // exists (or a placeholder that was never made) is skipped.
    public struct EntityCommandBuffer : IDisposable
    {
        enum Kind { Create, Instantiate, Destroy, Add, Set, Remove }

        struct Command
        {
            public int sortKey;
            public long seq;
            public Kind kind;
            public Entity entity;      // the target (or the source of Instantiate)
            public Entity placeholder; // Create / Instantiate: the entity handed back when recording
            public Type type;
            public object value;
        }

        sealed class Data
        {
            public readonly List<Command> commands = new List<Command>();
            public int placeholders;
            public long seq;
            public bool played, disposed;
        }

        const int NoSortKey = int.MaxValue;
        readonly Data data;

        public EntityCommandBuffer(Allocator allocator)
        {
            if (allocator <= Allocator.None) throw new ArgumentException("Allocator must be Temp, TempJob or Persistent", nameof(allocator));
            data = new Data();
        }

        internal bool IsCreated => data != null && !data.disposed;

        Entity Record(int sortKey, Kind kind, Entity entity, Type type = null, object value = null)
        {
            if (data == null) throw new InvalidOperationException("The EntityCommandBuffer was not created.");
            lock (data)
            {
                if (data.disposed) throw new ObjectDisposedException("EntityCommandBuffer", "The EntityCommandBuffer has been disposed.");
                if (data.played) throw new InvalidOperationException("The EntityCommandBuffer has already been played back; no more commands can be recorded.");
                if (kind != Kind.Create && entity == Entity.Null)
                    throw new ArgumentException("Invalid Entity.Null passed to an EntityCommandBuffer command.");
                if (type != null) EntityStore.CheckComponentType(type);
                var placeholder = kind == Kind.Create || kind == Kind.Instantiate
                    ? new Entity { Index = -(++data.placeholders), Version = 0 }
                    : Entity.Null;
                data.commands.Add(new Command
                {
                    sortKey = sortKey, seq = data.seq++, kind = kind, entity = entity,
                    placeholder = placeholder, type = type, value = value,
                });
                return placeholder;
            }
        }

        public Entity CreateEntity() => Record(NoSortKey, Kind.Create, Entity.Null);
        public Entity Instantiate(Entity e) => Record(NoSortKey, Kind.Instantiate, e);
        public void DestroyEntity(Entity e) => Record(NoSortKey, Kind.Destroy, e);
        public void AddComponent<T>(Entity e, T component) where T : struct, IComponentData => Record(NoSortKey, Kind.Add, e, typeof(T), component);
        public void AddComponent<T>(Entity e) where T : struct, IComponentData => Record(NoSortKey, Kind.Add, e, typeof(T), default(T));
        public void SetComponent<T>(Entity e, T component) where T : struct, IComponentData => Record(NoSortKey, Kind.Set, e, typeof(T), component);
        public void RemoveComponent<T>(Entity e) where T : struct, IComponentData => Record(NoSortKey, Kind.Remove, e, typeof(T));

        public ParallelWriter AsParallelWriter()
        {
            if (!IsCreated) throw new InvalidOperationException("The EntityCommandBuffer was not created or has been disposed.");
            return new ParallelWriter(this);
        }

        public void Playback(EntityManager entityManager)
        {
            if (!IsCreated) throw new InvalidOperationException("The EntityCommandBuffer was not created or has been disposed.");
            if (data.played) throw new InvalidOperationException("The EntityCommandBuffer has already been played back.");
            var store = entityManager.store ?? throw new InvalidOperationException("The EntityManager does not belong to a World.");
            store.CheckAlive();
            data.played = true;

            var commands = new List<Command>(data.commands);
            commands.Sort((a, b) => a.sortKey != b.sortKey ? a.sortKey.CompareTo(b.sortKey) : a.seq.CompareTo(b.seq));
            var made = new Dictionary<Entity, Entity>();
            Func<Entity, Entity> resolve = e => e.Index < 0 ? (made.TryGetValue(e, out var real) ? real : Entity.Null) : e;

            foreach (var c in commands)
            {
                if (c.kind == Kind.Create)
                {
                    made[c.placeholder] = store.Create().entity;
                    continue;
                }
                var target = resolve(c.entity);
                var record = store.Find(target);
                if (record == null) continue;
                switch (c.kind)
                {
                    case Kind.Instantiate:
                        made[c.placeholder] = entityManager.Instantiate(target);
                        break;
                    case Kind.Destroy:
                        store.Destroy(target);
                        break;
                    case Kind.Add:
                        record.Put(c.type, EntityFields.Remap(EntityStore.Copy(c.value), resolve));
                        break;
                    case Kind.Set:
                        if (!record.components.ContainsKey(c.type))
                            throw new ArgumentException($"EntityCommandBuffer.SetComponent: a component with type:{c.type.Name} has not been added to the entity {target}.");
                        record.components[c.type] = EntityFields.Remap(EntityStore.Copy(c.value), resolve);
                        break;
                    case Kind.Remove:
                        record.Drop(c.type);
                        break;
                }
            }
        }

        public void Dispose()
        {
            if (data == null) return;
            lock (data)
            {
                data.disposed = true;
                data.commands.Clear();
            }
        }

        // Records from jobs: each command takes a sort key (e.g. the entity's index in the job's query) that
        // fixes its playback order whatever order the jobs recorded in.
        public struct ParallelWriter
        {
            readonly EntityCommandBuffer buffer;

            internal ParallelWriter(EntityCommandBuffer buffer) { this.buffer = buffer; }

            public Entity CreateEntity(int sortKey) => buffer.Record(sortKey, Kind.Create, Entity.Null);
            public Entity Instantiate(int sortKey, Entity e) => buffer.Record(sortKey, Kind.Instantiate, e);
            public void DestroyEntity(int sortKey, Entity e) => buffer.Record(sortKey, Kind.Destroy, e);
            public void AddComponent<T>(int sortKey, Entity e, T component) where T : struct, IComponentData
                => buffer.Record(sortKey, Kind.Add, e, typeof(T), component);
            public void AddComponent<T>(int sortKey, Entity e) where T : struct, IComponentData
                => buffer.Record(sortKey, Kind.Add, e, typeof(T), default(T));
            public void SetComponent<T>(int sortKey, Entity e, T component) where T : struct, IComponentData
                => buffer.Record(sortKey, Kind.Set, e, typeof(T), component);
            public void RemoveComponent<T>(int sortKey, Entity e) where T : struct, IComponentData
                => buffer.Record(sortKey, Kind.Remove, e, typeof(T));
        }
    }
}
