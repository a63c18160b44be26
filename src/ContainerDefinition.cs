using UnityEngine;

/// <summary>
/// Definiert eine Container-Art: z.B. ein Rucksack, eine Jackentasche, ein Beutel.
/// Jeder Container hat eine feste Grid-Größe und optionale Kategorie-Einschränkungen.
/// </summary>
[CreateAssetMenu(menuName = "Inventory/Container Definition")]
public class ContainerDefinition : ScriptableObject
{
	public string displayName;

	public Vector2Int gridSize = new Vector2Int(6, 6);

	public ItemCategory[] allowedCategories;

	/// <summary>
	/// Prüft ob ein Item in diesen Container passt (Kategorie-Check).
	/// </summary>
	public bool Allows(Item item)
	{
		// A null item is rejected before the category check, so even an unrestricted container
		// refuses it.
		if (item == null) return false;

		// Keine Einschränkung = alles erlaubt
		if (allowedCategories == null || allowedCategories.Length == 0) return true;

		// Reached only with at least one category listed; duplicate entries change nothing.
		foreach (var category in allowedCategories)
		{
			if (item.Category == category) return true;
		}
		return false;
	}
}
