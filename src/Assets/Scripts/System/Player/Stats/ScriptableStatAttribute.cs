/*
 * Asset for one player attribute: display name, text, icon and colour, plus the stats one point
 * grants. Both public methods run one calculation, adding the per-point stats times the attribute
 * value onto a struct the caller passes in. They differ only in where the result goes: the
 * player's _newStatStruct or the stats cell's projection in the tab menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "statAttribute_", menuName = "ScriptableObjects/Game Logic/Stat Attribute", order = 0)]
public class ScriptableStatAttribute : ScriptableObject
{
    [Header("Stat Attribute")]
    public string _attributeName = "New Attribute";
    [TextArea(4, 5)]
    public string _attributeDescriptor = string.Empty;
    public Sprite _attributeIcon = null;
    public Color _attributeStringColor = Color.white;

    // Stats gained for each point put into this attribute.
    [Header("Stats Per Point")]
    public StatStruct _attributeStatStruct;

    // Adds this attribute's stats to the player's new stat struct.
    public void Apply_AttributeCalculation(PlayerStats _pStats, int _attributeValue, StatStruct _statStruct)
    {
        // The result replaces _newStatStruct instead of adding to it, so to stack several
        // attributes the caller must pass the running total in as _statStruct.
        _pStats._newStatStruct = Calculate_AttributeStats(_attributeValue, _statStruct);
    }

    // Adds this attribute's stats to the stats menu's projection of the player's stats.
    public void Project_AttributeCalculation(PlayerStats _pStats, int _attributeValue, StatStruct _statStruct)
    {
        // Reads TabMenu._current._statsCell, so that menu and its cell must exist when this is
        // called.
        TabMenu._current._statsCell._projectionStatStruct = Calculate_AttributeStats(_attributeValue, _statStruct);
    }

    /// <summary>
    /// Each stat grows by its per-point amount times _value: with 5 max health per point, a value
    /// of 3 and 100 coming in, _maxHealth leaves as 115; a value of 0 returns the input unchanged.
    /// </summary>
    StatStruct Calculate_AttributeStats(int _value, StatStruct _statStruct)
    {
        _statStruct._maxHealth += _attributeStatStruct._maxHealth * _value;
        _statStruct._maxMana += _attributeStatStruct._maxMana * _value;
        _statStruct._maxStamina += _attributeStatStruct._maxStamina * _value;

        _statStruct._attack += _attributeStatStruct._attack * _value;
        _statStruct._magicPower += _attributeStatStruct._magicPower * _value;
        _statStruct._defense += _attributeStatStruct._defense * _value;
        _statStruct._magicDefense += _attributeStatStruct._magicDefense * _value;

        _statStruct._criticalRate += _attributeStatStruct._criticalRate * _value;
        _statStruct._magicCriticalRate += _attributeStatStruct._magicCriticalRate * _value;
        _statStruct._evasion += _attributeStatStruct._evasion * _value;
        return _statStruct;
    }
}
