/*
 * ECS component for a spawner: an entity named Prefab, the counters amount, spawned and
 * saturation, distance limits and spawn timing.
 */
using Unity.Entities;

public struct EnemySpawner : IComponentData
{
    public Entity Prefab;
    public int amount;
    public int spawned;
    public int saturation;
    public float range;
    public float timing;
    public double lastSpawnTime;
    public float maxRange;
}
