/// <summary>
/// Sound kinds used by SoundRequest and WeaponVFX; none is 0, the default value.
/// </summary>
public enum SoundType
{
    none,
    ExplosionSmall,
    ExplosionBig,
    WeaponFire,
    WeaponReload,
    MGFire,
}
