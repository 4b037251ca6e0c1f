/*
 * Holds a player's level, experience, attribute and skill points, class, and derived combat stats,
 * and keeps them in step between server and clients through Mirror SyncVars and a SyncList. A
 * client spends attribute points through Cmd_ApplyAttributePoints, which writes into
 * _syncAttributes. The list callback mirrors that into _playerAttributes and, on the server, runs
 * Apply_StatCalculations. That method adds attribute results, race, equipment and bonus stats into
 * the synced _statStruct. Experience enters through GainExp, is scaled by level difference, and
 * can trigger OnLevelUp, which grants points and recalculates. On the local player, hooks refresh
 * the tab menu's stats projection while points are being applied.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Mirror;
using TMPro;

public partial class PlayerStats : NetworkBehaviour
{
    /// <summary>
    /// Cached in Awake from the same GameObject; every later method assumes these references are
    /// present.
    /// </summary>
    Player _player;
    PlayerVisual _pVisual;
    PlayerSound _pSound;
    PlayerCombat _pCombat;
    PlayerEquipment _pEquipment;
    ChatBehaviour _cB;
    StatusEntity _playerStatus;

    //Stats manipulation
    [Header("Player Stats Parameters")]
    [SyncVar] public int _currentLevel;
    /// <summary>
    /// Experience within the current level only: GainExp subtracts the level's requirement on
    /// level-up, so the remainder carries over.
    /// </summary>
    [SyncVar] public int _currentExp;

    /// <summary>
    /// Final stats including equipment and bonuses, assigned only at the end of
    /// Apply_StatCalculations; clients react through OnStatStructChange.
    /// </summary>
    [SyncVar(hook = nameof(OnStatStructChange))] public StatStruct _statStruct;
    /// <summary>
    /// Only its max health, max mana, attack, magic power and defense fields are added in
    /// Apply_StatCalculations.
    /// </summary>
    [SyncVar] public StatStruct _bonusStatStruct;
    /// <summary>
    /// Attribute, experience-curve and race stats, taken before equipment and bonuses are added.
    /// </summary>
    public StatStruct _baseStatStruct;
    /// <summary>
    /// Working value for Apply_StatCalculations; the race and equipment helpers write their results
    /// back into it.
    /// </summary>
    [HideInInspector] public StatStruct _newStatStruct;

    //Player Class
    [Header("Player Class")]
    [SyncVar(hook = nameof(OnSyncClassChange))] public string _syncClass = string.Empty;
    /// <summary>
    /// Set from _syncClass by OnSyncClassChange and stays null until a non-empty name is located.
    /// </summary>
    public ScriptablePlayerBaseClass _class = null;

    [Header("Points")]
    [SyncVar] public int _currentSkillPoints;
    [SyncVar(hook = nameof(OnAttributePointChange))] public int _currentAttributePoints;


    [Header("Attributes")]
    public List<AttributeStruct> _playerAttributes = new List<AttributeStruct>();
    /// <summary>
    /// Index i matches _statAttributes[i] in the stat logics, because Init_AttributeListing and
    /// Cmd_ApplyAttributePoints both assign by that index.
    /// </summary>
    public readonly SyncList<AttributeStruct> _syncAttributes = new SyncList<AttributeStruct>();

    [Header("Player Stats Profile")]
    public PlayerStats_Profile _playerStatsProfile;

    /// <summary>
    /// While the local stats cell is in apply mode, the change is added to its phantom points; for
    /// example, a server change from 5 to 3 adds -2.
    /// </summary>
    void OnAttributePointChange(int oldValue, int newValue)
    {
        if (isLocalPlayer)
        {
            if (TabMenu._current._statsCell._globalApplyingAttributePoints)
            {
                TabMenu._current._statsCell._phantomAtbPoints += (newValue - oldValue);
            }
        }
    }

    /// <summary>
    /// An empty name returns at once, so the default value never clears _class, and an unknown name
    /// leaves the current class in place. The chat notice goes only to the local player and only
    /// when it is not buffering.
    /// </summary>
    void OnSyncClassChange(string _oldString, string _newString)
    {
        if (_newString == string.Empty)
        { return; }

        ScriptablePlayerBaseClass _playerClass = GameManager._current.LocateClass(_newString);
        if (_playerClass)
        {
            if (isLocalPlayer)
            {
                if (!_player._bufferingStatus)
                {
                    _cB.Init_GameLogicMessage("You are now a " + _playerClass._className + ".");
                }
            }

            _class = _playerClass;
        }
    }                                                                                                                                                                                 

    /// <summary>
    /// When new stats arrive while the local player is applying points, the stats cell re-projects
    /// its phantom values against them.
    /// </summary>
    void OnStatStructChange(StatStruct oldValue, StatStruct newValue)
    {
        if (isLocalPlayer)
        {
            if (TabMenu._current._statsCell._globalApplyingAttributePoints)
            {
                TabMenu._current._statsCell.Project_PhantomAttributeStats();
            }
        }
    }

    void Awake()
    {
        _player = GetComponent<Player>();
        _pVisual = GetComponent<PlayerVisual>();
        _pSound = GetComponent<PlayerSound>();
        _pCombat = GetComponent<PlayerCombat>();
        _cB = GetComponent<ChatBehaviour>();
        _playerStatus = GetComponent<StatusEntity>();
        _pEquipment = GetComponent<PlayerEquipment>();
    }

    /// <summary>
    /// Subscribes first and then replays every entry already in the list, so _playerAttributes and
    /// the menu rows are built even when the list was filled before Start.
    /// </summary>
    void Start()
    {
        _syncAttributes.Callback += OnAttributesUpdated;

        for(int i = 0; i < _syncAttributes.Count; i++)
        {
            OnAttributesUpdated(0, i, new AttributeStruct(), _syncAttributes[i]);
        }
    }

    /// <summary>
    /// Rebuilds _playerAttributes from the whole synced list on any change. Menu rows are created
    /// only for indexes past the current row count, so with 2 rows and 5 attributes it adds rows
    /// for entries 2, 3 and 4. The server recalculates only on a set operation and only once the
    /// list covers every stat attribute, because Apply_StatCalculations indexes _playerAttributes
    /// for each one.
    /// </summary>
    void OnAttributesUpdated(SyncList<AttributeStruct>.Operation _op, int _index, AttributeStruct _oldItem, AttributeStruct _newItem)
    {
        _playerAttributes.Clear();
        for (int i = 0; i < _syncAttributes.Count; i++) { _playerAttributes.Add(_syncAttributes[i]); }

        if (isLocalPlayer && TabMenu._current && TabMenu._current._statsCell)
        {
            StatsMenuCell _statsCell = TabMenu._current._statsCell;
            for (int i = _statsCell._listDataEntries.Count; i < _playerAttributes.Count; i++) { _statsCell.Create_StatListData(_playerAttributes[i]); }
        }

        if (isServer && _op == SyncList<AttributeStruct>.Operation.OP_SET && _playerAttributes.Count >= GameManager._current._statLogics._statAttributes.Length)
        { Apply_StatCalculations(); }
    }
    
    void Update()
    {
        // Runs on every instance; the call below carries ServerCallback, so it does nothing on
        // clients.
        if(_player._bufferingStatus) { _pVisual._levelupEffect.gameObject.SetActive(false); }

        Server_HandleRuntimeStats();
    }

    /// <summary>
    /// On the server, F7 forces a level-up and F8 sets the class name to "Mystic". Each frame the
    /// point pools are capped at level times the per-level amount, for example level 4 with 2 per
    /// level gives a cap of 8. Experience and both pools are then raised to 0 if negative.
    /// </summary>
    [ServerCallback]
    void Server_HandleRuntimeStats()
    {
        if (Input.GetKeyDown(KeyCode.F7)) { OnLevelUp(); }
        if (Input.GetKeyDown(KeyCode.F8)) { _syncClass = "Mystic"; }

        int _attribPointsThisLevel = GameManager._current._statLogics._attributePointsEachLevel;
        int _skillPointsThisLevel = GameManager._current._statLogics._skillPointsEachLevel;

        if (_currentAttributePoints > _currentLevel * _attribPointsThisLevel) 
        { _currentAttributePoints = _currentLevel * _attribPointsThisLevel; }

        if (_currentSkillPoints > _currentLevel * _skillPointsThisLevel)
        { _currentSkillPoints = _currentLevel * _skillPointsThisLevel; }

        if (_currentExp < 0)
        {  _currentExp = 0; }
        if (_currentAttributePoints < 0)
        {  _currentAttributePoints = 0; }
        if (_currentSkillPoints < 0)
        {  _currentSkillPoints = 0; }
    }

    /// <summary>
    /// The arrays are parallel, and index i is attribute i. Each requested value must equal the
    /// current value plus the points spent on it, and the running total may not exceed the
    /// available pool. For example, with 5 points, current values {3,3} and spent {2,1}, the values
    /// must be {5,4}. Any failed check returns before anything is written.
    /// </summary>
    [Command]
    public void Cmd_ApplyAttributePoints(int[] _attributeValues, int[] _pointsSpent)
    {
        if (_currentAttributePoints <= 0)
        { return; }

        if (_attributeValues == null || _pointsSpent == null)
        { return; }

        if (_attributeValues.Length > _pointsSpent.Length
            || _attributeValues.Length > GameManager._current._statLogics._statAttributes.Length
            || _attributeValues.Length > _syncAttributes.Count)
        { return; }

        // The first pass only validates the whole request, so a bad entry late in the arrays
        // leaves every attribute unchanged.
        int _totalPointsSpent = 0;
        for (int i = 0; i < _attributeValues.Length; i++)
        {
            if (_pointsSpent[i] < 0 || _pointsSpent[i] > _currentAttributePoints - _totalPointsSpent)
            { return; }

            if (_attributeValues[i] != _syncAttributes[i]._attributeValue + _pointsSpent[i])
            { return; }

            _totalPointsSpent += _pointsSpent[i];
        }

        // Each write to _syncAttributes raises a set operation, and on the server that reaches
        // Apply_StatCalculations through OnAttributesUpdated. Entries with zero points spent are
        // still rewritten.
        for (int i = 0; i < _attributeValues.Length; i++)
        {
            // Once the pool reaches zero, the remaining entries are not rewritten.
            if (_currentAttributePoints <= 0)
            { return; }

            ScriptableStatAttribute _statAttribute = GameManager._current._statLogics._statAttributes[i];
            AttributeStruct _syncAttribute = new AttributeStruct { _attributeName = _statAttribute._attributeName, _attributeID = i, _attributeValue = _attributeValues[i] };
            _syncAttributes[i] = _syncAttribute;
            _currentAttributePoints -= _pointsSpent[i];
        }
    }

    /// <summary>
    /// Appends one entry per stat attribute, each starting at value 3, without clearing the list
    /// first.
    /// </summary>
    [ServerCallback]
    public void Init_AttributeListing()
    {
        for (int i = 0; i < GameManager._current._statLogics._statAttributes.Length; i++)
        {
            AttributeStruct _syncAttribute = new AttributeStruct { _attributeName = GameManager._current._statLogics._statAttributes[i]._attributeName, _attributeID = i, _attributeValue = 3 };
            _syncAttributes.Add(_syncAttribute);
        }
    }

    /// <summary>
    /// Does nothing at max level. Otherwise the gain is scaled by how far the passed level is below
    /// or above the current level. At most one level-up happens per call: with a requirement of
    /// 100, 90 current experience and a gain of 30, experience becomes 120, then 20, and the level
    /// rises once.
    /// </summary>
    [ServerCallback]
    public void GainExp(int _expGain, int _passedLevel)
    {
        BoostExpArgument _argument;
        _argument._playerStats = this;
        _argument._passedLevel = _passedLevel;
        _argument._expGain = _expGain;

        string _logMessage = string.Empty;
        if (_currentLevel >= GameManager._current._statLogics._maxMainLevel)
        { return; }

        if (_argument._passedLevel < _currentLevel)
        {
            Lower_GainCalculation(ref _argument);
        }

        if (_argument._passedLevel > _currentLevel)
        {
            Greater_GainCalculation(ref _argument);
        }

        _currentExp += _argument._expGain;

        // A scaled gain of zero adds nothing, shows no floating text and sends no log line.
        if (_argument._expGain > 0)
        {
            _logMessage = string.Format("Gained experience. (+{0})", _argument._expGain);
            Target_DisplayExpFloatText(_argument._expGain);
        }

        if (_logMessage != string.Empty)
        {
            _cB.Target_GameLogicMessage(_logMessage);
        }

        // _statStruct._experience is the requirement for the current level, set by the last
        // Apply_StatCalculations.
        if (_currentExp >= _statStruct._experience)
        {
            _currentExp -= _statStruct._experience;
            OnLevelUp();
        }
    }

    /// <summary>
    /// Attribute points are granted every level, and skill points only when the new level is even.
    /// If the level was 0, it becomes 1 here and Apply_StatCalculations then zeroes both pools,
    /// which removes the points just granted. Stats are recalculated before Replenish_All and again
    /// at the end.
    /// </summary>
    [ServerCallback]
    public void OnLevelUp()
    {
        if(_currentLevel == GameManager._current._statLogics._maxMainLevel)
        { return; }

        _currentLevel++;

        int _attribPointsThisLevel = GameManager._current._statLogics._attributePointsEachLevel;
        int _skillPointsThisLevel = GameManager._current._statLogics._skillPointsEachLevel;

        _currentAttributePoints += _attribPointsThisLevel;
        if (_currentLevel % 2 == 0)
        { _currentSkillPoints += _skillPointsThisLevel; }

        Apply_StatCalculations();
        _playerStatus.Replenish_All();

        _cB.Target_GameLogicMessage(string.Format("<color=yellow><b>You are now level {0}!</b></color>", _currentLevel));
        _cB.Target_GameLogicMessage(string.Format("Obtained Attribute Points. (+{0})", _attribPointsThisLevel));
        if (_currentLevel % 2 == 0) _cB.Target_GameLogicMessage(string.Format("Obtained Skill Points. (+{0})", _skillPointsThisLevel));
        HostConsole._current.New_LogMessage(string.Format("{0} leveled up to {1}.", _player._nickname, _currentLevel));

        Rpc_LevelUpEffect();
        Apply_StatCalculations();
    }

    /// <summary>
    /// Skipped while the player is buffering. The LerpScale child's x scale is set to 0 before the
    /// effect plays.
    /// </summary>
    [ClientRpc]
    void Rpc_LevelUpEffect()
    {
        if (_player._bufferingStatus)
        { return; }

        _pVisual._levelupEffect.gameObject.SetActive(true);
        _pVisual._levelupEffect.GetComponentInChildren<LerpScale>().gameObject.transform.localScale = new Vector3 (0f, 1f, 1f);
        _pVisual._levelupEffect.Play();
    }

    /// <summary>
    /// Runs only on the owning client and shows the experience gain as floating text above this
    /// player.
    /// </summary>
    [TargetRpc]
    void Target_DisplayExpFloatText(int _value)
    {
        FloatingValue _floatEffect = GameManager._current.Spawn_FloatingText(_value, GetComponent<NetworkIdentity>(), FloatTextColor.Exp, 2.85f, 3.5f);
        _floatEffect._returnToPoolTime = 2.45f;
        _floatEffect._displayTimer = 0.95f;
    }

    /// <summary>
    /// Order: attribute calculations, the experience requirement, race stats, a base snapshot,
    /// equipment, a subset of bonus fields, then publishing to the synced _statStruct and saving
    /// the profile. _playerAttributes must have at least as many entries as _statAttributes, or the
    /// indexing below fails.
    /// </summary>
    [ServerCallback]
    public void Apply_StatCalculations()
    {
        GameManager _gameManager = GameManager._current;
        StatLogics _statLogics = _gameManager._statLogics;

        _newStatStruct = new StatStruct();
        _baseStatStruct = new StatStruct();

        // The level is raised to at least 1, and level 1 always has empty point pools.
        if (_currentLevel <= 0) { _currentLevel = 1; }
        if (_currentLevel == 1) { _currentSkillPoints = 0; _currentAttributePoints = 0; }

        for (int i = 0; i < _statLogics._statAttributes.Length; i++)
        {
            ScriptableStatAttribute _attribute = _statLogics._statAttributes[i];

            _attribute.Apply_AttributeCalculation(this, _playerAttributes[i]._attributeValue, _newStatStruct);
        }

        // The curve value at the current level is truncated, so 152.7 becomes 152.
        _newStatStruct._experience = (int)GameManager._current._statLogics._experienceCurve.Evaluate (_currentLevel);

        // The helpers store their result in _newStatStruct, and the next step reads from there.
        Apply_RaceBaseStatStruct(_newStatStruct);
        _baseStatStruct = _newStatStruct;

        Apply_EquipmentStats(_newStatStruct);
        // The bonus's stamina, magic defense, critical rates and evasion are not added.
        _newStatStruct._maxHealth += _bonusStatStruct._maxHealth; _newStatStruct._maxMana += _bonusStatStruct._maxMana; _newStatStruct._attack += _bonusStatStruct._attack;
        _newStatStruct._magicPower += _bonusStatStruct._magicPower; _newStatStruct._defense += _bonusStatStruct._defense;
        // Assigning the SyncVar sends the new stats to clients, where OnStatStructChange runs.
        _statStruct = _newStatStruct;

        _player.Target_SaveProfile();
    }

    /// <summary>
    /// Returns with the stats unchanged when there is no race model or no race asset. Otherwise it
    /// adds the race's ten stat fields and stores the sum in _newStatStruct and, for the local
    /// player, in the stats cell projection.
    /// </summary>
    public void Apply_RaceBaseStatStruct(StatStruct _statStruct)
    {
        ScriptablePlayerRace _scriptRace;
        if (_pVisual._playerRaceModel)
        {
            _scriptRace = _pVisual._playerRaceModel._scriptablePlayerRace;
        }
        else { return; }

        if (!_scriptRace) { return; }

        StatStruct _raceStatStruct = _scriptRace._raceStatStruct;

        _statStruct._maxHealth += _raceStatStruct._maxHealth;
        _statStruct._maxMana += _raceStatStruct._maxMana;
        _statStruct._maxStamina += _raceStatStruct._maxStamina;

        _statStruct._attack += _raceStatStruct._attack;
        _statStruct._magicPower += _raceStatStruct._magicPower;
        _statStruct._defense += _raceStatStruct._defense;
        _statStruct._magicDefense += _raceStatStruct._magicDefense;

        _statStruct._criticalRate += _raceStatStruct._criticalRate;
        _statStruct._magicCriticalRate += _raceStatStruct._magicCriticalRate;
        _statStruct._evasion += _raceStatStruct._evasion;
        _newStatStruct = _statStruct;

        if (isLocalPlayer)
        { TabMenu._current._statsCell._projectionStatStruct = _statStruct; }
    }

    /// <summary>
    /// Empty slots are skipped. With the alternate weapon in use, the "Weapon" slot is left out;
    /// otherwise the "Alt Weapon" slot is left out. Every other tag always counts. The total is
    /// written back to _newStatStruct and, for the local player, to the menu projection.
    /// </summary>
    public void Apply_EquipmentStats(StatStruct _statStruct)
    {
        Equip_ComputationArgument _compArgument;
        _compArgument._statStruct = _statStruct;

        //Iterate through all equipped items
        for (int i = 0; i < _pEquipment._equips.Length; i++)
        {
            if (_pEquipment._equips[i]._scriptableEquip)    //If equip slot contains something
            {
                //Skip the weapon that is not currently wielded
                if(_pCombat._isUsingAltWeapon)
                {
                    if (_pEquipment._equips[i]._equipTag != "Weapon")
                    {
                        Equipment_ComputationMethod(_pEquipment._equips[i]._heldItem, _pEquipment._equips[i]._scriptableEquip, ref _compArgument);
                    } 
                }
                else
                {
                    if (_pEquipment._equips[i]._equipTag != "Alt Weapon")
                    {
                        Equipment_ComputationMethod(_pEquipment._equips[i]._heldItem, _pEquipment._equips[i]._scriptableEquip, ref _compArgument);
                    }
                }
            }
        }

        _newStatStruct = _compArgument._statStruct;

        if (isLocalPlayer)
        { TabMenu._current._statsCell._projectionStatStruct = _compArgument._statStruct; }
    }

    /// <summary>
    /// Starts from the item's own stats. When the modifier index is 0 or more and the equipment has
    /// modifier slots, it adds the modifier's stats times equipment level times modifier
    /// percentage. Integer fields are truncated: attack 5 at level 3 with 0.5 gives 7.5, which adds
    /// 7. The three float fields are added without truncation.
    /// </summary>
    static void Equipment_ComputationMethod(ItemData _Idata, ScriptableEquipment _scriptEquip, ref Equip_ComputationArgument a)
    {
        StatStruct _equipStatStruct = _Idata._statStruct;
        if (_Idata._modifierIndex > -1)
        {
            if (_scriptEquip._equipModifierSlots != null)
            {
                ScriptableEquipModifier _equipModifier = _scriptEquip._equipModifierSlots[_Idata._modifierIndex]._equipModifier;

                _equipStatStruct._maxHealth += (int)(_equipModifier._modifierStatStruct._maxHealth * (_scriptEquip._equipmentLevel * _equipModifier._modifierPercentage));
                _equipStatStruct._maxMana += (int)(_equipModifier._modifierStatStruct._maxMana * (_scriptEquip._equipmentLevel * _equipModifier._modifierPercentage));
                _equipStatStruct._maxStamina += (int)(_equipModifier._modifierStatStruct._maxStamina * (_scriptEquip._equipmentLevel * _equipModifier._modifierPercentage));
                _equipStatStruct._attack += (int)(_equipModifier._modifierStatStruct._attack * (_scriptEquip._equipmentLevel * _equipModifier._modifierPercentage));
                _equipStatStruct._magicPower += (int)(_equipModifier._modifierStatStruct._magicPower * (_scriptEquip._equipmentLevel * _equipModifier._modifierPercentage));
                _equipStatStruct._defense += (int)(_equipModifier._modifierStatStruct._defense * (_scriptEquip._equipmentLevel * _equipModifier._modifierPercentage));
                _equipStatStruct._magicDefense += (int)(_equipModifier._modifierStatStruct._magicDefense * (_scriptEquip._equipmentLevel * _equipModifier._modifierPercentage));

                _equipStatStruct._criticalRate += _equipModifier._modifierStatStruct._criticalRate * (_scriptEquip._equipmentLevel * _equipModifier._modifierPercentage);
                _equipStatStruct._magicCriticalRate += _equipModifier._modifierStatStruct._magicCriticalRate * (_scriptEquip._equipmentLevel * _equipModifier._modifierPercentage);
                _equipStatStruct._evasion += _equipModifier._modifierStatStruct._evasion * (_scriptEquip._equipmentLevel * _equipModifier._modifierPercentage);
            }
        }
        
        a._statStruct._maxHealth += _equipStatStruct._maxHealth;
        a._statStruct._maxMana += _equipStatStruct._maxMana;
        a._statStruct._maxStamina += _equipStatStruct._maxStamina;

        a._statStruct._attack += _equipStatStruct._attack;
        a._statStruct._magicPower += _equipStatStruct._magicPower;
        a._statStruct._defense += _equipStatStruct._defense;
        a._statStruct._magicDefense += _equipStatStruct._magicDefense;

        a._statStruct._criticalRate += _equipStatStruct._criticalRate;
        a._statStruct._magicCriticalRate += _equipStatStruct._magicCriticalRate;
        a._statStruct._evasion += _equipStatStruct._evasion;
    }

    /// <summary>
    /// Returns when no profile data manager exists. The class tier is read back from the current
    /// character file, so it is kept rather than taken from this component.
    /// </summary>
    public void Apply_ToStatProfile()
    {
        if(!ProfileDataManager._current) { return; }

        _playerStatsProfile._currentLevel = _currentLevel;
        _playerStatsProfile._currentExp = _currentExp;
        _playerStatsProfile._classID = _syncClass;
        _playerStatsProfile._skillPoints = _currentSkillPoints;
        _playerStatsProfile._attributePoints = _currentAttributePoints;
        _playerStatsProfile._classTier = ProfileDataManager._current._characterFile._statsProfile._classTier;

        _playerStatsProfile._attributes = _playerAttributes.ToArray();

        ProfileDataManager._current._characterFile._statsProfile = _playerStatsProfile;
    }

    /// <summary>
    /// Reached only when the passed level is lower, so the difference is at least 1 and the 0.3
    /// default is overwritten. A difference of 1 keeps 98%, 2 keeps 65%, 3 keeps 48%, 4 keeps 35%,
    /// and 5 or more gives nothing. For example, 100 experience at a difference of 3 becomes 48.
    /// </summary>
    void Lower_GainCalculation(ref BoostExpArgument a)
    {
        int _levelDiff = _currentLevel - a._passedLevel;
        float _percentage = 0.3f;
        if (_levelDiff >= 1) { _percentage = 0.98f; }
        if (_levelDiff >= 2) { _percentage = 0.65f; }
        if (_levelDiff >= 3) { _percentage = 0.48f; }
        if (_levelDiff >= 4) { _percentage = 0.35f; }

        int _exp = (int)(a._expGain * _percentage);

        if (_levelDiff >= 5)
        { _exp = 0; }

        a._expGain = _exp;
    }

    /// <summary>
    /// A difference of 1 gives 102%, 2 to 4 give 135%, and 5 or more gives 145%. Above 5, the
    /// result is capped at 35% of the current requirement: a gain of 100 at a difference of 6 with
    /// a requirement of 200 becomes 145, clamped to 70.
    /// </summary>
    void Greater_GainCalculation(ref BoostExpArgument a)
    {
        int _levelDiff = a._passedLevel - _currentLevel;
        int _exp = 0;
        if (_levelDiff >= 1) { _exp = (int)(a._expGain * 1.02f); }
        if (_levelDiff >= 2) { _exp = (int)(a._expGain * 1.35f); }
        if (_levelDiff >= 5) { _exp = (int)(a._expGain * 1.45f); }

        if (_levelDiff > 5)
        {
            a._expGain = (int)Mathf.Clamp (_exp, 0, (0.35f * _statStruct._experience)); //Clamp to 35% experience limit
        }
        else
        {
            a._expGain = _exp;
        }
    }

    /// <summary>
    /// Passed by ref, so the gain helpers overwrite _expGain in place and GainExp reads the scaled
    /// value.
    /// </summary>
    struct BoostExpArgument
    {
        public PlayerStats _playerStats;
        public int _passedLevel;
        public int _expGain;
    }

    /// <summary>
    /// Wraps the running total so Equipment_ComputationMethod can add into it through ref across
    /// slots.
    /// </summary>
    struct Equip_ComputationArgument
    {
        public StatStruct _statStruct;
    }
}
