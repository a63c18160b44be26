/// <summary>
/// None = 0 is the default, so a zeroed component means no weapon.
/// </summary>
public enum WeaponType
{
    None = 0,       // wenn keine Waffe in der Hand
    Gun,            // Handfeuerwaffe
    MG,             // Maschinengewehr
    Canon,          // Geschütz / Artillerie
    Launcher,       // Granatwerfer
    Missile         // Raketenwerfer
}

public enum WeaponHandType
{
    OneHand,    // Pistole, Sturmgewehr, LMG one-handed
    TwoHand     // Artillerie, Scharfschützengewehr
}
