/*
 * A plain value type whose indexer maps each ResourceType to one field. The operators and
 * HasEnough loop over Enum.GetValues through that indexer, so a new ResourceType member without a
 * case in both getter and setter makes them throw ArgumentOutOfRangeException. Because the struct
 * is passed by copy, operator + and - change their own copy of a and return it, leaving the
 * caller's operands untouched.
 */
using System;

/// <summary>
/// One amount per ResourceType, added and subtracted field by field.
/// </summary>
[Serializable]
public struct ResourceBundle
{
    public int metal;
    public int rareMetal;
    public int fuel;
    public int ammoSmall;
    public int ammoMedium;
    public int ammoBig;
    public int explosives;
    public int construction;
    public int food;
    public int energy;
    public int people;

    public int this[ResourceType type]
    {
        get => type switch
        {
            ResourceType.Metal => metal,
            ResourceType.RareMetal => rareMetal,
            ResourceType.Fuel => fuel,
            ResourceType.AmmoSmall => ammoSmall,
            ResourceType.AmmoMedium => ammoMedium,
            ResourceType.AmmoBig => ammoBig,
            ResourceType.Explosives => explosives,
            ResourceType.Construction => construction,
            ResourceType.Food => food,
            ResourceType.Energy => energy,
            ResourceType.People => people,
            _ => throw new ArgumentOutOfRangeException(nameof(type))
        };
        // The setter and getter must list the same cases. A value outside the enum, such as a cast
        // int, throws.
        set
        {
            switch (type)
            {
                case ResourceType.Metal: metal = value; break;
                case ResourceType.RareMetal: rareMetal = value; break;
                case ResourceType.Fuel: fuel = value; break;
                case ResourceType.AmmoSmall: ammoSmall = value; break;
                case ResourceType.AmmoMedium: ammoMedium = value; break;
                case ResourceType.AmmoBig: ammoBig = value; break;
                case ResourceType.Explosives: explosives = value; break;
                case ResourceType.Construction: construction = value; break;
                case ResourceType.Food: food = value; break;
                case ResourceType.Energy: energy = value; break;
                case ResourceType.People: people = value; break;
                default: throw new ArgumentOutOfRangeException(nameof(type));
            }
        }
    }

    /// <summary>
    /// Fields are added pairwise, so metal 3 plus metal 4 gives 7 in the returned copy.
    /// </summary>
    public static ResourceBundle operator +(ResourceBundle a, ResourceBundle b)
    {
        foreach (ResourceType type in Enum.GetValues(typeof(ResourceType)))
            a[type] += b[type];
        return a;
    }

    public static ResourceBundle operator -(ResourceBundle a, ResourceBundle b)
    {
        foreach (ResourceType type in Enum.GetValues(typeof(ResourceType)))
            a[type] -= b[type];
        return a;
    }

    /// <summary>
    /// True when every resource is at least the cost's amount.
    /// </summary>
    public bool HasEnough(ResourceBundle cost)
    {
        // Stops at the first short resource: 5 metal and 0 fuel against a cost of 3 metal and 1
        // fuel returns false.
        foreach (ResourceType type in Enum.GetValues(typeof(ResourceType)))
            if (this[type] < cost[type]) return false;
        return true;
    }
}
