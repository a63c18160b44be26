using System;
using Unity.Entities;

/// <summary>
/// Unmanaged ECS component, so Damage and the enums are stored inline by value.
/// </summary>
[Serializable]
public struct EntityWeapon : IComponentData
{
    // Base stats
    public WeaponType type;
    public Damage damage;
    public AmmoType ammoType;
    public float fireRate;
    public float accuracy;
    public float cooldown;
    public bool attacking;
    public float threshold;

    // Reload & Magazine
    public int magSize;
    public int mag;
    public float reloadTime;
    /// <summary>
    /// Float timer because ECS components cannot hold managed types such as DateTime.
    /// </summary>
    public float reloading;   // timer (ECS braucht käin DateTime)
    public int ammo;        // reserve ammo pool
}
