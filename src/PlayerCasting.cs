/*
 * Runs a player's skills: a library built from novice, class and class-tier skill assets, a synced
 * list of per-skill rank and loadout state, six action slots, and timed casts. A client pressing a
 * slot hands off to the skill asset's Init_SkillInput, and Cast_Skill maps a skill back to its
 * slot for Cmd_InitCast. The server counts cast time in Update, then runs the skill, sets
 * cooldowns and tells the owner to run its own copy. Server commands write _syncSkills, and its
 * callback rebuilds _playerSkillStructs and the loadout slots on each peer, so library indices
 * must line up with sync list indices on both sides.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class PlayerCasting : NetworkBehaviour
{
    private Player _player = null;
    private StatusEntity _statusEntity = null;
    private PlayerTargeting _pTargeting = null;
    private PlayerCastEffect _pCastEffect = null;

    [Header("Skill Loadout")]
    public SkillLoadOutSlot[] _skillLoadoutSlots = new SkillLoadOutSlot[6];
    /// <summary>
    /// Per-slot cooldown seconds, indexed like _skillLoadoutSlots; Update counts them down, so they
    /// end at or slightly below zero.
    /// </summary>
    public float[] _skillCoolDowns = new float[6];
    public bool _underGlobalCooldown = false;
    [SerializeField] private float _globalCooldownTime = 0.5f;
    /// <summary>
    /// Reset to _globalCooldownTime on every cast; _underGlobalCooldown is recomputed from it each
    /// frame.
    /// </summary>
    private float _globalCooldownTimer = 0f;

    [Header("Skill Library")]
    [SerializeField] private ScriptableSkill[] _noviceSkills = new ScriptableSkill[0];
    public ScriptableSkill _recallSkill = null;
    public List<SkillLibrarySlot> _skillLibrary = new List<SkillLibrarySlot>();
    /// <summary>
    /// Per-skill rank and loadout state, written by the server commands below; entry i belongs to
    /// _skillLibrary[i].
    /// </summary>
    public readonly SyncList<SkillStruct> _syncSkills = new SyncList<SkillStruct>();
    /// <summary>
    /// A local mirror of _syncSkills kept by OnSkillsUpdated, readable on every peer.
    /// </summary>
    public List<SkillStruct> _playerSkillStructs = new List<SkillStruct>();
    public PlayerCasting_SkillsProfile _playerCastProfile = new PlayerCasting_SkillsProfile();
    private bool _skillMenuBuilt = false;

    [Header("Casting")]
    [SyncVar] public bool _isCasting = false;
    public ScriptableSkill _currentCastSkill = null;
    [SyncVar] public int _currentCastRank = 0;
    public float _castTimer = 0f;
    /// <summary>
    /// The slot of the running cast, kept after the cast ends so later effect RPCs still name it;
    /// it is -1 until the first cast.
    /// </summary>
    private int _castSlot = -1;

    private void Awake()
    {
        _player = GetComponent<Player>();
        _statusEntity = GetComponent<StatusEntity>();
        _pTargeting = GetComponent<PlayerTargeting>();
        // Searched including inactive children, so a hidden cast effect is still found.
        _pCastEffect = GetComponentInChildren<PlayerCastEffect>(true);

        for (int i = 0; i < _skillLoadoutSlots.Length; i++) { _skillLoadoutSlots[i] = new SkillLoadOutSlot(); }
        // Subscribing here keeps _playerSkillStructs and the loadout slots following every change
        // to _syncSkills.
        _syncSkills.Callback += OnSkillsUpdated;
    }

    private void Update()
    {
        // Cooldowns tick on every peer; the owner's copy is also set by Target_SkillBehavior.
        for (int i = 0; i < _skillCoolDowns.Length; i++)
        {
            if (_skillCoolDowns[i] > 0f) { _skillCoolDowns[i] -= Time.deltaTime; }
        }
        if (_globalCooldownTimer > 0f) { _globalCooldownTimer -= Time.deltaTime; }
        _underGlobalCooldown = _globalCooldownTimer > 0f;

        // Acts only on the server, through ServerCallback, and only while a cast is running.
        Server_HandleCast();

        // The action bar's hotkeys select their slots (ActionBarManager only plays their press sound).
        if (isLocalPlayer && !_player._inChat && !(_player._inUI && Cursor.lockState == CursorLockMode.None))
        {
            // Hotkeys are ignored while chatting, or while a UI has freed the cursor; a UI with
            // the cursor still locked lets them through.
            InputControlManager _input = InputControlManager.current;
            KeyCode[] _keys = { _input.actionBar_0, _input.actionBar_1, _input.actionBar_2, _input.actionBar_3, _input.actionBar_4, _input.actionBar_5 };
            for (int i = 0; i < _keys.Length; i++) { if (Input.GetKeyDown(_keys[i])) { Client_SelectSkill(i); } }
        }

        // Builds the skills menu once per library, waiting for a filled library, the in-game state
        // and the tab menu's skills cell; Init_SkillLibrary clears the flag, so a rebuilt library
        // is shown again.
        if (isLocalPlayer && !_skillMenuBuilt && _skillLibrary.Count > 0 && _player._currentGameCondition == GameCondition.In_Game && TabMenu._current && TabMenu._current._skillsCell)
        {
            TabMenu._current._skillsCell.Clear_ListData();
            for (int i = 0; i < _skillLibrary.Count; i++)
            {
                // A library skill with no synced struct yet is listed with only its library index
                // set and loadout index -1.
                SkillStruct _struct = i < _playerSkillStructs.Count ? _playerSkillStructs[i] : new SkillStruct { _skillLibraryIndex = i, _loadoutIndex = -1 };
                TabMenu._current._skillsCell.Create_SkillListData(_skillLibrary[i], _struct);
            }
            _skillMenuBuilt = true;
        }
    }

    #region Skill Library
    // Novice skills, then the class' skills, then the skills of each class tier reached; the index is the SkillStruct's _skillLibraryIndex.
    public void Init_SkillLibrary(ScriptablePlayerRace _race, ScriptablePlayerBaseClass _baseClass, int _classTier)
    {
        _skillLibrary.Clear();
        _skillMenuBuilt = false;

        Add_LibrarySkills(_noviceSkills, SkillTier.Novice);
        // With no class, the library holds only the novice skills.
        if (!_baseClass) { return; }

        Add_LibrarySkills(_baseClass._classSkills, SkillTier.Class);
        // _classTier counts tiers reached, capped by the array length: a tier of 2 adds entries
        // [0] and [1], and 5 with three entries adds all three. Every tier's skills are tagged
        // Tier_2.
        for (int i = 0; _baseClass._playerClassTiers != null && i < _classTier && i < _baseClass._playerClassTiers.Length; i++)
        {
            Add_LibrarySkills(_baseClass._playerClassTiers[i]._classTierSkills, SkillTier.Tier_2);
        }
    }

    void Add_LibrarySkills(ScriptableSkill[] _skills, SkillTier _tier)
    {
        if (_skills == null) { return; }
        for (int i = 0; i < _skills.Length; i++)
        {
            // Null arrays and empty entries are skipped, so later skills shift down and indices
            // stay dense; server and client must skip the same ones to agree.
            if (!_skills[i]) { continue; }
            _skillLibrary.Add(new SkillLibrarySlot { _scriptSkill = _skills[i], _skillTier = _tier, _skillTag = _skills[i]._skillName });
        }
    }

    [TargetRpc]
    public void Target_Client_InitSkillLibrary(string _raceName, string _className, int _classTier)
    {
        // A host skips this and keeps its server-side library; remote clients look the race and
        // class up by name and rebuild.
        if (isServer) { return; }
        Init_SkillLibrary(GameManager._current.LocateRace(_raceName), GameManager._current.LocateClass(_className), _classTier);
    }

    // Mirrors _syncSkills into _playerSkillStructs, the loadout slots and the skills menu.
    void OnSkillsUpdated(SyncList<SkillStruct>.Operation _op, int _index, SkillStruct _oldItem, SkillStruct _newItem)
    {
        // Each list operation is replayed at the same index, so both lists keep the same length
        // and order.
        switch (_op)
        {
            case SyncList<SkillStruct>.Operation.OP_ADD:
            case SyncList<SkillStruct>.Operation.OP_INSERT:
                _playerSkillStructs.Insert(_index, _newItem); break;
            case SyncList<SkillStruct>.Operation.OP_SET:
                _playerSkillStructs[_index] = _newItem; break;
            case SyncList<SkillStruct>.Operation.OP_REMOVEAT:
                _playerSkillStructs.RemoveAt(_index); break;
            case SyncList<SkillStruct>.Operation.OP_CLEAR:
                _playerSkillStructs.Clear(); break;
        }

        // Slots are rebuilt from scratch on every change, so a skill that was moved or removed
        // leaves no stale slot.
        for (int i = 0; i < _skillLoadoutSlots.Length; i++) { _skillLoadoutSlots[i] = new SkillLoadOutSlot(); }
        for (int i = 0; i < _playerSkillStructs.Count; i++)
        {
            SkillStruct _struct = _playerSkillStructs[i];
            if (!_struct._isAppliedToLoadout || _struct._rank <= 0) { continue; }
            // Only ranked, assigned skills with an in-range loadout index and a known library
            // entry fill a slot; if two share an index, the later entry wins.
            if (_struct._loadoutIndex < 0 || _struct._loadoutIndex >= _skillLoadoutSlots.Length || i >= _skillLibrary.Count) { continue; }
            _skillLoadoutSlots[_struct._loadoutIndex] = new SkillLoadOutSlot { _scriptSkill = _skillLibrary[i]._scriptSkill, _skillStruct = _struct };
        }

        // Only OP_SET patches the open menu entries, matched by library index; other operations
        // leave the menu as it was built.
        if (_skillMenuBuilt && _op == SyncList<SkillStruct>.Operation.OP_SET)
        {
            List<ListDataEntry> _entries = TabMenu._current._skillsCell._listDataEntries;
            for (int i = 0; i < _entries.Count; i++)
            {
                SkillListDataEntry _entry = (SkillListDataEntry)_entries[i];
                if (_entry._skillStruct._skillLibraryIndex == _index) { _entry._skillStruct = _newItem; }
            }
        }
    }

    public void Apply_ToSkillProfile()
    {
        // ToArray gives the profile its own snapshot of the current mirror.
        _playerCastProfile._skillStructs = _playerSkillStructs.ToArray();
    }

    [Command]
    public void Cmd_AssignSkillToLoadout(int _libraryIndex, SkillStruct _skillStruct)
    {
        // Rejects out-of-range indices and any change made mid-cast.
        if (_libraryIndex < 0 || _libraryIndex >= _syncSkills.Count) { return; }
        if (_skillStruct._loadoutIndex < 0 || _skillStruct._loadoutIndex >= _skillLoadoutSlots.Length) { return; }
        if (_isCasting) { return; }

        SkillStruct _current = _syncSkills[_libraryIndex];
        // A skill with no rank cannot be slotted.
        if (_current._rank <= 0) { return; }

        // Whatever held that action slot leaves it.
        for (int i = 0; i < _syncSkills.Count; i++)
        {
            SkillStruct _other = _syncSkills[i];
            if (i == _libraryIndex || !_other._isAppliedToLoadout || _other._loadoutIndex != _skillStruct._loadoutIndex) { continue; }
            _other._isAppliedToLoadout = false;
            _other._loadoutIndex = -1;
            // Each struct is copied out, changed and written back by index, which sends an OP_SET
            // to clients.
            _syncSkills[i] = _other;
        }

        // Only the loadout index comes from the client's struct; the rank and other fields stay
        // the server's.
        _current._skillLibraryIndex = _libraryIndex;
        _current._loadoutIndex = _skillStruct._loadoutIndex;
        _current._isAppliedToLoadout = true;
        _syncSkills[_libraryIndex] = _current;
    }

    // A skill point raises a skill's rank, once the player's level meets that rank's requirement.
    [Command]
    public void Cmd_RankUpSkill(int _libraryIndex)
    {
        PlayerStats _pStats = GetComponent<PlayerStats>();
        // Needs a skill point and an index valid in both the sync list and the library.
        if (_libraryIndex < 0 || _libraryIndex >= _syncSkills.Count || _libraryIndex >= _skillLibrary.Count || _pStats._currentSkillPoints <= 0) { return; }

        SkillStruct _struct = _syncSkills[_libraryIndex];
        ScriptableSkill _skill = _skillLibrary[_libraryIndex]._scriptSkill;
        // _rank doubles as the index of the next rank: a skill at rank 1 checks _skillRanks[1]'s
        // level requirement, and one whose rank equals the array length is maxed.
        if (_struct._rank >= _skill._skillRanks.Length || _pStats._currentLevel < _skill._skillRanks[_struct._rank]._levelRequirement) { return; }

        _struct._rank++;
        _syncSkills[_libraryIndex] = _struct;
        // The point is spent only after the new rank is written.
        _pStats._currentSkillPoints--;
    }

    [Command]
    public void Cmd_ClearSkillLoadout()
    {
        // Loadouts clear only in a safe zone, and never mid-cast.
        if (_player._playerZoneType != ZoneType.Safe || _isCasting) { return; }

        for (int i = 0; i < _syncSkills.Count; i++)
        {
            SkillStruct _struct = _syncSkills[i];
            if (!_struct._isAppliedToLoadout) { continue; }
            _struct._isAppliedToLoadout = false;
            _struct._loadoutIndex = -1;
            _syncSkills[i] = _struct;
        }
    }
    #endregion

    #region Casting
    // Action bar slot pressed: checks, then the skill's own input checks, which call Cast_Skill.
    public void Client_SelectSkill(int _slot)
    {
        if (!isLocalPlayer) { return; }
        if (_slot < 0 || _slot >= _skillLoadoutSlots.Length) { return; }

        SkillLoadOutSlot _loadoutSlot = _skillLoadoutSlots[_slot];
        if (!_loadoutSlot._scriptSkill || _loadoutSlot._skillStruct._rank <= 0) { return; }
        // These mirror the server's checks in Cmd_InitCast, plus the global cooldown, which
        // Cmd_InitCast does not test.
        if (_isCasting || _underGlobalCooldown || _skillCoolDowns[_slot] > 0f) { return; }
        if (_player._currentPlayerAction != PlayerAction.Idle || _player._currentPlayerCondition != PlayerCondition.Active) { return; }

        // A skill that needs a target waits for one to be picked.
        if (_loadoutSlot._scriptSkill._skillTargetType != SkillTargetType.NoTargetNeeded && _pTargeting._syncSelectedEntity == null)
        {
            // Targeting receives the slot number, and nothing is cast from here.
            _pTargeting.Init_TargetSelection(_slot);
            return;
        }

        // Ranks are 1-based in SkillStruct but 0-based in _skillRanks, hence the minus one: rank 1
        // uses _skillRanks[0].
        _loadoutSlot._scriptSkill.Init_SkillInput(_statusEntity, _loadoutSlot._skillStruct._rank - 1);
    }

    public void Cast_Skill(ScriptableSkill _skill)
    {
        // Finds the first slot holding this skill; a skill that is not on the bar sends nothing.
        for (int i = 0; i < _skillLoadoutSlots.Length; i++)
        {
            if (_skillLoadoutSlots[i]._scriptSkill != _skill) { continue; }
            Cmd_InitCast(i);
            return;
        }
    }

    [Command]
    void Cmd_InitCast(int _slot)
    {
        // The server repeats the client's checks against its own loadout slots.
        if (_slot < 0 || _slot >= _skillLoadoutSlots.Length) { return; }

        SkillLoadOutSlot _loadoutSlot = _skillLoadoutSlots[_slot];
        if (!_loadoutSlot._scriptSkill || _loadoutSlot._skillStruct._rank <= 0) { return; }
        if (_isCasting || _skillCoolDowns[_slot] > 0f) { return; }
        if (_player._currentPlayerAction != PlayerAction.Idle || _player._currentPlayerCondition != PlayerCondition.Active) { return; }

        _currentCastSkill = _loadoutSlot._scriptSkill;
        // Stored 0-based for _skillRanks lookups.
        _currentCastRank = _loadoutSlot._skillStruct._rank - 1;
        _castSlot = _slot;
        _castTimer = 0f;
        _isCasting = true;
        // Marking the player as Casting blocks any other cast until this one finishes or is
        // interrupted.
        _player._currentPlayerAction = PlayerAction.Casting;

        // Effect 0 starts the channel effect on every client.
        Rpc_CastEffect(_slot, 0);
    }

    [ServerCallback]
    void Server_HandleCast()
    {
        if (!_isCasting) { return; }

        // A player who is no longer Active, or a cast that lost its skill, is interrupted instead
        // of finishing.
        if (_player._currentPlayerCondition != PlayerCondition.Active || !_currentCastSkill)
        {
            Server_InterruptCast();
            return;
        }

        _castTimer += Time.deltaTime;
        // A 1.5 s cast time at 60 fps finishes around the 90th frame; a cast time of zero finishes
        // on the first server frame.
        if (_castTimer < _currentCastSkill._skillRanks[_currentCastRank]._castTime) { return; }

        // Copied before the state is cleared, because clearing nulls _currentCastSkill.
        ScriptableSkill _skill = _currentCastSkill;
        int _rank = _currentCastRank;

        _isCasting = false;
        _castTimer = 0f;
        _player._currentPlayerAction = PlayerAction.Idle;
        _currentCastSkill = null;
        // Cooldowns are set before the behavior runs.
        Apply_Cooldowns(_castSlot, _skill._skillRanks[_rank]._coolDown);

        _skill.Init_SkillBehavior(_statusEntity, _rank);
        // The server ran the behavior above; the owner now runs its own copy with the same slot
        // and rank.
        Target_SkillBehavior(_castSlot, _rank);
        Rpc_CastEffect(_castSlot, 1);
    }

    void Apply_Cooldowns(int _slot, float _coolDown)
    {
        _skillCoolDowns[_slot] = _coolDown;
        _globalCooldownTimer = _globalCooldownTime;
        _underGlobalCooldown = true;
    }

    // The owning client's own run of the skill's behavior (the host's ran on the server).
    [TargetRpc]
    void Target_SkillBehavior(int _slot, int _rank)
    {
        // On a host the client is the server, which already applied cooldowns and ran the
        // behavior, so it returns here to avoid a second run.
        if (isServer) { return; }
        // The skill is looked up in the client's own slots, so this relies on the client's loadout
        // matching the server's.
        ScriptableSkill _skill = _skillLoadoutSlots[_slot]._scriptSkill;
        if (!_skill) { return; }
        Apply_Cooldowns(_slot, _skill._skillRanks[_rank]._coolDown);
        _skill.Init_SkillBehavior(_statusEntity, _rank);
    }

    [ServerCallback]
    public void Server_InterruptCast()
    {
        // Does nothing when no cast is running, so callers need not check first.
        if (!_isCasting) { return; }

        _isCasting = false;
        _castTimer = 0f;
        _currentCastSkill = null;
        // The action returns to Idle only if it is still Casting, so an action set meanwhile is
        // kept.
        if (_player._currentPlayerAction == PlayerAction.Casting) { _player._currentPlayerAction = PlayerAction.Idle; }

        Rpc_CastEffect(_castSlot, 2);
    }

    // 0: channel, 1: cast, 2: interrupted.
    [ClientRpc]
    void Rpc_CastEffect(int _slot, int _effect)
    {
        // A client without a cast effect child ignores all three effects.
        if (!_pCastEffect) { return; }
        switch (_effect)
        {
            // The channel effect reads the skill from the client's own slot at that index.
            case 0: _pCastEffect.Play_ChannelEffect(_skillLoadoutSlots[_slot]._scriptSkill); break;
            case 1: _pCastEffect.Play_CastEffect(); break;
            case 2: _pCastEffect.Stop_ChannelEffect(); _pCastEffect.Play_InterruptEffect(); break;
        }
    }
    #endregion
}
