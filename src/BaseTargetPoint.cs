using Unity.Entities;
using Unity.Mathematics;

/// <summary>
/// World point that enemies walk toward, captured at bake time.
/// </summary>
public struct BaseTargetPoint : IComponentData
{
    public float3 Position;
}
