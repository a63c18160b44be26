/// <summary>
/// Four directions for turning ammo up or down one size.
/// </summary>
public enum AmmoConversion
{
    SmallToMedium,
    MediumToBig,
    BigToMedium,
    MediumToSmall
}
