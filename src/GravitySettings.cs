using Unity.Entities;

/// <summary>
/// Unmanaged ECS component grouping the gravity values.
/// </summary>
public struct GravitySettings : IComponentData
{
    public float acceleration;
    public float maxFallSpeed;
    public float groundSnap;
    public float footOffset;
    public float downBorder; // kleine Bodenhöhe, um "durch den Boden" zu verhindern
}
