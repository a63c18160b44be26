/*
 * Unmanaged ECS component holding a single climb speed for a wall.
 */
using Unity.Entities;

public struct BaseWall : IComponentData
{
    public float climbSpeed;
}
