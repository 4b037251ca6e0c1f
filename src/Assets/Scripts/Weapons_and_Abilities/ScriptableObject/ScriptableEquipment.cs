/*
 * Equipment base asset with level, class requirement, stats and optional modifier slots, each
 * pairing a modifier with a 0–1 chance. Validation keeps the level at least 1 and sets the
 * equipment flag that item visuals check.
 */
using UnityEngine;

[System.Serializable]
public class EquipModifierSlot 
{
    public ScriptableEquipModifier _equipModifier = null;

    [Range(0f, 1f)]
    public float _modifierChance = 0.05f;
}

public abstract class ScriptableEquipment : ScriptableItem
{
    protected override void OnValidate() 
    {
        base.OnValidate();
        if (this._equipmentLevel <= 0) 
        {
            this._equipmentLevel = 1;
        }

        this._isEquipmentItem = true;
    }

    [Header("Scriptable Equipment")]
    public int _equipmentLevel = 1;
    public ScriptablePlayerBaseClass _classRequirement = null;

    [Header("Equip Stat Application")]
    public StatStruct _statArray;

    public EquipModifierSlot[] _equipModifierSlots;
}
