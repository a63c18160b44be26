/*
 * ECS component for a weapon's visual effect. It holds a cooldown, a playing flag, the effect
 * mode, a sound index and the sound type to use when firing.
 */
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.VFX;


public struct WeaponVFX : IComponentData
{
    public float cooldown;
    public bool isPlaying;

    public WeaponVFXMode mode;
    public int sfxIndex;
    public SoundType fireSfxType;   // welcher Schusssound?
}
/// <summary>
/// Byte-backed, with values 0 to 2 in declaration order.
/// </summary>
public enum WeaponVFXMode : byte
{
    EventTrigger,   // klassisch: Event-basiert, kurze Schüsse
    Continuous,     // kanonenrohr
    Flame           // Flammenwerfer
}
