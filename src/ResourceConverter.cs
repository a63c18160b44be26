using UnityEngine;

public static class ResourceConverter
{
    /// <summary>
    /// One conversion takes ceil(1 / (1 - lossRate)) units of the source ammo and adds one unit of the
    /// target; with a loss rate of 0.25 that is 2 for 1. Nothing changes when it fails.
    /// </summary>
    public static bool TryConvertAmmo(ref ResourceBundle bundle, AmmoConversion type, float lossRate)
    {
        if (lossRate >= 1f) return false;

        ResourceType source = type switch
        {
            AmmoConversion.SmallToMedium => ResourceType.AmmoSmall,
            AmmoConversion.MediumToBig => ResourceType.AmmoMedium,
            AmmoConversion.BigToMedium => ResourceType.AmmoBig,
            _ => ResourceType.AmmoMedium,
        };
        ResourceType target = type switch
        {
            AmmoConversion.SmallToMedium => ResourceType.AmmoMedium,
            AmmoConversion.MediumToBig => ResourceType.AmmoBig,
            AmmoConversion.BigToMedium => ResourceType.AmmoMedium,
            _ => ResourceType.AmmoSmall,
        };

        int cost = Mathf.CeilToInt(1f / (1f - lossRate));
        if (bundle[source] < cost) return false;

        bundle[source] -= cost;
        bundle[target] += 1;
        return true;
    }
}
