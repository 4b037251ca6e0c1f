/*
 * Builds the character-stats tab of the in-game menu and runs its pending attribute-point
 * allocation. Each Handle_CellUpdate reads the main player's stat, visual, movement and status
 * components and rewrites every label. Current stats are coloured against base stats, and in apply
 * mode the projected gains are appended. Project_PhantomAttributeStats fills _projectionStatStruct
 * from the held values on the attribute entries, and Apply_AttributePoints sends those values
 * through PlayerStats and leaves apply mode. The fields _globalApplyingAttributePoints,
 * _projectionStatStruct and _phantomAtbPoints carry the pending allocation between calls, and
 * Apply_StatsMenuData decides when that allocation is kept, shown or thrown away.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class StatsMenuCell : TabMenuCell
{
    [Header("Stats Cell")]
    [SerializeField] Text _statsCell_attributePointCounter = null;
    /// <summary>
    /// Apply_StatsMenuData sets this from _globalApplyingAttributePoints on every update, so it can
    /// only be clicked while an allocation is pending.
    /// </summary>
    [SerializeField] Button _statsCell_applyAttributePointsButton = null;
    [SerializeField] Text _statsCell_nicknameTag = null;
    [SerializeField] Text _statsCell_raceTag = null;
    [SerializeField] Text _statsCell_levelCounter = null;
    [SerializeField] Text _statsCell_baseClassTag = null;
    [SerializeField] Text _statsCell_experience = null;
    [SerializeField] Text _statsCell_maxHealthCounter = null;
    [SerializeField] Text _statsCell_maxManaCounter = null;
    [SerializeField] Text _statsCell_maxStaminaCounter = null;
    [SerializeField] Text _statsCell_attackCounter = null;
    [SerializeField] Text _statsCell_magicPowerCounter = null;
    [SerializeField] Text _statsCell_critCounter = null;
    [SerializeField] Text _statsCell_magicCritCounter = null;
    [SerializeField] Text _statsCell_defenseCounter = null;
    [SerializeField] Text _statsCell_magicDefenseCounter = null;
    [SerializeField] Text _statsCell_evasionCounter = null;
    [SerializeField] Text _statsCell_movementSpeedCounter = null;
    /// <summary>
    /// True while the entries hold attribute values that have not been sent yet.
    /// Apply_StatsMenuData sets and clears it, and it switches both the projection text and the
    /// point counter.
    /// </summary>
    public bool _globalApplyingAttributePoints = false;
    /// <summary>
    /// Stats as they would be with the held attribute values. Project_PhantomAttributeStats
    /// rebuilds it, and it is reset when a pending allocation is cancelled.
    /// </summary>
    public StatStruct _projectionStatStruct = new StatStruct();
    /// <summary>
    /// Points left after the pending allocation. Whenever apply mode is off, it is set back to the
    /// player's real attribute-point count.
    /// </summary>
    public int _phantomAtbPoints = 0;

    /// <summary>
    /// Every refresh rebuilds all text from the live components, so no label keeps anything from
    /// the previous update.
    /// </summary>
    public override void Handle_CellUpdate()
    {
        Apply_StatsCellData();
    }

    /// <summary>
    /// _statTag must match one of the exact, case-sensitive tags below. An unknown tag leaves only
    /// the bold "Base Stat:" prefix and an unclosed italic tag. Values come from _baseStatStruct,
    /// before any boosts.
    /// </summary>
    public void ToolTip_DisplayBaseStat(string _statTag)
    {
        PlayerStats _pStats = _mainPlayer.GetComponent<PlayerStats>();

        // The tooltip is cleared before the new text is built.
        ToolTipManager._current.Apply_GenericToolTip(string.Empty);

        // Each branch closes the italic tag after the number and adds a readable label. Rates are
        // stored as fractions: a critical rate of 0.055 shows as "5.50%" because of the ×100 and
        // "N2".
        string _toolTipString = "<b>Base Stat:</b> <i>";

        //Max Health
        if(_statTag == "MaxHp"){ _toolTipString += string.Format("{0}</i> (Max Health)", _pStats._baseStatStruct._maxHealth); }
        //Max Mana
        if(_statTag == "MaxMp") { _toolTipString += string.Format("{0}</i> (Max Mana)", _pStats._baseStatStruct._maxMana); }
        //Max Stamina
        if(_statTag == "MaxStam") { _toolTipString += string.Format("{0}</i> (Max Stamina)", _pStats._baseStatStruct._maxStamina); }
        //Attack Power
        if(_statTag == "AttackPow") { _toolTipString += string.Format("{0}</i> (Attack Power)", _pStats._baseStatStruct._attack); }
        //Magic Power
        if(_statTag == "MagicPow") { _toolTipString += string.Format("{0}</i> (Magic Power)", _pStats._baseStatStruct._magicPower); }
        //Defense
        if(_statTag == "Defense") { _toolTipString += string.Format("{0}</i> (Defense)", _pStats._baseStatStruct._defense); }
        //Magic Defense
        if(_statTag == "MagicDef") { _toolTipString += string.Format("{0}</i> (Magic Defense)", _pStats._baseStatStruct._magicDefense); }
        //Critical Rate
        if(_statTag == "Crit") { _toolTipString += (_pStats._baseStatStruct._criticalRate * 100f).ToString("N2") + "%</i> (Critical %)"; }
        //Magic Critical Rate
        if(_statTag == "MagicCrit") { _toolTipString += (_pStats._baseStatStruct._magicCriticalRate * 100f).ToString("N2") + "%</i> (Magic Critical %)"; }
        //Evasion
        if(_statTag == "Evasion") { _toolTipString += (_pStats._baseStatStruct._evasion * 100f).ToString("N2") + "%</i> (Evasion %)"; }

        // The anchor is set before the text is applied and the tooltip enabled, and the offset is
        // fixed whatever the stat.
        ToolTipManager._current._genericToolTip.Set_TooltipAnchorPos(new Vector2(-135, 0f));
        ToolTipManager._current.Apply_GenericToolTip(_toolTipString);
        ToolTipManager._current._genericToolTip.Enable_ToolTip();
    }
    public void Disable_Tooltip()
    {
        ToolTipManager._current._genericToolTip.Disable_ToolTip();
    }

    /// <summary>
    /// _statStruct here is the same value as _pStats._statStruct. Core status is applied before the
    /// menu data, so this refresh's projection text depends on the apply-mode flag as
    /// Apply_StatsMenuData left it on the previous update.
    /// </summary>
    public void Apply_StatsCellData()
    {
        PlayerStats _pStats = _mainPlayer.GetComponent<PlayerStats>();
        PlayerVisual _pVisual = _mainPlayer.GetComponent<PlayerVisual>();
        PlayerMove _pMove = _mainPlayer.GetComponent<PlayerMove>();
        StatusEntity _statusEntity = _mainPlayer.GetComponent<StatusEntity>();
        StatStruct _statStruct = _pStats._statStruct;

        Apply_CoreStatusData(_pStats, _pVisual, _statusEntity, _statStruct, _pMove);
        Apply_StatsMenuData(_pStats, _statStruct, _statusEntity, _pMove);
    }
    /// <summary>
    /// A null nickname, race tag or class name is shown as an empty label rather than left stale.
    /// </summary>
    void Apply_CoreStatusData(PlayerStats _pStats, PlayerVisual _pVisual, StatusEntity _statusEntity, StatStruct _statStruct, PlayerMove _pMove)
    {
        _statsCell_nicknameTag.text = _mainPlayer._nickname != null ? _mainPlayer._nickname : "";
        _statsCell_levelCounter.text = $"{_pStats._currentLevel}";
        _statsCell_raceTag.text = _pVisual._playerAppearanceStruct._setRaceTag != null ? _pVisual._playerAppearanceStruct._setRaceTag : "";

        // At or above _maxMainLevel the experience label shows "MAX" instead of "current /
        // _experience".
        if(_pStats._currentLevel >= GameManager._current._statLogics._maxMainLevel)
        {
            _statsCell_experience.text = "MAX";
        }
        else
        {
            _statsCell_experience.text = $"{_pStats._currentExp} / {_pStats._statStruct._experience}";
        }

        // This uses Unity's object truth test, so a missing or destroyed class falls back to the
        // configured empty-class name.
        if (_pStats._class)
        {
            _statsCell_baseClassTag.text = _pStats._class._className != null ? _pStats._class._className : "";
        }
        else
        {
            _statsCell_baseClassTag.text = GameManager._current._statLogics._emptyClassName != null ? GameManager._current._statLogics._emptyClassName : "";
        }

        // Apply_StatsBoost runs in both branches because it resets each label. The projection only
        // appends to it, so it has to come second.
        if(_globalApplyingAttributePoints)
        {
            Apply_StatsBoost(_pStats, _statusEntity, _statStruct, _pMove);
            Apply_ProjectionStatsBoost(_statStruct);
        }
        else
        {
            Apply_StatsBoost(_pStats, _statusEntity, _statStruct, _pMove);
        }
    }

    /// <summary>
    /// For each stat, exactly one of the three comparisons against the base value is true. That one
    /// assigns the opening colour tag, which also clears the old text, and the value and closing
    /// tag are appended after it. For example, max health 120 against base 100 with 80 current
    /// gives "&lt;color=#5fd7ff&gt;80 / 120&lt;/color&gt;". Below base uses red, and equal uses
    /// white.
    /// </summary>
    void Apply_StatsBoost(PlayerStats _pStats, StatusEntity _statusEntity, StatStruct _statStruct, PlayerMove _pMove)
    {
        string _greenColor = "#5fd7ff";
        string _redColor = "red";
        string _normalColor = "white";

        if (_pStats._statStruct._maxHealth > _pStats._baseStatStruct._maxHealth)
        {
            _statsCell_maxHealthCounter.text = $"<color={_greenColor}>";
        }
        if (_pStats._statStruct._maxHealth < _pStats._baseStatStruct._maxHealth)
        {
            _statsCell_maxHealthCounter.text = $"<color={_redColor}>";
        }
        if (_pStats._statStruct._maxHealth == _pStats._baseStatStruct._maxHealth)
        {
            _statsCell_maxHealthCounter.text = $"<color={_normalColor}>";
        }
        // Health, mana and stamina show current over maximum, with the current value read from
        // StatusEntity. The other stats show a single value.
        _statsCell_maxHealthCounter.text += $"{_statusEntity._currentHealth} / {_statStruct._maxHealth}";
        _statsCell_maxHealthCounter.text += $"</color>";

        if (_pStats._statStruct._maxMana > _pStats._baseStatStruct._maxMana)
        {
            _statsCell_maxManaCounter.text = $"<color={_greenColor}>";
        }
        if (_pStats._statStruct._maxMana < _pStats._baseStatStruct._maxMana)
        {
            _statsCell_maxManaCounter.text = $"<color={_redColor}>";
        }
        if (_pStats._statStruct._maxMana == _pStats._baseStatStruct._maxMana)
        {
            _statsCell_maxManaCounter.text = $"<color={_normalColor}>";
        }
        _statsCell_maxManaCounter.text += $"{_statusEntity._currentMana} / {_statStruct._maxMana}";
        _statsCell_maxManaCounter.text += $"</color>";

        if (_pStats._statStruct._maxStamina > _pStats._baseStatStruct._maxStamina)
        {
            _statsCell_maxStaminaCounter.text = $"<color={_greenColor}>";
        }
        if (_pStats._statStruct._maxStamina < _pStats._baseStatStruct._maxStamina)
        {
            _statsCell_maxStaminaCounter.text = $"<color={_redColor}>";
        }
        if (_pStats._statStruct._maxStamina == _pStats._baseStatStruct._maxStamina)
        {
            _statsCell_maxStaminaCounter.text = $"<color={_normalColor}>";
        }
        _statsCell_maxStaminaCounter.text += $"{_statusEntity._currentStamina} / {_statStruct._maxStamina}";
        _statsCell_maxStaminaCounter.text += $"</color>";

        if (_pStats._statStruct._attack > _pStats._baseStatStruct._attack)
        {
            _statsCell_attackCounter.text = $"<color={_greenColor}>";
        }
        if (_pStats._statStruct._attack < _pStats._baseStatStruct._attack)
        {
            _statsCell_attackCounter.text = $"<color={_redColor}>";
        }
        if (_pStats._statStruct._attack == _pStats._baseStatStruct._attack)
        {
            _statsCell_attackCounter.text = $"<color={_normalColor}>";
        }
        _statsCell_attackCounter.text += $"{_statStruct._attack}";
        _statsCell_attackCounter.text += $"</color>";

        if (_pStats._statStruct._magicPower > _pStats._baseStatStruct._magicPower)
        {
            _statsCell_magicPowerCounter.text = $"<color={_greenColor}>";
        }
        if (_pStats._statStruct._magicPower < _pStats._baseStatStruct._magicPower)
        {
            _statsCell_magicPowerCounter.text = $"<color={_redColor}>";
        }
        if (_pStats._statStruct._magicPower == _pStats._baseStatStruct._magicPower)
        {
            _statsCell_magicPowerCounter.text = $"<color={_normalColor}>";
        }
        _statsCell_magicPowerCounter.text += $"{_statStruct._magicPower}";
        _statsCell_magicPowerCounter.text += $"</color>";

        if (_pStats._statStruct._defense > _pStats._baseStatStruct._defense)
        {
            _statsCell_defenseCounter.text = $"<color={_greenColor}>";
        }
        if (_pStats._statStruct._defense < _pStats._baseStatStruct._defense)
        {
            _statsCell_defenseCounter.text = $"<color={_redColor}>";
        }
        if (_pStats._statStruct._defense == _pStats._baseStatStruct._defense)
        {
            _statsCell_defenseCounter.text = $"<color={_normalColor}>";
        }
        _statsCell_defenseCounter.text += $"{_statStruct._defense}";
        _statsCell_defenseCounter.text += $"</color>";

        if (_pStats._statStruct._magicDefense > _pStats._baseStatStruct._magicDefense)
        {
            _statsCell_magicDefenseCounter.text = $"<color={_greenColor}>";
        }
        if (_pStats._statStruct._magicDefense < _pStats._baseStatStruct._magicDefense)
        {
            _statsCell_magicDefenseCounter.text = $"<color={_redColor}>";
        }
        if (_pStats._statStruct._magicDefense == _pStats._baseStatStruct._magicDefense)
        {
            _statsCell_magicDefenseCounter.text = $"<color={_normalColor}>";
        }
        _statsCell_magicDefenseCounter.text += $"{_statStruct._magicDefense}";
        _statsCell_magicDefenseCounter.text += $"</color>";

        // Movement speed is shown as a percentage of the configured base speed and is never
        // coloured. For example, _movSpeed 6 with a base of 5 gives "120.0%".
        float _movSpeed = _pMove._movSpeed / GameManager._current._statLogics._baseMoveSpeed * 100f;
        _statsCell_movementSpeedCounter.text = _movSpeed.ToString("F1") +"%";

        if (_pStats._statStruct._evasion > _pStats._baseStatStruct._evasion)
        {
            _statsCell_evasionCounter.text = $"<color={_greenColor}>";
        }
        if (_pStats._statStruct._evasion < _pStats._baseStatStruct._evasion)
        {
            _statsCell_evasionCounter.text = $"<color={_redColor}>";
        }
        if (_pStats._statStruct._evasion == _pStats._baseStatStruct._evasion)
        {
            _statsCell_evasionCounter.text = $"<color={_normalColor}>";
        }
        // Evasion and both critical rates are fractions, so they are scaled by 100 and shown with
        // two decimals.
        _statsCell_evasionCounter.text += (_statStruct._evasion * 100f).ToString("N2") + "%";
        _statsCell_evasionCounter.text += $"</color>";

        if (_pStats._statStruct._criticalRate > _pStats._baseStatStruct._criticalRate)
        {
            _statsCell_critCounter.text = $"<color={_greenColor}>";
        }
        if (_pStats._statStruct._criticalRate < _pStats._baseStatStruct._criticalRate)
        {
            _statsCell_critCounter.text = $"<color={_redColor}>";
        }
        if (_pStats._statStruct._criticalRate == _pStats._baseStatStruct._criticalRate)
        {
            _statsCell_critCounter.text = $"<color={_normalColor}>";
        }
        _statsCell_critCounter.text += (_statStruct._criticalRate * 100f).ToString("N2") + "%";
        _statsCell_critCounter.text += $"</color>";

        if (_pStats._statStruct._magicCriticalRate > _pStats._baseStatStruct._magicCriticalRate)
        {
            _statsCell_magicCritCounter.text = $"<color={_greenColor}>";
        }
        if (_pStats._statStruct._magicCriticalRate < _pStats._baseStatStruct._magicCriticalRate)
        {
            _statsCell_magicCritCounter.text = $"<color={_redColor}>";
        }
        if (_pStats._statStruct._magicCriticalRate == _pStats._baseStatStruct._magicCriticalRate)
        {
            _statsCell_magicCritCounter.text = $"<color={_normalColor}>";
        }
        _statsCell_magicCritCounter.text += (_statStruct._magicCriticalRate * 100f).ToString("N2") + "%";
        _statsCell_magicCritCounter.text += $"</color>";
    }

    /// <summary>
    /// Appends lime text only where the projection is strictly higher than the current stat.
    /// Integer stats show the gain, so a projected attack of 25 against 20 gives " +(5)". The three
    /// rate stats show the projected percentage itself in parentheses, not the difference.
    /// </summary>
    void Apply_ProjectionStatsBoost(StatStruct _statStruct)
    {
        // Does nothing outside apply mode.
        if (!_globalApplyingAttributePoints) return;

        if (_projectionStatStruct._maxHealth > _statStruct._maxHealth)
        {
            _statsCell_maxHealthCounter.text += $" <color=lime>+({_projectionStatStruct._maxHealth - _statStruct._maxHealth})</color>";
        }
        if (_projectionStatStruct._maxMana > _statStruct._maxMana)
        {
            _statsCell_maxManaCounter.text += $" <color=lime>+({_projectionStatStruct._maxMana - _statStruct._maxMana})</color>";
        }
        if (_projectionStatStruct._maxStamina > _statStruct._maxStamina)
        {
            _statsCell_maxStaminaCounter.text += $" <color=lime>+({_projectionStatStruct._maxStamina - _statStruct._maxStamina})</color>";
        }
        if (_projectionStatStruct._attack > _statStruct._attack)
        {
            _statsCell_attackCounter.text += $" <color=lime>+({_projectionStatStruct._attack - _statStruct._attack})</color>";
        }
        if (_projectionStatStruct._criticalRate > _statStruct._criticalRate)
        {
            _statsCell_critCounter.text += $" <color=lime>({(_projectionStatStruct._criticalRate * 100f).ToString("N2")}%)</color>";
        }
        if (_projectionStatStruct._magicPower > _statStruct._magicPower)
        {
            _statsCell_magicPowerCounter.text += $" <color=lime>+({_projectionStatStruct._magicPower - _statStruct._magicPower})</color>";
        }
        if (_projectionStatStruct._magicCriticalRate > _statStruct._magicCriticalRate)
        {
            _statsCell_magicCritCounter.text += $" <color=lime>({(_projectionStatStruct._magicCriticalRate * 100f).ToString("N2")}%)</color>";
        }
        if (_projectionStatStruct._defense > _statStruct._defense)
        {
            _statsCell_defenseCounter.text += $" <color=lime>+({_projectionStatStruct._defense - _statStruct._defense})</color>";
        }
        if (_projectionStatStruct._magicDefense > _statStruct._magicDefense)
        {
            _statsCell_magicDefenseCounter.text += $" <color=lime>+({_projectionStatStruct._magicDefense - _statStruct._magicDefense})</color>";
        }
        if (_projectionStatStruct._evasion > _statStruct._evasion)
        {
            _statsCell_evasionCounter.text += $" <color=lime>({(_projectionStatStruct._evasion * 100f).ToString("N2")}%)</color>";
        }

    }

    /// <summary>
    /// Rebuilds the projection from scratch on each call, and only for the local player. Attribute
    /// i in _statAttributes is paired with entry i in _listDataEntries, so the entries must be
    /// created in the same order and be at least as many as the attributes.
    /// </summary>
    public void Project_PhantomAttributeStats()
    {
        PlayerStats _pStats = Player._mainPlayer.GetComponent<PlayerStats>();

        if (!_pStats.isLocalPlayer) return;

        // A fresh struct means that values from an earlier projection are not carried over.
        _projectionStatStruct = new StatStruct();

        for (int i = 0; i < GameManager._current._statLogics._statAttributes.Length; i++)
        {
            AttributeListDataEntry _atbListData = (AttributeListDataEntry)_listDataEntries[i];
            ScriptableStatAttribute _statAttribute = GameManager._current._statLogics._statAttributes[i];

            // Each attribute adds its effect for the held value, not the committed value, into the
            // projection.
            _statAttribute.Project_AttributeCalculation(_pStats, _atbListData._heldAttributeValue, _projectionStatStruct);
        }

        // Race base stats are applied after the attributes, and equipment after them, which
        // matches how the shown stats include both.
        _pStats.Apply_RaceBaseStatStruct(_projectionStatStruct);
        _pStats.Apply_EquipmentStats(_projectionStatStruct);
    }

    /// <summary>
    /// Commits the pending allocation. Returns at once when there is no main player, so the flags
    /// stay set in that case.
    /// </summary>
    public void Apply_AttributePoints()
    {
        if (!Player._mainPlayer) return;

        PlayerStats _pStats = Player._mainPlayer.GetComponent<PlayerStats>();
        // The two arrays are built in entry order, with one slot per list entry, and are passed
        // together.
        int[] _heldAtbValueList = new int[_listDataEntries.Count];
        int[] _atbPutInValueList = new int[_listDataEntries.Count];

        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            AttributeListDataEntry _atbListData = (AttributeListDataEntry)_listDataEntries[i];
            _heldAtbValueList[i] = _atbListData._heldAttributeValue;
            _atbPutInValueList[i] = _atbListData._pointsPutIn;

            // The apply animation plays only on entries whose held value is above the player's
            // committed value for that attribute ID.
            if(_atbListData._heldAttributeValue > _pStats._playerAttributes[_atbListData._dataID]._attributeValue)
            {
                _atbListData._attributeAnimator.SetTrigger("_applyAttribute");
            }

            // Clearing every entry's flag here keeps Apply_StatsMenuData from turning apply mode
            // back on in the next update.
            _atbListData._isApplyingAttributePoints = false;
        }

        // Both arrays are passed to PlayerStats.Cmd_ApplyAttributePoints before apply mode is
        // cleared locally.
        _pStats.Cmd_ApplyAttributePoints(_heldAtbValueList, _atbPutInValueList);
        _globalApplyingAttributePoints = false;
    }

    /// <summary>
    /// Keeps the apply-mode flag consistent and fills in the attribute-point counter. The steps run
    /// in order, and later steps can override earlier ones within the same call.
    /// </summary>
    void Apply_StatsMenuData(PlayerStats _pStats, StatStruct _statStruct, StatusEntity _statusEntity, PlayerMove _pMove)
    {
        // A negative phantom count is clamped to zero.
        if (_phantomAtbPoints <= 0)
        {
            _phantomAtbPoints = 0;
        }

        // Closing the tab menu while an allocation is pending cancels it. Every entry's flag and
        // points put in are cleared, the projection is reset and apply mode ends.
        if(!TabMenu._current._isOpen && _globalApplyingAttributePoints)
        {
            for (int i = 0; i < _listDataEntries.Count; i++)
            {
                AttributeListDataEntry _atbListData = (AttributeListDataEntry)_listDataEntries[i];

                _atbListData._isApplyingAttributePoints = false;
                _atbListData._pointsPutIn = 0;
            }
            _projectionStatStruct = new StatStruct();
            _globalApplyingAttributePoints = false;
        }

        // This is set before the checks below, so the button shows the flag as it was at this
        // point and can lag the final flag by one update.
        _statsCell_applyAttributePointsButton.interactable = _globalApplyingAttributePoints;
        // If the phantom count still equals the real count, nothing has been spent, so apply mode
        // is cleared.
        if(_phantomAtbPoints == _pStats._currentAttributePoints)
        {
            _globalApplyingAttributePoints = false;
        }

        // Any entry that is still flagged turns apply mode back on, even right after the check
        // above cleared it.
        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            AttributeListDataEntry _atbListData = (AttributeListDataEntry)_listDataEntries[i];

            if(_atbListData._isApplyingAttributePoints && !_globalApplyingAttributePoints)
            {
                _globalApplyingAttributePoints = true;
                break;
            }
        }

        // In apply mode the counter shows the remaining phantom points. Otherwise it shows the
        // real count and resyncs the phantom count to it, so the next allocation starts from the
        // true total.
        if(_globalApplyingAttributePoints)
        {
            _statsCell_attributePointCounter.text = $"{_phantomAtbPoints}";
        }
        else
        {
            _statsCell_attributePointCounter.text = $"{_pStats._currentAttributePoints}";
            _phantomAtbPoints = _pStats._currentAttributePoints;
        }
    }

    /// <summary>
    /// Each call adds one attribute entry at the end of _listDataEntries, and the order of calls
    /// decides which stat attribute each entry is paired with.
    /// </summary>
    public void Create_StatListData(AttributeStruct _attributeStruct)
    {
        GameObject _dataObject = Instantiate(_listDataObject_prefab);
        _dataObject.transform.SetParent(_cell_ScrollViewContent);
        _dataObject.transform.localScale = Vector3.one;
        // Scale and position are reset after parenting so that the new row sits correctly inside
        // the scroll content.
        _dataObject.transform.position = Vector3.zero;

        AttributeListDataEntry _atbListData = _dataObject.GetComponent<AttributeListDataEntry>();

        // _dataID is used later to look up the player's committed value for this attribute.
        _atbListData._dataID = _attributeStruct._attributeID;
        _listDataEntries.Add(_atbListData);
    }

}
