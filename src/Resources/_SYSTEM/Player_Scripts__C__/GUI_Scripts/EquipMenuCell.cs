/*
 * Implements an equipment tab cell for the main player's item list. Each cell update caches the
 * player's inventory, equipment and stats components, shows or hides item entries for the selected
 * equipment-type filter, and shows either the main-hand or the alt-hand weapon slot.
 * Refresh_EquipCells blanks every slot icon, then matches equipped held items to their EquipData
 * by reference and to slots by tag. Refresh reads _pEquipment, which only the cell update assigns,
 * so Handle_CellUpdate has to run before the first refresh. A filter chosen through
 * Set_EquipListFilter takes effect only on the next cell update.
 */
using System;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Marked Serializable so the _equipSlots array can be filled in the Inspector.
/// </summary>
[Serializable]
public class EquipMenuCell_EquipSlot
{
    /// <summary>
    /// Index into _pInventory._heldItems of the item shown in this slot; it is written only when an
    /// equipped item's tag matches the slot.
    /// </summary>
    public int _equipSlot_ID;
    /// <summary>
    /// Compared by exact string equality with EquipData._equipTag, so spelling and case must match.
    /// </summary>
    public string _equipSlot_tag = string.Empty;
    public Image _equipSlot_Icon = null;
    public Image _equipSlot_emptyIcon = null;

    public Button _equipSlot_Button = null;
}

public class EquipMenuCell : TabMenuCell
{
    /// <summary>
    /// Values count up from 0 in declaration order, so Set_EquipListFilter(3) selects Helm and All
    /// is 0.
    /// </summary>
    private enum EquipListFilter : byte
    {
        All,
        Weapon, 
        Shield,
        Helm,
        Chest,
        Legs,
        Cape,
        Ring
    }

    private PlayerInventory _pInventory;
    private PlayerEquipment _pEquipment;
    private PlayerStats _pStats;

    [Header("Equip Cell")]
    [SerializeField] private EquipMenuCell_EquipSlot[] _equipSlots;

    [Header("Equip Menu Filters")]
    [SerializeField] private EquipListFilter _currentEquipListFilter = EquipListFilter.All;
    [SerializeField] private Button[] _equipFilterButtons;

    // -------------------------
    // LIST DATA CELL / BASE-OVERRIDE
    public override void Handle_CellUpdate()
    {
        Handle_EquipCellData();
    }

    void Handle_EquipCellData()
    {
        // Initializes cell by finding necessary components.
        _pInventory = _mainPlayer.GetComponent<PlayerInventory>();
        // These are looked up again on every cell update rather than once.
        _pEquipment = _mainPlayer.GetComponent<PlayerEquipment>();
        _pStats = _mainPlayer.GetComponent<PlayerStats>();

        // 'All' filter applied by default.

        // Adjust the content list with relevant filter setting. 
        Handle_ContentListFiltering();

        // Toggles the main-hand and alt-hand weapon slot displays.
        Handle_WeaponSlotDisplay();
    }

    // ------------------------
    // WEAPON SLOT DISPLAY
    [Header("Weapon Slot Display")]
    [SerializeField] private MenuElement _weaponSlotDisplay = null;
    [SerializeField] private MenuElement _altWeaponSlotDisplay = null;

    // Toggles visibility between main-hand and alt-hand slots.
    void Handle_WeaponSlotDisplay()
    {
        // Without a main player there is no PlayerCombat to read, so both displays keep their last
        // state.
        if (!_mainPlayer) return;

        PlayerCombat _pc = _mainPlayer.GetComponent<PlayerCombat>();

        // The two assignments are complementary, so exactly one of the main and alt weapon
        // displays is enabled.
        _weaponSlotDisplay.isEnabled = !_pc._isUsingAltWeapon;
        _altWeaponSlotDisplay.isEnabled = _pc._isUsingAltWeapon;
    }

    // -----------------
    // LIST FILTERING
    // Called from each button of the, 'list filtering buttons' object group inside the Inspector.
    public void Set_EquipListFilter(int _index) { _currentEquipListFilter = (EquipListFilter)(byte)_index; }

    private int _reservedEquipID = 0;

    // -----------------
    // LIST FILTERING
    // A private method, that filters the current selected equipment list by its defined filter setting.
    void Handle_ContentListFiltering()
    {
        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            Apply_FilterToListData(_listDataEntries[i]);
        }
    }

    /// <summary>
    /// The cast throws if an entry is not an ItemListDataEntry. Type checks use GetType() equality,
    /// so a subclass of ScriptableWeapon or ScriptableShield matches neither.
    /// </summary>
    void Apply_FilterToListData(ListDataEntry _listData)
    {
        ItemListDataEntry _item = (ItemListDataEntry)_listData;

        switch (_currentEquipListFilter)
        {
            case EquipListFilter.All:
                // Show items of ALL types.
                _listData.gameObject.SetActive(true);
                break;

            // Armor and shields are hidden and exact ScriptableWeapon items are shown. An item of
            // any other type is not touched and keeps its previous active state. For example, an
            // entry hidden by the Helm filter stays hidden under Weapon if it is neither armor,
            // weapon nor shield.
            case EquipListFilter.Weapon:
                // Hide item entries that aren't weapons.
                if(_item._scriptableItem._isArmor) _listData.gameObject.SetActive(false);
                if(_item._scriptableItem.GetType() == typeof(ScriptableShield)) _listData.gameObject.SetActive(false);

                if (_item._scriptableItem.GetType() == typeof(ScriptableWeapon))
                {
                    _listData.gameObject.SetActive(true);
                }
                break;

            case EquipListFilter.Shield:
                // Hide item entries that aren't shields.
                if (_item._scriptableItem._isArmor) _listData.gameObject.SetActive(false);
                if (_item._scriptableItem.GetType() == typeof(ScriptableWeapon)) _listData.gameObject.SetActive(false);

                if (_item._scriptableItem.GetType() == typeof(ScriptableShield))
                {
                    _listData.gameObject.SetActive(true);
                }
                break;

            case EquipListFilter.Helm:
                // Hide item entries that aren't helms.
                if (_item._scriptableItem.GetType() == typeof(ScriptableWeapon)) _listData.gameObject.SetActive(false);
                if (_item._scriptableItem.GetType() == typeof(ScriptableShield)) _listData.gameObject.SetActive(false);

                // The armor cases rely on _isArmor meaning the item is a ScriptableArmor, because
                // the cast below throws otherwise. Among armor, only the exact target type is
                // shown and the rest are hidden.
                if (_item._scriptableItem._isArmor)
                {
                    ScriptableArmor _scriptableArmor = (ScriptableArmor)_item._scriptableItem;

                    if (_scriptableArmor.GetType() == typeof(ScriptableHelm))
                        _listData.gameObject.SetActive(true);
                    else
                        _listData.gameObject.SetActive(false);
                }
                break;

            case EquipListFilter.Chest:
                // Hide item entries that aren't chestpieces.
                if (_item._scriptableItem.GetType() == typeof(ScriptableWeapon)) _listData.gameObject.SetActive(false);
                if (_item._scriptableItem.GetType() == typeof(ScriptableShield)) _listData.gameObject.SetActive(false);

                if (_item._scriptableItem._isArmor)
                {
                    ScriptableArmor _scriptableArmor = (ScriptableArmor)_item._scriptableItem;

                    if (_scriptableArmor.GetType() == typeof(ScriptableChestpiece))
                        _listData.gameObject.SetActive(true);
                    else
                        _listData.gameObject.SetActive(false);
                }

                break;

            case EquipListFilter.Legs:
                // Hide item entries that aren't leggings.
                if (_item._scriptableItem.GetType() == typeof(ScriptableWeapon)) _listData.gameObject.SetActive(false);
                if (_item._scriptableItem.GetType() == typeof(ScriptableShield)) _listData.gameObject.SetActive(false);

                if (_item._scriptableItem._isArmor)
                {
                    ScriptableArmor _scriptableArmor = (ScriptableArmor)_item._scriptableItem;

                    if (_scriptableArmor.GetType() == typeof(ScriptableLeggings))
                        _listData.gameObject.SetActive(true);
                    else
                        _listData.gameObject.SetActive(false);
                }
                break;

            case EquipListFilter.Cape:
                // Hide item entries that aren't capes.
                if (_item._scriptableItem.GetType() == typeof(ScriptableWeapon)) _listData.gameObject.SetActive(false);
                if (_item._scriptableItem.GetType() == typeof(ScriptableShield)) _listData.gameObject.SetActive(false);

                if (_item._scriptableItem._isArmor)
                {
                    ScriptableArmor _scriptableArmor = (ScriptableArmor)_item._scriptableItem;

                    if (_scriptableArmor.GetType() == typeof(ScriptableCape))
                        _listData.gameObject.SetActive(true);
                    else
                        _listData.gameObject.SetActive(false);
                }
                break;

            case EquipListFilter.Ring:
                // Hide item entries that aren't rings.
                if (_item._scriptableItem.GetType() == typeof(ScriptableWeapon)) _listData.gameObject.SetActive(false);
                if (_item._scriptableItem.GetType() == typeof(ScriptableShield)) _listData.gameObject.SetActive(false);

                if (_item._scriptableItem._isArmor)
                {
                    ScriptableArmor _scriptableArmor = (ScriptableArmor)_item._scriptableItem;

                    if (_scriptableArmor.GetType() == typeof(ScriptableRing))
                        _listData.gameObject.SetActive(true);
                    else
                        _listData.gameObject.SetActive(false);
                }
                break;


        }
    }

    // ------------
    // REFRESH CELL
    public void Refresh_EquipCells()
    {
        // With no main player the icons are left as they were.
        if (!_mainPlayer) return;
        _pInventory = _mainPlayer.GetComponent<PlayerInventory>();

        // Disable every image display of every button slot.
        foreach (EquipMenuCell_EquipSlot _slot in _equipSlots)
        {
            // Only null slot entries are skipped. A slot whose _equipSlot_Icon is unassigned would
            // still throw here.
            if(_slot != null)
                _slot._equipSlot_Icon.enabled = false;
        }

        // Handles all appropriate icon updates to each equipment slot.
        Handle_EquipMenuIconDisplays();
    }

    void Handle_EquipMenuIconDisplays()
    {
        // For each equipped held item, the method finds the EquipData holding that same item
        // reference, then every slot whose tag matches. For example, if held item 4 is equipped
        // under a tag equal to slot 2's tag, slot 2 gets ID 4 and that item's icon. Several slots
        // sharing a tag all receive the same item.
        for (int idx = 0; idx < _pInventory._heldItems.Count; idx++)
        {
            // Checks for a matching equip tag between the inventory entry and slot positions.
            if (_pInventory._heldItems[idx]._isEquipped)
            {
                foreach (EquipData _eData in _pEquipment._equips)
                {
                    if (_eData._heldItem == _pInventory._heldItems[idx])
                    {
                        for (int slotIndex = 0; slotIndex < _equipSlots.Length; slotIndex++)
                        {
                            if (_eData._equipTag == _equipSlots[slotIndex]._equipSlot_tag)
                            {
                                // Records the inventory position, not the EquipData, so it goes
                                // stale if _heldItems is reordered before the next refresh.
                                _equipSlots[slotIndex]._equipSlot_ID = idx;

                                // Sets the equipment slot group icon.
                                if (_eData._scriptableEquip._itemIcon)
                                {
                                    // Reached only when the item has an icon. Otherwise the slot
                                    // stays disabled from the reset in Refresh_EquipCells, even
                                    // though its ID was updated.
                                    _equipSlots[slotIndex]._equipSlot_Icon.enabled = true;
                                    _equipSlots[slotIndex]._equipSlot_Icon.sprite = _eData._scriptableEquip._itemIcon;
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    // -------------------
    // CLASS END
}
