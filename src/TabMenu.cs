/*
 * Runs the in-game tab menu as a single shared instance: it opens and closes, moves between menu
 * cells and builds item list entries. Update keeps the menu hidden and empty until a main player
 * exists, then handles input every frame. Opening and closing go through the dolly element's
 * isEnabled, and _isOpen mirrors that for other menu code. The item-entry methods create or
 * destroy rows in the item cell and refresh that cell after each change.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class TabMenu : MonoBehaviour
{
    /// <summary>
    /// Stays empty until Update finds Player._mainPlayer. While it is empty, the menu is forced
    /// hidden every frame.
    /// </summary>
    Player _mainPlayer = null;
    PlayerInventory _pInventory = null;

    [Header("In-Game Menu UI Parameters")]
    [SerializeField] MenuElement _dollyElement = null;
    [SerializeField] CanvasGroup _baseCanvasGroup = null;
    [SerializeField] Button _button_previousCell = null;
    [SerializeField] Button _button_nextCell = null;
    /// <summary>
    /// Mirrors the dolly element's state, and is forced false while the menu is blocked. The stats
    /// cell reads it to cancel a pending attribute allocation when the menu closes.
    /// </summary>
    public bool _isOpen = false;

    /// <summary>
    /// The order of this array sets the cell indices used by the selection, the navigation buttons
    /// and the points-available markers.
    /// </summary>
    [Header("Cells")]
    [SerializeField] TabMenuCell[] _menuCells = new TabMenuCell[4];
    /// <summary>
    /// These three references are filled in Start by exact type match against _menuCells.
    /// </summary>
    [HideInInspector] public StatsMenuCell _statsCell;
    [HideInInspector] public SkillsMenuCell _skillsCell;
    [HideInInspector] public ItemMenuCell _itemCell;
    int _currentCellSelection = 0;
    /// <summary>
    /// The setter clamps any value into the range 0 to _menuCells.Length - 1. With four cells,
    /// setting 5 stores 3 and setting -1 stores 0.
    /// </summary>
    public int _CurrentCellSelection
    {
        get
        {
            return _currentCellSelection;
        }
        set
        {
            if(value < 0)
            {
                value = 0;
            }
            if(value > _menuCells.Length - 1)
            {
                value = _menuCells.Length - 1;
            }
            _currentCellSelection = value;
        }
    }
    public int _selectedListID = 0;
    
    [Header("Prompt Window")]
    [SerializeField] Vector3 _adjustedMousePosPromptSpawn = Vector3.zero;
    [SerializeField] float _promptSpawnEdgeDetection = 0.938f;

    [Header("Objects")]
    [SerializeField] GameObject _pointsAvailDolly_L;
    [SerializeField] GameObject _pointsAvailDolly_R;

    [Header("Audio")]
    [SerializeField] AudioSource _aSrc = null;
    [SerializeField] AudioClip _openTabMenu = null;
    [SerializeField] AudioClip _closeTabMenu = null;

    /// <summary>
    /// This is the instance kept by the first Awake, and later copies destroy their own GameObject.
    /// </summary>
    public static TabMenu _current { get; private set; }

    /// <summary>
    /// A duplicate returns before the dollies are hidden, so only the instance that is kept changes
    /// them.
    /// </summary>
    private void Awake()
    {
        if(_current == null)
        {
            _current = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        _pointsAvailDolly_L.SetActive(false);
        _pointsAvailDolly_R.SetActive(false);
    }

    private void Start()
    {
        Cache_MenuCellTypes();
    }

    /// <summary>
    /// Only exact types match, so a subclass of one of these cell types is not cached. If two cells
    /// share a type, the later one wins.
    /// </summary>
    void Cache_MenuCellTypes()
    {
        for (int i = 0; i < _menuCells.Length; i++)
        {
            if(_menuCells[i].GetType() == typeof(StatsMenuCell))
            {
                _statsCell = (StatsMenuCell)_menuCells[i];
            }
            if(_menuCells[i].GetType() == typeof(SkillsMenuCell))
            {
                _skillsCell = (SkillsMenuCell)_menuCells[i];
            }
            if (_menuCells[i].GetType() == typeof(ItemMenuCell))
            {
                _itemCell = (ItemMenuCell)_menuCells[i];
            }
        }
    }

    /// <summary>
    /// The comparison uses Unity's object truth test, so a destroyed player also sends the menu
    /// back to searching.
    /// </summary>
    private void Update()
    {
        if (_mainPlayer == false)
        {
            Handle_LocateMainPlayer();
        }
        else
            Handle_TabMenuControl();
    }

    /// <summary>
    /// Until a player is found, this runs every frame, hiding everything and clearing the list data
    /// of every cell.
    /// </summary>
    void Handle_LocateMainPlayer()
    {
        _baseCanvasGroup.alpha = 0;
        _dollyElement.isEnabled = false;
        _isOpen = false;

        for (int i = 0; i < _menuCells.Length; i++)
        {
            _menuCells[i]._menuCellElement.isEnabled = false;
            _menuCells[i].Clear_ListData();
        }

        // Once a player is found, the menu becomes visible and the selection resets to the first
        // cell.
        if (Player._mainPlayer)
        {
            _mainPlayer = Player._mainPlayer;
            _pInventory = _mainPlayer.GetComponent<PlayerInventory>();
            _baseCanvasGroup.alpha = 1f;
            _CurrentCellSelection = 0;
        }
    }

    /// <summary>
    /// Only disables the dolly element. _isOpen catches up on the next control update.
    /// </summary>
    public void Close_TabMenu()
    {
        _dollyElement.isEnabled = false;
        _aSrc.PlayOneShot(_closeTabMenu, 0.75f);
        ToolTipManager._current.Disable_AllTooltips();
    }

    /// <summary>
    /// While buffering, in a condition other than Active, or with the settings menu open, the menu
    /// is forced closed and no input is read.
    /// </summary>
    void Handle_TabMenuControl()
    {
        // Menu sounds are muted while the player is buffering.
        _aSrc.enabled = !_mainPlayer._bufferingStatus;

        if (_mainPlayer._bufferingStatus || _mainPlayer._currentPlayerCondition != PlayerCondition.Active || SettingsManager._current._isOpen)
        {
            _isOpen = false;
            _dollyElement.isEnabled = false;
        }
        else
        {
            // This is read before the key toggle below, so _isOpen shows the state at the start of
            // this frame.
            _isOpen = _dollyElement.isEnabled;

            // The stat-menu key toggles the menu, and closing goes through Close_TabMenu so that
            // tooltips are dismissed too.
            if (Input.GetKeyDown(InputControlManager.current.statMenu))
            {
                if (_dollyElement.isEnabled == true)
                {
                    Close_TabMenu();
                }
                else
                {
                    _aSrc.PlayOneShot(_openTabMenu, 0.75f);
                    _dollyElement.isEnabled = true;
                }
            }

            Update_NavButtons();

            // The markers depend on the selected index. The left one shows on index 1 when
            // attribute points remain or on index 2 when skill points remain, and the right one
            // shows on index 0 when skill points remain.
            _pointsAvailDolly_L.SetActive((_mainPlayer.GetComponent<PlayerStats>()._currentAttributePoints > 0 && _currentCellSelection == 1) || (_mainPlayer.GetComponent<PlayerStats>()._currentSkillPoints > 0 && _currentCellSelection == 2));
            _pointsAvailDolly_R.SetActive(_mainPlayer.GetComponent<PlayerStats>()._currentSkillPoints > 0 && _currentCellSelection == 0);

            // The selected cell is enabled and all the others are disabled, so only one cell is
            // active after this loop.
            _menuCells[_currentCellSelection]._menuCellElement.isEnabled = true;
            for (int i = 0; i < _menuCells.Length; i++)
            {
                if(i != _currentCellSelection)
                {
                    if (_menuCells[i]._menuCellElement.isEnabled)
                    {
                        _menuCells[i]._menuCellElement.isEnabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The previous button is hidden on the first cell and the next button on the last.
    /// </summary>
    void Update_NavButtons()
    {
        #region Button Deactivation
            if (_currentCellSelection <= 0)
            {
                _button_previousCell.gameObject.SetActive(false);
            }
            else
            {
                _button_previousCell.gameObject.SetActive(true);
            }
            if (_currentCellSelection >= _menuCells.Length - 1)
            {
                _button_nextCell.gameObject.SetActive(false);
            }
            else
            {
                _button_nextCell.gameObject.SetActive(true);
            }
        #endregion

        #region Button Text Settings 
            // Each button is labelled with its neighbour cell's tag, or an empty string if that
            // tag is null.
            if (_currentCellSelection > 0)
            {
                _button_previousCell.GetComponentInChildren<Text>().text = _menuCells[_currentCellSelection - 1]._menuCell_tag != null ? _menuCells[_currentCellSelection - 1]._menuCell_tag : "";
            }
            if (_currentCellSelection < _menuCells.Length - 1)
            {
                _button_nextCell.GetComponentInChildren<Text>().text = _menuCells[_currentCellSelection + 1]._menuCell_tag != null ? _menuCells[_currentCellSelection + 1]._menuCell_tag : "";
            }
        #endregion
    }

    /// <summary>
    /// Both navigation methods play the close clip more quietly, reset the item cell's model
    /// rotation, and change the index through the clamped property.
    /// </summary>
    public void SelectNextCell()
    {
        _aSrc.PlayOneShot(_closeTabMenu, 0.55f);
        _itemCell.Reset_RaceModelDisplayRotation();
        _CurrentCellSelection++;
    }

    public void SelectPreviousCell()
    {
        _aSrc.PlayOneShot(_closeTabMenu, 0.55f);
        _itemCell.Reset_RaceModelDisplayRotation();
        _CurrentCellSelection--;
    }

    #region Inventory / Equipment Items

    /// <summary>
    /// This walks _heldItems by index and reads _scriptableItems at the same index, skipping null
    /// items. Create_ItemListData already refreshes after each row, so the refresh at the end runs
    /// once more.
    /// </summary>
    public void Create_AllItemListDataEntries()
    {
        for (int i = 0; i < _pInventory._heldItems.Count; i++)
        {
            if(_pInventory._scriptableItems[i] != null)
            {
                Create_ItemListData(i);
            }
        }
        _itemCell.Refresh_EquipCells();
        _itemCell.Init_InventoryTab((int)_itemCell._currentTab);
    }

    /// <summary>
    /// _id is the item's index in the inventory lists, and it becomes the entry's _dataID.
    /// </summary>
    public void Create_ItemListData(int _id)
    {
        ScriptableItem _scriptableItem = _pInventory._scriptableItems[_id];

        TabMenuCell _itemMenuCell = _itemCell;
        GameObject _itemListDataObject = Instantiate(_itemMenuCell._listDataObject_prefab);
        ItemListDataEntry _entry = _itemListDataObject.GetComponent<ItemListDataEntry>();
        _entry._dataID = _id;
        _entry._itemData = _pInventory._heldItems[_id];
        _entry._scriptableItem = _scriptableItem;
        _itemMenuCell._listDataEntries.Add(_entry);
        _entry.Apply_ItemDataInfo();

        // An item is parented by its type: equipment goes to gear and consumables to consumable
        // content. An item with both flags ends up in consumable content because that SetParent
        // runs second.
        if (_entry._scriptableItem._isEquipmentItem)
        {
            _itemListDataObject.transform.SetParent(_itemCell._itemCell_gearContent);
        }
        if (_entry._scriptableItem._isConsumableItem)
        {
            _itemListDataObject.transform.SetParent(_itemCell._itemCell_consumableContent);
        }
        // Items that are neither equipment nor consumable go into the trade content.
        if (!_entry._scriptableItem._isConsumableItem && !_entry._scriptableItem._isEquipmentItem)
        {
            _itemListDataObject.transform.SetParent(_itemCell._itemCell_tradeContent);
        }

        // Position and scale are reset after parenting so that the row lays out inside its content
        // container.
        _itemListDataObject.transform.position = Vector2.zero;
        _itemListDataObject.transform.localScale = Vector2.one;

        _itemCell.Refresh_EquipCells();
        _itemCell.Init_InventoryTab((int)_itemCell._currentTab);
    }

    /// <summary>
    /// Destroys the GameObject of every entry whose _dataID matches and removes it from the list,
    /// then refreshes the item cell.
    /// </summary>
    public void Destroy_ItemCells_SingleListData(int _id)
    {
        for (int i = 0; i < _itemCell._listDataEntries.Count; i++)
        {
            if (_itemCell._listDataEntries[i]._dataID == _id)
            {
                Destroy(_itemCell._listDataEntries[i].gameObject);
                _itemCell._listDataEntries.RemoveAt(i);
            }
        }
        _itemCell.Refresh_EquipCells();
        _itemCell.Init_InventoryTab((int)_itemCell._currentTab);
    }

    #endregion

}
