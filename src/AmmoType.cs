/// <summary>
/// None = 0 is the default, so a zeroed weapon uses no ammo.
/// </summary>
public enum AmmoType
{
    None,
    Small,
    Medium,
    Big
}
