/*
 * Holds one equipment slot per tag and keeps those slots in step with the inventory. Equipping and
 * unequipping run on the server as commands that only change _isEquipped and _isAltWeapon on
 * entries of the inventory's sync list and then recompute stats. Each copy then rebuilds _equips
 * from the mirrored inventory in Apply_EquipsFromInventory, which PlayerInventory calls after
 * every list change, and redraws only the armor that changed.
 */
using UnityEngine;
using Mirror;

public class PlayerEquipment : NetworkBehaviour
{
    private PlayerInventory _pInventory = null;
    private PlayerStats _pStats = null;
    private PlayerCombat _pCombat = null;
    private PlayerVisual _pVisual = null;

    // One slot a tag, Helm first; filled from the equipped items of the inventory on every copy.
    [Header("Equipment")]
    public EquipData[] _equips;

    private void Awake()
    {
        _pInventory = GetComponent<PlayerInventory>();
        _pStats = GetComponent<PlayerStats>();
        _pCombat = GetComponent<PlayerCombat>();
        _pVisual = GetComponent<PlayerVisual>();

        // This order sets the slot indices, so "Helm" is 0 and "Alt Weapon" is 7; the strings must
        // match the ones Get_EquipTag returns.
        string[] _tags = { "Helm", "Chest", "Leggings", "Cape", "Ring", "Shield", "Weapon", "Alt Weapon" };
        _equips = new EquipData[_tags.Length];
        for (int i = 0; i < _tags.Length; i++) { _equips[i] = new EquipData { _equipTag = _tags[i] }; }
    }

    public static string Get_EquipTag(ScriptableEquipment _equip, bool _isAltWeapon)
    {
        if (_equip is ScriptableHelm) { return "Helm"; }
        if (_equip is ScriptableChestpiece) { return "Chest"; }
        if (_equip is ScriptableLeggings) { return "Leggings"; }
        if (_equip is ScriptableCape) { return "Cape"; }
        if (_equip is ScriptableRing) { return "Ring"; }
        if (_equip is ScriptableShield) { return "Shield"; }
        if (_equip is ScriptableWeapon) { return _isAltWeapon ? "Alt Weapon" : "Weapon"; }
        // Any other equipment type gets no tag, which Get_EquipIndex turns into -1 and callers
        // treat as having no slot.
        return string.Empty;
    }

    int Get_EquipIndex(string _tag)
    {
        for (int i = 0; i < _equips.Length; i++) { if (_equips[i]._equipTag == _tag) { return i; } }
        return -1;
    }

    // Rebuilds _equips from the inventory and redraws the armor that changed.
    public void Apply_EquipsFromInventory()
    {
        // The old contents are kept only to tell, slot by slot, whether the display must change.
        ScriptableEquipment[] _old = new ScriptableEquipment[_equips.Length];
        for (int i = 0; i < _equips.Length; i++)
        {
            _old[i] = _equips[i]._scriptableEquip;
            _equips[i]._scriptableEquip = null;
            _equips[i]._heldItem = null;
        }

        // Relies on _heldItems and _scriptableItems sharing indices, which PlayerInventory
        // maintains.
        for (int i = 0; i < _pInventory._heldItems.Count; i++)
        {
            if (!_pInventory._heldItems[i]._isEquipped) { continue; }
            ScriptableEquipment _equip = _pInventory._scriptableItems[i] as ScriptableEquipment;
            if (!_equip) { continue; }
            int _slot = Get_EquipIndex(Get_EquipTag(_equip, _pInventory._heldItems[i]._isAltWeapon));
            // If two equipped items claim one slot, the first in inventory order keeps it and the
            // others stay out of _equips.
            if (_slot < 0 || _equips[_slot]._scriptableEquip) { continue; }
            _equips[_slot]._scriptableEquip = _equip;
            _equips[_slot]._heldItem = _pInventory._heldItems[i];
        }

        RaceModelEquipDisplay _display = _pVisual ? _pVisual._raceModelED : null;
        for (int i = 0; i < _equips.Length; i++)
        {
            // On a swap the old armor's display is removed before the new one is applied; an
            // unchanged slot, or a missing RaceModelEquipDisplay, skips the redraw.
            if (_old[i] == _equips[i]._scriptableEquip || !_display) { continue; }
            if (_old[i] is ScriptableArmor) { _display.Remove_ArmorDisplay((ScriptableArmor)_old[i]); }
            if (_equips[i]._scriptableEquip is ScriptableArmor) { _display.Apply_ArmorDisplay((ScriptableArmor)_equips[i]._scriptableEquip); }
        }

        if (isLocalPlayer && TabMenu._current && TabMenu._current._itemCell) { TabMenu._current._itemCell.Refresh_EquipCells(); }
    }

    [Command]
    public void Cmd_EquipItem(int _itemID)
    {
        // The index comes from the client, so it is bounds-checked against the server's list
        // before use.
        if (_itemID < 0 || _itemID >= _pInventory._syncInventory.Count) { return; }

        ItemStruct _item = _pInventory._syncInventory[_itemID];
        if (_item._isEquipped) { return; }

        ScriptableEquipment _equip = GameManager._current.LocateItem(_item._itemName) as ScriptableEquipment;
        if (!_equip) { return; }
        // An item of level 10 needs _currentLevel of at least 10; a null class requirement lets
        // any class equip it.
        if (_equip._equipmentLevel > _pStats._currentLevel) { return; }
        if (_equip._classRequirement && _equip._classRequirement != _pStats._class) { return; }

        // A weapon goes to the hand in use; whatever holds that tag is taken off first.
        bool _isAlt = _equip is ScriptableWeapon && _pCombat._isUsingAltWeapon;
        int _slot = Get_EquipIndex(Get_EquipTag(_equip, _isAlt));
        if (_slot < 0) { return; }

        // The current holder is found by its ItemData reference, which gives its present index; -1
        // means the slot was empty.
        int _heldID = _pInventory._heldItems.IndexOf(_equips[_slot]._heldItem);
        if (_heldID > -1) { Set_Equipped(_heldID, false, false); }

        // Each Set_Equipped writes to the sync list, so the unequip and the equip each raise their
        // own update and slot rebuild.
        Set_Equipped(_itemID, true, _isAlt);
        _pStats.Apply_StatCalculations();
    }

    [Command]
    public void Cmd_UnEquipItem(int _itemID)
    {
        if (_itemID < 0 || _itemID >= _pInventory._syncInventory.Count) { return; }
        if (!_pInventory._syncInventory[_itemID]._isEquipped) { return; }

        Set_Equipped(_itemID, false, false);
        _pStats.Apply_StatCalculations();
    }

    /// <summary>
    /// The entry is copied out, changed and assigned back, because the write to _syncInventory is
    /// what records the change for clients.
    /// </summary>
    void Set_Equipped(int _itemID, bool _isEquipped, bool _isAltWeapon)
    {
        ItemStruct _item = _pInventory._syncInventory[_itemID];
        _item._isEquipped = _isEquipped;
        _item._isAltWeapon = _isAltWeapon;
        _pInventory._syncInventory[_itemID] = _item;
    }
}
