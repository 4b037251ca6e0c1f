/*
 * Drives one attribute row in the stats menu. Each frame it refreshes the row's name, icon and
 * value from the main player's attributes and the game's stat definitions, and sets whether the
 * add and remove buttons are interactable. Added points are taken from the stats cell's phantom
 * point pool and removed points are given back to it. Until the row leaves applying mode, the
 * pending total is shown in place of the stored value. While the left mouse button stays down,
 * each button call reschedules itself every 0.25 seconds, and Update cancels the repeat once the
 * button is released.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttributeListDataEntry : ListDataEntry
{
    [Header("Stats Cell ListData")]
    [SerializeField] private Image _attributeIcon = null;
    [SerializeField] private Text _attributeValueText = null;
    public Button _attributeButton_singlePoint;
    public Button _attributeButton_removePoint;
    public Animator _attributeAnimator = null;

    private GameManager _gm;
    private PlayerStats _pStats;
    /// <summary>
    /// Set while pending points exist; switches the display from the player's stored value to
    /// _heldAttributeValue.
    /// </summary>
    public bool _isApplyingAttributePoints = false;
    /// <summary>
    /// Pending value shown while applying; reset to the stored attribute value on every frame spent
    /// outside applying mode.
    /// </summary>
    public int _heldAttributeValue = 0;
    public int _pointsPutIn = 0;

    private ScriptableStatAttribute _scriptableAttribute;
    [SerializeField] private Vector2 _tooltipAnchorPos = Vector2.zero;

    private void Update() => Handle_AttributeData();
    private void Handle_AttributeData()
    {
        if (!GameManager._current) { return; }
        if (!Player._mainPlayer) { return; }
        if (_pStats == null) { _pStats = Player._mainPlayer.GetComponent<PlayerStats>(); }
        // The row stays blank until the player's attribute at this index has a name.
        if (_pStats._playerAttributes[_dataID]._attributeName == string.Empty) { return; }
        _gm = GameManager._current;
        _dataNameText.text = _gm._statLogics._statAttributes[_dataID]._attributeName;
        _attributeIcon.sprite = _gm._statLogics._statAttributes[_dataID]._attributeIcon;

        if (!_isApplyingAttributePoints)
        {
            _attributeButton_singlePoint.interactable = TabMenu._current._statsCell._phantomAtbPoints >= 1;
            _attributeButton_removePoint.interactable = false;
            _attributeValueText.text = string.Format("{0}", _pStats._playerAttributes[_dataID]._attributeValue);
            _heldAttributeValue = _pStats._playerAttributes[_dataID]._attributeValue;
            _attributeValueText.color = Color.white;
            _pointsPutIn = 0;
        }
        else
        {
            _attributeValueText.text = string.Format("{0}", _heldAttributeValue);
            if (_pointsPutIn > 0) { _attributeValueText.color = Color.green; }
            _attributeButton_singlePoint.interactable = TabMenu._current._statsCell._phantomAtbPoints > 0;
            _attributeButton_removePoint.interactable = _pointsPutIn > 0;
        }

        // Releasing the left button ends the repeat chains scheduled by the add and remove
        // methods.
        if (!Input.GetKey(KeyCode.Mouse0))
        {
            if (IsInvoking("Init_ApplyAttributePoint")) { CancelInvoke("Init_ApplyAttributePoint"); }
        }

        if (!Input.GetKey(KeyCode.Mouse0))
        {
            if (IsInvoking("Init_RemoveAttributePoint")) { CancelInvoke("Init_RemoveAttributePoint"); }
        }
    }

    /// <summary>
    /// Example: with 3 phantom points and a stored value of 5, one call leaves a held value of 6, 1
    /// point put in and 2 phantom points. Holding the button repeats this every 0.25 seconds until
    /// the pool reaches 0.
    /// </summary>
    public void Init_ApplyAttributePoint()
    {
        if (!(TabMenu._current._statsCell._phantomAtbPoints > 0)) { return; }

        _isApplyingAttributePoints = true;
        _heldAttributeValue++;
        _pointsPutIn++;
        TabMenu._current._statsCell._phantomAtbPoints--;
        TabMenu._current._statsCell.Project_PhantomAttributeStats();
        // Schedules the next repeat only when none is pending, so one hold produces a single chain
        // of calls.
        if (Input.GetKey(KeyCode.Mouse0) && !IsInvoking("Init_ApplyAttributePoint")) { Invoke("Init_ApplyAttributePoint", 0.25F); }
    }

    public void Init_RemoveAttributePoint()
    {
        PlayerStats pS = Player._mainPlayer.GetComponent<PlayerStats>();
        if (!_isApplyingAttributePoints) { return; }
        if (!(pS._currentAttributePoints > 0)) { return; }
        // With nothing left to take back, leaves applying mode so Update shows the stored value
        // again.
        if (!(_pointsPutIn > 0)) { _isApplyingAttributePoints = false; return; }
        _heldAttributeValue--;
        _pointsPutIn--;
        TabMenu._current._statsCell._phantomAtbPoints++;
        TabMenu._current._statsCell.Project_PhantomAttributeStats();
        // Returning the last pending point drops the row back to showing the player's stored
        // value.
        if (_pointsPutIn == 0) { _isApplyingAttributePoints = false; }
        if (Input.GetKey(KeyCode.Mouse0) && !IsInvoking("Init_RemoveAttributePoint")) { Invoke("Init_RemoveAttributePoint", 0.25F); }
    }

    /// <summary>
    /// Relies on _pStats having been set by Update. Finds the stat definition whose name matches
    /// the player's attribute at this index, then shows its descriptor in the generic tooltip at
    /// this row's anchor position.
    /// </summary>
    public void Init_TooltipInfo()
    {
        for (int i = 0; i < GameManager._current._statLogics._statAttributes.Length; i++)
        {
            if (_pStats._playerAttributes[_dataID]._attributeName == GameManager._current._statLogics._statAttributes[i]._attributeName)
            {
                _scriptableAttribute = GameManager._current._statLogics._statAttributes[i];
                break;
            }
        }

        ToolTipManager._current.Apply_GenericToolTip(_scriptableAttribute._attributeDescriptor ?? "");
        ToolTipManager._current._genericToolTip.Set_TooltipAnchorPos(_tooltipAnchorPos);
        ToolTipManager._current._genericToolTip.Enable_ToolTip();
    }

    public void Disable_TooltipInfo()
    {
        ToolTipManager._current._genericToolTip.Disable_ToolTip();
    }
}
