using UnityEngine;

/// <summary>
/// Per-type creep data asset. Spawned creeps read their stats, visuals and drops from it.
/// </summary>
[CreateAssetMenu(fileName = "creep_", menuName = "ScriptableObjects/Entity/Creep", order = 1)]
public class ScriptableCreep : ScriptableObject
{
    [Header("Creep Info")]
    public string _creepName;
    public GameObject _creepObject;

    public StatStruct _creepStatStruct;

    [Header("Movement / Pathfinding")]
    public PathfindingParams _pathfindParams;

    [Header("Visual / Audio")]
    public GeneralCreepVisual _generalCreepVisual;
    public GeneralCreepAudio _generalCreepAudio;

    public CreepHostilityCondition _creepHostilityCondition = CreepHostilityCondition.Neutral;

    [Header("Creep Stats")]
    public int _creepLevel = 1;
    /// <summary>
    /// Edited as floats, but OnValidate rounds both ends to whole numbers and keeps y at least x +
    /// 1.
    /// </summary>
    public Vector2 _baseDamageRange = new Vector2(1, 5);

    /// <summary>
    /// The editor runs this on each inspector change. The clamps run in order, and rounding comes
    /// last. Example: a range of 2.4 to 2.6 becomes 2.4 to 3.4, then rounds to 2 to 3.
    /// </summary>
    private void OnValidate()
    {
        // ~~~~ no creep can be below level 1 lol
        if (_creepLevel <= 0)
            _creepLevel = 1;

        // ~~~~ ensure min _baseDamage bounds
        if (_baseDamageRange.x <= 0)
            _baseDamageRange.x = 1;

        // ~~~~ ensure _damage1 <= _damage2
        if (_baseDamageRange.x > _baseDamageRange.y)
            _baseDamageRange.x = _baseDamageRange.y - 1;

        // ~~~~ ensure _damage2 >= _damage1
        if (_baseDamageRange.y < _baseDamageRange.x + 1)
            _baseDamageRange.y = _baseDamageRange.x + 1;

        // ~~~~ damage values are ints now
        _baseDamageRange.x = Mathf.RoundToInt(_baseDamageRange.x);
        _baseDamageRange.y = Mathf.RoundToInt(_baseDamageRange.y);
    }

    [Header("Aggro / Threat")]
    [Range(0.0f, 450.0f)] public float _awarenessRadius = 40.5f;
    [Range(1, 100)] public int _awarenessChance = 1;

    public float _lineOfSightRadius = 25.65f;
    public float _lineOfSightLength = 45.65f;

    public bool _dontFollowAggroTarget = false;

    [Space]
    [Range(250.0f, 500.0f)] public float _deAggroThreshold = 250.0f;
    [Tooltip("The creep will return to it's parent spawner if the creep is too far away from it.")]
    public bool _canDeAggro = true;

    [Header("Combat")]
    public ScriptableCombatElement _combatElement = null;
    public DamageType _creepDamageType = DamageType.Physical;

    [Range(0, 256)] public int _basePainStateChance = 20;

    public bool _faceTargetWhenHurt = true;
    public bool _immuneToKnockback = false;

    [Header("Item Drops")]
    // ~~~~ medianGold
    public int _medianCurrencyDrop = 0;
    // ~~~~ items that can potentially be dropped upon death
    public ItemDrop[] _itemDrops = new ItemDrop[0];

    // ~~~~ if we don't actively need to use the creep collider, make it kinematic on death
    public bool _makeKinematicOnDeath = false;

    // ~~~~ if we don't need the collider to move to begin with, make it kinematic on initialization
    public bool _alwaysKinematic = false;
}
