using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Mirror;

public class Creep : NetworkBehaviour
{
    StatusEntity _statusEntity;                                                     // Reference to the StatusEntity component
    ItemDropEntity _itemDropEntity;                                                 // Reference to the ItemDropEntity component

    /// <summary>
    /// Set before spawn on the server. On clients it is located through _creepNameID.
    /// </summary>
    [HideInInspector] public ScriptableCreep _scriptCreep = null;                    // Object (scriptable) used which contains all needed creep data
    [HideInInspector] public CreepBehavior _creepBehavior = null;   // Object (prefab or empty object) that contains CreepBehavior logical functions
    public Animator _creepAnim = null;                                              // Reference to the animator in the CreepObject

    [Header("Base Creep Parameters")]
    public string _creepDisplayName;                    // Creep's user-friendly name
    [SyncVar] public string _creepNameID;               // String ID for NetworkConnection (to sync over clients)
    public GameObject _creepObject;                     // Reference to the creep's object. It is instantiated on clients upon spawn
    public CreepSpawner _parentCreepSpawner = null;     // Parent CreepSpawner data
    public CapsuleCollider _creepSubCollider = null;    // Collider that manages the creep sub-object's hitbox (isTrigger collider)
    [Space]
    [SyncVar] public CreepCondition _currentCreepCondition = CreepCondition.Spawning;   // Current CreepCondition state
    [SerializeField] CreepHostilityCondition _creepHostilityCondition = CreepHostilityCondition.Neutral; // Applied from creep data on spawn
    /// <summary>
    /// Seconds left before respawn. Set on death and never below 0.
    /// </summary>
    public float _respawnBuffer = 0f;
    /// <summary>
    /// Seconds of spawn invulnerability. Set on spawn and never below 0.
    /// </summary>
    public float _spawnIFrameBuffer = 0f;
    [Space]
    public Player _playerTagged = null;             // Player credited with the creep (experience, item drops)
    public bool _taggedForDeletion = false;
    public ScriptableCombatElement _combatElement = null;

    [Header("Creep Stats")]
    [SyncVar] public int _creepLevel;                   // Controls stat growth for entity
    [SyncVar] public StatStruct _statStruct;            // Data sync'd over the network, represents the creep's stats

    [Header("Targeting / Aggro")]
    public CreepLineOfSight _cLineOfSight = null;                           // Line of sight & aggro component
    [SyncVar] public NetworkIdentity _aggroedNetObj = null; // The target (NetworkIdentity) this creep is aggroed onto
    [SerializeField] Animator _aggroIconAnim = null;    // Icon anim.
    public bool _ignoreAggroedTarget = false;           // If true, this creep will not path toward or rotate to face its aggroed target
    public bool _isDeAggroed = false;                   // If true, creep has exceeded max de-aggro distance and should return home, immune to threat, etc.
    /// <summary>
    /// Threat values are relative and may go negative. Slots are cleared on spawn, death and aggro
    /// reset.
    /// </summary>
    public List<CreepThreatSlot> _creepThreatSlots = new List<CreepThreatSlot>();   // Holds threat data of surrounding entities or players

    [Header("Pathfinding")]
    [SyncVar] public bool _isMoving = false;                // Set on the server from the rigidbody's velocity -- used for animations
    public bool _suppressWandererBehavior = false;          // If true, disables the wandering behavior, even if its enabled by stat struct
    [HideInInspector] public RaycastPathFinder _pathFindCtrl = null;  // Reference to the pathfinder/raycaster component
    [HideInInspector] public WanderBehavior _wanderBehavior = null;     // Reference to the wanderer component
    [HideInInspector] public Rigidbody _creepRB = null;                 // Reference to creep rigidbody

    [Header("Creep UI")]
    [SerializeField] Transform _creepTagPos = null;                 // Creep tag (their name) in the world
    [SerializeField] Transform _aggroIconPos = null;                // Creep's aggro-icon (!/?) in the world

    [Header("Base Creep Visuals")]
    [SerializeField] Light _eliteProjectionCookie = null;           // Elite creep projection light
    [SerializeField] ParticleSystem _spawnInEffect = null;          // Spawn in dust
    [SerializeField] ParticleSystem _hurtEffect = null;             // Character is hit effect
    [SerializeField] ParticleSystem _bloodEffect = null;            // Hurt_blood
    [SerializeField] ParticleSystem _deathBloodEffect = null;       // Character death splatter
    [SerializeField] GameObject _shadowProjectionObject = null;     // Creep's shadow projection
    RenderModify _rendModify;                                       // Reference to the rendering component

    [Header("Creep Audio")]
    public AudioSource _creepDynamicASrc = null;             // Dynamic audio source (general use)
    public AudioSource _creepAggroASrc = null;               // Aggro audio source (speciailized use)
    AudioSource[] _aSrcCache;                                // Used to enable/disable all audio sources in children

    #region Component & Data Management

    public void Awake() {
        // Set references to necessary components on Creep base object
        _statusEntity = GetComponent<StatusEntity>();
        _itemDropEntity = GetComponent<ItemDropEntity>();

        _rendModify = GetComponent<RenderModify>();                           // Used to save clientside cache

        // Create/Determine logical unit functionality
        _pathFindCtrl = GetComponent<RaycastPathFinder>();
        _wanderBehavior = GetComponent<WanderBehavior>();

        _creepRB = GetComponent<Rigidbody>();                                 // Reference rigidbody

        // Starts each instance with no serialized threat.
        _creepThreatSlots.Clear();                                            // Clear creep threat slots
    }

    public override void OnStartServer() {
        // Apply BaseCreepData
        base.OnStartServer();
        Apply_BaseCreepData();
    }

    public override void OnStartClient() {
        // Apply BaseCreepData
        base.OnStartClient();
        // The scriptable data is not synced, so clients resolve it from the synced name ID. The ??
        // keeps the lookup argument non-null.
        _scriptCreep = GameManager._current.LocateCreep(_creepNameID ?? ""); // Locate, cache and use creep via nameID from GameManager

        Apply_BaseCreepData();
    }

    /// <summary>
    /// The model and name tag are unparented at runtime, so destroying the base object would not
    /// take them with it.
    /// </summary>
    void OnDestroy() {
        // Destroy the _creepTagPos object rig
        if(_creepTagPos) {
            Destroy(_creepTagPos.gameObject);
        }

        // Destroy _creepObject (visual effects, etc , sound, etc)
        if(_creepObject) {
            Destroy(_creepObject);
        }
    }

    public void Apply_BaseCreepData() {

        // Is creep scriptable data found?
        if(!_scriptCreep) {
            Debug.LogError("Creep not found: (" + _creepNameID + "). Is it missing or a typo?");
            return;
        }

        // Everything past this point requires _scriptCreep.
        _creepDisplayName = _scriptCreep._creepName;            // Apply creep display name as nameTag over player

        Server_ApplyPathFindStats();                            // update nav behavior (boids, wander, etc)
        Spawn_CreepObject();                                    // Instantiate creep object (under Creep base object)
        BaseCreep_OnSpawn();                                    // Inits creep presence (aggro icon, starts wander, etc)
    }

    /// <summary>
    /// Uses _scriptCreep data to update FSMs (pathfinding, wander ag.)
    /// </summary>
    [ServerCallback]
    private void Server_ApplyPathFindStats() {
        // The wander component's enabled state follows the data flag. It is also forced off each
        // physics step while _suppressWandererBehavior is set.
        _wanderBehavior.enabled = _scriptCreep._pathfindParams._wanderingPathfinder;                // If true, update default wander behavior

        _wanderBehavior._wanderingRadius = _scriptCreep._pathfindParams._wanderingRadius;
        _wanderBehavior._wanderResetFloor = _scriptCreep._pathfindParams._wanderResetFloor;
        _wanderBehavior._wanderResetCeiling = _scriptCreep._pathfindParams._wanderResetCeiling;

        _pathFindCtrl._baseMovSpeed = _scriptCreep._pathfindParams._movementSpeed;                  // sync base movement speed
        // Current speed starts at the base speed.
        _pathFindCtrl._currentMovSpeed = _pathFindCtrl._baseMovSpeed;                               // apply base move speed to current mov speed

        _pathFindCtrl._turnSpeed = _scriptCreep._pathfindParams._turnSpeed;                         // adjust rotation
        _pathFindCtrl.gravityScale = _scriptCreep._pathfindParams._gravityScale;                    // adjust gravity
        _pathFindCtrl._targetStoppingDistance = _scriptCreep._pathfindParams._stoppingDistance;     // adjust stopping distance
    }

    /// <summary>
    /// Spawn object into the world via (or Find) prefab.
    /// </summary>
    private void Spawn_CreepObject() {
        if(!_scriptCreep._creepObject) {
            Debug.LogError("Creep Object not found in: (" + _creepNameID + "). Is it missing?");
            return;
        }

        // On a host, both OnStartServer and OnStartClient run Apply_BaseCreepData. This return
        // keeps a second model from being instantiated.
        if(_creepObject) {
            return; // We've already spawned it in. Return without instantiating or adjusting rig.
        }

        _creepObject = Instantiate(_scriptCreep._creepObject, transform);     // Instantiate the character object as a child of the base creep object
        _creepObject.transform.localPosition = Vector3.zero;                          // Apply zero to local position (adjustments can be made in prefab root)
        gameObject.name = string.Format("[netID: {0}] _creepBase({1})", netId, _scriptCreep._creepName);
        _creepObject.name = string.Format("[netID: {0}] _creepObject({1})", netId, _scriptCreep._creepName);
        _creepTagPos.gameObject.name = string.Format("[netID: {0}] _creepNameTag({1})", netId, _scriptCreep._creepName);

        _rendModify._objModel = _creepObject;                                         // assign shader transforms (color adjust)
        _rendModify._skinnedObjRenders = _creepObject.GetComponentsInChildren<SkinnedMeshRenderer>(true); // cache all skinned mesh renderers

        // If the model has no Animator, _creepAnim keeps whatever was assigned in the inspector.
        if (_creepObject.GetComponentInChildren<Animator>()) {                        // Does the character have an animator?
            _creepAnim = _creepObject.GetComponentInChildren<Animator>();             // Locate the animator under the character object and cache it in the base Creep object _creepAnim
        }

        _hurtEffect.transform.localScale = (Vector3.one * _scriptCreep._generalCreepVisual._creepHurtCloudScale);
        _creepBehavior = _creepObject.GetComponent<CreepBehavior>();                  // Find from injected prefab, or find an empty child object with the CreepBehavior component

        if (isClientOnly)                                                       // Prevent the server from altering rb.isKinematic. Clients & hosts can adjust this, but it must be inherited in from their model prefab.
            _creepRB.isKinematic = true;                                        // Mirror will not sync isKinematic data. It must start out kinematic on all instances.
                                                                                // Which means, under the prefab, isKinematic must be true / checked.

        if (isServerOnly)                                                       // Headless server
            _creepTagPos.gameObject.SetActive(false);                           // Disable creep tag local representation on the server-side ONLY
        
        // Disabled on death in Server_OnDeathCondition and re-enabled here on spawn.
        _creepSubCollider.enabled = true;                                       // Activate creep hit-sub collider (client)

        // Includes inactive children, so sources on effects that are switched off are still
        // tracked.
        _aSrcCache = GetComponentsInChildren<AudioSource>(true);                // Track all audio sources for later de-activation

        // Finalize 
        gameObject.transform.SetAsLastSibling();

        _creepObject.transform.SetAsLastSibling();
        _creepTagPos.SetAsLastSibling();
    }

    void Update() {
        Update_CreepObjectVisuals();
        Server_HandleAggro();
        Handle_AudioCache();

        // Re-applied every frame, because the model and name tag become scene-root objects once
        // they detach in Update_CreepObjectVisuals.
        transform.SetAsLastSibling();
        _creepTagPos.transform.SetAsLastSibling();

        if (_creepObject) {
            _creepObject.transform.SetAsLastSibling();
        }

        // Server_Only functionality
        if (isServer) {
            // Decrement respawn timer after death.
            if (_respawnBuffer > 0f) {
                _respawnBuffer -= Time.deltaTime;
            }

            if (_respawnBuffer < 0f) {
                _respawnBuffer = 0f;
            }

            // Decrement spawn iFrame timer.
            if (_spawnIFrameBuffer > 0f) {
                _spawnIFrameBuffer -= Time.deltaTime;
            }

            if (_spawnIFrameBuffer < 0f) {
                _spawnIFrameBuffer = 0f;
            }
        }
    }

    private void Handle_AudioCache() {
        if (_aSrcCache.Length == 0 || !Player._mainPlayer) return; // no audio sources or no main player

        for(int a = 0; a < _aSrcCache.Length; a++) {
            // Audio is enabled only when the creep shares a scene with the local main player, so
            // instances loaded side by side do not hear each other.
            _aSrcCache[a].enabled = gameObject.scene == Player._mainPlayer.gameObject.scene;
        }
    }

    #endregion


    #region Aggro & Pathfinding (Server-Host)                      //~ Handles AI aggro/de-aggro/threat/reset/etc

    /// <summary>
    /// 1) First, determines if creep is de-aggroed (and resets behavior).
    /// 2) Sets aggro target based on relationship to threat slots w/ highest values.
    /// 3) Creep will return to spanwer (or `leash`) while aggroed.
    /// 4) Creep can be un-aggroed when moving beyond distance from spawner(s).
    /// </summary>
    [ServerCallback]
    private void Server_HandleAggro() {
        if (_currentCreepCondition == CreepCondition.Dead) {                    // Are we dead? Reset aggro parameters.
            Reset_AggroParameters();
            return;
        }

        // --> De-Aggro State

        if (_isDeAggroed) {
            Reset_AggroParameters();
            _parentCreepSpawner.Set_SpawnPosition(this);
            return;
        }

        // --> Check for Aggroed Net Object (in order to track targeting)

        if (_aggroedNetObj == null) {
            // Done w/ Tasks
            _pathFindCtrl._canPatrolNodes = true;                               // Re-activate navigation patrols (disabled in GenNav)
            return;                                                             // Nothing to do, return.
        }

        // ---> Validate Threat Entities

        for (int a = 0; a < _creepThreatSlots.Count; a++) {
            // If null, remove
            if (_creepThreatSlots[a]._netObj == null) {
                // The index is stepped back so the slot that moved into this position is still
                // checked.
                _creepThreatSlots.RemoveAt(a--);
                continue;
            }

            // If a player, but they're dead or downed, remove.
            if (_creepThreatSlots[a]._netObj.GetComponent<Player>() && _creepThreatSlots[a]._netObj.GetComponent<Player>()._currentPlayerCondition != PlayerCondition.Active) {
                _creepThreatSlots.RemoveAt(a--);
                continue;
            }

            // Otherwise, scan.

            // If current aggroed target has exceeded characters' threat threshold, assign as aggroed target.
            if (_creepThreatSlots[a]._currentThreat >= 140f) {
                 _aggroedNetObj = _creepThreatSlots[a]._netObj;
                continue;                                                          //~ do not escape scan
            }

            // If current aggroed target is equal to slot in the list w/ the highest threat value, assign as aggroed target.
            if(_creepThreatSlots[a]._currentThreat == _creepThreatSlots.Max(x => x._currentThreat)) 
                _aggroedNetObj = _creepThreatSlots[a]._netObj;
        }

        // Current aggroed target is a player, but they're not active. Reassign aggro and target.
        if(_aggroedNetObj.GetComponent<Player>()) {

            // Target is invalid: clear aggroed target and pathfinding target.
            if (_aggroedNetObj.GetComponent<Player>()._currentPlayerCondition != PlayerCondition.Active) {
                // Clear tagged player if it is the aggroed target.
                if(_playerTagged == _aggroedNetObj.GetComponent<Player>()) {
                    _playerTagged = null;
                }

                // We have no more valid threat slots, de-aggro creep.
                if (_creepThreatSlots.Count <= 0) {
                    // The guard keeps a de-aggro from being queued again every frame during the
                    // 0.65 s delay.
                    if (!IsInvoking("Init_DeAggro")) {
                        Invoke("Init_DeAggro", 0.65f);
                    }
                }

                // Remove current aggroed target, and pathfind target. Return aggro to null.
                _pathFindCtrl._target = null;
                _aggroedNetObj = null;
            }
        }

        // ---> Use Creep's Spawner for de-aggro behavior

        if (_parentCreepSpawner && _scriptCreep._canDeAggro == true) {
            float dist = Vector3.Distance(transform.position, _parentCreepSpawner.transform.position);
            // Distance is measured from the spawner, not from the target, so a creep pulled at
            // least _deAggroThreshold away from home drops aggro even while still chasing.
            if (dist >= _scriptCreep._deAggroThreshold) {
                Rpc_PlayDeAggroEffect(transform.position);
                _isDeAggroed = true;
                return; // Return immediately
            }
        }

        // ---> Update pathfind target with aggroed target

        if (_aggroedNetObj != null && !_ignoreAggroedTarget) { // Ignore target
            _pathFindCtrl._target = _aggroedNetObj.transform;
        }

        // Adjust behavior and rotation.
        _pathFindCtrl._canPatrolNodes = false;                                  // Do not patrol any further (custom props should be adjusted in nav behaviors)

        // Facing is driven here only while the pathfinder is stopped near the target or pathing is
        // off, so the two never steer rotation in the same frame.
        if (_pathFindCtrl._isStoppedAndNearTarget || _pathFindCtrl._disablePathing) {
            Server_LookAtAggroedTarget();
        }
    }

    /// <summary>
    /// Manages de-aggro animation, effects, etc.
    /// </summary>
    [ServerCallback]
    private void Init_DeAggro() {
        Rpc_PlayDeAggroEffect(transform.position);
        _isDeAggroed = true;
    }

    [ClientRpc]
    private void Rpc_PlayDeAggroEffect(Vector3 _position) {
        // The pooled effect lives for 1.25 s.
        GameObject _objPooled = PoolManager._current.GenerateObject(null, "deAggro", 1.25f);    // live for 1.25f
        // Parenting and then unparenting leaves the pooled effect at the scene root at the given
        // position.
        _objPooled.transform.SetParent(transform);
        _objPooled.transform.SetParent(null);
        _objPooled.transform.position = _position;

        ParticleSystem _partSys = _objPooled.GetComponent<ParticleSystem>();
        AudioSource _aSrc = _objPooled.GetComponentInChildren<AudioSource>();

        _partSys.Play();
        _aSrc.Play();
    }

    /// <summary>
    /// Used on the server to track entities which are attacking/interacting with creeps.
    /// </summary>
    /// <param name="_netObj">Entity's main networkIdentity component.</param>
    /// <param name="_value">Value to apply to the entity's current threat slot.</param>
    [ServerCallback]                                                            // --> Called on client targeting
    public void Server_AddThreat(NetworkIdentity _netObj, float _value) {
        // The first threat gets a slot without the penalty pass, since there is nothing to
        // subtract from.
        if (_creepThreatSlots.Count <= 0) {                                     // No threat is on the creep, add one and return.
            CreepThreatSlot newThreatSlot = new CreepThreatSlot {
                _netObj = _netObj,
                _currentThreat = _value
            };
            _creepThreatSlots.Add(newThreatSlot);
            return;
        }
        else {
            // Every other slot loses the same amount this entity gains, so threat is relative and
            // can go negative. Example: A=50, B=30; B adds 20, so A=30 and B=50.
            for (int b = 0; b < _creepThreatSlots.Count; b++) {                 // Set all other values in the list back by _value, as a penalty.
                if (_creepThreatSlots[b]._netObj != _netObj) {
                    _creepThreatSlots[b]._currentThreat -= _value;
                }
            }
        }

        // Adds to the matching slot, or appends a new slot only after the last index has been
        // checked without a match. Example: A=30, B=50; new C adds 10, so A=20, B=40 and C=10 is
        // appended.
        for (int a = 0; a < _creepThreatSlots.Count; a++) {                     // Apply threat and cease, or add new threat to list.
            // If creep already has aggro-threat value, add to it and return.
            if (_creepThreatSlots[a]._netObj == _netObj) {
                _creepThreatSlots[a]._currentThreat += _value;
                return;
            }

            // If we're at the end of list and creep hasn't been found as a threat in the list, add it.
            if (a >= _creepThreatSlots.Count - 1) {
                CreepThreatSlot newThreatSlot = new CreepThreatSlot {
                    _netObj = _netObj,
                    _currentThreat = _value
                };
                _creepThreatSlots.Add(newThreatSlot);
                return;
            }
        }
    }

    /// <summary>
    /// After all threat slots are set to null (or value is otherwise reset), disable creep's aggro target.
    /// </summary>
    [ServerCallback]
    private void Reset_AggroParameters() {
        _aggroedNetObj = null;                                                  // Reset aggro parameters
        _wanderBehavior._disableWanderBehavior = true;
        _pathFindCtrl._canPatrolNodes = true;
        _pathFindCtrl._disablePathing = true;
        _pathFindCtrl._target = null;
        _creepThreatSlots.Clear();
    }

    /// <summary>
    /// Server-side physics checks, and determines if creep is moving.
    /// </summary>
    [ServerCallback]
    void FixedUpdate() {
        // Suppress wander
        if(_suppressWandererBehavior) {
            _wanderBehavior.enabled = false;
        }

        // Fell out of the world
        if(transform.position.y <= -125f) {
            _statusEntity._currentHealth = 0;
        }

        // If a Creep is not active, stop rb from moving if it was moving just before.
        if(_currentCreepCondition != CreepCondition.Active) {
            _creepRB.velocity = Vector3.zero;
            _creepBehavior._knockbackBuffer = 0f;
        }

        Server_SetMovingState();
    }

    /// <summary>
    /// Updates the synced moving state (used for walk/idle animations).
    /// </summary>
    private void Server_SetMovingState() {
        if (_currentCreepCondition != CreepCondition.Active) {
            _isMoving = false;
            return;
        }

        // Below 3 units per second counts as idle for the walk animation.
        _isMoving = _creepRB.velocity.magnitude >= 3f;
    }

    /// <summary>
    /// Rotates the creep to look at the target (or nested sub target)
    /// </summary>
    private void Server_LookAtAggroedTarget() {

        // We've overriden look functionality, or have no aggroed target. Return.
        if (_pathFindCtrl._dontLookAtTarget || _ignoreAggroedTarget || !_aggroedNetObj) {
            return;
        }

        // Smoothly rotate and look in direction of the aggroed target
        Vector3 _directionToTarget = _aggroedNetObj.transform.position - transform.position;
        _directionToTarget.y = 0;
        // The yaw-only direction keeps the creep upright. Lerp clamps t to 1, so at 60 fps about
        // 0.43 of the gap closes per frame, and below about 25.5 fps it snaps.
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(_directionToTarget), 25.5f * Time.deltaTime);
    }

    #endregion


    #region Spawning & Initialization                             //~ Misc methods used when spawning new creep

    public void BaseCreep_OnSpawn() {
        Server_ApplySpawnConditions();
        Client_SpawnInEffect();
        _creepBehavior.Behavior_OnSpawn();
    }

    /// <summary>
    /// Applies server-specific functional values, such as stats, aggro resetting and pathfinding delay.
    /// </summary>
    [ServerCallback]
    private void Server_ApplySpawnConditions() {
        Server_SpawnInStats();                                                  // Issue base stats / drop values (first upon Server_OnSpawn)

        // Creeps flagged always-kinematic keep the prefab's kinematic state on the server too.
        if (_scriptCreep._alwaysKinematic == false) {
            _creepRB.isKinematic = false; // Hosts and Servers must set rigidbodies to NOT kinematic. Clients will inherit isKinematic server state from components like NetworkTransformReliable. 
        }

        if (_scriptCreep._pathfindParams._wanderingPathfinder == true) {
            _wanderBehavior._disableWanderBehavior = false;
        }

        // Clear/Reset AI data
        _playerTagged = null;                                                   // Clear target & tagged
        _aggroedNetObj = null;

        _pathFindCtrl._pushCollider.enabled = false;

        _creepThreatSlots.Clear();
        _isDeAggroed = false;

        // A random 0.85–1.56 s delay staggers when freshly spawned creeps start moving.
        _pathFindCtrl.Disable_Pathfinding(Random.Range(0.85f, 1.56f));           // Delay before they start moving through AI pathfind functions
        _pathFindCtrl._disableGravity = false;

        // Apply final values
        _currentCreepCondition = CreepCondition.Active;                         // Sync active condition (server) with children component, controlling functionality
        Server_CrossFadeAnim("Empty", 0f, 3);                                   // reset death / hurt layer

        // The spawn iFrame window lasts 1.25 s and counts down in Update.
        _spawnIFrameBuffer = 1.25f; // fade-in iFrames
    }

    /// <summary>
    /// Applies level-scaled stats, hostility, combat element and drop values from the creep data.
    /// </summary>
    private void Server_SpawnInStats() {
        StatLogics _statLogics = GameManager._current._statLogics;
        _creepLevel = _scriptCreep._creepLevel;

        // Curves are sampled at level minus 1, so level 1 adds the curve's value at 0 to the base
        // stat. Example: level 5 samples the curve at 4.
        StatStruct _spawnStats = new StatStruct {
            _maxHealth = (int)_statLogics._maxHealthCurve.Evaluate(_creepLevel - 1) + _scriptCreep._creepStatStruct._maxHealth,
            _maxMana = (int)_statLogics._maxManaCurve.Evaluate(_creepLevel - 1) + _scriptCreep._creepStatStruct._maxMana,
            _maxStamina = (int)_statLogics._maxStaminaCurve.Evaluate(_creepLevel - 1) + _scriptCreep._creepStatStruct._maxStamina,
            _experience = _scriptCreep._creepStatStruct._experience,
            _attack = _scriptCreep._creepStatStruct._attack,
            _defense = _scriptCreep._creepStatStruct._defense,
            _criticalRate = _scriptCreep._creepStatStruct._criticalRate,
            _magicPower = _scriptCreep._creepStatStruct._magicPower,
            _magicDefense = _scriptCreep._creepStatStruct._magicDefense,
            _magicCriticalRate = _scriptCreep._creepStatStruct._magicCriticalRate,
            _evasion = _scriptCreep._creepStatStruct._evasion
        };
        _statStruct = _spawnStats;

        _creepHostilityCondition = _scriptCreep._creepHostilityCondition;
        _combatElement = _scriptCreep._combatElement;

        _statusEntity._currentHealth = _statStruct._maxHealth;                  // Fill health / mana
        _statusEntity._currentMana = _statStruct._maxMana;

        _itemDropEntity._itemDrops = _scriptCreep._itemDrops;                   // Drop values
        _itemDropEntity._currencyMedian = _scriptCreep._medianCurrencyDrop;
        // The range is 1.5 times the median, truncated. Example: median 20 gives a range of 30.
        _itemDropEntity._currencyRange = (int)(_scriptCreep._medianCurrencyDrop * 1.5f);
    }

    /// <summary>
    /// Upon spawning, play the "spawn-in" effect and assure renderers are viewable.
    /// </summary>
    [ClientCallback]
    public void Client_SpawnInEffect() {
        if (!_creepObject) {
            return;                     // We could be in the character editor rig/scene right now, or don't have creep object
        }

        Enable_ModelRend();

        _rendModify._defaultColor = Color.white;
        _creepAnim.CrossFade("Idle", 0f);
        _creepAnim.CrossFade("Empty", 0f, CreepAnimLayer.Action);
        _rendModify._RefreshScale = false;

        _creepObject.SetActive(true);
        // The model starts at zero width and depth, and scale refresh stays off until
        // Enable_RefreshScale is invoked 0.95 s later.
        _creepObject.transform.localScale = new Vector3(0, 8.85f, 0);

        if (Player._mainPlayer && Player._mainPlayer.gameObject.scene == gameObject.scene) {
            AudioSource _aSrc = _spawnInEffect.GetComponentInChildren<AudioSource>();

            // Randomize audio pitch
            _aSrc.pitch = Random.Range(0.9854382f, 1.0843763f);

            _spawnInEffect.gameObject.SetActive(true);      // turn on the sub-gameObject, and let the particle system + audio run after creep spawns
            _spawnInEffect.Play();
        }

        _rendModify.Tint_Shader(Color.white);
        _rendModify.Invoke("Enable_RefreshScale", 0.95f);
    }
    #endregion


    #region Hurt, Behavior & Death                                //~ Misc creep functionality for its behavior on hurt and death

    public void BaseCreep_OnHurt() {
        _rendModify.Tint_Shader(Color.red);                                     // Tint the shader red / turn off
        _rendModify.Enable_RefreshShader();
        _hurtEffect.Play();
        _bloodEffect.Play();            // play temp blood burst

        _creepBehavior.Behavior_OnHurt();

        if(Player._mainPlayer && Player._mainPlayer.gameObject.scene == gameObject.scene) {
            if(_scriptCreep._generalCreepAudio._painSfx)
                _creepDynamicASrc.PlayOneShot(_scriptCreep._generalCreepAudio._painSfx, 0.45f);     // one shot allows overlaps
        }

        Server_TakeDamageCondition();
    }

    [ServerCallback]
    private void Server_TakeDamageCondition() {
        // Without a tagged player there is nothing to face.
        if (!_playerTagged) {   // If creep has been hurt, but lacks a player target, return.
            return;
        }

        // This is an instant look, not a lerp, and it also points the pathfinder at the tagged
        // player.
        if (!_scriptCreep._faceTargetWhenHurt) {    // If we don't face target, do not attempt to look at direction while hurt.
            return;
        }

        Vector3 _directionToTarget = _playerTagged.gameObject.transform.position - this.transform.position;

        _directionToTarget.y = 0;
        _pathFindCtrl._target = _playerTagged.transform;                        // Tag creep on hurt
        transform.rotation = Quaternion.LookRotation(_directionToTarget);       // Quick-look sequence, better if we lerp (but not truly required.)
    }

    public virtual void BaseCreep_OnDeath() {
        // Blood-splatter / Particle effect
        if(SettingsManager._current._goreEffectToggle.isOn) {
            ClientDeathParticleEffect();
        }
        else {
            if(_statusEntity._currentHealth > -10) {
                ClientDeathParticleEffect();
            }
            else { // Overkill death
                ClientDeathBloodEffect();
            }
        }

        // SFX (clients / server-host)
        if (_scriptCreep._generalCreepAudio._deathSfx && _creepAggroASrc.enabled) {
            _creepDynamicASrc.PlayOneShot(_scriptCreep._generalCreepAudio._deathSfx, 0.65f);
        }

        if (_currentCreepCondition == CreepCondition.Dead) {
            return; // Creep is already dead, return
        }

        _creepBehavior.Behavior_OnDeath();
        // Reached once per life: the Dead check above stops repeat calls from granting experience
        // or drops again, though effects and sound still replay.
        Server_OnDeathCondition();
    }

    /// <summary>
    /// Plays the death splatter (with audio and camera shake) and hides the model.
    /// </summary>
    private void ClientDeathBloodEffect() {
        _deathBloodEffect.Play();

        AudioSource _aSrc = _deathBloodEffect.gameObject.GetComponentInChildren<AudioSource>(true);
        if (_aSrc.enabled) {
            _aSrc.Play();
        }

        // The camera shakes only for the local player this creep was aggroed onto.
        if (Player._mainPlayer && Player._mainPlayer.netIdentity == _aggroedNetObj) {
            CameraFunction._current.MyShaker.Shake(CameraFunction._current.ShakePreset, null);
        }

        _rendModify._RefreshScale = false;
        Disable_ModelRend();
    }

    /// <summary>
    /// Plays the blood burst, restores the model scale and hides the model after a delay.
    /// </summary>
    private void ClientDeathParticleEffect() {
        _rendModify._RefreshScale = false;
        _bloodEffect.Play();

        float _visualScale = _scriptCreep._generalCreepVisual._creepVisualScale;
        // Scale is restored to the visual scale so the burst plays on a full-size model before it
        // hides 2.85 s later.
        _creepObject.transform.localScale = Vector3.one * _visualScale;

        Invoke("Disable_ModelRend", 2.85f);
    }

    [ServerCallback]
    public void Server_OnDeathCondition() {
        Server_CrossFadeAnim("Death", 0f, 3);
        // Experience and drops run before _playerTagged is cleared below, because both read the
        // tagged player.
        Server_GrantExp(); // Grant experience to the tagged player
        NetworkIdentity _playerNetObj = Server_GetPlayerTaggedNetObj();
        _itemDropEntity.Server_DropItem(_playerNetObj);                         // Drop items.

        if(_scriptCreep._makeKinematicOnDeath)
            _creepRB.isKinematic = true;

        _creepSubCollider.enabled = false;

        // Disable aggro & pathfind functions
        _creepThreatSlots.Clear();                                              // Remove threat slots
        _aggroedNetObj = null;
        _playerTagged = null;
        _pathFindCtrl._target = null;
        _pathFindCtrl._disablePathing = true;
        _pathFindCtrl._disableGravity = true;

        // Final life-cycle methods
        _currentCreepCondition = CreepCondition.Dead;

        // Quest System input
        if(_parentCreepSpawner._triggerPrompt) {
            _parentCreepSpawner._triggerPrompt._CurrentCounter += 1;
        }

        // Counted down to zero in Update on the server.
        _respawnBuffer = 4.585f;
    }

    /// <summary>
    /// Grants level-scaled experience to the tagged player.
    /// </summary>
    private void Server_GrantExp() {
        if (!_playerTagged) {
            return;
        }

        PlayerStats _playerStats = _playerTagged.GetComponent<PlayerStats>();
        StatLogics _statLogics = GameManager._current._statLogics;

        // Unlike spawn stats, the curve is sampled at the level itself. Example: curve 100 and
        // gain percent 0.5 give 50, plus a base experience of 10 gives 60. Each cast truncates.
        int _baseExp = (int)_statLogics._experienceCurve.Evaluate(_creepLevel);
        int _expGain = (int)(_baseExp * _statLogics._experienceGainPercent);
        _expGain += _statStruct._experience;

        _playerStats.GainExp(_expGain, _creepLevel);
    }

    private NetworkIdentity Server_GetPlayerTaggedNetObj() {
        if (_playerTagged) {
            return _playerTagged.netIdentity;
        }

        return null;
    }


    #endregion


    #region Creep Visuals                                         //~ Handles all object & rigbody visualization, and FX routines

    /// <summary>
    /// Locally applies render and pos/rot updates to the character model
    /// </summary>
    void Update_CreepObjectVisuals() {
        if (!_creepObject) {
            return;
        }

        // A creep that is not Active snaps to the body with no smoothing, and its shadow child
        // moves to the cull layer.
        if (_currentCreepCondition != CreepCondition.Active) {                  // Instant visual "death feedback" to players.
            _creepObject.transform.SetPositionAndRotation(transform.position, transform.rotation);
            _creepTagPos.position = transform.position;
            _shadowProjectionObject.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Cull Object Render"); // To prevent misalignment flicker from affecting too much; for large thresholds of 4f and higher from the creep' world coordinates.
            return;
        }

        // Only a host renders creeps from every scene, so it hides models outside the main
        // player's scene.
        if (isServer && isClient) {
            // Hide creep renders that are not in the same flash-crowd instance
            if (gameObject.scene != Player._mainPlayer.gameObject.scene)
                Disable_ModelRend();
            else
                Enable_ModelRend();
        }

        // Creep has no health left
        if (_statusEntity._currentHealth <= 0) {
            _eliteProjectionCookie.enabled = false;                             // Disable elite projection
            return;
        }

        // Update creep object's pos and rot to local models small but smooth dis; also update creep's tag pos and rot
        _creepObject.transform.SetPositionAndRotation(Vector3.Lerp(_creepObject.transform.position, transform.position, 20.5f * Time.deltaTime), transform.rotation);
        _creepTagPos.position = Vector3.Lerp(_creepTagPos.position, transform.position, 20.5f * Time.deltaTime);
        _shadowProjectionObject.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer("Default"); // To prevent misalignment flicker from affecting too much

        // > Detach from root after synced
        _creepObject.transform.SetParent(null);
        _creepTagPos.SetParent(null);

        // Runs every frame, so data-driven visuals such as the disabled elite light are reapplied
        // continuously.
        Client_ApplyCreepVisuals();

        _creepAnim.SetBool("_isMoving", _isMoving);                             // update creep walk/idle animation state
    }

    /// <summary>
    /// Applies _scriptCreep data to client-effects, such as blood/gore color, creep scale, etc.
    /// </summary>
    [ClientCallback]
    private void Client_ApplyCreepVisuals() {
        GeneralCreepVisual _creepVisualReference = _scriptCreep._generalCreepVisual;   // reference visual data

        _aggroIconPos.localPosition = new Vector3(0, _creepVisualReference._aggroiconYPosition, 0);

        _rendModify._setVisualScale = _creepVisualReference._creepVisualScale;                              // assign creep visual scale
        
        _creepDynamicASrc.pitch = _scriptCreep._generalCreepAudio._dynamicAudioPitch;  // apply first cached pitch data

        _rendModify.Apply_ColorAdjustShaderParams(1f, 1f, 0f, 1f);

        _eliteProjectionCookie.enabled = false;                                 // elite mode can be altered by system, but as it's only visual, it should be polled as a client effect
        
        // Adjust blood effect hues
        var _partSys_blood = _bloodEffect.main;
        var _subSys_blood = _bloodEffect.subEmitters;
        // Both blood systems need a sub-emitter at index 0.
        var _subMain_blood = _subSys_blood.GetSubEmitterSystem(0).main;
        _partSys_blood.startColor = _creepVisualReference._creepBloodColor;
        _subMain_blood.startColor = _creepVisualReference._creepBloodSubColor;

        var _partSys_gib = _deathBloodEffect.main;
        var _subSys_gib = _deathBloodEffect.subEmitters;
        var _subMain_gib = _subSys_gib.GetSubEmitterSystem(0).main;
        _partSys_gib.startColor = _creepVisualReference._creepGibColor;
        _subMain_gib.startColor = _creepVisualReference._creepGibSubColor;
    }

    /// <summary>
    /// Plays an aggro icon (!,?) animation on clients.
    /// </summary>
    [ClientRpc]
    public void Rpc_PlayAggroIcon(int _value) {
        // 0 plays the interested icon, and 1 plays notice with the aggro sound. Any other value
        // does nothing.
        switch(_value) {
            // De-Aggro
            case 0:
                _aggroIconAnim.CrossFade("_aggroIconAnim_interested", 0f, 0);
                break;
            // Un-aggroing / Re-aggro'ing
            case 1:
                _aggroIconAnim.CrossFade("_aggroIconAnim_notice", 0f, 0);
                _creepAggroASrc.Play();
                break;
        }
    }

    [ServerCallback]
    public void Server_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer) {
        // Plays locally too, because a headless server does not receive its own ClientRpc calls.
        _creepAnim.CrossFade(_animName, _animFadeTime, _animLayer);
        Rpc_CrossFadeAnim(_animName, _animFadeTime, _animLayer);
    }

    [ClientRpc]
    public void Rpc_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer) {
        _creepAnim.CrossFade(_animName, _animFadeTime, _animLayer);
    }

    [ClientRpc]
    public void Rpc_CrossFadeAnim_Timed(string _animName, float _animFadeTime, int _animLayer, float _delay) {
        StartCoroutine(CrossFadeAnim_Timed(_delay, _animName, _animFadeTime, _animLayer));
    }

    /// <summary>
    /// Manages delayed cross-fade between animation nodes.
    /// </summary>
    IEnumerator CrossFadeAnim_Timed(float _time, string _animName, float _animFadeTime, int _animLayer) {
        yield return new WaitForSeconds(_time);
        _creepAnim.CrossFade(_animName, _animFadeTime, _animLayer);
    }

    private void Disable_ModelRend() {
        if (!_creepObject) {
            return;     // We could be in the character editor rig/scene right now
        }

        var _rList = _creepObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var _rend in _rList) {
            _rend.enabled = false;
        }

        // The Renderer pass also reaches non-skinned renderers. Inactive children are not included
        // in either pass.
        var _rAlt = _creepObject.GetComponentsInChildren<Renderer>();
        foreach (var _rend in _rAlt) {
            _rend.enabled = false;
        }
    }

    private void Enable_ModelRend() {
        if (!_creepObject) {
            return;     // We could be in the character editor rig/scene right now
        }

        // On a host this keeps models from other scenes hidden even when a spawn or other caller
        // asks to show them.
        if (isServer && isClient) {
            // Hide creep renders that are not in the same flash-crowd instance
            if (gameObject.scene != Player._mainPlayer.gameObject.scene)
                return;
        }

        var _rList = _creepObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var _rend in _rList) {
            _rend.enabled = true;
        }

        var _rAlt = _creepObject.GetComponentsInChildren<Renderer>();
        foreach (var _rend in _rAlt) {
            _rend.enabled = true;
        }
    }

    #endregion
}
