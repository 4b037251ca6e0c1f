/*
 * Moves a rigidbody along NavMesh paths toward a target transform or a fallback position, and adds
 * its own gravity, off-mesh-link jumps and ledge jumps. Start leaves the body non-kinematic only
 * on the server, and every pathing callback is server-only, so physics drives the body only there.
 * Update rebuilds the path into _foundCorners about once per second and resets the corner index.
 * FixedUpdate steers and pushes the body toward the current corner, advances the index, and
 * applies gravity while RayGroundCheck reports airborne. Init_Jump and its Invoke timers gate both
 * jumping and ground detection.
 */
using Mirror;
using UnityEngine;
using UnityEngine.AI;


[RequireComponent(typeof(Rigidbody))]
public class PathfindController : NetworkBehaviour
{
    public bool _disablePathing = false;
    public bool _disableGravity = false;

    [Header("Gravity")]
    public float gravityScale = 0.8f;
    [SerializeField] float _groundDetection = 1.5f;
    Vector3 gravity = Vector3.zero;

    [Header("Jumping")]
    [SerializeField] float _jumpForce = 20f;
    bool _isJumping = false;
    bool _initJump = false;
    bool _canJump = true;

    [Header("Movement Params")]
    public float _baseMovSpeed;
    public float _currentMovSpeed;

    [Header("Target Stopping Distance")]
    public float _targetStoppingDistance = 6.5f;
    public bool _isStoppedAndNearTarget = false;
    float _distanceToTarget = 0f;

    [Header("Pathfinding")]
    public Transform _target;
    /// <summary>
    /// Destination used when _target is null; the path query snaps it to the NavMesh within 5 units
    /// and skips it if nothing is that close.
    /// </summary>
    [HideInInspector] public Vector3 _setPos = Vector3.zero;
    public Vector3[] _foundCorners;
    /// <summary>
    /// Index into _foundCorners of the corner being steered toward; a fresh path starts at 1
    /// because corner 0 is the agent's own start position.
    /// </summary>
    int _setDestinationQuery = 0;

    NavMeshPath _navMeshPath;
    NavMeshHit _meshHit;

    Vector3 _dirDestination;
    Vector3 _setDestination;
    Vector3 _movDir;

    [SerializeField] Transform _rayCaster_jumpCheck = null;
    [SerializeField] Transform _rayCaster_ledgeCheck = null;

[Tooltip("Determines how close the pathfinder is to a corner to go to the next one.")]
    [SerializeField] float _distanceToNextCorner = 3.5f;
    /// <summary>
    /// Accumulates frame time so the path is rebuilt roughly once per second.
    /// </summary>
    float _elapsedPathReset = 0f;

    /// <summary>
    /// Set when a jump onto an off-mesh link starts; while set, rotation copies this link's
    /// orientation and no further link jump begins, and RayGroundCheck clears it on landing once
    /// jumping is allowed again.
    /// </summary>
    Transform _offMeshTransform = null;

    [Header("Ledge Check")]
    [SerializeField] float _ledgeCheck_yPosition = 2f;
    public float _ledgeJumpForce = 32.5f;
    public float _ledgeJumpForwardForce = 12.5f;


    public Rigidbody _rb;

    void Start()
    {
        // A kinematic body also makes both path methods return early, so they stay idle on
        // clients.
        _rb.isKinematic = !isServer;

        if (isServer)
        {
            _navMeshPath = new NavMeshPath();
            _elapsedPathReset = 0f;
            _currentMovSpeed = 0f;
        }
    }

    void Update() => Handle_CalculatePathing();
    void FixedUpdate()
    {
        Handle_FollowPathing();
        Handle_Gravity();
    }

    [ServerCallback]
    void Handle_CalculatePathing()
    {
        PhysicsScene physicsScene = gameObject.scene.GetPhysicsScene();
        // Disabled or kinematic: steering state is cleared so nothing stale is used after
        // re-enabling, but the stored corners are kept.
        if (_disablePathing || _rb.isKinematic)
        {
            _setDestination = Vector3.zero;
            _movDir = Vector3.zero;

            _setDestinationQuery = 0;

            _distanceToTarget = 0f;
            _isStoppedAndNearTarget = false;
        }
        else
        {
            _elapsedPathReset += Time.deltaTime;
            if (_elapsedPathReset > 1f)
            {
                // Subtracting instead of zeroing keeps the overshoot, e.g. 1.02 s becomes 0.02 s,
                // so the period does not drift.
                _elapsedPathReset -= 1f;

                // A target that is now in another scene is forgotten, and the fallback _setPos is
                // used from then on.
                if (_target && _target.gameObject.scene != gameObject.scene) { _target = null; }

                if (_target)
                {
                    if (NavMesh.SamplePosition(_target.position, out _meshHit, 5f, NavMesh.AllAreas))
                    {
                        _setDestination = _meshHit.position;
                    }
                    else
                    {
                        // Target not within 5 units of the NavMesh: cast straight down to Default
                        // or Ground and snap that hit point instead; if both fail, the previous
                        // destination is kept.
                        if (physicsScene.Raycast(_target.position, Vector3.down, out RaycastHit hit, Mathf.Infinity, LayerMask.GetMask("Default", "Ground"), QueryTriggerInteraction.UseGlobal))
                        {
                            if (NavMesh.SamplePosition(hit.point, out _meshHit, 5f, NavMesh.AllAreas))
                            {
                                _setDestination = _meshHit.position;
                            }
                        }
                    }

                }
                else
                {
                    _setDestination = _setPos;
                }

                // No path is rebuilt while airborne or during the first 0.35 s of a jump.
                if (!RayGroundCheck()) { return; }

                if (NavMesh.SamplePosition(_setDestination, out _meshHit, 5f, NavMesh.AllAreas))
                {
                    if (NavMesh.CalculatePath(transform.position, _setDestination, NavMesh.AllAreas, _navMeshPath))
                    {
                        // An empty corner list leaves the previous path and index in place.
                        if (_navMeshPath.corners.Length != 0)
                        {
                            _setDestinationQuery = 1;
                            _foundCorners = _navMeshPath.corners;
                        }
                    }
                }
            }
        }
    }
    [ServerCallback]
    void Handle_FollowPathing()
    {
        if (_foundCorners.Length == 0)
        {
            return;
        }

        if (_rb.isKinematic) { return; }
        if (_disablePathing) { return; }
        if (_isJumping) { return; }

        if (!(_setDestinationQuery < _foundCorners.Length)) { _setDestinationQuery = _foundCorners.Length; }

        // At least two corners are needed, since corner 0 is only where the path began.
        if (!(_foundCorners.Length > 1)) { return; }


        float distance = Vector3.Distance(transform.position, _foundCorners[_setDestinationQuery]);

        if (_target) { _distanceToTarget = Vector3.Distance(transform.position, _target.position); }
        if (!_target) { _distanceToTarget = 0f; _isStoppedAndNearTarget = false; }

        // Within 25.5 units of the target, facing aims at the target itself rather than the
        // corner; movement force still follows the corners.
        if (_target && _distanceToTarget <= 25.5f)
        {
            _dirDestination = _target.position - transform.position;
        }
        else
        {
            _dirDestination = _foundCorners[_setDestinationQuery] - transform.position;
        }
        // Flattened so LookRotation only turns the body about the vertical axis.
        _dirDestination.y = 0;



        // Far from the corner, speed eases toward _baseMovSpeed; Time.deltaTime here is the fixed
        // step, so at 0.02 s each step closes 3% of the gap, e.g. 0 toward 10 gives 0.3, then
        // about 0.59.
        if (distance >= _distanceToNextCorner)
        {
            if (!(_setDestinationQuery > _foundCorners.Length - 1))
            {
                if (_currentMovSpeed < _baseMovSpeed)
                {
                    _currentMovSpeed = Mathf.Lerp(_currentMovSpeed, _baseMovSpeed, 1.5f * Time.deltaTime);
                }
            }
        }
        else
        {
            // Close to the corner: advance to the next one, holding at the last index.
            if (_setDestinationQuery < _foundCorners.Length - 1)
            {
                _setDestinationQuery++;
            }

            if (!(_setDestinationQuery < _foundCorners.Length))
            {
                _currentMovSpeed = 0;
            }

        }


        PhysicsScene physicsScene = gameObject.scene.GetPhysicsScene();

        #region Mount Off Mesh
        // Looks up to 12.65 units below the jump caster for an OffMeshLink-layer collider; a jump
        // starts only if it belongs to an OffMeshLink and the current corner touches such a
        // collider.
        if (physicsScene.Raycast(_rayCaster_jumpCheck.position, Vector3.down, out RaycastHit _jmpCheck, 12.65f, LayerMask.GetMask("OffMeshLink"), QueryTriggerInteraction.UseGlobal))
        {
            OffMeshLink _offLink = _jmpCheck.collider.GetComponentInParent<OffMeshLink>();
            if (_offLink != null)
            {
                Collider[] _col = new Collider[1];
                if (physicsScene.OverlapSphere(_foundCorners[_setDestinationQuery], 0.035f, _col, LayerMask.GetMask("OffMeshLink"), QueryTriggerInteraction.UseGlobal) > 0)
                {
                    if (_canJump && _offMeshTransform == null)
                    {
                        // Fixed 15.5 upward and forward impulse; Init_Jump itself refuses while a
                        // previous jump is still cooling down.
                        Init_Jump(15.5f, 15.5f);
                        _offMeshTransform = _jmpCheck.collider.gameObject.transform;
                    }
                }
            }
        }
        #endregion
        #region Rotation
        // Rotation eases by 25.5 × step of the remaining angle, about 0.51 at 0.02 s; with no
        // target, turning stops once within _distanceToNextCorner of the corner.
        if (_target || distance >= _distanceToNextCorner)
        {
            if (_offMeshTransform != null)
            {
                transform.rotation = Quaternion.Euler(_offMeshTransform.eulerAngles);
            }
            else
            {
                transform.rotation = Quaternion.Lerp(gameObject.transform.rotation, Quaternion.LookRotation(_dirDestination), 25.5f * Time.deltaTime);
            }
        }
        #endregion


        #region Final Target Stop Distance Calculation
        // Without a target, no force is applied near the current corner; with one, the agent halts
        // within _targetStoppingDistance and flags _isStoppedAndNearTarget.
        if (!_target && distance <= _distanceToNextCorner) { return; }
        _isStoppedAndNearTarget = _target && _distanceToTarget <= _targetStoppingDistance;

        if (_isStoppedAndNearTarget) { return; }
        #endregion

        RaycastHit _targetCheck;
        // Any PlayerObject-layer collider hit by a 3.5-radius sphere cast upward from the jump
        // caster cancels the push for this step.
        bool _hasHitAnything = physicsScene.SphereCast(_rayCaster_jumpCheck.position, 3.5f, Vector3.up, out _targetCheck, Mathf.Infinity, LayerMask.GetMask("PlayerObject"));
        if (_hasHitAnything) { return; }


        _movDir = _foundCorners[_setDestinationQuery] - transform.position;
        _movDir.y = 0;
        // ForceMode.Force makes _currentMovSpeed a force, so the resulting acceleration depends on
        // the body's mass.
        _movDir = _movDir.normalized * _currentMovSpeed;
        _rb.AddForce(_movDir, ForceMode.Force);
        if (_rayCaster_ledgeCheck != null)
        {
            // The ledge caster is pinned to local height _ledgeCheck_yPosition each step; Ground
            // found within 1.25 units below it (radius 0.45) triggers a ledge jump.
            _rayCaster_ledgeCheck.localPosition = new Vector3(_rayCaster_ledgeCheck.localPosition.x, _ledgeCheck_yPosition, _rayCaster_ledgeCheck.localPosition.z);
            if (physicsScene.SphereCast(_rayCaster_ledgeCheck.position, 0.45f, Vector3.down, out RaycastHit _ledgeCheck, 1.25f, LayerMask.GetMask("Ground")))
            {
                Init_Jump(_ledgeJumpForce, _ledgeJumpForwardForce);
            }
        }


    }

    /// <summary>
    /// Reports grounded when a ray of length _groundDetection straight down from the pivot hits
    /// Default or Ground; it reports airborne on clients and during the 0.35 s jump window, which
    /// keeps gravity on and pauses path rebuilds then.
    /// </summary>
    public bool RayGroundCheck()
    {
        if (_initJump || !isServer) { return false; }

        LayerMask _groundLayer;
        _groundLayer = LayerMask.GetMask("Default", "Ground");

        PhysicsScene physicsScene = gameObject.scene.GetPhysicsScene();

        if (physicsScene.Raycast(transform.position, Vector3.down, _groundDetection, _groundLayer, QueryTriggerInteraction.UseGlobal))
        {
            if (_canJump) { _offMeshTransform = null; }
            return true;
        }
        else
        {
            return false;
        }
    }
    [ServerCallback]
    void Handle_Gravity()
    {
        if (_disableGravity) { return; }

        // Added only while airborne, in Acceleration mode so mass does not matter; its direction
        // follows the sign of GameManager._globalGravity.
        gravity = GameManager._globalGravity * gravityScale * Vector3.up;

        if (RayGroundCheck() == false)
        {
            _rb.AddForce(gravity, ForceMode.Acceleration);
        }
    }

    /// <summary>
    /// Timers started by Init_Jump: _initJump clears after 0.35 s so ground detection resumes,
    /// _canJump after 0.65 s so another jump and off-mesh clearing are allowed.
    /// </summary>
    [ServerCallback] void Refresh_InitJump() { _initJump = false; }
    [ServerCallback] void Refresh_JumpAction() { _canJump = true; }
    [ServerCallback]
    public void Init_Jump(float _force, float _forwardForce)
    {
        if (!_canJump) { return; }
        if (!_isJumping && !_initJump)
        {
            _initJump = true;
            _canJump = false;
            // Impulse in local space: _force along the body's up axis, _forwardForce along its
            // facing.
            _rb.AddRelativeForce(0, _force, _forwardForce, ForceMode.Impulse);
            // Invoke looks these methods up by name string, so renaming the Refresh methods
            // silently stops the timers.
            Invoke("Refresh_JumpAction", 0.65f);
            Invoke("Refresh_InitJump", 0.35f);
        }
    }

    [ServerCallback]
    public void Disable_Pathfinding(float _timer)
    {
        _disablePathing = true;
        // A pending re-enable is cancelled so the latest call's timer wins, e.g. 2 s and then 0.5
        // s one second later re-enables at 1.5 s.
        if (IsInvoking("ReEnable_Pathfinding")) { CancelInvoke("ReEnable_Pathfinding"); }
        Invoke("ReEnable_Pathfinding", _timer);
    }

    [ServerCallback]
    void ReEnable_Pathfinding()
    {
        _disablePathing = false;
    }
}
