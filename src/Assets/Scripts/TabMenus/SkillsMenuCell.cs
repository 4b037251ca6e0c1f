using UnityEngine;
using UnityEngine.UI;
using Mirror;

/// <summary>
/// Skills tab of the tab menu: skill point counter, skill grids per tier, and dragging skills onto
/// the action bar.
/// </summary>
public class SkillsMenuCell : TabMenuCell
{	
	// ui elements
	[HeaderAttribute("Skills Cell")]
	[SerializeField] Text _skillsCell_classHeader = null;
	[SerializeField] Text _skillsCell_skillPointCounter = null;
	[SerializeField] Button _skillsCell_clearLoadoutButton = null;

	// set active/interactable statuses
	[SerializeField] Button _skillsCell_noviceTab = null;
	[SerializeField] Button _skillsCell_baseClassTab = null;
	[SerializeField] Button _skillsCell_subClassTab = null;

	// content
	[HeaderAttribute("Skill Tabs")]
	[SerializeField] Transform _noviceSkillContent = null;
	[SerializeField] Transform _classSkillContent = null;
	[SerializeField] Transform _tier2SkillContent = null;

	// Tabs
	SkillTier _currentSkillTab = SkillTier.Novice;

	// Skill Icon
	[HeaderAttribute("Skill Drag Icon")]
	public GameObject _skillDragIconObject = null;
	public RectTransform _skillDragIconRect = null;
	public Image _skillDragIconSprite = null;
	public bool _isDraggingSkillIcon = false;
	public SkillStruct _skillStructDrag;

	// Audio
	[HeaderAttribute("Audio")]
	[SerializeField] AudioSource _aSrc_pageFlip = null;
	[SerializeField] AudioSource _aSrc_clearSkills = null;
	[SerializeField] AudioSource _aSrc_setSkill = null;


	public override void Handle_CellUpdate()
	{ // called from TabMenu_Manager when skillsCell is updating...
		if(!Player._mainPlayer){ return; }

		// get references
		PlayerStats _pStats = Player._mainPlayer.GetComponent<PlayerStats>();
	
		// update text content
		_skillsCell_skillPointCounter.text = string.Format("{0}", _pStats._currentSkillPoints);

		// update interactable statuses
		_skillsCell_clearLoadoutButton.interactable = Player._mainPlayer._playerZoneType == ZoneType.Safe;

		// Implicit Unity object-to-bool conversion, so the class tab is usable only once a class
		// is assigned. The Class and Tier_2 headers below read _class._className and depend on
		// that.
		_skillsCell_baseClassTab.interactable = _pStats._class;

		// open and closes grids per the _currentSkillTab
		_noviceSkillContent.gameObject.SetActive(_currentSkillTab == SkillTier.Novice);
		_classSkillContent.gameObject.SetActive(_currentSkillTab == SkillTier.Class);
		_tier2SkillContent.gameObject.SetActive(_currentSkillTab == SkillTier.Tier_2);
		
		// some initial condition manipulation for tabs before initiating drag logic
		switch(_currentSkillTab)
		{ // change the class header name depending on which tab is being selected
			case SkillTier.Novice:
				_skillsCell_classHeader.text = GameManager._current._statLogics._emptyClassName + " Skillbook";
				break;
			case SkillTier.Class:
				_skillsCell_classHeader.text = _pStats._class._className + " Skillbook";
				break;
			case SkillTier.Tier_2:
				_skillsCell_classHeader.text = _pStats._class._className + " Skillbook";
				// interactable is false because when you change a class you wipe all the skillstructs... no tier 2 skills
				_skillsCell_subClassTab.interactable = false;
				break;
		}

		Handle_DragSkillIconControl();

	}

	public void Select_SkillTab(int _value)
	{ // cast to a skillTier using int... since it's derived from byte, we can downcast it
		// The byte cast keeps only the low 8 bits, so 258 becomes tier 2.
		_currentSkillTab = (SkillTier)(byte)_value;
		// The random pitch, about 5% below to 6.5% above normal, keeps repeated page flips from
		// sounding identical.
		_aSrc_pageFlip.pitch = Random.Range(0.9471624f, 1.065239f);
		_aSrc_pageFlip.Play();
	}

	void Handle_DragSkillIconControl()
	{ // for drag operations outside the content area of scrollRect and buttonslot highlight on drop...
		
		PlayerCasting _pCast = Player._mainPlayer.GetComponent<PlayerCasting>();

		if(!_isDraggingSkillIcon)
		{ _skillDragIconObject.SetActive(false); }
		else
		{
			_skillDragIconObject.SetActive(true);
			_skillDragIconObject.transform.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

			// While the left button is held, the icon only follows the cursor. Everything below
			// runs on release.
			if(Input.GetMouseButton(0)){return;}

			if(_pCast._isCasting)
			{ // if for whatever reason the player is attempting to attune while casting, cancel the drag
				ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot Attune while Casting");
				_isDraggingSkillIcon = false;
				Init_CommandBuffer(0.35f);
				return;
			}

			// A skill is assigned only when released over a highlighted action slot with no
			// command buffered. Any release ends the drag.
			if(ActionBarManager._current._isHighlightingSlot && !_bufferCommandRequest)
			{
				SkillStruct _newSkillStruct = new SkillStruct
				{ // this is the info that will be passed down the command command
					_skillLibraryIndex = _skillStructDrag._skillLibraryIndex, _loadoutIndex = ActionBarManager._current._currentHighlightedSlotIndex,
					_rank = _skillStructDrag._rank, _isAppliedToLoadout = true
				}; // set local struct to the slot in the loadout now through network command
				_pCast.Cmd_AssignSkillToLoadout(_skillStructDrag._skillLibraryIndex, _newSkillStruct);
				// Restores the target slot's full opacity and its 0.35 scale.
				ActionBarManager._current._actionSlotTransforms[ActionBarManager._current._currentHighlightedSlotIndex].GetComponentInChildren<CanvasGroup>().alpha = 1;
				ActionBarManager._current._actionSlotTransforms[ActionBarManager._current._currentHighlightedSlotIndex].localScale = new Vector2(0.35f, 0.35f);
				_aSrc_setSkill.Play();
				// execute command...
				Init_CommandBuffer(0.35f);
			} _isDraggingSkillIcon = false;	
		}
	}

	public void Set_DragIconInfo(ScriptableSkill _scriptSkill)
	{ // call this method from SkillListDataEntry.cs when player tries to drag an item in the skill cell...
		_skillDragIconSprite.sprite = _scriptSkill._skillIcon;
		_isDraggingSkillIcon = true;
	}

	public void Clear_SkillLoadout()
	{
		if(!Player._mainPlayer){ return; }
		if(Player._mainPlayer._playerZoneType != ZoneType.Safe)
		{ // can clear skills in town only...
			ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot clear Skills Here");
			return;
		}

		if(_bufferCommandRequest) { return; }

		PlayerCasting _pCast = Player._mainPlayer.GetComponent<PlayerCasting>();

        bool _isClear = false;
        // The clear command is sent only if at least one skill is on the loadout.
        for(int i = 0; i < _pCast._playerSkillStructs.Count; i++)
        {
            if(_pCast._playerSkillStructs[i]._isAppliedToLoadout)
            {
                _isClear = true;
                break;
            }
        }

        if(_isClear)
        {
            _pCast.Cmd_ClearSkillLoadout();
            _aSrc_clearSkills.pitch = Random.Range(0.9471624f, 1.065239f);
            _aSrc_clearSkills.Play();
        }
		else{ ErrorPromptTextManager.current.Init_ErrorPrompt("Empty Skill Loadout"); }
		// Applies whether or not anything was cleared, throttling repeat clicks.
		Init_CommandBuffer(0.35f);
	}

	public void Create_SkillListData(SkillLibrarySlot _skillLibSlot, SkillStruct _skillStruct)
	{ // a new method does need to be used here since player can basically have any number of skills depending on class and upgrade tree...
		GameObject _newEntry = Instantiate(_listDataObject_prefab); // initialize a list data from prefab
		SkillListDataEntry _dataEntry = _newEntry.GetComponent<SkillListDataEntry>(); // get its listDataEntry script

		_dataEntry._scriptSkill = _skillLibSlot._scriptSkill;
		_dataEntry._skillTier = _skillLibSlot._skillTier;
		_dataEntry._skillStruct = _skillStruct;
		_listDataEntries.Add(_dataEntry);

		// grab scriptableSkill from skilLibSlot to set an Icon and Description of SkillData Prefab...
		switch(_dataEntry._skillTier)
		{ // first assign grid panel parent according to tier of skill...
			case SkillTier.Novice:
				_newEntry.transform.SetParent(_noviceSkillContent);
				break;
			case SkillTier.Class:
				_newEntry.transform.SetParent(_classSkillContent);
				break;
			case SkillTier.Tier_2:
				_newEntry.transform.SetParent(_tier2SkillContent);
				break;
		}

		// SetParent keeps world transform by default, which can leave a parent-dependent scale, so
		// local scale is reset to one.
		_newEntry.transform.localScale = Vector3.one;
		_newEntry.transform.position = Vector3.zero;
	}
}
