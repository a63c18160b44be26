using UnityEngine;

/// <summary>
/// Unity serializes enums as integers, so inserting members shifts stored values.
/// </summary>
public enum ResourceType
{
    // 🔹 Allgemeines Baumaterial
    Metal,
    RareMetal,
    Fuel,

    // 🔹 Munition (einheitlich als Rohstoff)
    AmmoSmall,
    AmmoMedium,
    AmmoBig,

    // 🔹 Spezielle Rohstoffe
    Explosives,
    Construction,
    Food,

    Energy,
    People
}
