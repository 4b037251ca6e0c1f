/*
 * Tracks the health, mana and stamina of a networked entity that is either a Player or a Creep.
 * The server applies damage, healing, clamping and regeneration, and clients draw the name tag,
 * health bar, stamina wheel and floating numbers. Each Update runs the server-side stat pass,
 * ticks conditions, refreshes the UI, then prunes finished floating-number slots. Conditions
 * travel as a synced list of names, and a hook keeps a local list of ConditionData at the same
 * indices, so conditions are added and removed through _syncConditions on the server. Damage
 * enters through TakeDamage on the server, branches into creep or player handling, then rolls the
 * attack's conditions and drops those that cancel on hit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public partial class StatusEntity : NetworkBehaviour, ITakeDamage
{
	/// <summary>
	/// Set in Awake when the object has a Player component and left null otherwise, so the rest of
	/// the class uses it as the "is a player" test.
	/// </summary>
	[HideInInspector]
	public Player _isPlayer;
	/// <summary>
	/// Set in Awake when the object has a Creep component; the creep branches throughout the class
	/// test it the same way.
	/// </summary>
	[HideInInspector]
	public Creep _isCreep;
	/// <summary>
	/// Only assigned for players, and the player paths read it without a null check, so they rely
	/// on Awake having found a PlayerStats next to the Player.
	/// </summary>
	PlayerStats _pStats = null;

	/// <summary>
	/// Server-written health; on clients the hook drives creep spawn, hurt and death visuals. It
	/// may go below zero, because Subtract_health and the damage paths do not clamp at zero.
	/// </summary>
	[Header("Status Entity Params")]
	[SyncVar(hook = nameof(OnHealthChange))]
	public int _currentHealth;
	/// <summary>
	/// Server-written mana; its hook has an empty body.
	/// </summary>
	[SyncVar(hook = nameof(OnManaChange))]
	public int _currentMana;
	/// <summary>
	/// Synced stamina with no hook; the stamina wheel reads it every frame on the local player.
	/// </summary>
	[SyncVar]
	public int _currentStamina;
	/// <summary>
	/// Seconds counted toward the next +1 mana once regen has started; it resets to zero after each
	/// point.
	/// </summary>
	float _currentManaRegenRate;
	/// <summary>
	/// Seconds counted toward the next +1 stamina, handled the same way as the mana timer.
	/// </summary>
	float _currentStamRegenRate;
	/// <summary>
	/// Seconds waited since mana last changed through Change_Mana; regen starts only when this
	/// reaches the game's _timeBeforeManaRegen.
	/// </summary>
	float _regenManaBuffer;
	/// <summary>
	/// Stamina counterpart of the mana buffer. Blocking and Change_Stamina reset it to zero, and
	/// the stamina wheel tints red only while it is negative.
	/// </summary>
	float _regenStamBuffer;

	/// <summary>
	/// Runs on clients when _currentHealth changes, and only does anything for creeps.
	/// </summary>
	private void OnHealthChange(int oldValue, int newValue)
	{
		if (_isCreep)
		{
			RenderModify _rM = _isCreep.GetComponent<RenderModify>();

			// Reaching max health while the render scale is not refreshing replays the spawn-in
			// effect.
			if (newValue >= _isCreep._statStruct._maxHealth && !_rM._RefreshScale)
			{
				_isCreep.Client_SpawnInEffect();
			}

			if (newValue < oldValue)
			{
				// A host is excluded because on the server the hurt and death calls already run
				// from Handle_CreepDamage and CreepHandling, so this path covers pure clients
				// only.
				if (isClientOnly)
				{
					//visual-hurt-state
					_isCreep.BaseCreep_OnHurt();
					_isCreep._creepBehavior.Behavior_OnHurt();

					//on-death
					if (newValue <= 0)
					{
						_isCreep.BaseCreep_OnDeath();
					}
				}
			}
		}
	}
	private void OnManaChange(int oldValue, int newValue) { }

	/// <summary>
	/// Caches which role the object has before Start or Update run, since nearly every method
	/// branches on these references.
	/// </summary>
	private void Awake()
	{
		Player _scr;
		if (gameObject.TryGetComponent<Player>(out _scr))
		{
			_isPlayer = _scr;
			_pStats = GetComponent<PlayerStats>();
		}

		Creep cr;
		if (gameObject.TryGetComponent<Creep>(out cr))
		{
			_isCreep = cr;
		}
	}

	private void Start()
	{
		// The callback is attached first, then the entries already present are replayed as adds. A
		// client that joins while conditions are active gets the same local ConditionData list as
		// one that saw each add live.
		_syncConditions.Callback += OnConditionsUpdated;

		for (int syncIndex = 0; syncIndex < _syncConditions.Count; syncIndex++)
		{
			// The replay passes string.Empty as the old item; the add branch never reads it.
			OnConditionsUpdated(SyncList<string>.Operation.OP_ADD, syncIndex, string.Empty, _syncConditions[syncIndex]);
		}
	}

	// Keeps _appliedConditions index-aligned with _syncConditions, starting and ending each condition's effect and UI entry.
	void OnConditionsUpdated(SyncList<string>.Operation _op, int _index, string _oldItem, string _newItem)
	{
		switch (_op)
		{
			case SyncList<string>.Operation.OP_ADD:
			case SyncList<string>.Operation.OP_INSERT:
				// The local list only grows while it is shorter than the synced list, so an add
				// for an entry already applied by the replay in Start does not insert it twice.
				if (_appliedConditions.Count < _syncConditions.Count) { Start_Condition(_index, _newItem); }
				break;
			case SyncList<string>.Operation.OP_SET:
				// A replaced entry is fully ended before the new one starts at the same index, so
				// its effect object and UI entry do not linger.
				End_Condition(_index);
				Start_Condition(_index, _newItem);
				break;
			case SyncList<string>.Operation.OP_REMOVEAT:
				End_Condition(_index);
				break;
			case SyncList<string>.Operation.OP_CLEAR:
				// Runs from the last index down because End_Condition removes from
				// _appliedConditions, and counting up would skip every other entry.
				for (int i = _appliedConditions.Count - 1; i >= 0; i--) { End_Condition(i); }
				break;
		}
	}

	void Start_Condition(int _index, string _conditionName)
	{
		// Loads every ScriptableCondition under Resources on each call and takes the first asset
		// whose _conditionName matches.
		ScriptableCondition _condition = Array.Find(Resources.LoadAll<ScriptableCondition>(string.Empty), c => c._conditionName == _conditionName);
		// An unknown name is logged and nothing is inserted locally.
		if (!_condition) { Debug.LogError("No condition named " + _conditionName + " found in Resources."); return; }

		// The countdown starts from the asset's _duration; the repeat timer starts at its default
		// value.
		ConditionData _data = new ConditionData { _scriptableCondition = _condition, _currentDuration = _condition._duration };
		// The index is clamped to the count, so an index past the end appends instead of throwing;
		// for example, index 5 into a list of 3 inserts at 3.
		_appliedConditions.Insert(Mathf.Min(_index, _appliedConditions.Count), _data);

		// The effect prefab is parented to this entity so it moves with it; End_Condition destroys
		// it.
		if (_condition._conditionEffectPrefab) { _data._conditionEffect = Instantiate(_condition._conditionEffectPrefab, transform); }
		// Only the server starts the effect here, and only for non-repeating conditions; a
		// condition with a positive _repeatRate gets its effect from Handle_AppliedConditions each
		// time its timer fills.
		if (isServer && _condition._repeatRate <= 0) { _condition.Init_ConditionEffect(this); }
		// A UI list entry is added only for the local player's own entity when the condition asks
		// to be shown.
		if (isLocalPlayer && _condition._displayConditionOnUI) { InGameUI._current.Add_ConditionListEntry(_data); }
	}

	void End_Condition(int _index)
	{
		// Out-of-range indices are ignored, so a removal for an entry that never started locally
		// is a no-op.
		if (_index < 0 || _index >= _appliedConditions.Count) { return; }

		ConditionData _data = _appliedConditions[_index];
		_appliedConditions.RemoveAt(_index);
		// The removed ConditionData object has its duration zeroed, so any holder that still has a
		// reference to it sees it as expired.
		_data._currentDuration = 0f;

		// Only the server undoes the condition's effect; every peer destroys its own visual copy
		// below.
		if (isServer) { _data._scriptableCondition.End_ConditionEffect(this); }
		if (_data._conditionEffect) { Destroy(_data._conditionEffect); }
		if (!isLocalPlayer) { return; }

		List<ConditionListDataEntry> _entries = InGameUI._current._conditionDataEntries;
		// UI entries are matched by reference to this ConditionData and walked backward so removal
		// does not shift entries still to be checked.
		for (int i = _entries.Count - 1; i >= 0; i--)
		{
			if (_entries[i]._conditionData != _data) { continue; }
			Destroy(_entries[i].gameObject);
			_entries.RemoveAt(i);
		}
	}

	private void Update()
	{
		// Server stats run before conditions, and both run before the UI, so bars and tags drawn
		// this frame use the values after clamping, regen and condition effects.
		Handle_ServerParams();
		Handle_AppliedConditions();

		Handle_HealthBar();
		Handle_NameTag();

		// Drops slots whose text object is inactive, whose followed object is gone, or whose
		// display timer has run out, so damage merging only matches live numbers.
		for (int i = 0; i < _floatNumberSlots.Count; i++)
		{
			if (_floatNumberSlots[i] != null)
			{
				if (!_floatNumberSlots[i]._floatValue.gameObject.activeInHierarchy || _floatNumberSlots[i]._netObj == null || _floatNumberSlots[i]._floatValue._displayTimer <= 0)
				{
					_floatNumberSlots.RemoveAt(i);
				}
			}
		}
	}

	#region NETWORKED PARAMS
	//////////////////////////////////////////////////////////
	///NETWORKED PARAMS////////////////////////////////////////

	[ServerCallback]
	void Handle_ServerParams()
	{
		// The [ServerCallback] attribute and this check both keep this to the server. Mana and
		// stamina are floored at zero here; health is left as is, and the death checks compare it
		// with zero.
		if (!NetworkServer.active)
		{
			return;
		}

		if (_currentMana <= 0)
		{
			_currentMana = 0;
		}

		if (_currentStamina <= 0)
		{
			_currentStamina = 0;
		}

		if (_isPlayer)
		{
			PlayerHandling();
		}

		if (_isCreep)
		{
			CreepHandling();
		}
	}

	/// <summary>
	/// Healing is refused when the entity is already at or above max health, and for zero or
	/// negative amounts.
	/// </summary>
	[ServerCallback]
	public void Add_Health(int _value)
	{
		if (!NetworkServer.active)
		{
			return;
		}

		//cancel healing if player's health is maxed-out
		if (_isPlayer)
		{
			if (_currentHealth >= _isPlayer.GetComponent<PlayerStats>()._statStruct._maxHealth)
			{
				return;
			}
		}

		if (_isCreep)
		{
			if (_currentHealth >= _isCreep._statStruct._maxHealth)
			{
				return;
			}
		}

		if (_value <= 0)
		{
			return;
		}

		// The full heal amount is shown even when it overshoots max. For example, at 95/100 a heal
		// of 20 shows 20 and sets health to 115, and the next PlayerHandling or CreepHandling pass
		// clamps it to 100.
		Target_Display_FloatingNumber(this.netIdentity, FloatTextColor.Heal, _value);
		_currentHealth += _value;
	}

	/// <summary>
	/// Ignored when health is already at or below zero or the amount is not positive. Health is not
	/// clamped, so 10 minus 25 leaves -15.
	/// </summary>
	[ServerCallback]
	public void Subtract_health(int _value)
	{
		if (!NetworkServer.active)
		{
			return;
		}

		//cancel damageholder if player's health is already depleted
		if (_currentHealth <= 0)
		{
			return;
		}

		if (_value <= 0)
		{
			return;
		}

		_currentHealth -= _value;
	}

	/// <summary>
	/// Sets an absolute value rather than a delta, so callers pass current mana minus the cost. It
	/// also restarts the regen delay, so regen waits the full _timeBeforeManaRegen again.
	/// </summary>
	[ServerCallback]
	public void Change_Mana(int _value)
	{
		if (!NetworkServer.active)
		{
			return;
		}

		// The assignment is not clamped here; Handle_ServerParams floors negative mana at zero and
		// PlayerHandling caps it at max on the next server Update.
		_currentMana = _value;
		_canRegenMana = false;
		_regenManaBuffer = 0;
	}

	/// <summary>
	/// Absolute setter like Change_Mana. The i-frame path uses it, for example
	/// Change_Stamina(_currentStamina - 3), so every use also delays stamina regen.
	/// </summary>
	[ServerCallback]
	public void Change_Stamina(int _value)
	{
		if (!NetworkServer.active)
		{
			return;
		}

		_currentStamina = _value;
		_canRegenStamina = false;
		_regenStamBuffer = 0;
	}

	#endregion

	#region UI
	//////////////////////////////////////////////////////////
	///UI//////////////////////////////////////////////////////

	float _healthFillAmount;
	/// <summary>
	/// Fast-following stamina fill shown on the wheel, moved 20% of the way toward the real ratio
	/// each frame.
	/// </summary>
	float _stamFillAmount;
	/// <summary>
	/// Slow trailing ghost fill, moved 4.5% per frame, so a sudden loss shows a lagging band behind
	/// the main fill.
	/// </summary>
	float _stamGhostFillAmount;

	/// <summary>
	/// Client-side UI references; the name tag text and the enabled flag are rewritten every frame.
	/// </summary>
	[Header("UI")]
	[SerializeField] private NameTagElement _nameTagElement = null;
	/// <summary>
	/// Rebuilds the name tag text each frame on clients, relative to the local player's level.
	/// </summary>
	[ClientCallback]
	void Handle_NameTag()
	{
		if (!NetworkClient.active)
		{
			return;
		}

		if (!Player._mainPlayer)
		{
			return;
		}

		PlayerStats mainStats = Player._mainPlayer.GetComponent<PlayerStats>();

		// Entities in another scene than the local player hide their tag and skip the rest.
		if (Player._mainPlayer.gameObject.scene != this.gameObject.scene)
		{
			_nameTagElement._enableNameTag = false;
			return;
		}


		// These defaults apply when the entity is neither a player nor a creep, giving "(lv-1)"
		// with a level difference of 0.
		string hostDisplay = string.Empty;
		string nickname = string.Empty;
		int lvlDiff = 0;
		int lvl = 1;

		if (_isPlayer)
		{
			if (_isPlayer == Player._mainPlayer)
			{
				// The local player's own tag follows the settings toggle; when it is off, the
				// method returns before changing the text.
				if (SettingsManager._current._networkDisplayLocalNameTag.isOn)
				{
					_nameTagElement._enableNameTag = true;
				}
				else
				{
					_nameTagElement._enableNameTag = false;
					return;
				}
			}

			// While the player is buffering, the tag is forced on but its text keeps its previous
			// value.
			if (_isPlayer._bufferingStatus)
			{
				_nameTagElement._enableNameTag = true;
				return;
			}

			nickname = _isPlayer._nickname;
			lvlDiff = _pStats._currentLevel - mainStats._currentLevel;
			lvl = _pStats._currentLevel;

			// The host prefix needs all three conditions: the player is the host, the host-tag
			// setting is on, and the game is not in solo mode.
			if (_isPlayer._isHostPlayer && SettingsManager._current._networkDisplayHostTag.isOn && !AtlyssNetworkManager._current._inSoloMode)
			{
				hostDisplay = "[HOST] ";
			}
		}

		if (_isCreep)
		{
			nickname = _isCreep._creepDisplayName;
			lvl = _isCreep._creepLevel;
			lvlDiff = _isCreep._creepLevel - mainStats._currentLevel;

			//disable_nameTag on creep when dead or targeted
			_nameTagElement._enableNameTag = !(_currentHealth <= 0 || _isTargeted) ? true : false;
		}

		//set level-text behind nameTag
		if (lvlDiff <= -1)
		{
			// The level difference is this entity's level minus the local player's level. A
			// difference of -1 to -5 gives #afff00 and -6 or lower gives lime; the three branches
			// cover every integer, so _lvlDisp is always set.
			_lvlDisp = !(lvlDiff < -5) ? string.Format("<color=#afff00>(lv-{0})</color>", lvl) : string.Format("<color=lime>(lv-{0})</color>", lvl);
		}

		if (lvlDiff == 0)
		{
			_lvlDisp = string.Format("<color=yellow>(lv-{0})</color>", lvl);
		}

		if (lvlDiff >= 1)
		{
			// A difference of 1 to 4 gives orange and 5 or more gives red; for example, a level 12
			// creep seen by a level 8 player is orange, and one seen by a level 7 player is red.
			_lvlDisp = 5 > lvlDiff ? string.Format("<color=orange>(lv-{0})</color>", lvl) : string.Format("<color=red>(lv-{0})</color>", lvl);
		}

		_nameTagElement._nicknameText.text = hostDisplay + nickname + " <b>" + _lvlDisp + "</b>";
	}

	/// <summary>
	/// World-space health bar shown above the entity, with its fill image.
	/// </summary>
	[SerializeField] private GameObject _healthBarObject = null;
	[SerializeField] private Image _healthBarFill = null;

	/// <summary>
	/// Shows the health bar only while the entity is damaged but alive and in the local player's
	/// scene.
	/// </summary>
	[ClientCallback]
	void Handle_HealthBar()
	{
		if (!NetworkClient.active)
		{
			return;
		}

		if (!GameManager._current)
		{
			return;
		}

		if (!Player._mainPlayer)
		{
			return;
		}

		if (!_healthBarObject)
		{
			return;
		}

		if (this.gameObject.scene != Player._mainPlayer.gameObject.scene)
		{
			_healthBarObject.SetActive(false);
			return;
		}

		int maxHealth = 0;

		if (_isPlayer)
		{
			// The local player's own bar stays hidden, and maxHealth stays 0, so the visibility
			// check below also hides it.
			if (isLocalPlayer)
			{
				_healthBarObject.SetActive(false);
			}
			else
			{
				maxHealth = _pStats._statStruct._maxHealth;
			}

			//stamina-wheel function
			Handle_StaminaWheel();
		}

		if (_isCreep)
		{
			if (_isCreep._scriptCreep)
			{
				GeneralCreepVisual _gCV = _isCreep._scriptCreep._generalCreepVisual;
				// Creeps without a _scriptCreep leave maxHealth at 0.
				maxHealth = _isCreep._statStruct._maxHealth;

				if (!_gCV._showHealthBar || _currentHealth <= 0)
				{
					_healthBarObject.SetActive(false);
				}
				else
				{
					//set healthbar y-position
					Transform _healthBarTransform = _healthBarObject.transform;
					// Height and size of the bar come from the creep's visual settings, so each
					// creep type places its bar itself.
					_healthBarTransform.localPosition = new Vector3(_healthBarTransform.localPosition.x, _gCV._healthBarYPosition, _healthBarTransform.localPosition.z);
					_healthBarTransform.localScale = _gCV._healthBarSize;
				}
			}
		}

		// This check runs last and decides the final visibility. For example, 40/100 shows the bar
		// with fill 0.4, while 100/100 or 0 hides it.
		if (_currentHealth >= maxHealth || _currentHealth <= 0)
		{
			_healthBarObject.SetActive(false);
		}
		else
		{
			_healthBarObject.SetActive(true);
		}

		//dynamic health-bar system here:
		_healthFillAmount = ((float)_currentHealth / maxHealth);
		_healthBarFill.fillAmount = _healthFillAmount;
	}

	/// <summary>
	/// Draws the local player's stamina wheel. It fades it in while blocking or below max, and
	/// fades it out and snaps both fills to 1 when full.
	/// </summary>
	[ClientCallback]
	void Handle_StaminaWheel()
	{
		if (!NetworkClient.active)
		{
			return;
		}

		if (!GameManager._current)
		{
			return;
		}

		if (!Player._mainPlayer)
		{
			return;
		}

		if (!_stamWheelGroup)
		{
			return;
		}

		if (!_isPlayer)
		{
			return;
		}

		if (!isLocalPlayer)
		{
			// Every other player's wheel is kept fully transparent.
			_stamWheelGroup.alpha = 0;
			return;
		}
		else if (this.gameObject.scene != Player._mainPlayer.gameObject.scene || !isLocalPlayer)
		{
			_stamWheelGroup.alpha = 0;
			return;
		}
		else if (_isPlayer._currentPlayerCondition != PlayerCondition.Active)
		{
			// The wheel also hides while the player's condition is anything but Active.
			_stamWheelGroup.alpha = 0;
			return;
		}

		int maxStamina = 0;

		maxStamina = _pStats._statStruct._maxStamina;

		//change backdrop to red when recharge is on-hold
		if (_regenStamBuffer < 0)
		{
			// The backdrop eases toward red while the regen buffer is negative and toward grey
			// otherwise, at 6.5 times deltaTime per frame.
			_stamWheelBackdrop.color = Color.Lerp(_stamWheelBackdrop.color, Color.red, 6.5f * Time.deltaTime);
		}
		else
		{
			_stamWheelBackdrop.color = Color.Lerp(_stamWheelBackdrop.color, Color.grey, 6.5f * Time.deltaTime);
		}

		//Engage-Block-stamina-wheel-visuals
		if (_isPlayer.GetComponent<PlayerCombat>()._isBlocking)
		{
			// While blocking, the wheel fades in at 8.5 times deltaTime even at full stamina.
			_stamWheelGroup.alpha = Mathf.Lerp(_stamWheelGroup.alpha, 1.0f, 8.5f * Time.deltaTime);
		}
		else
		{
			if (_currentStamina >= maxStamina)
			{
				_stamWheelGroup.alpha = Mathf.Lerp(_stamWheelGroup.alpha, 0, 8.5f * Time.deltaTime);
				this._stamFillAmount = 1;
				this._stamGhostFillAmount = 1;
			}
			else
			{
				_stamWheelGroup.alpha = Mathf.Lerp(_stamWheelGroup.alpha, 1.0f, 8.5f * Time.deltaTime);
			}
		}

		// The step is a fixed fraction per frame and is not scaled by deltaTime. For example, a
		// drop from full to half stamina moves the fill from 1 to 0.9 on the first frame.
		_stamFillAmount += ((float)_currentStamina / maxStamina - _stamFillAmount) * 0.2f;

		// With max stamina and current stamina both 0 the ratio is NaN, and this resets the fill
		// to 0.
		if (float.IsNaN(_stamFillAmount))
		{
			_stamFillAmount = 0;
		}
		_stamWheelFill.fillAmount = _stamFillAmount;

		// The ghost fill follows the same ratio at 4.5% per frame; from 1 toward 0.5 it reaches
		// 0.9775 after one frame.
		_stamGhostFillAmount += ((float)_currentStamina / maxStamina - _stamGhostFillAmount) * 0.045f;
		if (float.IsNaN(_stamGhostFillAmount))
		{
			_stamGhostFillAmount = 0;
		}
		_stamWheelGhostFill.fillAmount = _stamGhostFillAmount;


	}

	/// <summary>
	/// Canvas group used to fade the whole stamina wheel, plus its fill, ghost fill and backdrop
	/// images.
	/// </summary>
	[SerializeField] private CanvasGroup _stamWheelGroup = null;
	[SerializeField] private Image _stamWheelFill = null;
	[SerializeField] private Image _stamWheelGhostFill = null;
	[SerializeField] private Image _stamWheelBackdrop = null;

	/// <summary>
	/// Last built level label; it is kept as a field and reused when the text is rebuilt.
	/// </summary>
	string _lvlDisp;
	/// <summary>
	/// Client-side records of floating numbers this entity spawned, keyed by the object each one
	/// follows, so quick repeat hits on that target can merge into one number.
	/// </summary>
	List<DamageNumberSlot> _floatNumberSlots = new List<DamageNumberSlot>();
	#endregion

	#region CONDITIONS
	//////////////////////////////////////////////////////////
	///CONDITIONS//////////////////////////////////////////////

	[Header("Conditions / Buffs")]
	public List<ConditionData> _appliedConditions = new List<ConditionData>();
	/// <summary>
	/// Server-written list of condition names. The hook mirrors each index into _appliedConditions,
	/// so the two lists must stay in the same order.
	/// </summary>
	public readonly SyncList<string> _syncConditions = new SyncList<string>();

	/// <summary>
	/// Ticks condition timers on every peer; only the server removes expired or death-cleared
	/// entries from the synced list.
	/// </summary>
	void Handle_AppliedConditions()
	{
		// Nothing runs until both lists have entries.
		if (_appliedConditions.Count <= 0)
		{
			return;
		}

		if (_syncConditions.Count <= 0)
		{
			return;
		}


		if (_currentHealth <= 0)
		{
			// On death, each applied condition's Init_ConditionEffect runs once more, then the
			// server clears every synced entry from the end down, and the hook ends each one.
			for (int i = _appliedConditions.Count - 1; i >= 0; i--)
			{
				ConditionData _data = _appliedConditions[i];
				_data._scriptableCondition.Init_ConditionEffect(this);

				if (isServer)
				{
					_syncConditions.RemoveAt(i);
				}
			}
			return;
		}

		// Non-permanent conditions count down by deltaTime while above zero. A player's countdown
		// pauses while buffering, and a creep's always runs.
		for (int i = 0; i < _appliedConditions.Count; i++)
		{
			ConditionData _data = _appliedConditions[i];

			if (!_data._scriptableCondition._isPermanent)
			{
				if (_data._currentDuration > 0)
				{
					if (_isPlayer)
					{
						if (!_isPlayer._bufferingStatus)
						{
							_data._currentDuration -= Time.deltaTime;
						}
					}

					if (_isCreep)
					{
						_data._currentDuration -= Time.deltaTime;
					}
				}

				if (_data._currentDuration <= 0 && isServer)
				{
					// The server removes the synced entry at this same index once the duration
					// reaches zero, which relies on the two lists being aligned.
					_syncConditions.RemoveAt(i);
				}
			}

			// The repeat timer climbs only while it is below _repeatRate. For a rate of 0 it never
			// moves, because 0 is not less than 0.
			if (_data._currentRepeatRate < _data._scriptableCondition._repeatRate)
			{
				if (_isPlayer)
				{
					if (!_isPlayer._bufferingStatus)
					{
						_data._currentRepeatRate += Time.deltaTime;
					}
				}

				if (_isCreep)
				{
					_data._currentRepeatRate += Time.deltaTime;
				}
			}

			if (_data._scriptableCondition._repeatRate > 0)
			{
				// A positive _repeatRate fires the effect each time the timer fills and then
				// restarts it; a rate of 2 fires at about 2s, 4s, 6s and so on. This call has no
				// server check, so every peer that reaches it runs the effect.
				if (_data._currentRepeatRate >= _data._scriptableCondition._repeatRate)
				{
					_data._scriptableCondition.Init_ConditionEffect(this);
					_data._currentRepeatRate = 0;
				}
			}
		}
	}
	#endregion

	#region HEALTH/MANA REGEN
	//////////////////////////////////////////////////////////
	///HEALTH/MANA REGEN///////////////////////////////////////

	private bool _canRegenMana = false;

	/// <summary>
	/// True once the stamina regen delay has passed; regen then adds points until stamina is full.
	/// </summary>
	private bool _canRegenStamina = false;

	/// <summary>
	/// Synced regen settings. Mana and stamina rates are seconds per +1 point in the regen
	/// handlers.
	/// </summary>
	[Header("Health / Mana Regen")]
	[SyncVar]
	public float _healthRegenRate = 3.25f;
	/// <summary>
	/// For example, 1.25 adds one mana every 1.25 seconds once the regen delay has passed.
	/// </summary>
	[SyncVar]
	public float _manaRegenRate = 1.25f;
	/// <summary>
	/// At 0.65, stamina climbs by about three points every two seconds after the delay.
	/// </summary>
	[SyncVar]
	public float _stamRegenRate = 0.65f;

	/// <summary>
	/// Server-only full restore. Players get health, mana and stamina plus a chat message, and
	/// creeps get health and mana only.
	/// </summary>
	[ServerCallback]
	public void Replenish_All()
	{
		if (!NetworkServer.active)
		{
			return;
		}

		if (_isPlayer)
		{
			_currentHealth = _pStats._statStruct._maxHealth;
			_currentMana = _pStats._statStruct._maxMana;
			_currentStamina = _pStats._statStruct._maxStamina;

			GetComponent<ChatBehaviour>().Target_GameLogicMessage("You feel completely revitalized.");
		}

		if (_isCreep)
		{
			_currentHealth = _isCreep._statStruct._maxHealth;
			_currentMana = _isCreep._statStruct._maxMana;
		}
	}

	/// <summary>
	/// Player-only, since it reads _pStats; PlayerHandling calls it. Regen has two phases: wait
	/// until the buffer reaches _timeBeforeManaRegen, then add +1 each _manaRegenRate seconds. For
	/// example, with a delay of 2 and a rate of 1.25, the first point comes about 3.25 seconds
	/// after mana was spent.
	/// </summary>
	void Handle_ManaRegen()
	{
		if (_currentMana < _pStats._statStruct._maxMana)
		{
			if (!_canRegenMana)
			{
				if (_regenManaBuffer < GameManager._current._statLogics._timeBeforeManaRegen)
				{
					_regenManaBuffer += Time.deltaTime;
				}
				else
				{
					_canRegenMana = true;
				}
				_currentManaRegenRate = 0;
			}
			else
			{
				_currentManaRegenRate += Time.deltaTime;

				if (_currentManaRegenRate >= _manaRegenRate)
				{
					_currentMana = _currentMana + 1;
					_currentManaRegenRate = 0;
				}
			}
		}
		else
		{
			// At or above max, all regen state resets, so the next spend waits the full delay
			// again.
			_canRegenMana = false;
			_currentManaRegenRate = 0;
			_regenManaBuffer = 0;
		}
	}

	/// <summary>
	/// Same two-phase regen as mana, driven by _timeBeforeStaminaRegen and _stamRegenRate.
	/// </summary>
	void Handle_StamRegen()
	{
		//prevent regen while blocking
		if (_isPlayer.GetComponent<PlayerCombat>()._isBlocking)
		{
			// Resetting the buffer every frame while blocking means the delay can only finish
			// after blocking stops.
			_canRegenStamina = false;
			_regenStamBuffer = 0;
		}

		if (_currentStamina < _pStats._statStruct._maxStamina)
		{
			if (!_canRegenStamina)
			{
				if (_regenStamBuffer < GameManager._current._statLogics._timeBeforeStaminaRegen)
				{
					_regenStamBuffer += Time.deltaTime;
				}
				else
				{
					_canRegenStamina = true;
				}
				_currentStamRegenRate = 0;
			}
			else
			{
				_currentStamRegenRate += Time.deltaTime;

				if (_currentStamRegenRate >= _stamRegenRate)
				{
					_currentStamina = _currentStamina + 1;
					_currentStamRegenRate = 0;
				}
			}
		}
		else
		{
			_canRegenStamina = false;
			_currentStamRegenRate = 0;
			_regenStamBuffer = 0;
		}
	}
	#endregion

	#region HANDLERS
	////////////////////////////////////////////////////////
	/// CHARACTER-HANDLERS /////////////////////////////////

	void PlayerHandling()
	{
		//PLAYER-HANDLING

		if (_currentHealth >= _pStats._statStruct._maxHealth)
		{
			// Player pass on the server: clamp to max, hold full stats while connecting, trigger
			// death once, and run regen only while alive.
			_currentHealth = _pStats._statStruct._maxHealth;
		}

		if (_currentMana >= _pStats._statStruct._maxMana)
		{
			_currentMana = _pStats._statStruct._maxMana;
		}

		if (_currentStamina >= _pStats._statStruct._maxStamina)
		{
			_currentStamina = _pStats._statStruct._maxStamina;
		}

		//connecting-state
		if (_isPlayer._currentPlayerCondition == PlayerCondition.Connecting)
		{
			// While connecting, health and mana are rewritten to max every frame, so damage taken
			// in that state does not stick.
			_currentHealth = _pStats._statStruct._maxHealth;
			_currentMana = _pStats._statStruct._maxMana;
		}

		//on-death-state
		if (_isPlayer._currentPlayerCondition != PlayerCondition.Dead)
		{
			if (_isPlayer._currentGameCondition == GameCondition.In_Game)
			{
				if (_currentHealth <= 0)
				{
					// Death needs an In_Game player who is not already Dead. The condition is set
					// to Dead right after Player_OnDeath, so the death call does not repeat on
					// later frames.
					_currentStamina = 0;
					_currentMana = 0;

					_isPlayer.Player_OnDeath();
					_isPlayer._currentPlayerCondition = PlayerCondition.Dead;
				}
			}
		}

		//dead-state
		if (_isPlayer._currentPlayerCondition == PlayerCondition.Dead)
		{
			// Dead players skip regen, so mana and stamina stay at the zero set on death.
			return;
		}

		Handle_ManaRegen();
		Handle_StamRegen();
	}

	/// <summary>
	/// Creep pass on the server. It caps health and mana at max, calls BaseCreep_OnDeath on any
	/// frame where health is at or below zero and the condition is not yet Dead, and holds full
	/// stats while the creep is spawning.
	/// </summary>
	void CreepHandling()
	{
		//prevent health and mana sync-vars from exceeding its max
		if (_currentHealth > _isCreep._statStruct._maxHealth)
		{
			_currentHealth = _isCreep._statStruct._maxHealth;
		}
		if (_currentMana > _isCreep._statStruct._maxMana)
		{
			_currentMana = _isCreep._statStruct._maxMana;
		}

		//on-death-state
		if (_isCreep._currentCreepCondition != CreepCondition.Dead)
		{
			if (_currentHealth <= 0)
			{
				_isCreep.BaseCreep_OnDeath();
			}
		}

		//creep-spawning-state
		if (_isCreep._currentCreepCondition == CreepCondition.Spawning)
		{
			_currentHealth = _isCreep._statStruct._maxHealth;
			_currentMana = _isCreep._statStruct._maxMana;
		}
	}
	#endregion

	#region ITAKEDAMAGE
	////////////////////////////////////////////////////////
	///ITAKEDAMAGE/////////////////////////////////////////

	[ClientRpc]
	public void Rpc_DisplayHitEffect(DamageWeight _hitWeight, string _combatElement)
	{
		// Shows a pooled element hit effect 2.5 units above the entity, with slightly random pitch
		// and volume. The clip is picked by hit weight, and any other weight leaves the pooled
		// source's clip unchanged.
		ScriptableCombatElement _element = GameManager._current.LocateCombatElement(_combatElement);

		GameObject _hitObj = PoolManager._current.GenerateObject(_element._elementHitEffect, string.Empty, 1.25f);
		_hitObj.transform.position = transform.position + new Vector3(0, 2.5f, 0);

		var _source = _hitObj.GetComponentInChildren<AudioSource>();
		_source.pitch = UnityEngine.Random.Range(0.95862f, 1.095862f);
		_source.volume = UnityEngine.Random.Range(0.65982f, 0.711563f);

		switch (_hitWeight)
		{
			case DamageWeight.Light:
				_source.clip = _element._lightHitSfx;
				break;
			case DamageWeight.Medium:
				_source.clip = _element._mediumHitSfx;
				break;
			case DamageWeight.Heavy:
				_source.clip = _element._heavyHitSfx;
				break;
		}

		_source.Play();
	}

	/// <summary>
	/// A projected stamina of zero or more plays the normal block hit, and a negative value plays
	/// the shattered block with its particle effect. The pooled block sound plays for any entity,
	/// while the animations apply only to players.
	/// </summary>
	[ClientRpc]
	public void Rpc_DisplayBlockHitEffect(NetworkIdentity _followNetObj, int _projectedStamina)
	{
		//local-visuals
		if (_isPlayer)
		{
			PlayerVisual _pVisual = _isPlayer.GetComponent<PlayerVisual>();

			if (_projectedStamina >= 0)
			{
				GameManager._current.Spawn_FloatingText(-2, _followNetObj, FloatTextColor.Miss, 9, 6.5f);
				_pVisual.Local_CrossFadeAnim("Block_NoShield_hit", 0.01f, 3);
			}
			else
			{
				GameManager._current.Spawn_FloatingText(-1, this.netIdentity, FloatTextColor.Miss, 9, 6.5f);
				_pVisual.Local_CrossFadeAnim("Block_Shattered", 0.01f, 3);
				_pVisual._blockShatterEffect.Play();
			}
		}

		GameObject _hitObj = PoolManager._current.GenerateObject(null, "blockHit", 1.25f);
		_hitObj.transform.position = transform.position + new Vector3(0, 2.5f, 0);

		var _source = _hitObj.GetComponentInChildren<AudioSource>();
		_source.pitch = UnityEngine.Random.Range(0.95862f, 1.095862f);
		_source.volume = UnityEngine.Random.Range(0.65982f, 0.711563f);

		_source.Play();
	}

	/// <summary>
	/// The camera shakes only on the client whose main player is the attacker passed in
	/// _parentNetID; every client gets the crit sound.
	/// </summary>
	[ClientRpc]
	public void Rpc_DisplayCritHitEffect(NetworkIdentity _parentNetID)
	{
		if (Player._mainPlayer)
		{
			if (Player._mainPlayer.netId == _parentNetID.netId)
			{
				CameraFunction._current.MyShaker.Shake(CameraFunction._current.ShakePreset);
			}
		}

		GameObject _hitObj = PoolManager._current.GenerateObject(null, "critHit", 1.25f);
		_hitObj.transform.position = transform.position + new Vector3(0, 2.5f, 0);

		var _src = _hitObj.GetComponentInChildren<AudioSource>();
		_src.pitch = UnityEngine.Random.Range(0.95862f, 1.095862f);
		_src.volume = UnityEngine.Random.Range(0.65982f, 0.711563f);
		_src.Play();
	}

	/// <summary>
	/// Pooled miss effect; the floating text variant follows the damage type, and types other than
	/// Physical and Magical show no text.
	/// </summary>
	[ClientRpc]
	public void Rpc_DisplayMissHitEffect(NetworkIdentity _followNetObj, DamageType _damageType)
	{
		GameObject _hitObj = PoolManager._current.GenerateObject(null, "missHit", 1.25f);
		_hitObj.transform.position = transform.position + new Vector3(0, 2.5f, 0);

		switch (_damageType)
		{
			case DamageType.Physical:
				GameManager._current.Spawn_FloatingText(0, _followNetObj, FloatTextColor.Miss, 9, 6.5f); //physical
				break;
			case DamageType.Magical:
				GameManager._current.Spawn_FloatingText(-4, _followNetObj, FloatTextColor.Miss, 9, 6.5f); //magical
				break;
		}

		var _src = _hitObj.GetComponentInChildren<AudioSource>();
		_src.pitch = UnityEngine.Random.Range(0.95862f, 1.095862f);
		_src.volume = UnityEngine.Random.Range(0.65982f, 0.711563f);
		_src.Play();
	}

	//set float damage number MAIN
	[TargetRpc]
	void Target_Display_FloatingNumber(NetworkIdentity _followObj, FloatTextColor _floatTextColor, int _value)
	{
		// Runs on the client that owns this StatusEntity. TakeDamage calls it on the attacker's
		// entity with the victim as _followObj, so these slots belong to the attacker and are
		// keyed by victim.
		if (!Player._mainPlayer)
		{
			return;
		}

		if (this.gameObject.scene != Player._mainPlayer.gameObject.scene)
		{
			return;
		}

		// Only Damage-coloured numbers merge, and heals, crits and other colours always spawn a
		// new slot. The first slot following the same object is reused while its _speedTime is
		// under 0.35. Under 0.165 the value adds up, so hits of 10 and 15 show 25; otherwise the
		// new hit replaces it and 15 is shown.
		if (_floatNumberSlots.Count > 0 && _floatTextColor == FloatTextColor.Damage)
		{
			for (int i = 0; i < _floatNumberSlots.Count; i++)
			{
				if (_floatNumberSlots[i]._netObj == _followObj)
				{
					if (_floatNumberSlots[i]._floatValue._speedTime < 0.35f)
					{
						_floatNumberSlots[i]._floatValue._textMesh.colorGradientPreset = _floatNumberSlots[i]._floatValue._floatGradients[(int)_floatTextColor];
						_floatNumberSlots[i]._floatValue._lerpScaler.transform.localScale = Vector2.one * 13.5f;

						if (_floatNumberSlots[i]._floatValue._speedTime < 0.165f)
						{
							_floatNumberSlots[i]._floatValue._value += _value;
						}
						else
						{
							_floatNumberSlots[i]._floatValue._value = _value;
						}

						_floatNumberSlots[i]._floatValue.Reset_FloatValueParams();
					}
					else
					{
						Spawn_DamageNumberSlot();
					}

					break;
				}
				else if (i >= _floatNumberSlots.Count - 1)
				{
					if (_followObj != _floatNumberSlots[i]._netObj)
					{
						Spawn_DamageNumberSlot();
						break;
					}
				}
			}
		}
		else
		{
			Spawn_DamageNumberSlot();
		}



		void Spawn_DamageNumberSlot()
		{
			DamageNumberSlot _newslot = new DamageNumberSlot()
			{
				_netObj = _followObj,
				_floatValue = GameManager._current.Spawn_FloatingText(_value, _followObj, _floatTextColor, 9f, 12.5f)
			};

			_floatNumberSlots.Add(_newslot);
		}
	}

	/// <summary>
	/// Server entry point for all damage. It skips targets already at or below zero health, routes
	/// by role, then handles crit visuals, condition rolls and cancel-on-hit removal.
	/// </summary>
	[ServerCallback]
	public virtual void TakeDamage(DamageStruct _dmgStruct)
	{
		if (!NetworkServer.active)
		{
			return;
		}

		// The colour is picked before the handlers run, so a crit shows the Critical colour on the
		// attacker's floating number.
		FloatTextColor _setFloatTextColor = FloatTextColor.Damage;
		if (_dmgStruct._isCriticalHit)
		{
			_setFloatTextColor = FloatTextColor.Critical;
		}

		//skip if dead
		if (_currentHealth <= 0)
		{
			return;
		}

		//for creep-entities:
		if (_isCreep)
		{
			// The nested handlers capture _dmgStruct, so setting _damageValue to 0 inside them
			// also changes the checks that follow in this method.
			Handle_CreepDamage();
		}

		//for player-entities:
		if (_isPlayer)
		{
			Handle_PlayerDamage();
		}

		//critical-hit effect
		if (_dmgStruct._isCriticalHit && _dmgStruct._damageValue > 0)
		{
			Rpc_DisplayCritHitEffect(_dmgStruct._netObj);

			if (_currentHealth <= 0)
			{
				// A crit that leaves health at or below zero pushes it to -999.
				_currentHealth = -999;
			}
		}

		if (_dmgStruct._damageValue > 0)
		{
			//roll the conditions carried by the attack
			for (int i = 0; i < _dmgStruct._conditionSlots.Length; i++)
			{
				// Each slot is rolled on its own; a slot chance of 0.25 applies when the roll is
				// at most 0.25, and a chance of 1 always applies.
				float _chance = UnityEngine.Random.Range(0f, 1f);

				if (_chance <= _dmgStruct._conditionSlots[i]._chance)
				{
					_dmgStruct._conditionSlots[i]._scriptableCondition.Apply_ConditionToEntity(this);
				}
			}

			if (_appliedConditions.Count <= 0)
			{
				return;
			}

			if (_syncConditions.Count <= 0)
			{
				return;
			}

			//remove conditions that are cancelled on hit
			for (int i = _appliedConditions.Count - 1; i >= 0; i--)
			{
				ConditionData _data = _appliedConditions[i];

				if (_data._scriptableCondition._cancelOnHit)
				{
					// Walked from the end so each RemoveAt leaves lower indices valid, and the
					// hook ends the matching local condition at the same index.
					_syncConditions.RemoveAt(i);
				}
			}
		}

		#region creep-controls

		// Creep damage on the server: update aggro and threat, show a hit or miss, show the number
		// to the attacker, apply damage, then roll flinch and knockback.
		void Handle_CreepDamage()
		{
			//stop if deagroed
			if (_isCreep._isDeAggroed)
			{
				// A de-aggroed creep takes no damage, so the hit shows as a miss below.
				_dmgStruct._damageValue = 0;
			}


			// A creep with no current aggro target picks the player who tagged it and shows the
			// aggro icon.
			if (_isCreep._aggroedNetObj == null)
			{
				if (_isCreep._playerTagged != null)
				{
					_isCreep._aggroedNetObj = _isCreep._playerTagged.netIdentity;
					_isCreep.Rpc_PlayAggroIcon(1);
				}
			}

			// The attacker gains 5 threat on every hit, including hits that end as misses.
			_isCreep.Server_AddThreat(_dmgStruct._netObj, 5.0f);


			//miss-effect display

			if (_dmgStruct._damageValue <= 0)
			{
				Rpc_DisplayMissHitEffect(this.netIdentity, _dmgStruct._damageType);
				return;
			}

			//normal hit-effect display
			Rpc_DisplayHitEffect(_dmgStruct._damageWeight, _dmgStruct._damageElement._elementName);


			//number-format
			int _lp = Mathf.RoundToInt((_dmgStruct._damageValue / (float)_isCreep._statStruct._maxHealth) * 100);

			//display-floattext on attacker
			if (_dmgStruct._netObj)
			{
				// The number is sent to the attacker's own client through the attacker's
				// StatusEntity.
				_dmgStruct._netObj.gameObject.GetComponent<StatusEntity>().Target_Display_FloatingNumber(this.netIdentity, _setFloatTextColor, _dmgStruct._damageValue);
			}

			//process the damage as-is
			_currentHealth -= _dmgStruct._damageValue;

			if (_currentHealth <= 0)
			{
				// Death returns here, so a killing blow causes no flinch or knockback.
				_isCreep.BaseCreep_OnDeath();
				return;
			}

			//roll pain-chance; added levelDifferences for robustness.
			if (_dmgStruct._levelDifference > -5)
			{
				//go to flinch state
				if (_isCreep._scriptCreep._basePainStateChance > 0)
				{
					// The flinch roll is 0 to 255 and only happens when the level difference is
					// above -5. Light hits add 10 and medium hits add 5, which makes a flinch less
					// likely, while heavy hits subtract 50, which makes it more likely.
					int _r = UnityEngine.Random.Range(0, 256);

					//modify if weapon is heavy speed
					switch (_dmgStruct._damageWeight)
					{
						case DamageWeight.Light:
							_r += 10;
							break;
						case DamageWeight.Medium:
							_r += 5;
							break;
						case DamageWeight.Heavy:
							_r -= 50;
							break;
					}

					//if critical-hit, always hit flinch-state
					if (_dmgStruct._isCriticalHit)
					{
						// Setting _r to 256 passes the _r <= _cr test only when
						// _basePainStateChance is at least 256.
						_r = 256;
					}

					//always go to full interruption state if creep has max chance
					if (_isCreep._scriptCreep._basePainStateChance >= 256)
					{
						_r = 256;
					}

					int _cr = _isCreep._scriptCreep._basePainStateChance;

					// For example, with a chance of 100, a heavy hit rolling 130 gives 80, which
					// flinches, while a light hit rolling 95 gives 105, which does not.
					if (_r <= _cr)
					{
						_isCreep.Server_CrossFadeAnim("Hurt", 0.0f, CreepAnimLayer.Action);
						_isCreep.Server_CrossFadeAnim("Empty", 0.0f, CreepAnimLayer.Override);
						_isCreep._creepBehavior.Reset_Behavior();
					}
				}
			}



			//process knock-back stuff
			Apply_CreepKnockback();

			_isCreep.BaseCreep_OnHurt();

			void Apply_CreepKnockback()
			{
				if (_dmgStruct._levelDifference > -5)
				{
					if (!_isCreep._scriptCreep._immuneToKnockback)
					{
						Rigidbody _crpRb = _isCreep._creepRB;
						// _lp is the hit as a percent of max health, rounded with
						// Mathf.RoundToInt, so 25 damage on 200 max health is 12.5 and becomes 12.
						// The bands share their edges, so a value of exactly 10, 20, 30, 40 or 50
						// is multiplied by two bands in a row.
						float _inp = _dmgStruct._appliedForce;

						//0-10%
						if (_lp <= 10 && _lp >= 0)
						{
							switch (_dmgStruct._damageWeight)
							{
								case DamageWeight.Light:
									_inp *= 0.085f;
									break;
								case DamageWeight.Medium:
									_inp *= 0.35f;
									break;
								case DamageWeight.Heavy:
									_inp *= 0.65f;
									break;
							}
						}

						//10-20%
						if (_lp <= 20 && _lp >= 10)
						{
							switch (_dmgStruct._damageWeight)
							{
								case DamageWeight.Light:
									_inp *= 0.25f;
									break;
								case DamageWeight.Medium:
									_inp *= 0.65f;
									break;
								case DamageWeight.Heavy:
									_inp *= 1.35f;
									break;
							}
						}

						//20-30%
						if (_lp <= 30 && _lp >= 20)
						{
							switch (_dmgStruct._damageWeight)
							{
								case DamageWeight.Light:
									_inp *= 0.45f;
									break;
								case DamageWeight.Medium:
									_inp *= 1.35f;
									break;
								case DamageWeight.Heavy:
									_inp *= 1.95f;
									break;
							}
						}

						//30-40%
						if (_lp <= 40 && _lp >= 30)
						{
							switch (_dmgStruct._damageWeight)
							{
								case DamageWeight.Light:
									_inp *= 0.65f;
									break;
								case DamageWeight.Medium:
									_inp *= 1.85f;
									break;
								case DamageWeight.Heavy:
									_inp *= 2.75f;
									break;
							}
						}

						//40-50%
						if (_lp <= 50 && _lp >= 40)
						{
							switch (_dmgStruct._damageWeight)
							{
								case DamageWeight.Light:
									_inp *= 0.95f;
									break;
								case DamageWeight.Medium:
									_inp *= 2.35f;
									break;
								case DamageWeight.Heavy:
									_inp *= 3.45f;
									break;
							}
						}

						//50-more
						if (_lp >= 50)
						{
							switch (_dmgStruct._damageWeight)
							{
								case DamageWeight.Light:
									_inp *= 1.45f;
									break;
								case DamageWeight.Medium:
									_inp *= 2.95f;
									break;
								case DamageWeight.Heavy:
									_inp *= 4.75f;
									break;
							}
						}


						//set limiter to prevent over-launch
						float _limiter = Mathf.Clamp(_inp, 0, 285.65f);
						// The force is clamped to 0 to 285.65 and then scaled by 0.565, so the
						// launch tops out near 161.4. For example, a Heavy hit with force 100 at
						// 25% gives 195, then 110.175, which is above 65.6 and plays Hurt_Heavy.
						_limiter *= 0.565f;

						//prevent zero-value kill-slide
						if (_limiter <= 0) return;

						//stop pathfinding before launching
						_isCreep._pathFindCtrl.Disable_Pathfinding(0.6f);
						// Pathfinding is paused for 0.6 seconds before the velocity is set, so the
						// launch is not overridden by path movement.
						_isCreep._pathFindCtrl.Init_Jump(0.0f, 0.0f);
						// The default pushes the creep backward from its own facing; a non-zero
						// attack direction replaces it.
						Vector3 _dir = _crpRb.gameObject.transform.forward * -_limiter;

						//get fixed dir if attacker's state has set direction
						if (_dmgStruct._dir != Vector3.zero)
						{
							_dir = _dmgStruct._dir * _limiter;
						}

						//perform hurt state changes
						if (_limiter >= 65.6f)
						{
							_isCreep.Server_CrossFadeAnim("Hurt_Heavy", 0.010f, CreepAnimLayer.Action);
							_isCreep._creepBehavior._knockbackBuffer = 0.15f;
						}

						//execute the launch
						_dir.y = _limiter * 0.492f;
						// The upward part is set last, at 0.492 of the limited force, which is
						// about 54.2 in the example above.
						_crpRb.velocity = _dir;
					}
				}
			}
		}
		#endregion

		#region player-controls

		// Player damage on the server. It ignores players who are not Active, who are buffering or
		// who are already hurt, then handles i-frames, blocking, health loss, knockback and cast
		// interruption.
		void Handle_PlayerDamage()
		{
			//skip if is buffered
			if (_isPlayer._currentPlayerCondition != PlayerCondition.Active)
			{
				return;
			}

			if (_isPlayer._bufferingStatus)
			{
				return;
			}

			//skip if is already hurt
			if (_isPlayer._isHurt)
			{
				return;
			}

			NetworkTransform _pNetTransform = _isPlayer.GetComponent<NetworkTransform>();
			PlayerVisual _pVisual = _isPlayer.GetComponent<PlayerVisual>();
			PlayerCombat _pCombat = _isPlayer.GetComponent<PlayerCombat>();
			PlayerCasting _pCasting = _isPlayer.GetComponent<PlayerCasting>();
			PlayerMove _pMove = _isPlayer.GetComponent<PlayerMove>();

			int _resultStamina = 0;

			//ignore i-frame damage;
			if (!_dmgStruct._ignoreIFrames && _isPlayer._inIFrame)
			{
				// During i-frames, unless the hit ignores them, a hit with a level difference
				// under 5 is always negated for 3 stamina. At 5 or more it is negated only on a
				// roll of 0.35 or less, and that costs 6 stamina.
				if (_dmgStruct._damageValue > 0)
				{
					//negate the attack at a small stamina cost if the level difference is below +5
					if (_dmgStruct._levelDifference < 5)
					{
						GetComponent<StatusEntity>().Change_Stamina(GetComponent<StatusEntity>()._currentStamina - 3);

						_dmgStruct._damageValue = 0;
					}
					else
					{
						//if level-difference is +5 or more, the attack is only negated by chance.
						float _chanceToCounter = UnityEngine.Random.Range(0f, 1f);

						if (_chanceToCounter <= 0.35f)
						{
							GetComponent<StatusEntity>().Change_Stamina(GetComponent<StatusEntity>()._currentStamina - 6);
							_dmgStruct._damageValue = 0;
						}
					}
				}
			}


			// Attacks zeroed by i-frames land here and show the miss effect.
			if (_dmgStruct._damageValue <= 0)
			{
				Rpc_DisplayMissHitEffect(this.netIdentity, _dmgStruct._damageType);
				return;
			}

			Rpc_DisplayHitEffect(_dmgStruct._damageWeight, _dmgStruct._damageElement._elementName);

			//display floattext on attacker
			if (_dmgStruct._netObj)
			{
				// The attacker sees the number only when the attacker is a player.
				if (_dmgStruct._netObj.GetComponent<Player>())
				{
					_dmgStruct._netObj.gameObject.GetComponent<StatusEntity>().Target_Display_FloatingNumber(this.netIdentity, _setFloatTextColor, _dmgStruct._damageValue);
				}
			}



			//number-format
			float _lpNumf = _dmgStruct._damageValue / (float)_pStats._statStruct._maxHealth;
			_lpNumf *= 100;
			// The unrounded _lpNumf picks the block branch, and the rounded _lp picks the
			// knockback band.
			int _lp = Mathf.RoundToInt(_lpNumf);


			//roll for block-check
			if (_pCombat._isBlocking)
			{
				//start block-process here:
				int _del = 0;

				//light-hit-block process
				if (_lpNumf <= 30)
				{
					//reduce stamina more for critical hit
					if (_dmgStruct._isCriticalHit)
					{
						_del = 3;
					}

					// A blocked hit of up to 30% of max health costs 5 stamina, or 8 on a crit,
					// gives a small bump and returns without any health loss.
					_pMove.Target_LockMovement(MovementLockType.Soft_lock, 0.35f);
					_pMove.Target_InitJump(42.5f, -35.5f, 90.5f);

					_resultStamina = _currentStamina - (5 + _del);
					_currentStamina = _currentStamina - (5 + _del);

					//perform the rest of block-checks
					Perform_BlockChecks(_dmgStruct);

					return;
				}

				//lessened hit-block process; standard bump
				_pMove.Target_LockMovement(MovementLockType.Soft_lock, 0.35f);
				// Hits above 30% get a weaker bump and a teleport in place, turned to face the
				// attacker.
				_pMove.Target_InitJump(12.5f, -35.5f, 40.5f);

				//net-teleport the user in place, facing the attacker
				_pNetTransform.RpcTeleport(_isPlayer.transform.position, Quaternion.LookRotation(-_dmgStruct._dir));

				// A hit above 30% and up to 50% costs 10 stamina, or 15 on a crit; for example, 70
				// damage on 200 max health is 35% and takes 40 stamina down to 30.
				if (_lpNumf > 30 && _lpNumf <= 50)
				{
					if (_dmgStruct._isCriticalHit)
					{
						_del = 5;
					}

					_resultStamina = _currentStamina - (10 + _del);
					_currentStamina = _currentStamina - (10 + _del);

					Perform_BlockChecks(_dmgStruct);
					return;
				}

				//thwapped-away process
				if (_lpNumf >= 50)
				{
					//all of the maximum stamina is detracted on a bad parry
					_currentStamina = _currentStamina - _pStats._statStruct._maxStamina;
					// A hit above 50% takes a full max-stamina worth off stamina. This branch has
					// no return, so the hit goes on to the health loss and knockback below.
					Perform_BlockChecks(_dmgStruct);
				}


				//perform block-checks
				void Perform_BlockChecks(DamageStruct _dmgStruct)
				{
					//set rotation of blocking player here:
					if (-_dmgStruct._dir != Vector3.zero)
					{
						// Only a dedicated server plays the block animation on its own copy here;
						// clients get theirs from Rpc_DisplayBlockHitEffect.
						Target_SetRotation(Quaternion.LookRotation(-_dmgStruct._dir));
					}

					if (isServerOnly)
					{
						if (_resultStamina > 0)
						{
							_pVisual.Local_CrossFadeAnim("Block_NoShield_hit", 0.01f, 3);
						}
						else
						{
							_pVisual.Local_CrossFadeAnim("Block_Shattered", 0.01f, 3);
						}
					}

					Rpc_DisplayBlockHitEffect(this.netIdentity, _resultStamina);
				}
			}

			//display-float number for damaged player
			if (_dmgStruct._isCriticalHit)
			{
				//change display to critical-hit
				Target_Display_FloatingNumber(this.netIdentity, FloatTextColor.Critical, _dmgStruct._damageValue);
			}
			else
			{
				Target_Display_FloatingNumber(this.netIdentity, FloatTextColor.PlayerTakeDamage, _dmgStruct._damageValue);
			}

			// The victim's own client sees the number, and health then drops through
			// Subtract_health, which does not clamp at zero.
			Subtract_health(_dmgStruct._damageValue);

			//start knockback process here:
			float _inp = _dmgStruct._appliedForce;

			//0-10%
			if (_lp <= 10 && _lp >= 0)
			{
				// The knockback bands match the creep version, including the shared edges, but the
				// result is used for the player's hurt animation and bump.
				switch (_dmgStruct._damageWeight)
				{
					case DamageWeight.Light:
						_inp *= 0.085f;
						break;
					case DamageWeight.Medium:
						_inp *= 0.35f;
						break;
					case DamageWeight.Heavy:
						_inp *= 0.65f;
						break;
				}
			}

			//10-20%
			if (_lp <= 20 && _lp >= 10)
			{
				switch (_dmgStruct._damageWeight)
				{
					case DamageWeight.Light:
						_inp *= 0.25f;
						break;
					case DamageWeight.Medium:
						_inp *= 0.65f;
						break;
					case DamageWeight.Heavy:
						_inp *= 1.35f;
						break;
				}
			}

			//20-30%
			if (_lp <= 30 && _lp >= 20)
			{
				switch (_dmgStruct._damageWeight)
				{
					case DamageWeight.Light:
						_inp *= 0.45f;
						break;
					case DamageWeight.Medium:
						_inp *= 1.35f;
						break;
					case DamageWeight.Heavy:
						_inp *= 1.95f;
						break;
				}
			}

			//30-40%
			if (_lp <= 40 && _lp >= 30)
			{
				switch (_dmgStruct._damageWeight)
				{
					case DamageWeight.Light:
						_inp *= 0.65f;
						break;
					case DamageWeight.Medium:
						_inp *= 1.85f;
						break;
					case DamageWeight.Heavy:
						_inp *= 2.75f;
						break;
				}
			}

			//40-50%
			if (_lp <= 50 && _lp >= 40)
			{
				switch (_dmgStruct._damageWeight)
				{
					case DamageWeight.Light:
						_inp *= 0.95f;
						break;
					case DamageWeight.Medium:
						_inp *= 2.35f;
						break;
					case DamageWeight.Heavy:
						_inp *= 3.45f;
						break;
				}
			}

			//50-more
			if (_lp >= 50)
			{
				switch (_dmgStruct._damageWeight)
				{
					case DamageWeight.Light:
						_inp *= 1.45f;
						break;
					case DamageWeight.Medium:
						_inp *= 2.95f;
						break;
					case DamageWeight.Heavy:
						_inp *= 4.75f;
						break;
				}
			}

			//play standard hit-animations
			float _touchSize = Mathf.Clamp(_inp, 0, 64.65f);

			// The force is clamped to 0 to 64.65. For example, force 40 on a Medium hit at 15%
			// gives 26, which plays hurt_small, and force 40 on a Heavy hit at 25% gives 78, which
			// clamps to 64.65 and plays hurt_big with a spin.
			if (_touchSize < 45.65f)
			{
				//uses hurt_big instead; for touches from air.
				if (_pCombat._isAirAttacked)
				{
					_pVisual.Send_CrossFadeAnim("hurt_big", 0, 1, LatencyCheck.IGNORE_LATENCY);
					_pVisual.Rpc_PreventRotationLerp(0.45f);
				}
				else
				{
					_pVisual.Send_CrossFadeAnim("hurt_small", 0, 1, LatencyCheck.IGNORE_LATENCY);
				}
			}
			else
			{
				_pVisual.Send_CrossFadeAnim("hurt_big", 0, 1, LatencyCheck.IGNORE_LATENCY);
				_pVisual.Rpc_RandomSpinPlayerModel(95.9f);
				_pVisual.Rpc_PreventRotationLerp(0.65f);
			}

			//set victim's rotation here:
			if (_dmgStruct._dir != Vector3.zero)
			{
				Target_SetRotation(Quaternion.LookRotation(-_dmgStruct._dir));
			}


			//execute standard bump unless aerial-attack
			//reset combat-state if attacked from the air.
			if (_touchSize >= 45.65f || _pCombat._isAirAttacked)
			{
				//if player was attacked by a fall-attacking creep, a false-knockdown prevention is applied
				_pMove.Target_SetBounceParams(UnityEngine.Random.Range(13.5f, 23.69f), UnityEngine.Random.Range(-12.65f, -20.45f), 30.15f);
				// Big hits and air attacks also bounce the player, briefly lock movement,
				// interrupt combat and stop any cast.
				_pMove.Target_LockMovement(MovementLockType.Soft_lock_bounce, 0.025f);
				_pCombat.Server_InterruptCombat(true);

				if (_pCasting._isCasting)
				{
					_pCasting.Server_InterruptCast();
				}
			}

			if (_touchSize != 0)
			{
				// A non-zero force always bumps the player, with up to 9.5 extra downward speed
				// chosen at random.
				float _vlc = UnityEngine.Random.Range(0f, 9.5f);
				_pMove.Target_InitJump(_touchSize, -_touchSize - _vlc, 45.5f);
			}


			//stop cast if player is hurt while casting
			if (_isPlayer._currentPlayerAction == PlayerAction.Casting)
			{
				//hurt while casting Recall-Skill = instant interruption
				if (_pCasting._currentCastSkill == _pCasting._recallSkill)
				{
					// While casting, the recall skill is interrupted outright, and any other cast
					// loses 0.5 from its cast timer.
					_pCasting.Server_InterruptCast();
				}
				else
				{
					//else, do slight interruption while casting.
					_pCasting._castTimer -= 0.5f;
				}
			}

			_isPlayer._isHurt = true; //prevent multi-touch if player is already hurt.
			// Further hits are ignored while _isHurt stays set; this value is the buffer the hurt
			// state starts with.
			_isPlayer._currentHurtBuffer = 0.125f;
		}
		#endregion
	}

	/// <summary>
	/// Sends the rotation to this entity's owning client, which applies it to its own transform.
	/// </summary>
	[TargetRpc]
	private void Target_SetRotation(Quaternion _rotation)
	{
		transform.rotation = _rotation;
	}
    #endregion

    #region TARGETED
    //////////////////////////////////////////////////////////
    /// TARGETED //////////////////////////////////////////////

    [Header("Targeting")]
    public bool _isTargeted = false;
    #endregion
}
