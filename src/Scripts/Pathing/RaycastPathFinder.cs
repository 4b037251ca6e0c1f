/*
 * Drives a Rigidbody toward a target on the server, steering around walls with raycasts,
 * patrolling a node list, hopping ledges and applying its own gravity. FixedUpdate runs two
 * server-only passes. Handle_FollowTarget handles node patrol, unblock timing, the
 * stopping-distance check, facing and forward force, and RayPath chooses the heading.
 * Handle_Gravity pulls the body down unless a short downward ray finds ground. RayPath and
 * OnCollisionStay share the _blocked flag and the stored block and escape directions across ticks,
 * and Invoke timers clear the two jump flags.
 */
using UnityEngine;
using Mirror;

[RequireComponent(typeof(Rigidbody))]
public class RaycastPathFinder : NetworkBehaviour
{
    #region VARIABLES AND ACCESSORS

    private Rigidbody _rb;

    [Header("Raycast Pathfinder")]
    public Transform _target;

    /// <summary>
    /// Turned off while _blocked and back on once it clears; Blocked dereferences it whenever a
    /// target exists.
    /// </summary>
    public Collider _pushCollider = null;
    [Header("Pathfinding")]
    public Transform _blockRayCaster = null;
    /// <summary>
    /// Length of RayPath's short probes; a non-target hit inside this range puts the body into the
    /// blocked state.
    /// </summary>
    public float marginCollision = 3f;
    [SerializeField] private LayerMask _layer;
    /// <summary>
    /// Both directions persist between ticks while blocked: blockDirection points into the wall
    /// that was hit, escapeDirection runs along it.
    /// </summary>
    private Vector3 blockDirection;
    private Vector3 escapeDirection;
    private RaycastHit _hit;

    [Space]
    public bool _disablePathing = false;
    /// <summary>
    /// Besides facing, this also skips the RayPath call, so no wall or ledge probing happens while
    /// it is set.
    /// </summary>
    public bool _dontLookAtTarget = false;
    public bool _blocked = false;
    private float _blockedTime = 0f;

    [Header("Movement Params")]
    public float _baseMovSpeed;
    public float _currentMovSpeed;
    public float _turnSpeed;

    [Header("Pathing Nodes")]
    public Transform[] _pathFindNodes = new Transform[0];
    public float _timeBetweenNodes = 1f;
    /// <summary>
    /// Starts at 0, so the first arrival near a target switches to a node at once.
    /// </summary>
    private float _currentTimeBetweenNodes = 0f;
    public bool _canPatrolNodes = true;
    private int _currentNodeIndex = 0;

    /// <summary>
    /// Only the bounds are checked, so with 3 nodes any value above 2 becomes 0 and any negative
    /// value becomes 2.
    /// </summary>
    public int _CurrentNodeIndex
    {
        get
        {
            return _currentNodeIndex;
        }

        set
        {
            if (value < 0)
            {
                value = _pathFindNodes.Length - 1;
            }

            if (value > _pathFindNodes.Length - 1)
            {
                value = 0;
            }

            _currentNodeIndex = value;
        }
    }

    [Header("Gravity")]
    public float gravityScale = 0.8f;
    [SerializeField] private float _groundDetection = 1.5f;
    public bool _disableGravity = false;
    private Vector3 gravity = Vector3.zero;

    [Header("Target Stopping Distance")]
    public float _targetStoppingDistance = 6.5f;
    public bool _isStoppedAndNearTarget = false;
    public float _distanceToTarget = 0f;

    [Header("Ledge Check")]
    [SerializeField] private Transform _ledgeJumpcaster = null;
    [SerializeField] private float _ledgeCheck_yPosition = 2f;
    public float _ledgeJumpForce = 32.5f;
    public float _ledgeJumpForwardForce = 12.5f;
    private bool _initJump = false;
    private bool _canJump = true;

    #endregion

    private void Awake()
    {
        _rb = gameObject.GetComponent<Rigidbody>();
        // Client copies are made kinematic; the force-applying methods are ServerCallback and only
        // act on the server.
        _rb.isKinematic = !isServer;
    }

    private void Update()
    {
        // Speeds are floored at zero every frame, so AddRelativeForce never pushes the body
        // backwards.
        if (_baseMovSpeed < 0)
        {
            _baseMovSpeed = 0;
        }

        if (_currentMovSpeed < 0)
        {
            _currentMovSpeed = 0;
        }
    }

    private void FixedUpdate()
    {
        Handle_FollowTarget();
        Handle_Gravity();
    }

    #region FOLLOW TARGET/PATHFINDING
    /// <summary>
    /// Scaling by this zeroes the vertical part without renormalising, keeping turns in the
    /// horizontal plane.
    /// </summary>
    private static readonly Vector3 XZ = new Vector3(1f, 0f, 1f);

    [ServerCallback]
    private void Handle_FollowTarget()
    {
        // Runs before the distance check, so it reads _isStoppedAndNearTarget from the previous
        // tick.
        FollowNodes();

        if (!_target)
        {
            _distanceToTarget = 0;
            _isStoppedAndNearTarget = false;
        }

        if (_target)
        {
            // RayPath casts in this object's own physics scene, so a target in another scene is
            // dropped.
            if (_target.gameObject.scene != gameObject.scene)
            {
                _target = null;
            }
        }

        if (_target)
        {
            Blocked();
            CheckTargetStoppingDistance();
            FixLookRotation();
            HandlePathfindingDirection();
        }
    }

    private void FollowNodes()
    {
        if (_pathFindNodes.Length == 0)
        {
            return;
        }

        if (!_canPatrolNodes)
        {
            return;
        }

        // Time.deltaTime inside FixedUpdate is the fixed step: with _timeBetweenNodes 1 and a 0.02
        // s step the body waits 50 ticks at a node.
        if (_isStoppedAndNearTarget && _currentTimeBetweenNodes > 0)
        {
            _currentTimeBetweenNodes -= Time.deltaTime;
        }

        if (_isStoppedAndNearTarget && _currentTimeBetweenNodes <= 0)
        {
            // The node at the current index becomes the target, then the index advances and wraps
            // through the property.
            _target = _pathFindNodes[_currentNodeIndex];

            _CurrentNodeIndex += 1;

            _currentTimeBetweenNodes = _timeBetweenNodes;
        }
    }

    private void Blocked()
    {
        if (_blocked)
        {
            _pushCollider.enabled = false;
            _blockedTime += Time.deltaTime;
        }
        else
        {
            _pushCollider.enabled = true;
            _blockedTime = 0f;
        }

        // Unless RayPath clears it first, blocking lasts 6.5 s; the collider and timer reset on
        // the next tick.
        if (_blockedTime >= 6.5f)
        {
            _blocked = false;
        }
    }

    private void CheckTargetStoppingDistance()
    {
        _distanceToTarget = Vector3.Distance(transform.position, _target.position);
        _isStoppedAndNearTarget = _target && _distanceToTarget <= _targetStoppingDistance;
    }

    private void FixLookRotation()
    {
        // A target exactly at the world origin is never faced.
        if (_target.position == Vector3.zero)
        {
            return;
        }

        if (!_isStoppedAndNearTarget)
        {
            return;
        }

        if (_dontLookAtTarget)
        {
            return;
        }

        var _look_Rotation = _target.position - transform.position;
        // Flattened so the body only yaws; Lerp clamps its factor at 1.
        _look_Rotation.y = 0;
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(_look_Rotation), _turnSpeed * Time.deltaTime);
    }

    private void HandlePathfindingDirection()
    {
        if (_isStoppedAndNearTarget)
        {
            return;
        }

        if (!_dontLookAtTarget)
        {
            var _look_Forward = Vector3.Scale(RayPath(_target), XZ);
            transform.forward = Vector3.Lerp(transform.forward, _look_Forward, _turnSpeed * Time.deltaTime);
        }


        if (_disablePathing)
        {
            return;
        }

        // Needs a Creep component on this object: when its aggro target is the current target and
        // _dontFollowAggroTarget is set, the body turns but adds no force.
        if (GetComponent<Creep>()._aggroedNetObj)
        {
            if (GetComponent<Creep>()._scriptCreep._dontFollowAggroTarget)
            {
                if (_target == GetComponent<Creep>()._aggroedNetObj.transform)
                {
                    return;
                }
            }    
        }

        // VelocityChange ignores mass and adds _currentMovSpeed along local forward on each tick
        // that reaches here.
        _rb.AddRelativeForce(_currentMovSpeed * Vector3.forward, forceMode: ForceMode.VelocityChange);
    }

    [ServerCallback]
    private Vector3 RayPath(Transform target)
    {
        var _physicsScene = gameObject.scene.GetPhysicsScene();
        var _start = _blockRayCaster.position;
        Vector3 _direction = (target.position - _start).normalized;

        if (!_blocked)
        {
            if (_physicsScene.Raycast(_start, _direction, out _hit, marginCollision, _layer))
            {
                #region check hit

                if (_hit.transform == target)
                {
                    return _direction;
                }

                // Any non-target hit from the short probe marks the body blocked.
                if (_hit.distance < marginCollision)
                {
                    _blocked = true;
                    blockDirection = -_hit.normal;
                    // Crossing the wall normal with up gives a horizontal line along the wall:
                    // normal (0,0,-1) yields (1,0,0), and a target direction of (0.6,0,0.8) is
                    // under 90° from it, so the escape is (1,0,0); otherwise the opposite side is
                    // taken.
                    Vector3 cross = Vector3.Cross(_hit.normal, Vector3.up);

                    if (Vector3.Angle(cross, _direction) < 90)
                        escapeDirection = cross;
                    else
                        escapeDirection = -cross;
                    return escapeDirection;
                }
                #endregion
            }
            Handle_CheckLedge();
            return _direction;
        }

        #region blocked, check freeRoute
        else
        {
            // While blocked, an unlimited ray that reaches the target ends blocking at once.
            if (_physicsScene.Raycast(_start, _direction, out _hit, Mathf.Infinity, _layer))
            {
                if (_hit.transform == target)
                {
                    _blocked = false;
                    return _direction;
                }
            }

            #region check if exclude the block
            // The wall is still there, so the slide continues; if the escape side is also
            // obstructed, the escape flips to the other way along the wall.
            if (_physicsScene.Raycast(_start, blockDirection, marginCollision, _layer))
            {
                if (_physicsScene.Raycast(_start, escapeDirection, marginCollision, _layer))
                {
                    escapeDirection = -escapeDirection;
                }

                Handle_CheckLedge();
                return escapeDirection;
            }
            #endregion

            else
            {
                // The wall is gone, but if the straight line is still obstructed within range,
                // this tick keeps the escape heading.
                _blocked = false;

                if (_physicsScene.Raycast(_start, _direction, marginCollision, _layer))
                {
                    return escapeDirection;
                }

                _blocked = false;
                return _direction;
            }
        }

        #endregion
    }

    [ServerCallback]
    private void OnCollisionStay(Collision collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Creep_PushCollider"))
        {
            // Contacts whose root is this object's transform are ignored.
            if (collision.gameObject.transform.root != gameObject.transform)
            {
                if (!_blocked)
                {
                    var _physicsScene = gameObject.scene.GetPhysicsScene();
                    var _layermask = LayerMask.GetMask("Default", "Ground");

                    Vector3 _dir = Vector3.zero;
                    bool _sidesBlocked = false;

                    // Side probes reach 2.8 units; a wall on one side pushes toward the other, and
                    // when both sides are walled the second check wins, pushing right.
                    if (_physicsScene.Raycast(_blockRayCaster.position, transform.right, 2.8f, _layermask))
                    {
                        _dir = -transform.right;
                        _sidesBlocked = true;
                    }

                    if (_physicsScene.Raycast(_blockRayCaster.position, -transform.right, 2.8f, _layermask))
                    {
                        _dir = transform.right;
                        _sidesBlocked = true;
                    }

                    if (!_sidesBlocked)
                    {
                        _dir = (transform.position - collision.gameObject.transform.position).normalized;
                    }

                    // Adds 45.5 straight to velocity, ignoring mass, on each contact tick.
                    _rb.AddForce(45.5f * _dir, ForceMode.VelocityChange);
                }
            }
        }
    }

    [ServerCallback]
    private void ReEnable_Pathfinding()
    {
        _disablePathing = false;
    }

    [ServerCallback]
    private void ReEnable_LookRotation()
    {
        _dontLookAtTarget = false;
    }

    [ServerCallback]
    public void Disable_Pathfinding(float _timer)
    {
        _disablePathing = true;

        // Each call restarts the timer: a pending re-enable is cancelled, so the latest duration
        // counts from now in scaled time.
        if (IsInvoking(nameof(ReEnable_Pathfinding)))
        {
            CancelInvoke(nameof(ReEnable_Pathfinding));
        }

        Invoke(nameof(ReEnable_Pathfinding), _timer);
    }

    [ServerCallback]
    public void Disable_LookRotation(float _timer)
    {
        _dontLookAtTarget = true;

        if (IsInvoking(nameof(ReEnable_LookRotation)))
        {
            CancelInvoke(nameof(ReEnable_LookRotation));
        }

        Invoke(nameof(ReEnable_LookRotation), _timer);
    }

    #endregion

    #region GRAVITY LOGIC

    [ServerCallback]
    private void Refresh_InitJump()
    {
        _initJump = false;
    }

    [ServerCallback]
    private void Refresh_JumpAction()
    {
        _canJump = true;
    }

    [ServerCallback]
    public bool RayGroundCheck()
    {
        // For 0.35 s after a jump starts, ground reads as absent, so gravity applies and the
        // launch velocity is not zeroed.
        if (_initJump)
        {
            return false;
        }

        var _layermask = LayerMask.GetMask("Default", "Ground");
        var _physicsScene = gameObject.scene.GetPhysicsScene();

        if (_physicsScene.Raycast(transform.position, Vector3.down, _groundDetection, _layermask))
        {
            return true;
        }

        return false;
    }

    [ServerCallback]
    private void Handle_Gravity()
    {
        if (_disableGravity)
        {
            return;
        }

        // The sign of GameManager._globalGravity sets the pull direction along up.
        gravity = GameManager._globalGravity * gravityScale * Vector3.up;

        if (!RayGroundCheck())
        {
            _rb.AddForce(gravity, ForceMode.Acceleration);
        }

        if (RayGroundCheck() && !_initJump)
        {
            // Zeroing vertical velocity each grounded tick holds the body on the surface.
            _rb.velocity = new Vector3(_rb.velocity.x, 0, _rb.velocity.z);
        }
    }

    [ServerCallback]
    private void Handle_CheckLedge()
    {
        if (_ledgeJumpcaster == null)
        {
            return;
        }

        var _physicsScene = gameObject.scene.GetPhysicsScene();
        _ledgeJumpcaster.localPosition = new Vector3(_ledgeJumpcaster.localPosition.x, _ledgeCheck_yPosition, _ledgeJumpcaster.localPosition.z);

        // A 0.45-radius sphere is swept 1.75 down from the raised caster against Ground only; a
        // hit starts a jump.
        if (_physicsScene.SphereCast(_ledgeJumpcaster.position, 0.45f, Vector3.down, out RaycastHit _hit, 1.75f, LayerMask.GetMask("Ground")))
        {
            Init_Jump(_ledgeJumpForce, _ledgeJumpForwardForce);
        }
    }

    [ServerCallback]
    public void Init_Jump(float _force, float _forwardForce)
    {
        if (!_canJump)
        {
            return;
        }

        if (_initJump)
        {
            return;
        }

        // _initJump clears after 0.35 s and _canJump after 0.65 s, so jumps are at least 0.65 s
        // apart; the impulse is local, up by _force and forward by _forwardForce.
        _initJump = true;
        _canJump = false;
        _rb.AddRelativeForce(0, _force, _forwardForce, ForceMode.Impulse);

        Invoke(nameof(Refresh_JumpAction), 0.65f);
        Invoke(nameof(Refresh_InitJump), 0.35f);
    }

    #endregion
}
