/*
 * Holds only serialized values and no methods. When GameManager has none assigned, it loads this
 * asset from Resources under _statLogics, the file name the menu attribute gives new assets.
 */
using UnityEngine;

/// <summary>
//The StatLogics asset holds the game's formula values (curves, rates, limits), served through GameManager._statLogics.
/// </summary>
[CreateAssetMenu(fileName = "_statLogics", menuName = "ScriptableObjects/Game Logic/Stat Logics", order = 0)]
public class StatLogics : ScriptableObject
{
    /// <summary>
    /// These initializers only seed a newly created asset; the values saved in the asset replace
    /// them when it loads.
    /// </summary>
    [Header("Levels / Experience")]
    public int _maxMainLevel = 32;
    public AnimationCurve _experienceCurve;
    public float _experienceGainPercent = 0.2f;
    public int _attributePointsEachLevel = 2;
    public int _skillPointsEachLevel = 1;

    [Header("Creep Stat Curves (by level - 1)")]
    public AnimationCurve _maxHealthCurve;
    public AnimationCurve _maxManaCurve;
    public AnimationCurve _maxStaminaCurve;

    [Header("Attributes / Classes")]
    public ScriptableStatAttribute[] _statAttributes;
    public string _emptyClassName = "Novice";

    [Header("Combat")]
    public ScriptableCombatElement _defaultCombatElement;
    public float _magicPowerPercent = 1f;
    public float _physicalWeaponAttackPercent = 1f;
    public float _magicalWeaponAttackPercent = 1f;
    public float _defenseDamageReduction = 1f;
    public float _magicDefenseDamageReduction = 1f;
    public float _blockStaminaReductionRate = 0.05f;

    [Header("Regeneration")]
    public float _timeBeforeManaRegen = 2f;
    public float _timeBeforeStaminaRegen = 1f;

    [Header("Movement")]
    public float _baseMoveSpeed = 30f;
    public float _maxRevUpMoveSpeed = 15f;
    public float _dashIFrameTime = 0.25f;
    public int _dashStaminaCost = 15;

    [Header("Items")]
    public string _currencyName = "Crowns";
    public Color[] _itemRarityColors;
    public ScriptableArmorDye[] _armorDyes;
    public ScriptableArmorDye _defaultArmorDye;
    public MaxInventorySlotStruct _maxInventorySlotStruct;
}
