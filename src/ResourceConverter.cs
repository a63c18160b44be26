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

        // Decimal keeps the float loss rate as written (0.8, not 0.79999995), so 0.8 costs 5.
        int cost = (int)System.Math.Ceiling(1m / (1m - (decimal)lossRate));
        if (bundle[source] < cost) return false;

        bundle[source] -= cost;
        bundle[target] += 1;
        return true;
    }
}
