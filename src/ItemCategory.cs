using UnityEngine;

/// <summary>
/// Unity serializes enums as integers, so inserting members shifts stored values.
/// </summary>
public enum ItemCategory
{
    None,
    Resource,    // 🔩 Rohstoffe
    Equipment,   // 🎽 Ausrüstung (Rüstung, Kleidung, Stiefel, Helm etc.)
    Research,    // 🧪 Forschungsprojekt / Datenträger

    Tool,
    Weapon,
    Building,
    Special,
    Furniture,
}
