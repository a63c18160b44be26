// Stand-in for Unity's Unity.Entities.EndSimulationEntityCommandBufferSystem (engine stand-in written for this project, not Unity's code).
using System;
using System.Collections.Generic;
using Unity.Collections;

namespace Unity.Entities
{
    // Plays back, at the end of each simulation update, the command buffers made through its Singleton.
    public class EndSimulationEntityCommandBufferSystem : SystemBase
    {
        // A component on a singleton entity of the world.
        public struct Singleton : IComponentData
        {
            internal EndSimulationEntityCommandBufferSystem system;

            public EntityCommandBuffer CreateCommandBuffer(WorldUnmanaged world)
            {
                if (system == null || world.world != system.World)
                    throw new InvalidOperationException("This EndSimulationEntityCommandBufferSystem.Singleton belongs to another World.");
                return system.CreateCommandBuffer();
            }
        }

        readonly List<EntityCommandBuffer> pending = new List<EntityCommandBuffer>();

        internal EntityCommandBuffer CreateCommandBuffer()
        {
            var ecb = new EntityCommandBuffer(Allocator.TempJob);
            pending.Add(ecb);
            return ecb;
        }

        protected override void OnCreate()
        {
            var e = EntityManager.CreateEntity(typeof(Singleton));
            EntityManager.SetComponentData(e, new Singleton { system = this });
        }

        // Each buffer plays back in the order made; a failing one is logged and the rest still play.
        protected override void OnUpdate()
        {
            var buffers = new List<EntityCommandBuffer>(pending);
            pending.Clear();
            foreach (var ecb in buffers)
            {
                try { ecb.Playback(EntityManager); }
                catch (Exception ex) { UnityEngine.Debug.LogException(ex); }
                finally { ecb.Dispose(); }
            }
        }

        protected override void OnDestroy()
        {
            foreach (var ecb in pending) ecb.Dispose();
            pending.Clear();
        }
    }
}
