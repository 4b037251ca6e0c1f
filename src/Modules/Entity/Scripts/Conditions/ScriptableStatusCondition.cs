/*
 * Condition asset that changes a target's health and mana on the server, once when the effect
 * starts and once when it ends. Each start amount is either flat or a percentage of the target's
 * maximum, read from PlayerStats for players or from the creep's stats for creeps. End amounts are
 * always flat. Both methods skip clients and dead targets. OnValidate rebuilds the inherited
 * description text from the configured amounts.
 */
using UnityEngine;
using Mirror;

[CreateAssetMenuAttribute(fileName = "statusCondition_", menuName = "ScriptableObjects/Buffs and Conditions/Status Condition", order = 0)]
public class ScriptableStatusCondition : ScriptableCondition
{
    /// <summary>
    /// When set, _applyHealth and _applyMana are read as percentages of the maximum rather than
    /// flat amounts; only the start effect uses them.
    /// </summary>
    public bool _usePercentageOfMaxHealth;
    public bool _usePercentageOfMaxMana;

    [Header("Status Condition")]
    public int _applyHealth = 0;
    public int _applyMana = 0;
    [Space]
    public int _endApplyHealth = 0;
    public int _endApplyMana = 0;

    public override void Init_ConditionEffect(StatusEntity _targetEntity)
    {
        if(!_targetEntity.isServer || !(_targetEntity._currentHealth > 0))
        {
            return;
        }

        if(!_usePercentageOfMaxHealth)
        {
            // Positive values heal. Zero and negative values go to Subtract_health negated, so -10
            // subtracts 10 and 0 subtracts 0.
            if (_applyHealth > 0) { _targetEntity.Add_Health(_applyHealth); } else { _targetEntity.Subtract_health(-_applyHealth); }
        }
        else
        {
            int percentageMaxHealth = 0;

            if(_targetEntity._isPlayer)
            {
                // Multiplying before dividing keeps small percentages in integer math: 25 of a max
                // of 200 gives 25*200/100 = 50, whereas dividing first would truncate 25/100 to 0.
                percentageMaxHealth = _applyHealth * _targetEntity._isPlayer.GetComponent<PlayerStats>()._statStruct._maxHealth / 100;
            }

            // An entity that is both player and creep takes the creep value because it is assigned
            // last. For an entity that is neither, the amount stays 0 and takes the damage branch
            // with nothing to subtract.
            if(_targetEntity._isCreep)
            {
                percentageMaxHealth = _applyHealth * _targetEntity._isCreep._statStruct._maxHealth / 100;
            }

            //If positive, heal.
            if(percentageMaxHealth > 0)
            {
                _targetEntity.Add_Health(percentageMaxHealth);
            }
            else //Else damage.
            {
                _targetEntity.Subtract_health(-percentageMaxHealth);
            }
        }

        if(!_usePercentageOfMaxMana)
        {
            // Mana is changed by plain addition, so a negative amount lowers it; this method
            // applies no clamp of its own.
            _targetEntity._currentMana = _targetEntity._currentMana + _applyMana;
        }
        else
        {
            int percentageMaxMana = 0;

            if(_targetEntity._isPlayer)
            {
                percentageMaxMana = _applyMana * _targetEntity._isPlayer.GetComponent<PlayerStats>()._statStruct._maxMana / 100;
            }

            if(_targetEntity._isCreep)
            {
                percentageMaxMana = _applyMana * _targetEntity._isCreep._statStruct._maxMana / 100;
            }

            _targetEntity._currentMana = _targetEntity._currentMana + percentageMaxMana;
        }
    }

    public override void End_ConditionEffect(StatusEntity _targetEntity)
    {
        if(!_targetEntity.isServer || !(_targetEntity._currentHealth > 0))
        {
            return;
        }

        //Burst Health
        if(_endApplyHealth > 0)
        {
            _targetEntity.Add_Health(_endApplyHealth);
        }
        else
        {
            _targetEntity.Subtract_health(-_endApplyHealth);
        }

        // End mana is always flat, unlike the start amount, which can be a percentage.
        _targetEntity._currentMana = _targetEntity._currentMana + _endApplyMana;
    }

    /// <summary>
    /// Unity calls this in the editor when values change. It overwrites _conditionDescription,
    /// replacing any hand-written text.
    /// </summary>
    private void OnValidate()
    {
        string conditionDescription = "";

        if(_applyHealth > 0)
        {
            conditionDescription = string.Format("Heals {0} Health.", _applyHealth);
        }

        if(_applyHealth < 0)
        {
            // Negative amounts print with their sign: -15 gives "Damages -15 Health."
            conditionDescription = string.Format("Damages {0} Health.", _applyHealth);
        }

        if(_applyMana > 0)
        {
            // Later parts are appended with a leading space, so a condition with zero health but
            // nonzero mana gets a description that starts with a space.
            conditionDescription += string.Format(" Recovers {0} Mana.", _applyMana);
        }

        if(_applyMana < 0)
        {
            conditionDescription += string.Format(" Removes {0} Mana.", _applyMana);
        }

        if(_endApplyHealth > 0)
        {
            conditionDescription += string.Format(" Burst Heals {0} at the end of the condition.", _endApplyHealth);
        }
        
        if(_endApplyHealth < 0)
        {
            conditionDescription += string.Format(" Burst Damages {0} at the end of the condition.", _endApplyHealth);
        }

        if(_endApplyMana > 0)
        {
            conditionDescription += string.Format(" Burst Recovers {0} Mana at the end of the condition.", _endApplyMana);
        }

        if(_endApplyMana < 0)
        {
            conditionDescription += string.Format(" Burst Removes {0} Mana at the end of the condition.", _endApplyMana);
        }

        _conditionDescription = conditionDescription;
    }
}
