/*
 * ECS component holding the current target, its position and distance, retarget timing and a short
 * list of candidate entities.
 */
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;

public struct EntityTracking : IComponentData
{
    public Entity target;
    public float3 targetPosition;
    public float distance;

    public float retargetCooldown;
    public float lastRetargetTime;

    public float ForceRetargetChance;

    /// <summary>
    /// FixedList64Bytes keeps its length in two bytes, so with 8-byte Entity values it holds at
    /// most 7 candidates.
    /// </summary>
    public FixedList64Bytes<Entity> candidateTargets;
}
