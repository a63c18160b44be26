// Stand-in for Unity's Unity.Entities.EntityCommandBuffer, its ParallelWriter and EndSimulationEntityCommandBufferSystem (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;

namespace Unity.Entities
{
    using Command = Action<EntityStore, Dictionary<Entity, Entity>>;

    // Records structural changes to play back later on an EntityManager. Copies share one buffer.
    // Entities made in the buffer are placeholders (negative Index) until playback gives them real entities;
    // Entity fields of recorded component values that hold placeholders are rewritten then too.
    // Playback runs the commands ordered by sort key, then by recording order. A command on an entity that
    // no longer exists is skipped.
    public struct EntityCommandBuffer : IDisposable
    {
        readonly List<(int sortKey, Command run)> commands;

        public EntityCommandBuffer(Allocator allocator) => commands = new List<(int, Command)>();

        public ParallelWriter AsParallelWriter() => new ParallelWriter { buffer = this };

        public void Playback(EntityManager entityManager)
        {
            var made = new Dictionary<Entity, Entity>();   // placeholder -> real entity
            foreach (var c in commands.OrderBy(c => c.sortKey)) c.run(entityManager.store, made);
        }

        public void Dispose() => commands?.Clear();

        static Entity Resolve(Dictionary<Entity, Entity> made, Entity e) => e.Index < 0 ? made.GetValueOrDefault(e) : e;

        // Records from jobs: each command takes a sort key (e.g. the entity's index in the job's query) that
        // fixes its playback order whatever order the jobs recorded in.
        public struct ParallelWriter
        {
            internal EntityCommandBuffer buffer;

            void Record(int sortKey, Command run) => buffer.commands.Add((sortKey, run));

            public Entity CreateEntity(int sortKey)
            {
                var placeholder = new Entity { Index = -1 - buffer.commands.Count };
                Record(sortKey, (s, made) => made[placeholder] = s.Create().entity);
                return placeholder;
            }

            public void DestroyEntity(int sortKey, Entity e) => Record(sortKey, (s, made) => s.Destroy(Resolve(made, e)));

            public void AddComponent<T>(int sortKey, Entity e, T component) where T : struct, IComponentData
                => Record(sortKey, (s, made) =>
                {
                    object boxed = component;
                    EntityStore.Remap(boxed, x => Resolve(made, x));
                    if (s.Find(Resolve(made, e)) is { } r) r.components[typeof(T)] = boxed;
                });

            public void RemoveComponent<T>(int sortKey, Entity e) where T : struct, IComponentData
                => Record(sortKey, (s, made) => s.Find(Resolve(made, e))?.components.Remove(typeof(T)));
        }
    }

    // Plays back, at the end of each simulation update, the command buffers made through its Singleton.
    public class EndSimulationEntityCommandBufferSystem : SystemBase
    {
        // A component on a singleton entity of the world.
        public struct Singleton : IComponentData
        {
            internal List<EntityCommandBuffer> pending;

            public EntityCommandBuffer CreateCommandBuffer(WorldUnmanaged world)
            {
                var ecb = new EntityCommandBuffer(Allocator.TempJob);
                pending.Add(ecb);
                return ecb;
            }
        }

        readonly List<EntityCommandBuffer> pending = new List<EntityCommandBuffer>();

        protected override void OnCreate() => EntityManager.AddComponentData(EntityManager.CreateEntity(), new Singleton { pending = pending });

        protected override void OnUpdate()
        {
            var buffers = pending.ToList();
            pending.Clear();
            foreach (var ecb in buffers) ecb.Playback(EntityManager);
        }
    }
}
