/// <summary>
/// Equipment positions with explicit values 0 to 14, covering head and body wear, belt, two storage
/// slots and four weapon slots in A/B pairs.
/// </summary>
public enum EquipmentSlot
{
    Head = 0,
    Helmet = 1,
    GogglesMask = 2,

    Top = 3,
    Suit = 4,       // 🔹 Brustschutz / Rüstung

    Gloves = 5,

    Pants = 6,
    Shoes = 7,

    Belt = 8,

    Backpack = 9,    // 🎒 Hauptinventar
    SidePouch = 10,   // 🎯 kleines Extra-Inventar

    // Waffenslots
    PrimaryA = 11,
    PrimaryB = 12,
    SecondaryA = 13,
    SecondaryB = 14
}
