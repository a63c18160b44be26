/*
 * Checks how PlayerInventory places items in equipment slots. An item with a container definition
 * gets a GridContainer for its slot, and unequipping hands the item back. It also covers item
 * stacking, grid placement and the category filter of ContainerDefinition. Items are picked by
 * name from every Item in the loaded scene, and private fields are read by reflection through
 * Harness.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EquipmentTests
{
    /// <summary>
    /// First throws if no Item in the scene has that name, so a renamed item fails loudly here.
    /// </summary>
    static Item Stored(string name) => Object.FindObjectsByType<Item>(FindObjectsSortMode.None).First(i => i.name == name);
    static T Field<T>(GridContainer container, string name) => Harness.Get<T>(container, name);

    [Fact]
    public void EquipPutsItemsInTheirSlotsWithContainersAndUnequipReturnsThem()
    {
        Harness.StartOutdoors();
        var inventory = Object.FindAnyObjectByType<PlayerInventory>();
        Item backpack = Stored("Backpack"), rifle = Stored("Rifle"), pistol = Stored("Pistol");

        Assert.True(inventory.Equip(backpack));
        GridContainer container = inventory.GetContainer(EquipmentSlot.Backpack);
        // The backpack's container gets a fixed id override and takes its definition from the worn
        // item's Wearable.
        Assert.Equal("Player.Backpack.main", Field<string>(container, "idOverride"));
        Assert.Same(backpack.GetComponent<Wearable>().ContainerDef, Field<ContainerDefinition>(container, "definition"));
        Assert.True(inventory.Equip(rifle));
        Assert.True(inventory.Equip(pistol));
        Assert.Same(rifle, inventory.Get(EquipmentSlot.PrimaryA));
        Assert.Same(pistol, inventory.Get(EquipmentSlot.SecondaryA));

        container.Items.Add(Stored("Supply Crate"));
        // Unequipping is refused, returning null, while the container still holds an item; force:
        // true returns the backpack anyway.
        Assert.Null(inventory.Unequip(EquipmentSlot.Backpack));
        Assert.Same(backpack, inventory.Unequip(EquipmentSlot.Backpack, force: true));
        // The container is destroyed only at the end of a frame, so the Unity null check on the
        // next line needs this frame first.
        Engine.Frame();
        Assert.True(container == null);
        Assert.Null(inventory.GetContainer(EquipmentSlot.Backpack));
    }

    [Fact]
    public void EquipRefusesWrongItemsSlotsAndHands()
    {
        Harness.StartOutdoors();
        var inventory = Object.FindAnyObjectByType<PlayerInventory>();
        Item backpack = Stored("Backpack"), rifle = Stored("Rifle"), pistol = Stored("Pistol");

        // An item without a fitting slot is refused by Equip.
        Assert.False(inventory.Equip(Stored("Supply Crate")));
        // EquipAtSlot refuses an item whose kind does not match the slot: a backpack on the belt,
        // a rifle in a secondary slot, a backpack in a primary slot.
        Assert.False(inventory.EquipAtSlot(EquipmentSlot.Belt, backpack));
        Assert.False(inventory.EquipAtSlot(EquipmentSlot.SecondaryA, rifle));
        Assert.False(inventory.EquipAtSlot(EquipmentSlot.PrimaryA, backpack));
        // The B variants of the weapon slots accept the same items as the A variants.
        Assert.True(inventory.EquipAtSlot(EquipmentSlot.PrimaryB, rifle));
        Assert.True(inventory.EquipAtSlot(EquipmentSlot.SecondaryB, pistol));
        // A second item in an occupied weapon slot is refused with a warning.
        Assert.False(inventory.EquipAtSlot(EquipmentSlot.SecondaryB, pistol));
        Assert.True(Harness.Logged(LogType.Warning, "Waffenslot SecondaryB bereits belegt."));

        var pouch = backpack.GetComponent<Wearable>();
        // The wearable's private slot is switched to SidePouch, which the inventory has no
        // container entry for.
        Scenes.Set(pouch, "slot", EquipmentSlot.SidePouch);
        Assert.False(inventory.Equip(backpack)); // no SidePouch slot set up
        Assert.True(Harness.Logged(LogType.Warning, "Slot SidePouch ist nicht initialisiert."));

        // A container already active for the slot is reused and given the new definition.
        Scenes.Set(pouch, "slot", EquipmentSlot.Belt);
        // A GridContainer already registered for the Belt slot should be reused on equip instead
        // of a new one being made.
        var existing = new GameObject("Belt_Container").AddComponent<GridContainer>();
        Harness.Get<List<PlayerInventory.SlotContainerRef>>(inventory, "slotContainers")
            .Add(new PlayerInventory.SlotContainerRef { slot = EquipmentSlot.Belt });
        inventory.AllContainers.Last().Set(existing);
        Assert.True(inventory.Equip(backpack));
        Assert.Same(existing, inventory.GetContainer(EquipmentSlot.Belt));
        Assert.Same(pouch.ContainerDef, Field<ContainerDefinition>(existing, "definition"));
    }

    [Fact]
    public void StacksGridStateAndContainerCategories()
    {
        Harness.StartOutdoors();
        Item crate = Stored("Supply Crate"); // stack 3 of 10, 0.5 each
        // The crate holds 3 of at most 10: adding 9 takes only 7, returned as the amount added,
        // and fills it to 10.
        Assert.Equal(7, crate.AddToStack(9));
        Assert.True(crate.IsFull);
        // A full stack of 10 at 0.5 each weighs 5.
        Assert.Equal(5f, crate.WeightTotal);
        // Asking to remove 12 removes only the 10 present and returns 10.
        Assert.Equal(10, crate.RemoveFromStack(12));
        Assert.True(crate.IsEmpty);
        Assert.Equal(0, Stored("Rifle").AddToStack(1)); // not stackable

        // With width 2 and the rotated flag set, W reads 1 and H reads 2: the two sizes swap.
        Scenes.Set(crate, "width", 2);
        crate.SetGridState(null, new Vector2Int(3, 4), true);
        Assert.Equal((1, 2, new Vector2Int(3, 4)), (crate.W, crate.H, crate.GridPos));

        var definition = ScriptableObject.CreateInstance<ContainerDefinition>();
        // A fresh definition refuses null but allows the crate; limited to Weapon, it refuses the
        // crate and allows the rifle.
        Assert.False(definition.Allows(null));
        Assert.True(definition.Allows(crate));
        definition.allowedCategories = new[] { ItemCategory.Weapon };
        Assert.False(definition.Allows(crate));
        Assert.True(definition.Allows(Stored("Rifle")));
    }
}
