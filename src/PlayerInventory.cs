/*
 * Tracks what the player has equipped in each equipment slot, along with the grid containers that
 * some worn items bring. Equip picks a slot from the item's Wearable or Weapon component, while
 * EquipAtSlot checks a slot chosen by the caller; both end in EquipWearable or EquipWeapon, which
 * fill a SlotState. Equipping a wearable that provides a container creates or updates a
 * GridContainer entry in slotContainers. Unequip removes that container again and refuses while it
 * holds items unless forced. Slots must already exist in the serialized slots list, because
 * nothing here adds SlotState entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerInventory : MonoBehaviour
{
    /// <summary>
    /// One entry per slot; an empty slot is an entry whose equipped item is null, not a missing
    /// entry.
    /// </summary>
    [System.Serializable]
    public class SlotState
    {
        public EquipmentSlot slot;
        [SerializeField] private Item equipped;

        public Item Equipped => equipped;
        public void Set(Item item) => equipped = item;
        public void Clear() => equipped = null;
        public bool IsEmpty => equipped == null;
    }

    /// <summary>
    /// Pairs a slot with the GridContainer it currently provides. Entries stay in the list after
    /// Clear, so a later equip can reuse them.
    /// </summary>
    [System.Serializable]
    public class SlotContainerRef
    {
        public EquipmentSlot slot;
        [SerializeField] private GridContainer container;

        public GridContainer Container => container;
        public void Set(GridContainer c) => container = c;
        public void Clear() => container = null;
        public bool IsActive => container != null;
    }

    /// <summary>
    /// These entries must be set up in the inspector; FindSlot returns null for any slot missing
    /// here, and every equip into it then fails.
    /// </summary>
    [Header("Slot-Zustände")]
    [SerializeField] private List<SlotState> slots = new List<SlotState>();

    [Header("Bereitgestellte Container (werden bei Equip erzeugt/zugewiesen)")]
    [SerializeField] private List<SlotContainerRef> slotContainers = new List<SlotContainerRef>();

    /// <summary>
    /// If this is left unset, created container objects stay at the scene root.
    /// </summary>
    [Header("Container Parent (Optional)")]
    [SerializeField] private Transform containerParent;

    // --------------------------------------------------------------------
    // Öffentliche API
    // --------------------------------------------------------------------
    public Item Get(EquipmentSlot slot) => FindSlot(slot)?.Equipped;

    public GridContainer GetContainer(EquipmentSlot slot) => FindSlotContainer(slot)?.Container;

    public IReadOnlyList<SlotState> AllSlots => slots;
    public IReadOnlyList<SlotContainerRef> AllContainers => slotContainers;

    /// <summary>
    /// The Wearable check runs first, so an item with both components always goes down the wearable
    /// path.
    /// </summary>
    public bool Equip(Item item)
    {
        if (item == null) return false;

        var wearable = item.GetComponent<Wearable>();
        var weapon = item.GetComponent<Weapon>();

        if (wearable != null)
        {
            var targetSlot = wearable.Slot;
            if (!CanEquipWearable(item, targetSlot, out var reason))
            {
                Debug.LogWarning($"Equip abgelehnt: {reason}");
                return false;
            }
            return EquipWearable(item, targetSlot);
        }

        if (weapon != null)
        {
            // The slot is chosen from free slots only, so a null result means every matching slot
            // is taken or uninitialised.
            var suggested = SuggestWeaponSlot(weapon);
            if (suggested == null)
            {
                Debug.LogWarning("Keine passende Waffenslot gefunden/frei.");
                return false;
            }
            return EquipWeapon(item, suggested.Value);
        }

        Debug.LogWarning("Item ist weder Wearable noch Weapon – kein Slot definiert.");
        return false;
    }

    /// <summary>
    /// Unlike Equip, the branch is chosen by the requested slot rather than by the item's
    /// components.
    /// </summary>
    public bool EquipAtSlot(EquipmentSlot slot, Item item)
    {
        if (item == null) return false;

        var wearable = item.GetComponent<Wearable>();
        var weapon = item.GetComponent<Weapon>();

        if (IsWeaponSlot(slot))
        {
            if (weapon == null) { Debug.LogWarning("Kein Weapon-Component für Waffenslot."); return false; }
            if (!IsWeaponCompatibleWithSlot(weapon, slot)) { Debug.LogWarning("Waffentyp passt nicht in Slot."); return false; }
            return EquipWeapon(item, slot);
        }
        else
        {
            if (wearable == null) { Debug.LogWarning("Kein Wearable-Component für Ausrüstungs-Slot."); return false; }
            // A wearable can only go into the one slot it declares.
            if (wearable.Slot != slot) { Debug.LogWarning("Wearable-Zielslot passt nicht zu gewünschtem Slot."); return false; }
            if (!CanEquipWearable(item, slot, out var reason)) { Debug.LogWarning(reason); return false; }
            return EquipWearable(item, slot);
        }
    }

    /// <summary>
    /// Entfernt ein Item aus einem Slot. Falls der Slot einen Container bereitstellt
    /// und dieser nicht leer ist, wird abgelehnt (außer force == true).
    /// </summary>
    public Item Unequip(EquipmentSlot slot, bool force = false)
    {
        // Returns null both for an unknown slot and for an empty one, so callers can't tell the
        // two apart.
        var state = FindSlot(slot);
        if (state == null || state.IsEmpty) return null;

        // Container-Handling
        if (ProvidesContainer(slot))
        {
            var cref = FindSlotContainer(slot);
            // The non-empty check is skipped when forced or when no live container exists, and the
            // container is removed either way.
            if (cref != null && cref.IsActive && !force)
            {
                if (cref.Container.Items.Count > 0)
                {
                    Debug.LogWarning($"Container {slot} ist nicht leer – Unequip abgelehnt.");
                    return null;
                }
            }
            // zugeordneten Container (und GameObject) entfernen
            RemoveContainer(slot);
        }

        // The item is read before Clear so it can be handed back to the caller.
        var item = state.Equipped;
        state.Clear();
        return item;
    }

    /// <summary>
    /// Repeats the slot checks from CanEquipWearable because EquipAtSlot and Equip reach this only
    /// after that check, but the method still guards on its own.
    /// </summary>
    private bool EquipWearable(Item item, EquipmentSlot slot)
    {
        var state = FindSlot(slot);
        if (state == null)
        {
            Debug.LogWarning($"Slot {slot} nicht initialisiert.");
            return false;
        }
        if (!state.IsEmpty)
        {
            Debug.LogWarning($"Slot {slot} bereits belegt.");
            return false;
        }

        state.Set(item);

        var wearable = item.GetComponent<Wearable>();
        // A container is created only when the flag and a definition are both set; a definition
        // without the flag is ignored.
        if (wearable != null && wearable.ProvidesContainer && wearable.ContainerDef != null)
        {
            CreateOrAttachContainer(slot, wearable.ContainerDef, wearable.ContainerIdSuffix);
        }

        return true;
    }

    private bool EquipWeapon(Item item, EquipmentSlot slot)
    {
        var state = FindSlot(slot);
        if (state == null) { Debug.LogWarning($"Slot {slot} nicht initialisiert."); return false; }
        if (!state.IsEmpty) { Debug.LogWarning($"Waffenslot {slot} bereits belegt."); return false; }

        var weapon = item.GetComponent<Weapon>();
        if (weapon == null) { Debug.LogWarning("EquipWeapon: Item hat keine Weapon-Komponente."); return false; }
        if (!IsWeaponCompatibleWithSlot(weapon, slot)) { Debug.LogWarning("Waffe nicht kompatibel zum Slot."); return false; }

        state.Set(item);
        return true;
    }

    private bool IsWeaponSlot(EquipmentSlot slot)
    {
        return slot == EquipmentSlot.PrimaryA || slot == EquipmentSlot.PrimaryB ||
               slot == EquipmentSlot.SecondaryA || slot == EquipmentSlot.SecondaryB;
    }

    /// <summary>
    /// Primary slots accept only two-handed weapons and secondary slots only one-handed ones; any
    /// other hand type is rejected everywhere.
    /// </summary>
    private bool IsWeaponCompatibleWithSlot(Weapon weapon, EquipmentSlot slot)
    {
        if (weapon == null) return false;

        if ((slot == EquipmentSlot.PrimaryA || slot == EquipmentSlot.PrimaryB) && weapon.HandType == WeaponHandType.TwoHand)
            return true;

        if ((slot == EquipmentSlot.SecondaryA || slot == EquipmentSlot.SecondaryB) && weapon.HandType == WeaponHandType.OneHand)
            return true;

        return false;
    }

    /// <summary>
    /// Fills slot A before B. A slot missing from the list counts as not free, because a null
    /// result never equals true.
    /// </summary>
    private EquipmentSlot? SuggestWeaponSlot(Weapon weapon)
    {
        if (weapon == null) return null;

        if (weapon.HandType == WeaponHandType.TwoHand)
        {
            if (FindSlot(EquipmentSlot.PrimaryA)?.IsEmpty == true) return EquipmentSlot.PrimaryA;
            if (FindSlot(EquipmentSlot.PrimaryB)?.IsEmpty == true) return EquipmentSlot.PrimaryB;
            return null;
        }
        else
        {
            if (FindSlot(EquipmentSlot.SecondaryA)?.IsEmpty == true) return EquipmentSlot.SecondaryA;
            if (FindSlot(EquipmentSlot.SecondaryB)?.IsEmpty == true) return EquipmentSlot.SecondaryB;
            return null;
        }
    }

    /// <summary>
    /// Fixed by slot, independent of the wearable's own ProvidesContainer flag; Unequip uses this
    /// to decide whether to look for a container.
    /// </summary>
    private bool ProvidesContainer(EquipmentSlot slot)
    {
        return slot == EquipmentSlot.Belt || slot == EquipmentSlot.Backpack || slot == EquipmentSlot.SidePouch;
    }

    /// <summary>
    /// Reuses an existing entry for the slot or appends a new one, so the list holds at most one
    /// entry per slot as long as only this method adds to it.
    /// </summary>
    private void CreateOrAttachContainer(EquipmentSlot slot, ContainerDefinition def, string suffix)
    {
        var cref = FindSlotContainer(slot);
        if (cref == null)
        {
            cref = new SlotContainerRef { slot = slot };
            slotContainers.Add(cref);
        }

        if (cref.IsActive)
        {
            // Private fields are set by name through reflection; if no such field exists, GetField
            // returns null and the assignment is silently skipped.
            var defField = typeof(GridContainer).GetField("definition", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            defField?.SetValue(cref.Container, def);

        }
        else
        {
            var go = new GameObject($"{slot}_Container");
            if (containerParent != null) go.transform.SetParent(containerParent);
            // Applied after parenting so the container sits at the parent's origin.
            go.transform.localPosition = Vector3.zero;

            var gc = go.AddComponent<GridContainer>();
            var idField = typeof(GridContainer).GetField("idOverride", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // With slot Backpack and suffix "Main", the id becomes "Player.Backpack.Main".
            idField?.SetValue(gc, $"Player.{slot}.{suffix}");

            var defField = typeof(GridContainer).GetField("definition", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            defField?.SetValue(gc, def);

            cref.Set(gc);
        }
    }

    /// <summary>
    /// Does nothing when no live container exists, so a repeated call is harmless.
    /// </summary>
    private void RemoveContainer(EquipmentSlot slot)
    {
        var cref = FindSlotContainer(slot);
        if (cref == null || !cref.IsActive) return;

        // The GameObject is captured before Clear, since Clear drops the only reference to it.
        var go = cref.Container.gameObject;
        cref.Clear();

        if (go != null)
            Destroy(go);
    }

    /// <summary>
    /// A linear search that returns the first match, so a duplicate slot entry further down the
    /// list is never used.
    /// </summary>
    private SlotState FindSlot(EquipmentSlot slot)
    {
        for (int i = 0; i < slots.Count; i++)
            if (slots[i].slot == slot) return slots[i];
        return null;
    }

    private SlotContainerRef FindSlotContainer(EquipmentSlot slot)
    {
        for (int i = 0; i < slotContainers.Count; i++)
            if (slotContainers[i].slot == slot) return slotContainers[i];
        return null;
    }

    /// <summary>
    /// Reports the first failing rule in reason and leaves it null on success.
    /// </summary>
    private bool CanEquipWearable(Item item, EquipmentSlot slot, out string reason)
    {
        reason = null;

        if (item == null) { reason = "Item ist null."; return false; }
        var w = item.GetComponent<Wearable>();
        if (w == null) { reason = "Item hat kein Wearable-Component."; return false; }
        if (w.Slot != slot) { reason = $"Wearable ist nicht für Slot {slot} vorgesehen (Zielslot: {w.Slot})."; return false; }

        var state = FindSlot(slot);
        if (state == null) { reason = $"Slot {slot} ist nicht initialisiert."; return false; }
        if (!state.IsEmpty) { reason = $"Slot {slot} ist bereits belegt."; return false; }

        return true;
    }
}
