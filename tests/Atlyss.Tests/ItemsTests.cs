// Issue 12: items on the ground picked up with F, the item menu (Tab), dropping, using, quick slots, equipment and the alt weapon, dyes and tooltips, done as a player does them.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class ItemsTests : GameTest
{
    int _slot;
    Player _p;
    PlayerInventory Inv => _p.GetComponent<PlayerInventory>();
    PlayerStats Stats => _p.GetComponent<PlayerStats>();
    ScriptableEquipment Equipped(string tag) => _p.GetComponent<PlayerEquipment>()._equips.Single(e => e._equipTag == tag)._scriptableEquip;
    /// <summary>
    /// Each entry reads "name xquantity", with "*" added when equipped.
    /// </summary>
    string[] Held => Inv._heldItems.Select(i => i._itemName + " x" + i._quantity + (i._isEquipped ? "*" : "")).ToArray();
    static ItemMenuCell Cell => TabMenu._current._itemCell;
    static ItemListDataEntry Entry(string name) => Cell._listDataEntries.Cast<ItemListDataEntry>().First(e => e._itemData._itemName == name);
    static PointerEventData Pointer(PointerEventData.InputButton button, GameObject over = null) =>
        new PointerEventData(EventSystem.current) { button = button, pointerCurrentRaycast = new RaycastResult { gameObject = over } };

    /// <summary>A new Imp (starting with a potion, the leather top and pants and the wooden sword, all but the potion equipped) in a solo session.</summary>
    void StartGame()
    {
        _slot = Play.CreateCharacter("Nibbs", 0);
        _p = Play.StartSolo(_slot);
        Host.Run(0.1f);
    }

    /// <summary>An item (or currency) lying by the player, as a creep's drop leaves it; pickable once it settles.</summary>
    ItemObject OnGround(string name, int quantity = 1, int currency = 0)
    {
        // Anything not gear gives null here and gets an empty stat struct.
        var equip = GameManager._current.LocateItem(name) as ScriptableEquipment;   // gear carries its stats, as a creep's drop does
        GameManager._current.SpawnItemObject(new ItemStruct { _itemName = name, _quantity = quantity, _modifierIndex = -1, _statStruct = equip ? equip._statArray : default }, null,
            _p.transform.position + new Vector3(0.4f, 0.5f, 0f), currency, _p.gameObject.scene);
        var item = Object.FindObjectsOfType<ItemObject>().Last();
        Host.Run(0.1f);
        Host.RunUntil(() => item._canPickUp, 3f);
        return item;
    }

    static void Key(KeyCode key, float hold = 0.1f) { Input.Press(key); Host.Run(hold); Input.Release(key); Host.Run(0.1f); }
    /// <summary>Holds the interact key (F) near the items.</summary>
    static void PickUp(float seconds = 1f) { Input.Press(KeyCode.F); Host.Run(seconds); Input.Release(KeyCode.F); Host.Run(0.7f); }
    static void ToggleMenu() => Key(KeyCode.Tab);
    /// <summary>Points at an entry and right-clicks it (equip / unequip gear, use a consumable), then waits out the menu's command buffer.</summary>
    static void RightClick(ItemListDataEntry e)
    {
        // Enter, then press on the entry, then the Mouse1 key: the menu acts on the entry under
        // the pointer with the right button.
        e.OnPointerEnter(Pointer(PointerEventData.InputButton.Right));
        e.OnPointerDown(Pointer(PointerEventData.InputButton.Right));
        Key(KeyCode.Mouse1);
        e.OnPointerExit(Pointer(PointerEventData.InputButton.Right));
        // Half a second waits out the command buffer, so a following click is not dropped.
        Host.Run(0.5f);
    }
    /// <summary>Drags an entry and lets go over the given object (null: outside the menu).</summary>
    static void Drag(ItemListDataEntry e, GameObject onto)
    {
        e.OnPointerDown(Pointer(PointerEventData.InputButton.Left));
        Host.Run(0.1f);
        // The object under the release decides the drop target. Null means the entry was let go
        // outside the menu.
        e.OnPointerUp(Pointer(PointerEventData.InputButton.Left, onto));
        Host.Run(0.6f);
    }
    CharacterFile SavedFile()
    {
        // Reads the save back from disk, so the checks see what was written, not what is in
        // memory.
        ProfileDataManager._current.Load_ProfileData(_slot);
        return Host.Get<CharacterFile[]>(ProfileDataManager._current, "_characterFiles")[_slot];
    }

    [Fact]
    public void PickUp_ItemsAndCurrency_AreHeldListedAndStacked()
    {
        StartGame();
        OnGround("Slime Jelly", 3);
        PickUp();
        OnGround("Cloth Robe");
        PickUp();
        // An empty name with quantity 0 and 50 currency drops currency only.
        OnGround("", 0, 50);
        PickUp();
        OnGround("Slime Jelly", 2);
        PickUp();

        // The starting items come first. The later jelly joined the first stack (3 + 2 = 5) rather
        // than taking a slot.
        Assert.Equal(new[] { "Health Potion x1", "Leather Top x1*", "Leather Pants x1*", "Wooden Sword x1*", "Slime Jelly x5", "Cloth Robe x1" }, Held);
        Assert.Empty(Object.FindObjectsOfType<ItemObject>());
        Assert.Equal(50, Inv._currentCurrency);
        Assert.Contains("Picked up Crowns. (+50)", _p.GetComponent<ChatBehaviour>()._gameLogicMessages);
        // The item menu lists each held item under its tab, its id the item's index.
        var entries = Cell._listDataEntries.Cast<ItemListDataEntry>().ToList();
        Assert.Equal(Inv._heldItems, entries.Select(e => e._itemData));
        // Entry ids run 0 to 5, matching each item's index in the held list.
        Assert.Equal(Enumerable.Range(0, 6), entries.Select(e => e._dataID));
        Assert.Same(Cell._itemCell_tradeContent, Entry("Slime Jelly").transform.parent);
        Assert.Same(Cell._itemCell_gearContent, Entry("Cloth Robe").transform.parent);
        Assert.Same(Cell._itemCell_consumableContent, Entry("Health Potion").transform.parent);
    }

    [Fact]
    public void PickUp_StacksUpToStackSize_AndAFullCategoryRefuses()
    {
        StartGame();
        // With the starting potion this makes 99 × 24 = 2376, so all 24 consumable slots are full
        // stacks.
        OnGround("Health Potion", 99 * 24 - 1);
        PickUp();
        Assert.Equal(24, Inv._usedConsumableItemSlots);
        Assert.All(Inv._heldItems.Where(i => i._itemName == "Health Potion"), i => Assert.Equal(99, i._quantity));

        // Every consumable slot holds a full stack: another potion stays on the ground.
        var potion = OnGround("Health Potion");
        PickUp();
        Assert.Equal("Full Consumable Inventory", Host.Get<Text>(ErrorPromptTextManager.current, "errorPromptText").text);
        // The Unity null check: the potion still exists and was not taken.
        Assert.True(potion && !potion._isPickedUp);
        Assert.Equal(99 * 24, Inv._heldItems.Where(i => i._itemName == "Health Potion").Sum(i => i._quantity));
        // A refused drop stays until it despawns, within 15 s here.
        Assert.True(Host.RunUntil(() => !potion, 15f));   // left lying, it vanishes

        // Trade items: with every slot used, one more still goes onto a stack that has room; then that category refuses.
        OnGround("Slime Jelly", 99 * 24 - 1);
        PickUp();
        OnGround("Slime Jelly");
        PickUp();
        Assert.Equal(99 * 24, Inv._heldItems.Where(i => i._itemName == "Slime Jelly").Sum(i => i._quantity));
        var jelly = OnGround("Slime Jelly");
        PickUp();
        Assert.Equal("Full Trade Item Inventory", Host.Get<Text>(ErrorPromptTextManager.current, "errorPromptText").text);
        Assert.True(jelly && !jelly._isPickedUp);
    }

    [Fact]
    public void Buy_WhileTheCategoryIsFull_PaysOnlyForWhatWasAdded()
    {
        StartGame();
        OnGround("", 0, 50);
        // 2374 + 1 starting potion = 2375, one short of the 2376 that fills every slot.
        OnGround("Health Potion", 99 * 24 - 2);   // with the one it starts with, every consumable slot is full but for room for one potion
        // Held for 3 s so both the currency and the potions are picked up.
        PickUp(3f);
        int price = GameManager._current.LocateItem("Health Potion")._vendorCost;
        var potions = new ItemStruct { _itemName = "Health Potion", _quantity = 2, _modifierIndex = -1 };
        // Two are asked for but only one fits, so only one price may be charged.
        Inv.Cmd_GetItem(potions, 2 * price, true);   // a purchase of two at their price
        Host.Run(0.1f);
        Assert.Equal(99 * 24, Inv._heldItems.Where(i => i._itemName == "Health Potion").Sum(i => i._quantity));
        Assert.Equal(50 - price, Inv._currentCurrency);
        potions._quantity = 1;
        Inv.Cmd_GetItem(potions, price, true);       // no room left: nothing bought, nothing paid
        Host.Run(0.1f);
        Assert.Equal(50 - price, Inv._currentCurrency);
    }

    [Fact]
    public void Drop_ItemsAndCurrency_LieOnTheGroundAndArePickedUpAgain()
    {
        StartGame();
        OnGround("Health Potion", 4);
        OnGround("Slime Jelly", 3);
        OnGround("", 0, 50);
        PickUp(3f);
        Assert.Equal(50, Inv._currentCurrency);
        ToggleMenu();

        // R while pointing at an entry drops one of it; dragging an entry out of the menu drops the stack.
        var potions = Entry("Health Potion");
        potions.OnPointerEnter(Pointer(PointerEventData.InputButton.Left));
        // R drops one potion of the five held.
        Key(KeyCode.R);
        potions.OnPointerExit(Pointer(PointerEventData.InputButton.Left));
        Host.Run(0.5f);
        Drag(Entry("Slime Jelly"), null);
        var top = Entry("Leather Top");                 // worn, so not dropped: it goes back to its slot
        var topSlot = top._parentItemSlotUI;
        Drag(top, null);
        // A worn item cannot be dropped by dragging. The entry returns to its slot instead.
        Assert.Same(topSlot, top._parentItemSlotUI);
        // Currency: the amount typed into the quantity prompt.
        Cell.PromptEnable_QuantityPrompt(true);
        Host.Get<InputField>(Cell, "_itemCell_quantityDropInputField").text = "20";
        Cell.PromptCmd_DropItemQuantity_InputField();
        Host.Run(0.1f);

        Assert.Equal(new[] { "Health Potion x4", "Leather Top x1*", "Leather Pants x1*", "Wooden Sword x1*" }, Held);
        // 50 − 20 dropped = 30.
        Assert.Equal(30, Inv._currentCurrency);
        var dropped = Object.FindObjectsOfType<ItemObject>();
        Assert.Equal(new[] { "20 Crowns", "Health Potion x1", "Slime Jelly x3" },
            dropped.Select(o => o._currencyDropAmount > 0 ? o._currencyDropAmount + " Crowns" : o._itemStruct._itemName + " x" + o._itemStruct._quantity).OrderBy(s => s));
        Assert.Equal(4, Cell._listDataEntries.Count);

        ToggleMenu();
        Host.RunUntil(() => dropped.All(o => o._canPickUp), 3f);
        PickUp(3f);
        // The potions restack to 5. The jelly comes back as a new entry at the end.
        Assert.Equal(new[] { "Health Potion x5", "Leather Top x1*", "Leather Pants x1*", "Wooden Sword x1*", "Slime Jelly x3" }, Held);
        Assert.Equal(50, Inv._currentCurrency);
    }

    [Fact]
    public void Use_PotionFromMenuAndQuickSlot_Heals_DyeRecolors_AndTheSlotIsSaved()
    {
        StartGame();
        OnGround("Health Potion", 2);
        OnGround("Crimson Dye");
        PickUp(2f);
        var status = _p.GetComponent<StatusEntity>();
        // Health is lowered directly, with no death check.
        status._currentHealth -= 60;   // hurt (as a creep's hit would)
        int hurt = status._currentHealth;
        ToggleMenu();

        // Pointing at the potion shows its tooltip; right-clicking drinks one.
        var potions = Entry("Health Potion");
        potions.OnPointerEnter(Pointer(PointerEventData.InputButton.Left));
        Host.Run(0.05f);
        var tip = ToolTipManager._current._itemToolTip;
        Assert.True(Host.Get<MenuElement>(tip, "_toolTipMenuElement").isEnabled);
        Assert.Equal("Health Potion", tip._toolTipName.text);
        Assert.Contains("Recovers 25 Health.", tip._toolTipDescription.text);
        Assert.Equal("Consumable", Host.Get<Text>(tip, "_itemToolTipType").text);
        potions.OnPointerExit(Pointer(PointerEventData.InputButton.Left));
        RightClick(potions);
        // One potion heals 25 and leaves 2 of 3.
        Assert.Equal(hurt + 25, status._currentHealth);
        Assert.Equal(2, Inv._heldItems[0]._quantity);

        // Dragged onto the first quick slot; F1 drinks one after the potion's cooldown.
        var quick = QuickItemActionBarGUI._current._quickItemSlots[0];
        Drag(potions, quick.gameObject);
        Assert.Equal("Health Potion", quick._setItemName);
        ToggleMenu();
        // Waits out the potion's cooldown before F1.
        Host.Run(1.5f);
        Key(KeyCode.F1);
        // The second potion: another 25, for 50 in all.
        Assert.Equal(hurt + 50, status._currentHealth);
        Assert.Equal(1, Inv._heldItems[0]._quantity);
        Assert.Equal("1", quick._quantityCounter.text);

        // A dye used from the menu recolors the armor: the model shows the dye's index.
        ToggleMenu();
        Host.Run(1.5f);
        RightClick(Entry("Crimson Dye"));
        // A dye's index is its position in the armor dye list.
        int crimson = System.Array.IndexOf(GameManager._current._statLogics._armorDyes, GameManager._current.LocateItem("Crimson Dye"));
        Assert.Equal(crimson, _p.GetComponent<PlayerVisual>()._raceModelED._chestDyeIndex);
        Assert.DoesNotContain(Inv._heldItems, i => i._itemName == "Crimson Dye");

        // Leaving the session writes the character file.
        InGameUI._current.Disonnect_Game();
        Host.Run(0.5f);
        var file = SavedFile();
        Assert.Equal("Health Potion", file._quickItemSlotProfile[0]);
        Assert.Equal(1, file._inventoryProfile.Single(i => i._itemName == "Health Potion")._quantity);
        Assert.Equal(crimson, file._appearanceProfile._chestDyeIndex);

        // The same data folder, so the restarted game reads the file just saved.
        Host.BootToMenu(DataPath);                         // after a restart, the next session puts the saved quick slot back on the bar
        Play.StartSolo(_slot);
        Host.Run(1f);
        Assert.Equal("Health Potion", QuickItemActionBarGUI._current._quickItemSlots[0]._setItemName);
    }

    [Fact]
    public void EquipMenuFilters_ShowOnlyTheChosenKind()
    {
        StartGame();
        OnGround("Traveler's Cape");
        OnGround("Leather Cap");
        PickUp(2f);
        var equips = Object.FindObjectOfType<EquipMenuCell>();
        // The equip menu's list is filled by hand with the held gear before filtering.
        equips._listDataEntries.AddRange(Cell._listDataEntries.Cast<ItemListDataEntry>().Where(e => e._scriptableItem._isEquipmentItem));   // its list: the gear held
        string[] Shown(int filter) { equips.Set_EquipListFilter(filter); Host.Run(0.05f); return equips._listDataEntries.Where(e => e.gameObject.activeSelf).Select(e => ((ItemListDataEntry)e)._itemData._itemName).ToArray(); }
        Assert.Equal(new[] { "Leather Cap" }, Shown(3));       // the helm filter
        Assert.Equal(new[] { "Traveler's Cape" }, Shown(6));   // the cape filter
    }

    [Fact]
    public void Equip_ChestpieceHelmAndWeapons_ChangeStatsAndModel_QSwapsToTheAltWeapon_AndAreSaved()
    {
        StartGame();
        OnGround("Cloth Robe");
        OnGround("Wooden Bow");
        OnGround("Leather Cap");
        PickUp(2f);
        ToggleMenu();
        var before = Stats._statStruct;
        var display = _p.GetComponent<PlayerVisual>()._raceModelED;
        var robe = (ScriptableChestpiece)GameManager._current.LocateItem("Cloth Robe");
        // Either texture may show, depending on the body.
        var robeLooks = new[] { robe._armorTexture, robe._boobOverrideTexture };
        var bodyMaterial = _p.GetComponent<PlayerVisual>()._playerRaceModel._scriptablePlayerRace._bodyMaterialIndex;

        // Pointing at the robe shows its equip tooltip; right-clicking wears it in place of the leather top.
        var robeEntry = Entry("Cloth Robe");
        robeEntry.OnPointerEnter(Pointer(PointerEventData.InputButton.Left));
        Host.Run(0.05f);
        Assert.Equal("Cloth Robe", ToolTipManager._current._equipToolTip._toolTipName.text);
        robeEntry.OnPointerExit(Pointer(PointerEventData.InputButton.Left));
        RightClick(robeEntry);
        Assert.Same(robe, Equipped("Chest"));
        Assert.False(Inv._heldItems.Single(i => i._itemName == "Leather Top")._isEquipped);
        Assert.Equal(before._defense - 2, Stats._statStruct._defense);            // leather top: +2 defense
        Assert.Equal(before._magicDefense + 2, Stats._statStruct._magicDefense);  // cloth robe: +2 magic defense
        Assert.Contains(display._armorBodyMesh.materials[bodyMaterial].mainTexture, robeLooks);

        // Taken off again through the prompt's equip button (the selected entry).
        Cell.PromptCmd_EquipReservedID();
        Host.Run(0.5f);
        Assert.Null(Equipped("Chest"));
        Assert.Equal(before._magicDefense, Stats._statStruct._magicDefense);
        Assert.DoesNotContain(display._armorBodyMesh.materials[bodyMaterial].mainTexture, robeLooks);

        // The cap is worn at once, with its stats.
        RightClick(Entry("Leather Cap"));
        Assert.Equal("Leather Cap", Equipped("Helm")._itemName);
        // −2 with the leather top off, +1 with the cap on.
        Assert.Equal(before._defense - 2 + 1, Stats._statStruct._defense);
        Assert.Equal(before._maxHealth - 10 + 5, Stats._statStruct._maxHealth);   // the leather top (+10) is off

        // The sword off and on.
        var combat = _p.GetComponent<PlayerCombat>();
        RightClick(Entry("Wooden Sword"));
        Assert.Null(Equipped("Weapon"));
        Assert.Null(combat._equippedWeapon);
        // The sword's +3 attack is gone.
        Assert.Equal(before._attack - 3, Stats._statStruct._attack);
        RightClick(Entry("Wooden Sword"));
        Assert.Equal("Wooden Sword", combat._equippedWeapon._itemName);

        // Q: the alt hand, empty; the bow equipped there; Q again back to the sword.
        Key(KeyCode.Q);
        // The flag flips at once. The weapon changes over the next 0.2 s.
        Assert.True(combat._isUsingAltWeapon);
        Host.Run(0.2f);
        Assert.Null(combat._equippedWeapon);
        RightClick(Entry("Wooden Bow"));
        Assert.Equal("Wooden Bow", Equipped("Alt Weapon")._itemName);
        Assert.Equal("Wooden Bow", combat._equippedWeapon._itemName);
        Assert.Equal(before._attack - 3 + 2, Stats._statStruct._attack);          // the bow's attack counts, the sword's not
        Host.Run(2.5f);   // the quick swap's buffer
        Key(KeyCode.Q);
        Host.Run(0.2f);
        Assert.False(combat._isUsingAltWeapon);
        Assert.Equal("Wooden Sword", combat._equippedWeapon._itemName);
        Assert.Equal(before._attack, Stats._statStruct._attack);

        InGameUI._current.Disonnect_Game();
        Host.Run(0.5f);
        var file = SavedFile();
        // Sorted names. The robe was taken off, so the top and robe are unworn, and the bow is
        // marked worn in the alt slot.
        var saved = new[] { "Cloth Robe", "Health Potion", "Leather Cap*", "Leather Pants*", "Leather Top", "Wooden Bow*alt", "Wooden Sword*" };
        Assert.Equal(saved, file._inventoryProfile.Select(i => i._itemName + (i._isEquipped ? "*" : "") + (i._isAltWeapon ? "alt" : "")).OrderBy(n => n));
        // Q swapped back to the sword before saving.
        Assert.False(file._isAltWeaponEquipped);

        Host.BootToMenu(DataPath);   // after a restart, character select shows the cap and the session brings every item back
        _p = Play.StartSolo(_slot);
        Host.Run(0.5f);
        Assert.Equal(saved, Inv._heldItems.Select(i => i._itemName + (i._isEquipped ? "*" : "") + (i._isAltWeapon ? "alt" : "")).OrderBy(n => n));
        Assert.Equal(before._maxHealth - 10 + 5, Stats._statStruct._maxHealth);
        // Restoring the saved gear logged no exception.
        Assert.DoesNotContain(Log, l => l.Contains("Exception"));
    }
}
