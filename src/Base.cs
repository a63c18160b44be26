using Unity.Entities;

/// <summary>
/// Unmanaged ECS component of the defended base, baked by BaseAuthoring.
/// </summary>
public struct Base : IComponentData
{
    public int health;
    public float climbSpeed;
}
