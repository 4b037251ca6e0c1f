using UnityEngine;
using UnityEngine.UI;
using Mirror;
using TMPro;

/// <summary>
/// Inventory tab of the tab menu: shows currency, item tabs, equip slots and a rotatable preview of
/// the player's race model. Handle_CellUpdate runs it each update while the cell is shown.
/// </summary>
public class ItemMenuCell : TabMenuCell
{
	// Parent Scripts
	PlayerInventory _pInventory;
	PlayerEquipment _pEquipment;
	PlayerDungeoneering _pDungeon;
	PlayerCombat _pCombat;
	PlayerVisual _pVisual;

	// Tabs
	public enum InventoryTab { Gear = 0, Consumable = 1, Trade = 2 }
	[HeaderAttribute("Inventory Tabs")] public InventoryTab _currentTab = InventoryTab.Gear;

	[HeaderAttribute("Item Cell")]
	[SerializeField] Text _currencyNameTag = null;
	[SerializeField] Text _currencyDisplayCounter = null;
	public MenuElement _itemCell_quantityDropPromptElement = null;
    [SerializeField] InputField _itemCell_quantityDropInputField = null;
	public GameObject _itemCellBackdrop = null;

	// Equip Cell
	[SerializeField] GameObject _mainWeaponHighlight = null;
	[SerializeField] GameObject _altWeaponHighlight = null;
	[SerializeField] Toggle _hideHelmToggle = null;
	[SerializeField] Toggle _hideCapeToggle = null;
	[HeaderAttribute("Equip Cell")]
	[SerializeField] EquipMenuCell_EquipSlot[] _equipSlots;
	/// <summary>
	/// Holds the list ID last taken from the tab menu by PromptCmd_EquipReservedID.
	/// </summary>
	int _reservedEquipID = 0; // holds the list data ID for an item that needs equip after ConfirmationPrompt.cs (Item Use)

	[SerializeField] PlayerRaceModel[] _playerRaceModelDisplays = null;
    PlayerRaceModel _setRaceModel = null;

	// Equipment Character Model Display
	[HeaderAttribute("Equip Character Display")]
	[SerializeField] Transform _raceModelDisplayContainer = null;
	bool _isRotatingDisplay = false;
	/// <summary>
	/// Rotation speed in degrees per second, scaled by Time.deltaTime. At 125.75 and 60 fps the
	/// display turns about 2.1 degrees per frame. The sign sets the direction.
	/// </summary>
	float _rotationValue = 9.75f;

    // Buttons  
	[SerializeField] Button[] _inventoryTabButtons;
	[SerializeField] GameObject[] _tabButtonHighlights;
	[SerializeField] GameObject[] _tabButtonToolTips;

	// Item Cell Content
	[HideInInspector] public ItemSlotUI[] _itemSlots;
	[HeaderAttribute("Item Slots")]
	[SerializeField] Transform _slotContainer = null;

	public Transform _itemCell_gearContent;
	public Transform _itemCell_consumableContent;
	public Transform _itemCell_tradeContent;

	public ItemSlotUI _currentHighlightedItemSlot = null;

	public override void Handle_CellUpdate(){ Handle_ItemCellData(); }

	void Start()
	{ // called once at beginning of script to initialize dynamic script components
		_itemSlots = _slotContainer.GetComponentsInChildren<ItemSlotUI>(true);

		// Every tab starts unhighlighted and clickable. Handle_ItemCellData re-highlights the
		// current tab on its next run. _inventoryTabButtons must be at least as long as
		// _tabButtonHighlights.
		for(int t = 0; t < _tabButtonHighlights.Length; t++)
		{
			_tabButtonHighlights[t].SetActive(false);
			_inventoryTabButtons[t].interactable = true;
		} for(int t = 0; t < _tabButtonToolTips.Length; t++)
		{ _tabButtonToolTips[t].SetActive(false); }
		_itemCellBackdrop.SetActive(false);
	}

	void Handle_ItemCellData()
    { // while ItemCell Updates, this method call persists, controlling all incremental data for the Item Cell

		// initialize parent scripts
		_pInventory = _mainPlayer.GetComponent<PlayerInventory>();
		_pEquipment = _mainPlayer.GetComponent<PlayerEquipment>();
		_pCombat = _mainPlayer.GetComponent<PlayerCombat>();
		_pDungeon = _mainPlayer.GetComponent<PlayerDungeoneering>();
		_pVisual = _mainPlayer.GetComponent<PlayerVisual>();

		// --- currency fields below ---
		_currencyNameTag.text = GameManager._current._statLogics._currencyName;
		_currencyDisplayCounter.text = string.Format("{0}", _pInventory._currentCurrency);

		// update tab highlights
		_tabButtonHighlights[(int)_currentTab].SetActive(true);
		_inventoryTabButtons[(int)_currentTab].interactable = false;

		// update weapon highlights at all times
		_mainWeaponHighlight.SetActive(!_pCombat._isUsingAltWeapon);
		_altWeaponHighlight.SetActive(_pCombat._isUsingAltWeapon);
		// update _hideHelm toggle above at all times...
		_hideHelmToggle.isOn = _pVisual._playerAppearanceStruct._hideHelm;
		_hideCapeToggle.isOn = _pVisual._playerAppearanceStruct._hideCape;

		// While the player is buffering, the view is forced back to the Gear tab on every update.
		if(_mainPlayer._bufferingStatus == true){ Init_InventoryTab(0); }

		// Without a race model the preview is skipped, but the currency, tab and toggle updates
		// above have already run.
		if(!_pVisual._playerRaceModel) { return; }

		// initialize model to race that player has selected
		for(int i = 0; i < _playerRaceModelDisplays.Length; i++)
		{ // iterate through every _playerRaceModelDisplays to find which one matches active race...
			// looking for matching class reference...
			if(_pVisual._playerRaceModel._scriptablePlayerRace != _playerRaceModelDisplays[i]._scriptablePlayerRace){_playerRaceModelDisplays[i].gameObject.SetActive(false);}
            else{ _setRaceModel = _playerRaceModelDisplays[i]; }
		}

        if(_setRaceModel)
        { // enable that race and update player visual proportions
			Apply_RaceModelDisplayParams(); 
            // While the tab menu is closed, the preview is held at its default yaw, so it reopens
            // facing the same way.
            if(!TabMenu._current._isOpen){ Reset_RaceModelDisplayRotation(); }
			if(_isRotatingDisplay){ _raceModelDisplayContainer.Rotate(_rotationValue * Time.deltaTime * Vector3.up); }
        }
	}

	public void Start_RaceModelDisplayRotation_Left(){ _isRotatingDisplay = true; _rotationValue = 125.75f; }
	public void Start_RaceModelDisplayRotation_Right(){ _isRotatingDisplay = true; _rotationValue = -125.75f; }

	public void Stop_RaceModelDisplayRotation(){ _isRotatingDisplay = false; }
	/// <summary>
	/// Default facing is 25 degrees around the vertical axis.
	/// </summary>
	public void Reset_RaceModelDisplayRotation(){ _raceModelDisplayContainer.rotation = Quaternion.Euler(new Vector3(0, 25, 0)); }

	/// <summary>
	/// Rebuilds the preview from the saved character file rather than from the live PlayerVisual.
	/// Runs every update while a race model is set.
	/// </summary>
	void Apply_RaceModelDisplayParams()
	{ // apply appearance parameters and equipment check to model display of character that is being edited or created...
		// sync appearance profile with playerVisual in game...

		ProfileDataManager _pm = ProfileDataManager._current;
		PlayerAppearance_Profile _pprofile = _pm._characterFile._appearanceProfile;
		RaceModelEquipDisplay display = _setRaceModel.GetComponent<RaceModelEquipDisplay>();

		_setRaceModel._isCharacterCreationDisplay = false;
		_setRaceModel._armatureTransform.localScale = new Vector3(_pprofile._widthWeight, _pprofile._heightWeight, 1);
		_setRaceModel._headBoneTransform.localScale = new Vector3(_pprofile._headWidth, 1, 1);
		_setRaceModel._displayBoobs = _pprofile._displayBoobs;

		_setRaceModel._muzzleWeight = _pprofile._muzzleWeight;
		_setRaceModel._bellyWeight = _pprofile._bellyWeight;
		_setRaceModel._bottomWeight = _pprofile._bottomWeight;
		_setRaceModel._torsoWeight = _pprofile._torsoWeight;
		_setRaceModel._boobWeight = _pprofile._boobWeight;
		_setRaceModel._armWeight = _pprofile._armWeight;

		if(SettingsManager._current._limitProportionsToggle.isOn)
		{
			// Only upper caps apply. With the limit on, a saved belly weight of 50 shows as 35,
			// and values at or below the cap pass unchanged.
			if(_setRaceModel._bellyWeight > 35){ _setRaceModel._bellyWeight = 35; }
			if(_setRaceModel._boobWeight > 40){ _setRaceModel._boobWeight = 40; }
			if(_setRaceModel._bottomWeight > 40){ _setRaceModel._bottomWeight = 40; }
		}

		_setRaceModel._SetTextureIndex = _pprofile._setTexture;
		_setRaceModel._setSkinColorProfile._hue = _pprofile._setSkinColorProfile._hue;
		_setRaceModel._setSkinColorProfile._brightness = _pprofile._setSkinColorProfile._brightness;
		_setRaceModel._setSkinColorProfile._contrast = _pprofile._setSkinColorProfile._contrast;
		_setRaceModel._setSkinColorProfile._saturation = _pprofile._setSkinColorProfile._saturation;

		_setRaceModel._setHairColorProfile._hue = _pprofile._hairColorProfile._hue;
		_setRaceModel._setHairColorProfile._brightness = _pprofile._hairColorProfile._brightness;
		_setRaceModel._setHairColorProfile._contrast = _pprofile._hairColorProfile._contrast;
		_setRaceModel._setHairColorProfile._saturation = _pprofile._hairColorProfile._saturation;
		_setRaceModel._hairHueIsBodyHue = _pprofile._hairIsBodyColor;

		_setRaceModel._setMiscColorProfile._hue = _pprofile._miscColorProfile._hue;
		_setRaceModel._setMiscColorProfile._brightness = _pprofile._miscColorProfile._brightness;
		_setRaceModel._setMiscColorProfile._contrast = _pprofile._miscColorProfile._contrast;
		_setRaceModel._setMiscColorProfile._saturation = _pprofile._miscColorProfile._saturation;

		display._helmDyeIndex = _pprofile._helmDyeIndex;
		display._chestDyeIndex = _pprofile._chestDyeIndex;
		display._legsDyeIndex = _pprofile._legsDyeIndex;
		display._capeDyeIndex = _pprofile._capeDyeIndex;

		_setRaceModel._SetEarIndex = _pprofile._setEar;
		_setRaceModel._SetMiscIndex = _pprofile._setMisc;
		_setRaceModel._SetTailIndex = _pprofile._setTail;
		_setRaceModel._SetHairIndex = _pprofile._setHairStyle;
		_setRaceModel._SetEyeIndex = _pprofile._setEye;
		_setRaceModel._SetMouthIndex = _pprofile._setMouth;

		// --------------------------- Equipment Displays ---------------------------
		display.Remove_HelmDisplay();
		display.Remove_ChestPieceDisplay();
		display.Remove_LeggingsDisplay();
		display.Remove_WeaponDisplay();

		for(int i = 0; i < _pm._characterFile._inventoryProfile.Length; i++)
		{
			if(!_pm._characterFile._inventoryProfile[i]._isEquipped){continue;}

			ScriptableItem _equippedItem = GameManager._current.LocateItem(_pm._characterFile._inventoryProfile[i]._itemName);

			if(_equippedItem != null && _equippedItem._isArmor)
			{
				// This cast relies on _isArmor being set only on ScriptableArmor items.
				ScriptableArmor armor = (ScriptableArmor)_equippedItem;
				// The type is compared exactly, so only ScriptableHelm itself is hidden by the
				// toggle, not its subclasses.
				if(_hideHelmToggle.isOn && armor.GetType() == typeof(ScriptableHelm)){continue;}
				display.Apply_ArmorDisplay(armor);
			}
		}

		if(_pCombat._equippedWeapon){ display.Apply_WeaponDisplay(_pCombat._equippedWeapon); }
        else{ _setRaceModel._raceAnimator.CrossFade("Hold_None", 0, 2); }

		_setRaceModel.Apply_CharacterDisplay();
	}

	/// <summary>
	/// _value must be 0 to 2. Other values change no content, and values past the highlight arrays'
	/// length throw when the highlights are next updated.
	/// </summary>
	public void Init_InventoryTab(int _value)
	{ // essentially binds the _currentTab to the integer value invoked via OnClick()
		_currentTab = (InventoryTab)_value;

		for(int i = 0; i < _tabButtonHighlights.Length; i++)
		{ // also updates the new highlight and disables repeat interaction
			_tabButtonHighlights[i].SetActive(false);
			_inventoryTabButtons[i].interactable = true;
		} for(int i = 0; i < _tabButtonToolTips.Length; i++)
		{ _tabButtonToolTips[i].SetActive(false); }

		// also update the Item Slots here...
		switch(_currentTab)
		{
			case InventoryTab.Gear:
				// Tabs are hidden by zero scale rather than SetActive, so their item slot objects
				// stay active while hidden.
				_itemCell_gearContent.localScale = Vector3.one;
				_itemCell_consumableContent.localScale = Vector3.zero;
				_itemCell_tradeContent.localScale = Vector3.zero;
				break;
			case InventoryTab.Consumable:
				_itemCell_gearContent.localScale = Vector3.zero;
				_itemCell_consumableContent.localScale = Vector3.one;
				_itemCell_tradeContent.localScale = Vector3.zero;
				break;
			case InventoryTab.Trade:
				_itemCell_gearContent.localScale = Vector3.zero;
				_itemCell_consumableContent.localScale = Vector3.zero;
				_itemCell_tradeContent.localScale = Vector3.one;
				break;
		}
	}

	public void PromptEnable_QuantityPrompt(bool _isTrue){ _itemCell_quantityDropPromptElement.isEnabled = _isTrue; }

	public void PromptCmd_DropItemQuantity_InputField()
	{
		if(_bufferCommandRequest){ return; }
		if(!_mainPlayer){return;}

		int _value;
		// If the text fails to parse, _value stays 0 and a drop of 0 is still sent.
		int.TryParse(_itemCell_quantityDropInputField.text, out _value);

		_pInventory.Cmd_DropCurrency(_value);
		_itemCell_quantityDropPromptElement.isEnabled = false;
		// Blocks further prompt commands for half a second, so a double click doesn't send the
		// command twice.
		Init_CommandBuffer(0.5f);
	}

	public void PromptCmd_DropItem(int _quantity, int _itemID)
	{ // this method is applied to confirmation prompt element on Yes button click in the case of dropping an item...
		if(_bufferCommandRequest){ return; }

		// Quantities of zero or less are sent as 0.
		if(_quantity > 0){  }
        else{ _quantity = 0; }
        if(!_mainPlayer){return;}
		_pInventory.Cmd_DropItem(_itemID, _quantity);
		Init_CommandBuffer(0.5f);
	}

	public void PromptCmd_UseItem(ScriptableConsumable _scriptConsumable, int _itemID)
	{ // this method is applied to confirmation prompt element on Yes button click in the case of using an item...
		if(!_mainPlayer){return;}
		if(_mainPlayer._bufferingStatus){ return; }
		if(_bufferCommandRequest){ return; }

		// The checks below run only for exactly ScriptableConsumableEdible. Other consumables go
		// straight to the command.
		if(_scriptConsumable.GetType() == typeof(ScriptableConsumableEdible))
		{
			ScriptableConsumableEdible _food = (ScriptableConsumableEdible)_scriptConsumable;
			StatusEntity _pStatus = _mainPlayer.GetComponent<StatusEntity>();
			PlayerStats _pStats = _mainPlayer.GetComponent<PlayerStats>();

			if(_mainPlayer._currentPlayerCondition == PlayerCondition.Dead)
			{
				ErrorPromptTextManager.current.Init_ErrorPrompt("You're Dead");
				return;
			}

			if(_mainPlayer._playerZoneType != ZoneType.Safe && _food._useOnlyInTown)
			{
				ErrorPromptTextManager.current.Init_ErrorPrompt("Safe Zone Only");
				return;				
			}

			// Food that only heals HP is refused at full HP. Food that heals both is refused only
			// when HP and MP are both full. For example, full HP with 10 of 50 mana still allows
			// mixed food.
			if(_pStatus._currentHealth >= _pStats._statStruct._maxHealth && _food._healthRecovery > 0 && _food._manaRecovery <= 0)
			{ // hp is full, food heals hp
				ErrorPromptTextManager.current.Init_ErrorPrompt("Full");
				return;
			}

			if(_pStatus._currentMana >= _pStats._statStruct._maxMana && _food._manaRecovery > 0 && _food._healthRecovery <= 0)
			{ // mp is full, food heals only mana
				ErrorPromptTextManager.current.Init_ErrorPrompt("Full");
				return;
			}

			if(_pStatus._currentHealth >= _pStats._statStruct._maxHealth && _pStatus._currentMana >= _pStats._statStruct._maxMana && _food._healthRecovery > 0 && _food._manaRecovery > 0)
			{ // hp/mp is full and food heals both
				ErrorPromptTextManager.current.Init_ErrorPrompt("Full");
				return;
			}
		}

		_pInventory.Cmd_UseItem(_itemID);
		Init_CommandBuffer(0.5f);
	}

	public void Refresh_EquipCells()
	{
		if(!_mainPlayer){ return; }
		for(int i = 0; i < _equipSlots.Length; i++)
		{
			_equipSlots[i]._equipSlot_Icon.enabled = false;
			_equipSlots[i]._equipSlot_emptyIcon.enabled = true;
		}
		
		// maps EquipSlots to an equipped armor...
		Map_EquipSlots_EquipScriptables();
	}

	public void Sort_Items()
	{
		// Equipped items fill slots from 23 downward, so the first equipped entry takes 23 and the
		// next takes 22.
		int x; // since slots lock in inverse numerical order, have this variable related to itemSlot list to further iterate...
		
		// Only the current tab's fill flags are reset. Other tabs keep their slot claims.
		for(int i = 0; i < _itemSlots.Length; i++){_itemSlots[i]._filledSlotTab[(int)_currentTab] = false;} // reset slot collision checks
		x = 23; // whenever sort items is commanded, start from the last slot on the Gear page

		for(int i = 0; i < _listDataEntries.Count; i++)
		{	// first search for equipped items regardless of category tab...
			ItemListDataEntry _dataEntry = (ItemListDataEntry)_listDataEntries[i];

			if(_currentTab == InventoryTab.Gear)
			{
				// Equipped items are pinned only on the Gear tab. On other tabs this pass places
				// nothing.
				if(_dataEntry._itemData._isEquipped)
				{ // assign equipped items to first slot in list (from right to left, their number is shown on the slot they occupy)
						_dataEntry._parentItemSlotUI = _itemSlots[x];
						_dataEntry._parentItemSlotUI._filledSlotTab[(int)_currentTab] = true;

						_dataEntry._itemData._slotNumber = x;
						x -= 1; // we are stepping back in the itemSlot list for each equipped item...
				}
			}
		}

		for(int i = 0; i < _listDataEntries.Count; i++)
		{ // then search for any other non equipped items
			ItemListDataEntry _dataEntry = (ItemListDataEntry)_listDataEntries[i];

			if(_currentTab == InventoryTab.Gear && _dataEntry._itemData._isEquipped){continue;} 
			if(_dataEntry._itemTypeTab != _currentTab){continue;}
			
				// The slot is cleared before relocating. Equipped entries were placed first, so
				// free entries can only take slots still unclaimed.
				_dataEntry._parentItemSlotUI = null;
				_dataEntry.Relocate_DataEntryToEmptySlot();
		}
	}

	public void PromptCmd_EquipItem(int _selectedID)
	{
		if(!_mainPlayer){ return; }
		if(_bufferCommandRequest){ return; }
		if(_mainPlayer._currentPlayerCondition != PlayerCondition.Active){ return; }
		if(_mainPlayer._currentPlayerAction != PlayerAction.Idle){ return; }
		if(_mainPlayer._bufferingStatus){ return; }

		PlayerInventory _pInv = _mainPlayer.GetComponent<PlayerInventory>();

		// _selectedID indexes _heldItems directly. The same call equips or unequips, depending on
		// the item's current state.
		if(!_pInv._heldItems[_selectedID]._isEquipped)
		{ // if item is not equipped, equip it; if isEquipped, unequip it
			_pEquipment.Cmd_EquipItem(_selectedID);
		} else 
		{ _pEquipment.Cmd_UnEquipItem(_selectedID); }

		Init_CommandBuffer(0.3f);
		_itemCell_quantityDropPromptElement.isEnabled = false;
	}

	public void PromptCmd_EquipReservedID()
	{
		if(!_mainPlayer){ return; }
		if(_bufferCommandRequest){ return; }

		_reservedEquipID = TabMenu._current._selectedListID;
		PromptCmd_EquipItem(_reservedEquipID);
	}

	public void PromptCmd_HideHelm()
	{
		if(!_mainPlayer){ return; }
		if(_mainPlayer._currentPlayerCondition != PlayerCondition.Active){ return; }
		if(_mainPlayer._currentPlayerAction != PlayerAction.Idle){ return; }
		if(_mainPlayer._bufferingStatus){ return; }
		if(_bufferCommandRequest){ return; }
		// The buffer starts before the sound and command, so repeat clicks within 0.6 seconds are
		// dropped.
		Init_CommandBuffer(0.6f);

        _pVisual.GetComponent<PlayerSound>()._aSrcGeneral.PlayOneShot(_pVisual.GetComponent<PlayerSound>()._equipSound, 0.65f);

		// Sends the inverse of the toggle's current isOn state.
		_pVisual.Cmd_HideHelmDisplay(!_hideHelmToggle.isOn);
	}

	/// <summary>
	/// A slot shows the icon of an equip with a matching tag and a set scriptable. If several
	/// equips match, the last one wins. Slots with no match keep the empty icon set by
	/// Refresh_EquipCells.
	/// </summary>
	void Map_EquipSlots_EquipScriptables()
	{
		for(int i = 0; i < _equipSlots.Length; i++)
		{
			for(int e = 0; e < _pEquipment._equips.Length; e++)
			{
				if(_pEquipment._equips[e]._equipTag != _equipSlots[i]._equipSlot_tag){continue;}
				if(!_pEquipment._equips[e]._scriptableEquip){continue;}

				_equipSlots[i]._equipSlot_Icon.enabled = true;
				_equipSlots[i]._equipSlot_emptyIcon.enabled = false;
				_equipSlots[i]._equipSlot_Icon.sprite = _pEquipment._equips[e]._scriptableEquip._itemIcon;
			}
		}
	}
}
