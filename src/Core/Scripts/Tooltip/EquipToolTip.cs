using UnityEngine;
using UnityEngine.UI;

public class EquipToolTip : TooltipElement
{
	[HideInInspector]
	public ScriptableEquipment _scriptEquip = null;

	[Header("Equip ToolTip")] 
	public ItemData _itemData = null;
	
	[SerializeField] private Image _equipIconBackground = null;
	[SerializeField] private Text _equipToolTipType = null;
	[SerializeField] private Text _equipLevelRequirement = null;
	[SerializeField] private Text _equipClassRequirement = null;
	
	[SerializeField] private Text _equipStatsDisplay = null;

	[Space]
	[SerializeField] private GameObject _classRequirementTab = null;
	[SerializeField] private GameObject _lvlRequirementTab = null;
	[SerializeField] private GameObject _statDisplayTab = null;

	StatStruct _statStruct;

	public override void Update()
	{
		// Parent ToolTip class update
		// Sets ToolTip object position.
		base.Update();

		// extends the item slots tooltip details, by duplicating the colors texts.
		Apply_EquipStats();
	}

	public override void Disable_ToolTip()
	{
		// Disables the ToolTip.
		base.Disable_ToolTip();
		
		// resets the inventory item data param.
		_scriptEquip = null;
	}

	public void	Apply_EquipStats()
	{
		// to properly display values, since calculations can fluctuate from skill charges.
		if(!_scriptEquip)
		{
			Disable_ToolTip();
		}
		else
		{
			// get main player.
			PlayerEquipment playerEquip = Player._mainPlayer.GetComponent<PlayerEquipment>();
			PlayerStats playerStats 	= Player._mainPlayer.GetComponent<PlayerStats>();
			
			_statStruct = _scriptEquip._statArray;
			
			string modifierTag = "";
			ItemRarity itemRarity = _scriptEquip._itemRarity;
			
			// Apply modified stat logic, if index is a number greater than -1 and the equip has modifier slots.
			if(_itemData._modifierIndex > -1 && _scriptEquip._equipModifierSlots != null)
			{
				// get scriptable equip modifier.
				ScriptableEquipModifier scriptEquipMod = _scriptEquip._equipModifierSlots[_itemData._modifierIndex]._equipModifier;
				
				// add stats for stat display.
				_statStruct._maxHealth 				+= (int)(scriptEquipMod._modifierStatStruct._maxHealth * (_scriptEquip._equipmentLevel * scriptEquipMod._modifierPercentage));
				_statStruct._maxMana 				+= (int)(scriptEquipMod._modifierStatStruct._maxMana * (_scriptEquip._equipmentLevel * scriptEquipMod._modifierPercentage));
				_statStruct._maxStamina 			+= (int)(scriptEquipMod._modifierStatStruct._maxStamina * (_scriptEquip._equipmentLevel * scriptEquipMod._modifierPercentage));
				_statStruct._attack 				+= (int)(scriptEquipMod._modifierStatStruct._attack * (_scriptEquip._equipmentLevel * scriptEquipMod._modifierPercentage));
				_statStruct._magicPower 			+= (int)(scriptEquipMod._modifierStatStruct._magicPower * (_scriptEquip._equipmentLevel * scriptEquipMod._modifierPercentage));
				_statStruct._defense 				+= (int)(scriptEquipMod._modifierStatStruct._defense	* (_scriptEquip._equipmentLevel * scriptEquipMod._modifierPercentage));
				_statStruct._magicDefense 			+= (int)(scriptEquipMod._modifierStatStruct._magicDefense * (_scriptEquip._equipmentLevel * scriptEquipMod._modifierPercentage));
				_statStruct._criticalRate 			+= scriptEquipMod._modifierStatStruct._criticalRate * (_scriptEquip._equipmentLevel * scriptEquipMod._modifierPercentage);
				_statStruct._magicCriticalRate 		+= scriptEquipMod._modifierStatStruct._magicCriticalRate * (_scriptEquip._equipmentLevel * scriptEquipMod._modifierPercentage);
				_statStruct._evasion 				+= scriptEquipMod._modifierStatStruct._evasion * (_scriptEquip._equipmentLevel * scriptEquipMod._modifierPercentage);

                // Apply item rarity override.
                itemRarity = scriptEquipMod._rarityOverride;

				// Apply modifier title tag.
				modifierTag = scriptEquipMod._modifierTag + " ";
				
			}

			// asssign multi-text outputs.
			_toolTipName.text 			= modifierTag + _scriptEquip._itemName;
			_toolTipSubName.text 		= string.Format("[{0}]", itemRarity);

            _toolTipIcon.sprite 		= _scriptEquip._itemIcon;


			
			// assign required level details.
			_lvlRequirementTab.SetActive(_scriptEquip._equipmentLevel > 1);
			_classRequirementTab.SetActive(_scriptEquip._classRequirement);
			
			// display equipment level if the level is greater than 1.
			if(_scriptEquip._equipmentLevel > 1)
			{
				_equipLevelRequirement.text = string.Format("Lv - {0}", _scriptEquip._equipmentLevel);
			}
			else
			{
				_equipLevelRequirement.text = string.Empty;
			}
			
			// display red color if the level requirement isn't met.
			if(playerStats._currentLevel < _scriptEquip._equipmentLevel)
			{
				_equipLevelRequirement.color = Color.red;
			}
			else
			{
				_equipLevelRequirement.color = Color.white;
			}
			
			// display class requirement text.
			if(_scriptEquip._classRequirement)
			{
				_equipClassRequirement.text = "Class - " + _scriptEquip._classRequirement._className;
				_equipClassRequirement.color = Color.white;
				
				if(_scriptEquip._classRequirement && playerStats._class != _scriptEquip._classRequirement)
				{
					_equipClassRequirement.color = Color.red;
				}
				
				if(!playerStats._class && _scriptEquip._classRequirement)
				{
					_equipClassRequirement.color = Color.red;
				}
			}
			
			// hide the text description box if it isn't needed, for ui spacing purposes.
			if(string.IsNullOrEmpty(_scriptEquip._itemDescription))
			{		
				// hide flavor text description.
				_toolTipDescription.gameObject.SetActive(false);
				
			}else{
				// show flavor text description.
				_toolTipDescription.gameObject.SetActive(true);
				_toolTipDescription.text = _scriptEquip._itemDescription + "";
			}
			
			// assign tooltip text and image colors.
			// rarity color.
			_toolTipName.color 				= GameManager._current._statLogics._itemRarityColors[(int)itemRarity];
			_toolTipSubName.color 			= GameManager._current._statLogics._itemRarityColors[(int)itemRarity];
			_equipIconBackground.color 		= GameManager._current._statLogics._itemRarityColors[(int)itemRarity];
			
			for (int i = 0; i < playerEquip._equips.Length; i++) 
			{
				// get equipment.
				switch(playerEquip._equips[i]._equipTag)
				{
					case "Helm": 		EquipData _helm 		= playerEquip._equips[i];
						break;
					case "Chest": 		EquipData _chest 		= playerEquip._equips[i];
						break;
					case "Leggings": 	EquipData _leggings 	= playerEquip._equips[i];
						break;
					case "Cape": 		EquipData _cape 		= playerEquip._equips[i];
						break;
					case "Ring": 		EquipData _ring 		= playerEquip._equips[i];
						break;
					case "Shield": 		EquipData _shield 		= playerEquip._equips[i];
						break;
				}
			}
			
			_equipToolTipType.text = string.Empty;
			_equipToolTipType.color = Color.white;
			
			_equipStatsDisplay.text = string.Empty;
			
			bool statStorage = false;
			
			// assign equip category type.
			if(_scriptEquip.GetType() == typeof(ScriptableHelm))
			{
				_equipToolTipType.text += "Helm (Armor)";
			}
			
			if(_scriptEquip.GetType() == typeof(ScriptableChestpiece))
			{
				_equipToolTipType.text += "Chestpiece (Armor)";
			}
			
			if(_scriptEquip.GetType() == typeof(ScriptableLeggings))
			{
				_equipToolTipType.text += "Leggings (Armor)";
			}
			
			if(_scriptEquip.GetType() == typeof(ScriptableCape))
			{
				_equipToolTipType.text += "Cape (Armor)";
			}
			
			if(_scriptEquip.GetType() == typeof(ScriptableRing))
			{
				_equipToolTipType.text += "Ring (Armor)";
			}
			
			if(_scriptEquip.GetType() == typeof(ScriptableWeapon))
			{
				ScriptableWeapon _weapon = (ScriptableWeapon)_scriptEquip;
				
				_equipToolTipType.text += _weapon.weaponType._weaponTypeName;
				
				// adjust attribute type.
				if(_weapon.weaponType._attributePercentFocus)
				{
					_equipToolTipType.color	= _weapon.weaponType._attributePercentFocus._attributeStringColor;
					_equipToolTipType.text	+= " (" + _weapon.weaponType._attributePercentFocus._attributeName + " Weapon)";
				}
				
				// handle combat element damage output. physical or magical.
				if(_weapon._combatElement)
				{
					_equipStatsDisplay.text += string.Format("{0} - {1} {2} {3} Damage", 
					                                         _weapon._damageRange.x, 
					                                         _weapon._damageRange.y, 
					                                         _weapon.weaponType._combatType, 
					                                        _weapon._combatElement._elementName);
				}
				else
				{
					_equipStatsDisplay.text += string.Format("{0} - {1} {2} Damage", 
					                                         _weapon._damageRange.x, 
					                                         _weapon._damageRange.y, 
					                                         _weapon.weaponType._combatType);
				}
				
				statStorage = true;
			}
			
			if(_scriptEquip.GetType() == typeof(ScriptableShield))
			{
				_equipToolTipType.text += "Shield";
			}
			
			// Display Stat Logic.
			// ----------------
			// Health
			if(_statStruct._maxHealth != 0)
			{	
				// display tab spacing.
				if(statStorage == true)
				{
					_equipStatsDisplay.text += " \n";
					
				}
				
				// display positive color formatting.
				if(_statStruct._maxHealth > 0)
				{
					_equipStatsDisplay.text += "<color=lime>+ ";
				}
				
				// display negative color formatting.
				if(_statStruct._maxHealth < 0)
				{
					_equipStatsDisplay.text += "<color=red>";
				}
				
				// type in text for display logic.
				_equipStatsDisplay.text += string.Format("{0} Max Health", _statStruct._maxHealth);
				_equipStatsDisplay.text += "</color>";
				
				statStorage = true;
			}
			
			// Mana
			if(_statStruct._maxMana != 0)
			{	
				// display tab spacing.
				if(statStorage == true)
				{
					_equipStatsDisplay.text += " \n";
					
				}
				
				// display positive color formatting.
				if(_statStruct._maxMana > 0)
				{
					_equipStatsDisplay.text += "<color=lime>+ ";
				}
				
				// display negative color formatting.
				if(_statStruct._maxMana < 0)
				{
					_equipStatsDisplay.text += "<color=red>";
				}
				
				// type in text for display logic.
				_equipStatsDisplay.text += string.Format("{0} Max Mana", _statStruct._maxMana);
				_equipStatsDisplay.text += "</color>";
				
				statStorage = true;
			}
			
			// Stamina
			if(_statStruct._maxStamina != 0)
			{	
				// display tab spacing.
				if(statStorage == true)
				{
					_equipStatsDisplay.text += " \n";
					
				}
				
				// display positive color formatting.
				if(_statStruct._maxStamina > 0)
				{
					_equipStatsDisplay.text += "<color=lime>+ ";
				}
				
				// display negative color formatting.
				if(_statStruct._maxStamina < 0)
				{
					_equipStatsDisplay.text += "<color=red>";
				}
				
				// type in text for display logic.
				_equipStatsDisplay.text += string.Format("{0} Max Stamina", _statStruct._maxStamina);
				_equipStatsDisplay.text += "</color>";
				
				statStorage = true;
			}
			
			// Attack
			if(_statStruct._attack != 0)
			{	
				// display tab spacing.
				if(statStorage == true)
				{
					_equipStatsDisplay.text += " \n";
					
				}
				
				// display positive color formatting.
				if(_statStruct._attack > 0)
				{
					_equipStatsDisplay.text += "<color=lime>+ ";
				}
				
				// display negative color formatting.
				if(_statStruct._attack < 0)
				{
					_equipStatsDisplay.text += "<color=red>";
				}
				
				// type in text for display logic.
				_equipStatsDisplay.text += string.Format("{0} Attack Power", _statStruct._attack);
				_equipStatsDisplay.text += "</color>";
				
				statStorage = true;
			}
			
			// Magic Power
			if(_statStruct._magicPower != 0)
			{	
				// display tab spacing.
				if(statStorage == true)
				{
					_equipStatsDisplay.text += " \n";
					
				}
				
				// display positive color formatting.
				if(_statStruct._magicPower > 0)
				{
					_equipStatsDisplay.text += "<color=lime>+ ";
				}
				
				// display negative color formatting.
				if(_statStruct._magicPower < 0)
				{
					_equipStatsDisplay.text += "<color=red>";
				}
				
				// type in text for display logic.
				_equipStatsDisplay.text += string.Format("{0} Magic Power", _statStruct._magicPower);
				_equipStatsDisplay.text += "</color>";
				
				statStorage = true;
			}
			
			// Defense
			if(_statStruct._defense != 0)
			{	
				// display tab spacing.
				if(statStorage == true)
				{
					_equipStatsDisplay.text += " \n";
					
				}
				
				// display positive color formatting.
				if(_statStruct._defense > 0)
				{
					_equipStatsDisplay.text += "<color=lime>+ ";
				}
				
				// display negative color formatting.
				if(_statStruct._defense < 0)
				{
					_equipStatsDisplay.text += "<color=red>";
				}
				
				// type in text for display logic.
				_equipStatsDisplay.text += string.Format("{0} Defense", _statStruct._defense);
				_equipStatsDisplay.text += "</color>";
				
				statStorage = true;
			}
			
			// Magic Defense
			if(_statStruct._magicDefense != 0)
			{	
				// display tab spacing.
				if(statStorage == true)
				{
					_equipStatsDisplay.text += " \n";
					
				}
				
				// display positive color formatting.
				if(_statStruct._magicDefense > 0)
				{
					_equipStatsDisplay.text += "<color=lime>+ ";
				}
				
				// display negative color formatting.
				if(_statStruct._magicDefense < 0)
				{
					_equipStatsDisplay.text += "<color=red>";
				}
				
				// type in text for display logic.
				_equipStatsDisplay.text += string.Format("{0} Magic Defense", _statStruct._magicDefense);
				_equipStatsDisplay.text += "</color>";
				
				statStorage = true;
			}
			
			// Crit Rate
			if(_statStruct._criticalRate != 0)
			{	
				// display tab spacing.
				if(statStorage == true)
				{
					_equipStatsDisplay.text += " \n";
					
				}
				
				// display positive color formatting.
				if(_statStruct._criticalRate > 0)
				{
					_equipStatsDisplay.text += "<color=lime>+ ";
				}
				
				// display negative color formatting.
				if(_statStruct._criticalRate < 0)
				{
					_equipStatsDisplay.text += "<color=red>";
				}
				
				// type in text for display logic.
				_equipStatsDisplay.text += (_statStruct._criticalRate * 100).ToString ("N2") + " Critical %";
				_equipStatsDisplay.text += "</color>";
				
				statStorage = true;
			}
			
			// Magic Crit Rate
			if(_statStruct._magicCriticalRate != 0)
			{	
				// display tab spacing.
				if(statStorage == true)
				{
					_equipStatsDisplay.text += " \n";
					
				}
				
				// display positive color formatting.
				if(_statStruct._magicCriticalRate > 0)
				{
					_equipStatsDisplay.text += "<color=lime>+ ";
				}
				
				// display negative color formatting.
				if(_statStruct._magicCriticalRate < 0)
				{
					_equipStatsDisplay.text += "<color=red>";
				}
				
				// type in text for display logic.
				_equipStatsDisplay.text += (_statStruct._magicCriticalRate * 100).ToString ("N2") + " Magic Critical %";
				_equipStatsDisplay.text += "</color>";
				
				statStorage = true;
			}
			
			// Evasion
			if(_statStruct._evasion != 0)
			{	
				// display tab spacing.
				if(statStorage == true)
				{
					_equipStatsDisplay.text += " \n";
					
				}
				
				// display positive color formatting.
				if(_statStruct._evasion > 0)
				{
					_equipStatsDisplay.text += "<color=lime>+ ";
				}
				
				// display negative color formatting.
				if(_statStruct._evasion < 0)
				{
					_equipStatsDisplay.text += "<color=red>";
				}
				
				// type in text for display logic.
				_equipStatsDisplay.text += (_statStruct._evasion * 100).ToString ("N2") + " Evasion %";
				_equipStatsDisplay.text += "</color>";
				
				statStorage = true;
			}
			
			// hide the tab display stat area if there is no stats getting displayed.
			_statDisplayTab.SetActive(statStorage);
			
		}
	}
}
