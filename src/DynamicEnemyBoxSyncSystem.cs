/*
 * Each simulation frame, before EntityMoverSystem runs, copies the position and rotation of every
 * Alive Enemy entity's LocalTransform into its Box, scheduling the work in parallel after prior
 * dependencies.
 */
using Unity.Burst;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

[UpdateInGroup(typeof(SimulationSystemGroup))]
[UpdateBefore(typeof(EntityMoverSystem))]
[BurstCompile]
public partial struct DynamicEnemyBoxSyncSystem : ISystem
{
    public void OnCreate(ref SystemState state)
    {
        state.RequireForUpdate<Box>();
        state.RequireForUpdate<LocalTransform>();
    }

    [BurstCompile]
    public void OnUpdate(ref SystemState state)
    {
        state.Dependency = default(SyncJob).ScheduleParallel(state.Dependency);
    }

    [BurstCompile]
    [WithAll(typeof(Enemy))]
    [WithAll(typeof(Alive))]
    private partial struct SyncJob : IJobEntity
    {
        private void Execute(ref Box box, in LocalTransform tx)
        {
            box.position           = tx.Position;
            box.rotation           = tx.Rotation;
            // Recomputed every frame with the rotation so the cached inverse never lags behind it.
            box.inverseRotation    = math.inverse(tx.Rotation);
        }
    }
}
