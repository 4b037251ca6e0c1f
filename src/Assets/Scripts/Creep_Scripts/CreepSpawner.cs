/*
 * Runs a server-side creep spawner. Each frame it decides whether to schedule a spawn, places
 * creeps on ground found by a downward raycast, and respawns or removes creeps that have died.
 * Spawning can be gated by a trigger (Init_Trigger) or by a player being within the detection
 * radius, and it stops while _disableSpawner is set. A CreepArena on the same object, when
 * present, writes _creepToSpawn and _creepCount and is credited for each creep removed when
 * respawning is off. Spawns are scheduled with Invoke on Init_SpawnCreep, and the IsInvoking
 * checks keep at most one spawn pending.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CreepSpawner : NetworkBehaviour {
    [Header("Creep Spawner Parameters")]
    public ScriptableCreep[] _creepToSpawn = new ScriptableCreep[0];
    /// <summary>
    /// A value of 1 or less takes the single-creep path. Larger values take the timed repeating
    /// path, which also needs a positive _spawnRadius.
    /// </summary>
    public int _creepCount = 1;
    
    /// <summary>
    /// Scales Random.insideUnitSphere for the spawn offset. The y component is then overwritten, so
    /// only the horizontal spread matters.
    /// </summary>
    [SerializeField, Range(1, 300)] private float _spawnRadius = 0; 
    /// <summary>
    /// Shared delay for Clear_DisableSpawner's full removal and for each Remove_SingleCreep
    /// coroutine.
    /// </summary>
    [SerializeField] private float _invokeTimeToClearDisable = 2.45f; // Time to invoke 'Remove_AllSpawnedCreeps' when toggled via a trigger obj...
    [SerializeField] private float _timeBetweenSpawns;
    
    // Cache
    private CreepArena _creepArena = null;
    
    [SerializeField] private bool _spawnByTrigger = false;
    [SerializeField] private bool _setSpawnerRotationOnSpawn = false;
    [SerializeField] private bool _respawnCreeps = true;
    /// <summary>
    /// While set, no spawns are scheduled and dead creeps are neither respawned nor removed. Within
    /// this class only Clear_DisableSpawner sets it.
    /// </summary>
    public bool _disableSpawner = false;
    
    public bool _suppressWandererBehavior = false;
    
    // Creeps that are spawned with this spawner.
    private List<Creep> _spawnedCreeps = new List<Creep>(); // Spawned creeps...
    private int _currentCreepCapacity = 0;
    /// <summary>
    /// Keeps the single-creep path from rescheduling every frame. It is cleared when the floor
    /// raycast misses or when players leave the detection range, so the spawn is tried again.
    /// </summary>
    private bool _spawnedSingleCreep = false;
    /// <summary>
    /// Nothing in this class clears this flag, so a trigger spawner stays active once triggered.
    /// </summary>
    private bool _isTriggered = false; // is invoked if activate by a trigger only!

    [Header("Instant Aggro Radius")]
    public float _aggroApplyRadius = 0f;

    [Header("Network Trigger Relation")] 
    public InteractTrigger _triggerPrompt = null;

    [Header("Distance Detection")]
    [SerializeField] private float _distanceDetectionRadius = 165.5f;
    [SerializeField] private bool _spawnByDistance = false;
    
    [Header("Pathfinding Elements")]
    [SerializeField] private Transform[] _pathFindNodes = new Transform[0];
    [SerializeField] private float _timeBetweenNodes = 7.5f;
    [SerializeField] private float _wallDetectionMargin = 2.85f;
    public bool _ignoreNodesAtStart = false; // Used in cases like /spawncreep...

    private void Awake() {
        _creepArena = GetComponent<CreepArena>();
    }

    public override void OnStopServer() {
        base.OnStopServer();
        // Only the references are dropped here; the creep objects are not destroyed.
        _spawnedCreeps.Clear();
    }
    
    private void OnDisable() {
        // The ServerCallback on Remove_AllSpawnedCreeps makes this call do nothing on clients.
        Remove_AllSpawnedCreeps();
    }
    
    private void Update() {
        Handle_CreepSpawnBehavior();
        Handle_SpawnedCreeps();
    }

    /// <summary>
    /// Only marks the spawner as triggered. It does nothing for spawners not set to spawn by
    /// trigger, and repeated calls have no further effect.
    /// </summary>
    [ServerCallback]
    public void Init_Trigger() {
        if (!_spawnByTrigger ) {return;}
        if (_isTriggered) {return;}
        
        _isTriggered = true;
    }
    
    [ServerCallback]
    private void Handle_CreepSpawnBehavior() {
        if (_creepToSpawn.Length == 0) {return;}
        if (_spawnByTrigger && !_isTriggered) {return;}
        if (_disableSpawner) {return;}
        
        PhysicsScene _physicsScene = gameObject.scene.GetPhysicsScene(); // New update in Unity API.
        // One slot is enough, because only whether any player object is within range matters.
        Collider[] plrCollider = new Collider[1];
        _physicsScene.OverlapSphere(transform.position, _distanceDetectionRadius, plrCollider, LayerMask.GetMask("PlayerObject"), QueryTriggerInteraction.Collide);
        
        // Only start activity when a player object is close enough to the spawner.
        if (_spawnByDistance) {
            // With no player near, the pending spawn is cancelled and every creep is removed, so
            // the area resets until a player returns.
            if (plrCollider[0] == null) {
                if (IsInvoking("Init_SpawnCreep")) {CancelInvoke("Init_SpawnCreep");}
                Remove_AllSpawnedCreeps();
                _spawnedSingleCreep = false; // Spawn the single creep again once a player is back in range.
            }
        }
        
        // Only one of the two checks acts, because they split on _creepCount.
        if (_spawnByDistance && plrCollider[0] != null) {
            Check_SpawnMulitple();
            Check_SpawnSingle();
        }
        if (!_spawnByDistance) {
            Check_SpawnMulitple();
            Check_SpawnSingle();
        }
    }

    [ServerCallback]
    public void Remove_AllSpawnedCreeps() {
        if (_spawnedCreeps.Count <= 0) {return;}
        
        // The null check skips entries whose objects were already destroyed. The separate
        // _creepObject is destroyed along with the creep itself.
        for (int i = 0; i < _spawnedCreeps.Count; i++) { // Remove Spawned Creeps.
            if (_spawnedCreeps[i]) {
                NetworkServer.UnSpawn(_spawnedCreeps[i].gameObject);
                Destroy(_spawnedCreeps[i]._creepObject);
                Destroy(_spawnedCreeps[i].gameObject);
            }
        }
        _spawnedCreeps.Clear(); // Clear remaining.
    }
    
    // Triggerable function to clear 'spawned creeps' always as a synced deactivate behavior along with a timer...
    [ServerCallback]
    public void Clear_DisableSpawner() {
        // The flag takes effect at once, so spawning stops this frame, while the creeps linger for
        // the delay before removal.
        Invoke("Remove_AllSpawnedCreeps", _invokeTimeToClearDisable);
        _disableSpawner = true;
    }
    
    private void Check_SpawnMulitple() { // When creepcount amount is not 0.
        // Example: with _creepCount 5 and _timeBetweenSpawns 2, one creep is scheduled every 2 s
        // until the list holds 5. Dead creeps stay listed while they await respawn, so the count
        // does not drop.
        if (_creepCount <= 1) {return;}
        if (_spawnRadius <= 0f) {return;}

        if (_spawnedCreeps.Count >= _creepCount) {return;}
        if (!IsInvoking("Init_SpawnCreep")) {Invoke("Init_SpawnCreep", _timeBetweenSpawns);}
    }
    
    private void Check_SpawnSingle() { // when creepcount amount is 0
        if (_creepCount > 1) {return;}
        if (_spawnedSingleCreep) {return;}
        
        // A zero delay runs the spawn almost immediately. The flag is set now so later frames do
        // not schedule another.
        if (!IsInvoking("Init_SpawnCreep")) {Invoke("Init_SpawnCreep", 0f);}
        _spawnedSingleCreep = true;
    }

    [ServerCallback]
    public void Init_SpawnCreep() {
        PhysicsScene _physicsScene = gameObject.scene.GetPhysicsScene(); // New update in Unity API.
        
        // The ray starts 12.5 units above the spawner at a random horizontal offset. For example,
        // with the spawner at y = 10, the ray is cast down from y = 22.5.
        Vector3 _randSpawn = transform.position + Random.insideUnitSphere * _spawnRadius; // Apply random spawn position.
        _randSpawn.y = transform.position.y + 12.5f;
        
        // Only the Ground layer counts. On a miss no creep is made, and the multi path simply
        // schedules another attempt on a later frame.
        bool _isFloorDetected = _physicsScene.Raycast(_randSpawn, Vector3.down, out var _hit, Mathf.Infinity, LayerMask.GetMask("Ground"), QueryTriggerInteraction.UseGlobal);
        if (_isFloorDetected) {
            // rand script creep.
            ScriptableCreep _creepToInit = _creepToSpawn[Random.Range(0, _creepToSpawn.Length)];
            
            GameObject _creepObject = Instantiate(AtlyssNetworkManager._current._networkObjectLibrary._creepObject); // Struct from spawn object class... (Monoster is a component)
            // The creep is placed 3.65 units above the hit point. Set_SpawnPosition uses the same
            // offset.
            _creepObject.transform.position = _hit.point + Vector3.up * 3.65f;
            
            if (_setSpawnerRotationOnSpawn) {
                _creepObject.transform.rotation = transform.rotation; // Match the spawner's rotation.
            }
            else
                _creepObject.transform.rotation = Quaternion.Euler(new Vector3(0, Random.Range(0, 360), 0)); // Apply random rotation.
            
            Creep _creepComponent = _creepObject.GetComponent<Creep>(); // creep component ref for initiating it's stats...
            RaycastPathFinder _creepPathFinder = _creepComponent.GetComponent<RaycastPathFinder>();
            
            
            // All creep setup happens before the object is moved into this scene and spawned on
            // the network.
            _creepComponent._scriptCreep = _creepToInit;
            _creepComponent._creepNameID = _creepToInit._creepName;
            _creepComponent._suppressWandererBehavior = _suppressWandererBehavior;
            
            // Dirty parenting.
            _creepComponent._parentCreepSpawner = this;
            
            _creepPathFinder.marginCollision = _wallDetectionMargin;
            // When nodes exist, the creep starts by heading to the first node.
            if (_pathFindNodes.Length != 0) { // Apply Pathfinding Params if there's any...
                _creepPathFinder._pathFindNodes = _pathFindNodes;
                _creepPathFinder._target = _pathFindNodes[0];
                _creepPathFinder._timeBetweenNodes = _timeBetweenNodes;
            }
            
            // Listing the creep here makes it count toward _creepCount at once.
            _spawnedCreeps.Add(_creepComponent); // Add to the respective creep list...
            
            // !Network SPAWN AFTER ABOVE DEED!
            UnityEngine.SceneManagement.SceneManager.MoveGameObjectToScene(_creepObject, gameObject.scene); // _creepObject should be the creep parent/core object.
            NetworkServer.Spawn(_creepObject);
            
            // The first player collider found, out of at most five, becomes the creep's aggro
            // target.
            if (_aggroApplyRadius > 0f) {
                Collider[] plrCols = new Collider[5];
                _physicsScene.OverlapSphere(transform.position, _aggroApplyRadius, plrCols, LayerMask.GetMask("PlayerObject"), QueryTriggerInteraction.Collide);

                for (int i = 0; i < plrCols.Length; i++) {
                    if (plrCols[i] == null) {continue;}
                    
                    _creepComponent._aggroedNetObj = plrCols[i].GetComponent<NetworkIdentity>();
                    break;
                }
            }
            
            if (_creepArena) {
                // An arena replaces that target with a random player from its trigger list. With
                // no players listed, the method returns and keeps any target set above.
                if (_creepArena._peersInArenaTrigger.Count <= 0) {return;}
                _creepComponent._aggroedNetObj = _creepArena._peersInArenaTrigger[Random.Range(0, _creepArena._peersInArenaTrigger.Count)];
            }
        }
        else _spawnedSingleCreep = false; // No floor here: the single creep tries again.
    }
    
    [ServerCallback]
    private void Handle_SpawnedCreeps() {
        if (_spawnedCreeps.Count <= 0) {return;}
        if (_disableSpawner) {return;}
        
        for (int i = 0; i < _spawnedCreeps.Count; i++) {
            // Only dead creeps are handled here.
            if (_spawnedCreeps[i]._currentCreepCondition != CreepCondition.Dead) {continue;}
            
            if (_spawnedCreeps[i]._respawnBuffer <= 0 && _respawnCreeps) { // Respawn creeps.
                // A creep is respawned once its _respawnBuffer reaches zero. If the floor raycast
                // misses, its condition stays Dead and it is retried on the next frame.
                Set_SpawnPosition(_spawnedCreeps[i]);
            }
            
            if (!_respawnCreeps && !_spawnedCreeps[i]._taggedForDeletion) { // Don't respawn creeps.
                StartCoroutine(Remove_SingleCreep(_spawnedCreeps[i]));
                // The tag stops the coroutine from being started again on each frame while it
                // waits.
                _spawnedCreeps[i]._taggedForDeletion = true;
            }
        }
    }

    [ServerCallback]
    public void Set_SpawnPosition(Creep _creepObject) {
        // Uses the same placement as Init_SpawnCreep but reuses the existing creep instead of
        // creating a new one.
        Vector3 _randSpawn = transform.position + Random.insideUnitSphere * _spawnRadius; // Apply random spawn position.
        _randSpawn.y = transform.position.y + 12.5f;
        
        // GET PHYSICS SCENE
        PhysicsScene _physicsScene = gameObject.scene.GetPhysicsScene();
        
        bool _isFloorDetected = _physicsScene.Raycast(_randSpawn, Vector3.down, out var _hit, Mathf.Infinity, LayerMask.GetMask("Ground"), QueryTriggerInteraction.UseGlobal);
        if (_isFloorDetected) {
            
            // The creep is set to Spawning before the move, so it does not go straight into
            // another condition.
            _creepObject._currentCreepCondition = CreepCondition.Spawning; // Set Spawning Condition, so the other condition won't be immediately set...
            _creepObject.transform.position = _hit.point + Vector3.up * 3.65f;
            
            if (_setSpawnerRotationOnSpawn) {
                _creepObject.transform.rotation = transform.rotation; // Match the spawner's rotation.
            }
            else
                _creepObject.transform.rotation = Quaternion.Euler(new Vector3(0, Random.Range(0, 360), 0)); // Apply random rotation.

            if (_pathFindNodes.Length != 0) { // Apply Node Pathing... because they're customizable...
                _creepObject._pathFindCtrl._pathFindNodes = _pathFindNodes;
                _creepObject._pathFindCtrl._target = _pathFindNodes[0];
                _creepObject._pathFindCtrl._timeBetweenNodes = _timeBetweenNodes;
            }
            
            _creepObject.BaseCreep_OnSpawn();
        }
    }
    
    // Used to clear spawned timer...
    private IEnumerator Remove_SingleCreep(Creep _creep) {
        // The list is checked before the wait, but the removal after it acts on the given creep
        // only.
        if (_spawnedCreeps.Count <= 0) {yield break;}
        yield return new WaitForSeconds(_invokeTimeToClearDisable);

        // The creep may be destroyed during the wait, for example by Remove_AllSpawnedCreeps.
        if (!_creep) {
            yield break;
        }
        if (!_creep.gameObject) {
            yield break;
        }
        
        Destroy(_creep._creepObject);
        NetworkServer.Destroy(_creep.gameObject);
        _spawnedCreeps.Remove(_creep);
        
        if (_creepArena) {
            // Only this removal path raises the arena's wave kill counter. Creeps that respawn are
            // never counted.
            _creepArena._killedCreepsInWave++;
        }
    }
    
    // Gizmos.
    private void OnDrawGizmos() {
        Gizmos.color = Color.yellow;

        // Monster Ground SPawning...
        if (Physics.Raycast(transform.position, Vector3.down, out var _hit, Mathf.Infinity, LayerMask.GetMask("Ground"))) {
            Ray _ray = new Ray(_hit.point, transform.forward);

            Gizmos.DrawWireSphere(_hit.point, _spawnRadius);
            Gizmos.DrawRay(_ray);

            Vector3 _monsterIcon = _hit.point;
            _monsterIcon.y += 2.5f;
            Gizmos.DrawIcon(_monsterIcon, "creepSpawn", false);
        }
        
        for (int i = 0; i < _pathFindNodes.Length; i++) {Gizmos.DrawIcon(_pathFindNodes[i].position, "_creepPatrolNodeIco", false);}
        
        Gizmos.color = Color.red;
        // The red sphere shows the radius that gives new creeps instant aggro; it shrinks to a
        // point when the radius is 0.
        Gizmos.DrawWireSphere(transform.position, _aggroApplyRadius);
    }
}
