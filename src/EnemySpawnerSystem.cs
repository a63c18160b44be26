using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

/// <summary>
/// Each spawner instantiates its prefab at a random XZ point within range, once every timing seconds,
/// while fewer than amount were spawned and fewer than saturation enemies are alive.
/// </summary>
[UpdateInGroup(typeof(SimulationSystemGroup))]
[UpdateBefore(typeof(EnemySortingSystem))]
public partial struct EnemySpawnerSystem : ISystem
{
    private EntityQuery spawnerQuery;
    private EntityQuery aliveEnemyQuery;
    private Random random;

    public void OnCreate(ref SystemState state)
    {
        spawnerQuery = state.GetEntityQuery(ComponentType.ReadWrite<EnemySpawner>(), ComponentType.ReadOnly<LocalTransform>());
        aliveEnemyQuery = state.GetEntityQuery(ComponentType.ReadOnly<Enemy>(), ComponentType.ReadOnly<Alive>());
        random = Random.CreateFromIndex(1);
        state.RequireForUpdate<EnemySpawner>();
    }

    public void OnUpdate(ref SystemState state)
    {
        double now = SystemAPI.Time.ElapsedTime;
        var entityManager = state.EntityManager;
        int alive = aliveEnemyQuery.CalculateEntityCount();

        var spawners = spawnerQuery.ToEntityArray(Allocator.Temp);
        foreach (var spawnerEntity in spawners)
        {
            var spawner = entityManager.GetComponentData<EnemySpawner>(spawnerEntity);
            if (spawner.spawned >= spawner.amount || alive >= spawner.saturation || now - spawner.lastSpawnTime < spawner.timing)
                continue;

            float3 origin = entityManager.GetComponentData<LocalTransform>(spawnerEntity).Position;
            // Uniform over the disc: the square root keeps points from crowding the centre.
            float angle = random.NextFloat(0f, 2f * math.PI);
            float radius = spawner.range * math.sqrt(random.NextFloat());

            Entity enemy = entityManager.Instantiate(spawner.Prefab);
            var transform = entityManager.GetComponentData<LocalTransform>(enemy);
            transform.Position = origin + new float3(math.cos(angle) * radius, 0f, math.sin(angle) * radius);
            entityManager.SetComponentData(enemy, transform);

            spawner.spawned++;
            spawner.lastSpawnTime = now;
            entityManager.SetComponentData(spawnerEntity, spawner);
            alive++;
        }
        spawners.Dispose();
    }
}
