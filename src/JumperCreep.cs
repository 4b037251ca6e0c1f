/*
 * Server-side jump-attack creep: in fixed update, while stopped near its aggroed target, it counts
 * down a cooldown and then rolls a percentage chance to enter a wind-up that stops pathing,
 * disables the sub collider and plays InitJumpAttack. Behavior_OnAttack launches the rigidbody,
 * sets a randomized cooldown and schedules Reset_Behavior 0.85 seconds later, which restores the
 * collider, clears the attack flag and pauses pathfinding briefly.
 */
using System.Collections;
using UnityEngine;

public class JumperCreep : CreepBehavior
{
    [Header("Jump Attack Cooldown")]
    [SerializeField] private float _jumpAtTargetCooldown_time;
    [SerializeField] private float _jumpAtTargetCooldown_range;

    [Header("Jump Attacking Creep")]
    [SerializeField] private SphereCollider _creepJumpAttackCollider = null;
    [SerializeField] private int _chanceToJumpAtTarget = 0;
    [SerializeField] private float _jumpAtTargetForce = 12.5f;
    [SerializeField] private float _jumpAtTargetForwardForce = 9.5f;
    private bool _isJumpAttacking;
    private float _currentCooldownRate = 0.00f;

    public override void Behavior_OnSpawn()
    {
        if (_baseCreep.isServer)
        {
            _baseCreep._creepSubCollider.enabled = true;

            _creepJumpAttackCollider.enabled = false;
        }
    }

    public override void Behavior_OnAggro()
    {

    }

    public override void Behavior_OnAttack()
    {
        if (!_baseCreep.isServer)
            return;

        if (_baseCreep._currentCreepCondition == CreepCondition.Dead)
            return;

        // ~~~~ if we got knocked back, don't proceed
        if (_knockbackBuffer > 0)
            return;

        _baseCreep.Server_CrossFadeAnim("JumpAttack", 0.1f, CreepAnimLayer.Override);
        // Velocity is the forward direction scaled by the forward force with y replaced by the
        // upward force; facing +z with defaults it is (0, 12.5, 9.5).
        Vector3 _appliedForce = transform.forward * _jumpAtTargetForwardForce;
        _appliedForce.y = _jumpAtTargetForce;
        _baseCreep._creepRB.velocity = _appliedForce;
        // Pathing, switched off by Init_JumpAttack, is turned back on for the leap.
        _baseCreep._pathFindCtrl._disablePathing = false;

        // ~~~~ cooldown
        _currentCooldownRate = _jumpAtTargetCooldown_time + Random.Range(0, _jumpAtTargetCooldown_range);

        // ~~~~ reset refs rather quickly
        StopAllCoroutines();
        // Stopping coroutines first drops any earlier pending reset; the cooldown above is the
        // base time plus a random float from 0 to the range.
        StartCoroutine(Init_ResetBehavior(0.85f));
    }

    public override void Behavior_OnHurt()
    {
        if (!_baseCreep.isServer)
            return;

        if (_baseCreep._currentCreepCondition == CreepCondition.Dead)
            return;
    }

    public override void Behavior_OnDeath()
    {
        if (!_baseCreep.isServer)
            return;

        // Stopping coroutines before the reset keeps a pending delayed reset from running after
        // death.
        StopAllCoroutines();

        Reset_Behavior();
    }

    public override void Reset_Behavior()
    {
        // A dead creep is never reset, so if the condition is already Dead when Behavior_OnDeath
        // runs, this does nothing.
        if (_baseCreep._currentCreepCondition == CreepCondition.Dead)
            return;

        _baseCreep._creepSubCollider.enabled = true;
        _isJumpAttacking = false;
        _currentCooldownRate = 1.0f;
        _baseCreep._pathFindCtrl.Disable_Pathfinding(0.95f);
        _baseCreep.Server_CrossFadeAnim("Empty", 0f, CreepAnimLayer.Override);
    }

    public override void Behavior_OnFixedUpdate()
    {
        Handle_JumpAtTarget();
    }

    private void Handle_JumpAtTarget()
    {
        if (!_baseCreep.isServer)
            return;

        if (_baseCreep._pathFindCtrl._isStoppedAndNearTarget == true)
        {
            // ~~~~ if we got knocked back, don't proceed
            if (_knockbackBuffer > 0)
                return;

            // ~~~~ if we have no aggro target, don't proceed
            if (!_baseCreep._aggroedNetObj)
                return;

            // ~~~~ don't even proceed
            if (_chanceToJumpAtTarget <= 0)
                return;

            // ~~~~ don't even proceed if we are already attacking
            if (_isJumpAttacking == true)
                return;


            // ~~~~ cooldown
            if (_currentCooldownRate > 0)
            {
                // In fixed update Time.deltaTime gives the fixed step, and the cooldown only
                // drains while stopped near the target and not knocked back or jumping.
                _currentCooldownRate -= Time.deltaTime;
                return;
            }

            // ~~~~ otherwise, jump attack if chances allow.
            int _rngChance = Random.Range(0, 100 + 1);

            if (_rngChance <= _chanceToJumpAtTarget)
                Init_JumpAttack();
        }
    }

    private void Init_JumpAttack()
    {
        if (_baseCreep._currentCreepCondition == CreepCondition.Dead)
            return;

        if (_knockbackBuffer > 0)
            return;

        _isJumpAttacking = true;
        _baseCreep._pathFindCtrl._disablePathing = true;
        _baseCreep._creepSubCollider.enabled = false;

        // ~~~~ anim
        _baseCreep.Server_CrossFadeAnim("InitJumpAttack", 0.12f, CreepAnimLayer.Override);
    }

    private IEnumerator Init_ResetBehavior(float _timer)
    {
        yield return new WaitForSeconds(_timer);
        Reset_Behavior();
    }

    public override void Behavior_OnUpdate()
    {

    }
}
