/*
 * Stat condition asset that shifts a target's stats by the fixed amounts in _statStructAddition
 * while it is active. Init_ConditionEffect adds those amounts and End_ConditionEffect subtracts
 * the same amounts, so each end call has to pair with an earlier init to bring the stats back to
 * where they started. Players get the change in PlayerStats' bonus stats, followed by a
 * recalculation; creeps get it written straight into their own stat struct.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "combatStatCondition_", menuName = "ScriptableObjects/Buffs and Conditions/Combat Stat Condition", order = 3)]
public class ScriptableCombatStatCondition : ScriptableCondition
{
    [Header("Scriptable Combat Condition")]
    public StatStruct _statStructAddition;

    public override void Init_ConditionEffect(StatusEntity _targetEntity)
    {
        // Targets at zero or lower health are skipped here, while End_ConditionEffect subtracts
        // without this check.
        if(!(_targetEntity._currentHealth > 0))
        {
            return;
        }

        //For player
        if(_targetEntity._isPlayer)
        {
            PlayerStats p_stats = _targetEntity.GetComponent<PlayerStats>();

            // Each += updates the bonus field in place and yields the new total, which is then
            // copied into the new struct; for example, bonus attack 5 with an addition of 3
            // becomes 8.
            StatStruct addStruct = new StatStruct
            {
                _maxHealth = p_stats._bonusStatStruct._maxHealth += _statStructAddition._maxHealth,
                _maxMana = p_stats._bonusStatStruct._maxMana += _statStructAddition._maxMana,
                _attack = p_stats._bonusStatStruct._attack += _statStructAddition._attack,
                _magicPower = p_stats._bonusStatStruct._magicPower += _statStructAddition._magicPower,
                _defense = p_stats._bonusStatStruct._defense += _statStructAddition._defense
            };
            p_stats._bonusStatStruct = addStruct;
            // Runs after the bonus is stored so the recalculation reads the updated values.
            p_stats.Apply_StatCalculations();
        }

        //For creeps.
        if(_targetEntity._isCreep)
        {
            // The with copy keeps any other fields of the creep's stat struct and replaces only
            // these five with their increased values.
            StatStruct addStruct = _targetEntity._isCreep._statStruct with
            {
                _maxHealth = _targetEntity._isCreep._statStruct._maxHealth += _statStructAddition._maxHealth,
                _maxMana = _targetEntity._isCreep._statStruct._maxMana += _statStructAddition._maxMana,
                _attack = _targetEntity._isCreep._statStruct._attack += _statStructAddition._attack,
                _magicPower = _targetEntity._isCreep._statStruct._magicPower += _statStructAddition._magicPower,
                _defense = _targetEntity._isCreep._statStruct._defense += _statStructAddition._defense
            };

            // Creeps have no separate bonus layer here, so the addition lands directly on their
            // stat struct.
            _targetEntity._isCreep._statStruct = addStruct;
        }        
    }

    public override void End_ConditionEffect(StatusEntity _targetEntity)
    {
        //For player.
        if(_targetEntity._isPlayer)
        {
            PlayerStats p_stats = _targetEntity.GetComponent<PlayerStats>();

            // Mirrors the init step with subtraction: attack 8 minus the addition of 3 returns to
            // 5.
            StatStruct addStruct = new StatStruct
            {
                _maxHealth = p_stats._bonusStatStruct._maxHealth -= _statStructAddition._maxHealth,
                _maxMana = p_stats._bonusStatStruct._maxMana -= _statStructAddition._maxMana,
                _attack = p_stats._bonusStatStruct._attack -= _statStructAddition._attack,
                _magicPower = p_stats._bonusStatStruct._magicPower -= _statStructAddition._magicPower,
                _defense = p_stats._bonusStatStruct._defense -= _statStructAddition._defense
            };
            p_stats._bonusStatStruct = addStruct;
            // Recalculate after the reduced bonus is stored.
            p_stats.Apply_StatCalculations();
        }

        //For creeps.
        if(_targetEntity._isCreep)
        {
            // Same with copy as in init, now carrying the reduced values.
            StatStruct addStruct = _targetEntity._isCreep._statStruct with
            {
                _maxHealth = _targetEntity._isCreep._statStruct._maxHealth -= _statStructAddition._maxHealth,
                _maxMana = _targetEntity._isCreep._statStruct._maxMana -= _statStructAddition._maxMana,
                _attack = _targetEntity._isCreep._statStruct._attack -= _statStructAddition._attack,
                _magicPower = _targetEntity._isCreep._statStruct._magicPower -= _statStructAddition._magicPower,
                _defense = _targetEntity._isCreep._statStruct._defense -= _statStructAddition._defense
            };

            _targetEntity._isCreep._statStruct = addStruct;
        }
    }
}
