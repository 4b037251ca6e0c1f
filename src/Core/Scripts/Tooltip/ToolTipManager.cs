/*
 * Holds one shared instance that routes tooltip data to four tooltip elements. The skill, item and
 * equip Apply methods only store a reference on the matching element, whose own per-frame Update
 * reads it and rebuilds its text, while the generic tooltip gets its message written directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolTipManager : MonoBehaviour 
{
	public static ToolTipManager _current { get; private set; }
	
	[Header("Tooltip Management")]
	public TooltipElement _genericToolTip		= null;
	public SkillToolTip	  _skillToolTip			= null;
	public ItemToolTip	  _itemToolTip			= null;
	public EquipToolTip	  _equipToolTip			= null;

	// singleton.
	void Awake()
	{
		// The first instance becomes _current; any later one destroys its whole game object, not
		// just this component.
		if(_current == null)
		{
			_current = this;
		}
		else
		{
			Destroy(this.gameObject);
		}
	}

	void Update()
	{
		// While the cursor is locked, every tooltip is faded to zero alpha each frame; this method
		// never raises the alpha again.
		if(Cursor.lockState == CursorLockMode.Locked)
		{
			_genericToolTip.GetComponent<CanvasGroup>().alpha 	= 0;
			_skillToolTip.GetComponent<CanvasGroup>().alpha 	= 0;
			_itemToolTip.GetComponent<CanvasGroup>().alpha 		= 0;
			_equipToolTip.GetComponent<CanvasGroup>().alpha 	= 0;
		}
	}

	public void Disable_AllTooltips()
	{
		// disables all tooltips.
		_genericToolTip.Disable_ToolTip();
		_skillToolTip.Disable_ToolTip();
		_itemToolTip.Disable_ToolTip();
		_equipToolTip.Disable_ToolTip();
	}
	
	public void Apply_GenericToolTip(string _message)
	{
		// assigns the generic tooltip.
		_genericToolTip._toolTipDescription.text = _message + "";
	}
	
	public void Apply_SkillDataToolTip(ScriptableSkill _scriptSkill, SkillStruct _skillStruct)
	{
		// assigns the skill tooltip parameter.
		_skillToolTip._scriptSkill 	= _scriptSkill;
		_skillToolTip._skillStruct	= _skillStruct;
	}
	
	public void Apply_ItemDataToolTip(ScriptableItem _scriptItem)
	{
		// assigns the item tooltip parameter.
		_itemToolTip._scriptItem = _scriptItem;
	}

	public void Apply_EquipDataToolTip(ScriptableEquipment _scriptEquip)
	{
		// assigns the equip item tooltip parameter.
		_equipToolTip._scriptEquip = _scriptEquip;
	}
}
