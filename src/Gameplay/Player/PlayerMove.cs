/*
 * Moves the local player's CharacterController each frame on the client. It reads input and turns
 * it into camera-relative motion, then adds an attack push, dashes, jumps, gravity, slope handling
 * and a teleport for falling out of the world. Update runs Handle_LocalPlayerControl, which calls
 * these steps in a fixed order, and then counts down the movement lock. Within this class,
 * _currentMovementAction changes only through Set_MovementAction, which also picks the animation
 * to cross-fade; most other branches read that state. RayGroundCheck is a query with side effects:
 * on contact it clears the jump counters and ends a jump or fall through
 * Reset_PlayerControllerParams, and the server pushes speed, jumps, bounces and locks to the
 * owning client.
 */
using System.Collections;
using UnityEngine;
using Mirror;

public class PlayerMove : NetworkBehaviour
{
    #region Components
    /// <summary>
    /// Sibling components, cached once in Awake; PlayerWater is the only one looked up in children.
    /// </summary>
    Player _player;
    PlayerClimbing _pClimb;
    PlayerTargeting _pTargeting;
    PlayerCasting _pCasting;
    PlayerVisual _pVisual;
    PlayerCombat _pCombat;
    PlayerWater _pWater;
    PlayerSound _pSound;
    #endregion

    #region General Movement
    /// <summary>
    /// The controller every Move call in this class goes through; Handle_Teleport disables it
    /// briefly.
    /// </summary>
    [Header("General Movement")]
    [SerializeField]
    CharacterController _playerController = null;
    /// <summary>
    /// Holds this frame's displacement, not a direction: speed times deltaTime along the normalized
    /// input, camera-relative, with y zeroed. It is forced to zero under any movement lock, chat or
    /// _lockControl, and many checks use a zero value to mean "no input".
    /// </summary>
    public Vector3 _worldSpaceInput;
    [Space]
    [SyncVar]
    public float _movSpeed;
    /// <summary>
    /// None lets input through. Hard_lock skips the whole per-frame control step. Soft locks are
    /// cleared by Handle_LocalPlayerMoveLockControl once their timer has run out on the ground.
    /// </summary>
    public MovementLockType _movementLockType = MovementLockType.None;
    public MovementAction _currentMovementAction = MovementAction.Idle;
    public bool _lockControl = false;
    public bool _lockControlMidair = false;
    public bool _castStrafeLock = false;
    /// <summary>
    /// Seconds left on a soft lock; it only counts down on frames where the player is grounded.
    /// </summary>
    float _movLockBuffer = 0f;

    /// <summary>
    /// Extra speed that builds by 1.15 per second while input is held, up to the stat maximum, and
    /// drops to zero on any frame without input.
    /// </summary>
    public float _currentRevUpSpeed = 0f;
    /// <summary>
    /// Added to move speed; at -80 or below, Handle_JumpControl also refuses jumps.
    /// </summary>
    public float _attackMovementSpeedModifier = 0f;
    public float slopeForce = 4f;
    /// <summary>
    /// Cleared by Lock_LookRotation until its timer calls Reset_LookRotationLock.
    /// </summary>
    bool _isLookDirection = true;
    /// <summary>
    /// lockDirectionToggle is the effective strafe flag, rebuilt each frame. lockDirectionKeyToggle
    /// keeps only the key's toggle state, so the forced overrides do not stay on after their
    /// conditions end.
    /// </summary>
    bool lockDirectionToggle = false;
    bool lockDirectionKeyToggle = false;
    #endregion

    #region Gravity
    /// <summary>
    /// gravityScale is overwritten with defaultGravScale every time Reset_PlayerControllerParams
    /// runs, so the inspector value only lasts until the first reset.
    /// </summary>
    [Header("Gravity")]
    [SerializeField]
    float gravityScale = 0.8f;
    /// <summary>
    /// Recomputed in every Handle_Gravity call.
    /// </summary>
    Vector3 _gravity;
    [SerializeField]
    float _baseGravityMultiplier;
    /// <summary>
    /// Rate at which _airTime grows per second in the air. It is reset to _baseGravityMultiplier on
    /// landing, and a jump replaces it only when that jump passes a positive multiplier.
    /// </summary>
    float gravMultiply;

    /// <summary>
    /// Length of the short downward sphere cast in RayGroundCheck.
    /// </summary>
    [SerializeField]
    float groundDetection = 0.02f;
    [SerializeField]
    float defaultGravScale = 0.65f;
    [SerializeField]
    float defaultStepOffset = 1.65f;
    /// <summary>
    /// Used both as the controller's slope limit and as the angle a hit normal must exceed from up
    /// before IsSlidingOnSlope reports a slide.
    /// </summary>
    [SerializeField]
    float defaultSlopeOffset = 90f;

    public float _underwaterGravityScaleMod = 0f;
    [Space]
    public float _airTime = 0f;

    /// <summary>
    /// Has side effects: it calls RayGroundCheck, which may reset jump state, and it stores the hit
    /// normal and the slide velocity that Handle_MovementApplication applies.
    /// </summary>
    bool IsSlidingOnSlope
    {
        get
        {
            if (!isLocalPlayer) return false;
            if (_currentMovementAction == MovementAction.OnLedge ||
                _currentMovementAction == MovementAction.Climbing)
            {
                return false;
            }

            PhysicsScene physicsScene = gameObject.scene.GetPhysicsScene();

            if (RayGroundCheck() && physicsScene.SphereCast(transform.position, _slopeDetectRadius,
                Vector3.down, out RaycastHit hit, _slopeDetectDistance, LayerMask.GetMask("Default", "Ground"), QueryTriggerInteraction.Ignore))
            {
                _hitPointNormal = hit.normal;
                // Projecting a straight-down vector onto the surface gives the downhill direction,
                // with length _slideVelocity times the sine of the slope angle; on a 30 degree
                // slope, 15.65 becomes about 7.8.
                slopeSlideVelocity = Vector3.ProjectOnPlane(new Vector3(0f, -_slideVelocity, 0f), hit.normal);
                return Vector3.Angle(_hitPointNormal, Vector3.up) > defaultSlopeOffset;
            }
            else
                return false;
        }
    }
    #endregion

    #region Jumping
    [Header("Jumping")]
    [SerializeField]
    float _jumpForce = 20f;     // Just the current float value
    [SerializeField]
    float _standardJumpForce = 20f;
    [SerializeField]
    float _underwaterJumpForce = 26.5f;

    /// <summary>
    /// Forward push per second along transform.forward during a jump; 1.65 for input jumps with
    /// movement, 0 otherwise.
    /// </summary>
    float _jumpForwardForce = 0f;
    /// <summary>
    /// Jumps since the last ground contact. Outside water, input jumps stop at _maxJumps. Entering
    /// Falling raises 0 to 1, so walking off an edge leaves one air jump with the default of 2.
    /// </summary>
    public int _currentJumps = 0;
    public int _maxJumps = 2;
    /// <summary>
    /// Stored by Target_SetBounceParams and used when a Soft_lock_bounce lock meets the ground.
    /// </summary>
    float _bounceForce = 0f;
    float _bounceForwardForce = 0f;
    float _bouncGravMultiply = 0f;
    /// <summary>
    /// Blocks new jump input until JumpPress runs: 0.1 s after a jump, or 1 s when the jump starts
    /// in water after more than 1.5 air time.
    /// </summary>
    bool initJumpPress = false;
    /// <summary>
    /// For 0.23 s after a jump starts, RayGroundCheck returns false, so the takeoff frames are not
    /// read as a landing that would reset the jump.
    /// </summary>
    bool _jumpToLandBuffer = false;
    public bool _isJumpInput = false;
    public bool _disableDoubleJumpAnim = false;
    #endregion

    #region Dash Dodge
    /// <summary>
    /// Multiplies the per-frame _worldSpaceInput, which already contains speed and deltaTime; it is
    /// not a speed in units per second.
    /// </summary>
    [Header("Dash Dodge")]
    [SerializeField]
    float dashSpeed = 105.5f;
    [SerializeField]
    float dashTime = .45f;
    [SerializeField]
    float dashCoolDown = .65f;
    public bool _dashActionBuffer = false;   // To protect the use of attack action while dashing

    /// <summary>
    /// True from the start of a dash until 0.07 s + dashTime + dashCoolDown later; with the
    /// defaults that is 1.17 s.
    /// </summary>
    bool _dashCooldown = false;
    /// <summary>
    /// Outside a dash, it is rebuilt each frame from raw input. During a dash, it keeps the last
    /// steered direction so the dash goes on when input is released.
    /// </summary>
    Vector3 _dashDir;
    #endregion

    #region Slope Sliding
    /// <summary>
    /// Slide speed straight down before it is projected onto the slope.
    /// </summary>
    [Header("Slope Sliding")]
    [SerializeField]
    float _slideVelocity = 15.65f;
    [SerializeField]
    float _slopeDetectRadius = 1.25f;
    [SerializeField]
    float _slopeDetectDistance = 1.5f;

    Vector3 slopeSlideVelocity;
    Vector3 _hitPointNormal;
    #endregion

    #region Attack Force Dash 
    [Header("Attack Force Params")]
    public float _attackForce;
    public float _attackForceDampen;

    /// <summary>
    /// When false, the push follows transform.forward instead of the stick.
    /// </summary>
    public bool _inputDirectionAttackForce = true;
    /// <summary>
    /// Captured only while _attackForce is zero, then kept fixed for the whole push.
    /// </summary>
    Vector3 _attackForceInput;
    #endregion

    #region Initialization
    private void Awake()
    {
        _player = GetComponent<Player>();
        _pVisual = GetComponent<PlayerVisual>();
        _pClimb = GetComponent<PlayerClimbing>();
        _pCombat = GetComponent<PlayerCombat>();
        _pTargeting = GetComponent<PlayerTargeting>();
        _pWater = GetComponentInChildren<PlayerWater>();
        _pCasting = GetComponent<PlayerCasting>();
        _pSound = GetComponent<PlayerSound>();
    }
    /// <summary>
    /// Sets the controller and jump defaults and the initial movement state; the call does nothing
    /// unless this is the local player.
    /// </summary>
    void Start()
    {
        Reset_PlayerControllerParams();
    }
    
    /// <summary>
    /// Starts the synced speed at the base stat on the server.
    /// </summary>
    public override void OnStartServer()
    {
        base.OnStartServer();
        _movSpeed = GameManager._current._statLogics._baseMoveSpeed;
    }

    #endregion

    #region Updater
    private void Update()
    {
        // Control runs before the lock countdown, so a lock released this frame takes effect next
        // frame.
        Handle_LocalPlayerControl();
        Handle_LocalPlayerMoveLockControl();
    }

    /// <summary>
    /// The controller is disabled around the position write so the write is not undone by the
    /// controller, then enabled again at 500 units up.
    /// </summary>
    void Handle_Teleport()
    {
        if(transform.position.y <= -250)
        {
            _playerController.enabled = false;
            transform.position = new Vector3(0, 500f, 0);
            _playerController.enabled = true;
        }   
    }
    /// <summary>
    /// Turns raw input into _worldSpaceInput and, on ground states, chooses Moving or Idle.
    /// Normalizing makes diagonals as fast as straight input; for example, speed 10 plus rev-up 2
    /// at 60 fps gives 0.2 units this frame, or 0.14 once _airTime passes 1.
    /// </summary>
    void Handle_MoveInput()
    {
        if(_player._currentPlayerCondition != PlayerCondition.Active)
        {
            Set_MovementAction(MovementAction.Idle);
            _worldSpaceInput = Vector3.zero;
            return;
        }

        float horiz_input = InputControlManager.current.horiz_input;
        float vert_input = InputControlManager.current.vert_input;

        Vector3 move_direction = new Vector3(horiz_input, 0, vert_input);
        float moveSpeed = _movSpeed + _currentRevUpSpeed + _attackMovementSpeedModifier;
        if (_airTime > 1f)
        {
            move_direction = (moveSpeed * 0.7f) * Time.deltaTime * move_direction.normalized;
        }
        else
        {
            move_direction = moveSpeed * Time.deltaTime * move_direction.normalized;
        }

        // A negative total speed would reverse the input, so it is zeroed instead.
        if(moveSpeed <= 0f)
        {
            move_direction = Vector3.zero;
        }

        _worldSpaceInput = CameraRelativeFlatten(move_direction, Vector3.up);
        _worldSpaceInput.y = 0;

        if(_movementLockType != MovementLockType.None)
        {
            _worldSpaceInput = Vector3.zero;
        }

        if (_player._inChat)
        {
            _worldSpaceInput = Vector3.zero;
        }
        if (_lockControl)
        {
            _worldSpaceInput = Vector3.zero;
        }
            
        // Can pass the maximum by at most one frame's step before this check stops it.
        if (_currentRevUpSpeed < GameManager._current._statLogics._maxRevUpMoveSpeed)
        {
            _currentRevUpSpeed += 1.15f * Time.deltaTime;
        }

        if (_worldSpaceInput == Vector3.zero)
        {
            _currentRevUpSpeed = 0f;
        }

        // While targeting or strafing, sideways or backward input caps rev-up at a quarter of the
        // maximum; a maximum of 8 limits it to 2.
        if (_pTargeting._targetedEntity || lockDirectionToggle)
        {
            if (horiz_input != 0f || vert_input < 0f)
            {
                if(_currentRevUpSpeed >= GameManager._current._statLogics._maxRevUpMoveSpeed * 0.25f)
                {
                    _currentRevUpSpeed = GameManager._current._statLogics._maxRevUpMoveSpeed * 0.25f;
                }
            }
        }

        // Airborne, dashing, climbing and ledge states keep their own state here; only ground
        // states switch between Moving and Idle.
        switch (_currentMovementAction)
        {
            case MovementAction.Dashing:
                return;
            case MovementAction.JumpDashing:
                return;
            case MovementAction.Jumping:
                return;
            case MovementAction.Falling:
                return;
            case MovementAction.Climbing:
                return;
            case MovementAction.OnLedge:
                return;

            default:

                // A slide that started while Moving keeps Moving and skips the Idle check below.
                if (IsSlidingOnSlope && _currentMovementAction == MovementAction.Moving)
                {
                    return;
                }
                if (_worldSpaceInput != Vector3.zero)
                {
                    Set_MovementAction(MovementAction.Moving);
                }
                else if (RayGroundCheck())
                {
                    Set_MovementAction(MovementAction.Idle);
                }


                break;
        }
        
    }

    /// <summary>
    /// Turns the player toward the camera heading while strafing, or toward the movement direction
    /// otherwise. It keeps the current rotation in Idle, Climbing and OnLedge, and under any look
    /// lock, control lock, movement lock or target.
    /// </summary>
    void Handle_MovementDirectionLook()
    {
        switch (_currentMovementAction)
        {
            case MovementAction.Idle:

                break;
            case MovementAction.Climbing:
                
                break;
            case MovementAction.OnLedge:

                break;

            default:
                if (!_isLookDirection || _lockControlMidair || _lockControl)
                {
                    break;
                }
                if (_movementLockType != MovementLockType.None)
                {
                    break;
                }
                if (_pTargeting._targetedEntity)
                {
                    break;
                }

                // In hold mode, the key's current state is the strafe flag. In toggle mode, each
                // key press flips the stored state.
                if (!InputControlManager.current.isLockDirectionToggled)
                {
                    lockDirectionToggle = Input.GetKey(InputControlManager.current.lockDirection);
                }
                else
                {
                    lockDirectionToggle = lockDirectionKeyToggle; // the key's own toggle, not the overrides below
                    if (Input.GetKeyDown(InputControlManager.current.lockDirection))
                    {
                        if (!lockDirectionToggle)
                        {
                            lockDirectionToggle = true;
                        }
                        else
                        {
                            lockDirectionToggle = false;
                        }
                    }
                    lockDirectionKeyToggle = lockDirectionToggle;
                }
                //--- Overrides
                if(_pCombat._currentSheathCondition == WeaponSheatheCondition.TakenOut && SettingsManager._current._inputStrafeWhileHoldingWeapon.isOn)
                {
                    lockDirectionToggle = true;
                }
                if (SettingsManager._current._inputStrafeWhileCastingOffensiveSkill.isOn)
                {
                    if(_pCasting._currentCastSkill && _pCasting._currentCastSkill._strafeDirection)
                    {
                        lockDirectionToggle = true;
                    }
                    if (_castStrafeLock)
                    {
                        lockDirectionToggle = true;
                    }
                }
                    
                if (lockDirectionToggle)
                {
                    // The blend factor is 36.5 times deltaTime, about 0.6 at 60 fps.
                    // Quaternion.Lerp clamps it, so below about 27 fps it snaps straight to the
                    // camera yaw.
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, CameraFunction._current._RotY, 0), 36.5f * Time.deltaTime);
                }
                else
                {
                    if (_worldSpaceInput != Vector3.zero)
                    {
                        // Snaps to face the move direction; the zero check keeps LookRotation from
                        // getting a zero vector.
                        transform.rotation = Quaternion.LookRotation(_worldSpaceInput);
                    }
                }

                break;
        }
    }

    

    /// <summary>
    /// Applies walking, then the vertical step: a jump, or a constant downward push plus extra
    /// slope pressure. Slope sliding comes last. Climbing and ledge states move elsewhere.
    /// </summary>
    void Handle_MovementApplication()
    {
        if(_currentMovementAction == MovementAction.Climbing)
        {
            return;
        } 
        if (_currentMovementAction == MovementAction.OnLedge)
        {
            return;
        }

        bool inDash = false;

        if (_currentMovementAction == MovementAction.Dashing || _currentMovementAction == MovementAction.JumpDashing)
        {
            inDash = true;
        }

        // Dashes move in Handle_DashControl, and the midair and control locks freeze walking but
        // still let vertical motion below run.
        bool performMove = !inDash && !_lockControlMidair && !_lockControl;

        if (performMove)
        {
            _playerController.Move(_worldSpaceInput);
        }
        

        if (_currentMovementAction == MovementAction.Jumping || _currentMovementAction == MovementAction.JumpDashing)
        {
            PerformJump();
        }
        else
        {
            // A steady 12.75 units per second downward keeps the controller pressed to the ground
            // between jumps.
            _playerController.Move(12.75f * Time.deltaTime * Vector3.down);
            if (OnSlope())
            {
                // Extra slope pressure is half the height times slopeForce per second; a height of
                // 2 with slopeForce 4 gives 4 units per second.
                _playerController.Move(Vector3.down * _playerController.height / 2f * slopeForce * Time.deltaTime);
            }
            
        }

        if (IsSlidingOnSlope)
        {
            _playerController.Move(slopeSlideVelocity * Time.deltaTime);
        }
    }

    
    /// <summary>
    /// Maps an input (x, 0, z) to camera right and the camera's horizontal forward. The look
    /// rotation's up axis becomes the flattened camera forward, and the -90 degree pitch turns
    /// local z onto that axis. The result is level and keeps the input's length.
    /// </summary>
    Vector3 CameraRelativeFlatten(Vector3 input, Vector3 localUp)
    {
        Transform _transform = CameraFunction._current._mainCamera.transform;
        //The cue to look behind is **exactly** the same as the direction we want to go.
        //in case UpDown we want to flip the direction (look up, we need to go down).
        Vector3 lbehind = (-localUp);

        //Rotate the forward vector towards where we're looking (behind us, flipped when looking down)
        Quaternion finalRotation = Quaternion.LookRotation(lbehind, _transform.forward.normalized);
        //rotate <input> around the axis described by <finalRotation>
        finalRotation *= Quaternion.Euler(Vector3.right * -90);


        return finalRotation * input;
    }

    /// <summary>
    /// Each call restarts the 0.85 s timer rather than adding to it. The reset method is invoked by
    /// its name string, so renaming it breaks the timer.
    /// </summary>
    public void Apply_CastStrafeLock()
    {
        if (IsInvoking("Reset_CastStrafeLock"))
        {
            CancelInvoke("Reset_CastStrafeLock");
        }
        Invoke("Reset_CastStrafeLock", 0.85f);
        _castStrafeLock = true;
    }

    void Reset_CastStrafeLock()
    {
        _castStrafeLock = false;
    }
    #endregion

    #region Instance Controls

    /// <summary>
    /// True when a ray of half the height times 12.5 (12.5 units for a height of 2) hits a surface
    /// whose normal is not exactly up, so even a slight tilt counts. Airborne, climbing and ledge
    /// states never count.
    /// </summary>
    bool OnSlope()
    {
        if(_currentMovementAction == MovementAction.Jumping || _currentMovementAction == MovementAction.JumpDashing ||
            _currentMovementAction == MovementAction.Falling)
        {
            return false;
        }
        if(_currentMovementAction == MovementAction.Climbing || _currentMovementAction == MovementAction.OnLedge)
        {
            return false;
        }

        RaycastHit hit;

        PhysicsScene physicsScene = gameObject.scene.GetPhysicsScene();

        if (physicsScene.Raycast(transform.position, Vector3.down, out hit,
                (_playerController.height / 2) * 12.5f, LayerMask.GetMask("Default", "Ground"), QueryTriggerInteraction.Ignore)
            && hit.normal != Vector3.up)
        {
            return true;
        }


        return false;
    }

    /// <summary>
    /// Grounded when a 0.25-radius sphere cast of length groundDetection hits the Ground layer or
    /// the controller reports isGrounded. Each positive call ends a jump, jump dash or fall, clears
    /// the midair lock and resets the jump counters. It is called many times per frame.
    /// </summary>
    public bool RayGroundCheck()
    {
        if (_jumpToLandBuffer)
        {
            return false;
        }

        LayerMask groundLayer = LayerMask.GetMask("Ground");

        PhysicsScene physicsScene = gameObject.scene.GetPhysicsScene();

        if (physicsScene.SphereCast(transform.position, 0.25f, Vector3.down, out RaycastHit hit,
            groundDetection, (int) groundLayer, QueryTriggerInteraction.Ignore) || _playerController.isGrounded)
        {
            switch (_currentMovementAction)
            {
                case MovementAction.Jumping:
                    Reset_PlayerControllerParams();
                    break;
                case MovementAction.JumpDashing:
                    Reset_PlayerControllerParams();
                    break;
                case MovementAction.Falling:
                    Reset_PlayerControllerParams();
                    break;
            }

            //Ungrounded Jump
            if (_lockControlMidair)
            {
                _lockControlMidair = false;
            }

            _currentJumps = 0;
            _disableDoubleJumpAnim = false;
            _isJumpInput = false;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Fall displacement is _airTime times gravity times deltaTime, so fall speed grows linearly
    /// while in the air. During a jump, the rise stops once this outweighs the constant jump force.
    /// </summary>
    [ClientCallback]
    public void Handle_Gravity()
    {
        if (_currentMovementAction == MovementAction.Climbing || _currentMovementAction == MovementAction.OnLedge)
        {
            _airTime = 0;
            return;
        }

        _gravity =  GameManager._globalGravity * (gravityScale + _underwaterGravityScaleMod) * Vector3.up;

        if (!RayGroundCheck())
        {
            _playerController.Move(_airTime * Time.deltaTime * _gravity);
        }
        InAir();
    }
    /// <summary>
    /// Keeps _airTime at zero while buffering or grounded and grows it otherwise. The 1.5 threshold
    /// ignores dashes, and Set_MovementAction refuses Falling from Jumping, Climbing and OnLedge.
    /// </summary>
    void InAir()
    {
        if (_player._bufferingStatus)
        {
            _airTime = 0f;
            return;
        }

        if (_airTime < 0f || (RayGroundCheck() && _airTime > 0f))
        {
            _airTime = 0f;
        }

        if (!RayGroundCheck())
        {
            // With gravMultiply 1.5, air time reaches the 1.5 Falling threshold after 1 second.
            _airTime += gravMultiply * Time.deltaTime;
        }

        if (_airTime > 1.5f && _currentMovementAction != MovementAction.JumpDashing
            && _currentMovementAction != MovementAction.Dashing)
        {
            Set_MovementAction(MovementAction.Falling);
        }
    }

    /// <summary>
    /// Every gate must pass before a key press becomes a jump. In water, the jump count limit is
    /// skipped, so repeated swim jumps are allowed.
    /// </summary>
    [ClientCallback]
    public void Handle_JumpControl()
    {
        if (_jumpToLandBuffer)
        {
            return;
        }
        if (_attackMovementSpeedModifier <= -80f)
        {
            return;
        }
        if (_lockControlMidair)
        {
            return;
        }
        if (_lockControl)
        {
            return;
        }
        if (!_pWater._isInWater)
        {
            if (_currentJumps >= _maxJumps)
            {
                return;
            }
        }
        if (_player._currentPlayerCondition != PlayerCondition.Active)
        {
            return;
        }
        if (_movementLockType != MovementLockType.None)
        {
            return;
        }
        if(IsSlidingOnSlope)
        {
            return;
        }
        if (_player._inChat)
        {
            return;
        }
        if (initJumpPress)
        {
            return;
        }

        if (Input.GetKeyDown(InputControlManager.current.jump))
        {
            PerformJumpInput();
        }
    }

    /// <summary>
    /// A jump forced by the server counts as a first jump, so it plays the normal Jump animation,
    /// and it cancels any attack push.
    /// </summary>
    [TargetRpc]
    public void Target_InitJump(float _force, float _forwardForce, float _gravityMultiply)
    {
        _currentJumps = 0;
        _attackForce = 0f;
        Init_Jump(_force, _forwardForce, _gravityMultiply);
    }

    /// <summary>
    /// Stores the values only; the bounce happens when a Soft_lock_bounce lock lands.
    /// </summary>
    [TargetRpc]
    public void Target_SetBounceParams(float _force, float _forwardForce, float _gravityMultiply)
    {
        _bounceForce = _force;
        _bounceForwardForce = _forwardForce;
        _bouncGravMultiply = _gravityMultiply;
    }

    /// <summary>
    /// Starts a jump. It resets air time so gravity starts from zero, arms the takeoff and repress
    /// timers, and counts the jump. It zeroes the slope limit and step offset until
    /// Reset_PlayerControllerParams restores them, picks the animation and sets the state.
    /// </summary>
    [ClientCallback]
    public void Init_Jump(float _force, float _forwardForce, float _gravityMultiply)
    {
        float initWaitTime = 0.1f;
        if(_pWater._isInWater)
        {
            if (_airTime > 1.5f)
            {
                initWaitTime = 1f;
            }
        }

        // Input jumps pass 0, which keeps the current multiplier.
        if (_gravityMultiply > 0f)
        {
            gravMultiply = _gravityMultiply;
        }
        _airTime = 0f;

        _jumpToLandBuffer = true;

        initJumpPress = true;
        // These guards mean a jump made while the timers still run does not extend them.
        if (!IsInvoking("JumpPress"))
        {
            Invoke("JumpPress", initWaitTime);
        }
        if (!IsInvoking("JumpToLandBuffer"))
        {
            Invoke("JumpToLandBuffer", 0.23f);
        }
        _jumpForce = _force;
        _jumpForwardForce = _forwardForce;
        _playerController.slopeLimit = 0f;
        _playerController.stepOffset = 0f;

        _currentJumps++;

        // Later jumps play the ring effect and a delayed Jump_2 on land, or SwimJump in water.
        if (_currentJumps > 1)
        {
            if (!_pWater._isInWater)
            {
                Invoke("InitDoubleJumpAnim", 0.05f);
                _pVisual._doubleJumpRingEffect.Play();
            }
            else
            {
                _pVisual.Send_CrossFadeAnim("SwimJump", 0f, 0, LatencyCheck.IGNORE_LATENCY);
            }
        }
        else
        {
            _pVisual.Send_CrossFadeAnim("Jump", 0f, 0, LatencyCheck.IGNORE_LATENCY);
        }

        // Jumping out of a dash keeps the dash going as JumpDashing.
        switch (_currentMovementAction)
        {
            case MovementAction.Dashing:
                Set_MovementAction(MovementAction.JumpDashing);
                break;
            default:
                Set_MovementAction(MovementAction.Jumping);
                break;
        }


    }

    [ClientCallback]
    void JumpPress() => initJumpPress = false;

    [ClientCallback]
    void JumpToLandBuffer() => _jumpToLandBuffer = false;

    /// <summary>
    /// Landing within the 0.05 s delay resets _disableDoubleJumpAnim, so only a flag raised
    /// elsewhere suppresses the animation.
    /// </summary>
    void InitDoubleJumpAnim()
    {
        if (_disableDoubleJumpAnim)
        {
            return;
        }
        _pVisual.Send_CrossFadeAnim("Jump_2", 0f, 0, LatencyCheck.IGNORE_LATENCY);
    }

    /// <summary>
    /// Runs first in the control step each frame. While the force is zero, it records the push
    /// direction; while the force is positive, it decays the force, faces the direction unless
    /// targeting, and moves by it. An unequipped weapon or buffering cancels the push.
    /// </summary>
    [ClientCallback]
    public void Apply_AttackForce()
    {
        if (!isLocalPlayer) return;

        //--- If I don't have a weapon equipped, cancel attack force
        if (!_pCombat._equippedWeapon)
        {
            _attackForce = 0f;
            return;
        }

        if (_player._bufferingStatus)
        {
            _attackForce = 0f;
            return;
        }

        if(_pCombat._isChargingWeapon)
        {
            _inputDirectionAttackForce = _pCombat._equippedWeapon.weaponType._useChargeInputDirection;
        }
        else
        {
            _inputDirectionAttackForce = true;
        }
        
        // Decay, then clamp, so the force ends at exactly zero instead of going negative.
        if (_attackForce > 0)
        {
            _attackForce -= _attackForceDampen * Time.deltaTime;
        }
        if (_attackForce < 0)
        {
            _attackForce = 0;
        }

        if (_attackForce <= 0)
        {
            if (_inputDirectionAttackForce)
            {
                float horiz_input = InputControlManager.current.horiz_input;
                float vert_input = InputControlManager.current.vert_input;

                _attackForceInput = new Vector3(horiz_input, 0, vert_input);
                _attackForceInput = CameraRelativeFlatten(_attackForceInput, Vector3.up);

            }
            else
            {
                _attackForceInput = transform.forward;
            }
            _attackForceInput.y = 0;

        }
        else
        {
            if (_attackForceInput != Vector3.zero)
            {
                if (!_pTargeting._targetedEntity)
                {
                    transform.rotation = Quaternion.LookRotation(_attackForceInput);
                }
                _playerController.Move(_attackForce * Time.deltaTime * _attackForceInput.normalized);
            }
        }


    }

    /// <summary>
    /// In two parts. First, it either moves an active dash or refreshes _dashDir from input. Then
    /// it starts a dash on key press if no gate refuses.
    /// </summary>
    [ClientCallback]
    public void Handle_DashControl()
    {
        if (_currentMovementAction == MovementAction.Climbing
            || _currentMovementAction == MovementAction.OnLedge)
        {
            return;
        }

        if (_movementLockType != MovementLockType.None)
        {
            return;
        }
        
        // Buffering cancels a ground dash at once.
        if(_player._bufferingStatus && _currentMovementAction == MovementAction.Dashing)
        {
            Set_MovementAction(MovementAction.Idle);
            return;
        }

        if (_currentMovementAction == MovementAction.Dashing || _currentMovementAction == MovementAction.JumpDashing)
        {
            if (_worldSpaceInput != Vector3.zero)
            {
                // The displacement is this frame's walk step times dashSpeed, so dash distance
                // grows with move speed, rev-up and frame time. Input steers the dash, and the
                // last direction is used when input stops.
                _playerController.Move(_worldSpaceInput * dashSpeed);
                _dashDir = _worldSpaceInput;
            }
            else
            {
                _playerController.Move(_dashDir * dashSpeed);
            }
        }
        else
        {
            float horiz_input = InputControlManager.current.horiz_input;
            float vert_input = InputControlManager.current.vert_input;

            Vector3 move_direction = new Vector3(horiz_input, 0, vert_input);
            // Leaves out the attack speed modifier; with no input the direction is zero and the
            // key press below is ignored.
            float moveSpeed = _movSpeed + _currentRevUpSpeed;
            move_direction = moveSpeed * Time.deltaTime * move_direction.normalized;

            _dashDir = CameraRelativeFlatten(move_direction, Vector3.up);
            _dashDir.y = 0;
        }



        if (Input.GetKeyDown(InputControlManager.current.dash))
        {

            if (_player._inChat || _player._inUI)
            {
                return;
            }
            if (_dashDir == Vector3.zero)
            {
                return;
            }

            if (_player._isHurt)
            {
                return;
            }
            if (_dashCooldown)
            {
                return;
            }
            // Only checks that stamina is above zero; no stamina is spent here.
            if (!(GetComponent<StatusEntity>()._currentStamina > 0))
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Fatigued");
                return;
            }

            // An air dash lowers the jump force by 8 and drops the forward push for the rest of
            // that jump.
            if (_currentMovementAction == MovementAction.Jumping || _currentMovementAction == MovementAction.Falling)
            {
                Set_MovementAction(MovementAction.JumpDashing);
                
                _jumpForce -= 8f;
                _jumpForwardForce = 0;
            }
            else
            {
                Set_MovementAction(MovementAction.Dashing);
            }


            StopCoroutine(DashEvent());
            StartCoroutine(DashEvent());
        }
    }

    /// <summary>
    /// Timeline with defaults: at 0 s it clears the attack push and air time and sets rev-up to
    /// maximum. At 0.07 s the action buffer ends. At 0.52 s the dash state ends, and at 1.17 s the
    /// cooldown ends.
    /// </summary>
    [ClientCallback]
    IEnumerator DashEvent()
    {
        
        _attackForce = 0f;
        _airTime = 0f;
        _dashCooldown = true;
        _dashActionBuffer = true;
        _currentRevUpSpeed = GameManager._current._statLogics._maxRevUpMoveSpeed;
        yield return new WaitForSeconds(0.07f);

        _dashActionBuffer = false;

        yield return new WaitForSeconds(dashTime);
        


        // The state is reverted only if it is still a dash; a landing that already reset it to
        // Idle or Moving is left alone.
        if (_currentMovementAction == MovementAction.Dashing)
        {
            Set_MovementAction(MovementAction.Idle);
        }
        if (_currentMovementAction == MovementAction.JumpDashing)
        {
            Set_MovementAction(MovementAction.Jumping);
        }
        yield return new WaitForSeconds(dashCoolDown);
        _dashCooldown = false;
    }
    #endregion

    #region Immediate Functions / Calls
    /// <summary>
    /// Soft locks end only on the ground and in game, once their timer has run out.
    /// </summary>
    [ClientCallback]
    private void Handle_LocalPlayerMoveLockControl()
    {
        if (!isLocalPlayer) return;

        if (_movLockBuffer > 0f && RayGroundCheck())
        {
            _movLockBuffer -= Time.deltaTime;
        }

        if (_player._currentGameCondition == GameCondition.In_Game && RayGroundCheck())
        {
            if (_movementLockType == MovementLockType.Soft_lock || _movementLockType == MovementLockType.Soft_lock_bounce)
            {
                if (_movLockBuffer <= 0f)
                {
                    _movementLockType = MovementLockType.None;
                    _movLockBuffer = 0f;
                }

                // A bounce lock fires only while its timer is above zero; once the timer runs out,
                // the lock is cleared just above and no bounce happens. Init_Jump's 0.23 s land
                // buffer keeps it from firing on the frames right after, but each later landing
                // with time left bounces again.
                if (_movementLockType == MovementLockType.Soft_lock_bounce)
                {
                    Init_Jump(_bounceForce, _bounceForwardForce, _bouncGravMultiply);
                    _pVisual.Send_CrossFadeAnim("hurt_small", 0f, 1, LatencyCheck.IGNORE_LATENCY);
                }
            }
        }
    }

    /// <summary>
    /// Restores the controller, jump and gravity defaults. If there was air time, it plays the land
    /// sound for the current ground material and the land effect. It then sets Idle or Moving from
    /// input. It runs on landing, on a ceiling hit and at Start.
    /// </summary>
    [ClientCallback]
    void Reset_PlayerControllerParams()
    {
        if (!isLocalPlayer) return;

        _playerController.slopeLimit = defaultSlopeOffset;
        _playerController.stepOffset = defaultStepOffset;

        _jumpForce = _standardJumpForce;
        _jumpForwardForce = 0f;

        gravityScale = defaultGravScale;
        gravMultiply = _baseGravityMultiplier;
        

        if (_airTime > 0f)
        {
            _pSound._aSrcFootstep.PlayOneShot(_pSound._landSounds[(int)GetComponentInChildren<PlayerModelAnimManager>()._walkGroundMaterial], 1f);
            _pVisual._landEffect.Play();
            _airTime = 0f;
        }

        if (_worldSpaceInput == Vector3.zero)
        {
            Set_MovementAction(MovementAction.Idle);
        }
        else
        {
            Set_MovementAction(MovementAction.Moving);
        }
    }

    [ClientCallback]
    void Reset_LookRotationLock() => _isLookDirection = true;

    /// <summary>
    /// Repeating the current state does nothing, so animations are not restarted every frame.
    /// </summary>
    [ClientCallback]
    public void Set_MovementAction(MovementAction _mA)
    {
        if (_mA == _currentMovementAction)
        {
            return;
        }

        if (_mA == MovementAction.Falling)
        {
            switch (_currentMovementAction)
            {
                case MovementAction.Jumping:
                    return;
                case MovementAction.Climbing:
                    return;
                case MovementAction.OnLedge:
                    return;

            }
        }
        if(_mA == MovementAction.Jumping)
        {
            // Leaving an air dash plays Fall instead of the Jump animation.
            if (_currentMovementAction == MovementAction.JumpDashing)
            {
                _pVisual.Send_CrossFadeAnim("Fall", 0.12f, 0, LatencyCheck.IGNORE_LATENCY);
                _currentMovementAction = _mA;
                return;
            }
        }

        _currentMovementAction = _mA;
        
        switch (_currentMovementAction)
        {
            case MovementAction.Idle:

                _pVisual.Send_CrossFadeAnim("Idle", 0.05f, 0, LatencyCheck.IGNORE_LATENCY);
                break;
            case MovementAction.Moving:
                _pVisual.Send_CrossFadeAnim("Move", 0f, 0, LatencyCheck.IGNORE_LATENCY);
                break;
            case MovementAction.Jumping:
                break;
            case MovementAction.Dashing:
                // The dash animation starts 0.05 s late through a name-based Invoke.
                Invoke("Init_DashAnim", 0.05f);
                break;
            case MovementAction.JumpDashing:
                Invoke("Init_DashAnim", 0.05f);
                break;
            case MovementAction.Falling:
                _pVisual.Send_CrossFadeAnim("Fall", 0.1f, 0, LatencyCheck.IGNORE_LATENCY);
                // Walking off an edge uses up the ground jump.
                if (_currentJumps == 0)
                {
                    _currentJumps = 1;
                }
                break;
            case MovementAction.Climbing:
                _pVisual.Send_CrossFadeAnim("Climb", 0f, 0, LatencyCheck.IGNORE_LATENCY);
                break;
            case MovementAction.OnLedge:
                _pVisual.Send_CrossFadeAnim("LedgeHold", 0f, 0, LatencyCheck.IGNORE_LATENCY);
                break;
        }
    }

    void Init_DashAnim()
    {
        _pVisual.Send_CrossFadeAnim("Dash", 0f, 0, LatencyCheck.IGNORE_LATENCY);
    }

    /// <summary>
    /// Lets the server lock the owning client's movement.
    /// </summary>
    [TargetRpc]
    public void Target_LockMovement(MovementLockType _lockType,float _timer)
    {
        Apply_MovementLockCondition(_lockType, _timer);
    }

    /// <summary>
    /// Lasts until the next RayGroundCheck that finds ground.
    /// </summary>
    [TargetRpc]
    public void Target_LockLookRoationMidair()
    {
        _lockControlMidair = true;
    }

    /// <summary>
    /// Replaces any current lock and timer outright.
    /// </summary>
    [ClientCallback]
    public void Apply_MovementLockCondition(MovementLockType _lockType, float _timer)
    {
        _movementLockType = _lockType;
        _movLockBuffer = _timer;
    }

    [ServerCallback]
    public void Reset_MoveSpeed()
    {
        _movSpeed = GameManager._current._statLogics._baseMoveSpeed;
    }

    /// <summary>
    /// Clamped so speed never goes below zero: 5 plus -8 gives 0, not -3.
    /// </summary>
    [ServerCallback]
    public void Add_MoveSpeed(float _value)
    {
        _movSpeed = _movSpeed + _value;
        if (_movSpeed < 0)
        {
            _movSpeed = 0;
        }
    }

    /// <summary>
    /// Each call restarts the timer with the new duration.
    /// </summary>
    [ClientCallback]
    public void Lock_LookRotation(float _timer)
    {
        _isLookDirection = false;
        if (IsInvoking("Reset_LookRotationLock"))
        {
            CancelInvoke("Reset_LookRotationLock");
        }
        Invoke("Reset_LookRotationLock", _timer);
    }
    #endregion


    /// <summary>
    /// Order matters: Handle_MovementControl writes _worldSpaceInput before dash steering reads it.
    /// Handle_JumpControl runs before Handle_Gravity, so a jump started this frame has already
    /// zeroed _airTime.
    /// </summary>
    [ClientCallback]
    void Handle_LocalPlayerControl()
    {
        if (!isLocalPlayer) return;

        if (_player._bufferingStatus)
        {
            return;
        }

        // A hard lock skips everything, gravity included.
        if(_movementLockType == MovementLockType.Hard_lock)
        {
            return;
        }

        Apply_AttackForce();
        Handle_MovementControl();
        Handle_DashControl();
        Handle_JumpControl();
        Handle_Gravity();
        Handle_Teleport();
    }

    /// <summary>
    /// Input is read first, so rotation and movement use this frame's _worldSpaceInput.
    /// </summary>
    [ClientCallback]
    public void Handle_MovementControl()
    {
        Handle_MoveInput();
        Handle_MovementDirectionLook();
        Handle_MovementApplication();
    }

    /// <summary>
    /// Swimming without swim-up allows no new jump while still Jumping. A jump taken in water after
    /// a long fall uses the stronger underwater force.
    /// </summary>
    void PerformJumpInput()
    {
        float jumpForce = _standardJumpForce;

        if(_pWater._isInWater && !_pWater._canSwimUp)
        {
            if(_currentMovementAction == MovementAction.Jumping)
            {
                return;
            }
        }
        if (_pWater._isInWater && _airTime > 1.5f &&
            (_currentMovementAction == MovementAction.Jumping || _currentMovementAction == MovementAction.Falling))
        {
            jumpForce = _underwaterJumpForce;
        }



        if (_worldSpaceInput == Vector3.zero)
        {
            Init_Jump(jumpForce, 0f, 0f);
        }
        else
        {
            Init_Jump(jumpForce, 1.65f, 0f);
        }

        _isJumpInput = true;
    }

    /// <summary>
    /// Where the actual jump function happens
    /// </summary>

    void PerformJump()
    {
        // Later jumps use 8 less force; 20 becomes 12 units per second upward, and gravity growing
        // with _airTime brings the rise to its peak.
        float _jumpForce_ = _jumpForce;

        if (_currentJumps > 1)
        {
            _jumpForce_ = _jumpForce - 8f;
        }

        _playerController.Move(_jumpForce_ * Time.deltaTime * Vector3.up);
        _playerController.Move(_jumpForwardForce * Time.deltaTime * transform.forward);


        PhysicsScene physicsScene = gameObject.scene.GetPhysicsScene();

        // A ceiling hit, from collision flags or a 0.65-unit ray starting 2.5 units above the
        // origin, ends the jump at once through the reset.
        bool checkHit = ((_playerController.collisionFlags & CollisionFlags.Above) != 0)
            || physicsScene.Raycast(transform.position + new Vector3(0, 2.5f, 0),
            Vector3.up,
            0.65f, LayerMask.GetMask("Default", "Ground"), QueryTriggerInteraction.Ignore);

        if (checkHit)
        {
            Reset_PlayerControllerParams();
        }
    }
}
