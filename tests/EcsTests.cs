using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using Xunit;

public class EcsTests
{
    static EntityManager Entities => World.DefaultGameObjectInjectionWorld.EntityManager;

    [Fact]
    public void SpawnedEnemyWalksTowardTheBase()
    {
        Harness.StartOutdoors();
        var enemies = Entities.CreateEntityQuery(ComponentType.ReadOnly<Enemy>(), ComponentType.ReadOnly<Alive>());
        Assert.True(Engine.RunUntil(() => enemies.CalculateEntityCount() > 0));

        Entity enemy = enemies.ToEntityArray(Allocator.Temp)[0];
        float3 start = Entities.GetComponentData<LocalTransform>(enemy).Position;
        Engine.RunFor(0.5f);
        float3 now = Entities.GetComponentData<LocalTransform>(enemy).Position;

        Assert.True(now.z < start.z - 1f, $"enemy moved from {start} to {now}");
        Assert.Empty(Harness.Errors());
    }
}
