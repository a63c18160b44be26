/*
 * Tests the outdoor entity scene: the values baked from its sub scene, the spawner's limits, enemy
 * walking and climbing, tower aiming, death with explosion and score, and the static enemy grid.
 * The helpers read the default world's EntityManager each time they are called, so they work on
 * whatever world the latest Harness.StartOutdoors made. Tests place their own enemies through
 * Enemy after StopSpawning, then advance frames with Engine and read component data back.
 */
using System.Linq;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using Xunit;

public class EcsTests
{
    static EntityManager Entities => World.DefaultGameObjectInjectionWorld.EntityManager;
    /// <summary>
    /// Each call creates a new query rather than reusing one.
    /// </summary>
    static EntityQuery Query<T>() => Entities.CreateEntityQuery(ComponentType.ReadOnly<T>());
    /// <summary>
    /// GetSingletonEntity throws unless exactly one entity matches, so this also asserts that T is
    /// unique.
    /// </summary>
    static Entity Single<T>() => Query<T>().GetSingletonEntity();
    static T Data<T>(Entity e) where T : struct, IComponentData => Entities.GetComponentData<T>(e);
    static EntityQuery Living => Entities.CreateEntityQuery(ComponentType.ReadOnly<Enemy>(), ComponentType.ReadOnly<Alive>());

    /// <summary>An enemy from the spawner's prefab, put at a position.</summary>
    static Entity Enemy(float3 position)
    {
        // The new entity is a copy of the spawner's prefab.
        Entity enemy = Entities.Instantiate(Data<EnemySpawner>(Single<EnemySpawner>()).Prefab);
        // LocalTransform is a struct, so the changed copy has to be written back with
        // SetComponentData, or the move is lost.
        var transform = Data<LocalTransform>(enemy);
        transform.Position = position;
        Entities.SetComponentData(enemy, transform);
        return enemy;
    }

    /// <summary>
    /// Setting amount to 0 stops the spawner from adding enemies, as the spawner test shows by
    /// stopping at spawned 20 when amount is 20. Each test then sees only the enemy it placed.
    /// </summary>
    static void StopSpawning()
    {
        Entity spawner = Single<EnemySpawner>();
        var data = Data<EnemySpawner>(spawner);
        data.amount = 0;
        Entities.SetComponentData(spawner, data);
    }

    [Fact]
    public void TheSubSceneIsBakedIntoItsEntities()
    {
        Harness.StartOutdoors();
        Entity tower = Single<Tower>();
        Assert.True(Entities.HasComponent<Unit>(tower) && Entities.HasComponent<Alive>(tower) && Entities.HasComponent<LocalTransform>(tower));
        var weapon = Data<EntityWeapon>(tower);
        Assert.Equal((30, 30), (weapon.magSize, weapon.mag));
        Assert.Equal((180f, (int)EntityType.Ranged), (Data<CombatEntity>(tower).rotationSpeed, Data<CombatEntity>(tower).type));
        Assert.Equal(5f, Data<EntityTracking>(tower).retargetCooldown);
        // Exactly one body entity and one head entity must point back to the tower.
        Assert.Single(Query<EntityBody>().ToEntityArray(Allocator.Temp), e => Data<EntityBody>(e).Parent == tower);
        Assert.Single(Query<EntityHead>().ToEntityArray(Allocator.Temp), e => Data<EntityHead>(e).Parent == tower);

        var spawner = Data<EnemySpawner>(Single<EnemySpawner>());
        Assert.Equal((20, 5f, 1f, 10), (spawner.amount, spawner.range, spawner.timing, spawner.saturation));
        // The Prefab tag keeps the template out of ordinary queries, so Living never counts it.
        Assert.True(Entities.HasComponent<Prefab>(spawner.Prefab) && Entities.HasComponent<Enemy>(spawner.Prefab) && Entities.HasComponent<Box>(spawner.Prefab));
        Assert.True(Data<CombatEntity>(spawner.Prefab).explodeOnDestroy);

        Assert.Equal(9.81f, Data<GravitySettings>(Single<GravitySettings>()).acceleration);
        Assert.Equal(100, Data<Base>(Single<Base>()).health);
        Assert.Equal(new float3(0, 0, 40), Data<BaseTargetPoint>(Single<BaseTargetPoint>()).Position);
        Entity wall = Single<BaseWall>();
        Assert.Equal(2f, Data<BaseWall>(wall).climbSpeed);
        Assert.True(Entities.HasComponent<Obstacle>(wall) && Entities.HasComponent<Climb>(wall));
        Box wallBox = Data<Box>(wall);
        // The wall is 30 m wide and stands from y 0 to 3 between z 59.5 and 60.5. The climb test
        // relies on these bounds.
        Assert.Equal((new float3(0, 1.5f, 60), new float3(15, 1.5f, 0.5f), new float3(0, 1, 0)), (wallBox.position, wallBox.halfExtents, wallBox.direction));
        Assert.Equal(new float3(30, 0.5f, 40), Data<Box>(Single<Ground>()).halfExtents);
        Assert.Equal(1, Query<GlobalExplosionVFX>().CalculateEntityCount());
    }

    [Fact]
    public void SpawnerKeepsItsTimingRangeAmountAndSaturationAndEnemiesAreTracked()
    {
        Harness.StartOutdoors();
        Entity spawnerEntity = Single<EnemySpawner>();
        // Subtracting Time.time runs until engine time reaches 3.1 s, however much time the start
        // already used.
        Engine.RunFor(3.1f - UnityEngine.Time.time);
        Assert.Equal(3, Living.CalculateEntityCount()); // one a second
        foreach (var e in Living.ToEntityArray(Allocator.Temp))
            {
                float3 p = Data<LocalTransform>(e).Position;
                // An enemy may be up to 5 m from the spawn point, from its range, plus 3 s of
                // walking at 3 m/s, giving 14 m in total.
                Assert.True(math.distance(new float3(p.x, 0, p.z), new float3(0, 0, 100)) < 5f + 3f * 3f);
            }

        Entity baseTarget = Single<BaseTargetPoint>();
        var sorting = World.DefaultGameObjectInjectionWorld.GetExistingSystemManaged<EnemySortingSystem>();
        var sorted = Enumerable.Range(0, sorting.SortedEnemies.Length).Select(i => sorting.SortedEnemies[i]).ToList();
        // SortedEnemies must be ordered by distance to the base target point, nearest first.
        Assert.Equal(sorted.OrderBy(e => math.distance(Data<LocalTransform>(e).Position, new float3(0, 0, 40))), sorted);
        Assert.All(sorted, e => Assert.Equal(baseTarget, Data<EntityTracking>(e).target));
        Assert.Equal(new float3(0, 0, 40), Data<EntityTracking>(sorted[0]).targetPosition);
        var towerPosition = Data<LocalTransform>(Single<Tower>()).Position;
        // The tower targets the enemy nearest to itself, not the one nearest the base.
        Assert.Equal(sorted.OrderBy(e => math.distance(Data<LocalTransform>(e).Position, towerPosition)).First(), Data<EntityTracking>(Single<Tower>()).target);

        // With timing 0 the spawner may add an enemy every frame, so 20 frames are enough to reach
        // the saturation limit of 10 living.
        var spawner = Data<EnemySpawner>(spawnerEntity);
        spawner.timing = 0;
        Entities.SetComponentData(spawnerEntity, spawner);
        Engine.Frames(20);
        Assert.Equal(10, Living.CalculateEntityCount()); // saturation
        // The data is read again because spawned has changed since the earlier copy. Writing back
        // the stale copy would overwrite the count.
        spawner = Data<EnemySpawner>(spawnerEntity);
        spawner.saturation = 100;
        Entities.SetComponentData(spawnerEntity, spawner);
        Engine.Frames(30);
        Assert.Equal(20, Data<EnemySpawner>(spawnerEntity).spawned); // amount
        Assert.Equal(20, Living.CalculateEntityCount());

        Engine.RunFor(0.1f);
        // After the next frames, GameManager mirrors the 20 spawned and living enemies, and the
        // base is still untouched at 100.
        Assert.Equal((20, 20, 100), (GameManager.instance.currentEnemiesSpawned, GameManager.instance.currentEnemies, GameManager.instance.baseHealth));
    }

    [Fact]
    public void EnemyWalksClimbsTheWallFallsAndLands()
    {
        Harness.StartOutdoors();
        StopSpawning();
        Entity enemy = Enemy(new float3(0, 0.92f, 63));
        Engine.RunFor(0.5f);
        // From z 63, 0.5 s at 3 m/s toward the base gives 63 - 1.5 = 61.5.
        Assert.Equal(61.5f, Data<LocalTransform>(enemy).Position.z, 1); // 3 m/s toward the base
        // One 0.02 s step at 3 m/s is 0.06 m, hence the 0.061 bound for a box one frame behind.
        Assert.True(math.distance(Data<LocalTransform>(enemy).Position, Data<Box>(enemy).position) <= 0.061f); // its box follows, a frame behind

        float top = 0f;
        // This loop runs at most 200 frames (4 s) and stops once the enemy is past the wall's far
        // face.
        for (int i = 0; i < 200 && Data<LocalTransform>(enemy).Position.z > 59f; i++)
        {
            Engine.Frame();
            top = math.max(top, Data<LocalTransform>(enemy).Position.y);
            // The enemy is either still in front of the near face at z 60.5 or above the wall top
            // at y 3.
            Assert.True(Data<LocalTransform>(enemy).Position.z > 60.5f || Data<LocalTransform>(enemy).Position.y > 3f); // never inside the wall
        }
        // The peak should be near the wall top plus the 0.92 the enemy stands at: 3 + 0.92 = 3.92.
        Assert.True(top > 3.9f, $"climbed to {top}");
        Engine.RunFor(1.5f);
        float3 landed = Data<LocalTransform>(enemy).Position;
        Assert.True(landed.z < 57f);
        // After landing, the enemy is back at the same 0.92 height it was placed at on the ground.
        Assert.Equal(0.92f, landed.y, 2);
        Engine.RunFor(2f);
        // A forward vector with y near 0 means the enemy faces level again.
        Assert.True(math.abs(math.forward(Data<LocalTransform>(enemy).Rotation).y) < 0.01f, "levelled off after the climb");
        Assert.True(Data<CombatEntity>(enemy).alignment > 0.99f);
    }

    [Fact]
    public void TowerTurnsBodyAndHeadTowardItsTargetAtItsSpeed()
    {
        Harness.StartOutdoors();
        StopSpawning();
        Entity tower = Single<Tower>();
        // The existing comment's 90° is the body's full turn toward this enemy.
        Entity enemy = Enemy(new float3(16, 0.92f, 50)); // 90° to the tower's right
        Engine.RunFor(0.26f);
        // The yaw is the heading of the body's forward vector in degrees, measured from +z toward
        // +x.
        float yaw = 180f / math.PI * (math.atan2(math.forward(Data<CombatEntity>(tower).bodyRotation).x, math.forward(Data<CombatEntity>(tower).bodyRotation).z));
        // 0.26 s is 13 steps of 0.02 s, and at 3.6° a step that gives 46.8°.
        Assert.InRange(yaw, 40f, 50f); // 180°/s
        Engine.RunFor(0.5f);
        var combat = Data<CombatEntity>(tower);
        Assert.True(combat.alignment > 0.99f, $"alignment {combat.alignment}");
        Entity body = Query<EntityBody>().ToEntityArray(Allocator.Temp).Single(e => Data<EntityBody>(e).Parent == tower);
        Entity head = Query<EntityHead>().ToEntityArray(Allocator.Temp).Single(e => Data<EntityHead>(e).Parent == tower);
        // The absolute value of the dot product is used because q and -q are the same rotation.
        // The body's LocalTransform must carry combat.bodyRotation.
        Assert.True(math.abs(math.dot(combat.bodyRotation.value, Data<LocalTransform>(body).Rotation.value)) > 0.9999f);
        Assert.True(math.abs(math.dot(combat.headRotation.value, Data<LocalTransform>(head).Rotation.value)) > 0.9999f);
    }

    [Fact]
    public void AFallenEnemyDiesExplodesAndScores()
    {
        Harness.StartOutdoors();
        StopSpawning();
        var score = World.DefaultGameObjectInjectionWorld.GetExistingSystemManaged<ScoreSystem>();
        score.Reset();
        // The enemy is placed beyond the ground, so it has nothing under it and falls.
        Entity enemy = Enemy(new float3(100, 0.92f, 100)); // beyond the ground
        var explosions = Query<Explosion>();
        // The wait ends when the falling enemy has been replaced by a single explosion, placed
        // below y -100.
        Assert.True(Engine.RunUntil(() => explosions.CalculateEntityCount() == 1));
        Assert.False(Entities.Exists(enemy));
        var explosion = Data<Explosion>(explosions.GetSingletonEntity());
        Assert.True(explosion.position.y < -100f);
        Assert.Equal(50f, explosion.strength);
        // Two frames are enough for the explosion entity to be gone.
        Engine.Frames(2);
        Assert.Equal(0, explosions.CalculateEntityCount());
        // The death gives 10 kill and 10 scavenge points, and the global score is their sum.
        Assert.Equal((10, 10, 20), (score.GetKillScore(), score.GetScavengeScore(), score.GetGlobalScore()));

        KillScoreQueue.Enqueue(-4);
        ScavScoreQueue.Enqueue(-4);
        Engine.Frame();
        // The kill score stays 10 after the -4 entry, while scavenge drops to 6, so the global
        // score is 10 + 6 = 16.
        Assert.Equal((10, 6, 16), (score.GetKillScore(), score.GetScavengeScore(), score.GetGlobalScore()));
        score.Reset();
        Assert.Equal((0, 0, 0), (score.GetKillScore(), score.GetScavengeScore(), score.GetGlobalScore()));
    }

    [Fact]
    public void EnemyGridCellsFloorAndMapsAreRenewed()
    {
        // Negative coordinates round down, not toward zero: -5 gives -1 and -20.1 gives -2, while
        // 19.9 still gives 0.
        Assert.Equal(new int2(-1, 1), EnemyGrid.GetCellIndex(new float3(-5, 0, 25)));
        Assert.Equal(new int2(0, -2), EnemyGrid.GetCellIndex(new float3(19.9f, 0, -20.1f)));
        EnemyGrid.Init(8, Allocator.Persistent);
        EnemyGrid.Cells.Add(new int2(1, 1), new Entity());
        // A second Init starts from an empty map, so the entry added to cell (1, 1) is gone.
        EnemyGrid.Init(8, Allocator.Persistent);
        Assert.False(EnemyGrid.Cells.TryGetFirstValue(new int2(1, 1), out _, out _));
        EnemyGrid.Dispose();
        Assert.False(EnemyGrid.Cells.IsCreated);
    }
}
