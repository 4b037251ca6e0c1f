/*
 * Computes and delivers hit damage when this trigger collider touches a player or creep. Start
 * resolves the attacker from _parentObject and picks a combat element. The trigger callbacks feed
 * Init_DamageCollide, which gathers the receiver's level, defenses and evasion, rejects invalid
 * pairs, and on the server calls Calculate_Damage. Calculate_Damage either sends a flat value or
 * runs level difference, weapon scaling, a random roll, defense, critical and evasion in turn, all
 * writing the shared _damageOutput field. Apply_Damage then builds a DamageStruct for
 * ITakeDamage.TakeDamage. In persistent mode, stay contacts replace entry contacts, and
 * _pooledBuffers throttles hits per entity while Update drains it.
 */
using UnityEngine;

public class DamageCollider : MonoBehaviour
{
    #region Script References
    /// <summary>
    /// Attacker identity, set by Get_ParentObjectInfo. When both are set, creep values are read
    /// after player values and win for crit chance, level difference, attacker stats and network
    /// identity.
    /// </summary>
    private PlayerStats _isParentPlayer = null;
    private Creep _isParentCreep = null;
    /// <summary>
    /// Target of the current hit, reset at the start of each Init_DamageCollide. Apply_Damage uses
    /// it for creep tagging and Check_Evasion uses it for the blocking check.
    /// </summary>
    private PlayerStats _hitPlayer = null;
    private Creep _hitCreep = null;
    /// <summary>
    /// Found in the parent chain at Start. When present, its potency is added to attack and the
    /// random damage roll is skipped.
    /// </summary>
    private SkillObject _skillObject = null;
    #endregion

    #region Attack Specifications
    [Header("Damage Collider Params")]
    public GameObject _parentObject = null;
    /// <summary>
    /// Element sent with every hit. At Start it is replaced by the creep's element or, when still
    /// empty, by the global default.
    /// </summary>
    public ScriptableCombatElement _combatElement = null;
    public ScriptableWeapon _scriptWeapon = null;
    /// <summary>
    /// Reassigned at the start of every non-pure calculation: default 1..5, the creep base range,
    /// the weapon range, or 1..3 against much stronger targets. It is then rolled as an inclusive
    /// integer range.
    /// </summary>
    public Vector2 _damageRange = new Vector2 (1, 5);
    [Space]
    [SerializeField] bool _isPureDamage = false;
    /// <summary>
    /// Flat damage for pure hits. For normal hits it only seeds _senderAttack before the
    /// damage-type switch overwrites it for Physical and Magical.
    /// </summary>
    public int _damage = 0;
    /// <summary>
    /// Working result shared by Check_Defense, the minimum roll, Check_Critical and Check_Evasion.
    /// Each step reads or overwrites what the previous one left, so their order in Calculate_Damage
    /// matters.
    /// </summary>
    private int _damageOutput = 0;
    public DamageType _dmgType = DamageType.Physical;
    public DamageWeight _dmgWeight = DamageWeight.Medium;
    [Range(0, 85.65f)]
    public float _damageForce = 0;
    [SerializeField] bool _applyDirectionalForce = false;
    /// <summary>
    /// _ignoreIFrames is only forwarded in the DamageStruct, while the evasion and critical flags
    /// are checked in this class.
    /// </summary>
    [SerializeField] bool _ignoreIFrames = false;
    [SerializeField] bool _ignoreEvasionChance = false;
    [SerializeField] bool _ignoreCriticalChance = false;
    /// <summary>
    /// Counts server-side hits. It is compared with _hitsToDisable in Update and reset in OnEnable,
    /// and any value above zero lets _damagePercent scale later hits.
    /// </summary>
    private int _currentHitsApplied = 0;
    #endregion

    #region Statused Conditions
    [Header("Applied Conditions")]
    public ConditionSlot[] _scriptableConditionSlots = null;
    #endregion

    #region Damage Percent
    [Header("Damage Percentage")]
    [SerializeField]
    [Range(0, 5)]
    private float _damagePercent = 1f;
    #endregion

    #region Collider Disable
    [Header("Collider Disabling")]
    [Range(0, 25)]
    [Tooltip("Int higher than 0 will disable the collider after the amount.")]
    public int _hitsToDisable = 0;
    public bool _disableCollider = false;
    #endregion

    #region Persistant Damage
    [Header("Persist")]
    public bool _isPersistantDamage = false;
    /// <summary>
    /// Starting timer for each entity in _pooledBuffers. It drains at 0.85 per second, so 0.5
    /// blocks repeat hits on that entity for about 0.59 seconds.
    /// </summary>
    public float _outputBuffer = 0.5f; 
    /// <summary>
    /// Entities hit recently in persistent mode. An entry blocks repeat hits on that entity until
    /// its timer drops below zero.
    /// </summary>
    public System.Collections.Generic.List<AttackedPersistantEntity> _pooledBuffers = 
        new System.Collections.Generic.List<AttackedPersistantEntity>();
    #endregion

    #region Engine Callbacks
    /// <summary>
    /// Reset currentHits and the disable flag on reactivation of this object.
    /// </summary>
    void OnEnable()
    {
        _currentHitsApplied = 0;
        _disableCollider = false;
    }

    private void Start()
    {
        // Without a GameManager, parent info, the default element and the skill object are never
        // set, so later hits run without attacker data.
        if (!GameManager._current)
            return;

        if (_parentObject)
            Get_ParentObjectInfo(_parentObject);

        // Runs after Get_ParentObjectInfo, so a creep's own element takes precedence and the
        // default only fills an empty slot.
        if (_combatElement == null)
            _combatElement = GameManager._current._statLogics._defaultCombatElement;

        _skillObject = GetComponentInParent<SkillObject>();
    }

    private void Update()
    {
        Handle_PersistantDamageBuffer();


        // Checked once per frame rather than at the moment of the hit.
        if (_currentHitsApplied >= _hitsToDisable && _hitsToDisable > 0)
            _disableCollider = true;
    }

    void Handle_PersistantDamageBuffer()
    {
        if(!_isPersistantDamage)
            return;

        for (int i = 0; i < _pooledBuffers.Count; i++)
        {
            if (_pooledBuffers[i] != null)
            {
                // The timer ticks down only while it is positive.
                if (_pooledBuffers[i]._currentOutputBuffer > 0)
                    _pooledBuffers[i]._currentOutputBuffer -= .85f * Time.deltaTime;

                // Once the timer passes below zero, the entry is zeroed and removed, which frees
                // that entity to be hit again.
                if (_pooledBuffers[i]._currentOutputBuffer < 0)
                {
                    _pooledBuffers[i]._currentOutputBuffer = 0;
                    _pooledBuffers.RemoveAt(i);
                }
            }
            else
            { _pooledBuffers.RemoveAt(i); }
        }
    }
    #endregion

    #region Get Parent Object Parameters
    /// <summary>
    /// Looks for PlayerStats and CreepBehavior on the given object itself, not its parents or
    /// children. A creep parent also replaces _combatElement with the creep's configured element.
    /// </summary>
    public void Get_ParentObjectInfo(GameObject _obj)
    {
        if (_obj.TryGetComponent(out PlayerStats playerStat))
            _isParentPlayer = playerStat;
        
        if(_obj.TryGetComponent(out CreepBehavior creep))
        {
            _isParentCreep = creep._baseCreep;
            _combatElement = creep._scriptCreep._combatElement;
        }
    }
    #endregion

    #region Damage Logic
    #region OnTriggerLogic
    private void OnTriggerEnter(Collider other)
    {
        // Persistent colliders ignore entry and rely on OnTriggerStay, while normal colliders hit
        // once per entry.
        if (_isPersistantDamage)
            return;

        Init_DamageCollide(other.gameObject);
    }

    private void OnTriggerStay(Collider other)
    {
        if (!_isPersistantDamage)
            return;

        for (int i = 0; i < _pooledBuffers.Count; i++)
        {
            if(other == _pooledBuffers[i]._entity)
                return;
        }

        // Called every physics step while the colliders overlap. The pooled buffer check inside
        // Init_DamageCollide limits this to one hit per entity per buffer period.
        Init_DamageCollide(other.gameObject);
    }
    #endregion

    #region Damage Colliding
    /// <summary>
    /// When the touched object has both a player and a creep above it, it is processed as a player
    /// first, and the creep values then overwrite the player ones.
    /// </summary>
    void Init_DamageCollide(GameObject _hitEntity)
    {
        if (_disableCollider)
            return;

        _hitPlayer = null;
        _hitCreep = null;
        int recieverLevel = 0;
        int recieverDefense = 0;
        int recieverMagicDefense = 0;
        float evasionChance = 0;

        float critChance = 0;
        // Only a starting value: for non-pure damage, Calculate_Damage replaces it from the
        // attacker's stats according to the damage type.
        if (_isParentPlayer)
            critChance = _isParentPlayer._statStruct._criticalRate;
        if (_isParentCreep)
            critChance = _isParentCreep._statStruct._criticalRate;
        
        //Checks for player stats -- Returns if it is the same;
        if(_hitEntity.GetComponentInParent<PlayerStats>()) 
        {
            PlayerStats _stats = _hitEntity.GetComponentInParent<PlayerStats>();
            if (_isParentPlayer == _stats) //Returns is the same script is found;
                return;

            recieverLevel = _stats._currentLevel;
            recieverDefense = _stats._statStruct._defense;
            recieverMagicDefense = _stats._statStruct._magicDefense;
            evasionChance = _stats._statStruct._evasion;

            // A creep attacker that is dead or still spawning deals no damage to players.
            if (_isParentCreep)
            {
                if (_isParentCreep._currentCreepCondition == CreepCondition.Dead ||
                    _isParentCreep._currentCreepCondition == CreepCondition.Spawning)
                    return;
            }

            if (_isParentPlayer)
            {
                Player _hitPlayerScript = _stats.GetComponent<Player>();

                if (_stats == _isParentPlayer)
                    return;

                //Check to make sure the sender is in PVP
                if (_isParentPlayer.GetComponent<Player>()._currentVersusCondition != VersusCondition.Pvp)
                    return;

                // Both sides must be in Pvp. A receiver that is buffering or not Active is
                // skipped.
                if (_hitPlayerScript._currentVersusCondition != VersusCondition.Pvp ||
                    _hitPlayerScript._bufferingStatus)
                { return; }

                if (_hitPlayerScript._currentPlayerCondition != PlayerCondition.Active)
                    return;
            }

            // Retargets to the object carrying the stats, so the root lookup and the pooled buffer
            // key use that object rather than the touched child collider.
            _hitEntity = _stats.gameObject;
            _hitPlayer = _stats;
        }

        //Checks for creep stats -- Returns if it is the same;
        if (_hitEntity.GetComponentInParent<CreepBehavior>())
        {
            Creep _stats = _hitEntity.GetComponentInParent<CreepBehavior>()._baseCreep;
            if(_stats._currentCreepCondition == CreepCondition.Dead ||
                _stats._currentCreepCondition == CreepCondition.Spawning)
                return;

            // Freshly spawned creeps cannot be hit while their spawn i-frame buffer is above zero.
            if(_stats._spawnIFrameBuffer > 0)
                return;

            // A creep attacker never damages another creep.
            if (_isParentCreep)
                return;

            recieverLevel = _stats._creepLevel;
            recieverDefense = _stats._statStruct._defense;
            recieverMagicDefense = _stats._statStruct._magicDefense;
            evasionChance = _stats._statStruct._evasion;

            // Check_Evasion clamps 100 to 1, so every normal hit on a de-aggroed creep is evaded
            // unless _ignoreEvasionChance is set. Pure damage skips evasion and still lands.
            if (_stats._isDeAggroed)
                evasionChance = 100;

            _hitEntity = _stats.gameObject;
            _hitCreep = _stats;
        }

        #region Apply Damage
        //If the gameobj has a player/creep then it'll find the apt gameobject;
        if (_hitEntity.transform.root.TryGetComponent(out ITakeDamage _damageableRef))
        {
            //Checks for NetworkIdentity -- Damage is only applied on the ** Server side **
            if (_hitEntity.transform.root.GetComponent<Mirror.NetworkIdentity>().isServer)
            {
                #region Persist
                // The entity is registered before damage is dealt, which throttles OnTriggerStay:
                // a later contact returns at the loop below while the entry's timer is alive.
                if (_isPersistantDamage)
                //Persist -- Checks if the this collider is the same and skips if so; 
                //Else, add the colliders info to a struct and add it to the pooledBuffer.
                {
                    for (int i = 0; i < _pooledBuffers.Count; i++)
                    {
                        if (_pooledBuffers[i]._entity == _hitEntity)
                            return;
                    }

                    AttackedPersistantEntity _entityBuffer = new AttackedPersistantEntity()
                    {
                        _currentOutputBuffer = _outputBuffer,
                        _entity = _hitEntity
                    };
                    _pooledBuffers.Add(_entityBuffer);
                }
                #endregion

                //Apply the logic based on the information collected above.
                Calculate_Damage(_damageableRef, recieverLevel, recieverDefense, recieverMagicDefense, evasionChance, critChance);
                // Counted only on the server, so _hitsToDisable and _damagePercent follow server
                // hits.
                _currentHitsApplied++;
            }

            // This runs outside the server check, so every instance notifies the projectile once a
            // damageable root is found.
            if(GetComponentInParent<ProjectileObject>())
                GetComponentInParent<ProjectileObject>().Projectile_CollideCallback();
        }
        #endregion
    }
    #endregion

    #region Calculate Damage
    /// <summary>
    /// Scratch data for one damage calculation. It is passed by ref through the Check_ helpers so
    /// each step can update attack, evasion, level difference and the crit flag.
    /// </summary>
    private struct LevelDifference
    {
        public DamageCollider _damageCollider;

        public int _levelDifference;
        public int _recieverLevel;

        public int _senderAttack;
        public int _recieverDefense;
        public int _recieverMagicDefense;

        public float _senderCritChance;
        public bool _isCriticalHit;

        public float _receiverEvasion;
    }

    /// <summary>
    /// Pure damage sends _damage unchanged, with level difference 0 and no crit or evasion roll.
    /// Nothing is sent when _damage is zero or negative.
    /// </summary>
    void Calculate_Damage(ITakeDamage _damageable, int _recieverLevel, int _recieverDefense, int _recieverMagicDefense,
        float _receiverEvasion,  float _senderCritChance)
    {
        LevelDifference levelStruct = new LevelDifference()
        {
            _damageCollider = this,
            _recieverLevel = _recieverLevel,
            _recieverDefense = _recieverDefense,
            _recieverMagicDefense = _recieverMagicDefense,
            _senderCritChance = _senderCritChance,
            _receiverEvasion = _receiverEvasion
        };

        /* Bool determining if the attack is affected by the recievers defense or level...
         * I.E. A fire type attack is always doing a flat set amount of damage,
         * -- bypassing all checks determining level difference and has a guarunteed hit;
        */
        if(_isPureDamage)
        {
            _damageOutput = _damage;

            if (_damageOutput > 0)
                Apply_Damage(_damageable, 0, _damageOutput, false, _combatElement);
            return;
        }

        #region Normal Damage Logic -- !_isPureDamage
        StatStruct _attackerStats = new StatStruct();
        #region Level Difference Check
        levelStruct._senderAttack = _damage; //Attacking ability; Can be physical or magical.
        levelStruct._levelDifference = 0;
        levelStruct._isCriticalHit = false;

        // Reset on every call so a range or output from a previous hit, such as a weapon range,
        // does not carry over.
        _damageRange = new Vector2(1, 5); //Default range to make attack more dynamic!
        _damageOutput = 1; //Default damage output!
        if(_isParentCreep)
            _damageRange = _isParentCreep._scriptCreep._baseDamageRange;

        // Example: an attacker at level 10 against a receiver at level 14 gives 14 - 10 = 4,
        // negated to -4.
        Check_LevelDifference(ref levelStruct);
        #endregion

        #region Collides with Environment
        if (_isParentPlayer)
            _attackerStats = _isParentPlayer._statStruct;
        if(_isParentCreep)
            _attackerStats = _isParentCreep._statStruct;

        //Checks the Damage Type; Can be 'Magical' or 'Physical'!
        switch (_dmgType)
        {
            case DamageType.Physical:
                levelStruct._senderAttack = _attackerStats._attack;
                levelStruct._senderCritChance = _attackerStats._criticalRate;
                break;

            case DamageType.Magical:
                // Magic power is scaled by the global percent and truncated, so 40 power at 0.5
                // gives 20.
                levelStruct._senderAttack = (int)(_attackerStats._magicPower * GameManager._current._statLogics._magicPowerPercent);
                levelStruct._senderCritChance = _attackerStats._magicCriticalRate;
                break;
        }

        //Add the skillObject potency to the sender's attack.
        if(_skillObject)
            levelStruct._senderAttack += (int)(_skillObject._potencyValue * _skillObject._percentageOfStatUsed);

        // Weapon scaling runs after skill potency is added, so the weapon percent and cap also
        // limit skill damage.
        Collides_With_Environment(ref levelStruct);
        #endregion

        #region Recieveing -- Calculates attack of Incoming Object -
        // A difference of -3 or lower means the receiver is at least three levels above the
        // attacker. This range then overrides both the creep and weapon ranges.
        if (levelStruct._levelDifference <= -3)
            _damageRange = new Vector2(1, 3); //Default damage range for stronger enemies -- affects damageOutput;

        // Skill attacks get no random roll. Other attacks add an integer from x to y inclusive;
        // the +1 is needed because integer Random.Range excludes its max, so the default 1..5 adds
        // 1 to 5.
        if (!_skillObject)
            levelStruct._senderAttack += Random.Range((int)_damageRange.x, (int)_damageRange.y + 1);

        if (_currentHitsApplied > 0 && _damagePercent < 1)
            levelStruct._senderAttack = (int)(levelStruct._senderAttack * _damagePercent);

        //Calculates the levelStruct._senderAttack against the defense of the _reciever, will result in an outgoing damage amount...
        Check_Defense(ref levelStruct);

        //Guarantees a small minimum damage output;
        if (_damageOutput <= 0)
            _damageOutput = Random.Range(1, 4);

        //Checks if enabled and if the sender crits, 
        Check_Critical(ref levelStruct);

        // Evasion comes last, so a dodge zeroes the output and clears any crit already rolled. The
        // hit is still sent with 0 damage.
        Check_Evasion(ref levelStruct);
        #endregion

        Apply_Damage(_damageable, levelStruct._levelDifference, _damageOutput, levelStruct._isCriticalHit, _combatElement);
        #endregion
    }

    /// <summary>
    /// Builds the DamageStruct with the attacker's network identity, the creep's if both parents
    /// are set. When _applyDirectionalForce is on, the parent's forward vector becomes the push
    /// direction.
    /// </summary>
    void Apply_Damage(ITakeDamage _damageable, int _passedLevel, int _damageValue, bool _isCriticalHit, 
        ScriptableCombatElement _combatElement)
    {
        if (_damageable == null)
            return;
        
        Mirror.NetworkIdentity _netObj = null; //Sets the network identity of the attacker;
        Vector3 _dir = Vector3.zero;

        // _parentObject must be assigned whenever directional force is enabled.
        if (_applyDirectionalForce)
            _dir = _parentObject.transform.forward;

        if (_isParentPlayer)
            _netObj = _isParentPlayer.netIdentity;
        if(_isParentCreep)
            _netObj = _isParentCreep.netIdentity;

        //Initialize the damageStruct for the damage exchange between objects!
        DamageStruct _dmgStruct = new DamageStruct
        {
            _netObj = _netObj,        
            _levelDifference = _passedLevel,
            _damageValue = _damageValue,
            _damageElement = _combatElement,
            _damageType = _dmgType,
            _damageWeight = _dmgWeight,
            _appliedForce = _damageForce,
            _ignoreIFrames = _ignoreIFrames,
            _isCriticalHit = _isCriticalHit,
            _conditionSlots = _scriptableConditionSlots,
            _dir = _dir
        };

        if(_hitCreep)
        { 
            // The first player to hit an untagged creep that is still aggroed is recorded as its
            // tagger, and the hit reference is then cleared.
            if(_hitCreep._playerTagged == null && _isParentPlayer && !_hitCreep._isDeAggroed)
            {
                _hitCreep._playerTagged = _isParentPlayer.GetComponent<Player>();
                _hitCreep = null;
            }
        }

        _damageable.TakeDamage(_dmgStruct);
    }
    #region Calculations For Damage Output!
    /// <summary>
    /// Produces attacker level minus receiver level, which is positive when the attacker is higher.
    /// With neither parent set it stays 0, and with both set the creep level is used.
    /// </summary>
    void Check_LevelDifference(ref LevelDifference _levelStruct)
    {
        if(_isParentPlayer)
            _levelStruct._levelDifference = _levelStruct._recieverLevel - _isParentPlayer._currentLevel;

        if (_isParentCreep)
            _levelStruct._levelDifference = _levelStruct._recieverLevel - _isParentCreep._creepLevel;

        _levelStruct._levelDifference *= -1;
    }

    /// <summary>
    /// Runs only for weapon hits. It swaps in the weapon damage range, scales attack by the global
    /// physical or magical weapon percent, then by the player's focus attribute divided by 10, and
    /// finally caps the result.
    /// </summary>
    void Collides_With_Environment(ref LevelDifference _levelStruct)
    {
        if(_scriptWeapon == null)
            return;

        _damageRange = _scriptWeapon._damageRange;

        switch(_dmgType)
        {
            case DamageType.Physical: //Physical weapons have limits on their damage...
                _levelStruct._senderAttack = (int)(_levelStruct._senderAttack * GameManager._current._statLogics._physicalWeaponAttackPercent);
                break;

            case DamageType.Magical: //Magical weapons have limits on their damage...
                _levelStruct._senderAttack = (int)(_levelStruct._senderAttack * GameManager._current._statLogics._magicalWeaponAttackPercent);
                break;
        }

        int _strAttribute = 0;
        // Creeps skip this loop because it needs a player parent. A focus value of 5 halves attack
        // and 20 doubles it.
        for(int i = 0; _isParentPlayer && i < _isParentPlayer._syncAttributes.Count; i++)
        {
            //Checks for the weapon attributeFocusPercent -- EX: Attribute Strength at 50% damage output...
            if (_isParentPlayer._syncAttributes[i]._attributeName == _scriptWeapon.weaponType._attributePercentFocus._attributeName)
                _levelStruct._senderAttack = (int)(_levelStruct._senderAttack * (_isParentPlayer._syncAttributes[i]._attributeValue / 10.0f));
            
            //Will be used to cap the Normal-Weapon damage output...
            if(_isParentPlayer._syncAttributes[i]._attributeName == "Strength")
                _strAttribute = _isParentPlayer._syncAttributes[i]._attributeValue;
        }

        // Example: a weapon range max of 12 and Strength 8 give a cap of 12*2 + 8 = 32. For a
        // creep, Strength stays 0, so the cap is twice the range max.
        int _cap = (int)(_scriptWeapon._damageRange.y * 2) + _strAttribute;
        if (_levelStruct._senderAttack > _cap)
            _levelStruct._senderAttack = _cap;
    }

    /// <summary>
    /// Computes attack squared over attack plus scaled defense. For example, attack 20 against
    /// defense 10 with a reduction factor of 1 gives 400 / 30 = 13. Defense of zero or less passes
    /// attack through unchanged.
    /// </summary>
    void Check_Defense(ref LevelDifference _levelStruct)
    {
        float _playerDefReductionPercent = _levelStruct._recieverDefense * 
            GameManager._current._statLogics._defenseDamageReduction;
        float _playerMagicDefReductionPercent = _levelStruct._recieverMagicDefense * 
            GameManager._current._statLogics._magicDefenseDamageReduction;

        switch (_dmgType)
        {
            case DamageType.Physical:
                //Calculation to determine how much damage will be outputted; Formula - (attack * attack / (attack + enemyDefense))
                if (_levelStruct._recieverDefense > 0)
                    _damageOutput = (int)(_levelStruct._senderAttack * _levelStruct._senderAttack / 
                        (_levelStruct._senderAttack + _playerDefReductionPercent));
                else
                    _damageOutput = _levelStruct._senderAttack;

                break;

            case DamageType.Magical:
                //Calculation to determine how much damage will be outputted; Formula - (attack * attack / (attack + enemyDefense))
                if (_levelStruct._recieverMagicDefense > 0)
                    _damageOutput = (int)(_levelStruct._senderAttack * _levelStruct._senderAttack / 
                        (_levelStruct._senderAttack + _playerMagicDefReductionPercent));
                else
                    _damageOutput = _levelStruct._senderAttack;

                break;
        }
    }

    /// <summary>
    /// Crit chance is used as a probability from 0 to 1. A chance of 0.2 crits when the roll is at
    /// or below 0.2, doubling the output.
    /// </summary>
    void Check_Critical(ref LevelDifference _levelStruct)
    {
        if (_ignoreCriticalChance)
            return;

        //Checks if the critical chance attribute is greater than 0f;
        if (_levelStruct._senderCritChance <= 0)
            return;

        float randomCrit = Random.Range(0.0f, 1.0f);
        if (randomCrit > _levelStruct._senderCritChance)
            return;

        _damageOutput *= 2;
        _levelStruct._isCriticalHit = true;
    }

    /// <summary>
    /// Evasion is also a probability from 0 to 1, and a blocking player gets no evasion roll. An
    /// attacker five or more levels higher lowers evasion by 0.25 when it is under 1. An attacker
    /// five or more levels lower raises it by 0.45 when the receiver has defense. For example,
    /// evasion 0.3 at difference -6 with defense 10 becomes 0.75.
    /// </summary>
    void Check_Evasion(ref LevelDifference _levelStruct)
    {
        if (_levelStruct._receiverEvasion <= 0)
            return;

        if (_ignoreEvasionChance)
            return;

        if(_hitPlayer && _hitPlayer.GetComponent<Player>()._currentPlayerAction == PlayerAction.Blocking)
            return;

        // Rolled before the adjustments, and the same value is compared against the clamped
        // evasion.
        float _randomEvasion = Random.Range(0.0f, 1.0f);
        //Increment/Decrement the _recieverEvasion to make accurate attack.   
        if (_levelStruct._levelDifference >= 5 && _levelStruct._receiverEvasion < 1) //For each level above 5. Apply getComponent level;Else, nothing happens!
            _levelStruct._receiverEvasion -= 0.25f;

        if (_levelStruct._levelDifference <= -5 && _levelStruct._recieverDefense > 0) //For each level below -5. Apply get component level; Else, nothing happens!
            _levelStruct._receiverEvasion += 0.45f;
        
        //Clamps the value.
        if (_levelStruct._receiverEvasion > 1)
            _levelStruct._receiverEvasion = 1;
        
        if (_levelStruct._receiverEvasion < 0)
            _levelStruct._receiverEvasion = 0;

        if (_randomEvasion <= _levelStruct._receiverEvasion)
        {
            _levelStruct._isCriticalHit = false; //Evaded!
            _damageOutput = 0;
        }
        

    #endregion
}
    #endregion
    #endregion
}
