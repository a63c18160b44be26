using Unity.Mathematics;
using UnityEngine;

/// <summary>
/// One field per damage type, plus armor, mirroring Damage by name.
/// </summary>
[System.Serializable]
public struct Resistance
{
    // Basis-Armor
    public int armor;

    // Widerstände gegen Schadensarten
    public int kinetic;     // klassische Schusswaffen
    public int explosive;   // Granaten, Raketen
    public int fire;        // Brandschaden, Flammenwerfer
    public int plasma;      // Energie-/Plasma-Waffen
    public int electric;    // Stromschaden, Impulswaffen
    public int corrosive;   // Säure, Chemiewaffen
    /// <summary>
    /// Damage has a piercing value but there is no piercing field here.
    /// </summary>
    public int chemical;    // Betäubung, Giftgase
    public int impact;      // Nahkampf, Schläge
    public int stun;        // Neuro-/EMP-Schocker
}
