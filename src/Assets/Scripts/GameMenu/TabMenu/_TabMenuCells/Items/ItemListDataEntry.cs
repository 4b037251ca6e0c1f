/*
 * Drives one inventory row in the item menu grid. Each row sits on an ItemSlotUI and is filed
 * under a Gear, Consumable or Trade tab. Every slot keeps a filled flag per tab in _filledSlotTab,
 * and each move of a row clears the old slot's flag for its tab and sets the new one. Update keeps
 * the row's list index and slot number in step with the player's held items and colours the
 * backdrop by rarity, or red when the player cannot equip the item. It also makes the row follow
 * the mouse while it is dragged. Pointer down picks the row up, and pointer up settles it on a
 * slot, swaps it with another row, hands it to a quick item slot or opens a drop prompt. Every
 * left-button release saves profile data.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ItemListDataEntry : ListDataEntry, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    [Header("Item Cell ListData")]
    public ItemData _itemData;
    public ScriptableItem _scriptableItem;
    [SerializeField] private Image _itemIcon = null;
    [SerializeField] private Image _itemIconBackdrop = null;
    [SerializeField] private Text _quantityCounter = null;
    [SerializeField] private Image _equipIcon = null;

    /// <summary>
    /// Set from a left pointer down until release; while set, Handle_ItemData moves the row with
    /// the mouse and turns off its raycast target.
    /// </summary>
    private bool _isHeldByPointer = false;
    private Color _setItemRarityColor;
    private RectTransform _dataEntryTransform;
    public ItemSlotUI _parentItemSlotUI = null;
    /// <summary>
    /// Slot the row was picked up from, used for a swap with another row or a return before the
    /// drop prompt; cleared on release.
    /// </summary>
    private ItemSlotUI _originItemSlotUI = null;

    public ItemMenuCell.InventoryTab _itemTypeTab = ItemMenuCell.InventoryTab.Gear;

    private void Update() => Handle_ItemData();
    /// <summary>
    /// Expects _itemData and _scriptableItem to be set first. Consumable wins over equipment if
    /// both flags are set, and an item with neither goes to Trade.
    /// </summary>
    public void Apply_ItemDataInfo()
    {
        if (_itemData._itemName == string.Empty) { return; }
        if (_scriptableItem._isEquipmentItem) { _itemTypeTab = ItemMenuCell.InventoryTab.Gear; }
        if (_scriptableItem._isConsumableItem) { _itemTypeTab = ItemMenuCell.InventoryTab.Consumable; }
        if (!_scriptableItem._isEquipmentItem && !_scriptableItem._isConsumableItem) { _itemTypeTab = ItemMenuCell.InventoryTab.Trade; }

        if (_itemIcon)
        {
            _itemIcon.enabled = true;
            _itemIcon.sprite = _scriptableItem._itemIcon;
        }

        _dataEntryTransform = GetComponent<RectTransform>();

        // If another row of the same tab already claims this slot number, this row moves to the
        // first free slot of its tab. Relocate rewrites _itemData._slotNumber, so the lookup below
        // uses the new slot.
        for (int e = 0; e < TabMenu._current._itemCell._listDataEntries.Count; e++)
        {
            ItemListDataEntry _itemEntry = (ItemListDataEntry)TabMenu._current._itemCell._listDataEntries[e];
            if (_itemEntry.gameObject == gameObject) { continue; }
            if (_itemEntry._itemData._slotNumber != _itemData._slotNumber) { continue; }
            if (_itemEntry._itemTypeTab != _itemTypeTab) { continue; }
            Relocate_DataEntryToEmptySlot();
            break;
        }

        _parentItemSlotUI = TabMenu._current._itemCell._itemSlots[_itemData._slotNumber];
        _parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = true;
    }

    #region --- Events ---     
    #region --- Pointer Events ---
    /// <summary>
    /// Hides the quantity drop prompt. Equipment gets the equipment tooltip, which also receives
    /// this instance's item data; anything else gets the plain item tooltip.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        _isHighlighted = true;
        bool isEquipment = _scriptableItem._isEquipmentItem;
        TabMenu._current._itemCell._itemCell_quantityDropPromptElement.isEnabled = false;
        if (isEquipment)
        {
            ToolTipManager._current._equipToolTip.Enable_ToolTip();
            ToolTipManager._current.Apply_EquipDataToolTip((ScriptableEquipment)_scriptableItem);
            ToolTipManager._current._equipToolTip._itemData = _itemData;
        }
        else
        {
            ToolTipManager._current._itemToolTip.Enable_ToolTip();
            ToolTipManager._current.Apply_ItemDataToolTip(_scriptableItem);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isHighlighted = false;
        ToolTipManager._current._itemToolTip.Disable_ToolTip();
        ToolTipManager._current._equipToolTip.Disable_ToolTip();
    }

    /// <summary>
    /// A right click on equipment shows an error and returns if the item's level is above the
    /// player's, or if it has a class requirement the player's class does not match, including when
    /// the player has no class. Any other right click falls through to the left-button check below
    /// and ends there.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        PlayerStats pStats = Player._mainPlayer.GetComponent<PlayerStats>();

        if (eventData.button == PointerEventData.InputButton.Right)
        {
            if (_scriptableItem._isEquipmentItem == true)
            {
                ScriptableEquipment _equipmentItem = (ScriptableEquipment)_scriptableItem;
                if (_equipmentItem._equipmentLevel > pStats._currentLevel) { ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot Equip - Low Level"); return; }
                if (pStats._class == null && _equipmentItem._classRequirement != null) { ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot Equip - Invalid Class"); return; }
                if (pStats._class != null && _equipmentItem._classRequirement != null)
                {
                    if (_equipmentItem._classRequirement != pStats._class) { ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot Equip - Invalid Class"); return; }
                }
            }
        }

        if (eventData.button != PointerEventData.InputButton.Left) { return; }
        // The backdrop is shown only while dragging, so a release over it can be recognised by the
        // raycast in OnPointerUp.
        TabMenu._current._itemCell._itemCellBackdrop.SetActive(true);
        if (_parentItemSlotUI)
        {
            // The origin slot counts as empty for this tab during the drag.
            _parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = false;
            _originItemSlotUI = _parentItemSlotUI;
        }
        _parentItemSlotUI = null;
        _isHeldByPointer = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (eventData.button != PointerEventData.InputButton.Left) { return; }
        // A release over a highlighted slot makes it this row's parent and marks it filled for the
        // tab.
        if (TabMenu._current._itemCell._currentHighlightedItemSlot)
        {
            _parentItemSlotUI = TabMenu._current._itemCell._currentHighlightedItemSlot;
            _parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = true;
        }
        else
        {
            // Otherwise the object under the pointer decides the outcome: the backdrop, another
            // row or a quick item slot. If none of these is hit, a drop prompt opens.
            bool isOutside = eventData.pointerCurrentRaycast.gameObject && eventData.pointerCurrentRaycast.gameObject == TabMenu._current._itemCell._itemCellBackdrop;
            bool isListEntry = eventData.pointerCurrentRaycast.gameObject && eventData.pointerCurrentRaycast.gameObject.GetComponent<ItemListDataEntry>() && eventData.pointerCurrentRaycast.gameObject.GetComponent<ItemListDataEntry>() != this;
            bool isQuickItemSlot = eventData.pointerCurrentRaycast.gameObject && eventData.pointerCurrentRaycast.gameObject.GetComponent<QuickItemSlot>();

            // Released on the backdrop, the row takes the first free slot of its tab.
            if (isOutside) { Relocate_DataEntryToEmptySlot(); }
            if (isListEntry)
            {
                // Swap: the other row moves to this row's origin slot and this row takes the other
                // row's slot. Both slots are then marked filled for this row's tab.
                ItemListDataEntry _swapCandidate = eventData.pointerCurrentRaycast.gameObject.GetComponent<ItemListDataEntry>();
                ItemSlotUI _tempSlot = _swapCandidate._parentItemSlotUI;

                _swapCandidate._parentItemSlotUI = _originItemSlotUI;
                _parentItemSlotUI = _tempSlot;

                _parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = true;
                _swapCandidate._parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = true;
            }

            if (isQuickItemSlot)
            {
                // A consumable is assigned to the quick item slot by name, and the slot keeps this
                // row as its origin. In every case the row itself then goes to the first free slot
                // of its tab.
                if (_scriptableItem._isConsumableItem)
                {
                    QuickItemSlot _qSlot = eventData.pointerCurrentRaycast.gameObject.GetComponent<QuickItemSlot>();
                    _qSlot.GetComponent<MenuElement>().transform.localScale = Vector2.one * 2.5F;
                    _qSlot._setItemName = string.Empty;
                    _qSlot._setItemName = _itemData._itemName;
                    _qSlot._originParentIDLE = this;

                    Relocate_DataEntryToEmptySlot();
                }
                else { Relocate_DataEntryToEmptySlot(); }
            }

            // Check for outside drop
            if (!isOutside && !isListEntry && !isQuickItemSlot)
            {
                // The row goes back to its origin slot, and the drop prompt opens with mode 0 for
                // this list index; the R key path uses mode 1.
                _parentItemSlotUI = _originItemSlotUI;
                _parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = true;
                TabMenu._current._selectedListID = _dataID;
                TabMenu._current._itemCell.PromptCmd_DropItem(0, _dataID);
                ToolTipManager._current._itemToolTip.Disable_ToolTip();
                ToolTipManager._current._equipToolTip.Disable_ToolTip();
            }
        }

        TabMenu._current._itemCell._itemCellBackdrop.SetActive(false);
        _originItemSlotUI = null;
        _isHeldByPointer = false;
        ProfileDataManager._current.Save_ProfileData();
    }

    /// <summary>
    /// Scans slots in index order and takes the first one not filled for this tab, recording its
    /// index in _itemData._slotNumber. Example: with slots 0 and 1 filled for Gear, a Gear row
    /// lands in slot 2. If no slot is free, nothing changes.
    /// </summary>
    public void Relocate_DataEntryToEmptySlot()
    {
        for (int i = 0; i < TabMenu._current._itemCell._itemSlots.Length; i++)
        {
            if (TabMenu._current._itemCell._itemSlots[i]._filledSlotTab[(int)_itemTypeTab]) { continue; }
            _parentItemSlotUI = TabMenu._current._itemCell._itemSlots[i];
            _parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = true;
            _itemData._slotNumber = i;
            return;
        }
    }
    #endregion
    #endregion

    #region --- Data Handling ---     
    void Handle_ItemData()
    {
        if (!Player._mainPlayer) { return; }
        if (_itemData._itemName == string.Empty) { return; }
        PlayerInventory _pInv = Player._mainPlayer.GetComponent<PlayerInventory>();
        PlayerStats pStats = Player._mainPlayer.GetComponent<PlayerStats>();
        // Finds this row's ItemData among the player's held items using ==. The matching index
        // becomes the row's list ID, and the index of the parent slot is written back as that
        // item's slot number.
        for (int i = 0; i < _pInv._heldItems.Count; i++)
        {
            if (_itemData == _pInv._heldItems[i])
            {
                _dataID = i;
                for (int e = 0; e < TabMenu._current._itemCell._itemSlots.Length; e++)
                {
                    if (TabMenu._current._itemCell._itemSlots[e] == _parentItemSlotUI)
                    {
                        _pInv._heldItems[i]._slotNumber = e;
                        break;
                    }
                }
                break;
            }
        }

        // The colour starts as the item's rarity colour, and equipment with a modifier uses the
        // modifier's rarity override instead. Red overrides both when the level is above the
        // player's or a class requirement is unmet. Equipment rows also hide the quantity counter.
        _setItemRarityColor = GameManager._current._statLogics._itemRarityColors[(int)_scriptableItem._itemRarity];
        if (_scriptableItem._isEquipmentItem)
        {
            ScriptableEquipment _equipmentItem = (ScriptableEquipment)_scriptableItem;
            if (_itemData._modifierIndex > -1) { _setItemRarityColor = GameManager._current._statLogics._itemRarityColors[(int)_equipmentItem._equipModifierSlots[_itemData._modifierIndex]._equipModifier._rarityOverride]; }
            if (_equipmentItem._equipmentLevel > pStats._currentLevel) { _setItemRarityColor = Color.red; }
            if (pStats._class != null)
            {
                if (_equipmentItem._classRequirement != null && _equipmentItem._classRequirement != pStats._class) { _setItemRarityColor = Color.red; }
            }
            if (pStats._class == null && _equipmentItem._classRequirement != null) { _setItemRarityColor = Color.red; }
            _quantityCounter.enabled = false;
        }

        _itemIconBackdrop.color = _setItemRarityColor;
        // A held row ignores raycasts so the pointer-up raycast reaches whatever lies beneath it.
        GetComponent<Image>().raycastTarget = !_isHeldByPointer;
        if (!_isHeldByPointer) { _dataEntryTransform.position = _parentItemSlotUI.GetComponent<RectTransform>().position; }
        else
        {
            // Moved to last sibling so it draws above the other rows while dragged.
            transform.SetAsLastSibling();
            _dataEntryTransform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            if (TabMenu._current._itemCell._currentHighlightedItemSlot)
            {
                // Hovering a slot that is empty for this tab makes it the tentative parent; it is
                // only marked filled on release.
                if (TabMenu._current._itemCell._currentHighlightedItemSlot._filledSlotTab[(int)_itemTypeTab] == false) { _parentItemSlotUI = TabMenu._current._itemCell._currentHighlightedItemSlot; }
            }
        }
        if (_quantityCounter) { _quantityCounter.text = string.Format("{0}", _itemData._quantity); }
        if (_equipIcon) { _equipIcon.enabled = _itemData._isEquipped; }
        if (_isHighlighted) { inputRequests_Highlighted(); }
    }
    #endregion

    #region --- Highlighted Input Requests ---     
    /// <summary>
    /// Acts only while the player is idle. It selects the parent slot's button, then stops if the
    /// item cell is buffering a command. Otherwise a right click opens the equip prompt for
    /// equipment or the use prompt for consumables, and R opens the drop prompt with mode 1.
    /// </summary>
    void inputRequests_Highlighted()
    {
        if (Player._mainPlayer._currentPlayerAction != PlayerAction.Idle) { return; }
        if (_parentItemSlotUI) { _parentItemSlotUI.GetComponent<Button>().Select(); }

        if (TabMenu._current._itemCell._bufferCommandRequest) { return; }
        if (Input.GetMouseButtonDown(1))
        {
            TabMenu._current._selectedListID = _dataID;
            if (_scriptableItem._isEquipmentItem) { TabMenu._current._itemCell.PromptCmd_EquipItem(_dataID); }
            if (_scriptableItem._isConsumableItem)
            {
                ScriptableConsumable consumable = (ScriptableConsumable)_scriptableItem;
                TabMenu._current._itemCell.PromptCmd_UseItem(consumable, _dataID);
            }
        }
        if (Input.GetKeyDown(KeyCode.R))
        {
            TabMenu._current._selectedListID = _dataID;
            TabMenu._current._itemCell.PromptCmd_DropItem(1, _dataID);
            ToolTipManager._current._itemToolTip.Disable_ToolTip();
            ToolTipManager._current._equipToolTip.Disable_ToolTip();
        } 
    }
    #endregion

    #region --- Clean Up ---     
    /// <summary>
    /// Frees this row's slot for its tab when the row is destroyed, so
    /// Relocate_DataEntryToEmptySlot can hand that slot to another row.
    /// </summary>
    private void OnDestroy()
    {
        if (!_parentItemSlotUI) { return; }
        _parentItemSlotUI._filledSlotTab[(int)_itemTypeTab] = false;
        _parentItemSlotUI = null;
    }
    #endregion
}
