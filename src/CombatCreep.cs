/*
 * Melee creep logic run each server frame by the base class: an attack countdown gates swings, and
 * when it runs out while the creep is stopped near its aggroed target it plays a swing and
 * schedules a delayed freeze of movement and rotation. Out of melee reach, with distance attacks
 * enabled and the target inside the radius, Behavior_OnUpdate sets _initDistanceAttack so
 * Behavior_OnAttack instead rolls for a distance attack. Reset_Behavior clears the pending freeze,
 * blanks the override layer and restarts both countdowns at 0.65 seconds.
 */
using UnityEngine;

public class CombatCreep : CreepBehavior
{
    [Header("Standard / Combat Creep")]

    [SerializeField][Range(1, 3)] private int _maxAttackSwings = 3;

    [SerializeField] private float _attackRate = 3.0f;

    [SerializeField] private int _currentSwingState = 0;
    [SerializeField] private bool _randomizeSwingState = true;

    [SerializeField] private bool _stopMovementWhileAttacking = true;

    [SerializeField] private bool _freezeRotationWhileAttacking = false;
    [SerializeField] private float _freezeRotationTimer = 1.15f;

    [SerializeField] private float _freezeMovementTimer = 0.85f;

    [SerializeField] private float _timeBeforeFreeze = 0.65f;

    /// <summary>
    /// Seconds left before another attack may start; set to _attackRate after a swing or
    /// _distanceAttackRate after a distance attack.
    /// </summary>
    private float _currentAttackRateBuffer = 0;

    [Header("Distance Attack")]
    [SerializeField] private bool _canDistanceAttack = false;

    [SerializeField] private float _distanceAttackRadius = 15.85f;
    [SerializeField] private float _distanceAttackRate = 5.0f;

    [SerializeField][Range(0f, 1f)] private float _chanceToDistanceAttack = 0.45f;

    [SerializeField] private float _distanceAttackTimeBeforeFreeze = 0.85f;
    private bool _initDistanceAttack = false;

    private float _distanceAttackChanceBuffer = 0;

    public override void Behavior_OnSpawn()
    {
        if (_baseCreep.isServer)
            _baseCreep._creepSubCollider.enabled = true;

        // Starting at the full rate means a fresh creep waits one attack interval before its first
        // swing.
        _currentAttackRateBuffer = _attackRate;
    }

    public override void Behavior_OnAggro()
    {

    }

    public override void Behavior_OnAttack()
    {
        if (_initDistanceAttack == true)
        {
            if (_distanceAttackChanceBuffer <= 0)
            {
                float _rng = Random.Range(0f, 1f);
                // The 0.95 second wait is set before the roll, so a failed roll also waits; after
                // a failed roll the attack countdown stays at or below zero, so the next update
                // calls Reset_Behavior and both countdowns become 0.65.
                _distanceAttackChanceBuffer = 0.95f;

                if (_rng <= _chanceToDistanceAttack)
                {
                    if (IsInvoking("Init_FreezeTransforms"))
                        CancelInvoke("Init_FreezeTransforms");

                    Invoke("Init_FreezeTransforms", _distanceAttackTimeBeforeFreeze);
                    _baseCreep.Server_CrossFadeAnim("Distance_Attack", 0f, CreepAnimLayer.Override);
                    _currentAttackRateBuffer = _distanceAttackRate;
                }
                else
                    return;
            }
        }
        else
        {
            // Cancelling first keeps only one pending freeze, timed from this swing.
            if (IsInvoking("Init_FreezeTransforms"))
                CancelInvoke("Init_FreezeTransforms");

            // ~~~~ invoke stuffs
            Invoke("Init_FreezeTransforms", _timeBeforeFreeze);

            // ~~~~ visual anims
            if (_randomizeSwingState)
                _baseCreep.Server_CrossFadeAnim($"Attack0{Random.Range(1, _maxAttackSwings + 1)}", 0.1f, CreepAnimLayer.Override);
            else
            {
                // Sequential swings cycle Attack01, Attack02, Attack03 for a maximum of 3, then
                // wrap the state to 0; the random path picks from the same names because the
                // integer Random.Range upper bound is exclusive.
                _baseCreep.Server_CrossFadeAnim($"Attack0{_currentSwingState + 1}", 0.1f, CreepAnimLayer.Override);
                _currentSwingState++;

                if (_currentSwingState >= _maxAttackSwings)
                    _currentSwingState = 0;
            }

            // Every melee swing restores the current movement speed to the base speed.
            _baseCreep._pathFindCtrl._currentMovSpeed = _baseCreep._pathFindCtrl._baseMovSpeed;
            // ~~~~ reset timer
            _currentAttackRateBuffer = _attackRate;
        }


    }

    /// <summary>
    /// Pauses pathfinding for _freezeMovementTimer and zeroes horizontal velocity while keeping the
    /// vertical component, so falling continues.
    /// </summary>
    private void Stop_Movement()
    {
        // ~~~~ stop movement
        _baseCreep._pathFindCtrl.Disable_Pathfinding(_freezeMovementTimer);

        // ~~~~ reset vel
        _baseCreep._creepRB.velocity = new Vector3(0, _baseCreep._creepRB.velocity.y, 0);
    }

    /// <summary>
    /// Called through Invoke by name, so its name must match every Invoke, IsInvoking and
    /// CancelInvoke string.
    /// </summary>
    private void Init_FreezeTransforms()
    {
        if (_stopMovementWhileAttacking)
            Stop_Movement();

        if (_freezeRotationWhileAttacking)
            _baseCreep._pathFindCtrl.Disable_LookRotation(_freezeRotationTimer);
    }

    public override void Behavior_OnHurt()
    {

    }

    public override void Behavior_OnDeath()
    {
        Reset_Behavior();
    }

    public override void Reset_Behavior()
    {
        // ~~~~ cancel invoke
        if (IsInvoking("Init_FreezeTransforms"))
            CancelInvoke("Init_FreezeTransforms");

        // visual stuffs
        _baseCreep.Server_CrossFadeAnim("Empty", 0f, CreepAnimLayer.Override);

        _currentAttackRateBuffer = 0.65f;
        _distanceAttackChanceBuffer = 0.65f;
        _currentSwingState = 0;
    }

    /// <summary>
    /// If the countdown reaches zero without an attack that frame, the next frame calls
    /// Reset_Behavior, so an idle creep restarts a 0.65 second countdown and re-blanks the override
    /// layer about every 0.65 seconds.
    /// </summary>
    public override void Behavior_OnUpdate()
    {
        // ~~~~ base timer
        if (_currentAttackRateBuffer > 0)
            _currentAttackRateBuffer -= Time.deltaTime;
        else
            Reset_Behavior();

        // ~~~~ chance timer
        if (_distanceAttackChanceBuffer > 0)
            _distanceAttackChanceBuffer -= Time.deltaTime;

        // ~~~~ !!! distance attacking
        if (_baseCreep._pathFindCtrl._isStoppedAndNearTarget == false)
        {
            if (_canDistanceAttack == true)
            {
                if (_baseCreep._pathFindCtrl._distanceToTarget <= _distanceAttackRadius)
                {
                    if (_currentAttackRateBuffer <= 0)
                    {
                        _initDistanceAttack = true;
                        Behavior_OnAttack();
                    }
                }
            }
        }

        // ~~~~ !!! Handle Engagments stuffs from this point on
        else
        {
            _initDistanceAttack = false;

            // Melee proceeds only when the pathfinding target is the aggroed object and no
            // knockback is running.
            if (_baseCreep._pathFindCtrl._target != _baseCreep._aggroedNetObj.transform)
                return;

            if (_knockbackBuffer > 0)
                return;

            if (_currentAttackRateBuffer <= 0)
                Behavior_OnAttack();
        }
    }

    public override void Behavior_OnFixedUpdate()
    {

    }
}
