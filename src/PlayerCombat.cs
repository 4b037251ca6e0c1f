using Mirror;
using System.Collections;
using UnityEngine;

public class PlayerCombat : NetworkBehaviour
{
    // Components
    private Player              _player;
    private PlayerMove          _pMove;
    private PlayerInventory     _pInventory;
    private PlayerEquipment     _pEquipment;
    private PlayerVisual        _pVisual;
    private PlayerSound         _pSound;
    private PlayerStats         _pStats;
    private StatusEntity        _statusEntity;
    private float               _currentCommandTimer;
    private bool                _commandBuffer;
    private float               _currentAttackConditionBuffer;
            

    [Header("Weapon Sheathing")]
    [SyncVar(hook = nameof(OnWeaponSheatheChange))]
    public  WeaponSheatheCondition _currentSheathCondition    = WeaponSheatheCondition.PutAway;
    [SerializeField] private float _commandBufferTimer        = 0.65f;
    [SerializeField] private float _quickSwapBufferTimer      = 0.25f;

    [Header("Player Combat Params")]
    public  int                     _currentSwingState        = 0;
    private int                     _maxSwingState            = 0;
    public  ScriptableWeaponType    _currentScriptableWeaponType;
    public  ScriptableWeaponType    _unarmedScriptableWeaponType;
    [SerializeField] private        Transform   _airAttackCastPos;

    private bool                    _allowComboResetBuffer    = true;
    private float                   _attackSwingCooldown;
    private float                   _maxComboResetBuffer;
    private float                   _currentComboResetBuffer;
    private float                   _lastClickedTime;

    public  bool                    _isAirAttacked            = false;
    public  bool                    _localAirAttackInput      = false;
    
    [Header("Equipped Weaponry")]
    public  ScriptableWeapon        _equippedWeapon;
    public  ScriptableShield        _equippedShield;
    [HideInInspector]
    public  EquipData               _foundWeaponEquip;
    [HideInInspector]
    public  EquipData               _foundAltWeaponEquip;
    [HideInInspector]
    public  EquipData               _foundShieldEquip;
    // Changing the value on the server prompts ALL clients to update the damage collider on their client by the _scriptWeapon assigned.
    [SyncVar]                       
    public  bool                    _isUsingAltWeapon         = false;
    private bool                    _isUnarmed                = true;
    
    [Header("Weapon Params")]
    public  Collider            _meleeHitBox;
    public  Collider            _meleeJumpHitBox;
    [SerializeField] DamageCollider _meleeDamageCollider;
    [SerializeField] DamageCollider _meleeJumpDamageCollider;

    [Header("Charge Weapon Params")]
    public  bool                _isChargingWeapon          = false;
    [Header("Ranged Weapon Params")]
    public  Transform           _rangeWeaponBulletPos;
    public float                _maxChargeInputBuffer       = 0.08f;
    private int                 _currentChargeInterval      = 0;
    private int                 _maxChargeInterval          = 0;
    private float               _currentChargeBuffer        = 0;
    private float               _chargeInputBuffer          = 0;

    [Header("Blocking Params")]
    [SyncVar(hook = nameof(OnBlockingChange))]
    public bool         _isBlocking                 = false;
    public float        _blockControlBuffer         = 0;
    private float       _staminaReductionRate       = 0f;
    private bool        _localBlockingInput         = false;

    private void Awake()
    {
        // Component Assignments.
        _player                             = GetComponent<Player>();
        _pMove                              = GetComponent<PlayerMove>();
        _pInventory                         = GetComponent<PlayerInventory>();
        _pEquipment                         = GetComponent<PlayerEquipment>();
        _pVisual                            = GetComponent<PlayerVisual>(); 
        _pSound                             = GetComponent<PlayerSound>();
        _pStats                             = GetComponent<PlayerStats>();
        _statusEntity                       = GetComponent<StatusEntity>();

        // Default hitboxes to be off after initial weapon load.
        _meleeHitBox.enabled                = false;
        _meleeJumpHitBox.enabled            = false;
    }
    private void Update()
    {
        Handle_EquippedWeaponry();           // Check and update equipped weaponry.

        Server_BufferingParams();            // Server buffer to restrict actions from being spammed.

        Server_Handle_BlockCondition();      // Handle the server-sided block mechanic for players.

        // Everything above this check runs for every copy of this player on every peer. The
        // server-side handlers are ServerCallback methods, so they only do work where the server
        // is active. Everything below runs only for the owning client, and only while it is not
        // buffering.
        if(!isLocalPlayer || _player._bufferingStatus)                          // Restricts the client from continuing further defrostment if not the local player.         
            return;

        if(_player._currentPlayerCondition != PlayerCondition.Active)           // Restrict from being able to do combat functions if the player is not noramlly active.
            return;

        Client_BufferingParams();           // Client buffer to restrict actions from being spammed.

        Client_Handle_WeaponSheatheControl();                   // Handle the sheathing a weapon control when using CombatControl.
        Client_Handle_QuickSwapWeaponControl();                 // Handle the dual-weapon switching control.
        Client_Handle_CombatControl();                          // Control the player combat actions.
    }
    /// <summary>
    /// Runs every frame on every peer and rebuilds weapon state from the equipment slots. Any peer
    /// can therefore derive the same colliders, clips and timings from the synced equipment and
    /// _isUsingAltWeapon without extra messages.
    /// </summary>
    private void Handle_EquippedWeaponry()
    {
        // Function is called on clients to determine what equipped weapon to use and what scriptable weapon type.
        bool hasWeapon() 
        {
            if(_isUsingAltWeapon) 
            {
                if(_foundAltWeaponEquip._scriptableEquip != null)
                    return true;
                else
                    return false;
            }
            else
            {
                if(_foundWeaponEquip._scriptableEquip != null) 
                    return true;
                else
                    return false;
            }
        }

        // Look for equipped weaponry from player equipments.
        for (int i = 0; i < _pEquipment._equips.Length; i++)
        {
            // Apply to scriptable weapon when weapon is found to alter attacking conditions.
            switch(_pEquipment._equips[i]._equipTag) 
            {
                case "Weapon" :
                    // If several slots share a tag, the last one wins. If no slot carries a tag,
                    // the matching _found field keeps the value from an earlier frame, because
                    // nothing here clears it.
                    _foundWeaponEquip       = _pEquipment._equips[i];
                    break;
                case "Alt Weapon" :
                    _foundAltWeaponEquip    = _pEquipment._equips[i];
                    break;
                case "Shield" :
                    _foundShieldEquip       = _pEquipment._equips[i];
                    break;
            }
        }
        
        // Only the active slot counts. When _isUsingAltWeapon is true and the alt slot is empty,
        // the player is treated as unarmed even if the main slot holds a weapon. This branch
        // repeats every frame while unarmed.
        if(!hasWeapon())            // This will result in removal of the equipped weaponry.
        {
            // Apply Default Attacking State when Weapon is Removed.
            if(_pVisual._raceModelED)
                _pVisual._raceModelED.Remove_WeaponDisplay();

            // Only the server may write the SyncVar. Clients pick up the PutAway change through
            // OnWeaponSheatheChange.
            if(isServer)
                _currentSheathCondition = WeaponSheatheCondition.PutAway;

            _meleeDamageCollider._combatElement = GameManager._current._statLogics._defaultCombatElement;
            _meleeJumpDamageCollider._combatElement = GameManager._current._statLogics._defaultCombatElement;

            _meleeDamageCollider._scriptWeapon = null;
            _meleeJumpDamageCollider._scriptWeapon = null;

            _maxSwingState = 0;
            _maxChargeInterval = 0;

            _currentScriptableWeaponType = _unarmedScriptableWeaponType;
            _pVisual.Local_CrossFadeAnim("Hold_None", 0, 2);

            _attackSwingCooldown = _currentScriptableWeaponType._attackSwingCooldown;
            _maxComboResetBuffer = _currentScriptableWeaponType._maxComboResetBuffer;

            _meleeHitBox.transform.localScale = new Vector3(3.5f, 3.5f, 3.5f);

            _equippedWeapon = null;

            _isUnarmed = true;
        }
        else                        // This will result with applying the new weapon.
        {
            // Get Equipped Weapon.
            if(_isUsingAltWeapon) 
                _equippedWeapon = (ScriptableWeapon)_foundAltWeaponEquip._scriptableEquip;
            else
                _equippedWeapon = (ScriptableWeapon)_foundWeaponEquip._scriptableEquip;

            // Apply to Model.
            if(_pVisual._raceModelED)
                _pVisual._raceModelED.Apply_WeaponDisplay(_equippedWeapon);

            // Apply Weapon-Type to Player Combat Variables.
            _attackSwingCooldown = _equippedWeapon.weaponType._attackSwingCooldown;
            _maxComboResetBuffer = _equippedWeapon.weaponType._maxComboResetBuffer;

            _maxSwingState = _equippedWeapon.weaponType._maxSwingStates;
            _maxChargeInterval = _equippedWeapon.weaponType._maxChargeIntervals;
            _maxChargeInputBuffer = _equippedWeapon.weaponType._chargeInputBuffer;

            _currentScriptableWeaponType = _equippedWeapon.weaponType;
            _meleeHitBox.transform.localScale = _currentScriptableWeaponType._hitboxScale;

            _meleeDamageCollider._scriptWeapon = _equippedWeapon;
            _meleeJumpDamageCollider._scriptWeapon = _equippedWeapon;

            _meleeDamageCollider._dmgType = _equippedWeapon.weaponType._combatType;
            _meleeJumpDamageCollider._dmgType = _equippedWeapon.weaponType._combatType;

            _meleeDamageCollider._dmgWeight = _equippedWeapon.weaponType._damageWeight;
            _meleeJumpDamageCollider._dmgWeight = _equippedWeapon.weaponType._damageWeight;

            // Apply Weapon's Combat Element
            if(_equippedWeapon._combatElement)
                _meleeDamageCollider._combatElement = _equippedWeapon._combatElement;
            else
                _meleeDamageCollider._combatElement = GameManager._current._statLogics._defaultCombatElement;

            // Apply Weapon Modifier's Combat Element
            var foundEquip = _isUsingAltWeapon ? _foundAltWeaponEquip._heldItem : _foundWeaponEquip._heldItem;

            // An index of -1 means the held item has no modifier. A modifier element overrides the
            // weapon element on the ground hitbox only. The jump hitbox below always uses the
            // weapon element or the default.
            if(foundEquip._modifierIndex > -1) 
            {
                if(_equippedWeapon._equipModifierSlots != null) 
                {
                    var foundModifier   = _equippedWeapon._equipModifierSlots[foundEquip._modifierIndex]._equipModifier;

                    if(foundModifier._modifierElement)
                        _meleeDamageCollider._combatElement = foundModifier._modifierElement;
                }
            }
            
            // For Jump Attacks, Check for Weapon's Combat Element, otherwise use default combat stats.
            if(_equippedWeapon._combatElement)
                _meleeJumpDamageCollider._combatElement = _equippedWeapon._combatElement;
            else
                _meleeJumpDamageCollider._combatElement = GameManager._current._statLogics._defaultCombatElement;

            _meleeJumpDamageCollider._isPersistantDamage = _equippedWeapon.weaponType._jumpAtkPersistantDamage;
            _meleeJumpDamageCollider._outputBuffer = _equippedWeapon.weaponType._persistantDamageRate;

            _isUnarmed = false;
        }

        // The shield is resolved independently of the weapon branch, so a shield can stay equipped
        // while the player is unarmed.
        if(_foundShieldEquip._scriptableEquip != null)
            _equippedShield = (ScriptableShield)_foundShieldEquip._scriptableEquip;
        else
            _equippedShield = null;
    }

    [Command]
    private void Cmd_InitAttackAction(float _buffer) 
    {
        // Command arguments come from the client, so NaN and negative buffers are dropped before
        // they touch server state.
        if(!_equippedWeapon || float.IsNaN(_buffer) || _buffer < 0f)
            return;

        // Limit the buffer to the longest action buffer of the equipped weapon type.
        float maxBuffer = Mathf.Max(
            _equippedWeapon.weaponType._attackActionBuffer,
            _equippedWeapon.weaponType._jumpAttackActionBuffer,
            _equippedWeapon.weaponType._chargeAttackCooldown);
        // Caps the requested buffer at the longest buffer this weapon type can legitimately ask
        // for. For example, with attack 0.5, jump attack 0.8 and charge cooldown 1.2, a request of
        // 5 becomes 1.2.
        _buffer = Mathf.Min(_buffer, maxBuffer);

        _player._currentPlayerAction = PlayerAction.Attacking;
        _currentAttackConditionBuffer = _buffer;
    }

    [ServerCallback]
    private void Server_BufferingParams() 
    {
        // Manage the attack buffering, attack actions will not persist if not completed.
        if(_currentAttackConditionBuffer > 0)
            _currentAttackConditionBuffer -= Time.deltaTime;

        // The reset only happens on the frame a running buffer crosses below zero. A buffer that
        // is already 0 never triggers it. The buffer is zeroed before the air-attack check, so an
        // air-attacking player keeps their action here until a new buffer is set.
        if(_currentAttackConditionBuffer < 0)
        {
            _currentAttackConditionBuffer = 0;

            if(_player._currentPlayerAction == PlayerAction.Attacking || _player._currentPlayerAction == PlayerAction.Blocking) 
            {
                if(_isAirAttacked)
                    return;

                _player._currentPlayerAction = PlayerAction.Idle;
            }
        }
    }
    [ClientCallback]
    private void Client_BufferingParams() 
    {
        if(_player._currentPlayerAction == PlayerAction.Attacking || _isChargingWeapon) 
        {
            if(_isChargingWeapon)
                _pMove._attackMovementSpeedModifier = _currentScriptableWeaponType._chargeMovSpeedDecrease;
            else
                _pMove._attackMovementSpeedModifier = _currentScriptableWeaponType._movSpeedDecrease;

            _pMove._currentRevUpSpeed = 0;
        }
        else
            _pMove._attackMovementSpeedModifier = 0;

        // The flag is sampled before the decrement, so it trails the timer by one frame.
        _commandBuffer = _currentCommandTimer > 0;
        
        if(_currentCommandTimer > 0)
            _currentCommandTimer -= (0.1f) * Time.deltaTime;

        if(_currentCommandTimer < 0)
            _currentCommandTimer = 0;

        if(!_allowComboResetBuffer)
            return;
        
        if(_currentComboResetBuffer > 0) 
            _currentComboResetBuffer -= (1.25f) * Time.deltaTime;
        else {
            _currentComboResetBuffer = 0;
            _currentSwingState = 0;
        }
    }

    [ClientCallback]
    private void Client_Handle_QuickSwapWeaponControl() 
    {
        if(Input.GetKeyDown(KeyCode.Q)) {
            Init_QuickSwapWeapon();
        }
    }

    private void Init_QuickSwapWeapon() 
    {
        if(!Client_QuickSwap_Condition())       // This condition checks for whether swapping the weapon is avaliable.
            return;

        Cmd_QuickSwapWeapon();                  // This will trigger the server to swap to the other weapon.
        _currentSwingState = 0;

        _pSound._aSrcPlayerUI.PlayOneShot(_pSound._weaponQuickSwitchSfx, 0.45f);
        _pVisual.Send_CrossFadeAnim("Empty", 0f, 3, LatencyCheck.IGNORE_LATENCY);

        _currentCommandTimer = _quickSwapBufferTimer;
    }

    private bool Client_QuickSwap_Condition() 
    {
        if(_isChargingWeapon)
            return false;

        if(_player._inChat)
            return false;

        if(_commandBuffer)
            return false;

        if(_player._currentPlayerAction != PlayerAction.Idle) 
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Busy");
            return false;
        }

        if(_pMove._movementLockType != MovementLockType.None) 
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Stunned");
            return false;
        }

        if(_player._currentPlayerCondition == PlayerCondition.Dead) 
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("You're Dead");
            return false;
        }

        return true;
    }

    [Command]
    private void Cmd_QuickSwapWeapon() 
    {
        // Toggling the SyncVar is enough. On each peer, Handle_EquippedWeaponry picks the other
        // slot on the following frame. Stats are recalculated here because they depend on the
        // active weapon.
        _isUsingAltWeapon = !_isUsingAltWeapon;
        _pStats.Apply_StatCalculations();
    }

    [Command]
    public void Cmd_SheatheWeapon(WeaponSheatheCondition _sheatheType) 
    {
        // An enum value sent over the network can hold any underlying integer, so undefined values
        // are rejected.
        if(!System.Enum.IsDefined(typeof(WeaponSheatheCondition), _sheatheType))
            return;

        _currentSheathCondition = _sheatheType;                                                                  // Prompt the sheathed weapon to trigger on all client-ends. 
    }

    // Called on EACH CLIENT when the server changes the sheath value. 
    public void OnWeaponSheatheChange(WeaponSheatheCondition _oldValue, WeaponSheatheCondition _newValue) => StartCoroutine(Queue_WeaponSheatheCondition());

    private IEnumerator Queue_WeaponSheatheCondition() 
    {
        // The do-while always yields at least one frame, even when the model is already present.
        do // Wait until the weapon has been loaded on the client's side.
            yield return null;    
        while(!_pVisual._playerRaceModel);

        // Reads the SyncVar at this point rather than the hook's _newValue. If the value changed
        // again during the wait, the latest state is the one played.
        switch(_currentSheathCondition)
        {
            case WeaponSheatheCondition.TakenOut :              // Take the weapon out.

                _pVisual.Local_CrossFadeAnim(_currentScriptableWeaponType._weaponTypeSheatheClipHandle, 0f, 2);                    // Play animation clip for sheathed

                if(_pVisual._playerRaceModel)
                    _pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.Pissed, 0.95f);

                break;
            case WeaponSheatheCondition.PutAway :               // Put the weapon away.

                _pVisual.Local_CrossFadeAnim(_currentScriptableWeaponType._weaponTypeUnsheatheClipHandle, 0f, 2);                   // Play animation clip for unsheathed

                if(_pSound._aSrcGeneral.enabled) 
                    _pSound._aSrcGeneral.PlayOneShot(_pSound._generalSounds[6], 0.45f);  

                break;
            default :
                yield break;
        }
    }
    [ClientCallback]
    private void Client_Handle_WeaponSheatheControl() 
    {
        if(!Client_SheatheControl_Condition())  // This condition checks for whether sheathing the weapon is avaliable. 
            return;

        bool sheatheWeaponControl = Input.GetKeyDown(KeyCode.Z);                                                                // Determines input for sheathing the weapon.
        // Holding the block button while sheathed also draws the weapon, but only with stamina
        // left.
        bool sheatheWeaponKeyControl = Input.GetKey(KeyCode.Mouse1) && !_player._inUI && _statusEntity._currentStamina > 0;     // Determines input for taking out the weapon when blocking.
        bool attackWeaponControl = Input.GetKey(InputControlManager.current.attack) && !_player._inUI;                          // Determines input for taking out the weapon.

        bool isSheathed = _currentSheathCondition == WeaponSheatheCondition.PutAway;        // Determines whether weapon is sheathed.
        
        if(isSheathed) 
        {
            // While sheathed, the combo is pinned to its first swing.
            _currentSwingState = 0;

            if(sheatheWeaponKeyControl || sheatheWeaponControl || attackWeaponControl) 
            {
                if(_pMove._currentMovementAction == MovementAction.Climbing)        // Restrict from unsheathing weapon while climbing.
                    return;

                if(_pMove._currentMovementAction == MovementAction.OnLedge)         // Restrict from unsheathing weapon while on-ledge.
                    return;
                    
                Cmd_SheatheWeapon(WeaponSheatheCondition.TakenOut);                 // This will trigger the server to unsheathe the weapon.
                _currentCommandTimer = _commandBufferTimer;
            }
        }
        else
        {
            if(sheatheWeaponControl) 
            {
                Cmd_SheatheWeapon(WeaponSheatheCondition.PutAway);                          // This will trigger the server to sheathe the weapon.      
                _currentCommandTimer = _commandBufferTimer;
            }
        }

    }

    private bool Client_SheatheControl_Condition() 
    {
        if(_player._currentPlayerAction != PlayerAction.Idle)
            return false;

        if(_pMove._movementLockType != MovementLockType.None)
            return false;

        if(_isChargingWeapon)
            return false;

        if(_player._inChat)
            return false;

        if(_commandBuffer)
            return false;

        if(_isUnarmed)
            return false;

        return true;
    }

    // Server Methods.
    [Command]
    public void Cmd_InterruptCombat(bool _resetAnimation) 
    {
        Server_InterruptCombat(_resetAnimation);
    }
    [ServerCallback]
    public void Server_InterruptCombat(bool _resetAnimation) 
    {
        // Only an attack is cancelled here. A Blocking action is left for the block handling to
        // manage.
        if(_player._currentPlayerAction == PlayerAction.Attacking)
            _player._currentPlayerAction = PlayerAction.Idle;

        // Sends 0 to every client so that any visible charge effect is cleared.
        Rpc_WeaponChargeDisplay(0);

        Init_CombatInterruption(_resetAnimation);
        // On a host, Init_CombatInterruption runs both here and through this Rpc. Each run sets
        // the same values, so repeating it leaves the same state.
        Rpc_InterruptCombat(_resetAnimation);
    }

    // Client Methods.
    [ClientRpc]
    private void Rpc_InterruptCombat(bool _resetAnimation) 
    {
        Init_CombatInterruption(_resetAnimation);
    }

    // Shared Methods.
    private void Init_CombatInterruption(bool _resetAnimation) 
    {
        if(_resetAnimation)
            _pVisual.Send_CrossFadeAnim("Empty", 0f, 3, LatencyCheck.IGNORE_LATENCY);

        _currentSwingState = 0;
        _meleeHitBox.enabled = false;
        _meleeJumpHitBox.enabled = false;
        _isAirAttacked = false;
        _localAirAttackInput = false;
        _chargeInputBuffer = 0f;
        _currentChargeBuffer = 0f;
        _isChargingWeapon = false;
    }

    [ClientCallback]
    private void Client_Handle_CombatControl() 
    {
        if(!Input.GetKey(InputControlManager.current.attack) || _isBlocking)                 // Always reset charge buffer if attack button is not held.
            _chargeInputBuffer = 0f;

        if(_isChargingWeapon && _player._inUI)                                          // Instantly release weapon charge if in a UI.
            Release_WeaponCharge();

        // Runs before the combat restrictions so that a landing or wall hit from a jump attack is
        // still processed while attacking, in UI or otherwise restricted.
        Handle_JumpAttack();                    // Handle jump attacks of the player if airborne.

        if(!Client_CombatControl_Condition())   // Client Sided Restrictions to Combat Inputs.
            return;

        // Block input is handled before the movement-lock check, so releasing the block still
        // reaches the server while locked.
        Handle_BlockControl();                  // Handle the block control.

        if(_pMove._movementLockType != MovementLockType.None)          // Skip execution if the player is movement-locked (soft-locked, mid-way jumped actions, etc.) 
            return;

        Handle_ChargeAttack();                  // Handle charging with the weapon
        
        // Charging was already handled above. Blocking only stops tap attacks, and the charge
        // buffer is held at 0 while blocking.
        if(_isBlocking)
            return;

        Client_TapAttack_Condition();           // Client-sided inputs for attacking which is determined by the weapon type.
    }
        
    // Blocking Mechanics.
    private void OnBlockingChange(bool _oldBool, bool _newBool) 
    {
        void Apply_BlockRestrictions(bool _state) 
        {
            // Play block animation.
            if(!_state) 
            {
                _pVisual.Local_CrossFadeAnim("Empty", 0f, 3);
                _pVisual._blockOrbEffect.setScale = Vector3.zero;
            }
        }

        Apply_BlockRestrictions(_newBool);

        if(!_newBool)
            return;

        // Play block animation.
        _pVisual.Local_CrossFadeAnim("Block_NoShield", 0f, 3);
        _pVisual._blockOrbEffect.setScale = new Vector3(6.5f, 6.5f, 6.5f);
        _pVisual._preventRotationLerp = false;

        // Only the owning client asks the server to reset the model spin. This avoids one request
        // per observer.
        if(isLocalPlayer)
            _pVisual.Cmd_ResetSpinPlayerModel();
    }

    [ServerCallback]
    private void Server_Handle_BlockCondition() 
    {
        // Buffering or hanging on a ledge forces the block off on the server whatever the client
        // sends.
        if(_player._bufferingStatus || _pMove._currentMovementAction == MovementAction.OnLedge) 
        {
            _staminaReductionRate = 0;
            _isBlocking = false;
            return;
        }

        if(!_isBlocking) 
        {
            _staminaReductionRate = 0;
            return;
        }
        else 
        {
            // One stamina point is drained each time the accumulator reaches
            // _blockStaminaReductionRate seconds. For example, a rate of 0.5 drains 2 stamina per
            // second.
            if(_staminaReductionRate < GameManager._current._statLogics._blockStaminaReductionRate)
                _staminaReductionRate += Time.deltaTime;

            if(_staminaReductionRate >= GameManager._current._statLogics._blockStaminaReductionRate) 
            {
                _statusEntity._currentStamina -= 1;
                _staminaReductionRate = 0;
            }

            if(_statusEntity._currentStamina <= 0) 
            {
                // The owning client must also clear its local input. Otherwise it would believe it
                // is still blocking and never send a new block command.
                Target_CancelBlock();
                _isBlocking = false;
            }

            // Lock the player's momentum
            _currentAttackConditionBuffer = 0.15f;
            _player._currentPlayerAction = PlayerAction.Blocking;

            // Only a server with no local client sends the clip here. Peers with a client side
            // play it from OnBlockingChange.
            if(isServerOnly) {
                _pVisual.Send_CrossFadeAnim("Block_NoShield", 0f, 3, LatencyCheck.IGNORE_LATENCY);
            }
        }
    }

    [ClientCallback]
    private void Handle_BlockControl()
    {
        if(_pMove._currentMovementAction == MovementAction.Dashing)             // Always restrict attack if the client is currently dashing.
            return;

        if(_player._isHurt)                                                     // Always restrict block if player is being hurt.
            return;

        int currentStamina = _statusEntity._currentStamina;

        if(_blockControlBuffer > 0)
            _blockControlBuffer -= Time.deltaTime;

        if(_blockControlBuffer < 0)
            _blockControlBuffer = 0;

        if(Input.GetKey(KeyCode.Mouse1)) 
        {
            // You are out of stamina, therefore, you're fatigued to block.
            if(currentStamina <= 0) 
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Fatigued");
                return;
            }

            // Restrict from spamming the command to the server.
            if(_blockControlBuffer > 0f)
                return;

            // Edge-triggered: one command per press and one per release, each followed by a
            // 0.35-second pause before another can be sent.
            if(!_localBlockingInput) 
            {
                Cmd_ApplyBlockCondition(true);
                _blockControlBuffer = 0.35f;
                _localBlockingInput = true;
            }
        } 
        else 
        {
            // Cancel blocking.
            if(_localBlockingInput) 
            {
                Cmd_ApplyBlockCondition(false);
                _blockControlBuffer = 0.35f;
                _localBlockingInput = false;
            }
        }
    }

    [Command]
    private void Cmd_ApplyBlockCondition(bool _isTrue) 
    {
        if(_isTrue) 
        {
            // Starting a block cancels any attack or charge in progress but keeps the current
            // animation.
            Server_InterruptCombat(false);
        }

        _isBlocking = _isTrue;
    }

    [TargetRpc]
    public void Target_CancelBlock() 
    {
        // Prevent from sending block apply commands until blocking is truly canceled past host connection.
        _localBlockingInput = false;
        // The 0.35-second pause stops the client from sending a new block command before the
        // server-side cancel has settled.
        _blockControlBuffer = 0.35f;
    }

    private bool Client_CombatControl_Condition() 
    {
        if(_player._inChat || _player._inUI)                                        // Always restrict attack if the client has an open user-interface or chat dialogue. 
            return false;

        
        if(_player._currentPlayerAction != PlayerAction.Idle &&                     // Restrict attack if the client does not have an idle status or in a attacking state.
           _player._currentPlayerAction != PlayerAction.Attacking &&
           _player._currentPlayerAction != PlayerAction.Blocking)
            return false;

        if(_pMove._currentMovementAction == MovementAction.Climbing || _pMove._currentMovementAction == MovementAction.OnLedge)             // Null execution entirely if the client is currently climbing.
            return false;

        if(_pMove._dashActionBuffer)                                        // Always restrict attack if the client is currently dashing.
            return false;

        // At 200 or more latency, the sheath requirement is skipped, and dashing and the command
        // buffer block input instead. Below that, the weapon must be taken out.
        if(_player._latency >= 200) 
        {
            if(_pMove._currentMovementAction == MovementAction.Dashing || _pMove._currentMovementAction == MovementAction.JumpDashing)      // Always restrict attack if the client is currently dashing.
                return false; 

            if(_commandBuffer)
                return false;
        }
        else 
        {
            if(_currentSheathCondition != WeaponSheatheCondition.TakenOut) {
                return false;
            }
        }

        return true;
    }

    private void Client_TapAttack_Condition() 
    {
        if(!_equippedWeapon)
            return;
        
        _allowComboResetBuffer = true;
        
        // With hold-to-attack, Init_Attack is called every frame the button is held. The rate is
        // still limited by _lastClickedTime.
        if(_currentScriptableWeaponType._autoAttackOnHold) 
        {
            if(Input.GetKey(InputControlManager.current.attack))
                Init_Attack();
        }
        else if(Input.GetKeyDown(InputControlManager.current.attack)) 
        {
            Init_Attack();
        }
    }

    [ClientCallback]
    private void Init_Attack() 
    {
        if(_player._inChat || _player._inUI)
            return;

        // _lastClickedTime holds the earliest time of the next attack, not the time of the last
        // click.
        if(Time.time < _lastClickedTime)                // Prevent spamming and restrict a cooldown between attacks.
            return;

        if(_isAirAttacked)
            return;

        LayerMask layer = LayerMask.GetMask("Ground");
        PhysicsScene scene = gameObject.scene.GetPhysicsScene();

        // True when a sphere of radius 0.65 finds no ground within 3.25 units below the player.
        bool noGroundInFall = !scene.SphereCast(transform.position, 0.65f, Vector3.down, out RaycastHit _, 3.25f, layer);

        // A jump attack needs either a long fall (air time over 4.65 with no ground close below)
        // or a jump input after 0.65 of air time. In both cases midair control must not already be
        // locked.
        bool _canJumpAttack = _currentScriptableWeaponType._allowJumpAttack && 
        ((_pMove._airTime > 4.65f && !_pMove._lockControlMidair && noGroundInFall) ||
        (_pMove._airTime > 0.65f && _pMove._isJumpInput && !_pMove._lockControlMidair));

        if(!_canJumpAttack)
            Client_AttackAnimation(ref _canJumpAttack);
        else
            Client_JumpAttackAnimation(ref _canJumpAttack);

        _lastClickedTime = Time.time + _attackSwingCooldown;        // Apply cooldown, so that attacks are not spammed.
        _currentComboResetBuffer = _maxComboResetBuffer;            // Add buffer before resetting combo to idle.
    }

    private void Client_AttackAnimation(ref bool _canJumpAttack) 
    {
        if(_canJumpAttack) 
            return;

        // Clip suffixes are 1-based. With _maxSwingState 3, swing states 0 to 3 play clips
        // suffixed 1 to 4 before wrapping to 0. With 0, only clip 1 ever plays.
        _pVisual.Send_CrossFadeAnim(_currentScriptableWeaponType._weaponTypeAttackClipHandle + (_currentSwingState + 1), _currentScriptableWeaponType._smoothBetweenClips, 3, LatencyCheck.REF_LATENCY); // Apply animation clip.
        _currentSwingState++;                                                                                                                                   // For client, increase swing state by one.

        if(_currentSwingState > _maxSwingState)                                                                                                                 // Reset attacking state if swing state reaches more than the maximum swing state.
            _currentSwingState = 0;

        float buffer = _equippedWeapon.weaponType._attackActionBuffer;                      // Get the attack action's duration.
        // The server clamps this value to the weapon type's longest buffer.
        Cmd_InitAttackAction(buffer);                                                       // Apply the attack action in buffer.
    }

    private void Client_JumpAttackAnimation(ref bool _canJumpAttack) 
    {
        if(!_canJumpAttack) 
            return;
        
        if(_pMove._lockControlMidair) 
            return;

        // The lock is set before the jump so that Handle_JumpAttack and later attack checks see
        // it.
        _pMove._lockControlMidair = true;
        _pMove._movementLockType = MovementLockType.Soft_lock;


        _pMove.Init_Jump(     // Jump attack state value is reset to 0 when landing after jumping.
            _currentScriptableWeaponType._JumpAttackJumpForce, 
            _currentScriptableWeaponType._JumpAttackFowardForce, 
            _currentScriptableWeaponType._JumpAttackJumpGravityMultiply
        );

        _pVisual.Send_CrossFadeAnim("Jump", 0f, 0, LatencyCheck.IGNORE_LATENCY);     
        _pVisual.Send_CrossFadeAnim(_currentScriptableWeaponType._weaponTypeJumpAttackClipHandle, 0f, 3, LatencyCheck.IGNORE_LATENCY); 
        _currentSwingState = 0;

        // Handle_JumpAttack only proceeds once _isAirAttacked is also true.
        _localAirAttackInput = true;
    }

    [ClientCallback]
    private void Handle_JumpAttack() 
    {
        if(!_isAirAttacked || !_localAirAttackInput)
            return;

        // Ray-detect for any ground-surfaces in forward direction.
        LayerMask layer = LayerMask.GetMask("Ground");
        PhysicsScene scene = gameObject.scene.GetPhysicsScene();
        // Looks up to 3.25 units ahead of the cast point for ground-layer geometry.
        bool isHitWall = scene.Raycast(_airAttackCastPos.position, transform.forward, out RaycastHit _, 3.25f, layer);

        if(isHitWall) 
        {
            // Required to be set to true here, in order to remove sporadic bug of 'wallkicking'.
            _pMove._disableDoubleJumpAnim = true;

            // Hit the wall with double jump, trigger fall.
            _pVisual.Send_CrossFadeAnim("JumpAtk_HitWall", 0.01f, 3, LatencyCheck.IGNORE_LATENCY);
            _pVisual.Send_CrossFadeAnim("Fall", 0.01f, 0, LatencyCheck.IGNORE_LATENCY);

            _pVisual.Local_ResetSpinPlayerModel();
            _pVisual.Cmd_ResetSpinPlayerModel();

            // Same argument order as the jump attack above: jump force, forward force, gravity
            // multiplier. The negative forward force pushes the player back off the wall.
            _pMove.Init_Jump(25.5f, -20.5f, 45.5f);

            Cmd_InitAttackAction(_equippedWeapon.weaponType._jumpAttackActionBuffer);    // Prevent from jumping awkwardly soon after attacking on wall.
            _pMove._lockControlMidair = true;

            _isAirAttacked = false;
            _localAirAttackInput = false;

            // There is no return after the wall hit. The ground check below still runs this frame
            // with both flags already cleared.
            Cmd_InterruptCombat(false);
        }

        
        // Ray-detect for the ground
        if(!_pMove.RayGroundCheck()) 
            return;

        // Holding block on landing skips the landing lock and clip, so the block is not
        // overridden.
        if(!_localBlockingInput) 
        {
            _pMove.Apply_MovementLockCondition(MovementLockType.Soft_lock, 0.4f);
            _pVisual.Send_CrossFadeAnim(_currentScriptableWeaponType._weaponTypeJumpLandClipHandle, 0f, 3, LatencyCheck.IGNORE_LATENCY);
        }

        _pVisual.Local_ResetSpinPlayerModel();
        _pVisual.Cmd_ResetSpinPlayerModel();

        Cmd_InitAttackAction(_equippedWeapon.weaponType._jumpAttackActionBuffer);        // Trigger attack action buffer to start waiting.

        _isAirAttacked = false;
        _localAirAttackInput = false;
    }

    [ClientCallback]
    private void Handle_ChargeAttack() 
    {
        if(!_currentScriptableWeaponType._allowChargeAttack)
            return;

        if(_player._inChat || _player._inUI) {
            return;
        }

        if(Input.GetKey(InputControlManager.current.attack)) 
        {
            // Charging only begins after the button has been held for _maxChargeInputBuffer
            // seconds. With the default 0.08, shorter presses stay tap attacks.
            if(_chargeInputBuffer < _maxChargeInputBuffer)
                _chargeInputBuffer += Time.deltaTime;
            else 
            {
                // Each level takes _chargeTime seconds and stops at _maxChargeInterval. For
                // example, a charge time of 0.5 with two levels reaches level 2 about 1 second
                // after charging starts.
                if(_currentChargeInterval != _maxChargeInterval) 
                {
                    _currentChargeBuffer += Time.deltaTime;
                    if(_currentChargeBuffer >= _currentScriptableWeaponType._chargeTime) 
                    {
                        _currentChargeBuffer = 0;
                        _currentChargeInterval++;
                        Cmd_WeaponChargeDisplay(_currentChargeInterval);
                    }
                }
                else
                    _currentChargeBuffer = 0;

                if(!_isChargingWeapon && _chargeInputBuffer >= _maxChargeInputBuffer) {
                    _pVisual.Send_CrossFadeAnim(_currentScriptableWeaponType._weaponTypeChargeHandle, _currentScriptableWeaponType._smoothBetweenClips, 3, LatencyCheck.REF_LATENCY);
                    // The interval is reset when charging starts. This follows the increment above
                    // in the same frame, so a level reached in that frame is discarded.
                    _currentChargeInterval  = 0;
                    _isChargingWeapon       = true;
                }
            }
        }
        else 
        {
            if(_isChargingWeapon)
                Release_WeaponCharge();
        }
    }

    [Command]
    private void Cmd_WeaponChargeDisplay(int _value) 
    {
        // Checked against the server's own maximum, so a client cannot request a charge level its
        // weapon does not have.
        if(_value < 0 || _value > _maxChargeInterval)
            return;

        var playerAnimCtrl = GetComponentInChildren<PlayerModelAnimManager>();

        if(!playerAnimCtrl)
            return;

        playerAnimCtrl.Init_ChargeEffect(_value);    
        Rpc_WeaponChargeDisplay(_value);                // Routed to clients to display the following charge effects.
    }

    [ClientRpc]
    private void Rpc_WeaponChargeDisplay(int _value) 
    {
        var playerAnimCtrl = GetComponentInChildren<PlayerModelAnimManager>();

        if(!playerAnimCtrl)
            return;

        playerAnimCtrl.Init_ChargeEffect(_value);

        // Only levels 1 and 2 have sounds. Other values show the effect silently, and 0 clears it.
        switch(_value)
        {
            case 1 :
                _pSound._aSrcGeneral.PlayOneShot(_equippedWeapon.weaponType._chargeWeakSfx, 0.45f);
                break;
            case 2 :
                _pSound._aSrcGeneral.PlayOneShot(_equippedWeapon.weaponType._chargeSfx, 0.45f);
                break;
        }
    }

    [ClientCallback]
    private void Release_WeaponCharge() 
    {
        _lastClickedTime = Time.time + _attackSwingCooldown;        // Apply cooldown, so that attacks are not spammed.
        
        // Level 0 releases as the current normal swing. Level n uses charge handle n - 1, so the
        // handles array needs at least _maxChargeInterval entries.
        string clipHandle = _currentChargeInterval <= 0 ? _currentScriptableWeaponType._weaponTypeAttackClipHandle + (_currentSwingState + 1) : _currentScriptableWeaponType._weaponTypeChargeAttackHandles[_currentChargeInterval - 1];

        _pVisual.Send_CrossFadeAnim(clipHandle, _currentScriptableWeaponType._smoothBetweenClips, 3, LatencyCheck.REF_LATENCY);     // Based on charge status, use default or charged clip.
        Cmd_WeaponChargeDisplay(0);

        // The server clamps this value to the weapon type's longest buffer.
        Cmd_InitAttackAction(_equippedWeapon.weaponType._chargeAttackCooldown);

        _chargeInputBuffer = 0f;
        _currentChargeBuffer = 0f;
        _isChargingWeapon = false;
    }

    public void Init_ShootProjectile(int _swingState) 
    {
        // _swingState indexes both _weaponProjectiles and _weaponForces, so it must be within both
        // arrays.
        if(_equippedWeapon._weaponProjectiles[_swingState] == null) 
        {
            Debug.LogWarning("No weapon projectile object found on the scriptable weapon. Check it to make sure it does.");
            return;
        }

        GameObject projectileObject = PoolManager._current.GenerateObject(_equippedWeapon._weaponProjectiles[_swingState], string.Empty, 0f);
        projectileObject.transform.SetParent(gameObject.transform);
        projectileObject.transform.SetParent(null);
        projectileObject.transform.SetPositionAndRotation(_rangeWeaponBulletPos.position, _rangeWeaponBulletPos.rotation);

        // Assign parent object information.
        DamageCollider damageColl = projectileObject.GetComponentInChildren<DamageCollider>();
        damageColl._parentObject = gameObject;
        damageColl.Get_ParentObjectInfo(gameObject);
        damageColl._scriptWeapon = _equippedWeapon;

        // Element and force are only assigned on the server. On clients the projectile's collider
        // keeps whatever values it already had.
        if(isServer) 
        {
            // Assign combat element information from weapons.
            if(_equippedWeapon._combatElement)
                damageColl._combatElement = _equippedWeapon._combatElement;

            // Apply default forces.
            damageColl._damageForce = _currentScriptableWeaponType._weaponForces[_swingState];

            // Hacky edits.
            switch(_swingState) 
            {
                // Swings 1 and 2 also launch the owner. These are target calls, so the movement
                // runs on the owning client.
                case 1: _pMove.Target_InitJump(20f, -35f, 43.5f); _pMove.Target_LockLookRoationMidair(); break;
                case 2: _pMove.Target_InitJump(28f, -45f, 43.5f); _pMove.Target_LockLookRoationMidair(); break;
            }
        }
    }
}
