using UnityEngine;
using UnityEngine.UI;

public class ItemToolTip : TooltipElement
{
	[Header("Item Tooltip")]
	public ScriptableItem _scriptItem = null;
	
	[SerializeField] private Text _itemToolTipType 		= null;
	[SerializeField] private Text _itemToolTipValue 	= null;
	[SerializeField] private Image _itemIconBackground 	= null;
	
	/// <summary>
	/// Runs every frame, so the text below is rebuilt from the current item each frame rather than
	/// only when the item changes.
	/// </summary>
	public override void Update()
	{
		// Parent ToolTip class update
		// Sets ToolTip object position.
		base.Update();
		
		// extends the item slots tooltip details, by duplicating the colors texts.
		Apply_ItemStats();
	}
	
	public override void Disable_ToolTip()
	{
		// Disables the ToolTip.
		base.Disable_ToolTip();
		
		// resets the inventory item data param.
		_scriptItem = null;
	}
	
	public void	Apply_ItemStats()
	{
		// disable the tooltip if there is no item data.
		if(!_scriptItem)
		{
			Disable_ToolTip();
			return;
		}

		// assign multi-text outputs.
		_toolTipName.text 			= _scriptItem._itemName + "";
		
		// hide the text description box if it isn't needed, for ui spacing purposes.
		if(string.IsNullOrEmpty(_scriptItem._itemDescription) && _scriptItem.GetType() != typeof(ScriptableConsumableEdible))
		{		
			// hide flavor text description.
			_toolTipDescription.gameObject.SetActive(false);
			
		}else{
			// show flavor text description.
			_toolTipDescription.gameObject.SetActive(true);
			// Plain assignment resets the text, so the appends below do not pile up across frames.
			_toolTipDescription.text = _scriptItem._itemDescription + " \n";

			// Check for Health, Mana, or Stamina restoration.
			if (_scriptItem.GetType() == typeof(ScriptableConsumableEdible)) 
			{
				ScriptableConsumableEdible sce = (ScriptableConsumableEdible)_scriptItem;
				
				int healthRecovery = sce._healthRecovery;
				int manaRecovery = sce._manaRecovery;
				int staminaRecovery = sce._staminaRecovery;
				
				// Wraps all recovery lines in one rich-text color tag, closed after the last line.
				_toolTipDescription.text += "<color=lime>" + " \n";
				
				if(healthRecovery > 0)
				{
					_toolTipDescription.text += string.Format("\nRecovers {0} Health.", sce._healthRecovery);
				}
				
				if(manaRecovery > 0)
				{
					_toolTipDescription.text += string.Format("\nRecovers {0} Mana.", sce._manaRecovery);
				}
				
				if(staminaRecovery > 0)
				{
					_toolTipDescription.text += string.Format("\nRecovers {0} Stamina.", sce._staminaRecovery);
				}

				_toolTipDescription.text += "</color>";
			}
		}
		
		// assign tooltip text and image colors.
		// rarity color.
		_toolTipName.color 				= GameManager._current._statLogics._itemRarityColors[(int)_scriptItem._itemRarity];
		_toolTipSubName.color 			= GameManager._current._statLogics._itemRarityColors[(int)_scriptItem._itemRarity];
		_itemIconBackground.color 		= GameManager._current._statLogics._itemRarityColors[(int)_scriptItem._itemRarity];

		_toolTipSubName.text 			= string.Format("[{0}]", _scriptItem._itemRarity);
		
		// get image asset.
		_toolTipIcon.sprite 			= _scriptItem._itemIcon;
		
		// assign item category type.
		_itemToolTipType.text			= "Item";
		
		// get consumable details.
		if(_scriptItem.GetType() == typeof(ScriptableConsumableEdible))
		{
			_itemToolTipType.text = "Consumable";
		}
		
		if(_scriptItem.GetType() == typeof(ScriptableArmorDye))
		{
			_itemToolTipType.text = "Armor Dye";
		}
	}
}
