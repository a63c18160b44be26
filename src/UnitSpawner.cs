using Unity.Entities;
using Unity.Mathematics;
using Unity.Scenes;

/// <summary>
/// Unmanaged ECS component; prefab is an entity reference.
/// </summary>
public struct UnitSpawner : IComponentData
{
    public Entity prefab;     // Referenz auf das Prefab, das gespawnt werden soll
    public float3 position;   // Weltposition
    public quaternion rotation; // Rotation
    public int spawnCount;    // Anzahl Einheiten
    public float radius;      // Optionaler Zufallskreis beim Spawnen
    /// <summary>
    /// Read alongside spawnCount.
    /// </summary>
    public int spawned;
}
