/*
 * Serializable data for one skill rank, edited in the Unity Inspector: level requirement, costs,
 * required item, timing, scaling and outputs.
 */
using UnityEngine;

[System.Serializable]
public class SkillRanking
{
    /// <summary>
    /// Still serialized, but hidden in the Inspector.
    /// </summary>
    [HideInInspector]
    public string _rankTag;
    public int _levelRequirement = 1;
    [TextArea(4, 10)]
    public string _rankDescriptor = string.Empty;
    [Space]
    public int _manaCost = 1;
    public int _healthCost = 0;
    public int _staminaCost = 0;
    [Space]
    public ScriptableItem _requiredItem = null;
    public int _requiredItemQuantity = 0;
    [Space]
    [Range(0f, 20f)]
    public float _castTime = 0.85f;
    public float _coolDown = 1.25f;
    [Space]
    [Range(0f, 1f)]
    public float _percentageOfStatUsed = 1f;
    /// <summary>
    /// The Inspector slider allows up to 9.99, while the stat fraction above stops at 1.
    /// </summary>
    [Range(0f, 9.99f)]
    public float _rankPotencyPercent = 1f;
    [Space]
    public SkillObjectSlot[] _skillObjectOutputs = null;
    public ConditionSlot[] _conditionOutputs = null;
}
