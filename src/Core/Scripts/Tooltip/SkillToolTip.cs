using UnityEngine;
using UnityEngine.UI;

public class SkillToolTip : TooltipElement 
{	
	[Header("Skill ToolTip")]
	public ScriptableSkill _scriptSkill					= null;
	public SkillStruct	   _skillStruct;

	// Skill tooltip text content.
	[SerializeField] private Text _manaCost 			= null;
	[SerializeField] private Text _castTime 			= null;
	[SerializeField] private Text _coolDown				= null;
	[SerializeField] private Text _skillConditionsListing = null;

	// Tooltip setup to display next rank information along with the applied rank information if shown.
	public bool _displayNextRankInfo = false;
	
	public override void Update()
	{
		// Parent ToolTip class update
		// Sets ToolTip object position.
		base.Update();
		
		// Disable tooltip if the tabmenu isn't open. avoids overlapping tooltips.
		if(TabMenu._current && !TabMenu._current._isOpen)
		{
			Disable_ToolTip();
		}
		// Disable tooltip if the player is dragging a skill slot, to avoid tooltip overlapping the 
		// skill icon being dragged.
		else if(TabMenu._current && TabMenu._current._skillsCell._isDraggingSkillIcon)
		{
			Disable_ToolTip();
		}
		else
			// extends the skill slots tooltip details, by adding the skill scriptable object reference.
			// and then duplicating the values into the tooltip.
			Apply_SkillStats();
	}
	
	public override void Disable_ToolTip()
	{
		// Disables the ToolTip.
		base.Disable_ToolTip();
		
		// resets the skill data param.
		_scriptSkill 	= null;
	}
	
	public void	Apply_SkillStats()
	{
		if(!Player._mainPlayer)
			return;

		// if the skill data, from scriptable isn't there, disable.
		if(!_scriptSkill)
		{
			// disable the tooltip if the data was eliminated, for a few frames to not error. 
			Disable_ToolTip();
		}
		else
		{		
			// hide flavor text description.
			_toolTipDescription.text = "";
			_toolTipDescription.gameObject.SetActive(false);

			// applies all skill text details and resets the assigned parameter values.
			_toolTipIcon.sprite 		= _scriptSkill._skillIcon;
			_toolTipName.text 			= _scriptSkill._skillName;
			_toolTipSubName.text 		= string.Format("[Rank {0} / {1}]", _skillStruct._rank, _scriptSkill._skillRanks.Length);

			// get rank integer depending if skill is unassigned in ranks or not. -1 is our rank out of bounds protection.
			int skillRank = 0;
			if(_skillStruct._rank > 0)
			{
				skillRank = _skillStruct._rank - 1;
			}

			// get usage details.
			_manaCost.text = string.Format("{0} Mana", _scriptSkill._skillRanks[skillRank]._manaCost);
			
			// display instant cost. else, display cast time.
			if(_scriptSkill._skillRanks[skillRank]._castTime <= 0)
			{
				_castTime.text = "Instant Cast";
			}else{
				_castTime.text = string.Format("{0} sec Cast", _scriptSkill._skillRanks[skillRank]._castTime);
			}

			_coolDown.text = string.Format("{0} sec Cooldown", _scriptSkill._skillRanks[skillRank]._coolDown);

			// assign skill text description.
			if(!string.IsNullOrEmpty(_scriptSkill._skillDescription))
			{
				// reactivate the description tab.
				_toolTipDescription.gameObject.SetActive(true);

				// window is rendered without description, because the player doesn't have the skill yet.
				_toolTipDescription.text += string.Format("{0} {1} skill. ",
				                                          _scriptSkill._damageType, 
				                                          _scriptSkill._skillType);

				// display if skill is targeted.
				if(_scriptSkill._skillTargetType != SkillTargetType.NoTargetNeeded)
				{
					_toolTipDescription.text += "Requires a target to cast. ";
				}

				_toolTipDescription.text +=  _scriptSkill._skillDescription;
			}

			// render outputs.
			_skillConditionsListing.text = string.Empty;

			// show rank info based on player data.
			Apply_SkillDecriptorInfo(skillRank);

			if(!_displayNextRankInfo)
				return;

			if(skillRank + 2 <= _scriptSkill._skillRanks.Length)
			{
				// apply staging rank if available.
				if(_skillStruct._rank > 0)
				{
					Apply_SkillDecriptorInfo(skillRank + 1);
				}
			}
		}
	}

	void Apply_SkillDecriptorInfo(int _rank)
	{
		PlayerStats playerStats = Player._mainPlayer.GetComponent<PlayerStats>();
		int rank = _rank + 1;

		// if the rank is the applied rank in skill slot.
		if(_rank == _skillStruct._rank)
		{ 
			// display that the rank is the staging rank.
			_skillConditionsListing.text += string.Format("\n<color=white><i>[Next Rank {0}]</i></color> \n", rank);
		}
		else
		{
			// display the current rank.
			_skillConditionsListing.text += string.Format("\n<color=white><i>[Rank {0}]</i></color> \n", rank);
		}
		
		if(playerStats._currentLevel < _scriptSkill._skillRanks[_rank]._levelRequirement)
		{
			// display level requirement text in red.
			_skillConditionsListing.text += string.Format("<color=red><b>(Requires Lv. {0})</b></color>\n\n", _scriptSkill._skillRanks[_rank]._levelRequirement);
		}
		
		// display rank effect text.
		if(_scriptSkill._skillRanks[_rank]._rankDescriptor != string.Empty)
		{
			_skillConditionsListing.text += _scriptSkill._skillRanks[_rank]._rankDescriptor + "\n\n";
		}
		
		// render output.
		Apply_ConditionRankInfo(_rank);
		
		// display stat usage percent.
		if(_scriptSkill._basePotencyValue > 0)
		{
			// get (Potency + (statPercentageUsed * ((magicPower * 100) * 0.0001)))
			// multiply magicPower * 100 == the actual percent value and * 0.0001 to convert to 0.01 format. both are equivilant conversions.
			int rankPotencyValue = (int)(_scriptSkill._basePotencyValue * _scriptSkill._skillRanks[_rank]._rankPotencyPercent) + (int)(playerStats._statStruct._magicPower * GameManager._current._statLogics._magicPowerPercent * _scriptSkill._skillRanks[_rank]._percentageOfStatUsed);
			
			_skillConditionsListing.text += string.Format("\n<color=yellow>[Potency Value]: {0} ({1}%)</color>\n", rankPotencyValue, _scriptSkill._skillRanks[_rank]._rankPotencyPercent * 100);
		}
	}
	
	void Apply_ConditionRankInfo(int _rank)
	{
		// output ui display if the skill ranking has more condition logic or not.
		if(_scriptSkill._skillRanks[_rank]._conditionOutputs.Length == 0)
		{
			// do nothing.
		}
		else
		{
			_skillConditionsListing.text += "\n";
			for (int i = 0; i < _scriptSkill._skillRanks[_rank]._conditionOutputs.Length; ++i) 
			{
				ScriptableCondition _scriptCondition = _scriptSkill._skillRanks[_rank]._conditionOutputs[i]._scriptableCondition;
				
				// display any conditional properties for stat logic.
				_skillConditionsListing.text += _scriptCondition._conditionDescription;

				// display chance output if it isn't 100%.
				if(_scriptSkill._skillRanks[_rank]._conditionOutputs[i]._chance < 1)
				{
					_skillConditionsListing.text += string.Format(" ({0}% Chance)", _scriptSkill._skillRanks[_rank]._conditionOutputs[i]._chance * 100);
				}

				if(_scriptCondition._repeatRate > 0)
				{
					_skillConditionsListing.text += string.Format(" Repeats effect every {0} sec.", _scriptCondition._repeatRate);
				}

				if(_scriptCondition._cancelOnHit)
				{
					_skillConditionsListing.text += " <color=yellow>Cancels if hit.</color>";
				}

				if(_scriptCondition._isPermanent)
				{
					_skillConditionsListing.text += " Permanent.";
				}
				else
					if(_scriptCondition._duration > 0)
				{
					_skillConditionsListing.text += string.Format(" Lasts for {0} sec.", _scriptCondition._duration);
				}

				if(_scriptCondition._isStackable)
				{
					_skillConditionsListing.text += " <color=yellow>Stackable.</color>";
				}

				if(_scriptCondition._isRefreshable)
				{
					_skillConditionsListing.text += " <color=yellow>Refreshes when re-applied.</color>";
				}

				if(i < _scriptSkill._skillRanks[_rank]._conditionOutputs.Length - 1)
				{
					_skillConditionsListing.text += "\n";
				}
			}

			_skillConditionsListing.text += "\n";
		}
	}
}
