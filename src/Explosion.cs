/*
 * ECS component carrying an explosion's center, strength and an int type code.
 */
using Unity.Entities;
using Unity.Mathematics;

public struct Explosion : IComponentData
{
    public float3 position;      // Explosionszentrum
    public float strength; 
    public int type;
}
