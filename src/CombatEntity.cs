/*
 * ECS component that gathers one combat unit's data: score, stats and resistances, position with
 * separate body and head rotations, movement flags and climbing state.
 */
using Unity.Collections;
using Unity.Entities;
using UnityEngine;
using Unity.Mathematics;

public struct CombatEntity : IComponentData
{
    public int score;
    public EntityStats stats;
    /// <summary>
    /// type is a plain int, not the EntityType enum.
    /// </summary>
    public int type;
    public Resistance resistance;
    public float rotationSpeed;

    // Movement Values
    public float3 position;
    public quaternion rotation;
    public quaternion bodyRotation;
    public quaternion headRotation;
    public float alignment;
    public bool destroyOnAttack;
    public bool explodeOnDestroy;

    // Climbing Values
    public bool climbing;
    public float3 climbDirection;
    public float velocityY;
}
