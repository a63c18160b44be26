/*
 * ECS component requesting a sound of a given type at a world position, with volume and pitch.
 */
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;

public struct SoundRequest : IComponentData
{
    public SoundType type;
    public float3 position;
    public float volume;
    public float pitch;
}
/// <summary>
/// Two tiers that separate near and far playback.
/// </summary>
public enum SoundTier
{
    Near, // voller Klang
    Far   // leiser / dumpf
}
