using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A grid inventory. PlayerInventory writes definition and idOverride by reflection, so these names
/// must stay.
/// </summary>
public class GridContainer : MonoBehaviour
{
    [SerializeField] private ContainerDefinition definition;
    [SerializeField] private string idOverride;
    [SerializeField] private List<Item> items = new List<Item>();

    public List<Item> Items => items;
}
