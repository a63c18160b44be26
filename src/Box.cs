using Unity.Entities;
using Unity.Mathematics;

/// <summary>
/// Oriented box in world space. inverseRotation is cached so readers need not invert rotation;
/// direction is the climb direction of a Climb box.
/// </summary>
public struct Box : IComponentData
{
    public float3 position;
    public quaternion rotation;
    public quaternion inverseRotation;
    public float3 halfExtents;
    public float3 direction;
}
