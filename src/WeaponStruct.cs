/*
 * Serializable weapon definition sharing its fields with EntityWeapon, but without ammoType,
 * cooldown, mag or reloading.
 */
using System;
using Unity.Mathematics;
using UnityEngine;

[Serializable]
public struct WeaponStruct
{
    public WeaponType type;
    public Damage damage;
    public float fireRate;
    public float accuracy;
    public float threshold;
    public int magSize;
    public float reloadTime;
    public int ammo;
    public bool attacking;
}
