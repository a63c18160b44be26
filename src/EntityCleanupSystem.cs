/*
 * Each simulation frame, entities without Alive are removed: combat entities may spawn an
 * explosion at their position and have their score enqueued twice, and explosion entities are
 * destroyed. Both jobs record destroys into one parallel command buffer that the end-of-simulation
 * buffer system plays back, and the second job is chained after the first.
 */
using Unity.Entities;
using Unity.Burst;
using Unity.Collections;

[BurstCompile]
[UpdateInGroup(typeof(SimulationSystemGroup))]
public partial struct EntityCleanupSystem : ISystem
{
    private ComponentLookup<WeaponVFX> vfxLookup;

    public void OnCreate(ref SystemState state)
    {
        // This lookup provides random access during the parallel job.
        vfxLookup = state.GetComponentLookup<WeaponVFX>(false);
    }

    [BurstCompile]
    public void OnUpdate(ref SystemState state)
    {
        // The cached lookup must be refreshed every update before a job uses it.
        vfxLookup.Update(ref state);

        var ecbSingleton = SystemAPI.GetSingleton<EndSimulationEntityCommandBufferSystem.Singleton>();
        // Parallel-writer commands need a sort key; the entity's index in the query keeps playback
        // order deterministic.
        var ecb = ecbSingleton.CreateCommandBuffer(state.WorldUnmanaged).AsParallelWriter();

        var stopIndices = new NativeList<int>(Allocator.TempJob);
        var cleanupDead = new CleanupDeadEntitiesJob
        {
            ECB = ecb,
            VFXLookup = vfxLookup,
            StopIndices = stopIndices.AsParallelWriter()
        };
        var cleanupExplosions = new CleanupExplosionsJob { ECB = ecb };

        state.Dependency = cleanupDead.ScheduleParallel(state.Dependency);
        state.Dependency = cleanupExplosions.ScheduleParallel(state.Dependency);

        // The TempJob list is referenced by the scheduled job, so both jobs must finish before it
        // is disposed.
        state.Dependency.Complete();
        stopIndices.Dispose();
    }

    [WithNone(typeof(Alive))]
    [BurstCompile]
    private partial struct CleanupDeadEntitiesJob : IJobEntity
    {
        public EntityCommandBuffer.ParallelWriter ECB;
        
        [NativeDisableParallelForRestriction]
        public ComponentLookup<WeaponVFX> VFXLookup;
        
        public NativeList<int>.ParallelWriter StopIndices;

        /// <summary>
        /// Runs only for entities that have CombatEntity and EntityWeapon but lack Alive.
        /// </summary>
        public void Execute(Entity entity, in CombatEntity et, in EntityWeapon wp, [EntityIndexInQuery] int sortKey)
        {
            // The explosion's strength is the weapon's explosive damage.
            float finalStrength = wp.damage.explosive; 

            if (et.explodeOnDestroy)
            {
                ExplosionCreator.CreateParallel(ECB, sortKey, et.position, finalStrength, 0);
            }

            KillScoreQueue.Enqueue(et.score);
            ScavScoreQueue.Enqueue(et.score);
            // The destroy is deferred until playback, so the entity still exists for later systems
            // this frame.
            ECB.DestroyEntity(sortKey, entity);
        }
    }

    [WithAll(typeof(Explosion))]
    [WithNone(typeof(Alive))]
    [BurstCompile]
    public partial struct CleanupExplosionsJob : IJobEntity
    {
        public EntityCommandBuffer.ParallelWriter ECB;

        public void Execute(Entity entity, [EntityIndexInQuery] int sortKey)
        {
            ECB.DestroyEntity(sortKey, entity);
        }
    }
}
