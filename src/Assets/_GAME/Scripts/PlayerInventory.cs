/*
 * Keeps a player's items, currency and slot counts. The server owns _syncInventory and changes it
 * only in the commands here, which check indices, player state and requirements first. Every copy
 * mirrors each change through OnInventoryUpdated into _heldItems and _scriptableItems at the same
 * index, recounts slots and has PlayerEquipment rebuild its slots. On the local player the item
 * menu is built once in game and then patched entry by entry, with each entry's _dataID re-pointed
 * after every index shift.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class PlayerInventory : NetworkBehaviour
{
    private Player _player = null;
    private PlayerStats _pStats = null;
    private PlayerEquipment _pEquipment = null;
    private PlayerVisual _pVisual = null;
    private StatusEntity _statusEntity = null;

    [Header("Currency / Slots")]
    [SyncVar] public int _currentCurrency = 0;
    [SyncVar] public MaxInventorySlotStruct _maxInventoryStruct;

    [Header("Held Items")]
    public readonly SyncList<ItemStruct> _syncInventory = new SyncList<ItemStruct>();
    public List<ItemData> _heldItems = new List<ItemData>();
    public List<ScriptableItem> _scriptableItems = new List<ScriptableItem>();
    [HideInInspector] public List<ItemStruct> _pickedUpItems = new List<ItemStruct>(); // Server: items this player picked up, until its client gets them (Cmd_GetItem).

    [Header("Used Slots")]
    public int _usedEquipmentSlots = 0;
    public int _usedConsumableItemSlots = 0;
    public int _usedTradeItemSlots = 0;

    /// <summary>
    /// One cooldown shared by all consumables; Cmd_UseItem sets it and checks the server's value,
    /// and Update counts it down.
    /// </summary>
    private float _consumableBuffer = 0f;
    /// <summary>
    /// Until this is set, list changes leave the item menu alone.
    /// </summary>
    private bool _itemMenuBuilt = false;

    private void Awake()
    {
        _player = GetComponent<Player>();
        _pStats = GetComponent<PlayerStats>();
        _pEquipment = GetComponent<PlayerEquipment>();
        _pVisual = GetComponent<PlayerVisual>();
        _statusEntity = GetComponent<StatusEntity>();

        _syncInventory.Callback += OnInventoryUpdated;
    }

    public override void OnStartClient()
    {
        base.OnStartClient();
        // A copy spawned with items already held gets the list whole, without its callbacks: mirror those items now.
        for (int i = _heldItems.Count; i < _syncInventory.Count; i++)
            OnInventoryUpdated(SyncList<ItemStruct>.Operation.OP_ADD, i, default, _syncInventory[i]);
    }

    private void Update()
    {
        if (_consumableBuffer > 0f) { _consumableBuffer -= Time.deltaTime; }

        // The item menu is filled once the player is in game (TabMenu has found the player by then).
        if (isLocalPlayer && !_itemMenuBuilt && _player._currentGameCondition == GameCondition.In_Game && TabMenu._current && TabMenu._current._itemCell)
        {
            TabMenu._current._itemCell.Clear_ListData();
            TabMenu._current.Create_AllItemListDataEntries();
            Refresh_ItemEntryIDs();
            _itemMenuBuilt = true;
        }
    }

    // Mirrors _syncInventory into _heldItems / _scriptableItems (same index), keeping each ItemData instance.
    void OnInventoryUpdated(SyncList<ItemStruct>.Operation _op, int _index, ItemStruct _oldItem, ItemStruct _newItem)
    {
        // Each case keeps _heldItems and _scriptableItems the same length and order as
        // _syncInventory; the name lookup can give null, and an item with a null ScriptableItem
        // gets no menu entry.
        switch (_op)
        {
            case SyncList<ItemStruct>.Operation.OP_ADD:
            case SyncList<ItemStruct>.Operation.OP_INSERT:
                _heldItems.Insert(_index, Create_ItemData(_newItem));
                _scriptableItems.Insert(_index, GameManager._current.LocateItem(_newItem._itemName));
                // The first refresh re-points existing entries to indices shifted by the insert;
                // the second also covers the entry just created.
                if (_itemMenuBuilt && _scriptableItems[_index] != null)
                {
                    Refresh_ItemEntryIDs();
                    TabMenu._current.Create_ItemListData(_index);
                    Refresh_ItemEntryIDs();
                }
                break;
            case SyncList<ItemStruct>.Operation.OP_SET:
                // Fields are copied onto the existing ItemData, so menu entries and equip slots
                // holding it by reference stay valid.
                ItemData _data = _heldItems[_index];
                _data._itemName = _newItem._itemName;
                _data._quantity = _newItem._quantity;
                _data._maxQuantity = _newItem._maxQuantity;
                _data._isEquipped = _newItem._isEquipped;
                _data._isAltWeapon = _newItem._isAltWeapon;
                _data._modifierIndex = _newItem._modifierIndex;
                _data._statStruct = _newItem._statStruct;
                _scriptableItems[_index] = GameManager._current.LocateItem(_newItem._itemName);
                break;
            case SyncList<ItemStruct>.Operation.OP_REMOVEAT:
                // IDs are refreshed while the item is still in _heldItems, when they still match
                // _index, and again after removal, when later items have moved down by one.
                if (_itemMenuBuilt)
                {
                    Refresh_ItemEntryIDs();
                    TabMenu._current.Destroy_ItemCells_SingleListData(_index);
                }
                _heldItems.RemoveAt(_index);
                _scriptableItems.RemoveAt(_index);
                if (_itemMenuBuilt) { Refresh_ItemEntryIDs(); }
                break;
            case SyncList<ItemStruct>.Operation.OP_CLEAR:
                _heldItems.Clear();
                _scriptableItems.Clear();
                if (_itemMenuBuilt) { TabMenu._current._itemCell.Clear_ListData(); }
                break;
        }

        // Every operation ends here, so slot counts and equip slots follow the updated lists.
        Count_UsedSlots();
        _pEquipment.Apply_EquipsFromInventory();
    }

    ItemData Create_ItemData(ItemStruct _struct)
    {
        return new ItemData
        {
            _itemName = _struct._itemName,
            _quantity = _struct._quantity,
            _maxQuantity = _struct._maxQuantity,
            _isEquipped = _struct._isEquipped,
            _isAltWeapon = _struct._isAltWeapon,
            _slotNumber = _struct._slotNumber,
            _modifierIndex = _struct._modifierIndex,
            _statStruct = _struct._statStruct
        };
    }

    // Points every item list entry at its current index in _heldItems (TabMenu never sets _dataID).
    void Refresh_ItemEntryIDs()
    {
        // IDs come from a reference lookup, so an entry whose ItemData is no longer held gets -1.
        List<ListDataEntry> _entries = TabMenu._current._itemCell._listDataEntries;
        for (int i = 0; i < _entries.Count; i++)
        {
            _entries[i]._dataID = _heldItems.IndexOf(((ItemListDataEntry)_entries[i])._itemData);
        }
    }

    void Count_UsedSlots()
    {
        _usedEquipmentSlots = 0;
        _usedConsumableItemSlots = 0;
        _usedTradeItemSlots = 0;
        for (int i = 0; i < _scriptableItems.Count; i++)
        {
            // Items whose name matched no ScriptableItem take no slot; equipment is checked before
            // consumables, and anything else counts as a trade item.
            if (!_scriptableItems[i]) { continue; }
            if (_scriptableItems[i]._isEquipmentItem) { _usedEquipmentSlots++; }
            else if (_scriptableItems[i]._isConsumableItem) { _usedConsumableItemSlots++; }
            else { _usedTradeItemSlots++; }
        }
    }

    bool Has_FreeSlot(ScriptableItem _item)
    {
        // True while a slot remains: with 3 of 3 equipment slots used, no more equipment fits.
        if (_item._isEquipmentItem) { return _usedEquipmentSlots < _maxInventoryStruct._maxEquipmentSlots; }
        if (_item._isConsumableItem) { return _usedConsumableItemSlots < _maxInventoryStruct._maxConsumableItemSlots; }
        return _usedTradeItemSlots < _maxInventoryStruct._maxTradeItemSlots;
    }

    [ServerCallback]
    public void AddCurrency(int _amount)
    {
        // A negative amount spends; the total is clamped at zero, so 10 plus -25 leaves 0, not
        // -15.
        _currentCurrency += _amount;
        if (_currentCurrency < 0) { _currentCurrency = 0; }
    }

    [Command]
    public void Cmd_GetItem(ItemStruct _itemStruct, int _currencyCost, bool _isPurchase)
    {
        // An unknown item name is rejected before anything changes.
        ScriptableItem _item = GameManager._current.LocateItem(_itemStruct._itemName);
        if (!_item) { return; }

        // A pickup gets the item the server handed this player; a purchase is priced from the item's own data.
        int _pickup = _pickedUpItems.FindIndex(_picked => _picked._itemName == _itemStruct._itemName);
        if (!_isPurchase && _pickup < 0) { return; }
        if (!_isPurchase) { _itemStruct = _pickedUpItems[_pickup]; _pickedUpItems.RemoveAt(_pickup); }
        // Equipment is bought one at a time; other items count at least one.
        int _wanted = _item._isEquipmentItem ? 1 : Mathf.Max(_itemStruct._quantity, 1);
        // The client-sent cost is overwritten with the vendor cost, and the buyer must afford the
        // full amount: 8 items at 4 each need 32.
        _currencyCost = _item._vendorCost;
        if (_isPurchase && _currentCurrency < _currencyCost * _wanted) { return; }

        int _remaining = _itemStruct._quantity > 0 ? _itemStruct._quantity : 1;
        // New items arrive unequipped, whatever the incoming flags say.
        _itemStruct._isEquipped = false;
        _itemStruct._isAltWeapon = false;

        // Stats are the item's own; -1 is no modifier (a purchase is the plain item); an index the equipment has no modifier slot for counts as none.
        ScriptableEquipment _equip = _item as ScriptableEquipment;
        _itemStruct._statStruct = _equip ? _equip._statArray : default;
        if (_isPurchase || !_equip || _equip._equipModifierSlots == null || _itemStruct._modifierIndex >= _equip._equipModifierSlots.Length) { _itemStruct._modifierIndex = -1; }

        if (_item._isEquipmentItem)
        {
            _remaining = 1;
        }
        else
        {
            // Stacks by item name onto stacks that are not full.
            _itemStruct._maxQuantity = _item._maxStackAmount;
            for (int i = 0; i < _syncInventory.Count && _remaining > 0; i++)
            {
                ItemStruct _held = _syncInventory[i];
                if (_held._itemName != _item._itemName || _held._quantity >= _item._maxStackAmount) { continue; }

                // Fills the gap in each partial stack: with a max of 10, a stack at 7 and 8
                // incoming, 3 are added and 5 are left for new stacks.
                int _added = Mathf.Min(_item._maxStackAmount - _held._quantity, _remaining);
                _held._quantity += _added;
                _held._maxQuantity = _item._maxStackAmount;
                _remaining -= _added;
                _syncInventory[i] = _held;
            }
        }

        // Then new stacks while a slot of its category is free.
        while (_remaining > 0 && Has_FreeSlot(_item))
        {
            // Each new stack is a copy of the prepared struct with its own quantity; with 25 left
            // and a max of 10, that gives stacks of 10, 10 and 5 while slots last.
            ItemStruct _newStruct = _itemStruct;
            _newStruct._quantity = _item._isEquipmentItem ? 1 : Mathf.Min(_remaining, _item._maxStackAmount);
            _remaining -= _newStruct._quantity;
            _syncInventory.Add(_newStruct);
        }

        // If only 3 of 8 fit at 4 each, _remaining is 5 and 12 is charged; equipment that found no
        // slot costs nothing.
        if (_isPurchase) { _currentCurrency -= _currencyCost * (_wanted - _remaining); } // only what was added
    }

    [Command]
    public void Cmd_DropItem(int _itemID, int _quantity)
    {
        if (_itemID < 0 || _itemID >= _syncInventory.Count) { return; }
        if (_player._currentPlayerCondition != PlayerCondition.Active) { return; }

        ItemStruct _held = _syncInventory[_itemID];
        // An equipped item must be unequipped before it can be dropped.
        if (_held._isEquipped) { return; }

        // A quantity of 0 (or more than held) drops the whole stack.
        if (_quantity <= 0 || _quantity > _held._quantity) { _quantity = _held._quantity; }

        ItemStruct _dropStruct = _held;
        _dropStruct._quantity = _quantity > 0 ? _quantity : 1;
        // The dropped copy keeps the item's data but not its inventory slot number.
        _dropStruct._slotNumber = 0;

        // A partial drop lowers the held stack; dropping all of it removes the entry, which
        // reaches clients as OP_REMOVEAT.
        if (_held._quantity - _quantity > 0)
        {
            _held._quantity -= _quantity;
            _syncInventory[_itemID] = _held;
        }
        else
        {
            _syncInventory.RemoveAt(_itemID);
        }

        // The item spawns 1.85 units above the player in the player's scene; the 0 sits where
        // Cmd_DropCurrency passes its currency amount.
        GameManager._current.SpawnItemObject(_dropStruct, null, transform.position + Vector3.up * 1.85f, 0, gameObject.scene);
    }

    [Command]
    public void Cmd_DropCurrency(int _amount)
    {
        // Zero, negative amounts and amounts above the balance are refused, so the balance cannot
        // go below zero here.
        if (_amount <= 0 || _amount > _currentCurrency) { return; }
        if (_player._currentPlayerCondition != PlayerCondition.Active) { return; }

        _currentCurrency -= _amount;
        // A default ItemStruct with the amount in the currency argument spawns a currency drop.
        GameManager._current.SpawnItemObject(new ItemStruct(), null, transform.position + Vector3.up * 1.85f, _amount, gameObject.scene);
    }

    [Command]
    public void Cmd_UseItem(int _itemID)
    {
        if (_itemID < 0 || _itemID >= _syncInventory.Count) { return; }
        if (_player._currentPlayerCondition != PlayerCondition.Active) { return; }
        if (_consumableBuffer > 0f) { return; }

        ItemStruct _held = _syncInventory[_itemID];
        ScriptableConsumable _consumable = GameManager._current.LocateItem(_held._itemName) as ScriptableConsumable;
        if (!_consumable) { return; }
        // Requirements in turn: level, an optional base class, and ZoneType.Safe for items usable
        // only in town.
        if (_pStats._currentLevel < _consumable._levelRequirement) { return; }
        if (_consumable._baseClassRequirement && _consumable._baseClassRequirement != _pStats._class) { return; }
        if (_consumable._useOnlyInTown && _player._playerZoneType != ZoneType.Safe) { return; }

        // The effect applies to this player's StatusEntity before the stack is reduced.
        _consumable.Use_Consumable(_statusEntity);

        // An armor dye recolors the armor through its index in the stat logics' dyes.
        ScriptableArmorDye _dye = _consumable as ScriptableArmorDye;
        if (_dye)
        {
            // The dye's position in _armorDyes is the index stored, and all four armor pieces get
            // that same index.
            int _dyeIndex = System.Array.IndexOf(GameManager._current._statLogics._armorDyes, _dye);
            if (_dyeIndex < 0) { return; }
            PlayerAppearanceStruct _appearance = _pVisual._playerAppearanceStruct;
            _appearance._helmDyeIndex = _dyeIndex;
            _appearance._chestDyeIndex = _dyeIndex;
            _appearance._legsDyeIndex = _dyeIndex;
            _appearance._capeDyeIndex = _dyeIndex;
            _pVisual._playerAppearanceStruct = _appearance;
        }

        // With a cooldown of 2, no consumable can be used for the next 2 seconds.
        _consumableBuffer = _consumable._consumableCooldown;

        // Using the last unit removes the stack; otherwise one unit is taken and the entry is
        // written back.
        if (_held._quantity - 1 > 0)
        {
            _held._quantity -= 1;
            _syncInventory[_itemID] = _held;
        }
        else
        {
            _syncInventory.RemoveAt(_itemID);
        }
    }
}
