/*
 * Each frame, ahead of EntityMoverSystem, this rebuilds SortedEnemies and rewrites EntityTracking
 * in three passes. Every living enemy gets the base target point, then the enemies are sorted by
 * distance, then each living unit scans all enemies for the closest one. All work runs through
 * EntityManager on the main thread, and the unit pass costs units times enemies distance checks.
 */
using System;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

/// <summary>
/// Lists the living enemies nearest the base target first and writes every unit's tracking: enemies
/// target the base target point, towers and other units the nearest living enemy.
/// </summary>
[UpdateInGroup(typeof(SimulationSystemGroup))]
[UpdateBefore(typeof(EntityMoverSystem))]
public partial class EnemySortingSystem : SystemBase
{
    /// <summary>
    /// Enemies ordered nearest first. The list is allocated as Persistent in OnCreate and owned
    /// here, so readers must not dispose it; its contents hold until the next update clears them.
    /// </summary>
    public NativeList<Entity> SortedEnemies;

    private EntityQuery enemyQuery;
    private EntityQuery unitQuery;
    private EntityQuery targetQuery;

    protected override void OnCreate()
    {
        SortedEnemies = new NativeList<Entity>(Allocator.Persistent);
        enemyQuery = GetEntityQuery(ComponentType.ReadOnly<Enemy>(), ComponentType.ReadOnly<Alive>(),
            ComponentType.ReadOnly<LocalTransform>(), ComponentType.ReadWrite<EntityTracking>());
        unitQuery = GetEntityQuery(ComponentType.ReadOnly<Unit>(), ComponentType.ReadOnly<Alive>(),
            ComponentType.ReadOnly<LocalTransform>(), ComponentType.ReadWrite<EntityTracking>());
        targetQuery = GetEntityQuery(ComponentType.ReadOnly<BaseTargetPoint>());
    }

    protected override void OnDestroy()
    {
        // IsCreated guards against disposing a list that was never allocated.
        if (SortedEnemies.IsCreated) SortedEnemies.Dispose();
    }

    protected override void OnUpdate()
    {
        SortedEnemies.Clear();

        // Without a base target point the enemies are still listed, but get no target.
        Entity baseEntity = Entity.Null;
        float3 basePosition = float3.zero;
        // GetSingletonEntity throws when more than one entity has a BaseTargetPoint, so the base
        // point must be unique.
        if (!targetQuery.IsEmpty)
        {
            baseEntity = targetQuery.GetSingletonEntity();
            basePosition = EntityManager.GetComponentData<BaseTargetPoint>(baseEntity).Position;
        }

        var enemies = enemyQuery.ToEntityArray(Allocator.Temp);
        var enemyTransforms = enemyQuery.ToComponentDataArray<LocalTransform>(Allocator.Temp);

        var distances = new float[enemies.Length];
        var order = new Entity[enemies.Length];
        for (int i = 0; i < enemies.Length; i++)
        {
            float3 position = enemyTransforms[i].Position;
            distances[i] = math.distance(position, basePosition);
            order[i] = enemies[i];

            var tracking = EntityManager.GetComponentData<EntityTracking>(enemies[i]);
            tracking.target = baseEntity;
            // Without a base, the enemy's target position is its own position and its distance is
            // 0. distances[i] still measures to the world origin and drives the sort.
            tracking.targetPosition = baseEntity == Entity.Null ? position : basePosition;
            tracking.distance = baseEntity == Entity.Null ? 0f : distances[i];
            EntityManager.SetComponentData(enemies[i], tracking);
        }

        // This sorts distances ascending and reorders order in step with it. For example, enemies
        // A, B and C at 5, 2 and 9 become B, A, C. Equal distances may land in any order.
        Array.Sort(distances, order);
        foreach (var enemy in order)
            SortedEnemies.Add(enemy);

        var units = unitQuery.ToEntityArray(Allocator.Temp);
        var unitTransforms = unitQuery.ToComponentDataArray<LocalTransform>(Allocator.Temp);
        for (int u = 0; u < units.Length; u++)
        {
            Entity nearest = Entity.Null;
            float3 nearestPosition = float3.zero;
            // This starts at float.MaxValue so the first enemy always wins. With no enemies, the
            // unit keeps Entity.Null, position zero and distance 0.
            float nearestDistance = float.MaxValue;
            for (int i = 0; i < enemies.Length; i++)
            {
                float d = math.distance(unitTransforms[u].Position, enemyTransforms[i].Position);
                if (d < nearestDistance)
                {
                    nearest = enemies[i];
                    nearestPosition = enemyTransforms[i].Position;
                    nearestDistance = d;
                }
            }

            var tracking = EntityManager.GetComponentData<EntityTracking>(units[u]);
            tracking.target = nearest;
            tracking.targetPosition = nearestPosition;
            tracking.distance = nearest == Entity.Null ? 0f : nearestDistance;
            EntityManager.SetComponentData(units[u], tracking);
        }

        enemies.Dispose();
        enemyTransforms.Dispose();
        units.Dispose();
        unitTransforms.Dispose();
    }
}
