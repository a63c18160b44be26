/*
 * Holds the slot a worn item targets and, optionally, a container definition and id suffix that
 * PlayerInventory uses to build its container.
 */
using UnityEngine;

public class Wearable : MonoBehaviour
{
    [Header("Wearable")]
    [SerializeField] private EquipmentSlot slot;
    [SerializeField] private bool providesContainer;
    [SerializeField] private ContainerDefinition containerDef;

    /// <summary>
    /// Becomes the last segment of the created container's id.
    /// </summary>
    [SerializeField] private string containerIdSuffix = ""; // optional

    public EquipmentSlot Slot => slot;
    public bool ProvidesContainer => providesContainer;
    public ContainerDefinition ContainerDef => containerDef;
    public string ContainerIdSuffix => containerIdSuffix;
}
