using Unity.Entities;
using Unity.Mathematics;

/// <summary>
/// Spawns explosion entities through a command buffer, so they appear at its playback.
/// </summary>
public static class ExplosionCreator
{
    public static void CreateParallel(EntityCommandBuffer.ParallelWriter ecb, int sortKey, float3 position, float strength, int type)
    {
        Entity explosion = ecb.CreateEntity(sortKey);
        ecb.AddComponent(sortKey, explosion, new Explosion
        {
            position = position,
            strength = strength,
            type = type
        });
    }
}
