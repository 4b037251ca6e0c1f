/*
 * Movement condition asset that changes a target's speed by a fraction of a base speed for as long
 * as the condition lasts. Init_ConditionEffect and End_ConditionEffect each run a player branch
 * and a creep branch through local functions, and each branch returns at once unless the target
 * has that role. Players change through PlayerMove.Add_MoveSpeed using the game-wide base move
 * speed, while creeps change _currentMovSpeed using their own base. OnValidate keeps the fraction
 * nonzero and rewrites the description from it.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "movementCondition_", menuName = "ScriptableObjects/Buffs and Conditions/Movement Condition", order = 1)]
public class ScriptableMovementCondition : ScriptableCondition
{
    /// <summary>
    /// Fraction of base speed: -0.25 slows by a quarter and 0.5 speeds up by half, and the range
    /// limits any change to the full base speed either way.
    /// </summary>
    [Header("Movement Condition")]
    [Range(-1f, 1f)]
    public float _movSpeedPercentChange;

    public bool _freezeGravity = false;
    public float _changeGravityMultiplier;
    
    public override void Init_ConditionEffect(StatusEntity _targetEntity)
    {
        //Dead cannot be affected.
        if(!(_targetEntity._currentHealth > 0))
        {
            // Dead targets are left unchanged; End_ConditionEffect has no such check.
            return;
        }

        ApplyEffect_ToPlayer();
        ApplyEffect_ToCreeps();

        void ApplyEffect_ToPlayer()
        {
            //PLAYERS/////////////////////////////////////////////////////////////////////////////////////////////
            if (!_targetEntity._isPlayer)
            {
                return;
            }

            //Find Player Stuff.
            PlayerMove p_moveCtrl = _targetEntity.GetComponent<PlayerMove>();

            //Apply Movement Adjustment.
            float moveSpeedAdjustment = GameManager._current._statLogics._baseMoveSpeed * _movSpeedPercentChange;
            // Example: a base move speed of 6 and a change of -0.25 add -1.5 to the player's
            // speed.
            p_moveCtrl.Add_MoveSpeed(moveSpeedAdjustment);
        }

        void ApplyEffect_ToCreeps()
        {
            //CREEP///////////////////////////////////////////////////////////////////////////////////////////////
            if (!_targetEntity._isCreep)
            {
                return;
            }

            //Find Creep Stuff.
            RaycastPathFinder creepPathFinder = _targetEntity.GetComponent<RaycastPathFinder>();

            //Apply Movement Adjustment.
            float moveSpeedAdjustment = creepPathFinder._baseMovSpeed * _movSpeedPercentChange;
            // Adds to the creep's current speed rather than setting it, so several active movement
            // conditions add up.
            creepPathFinder._currentMovSpeed += moveSpeedAdjustment;
        }
    }

    public override void End_ConditionEffect(StatusEntity _targetEntity)
    {
        RemoveFromPlayer();
        RemoveFromCreeps();

        void RemoveFromPlayer()
        {
            //PLAYERS/////////////////////////////////////////////////////////////////////////////////////////////
            if (!_targetEntity._isPlayer)
            {
                return;
            }

            //Find Player Stuff.
            PlayerMove p_moveCtrl = _targetEntity.GetComponent<PlayerMove>();

            //Remove Movement Adjustment.
            float moveSpeedAdjustment = GameManager._current._statLogics._baseMoveSpeed * _movSpeedPercentChange;
            // Recomputes the amount from the base speed and adds its negative, so the speed only
            // returns to its old value if the base speed is the same as when the effect began.
            p_moveCtrl.Add_MoveSpeed(-moveSpeedAdjustment);
        }

        void RemoveFromCreeps()
        {
            //CREEP///////////////////////////////////////////////////////////////////////////////////////////////
            if (!_targetEntity._isCreep)
            {
                return;
            }

            //Find Creep Stuff.
            RaycastPathFinder creepPathFinder = _targetEntity.GetComponent<RaycastPathFinder>();

            //Remove Movement Adjustment.
            float moveSpeedAdjustment = creepPathFinder._baseMovSpeed * _movSpeedPercentChange;
            // Reverses the creep change the same way: a base of 4 and a change of 0.5 added 2 on
            // start and subtract 2 here.
            creepPathFinder._currentMovSpeed -= moveSpeedAdjustment;
        }
    }

    /// <summary>
    /// Unity runs this in the editor when inspector values change.
    /// </summary>
    private void OnValidate()
    {
        string conditionDescription = "";

        if(_movSpeedPercentChange == 0)
        {
            // Zero is replaced with 0.01 so the asset always changes speed and always gets one of
            // the descriptions below.
            _movSpeedPercentChange = 0.01f;
        }

        if(_movSpeedPercentChange < 0)
        {
            // Shows a slow as a positive percent, so -0.25 becomes 25.0%.
            conditionDescription = "Decreases Movement Speed By " + (_movSpeedPercentChange * 100f * -1f).ToString("F1") + "%.";
        }

        if(_movSpeedPercentChange > 0)
        {
            conditionDescription = "Increases Movement Speed By " + (_movSpeedPercentChange * 100f).ToString("F1") + "%.";
        }

        // Overwrites any hand-written description on every validation.
        _conditionDescription = conditionDescription;
    }
}
