/*
 * Holds a weapon's hand type, one-handed by default, for matching it to a slot.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    [SerializeField] private WeaponHandType handType = WeaponHandType.OneHand;

    public WeaponHandType HandType => handType;
}
