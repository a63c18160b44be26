/*
 * Serializable struct of ten integer amounts, one per damage kind, embedded in WeaponStruct and
 * EntityWeapon.
 */
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;

[System.Serializable]
public struct Damage
{
    public int kinetic;
    public int piercing;
    public int explosive;
    public int fire;
    public int plasma;
    public int electric;
    public int corrosive;
    public int chemical;
    public int impact;
    public int stun;
}
