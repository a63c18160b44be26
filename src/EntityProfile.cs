using UnityEngine;

/// <summary>
/// Zentrales Entity-Profil: Werte, die aus dem Inspector pro Entity gesetzt werden.
/// </summary>
[CreateAssetMenu(fileName = "NewEntityProfile", menuName = "Entities/Entity Profile")]
public class EntityProfile : ScriptableObject
{
	[Header("Typ & Verhalten")]
	public EntityType type;
	public bool destroyOnAttack;
	public bool explodeOnDestroy;

	[Header("Stats")]
	public int score;
	public EntityStats stats;
	public Resistance resistance;

	public float rotationSpeed = 180.0f;

	/// <summary>
	/// Only threshold starts with a non-default value; the other weapon fields keep their struct
	/// defaults.
	/// </summary>
	[Header("Waffe")]
	public WeaponStruct weapon = new WeaponStruct() { threshold = 0.998f };

	[Header("Tracking")]
	public float retargetCooldown = 5.0f;
	public float forceRetargetChance = 0.1f;
}
