/*
 * Edible consumable that, when used, applies its conditions and raises health, mana and stamina on
 * the server copy of the entity.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "consumable_", menuName = "ScriptableObjects/Item/Consumables/Edible", order = 0)]
public class ScriptableConsumableEdible : ScriptableConsumable 
{
    [Header("Edible Consumable")]

    public int _healthRecovery = 5;
    public int _manaRecovery = 0;
    public int _staminaRecovery = 0;

    public ScriptableCondition[] _conditions;

    public override void Use_Consumable(StatusEntity _statusEntity)
    {
        base.Use_Consumable(_statusEntity);
        this._Boost_PlayerStats(_statusEntity);
    }

    private void _Boost_PlayerStats(StatusEntity _statusEntity) 
    {
        // Effects run only where the entity is the server instance, so a client calling
        // Use_Consumable changes nothing here.
        if (!_statusEntity.isServer) 
        {
            return;
        }

        // Conditions are applied before any stat recovery.
        foreach (ScriptableCondition _condition in _conditions) { _condition.Apply_ConditionToEntity(_statusEntity); }

        if (this._healthRecovery > 0) 
        {
            _statusEntity.Add_Health(this._healthRecovery);
        }

        if (this._manaRecovery > 0) 
        {
            // Change_Mana takes the new total, not the amount added: 20 current plus 10 recovery
            // passes 30, while health goes through Add_Health as a plain amount.
            int _manaTotal = _statusEntity._currentMana + this._manaRecovery;
            _statusEntity.Change_Mana(_manaTotal);
        }

        if (this._staminaRecovery > 0) 
        {
            int _staminaTotal = _statusEntity._currentStamina + this._staminaRecovery;
            _statusEntity.Change_Stamina(_staminaTotal);
        }
    }
}
