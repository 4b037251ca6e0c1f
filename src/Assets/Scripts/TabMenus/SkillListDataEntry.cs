/*
 * List entry for one skill in the tab menu. It copies the skill's name and icon into its UI each
 * frame, shows the skill tooltip while hovered, starts a drag toward an action bar on a left
 * press, and asks the server to rank the skill up through the local player's PlayerCasting.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SkillListDataEntry : ListDataEntry, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
{
    [Header("Skill Cell ListData")]
    public ScriptableSkill _scriptSkill;
    public SkillTier _skillTier;
    public SkillStruct _skillStruct;
    [SerializeField] private Image _skillIcon = null;

    private void Update()
    {
        // Until a skill is assigned, the text and icon keep whatever they already show.
        if (!_scriptSkill) { return; }
        if (_dataNameText) { _dataNameText.text = _scriptSkill._skillName; }
        if (_skillIcon) { _skillIcon.sprite = _scriptSkill._skillIcon; }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _isHighlighted = true;
        // The tooltip is filled before it is enabled, so it opens with this skill's data.
        ToolTipManager._current.Apply_SkillDataToolTip(_scriptSkill, _skillStruct);
        ToolTipManager._current._skillToolTip.Enable_ToolTip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _isHighlighted = false;
        ToolTipManager._current._skillToolTip.Disable_ToolTip();
    }

    // The entry's rank-up button: spends a skill point on this skill.
    public void Init_RankUpSkill()
    {
        // With no local player yet there is no object to send the command from.
        if (!Player._mainPlayer) { return; }
        // Only the library index goes to the server, which does the rank-up there.
        Player._mainPlayer.GetComponent<PlayerCasting>().Cmd_RankUpSkill(_skillStruct._skillLibraryIndex);
    }

    // Picks the skill up to drag it onto an action bar slot.
    public void OnPointerDown(PointerEventData eventData)
    {
        // Right and middle presses do not start a drag.
        if (eventData.button != PointerEventData.InputButton.Left) { return; }
        // The skills cell holds the struct being dragged, and its drag icon is set from this
        // entry's skill.
        TabMenu._current._skillsCell._skillStructDrag = _skillStruct;
        TabMenu._current._skillsCell.Set_DragIconInfo(_scriptSkill);
    }
}
