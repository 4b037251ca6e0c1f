/*
 * A hotbar slot that holds an item by name. Each frame it recounts how much of that item the main
 * player has and refreshes its icon, count text and tint. Stackable items are counted by summing
 * held entries with the same name. Equipment counts as 1 only while its origin list entry is still
 * in the tab menu's item list. A left click sends a use, drop or equip prompt to that item cell,
 * and a right click empties the slot and saves profile data.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class QuickItemSlot : MonoBehaviour, IPointerDownHandler {
    private PlayerInventory _pInventory;
    [HeaderAttribute("Quick Item Slot")]
    public Text _quantityCounter = null;
    public Image _itemIcon = null;
    /// <summary>
    /// Empty means unassigned, and Update then clears the slot's display.
    /// </summary>
    public string _setItemName = string.Empty;
    public int _quantityFound = 0;
    private ScriptableItem _setScriptItem = null;
    /// <summary>
    /// Equipment is matched by this entry reference, not by name, so the slot tracks one specific
    /// piece.
    /// </summary>
    public ItemListDataEntry _originParentIDLE = null;

    void Update() {
        if (!Player._mainPlayer) { return; }
        // This is fetched every frame, so it follows whichever object is currently the main
        // player.
        _pInventory = Player._mainPlayer.GetComponent<PlayerInventory>();
        Iterate_ItemHandleInfo();
    }

    private void Iterate_ItemHandleInfo() {
        if(_setItemName == string.Empty) {
            _quantityCounter.text = string.Empty;
            _setScriptItem = null;
            _itemIcon.enabled = false;
            _quantityCounter.enabled = false;
            _quantityCounter.enabled = false;
            _originParentIDLE = null;
            return;
        }
        // The definition is resolved from the name every frame, and the rest of the method reads
        // it.
        _setScriptItem = GameManager._current.LocateItem(_setItemName);
        _quantityFound = 0;
        if (_pInventory._heldItems.Count <= 0) {
            _quantityFound = 0;
        } else {
            if (_setScriptItem._isEquipmentItem) {
                // If the origin entry is no longer in the list, nothing matches and the count
                // stays 0.
                for (int i = 0; i < TabMenu._current._itemCell._listDataEntries.Count; i++) {
                    ItemListDataEntry _setListEntry = (ItemListDataEntry)TabMenu._current._itemCell._listDataEntries[i];
                    if (_setListEntry == _originParentIDLE) {
                        _quantityFound = 1;
                        break;
                    } else if(i >= TabMenu._current._itemCell._listDataEntries.Count && _setListEntry != _originParentIDLE) {
                        _quantityFound = 0;
                        break;
                    }
                }
            } else {
                // Quantities are summed over every matching entry: stacks of 5 and 3 show 8.
                for (int i = 0; i < _pInventory._heldItems.Count; i++) {
                    if (_setItemName == _pInventory._heldItems[i]._itemName) {
                        _quantityFound += _pInventory._heldItems[i]._quantity;
                    }

                    if (i >= _pInventory._heldItems.Count && _setItemName != _pInventory._heldItems[i]._itemName) {
                        _quantityFound = 0;
                    }
                }
            }
        }

        if(_setScriptItem._isEquipmentItem) {
            _quantityCounter.enabled = false;
        } else {
            _quantityCounter.enabled = true;
            _quantityCounter.text = string.Format("{0}", _quantityFound);
        }
        _itemIcon.enabled = true;
        _itemIcon.sprite = _setScriptItem._itemIcon;

        if (_setScriptItem._isConsumableItem) {
            ScriptableConsumable _scriptableConsumable = (ScriptableConsumable)_setScriptItem;
            // A town-only consumable outside a Safe zone is greyed and returns before the quantity
            // check, so it stays grey whatever its count.
            if (_scriptableConsumable._useOnlyInTown && Player._mainPlayer._playerZoneType != ZoneType.Safe) {
                _itemIcon.color = Color.grey;
                return;
            };
        }
  

        // Equipment with no matching entry clears its name, so the next frame shows an empty slot.
        // Other items keep their name and only turn grey.
        if (_quantityFound <= 0) {
            if(_setScriptItem._isEquipmentItem == true) {
                _setItemName = string.Empty;
            }
            _itemIcon.color = Color.grey;
            return;
        } else {
            _itemIcon.color = Color.white;
        }
    }

    public void Use_QuickSlotItem() {
        if (!Player._mainPlayer) { return; }

        if (Player._mainPlayer._currentPlayerCondition != PlayerCondition.Active) { return; }
        if (Player._mainPlayer._bufferingStatus == true) { return; }

        // The scale is halved on every press that passes the player checks, before the assignment
        // and quantity checks run.
        transform.localScale = Vector2.one * 0.5f;


        if (_setItemName == string.Empty) {
            ErrorPromptTextManager.current.Init_ErrorPrompt("No Item Assigned");
            return;
        } else if (_quantityFound <= 0) {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Out of Item");
            return;
        }

        // The first entry whose name matches supplies the data ID. Consumables are used, and plain
        // items are dropped one at a time. Equipment is skipped here.
        for (int i = 0; i < TabMenu._current._itemCell._listDataEntries.Count; i++) {
            ItemListDataEntry _setListEntry = (ItemListDataEntry)TabMenu._current._itemCell._listDataEntries[i];
            if (_setScriptItem._isConsumableItem) {
                if (_setItemName == _setListEntry._itemData._itemName) {
                    ScriptableConsumable _consumable = (ScriptableConsumable)_setScriptItem;
                    TabMenu._current._itemCell.PromptCmd_UseItem(_consumable, _setListEntry._dataID);
                    break;
                }
            } else if (!_setScriptItem._isConsumableItem && !_setScriptItem._isEquipmentItem) {
                if (_setItemName == _setListEntry._itemData._itemName) {
                    TabMenu._current._itemCell.PromptCmd_DropItem(1, _setListEntry._dataID);
                    break;
                }
            }
        }

        if (_setScriptItem._isEquipmentItem) {
            // The origin entry's ID equips that exact piece, not the first piece with the same
            // name.
            TabMenu._current._itemCell.PromptCmd_EquipItem(_originParentIDLE._dataID);
        }
    }

    public void OnPointerDown(PointerEventData eventData) {
        // The right button clears the slot and saves, the left button uses the item, and other
        // buttons do nothing.
        if (eventData.button == PointerEventData.InputButton.Right) {
            _setItemName = string.Empty;
            ProfileDataManager._current.Save_ProfileData();
        }
        if (eventData.button == PointerEventData.InputButton.Left) {
            Use_QuickSlotItem();
        }
    }
}
