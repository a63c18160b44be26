using Unity.Entities;

/// <summary>
/// Data-free ECS tag.
/// </summary>
public struct Unit : IComponentData
{
}
