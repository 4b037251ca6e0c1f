using Mirror;
using UnityEngine;
using CustomPrimitiveColliders;

/// <summary>
/// Server-side aggro detection for one creep. The cone trigger aggroes on sight. The awareness
/// sphere randomly makes the creep stop and turn toward a nearby player.
/// </summary>
public class CreepLineOfSight : MonoBehaviour {
    [SerializeField] private Creep _baseCreep = null;
    
    [Header("Creep Line Of Sight / Aggro Cone")]
    public ConeCollider _coneCollider = null; // Used to detect players that are within the creeps 'line of sight'
    public MeshCollider _meshCollider = null; // Collider reference for updating...
    public float _awarenessRadius = 0; // Radius for awareness sphere check.
    [Range(1, 100)] public int _awarenessChance = 1; // Chance for the creep to be visually distracted by a client in it's immediate vicinity.
    
    private float _interestBuffer = 0; // Buffer animation for scaling the cone when an interested player is seen.
    private bool _isInterested = false; // Is currently scanning a player instead of the default cone.
    private Vector3 _pointOfInterestSpot; // The focused point of interest on the player;
    public LayerMask _layerMask;
    
    private void Start() {
        // Invoke resolves the method by name, so renaming Init_ConeCollider silently stops the
        // cone from ever being built.
        Invoke("Init_ConeCollider", 0.45f); // Set the mesh LOS after a few seconds after spawn. Used for weird pipeline.
    }
    
    private void Init_ConeCollider() {
        _meshCollider.enabled = true;
        _coneCollider.ReCreate(_baseCreep._scriptCreep._lineOfSightRadius, _baseCreep._scriptCreep._lineOfSightLength);
    }
    
    /// <summary>
    /// Trigger callbacks run on every peer, but only the server may assign aggro.
    /// </summary>
    private void OnTriggerStay(Collider other) {
        if (!_baseCreep.isServer) {return;}

        if (_baseCreep._isDeAggroed) {return;} // Override to disable aggro detection if the cnp boss animation has been played or is currently setting up.
        
        if (_baseCreep._aggroedNetObj) {return;} // Must be unaggroed.
        if (_baseCreep._currentCreepCondition != CreepCondition.Active) {return;}
        if (_baseCreep._scriptCreep._creepHostilityCondition != CreepHostilityCondition.Hostile) {return;} // Only hostile creeps can be allowed to gain aggro.
        
        // Do something with PLAYER objects!!!
        if (other.gameObject.GetComponent<Player>()) {
            
            // The ray runs toward the centre of the player's bounds and ignores triggers. If the
            // first thing hit on _layerMask is not the player, the player is hidden. If nothing is
            // hit, aggro proceeds.
            if (gameObject.scene.GetPhysicsScene().Raycast(transform.position, other.bounds.center - transform.position, out var hit, Mathf.Infinity, _layerMask, QueryTriggerInteraction.Ignore)) { // The enemy minimum distance for higher lvl enemies don't aggro when a lower level player is hidden behind a wall (to prevent exploiting).
                if (hit.collider.gameObject != other.gameObject) {return;}
            }
            
            Player _player = other.gameObject.GetComponent<Player>();
            PlayerStats _playerStats = other.gameObject.GetComponent<PlayerStats>();
            NetworkIdentity _netObj = other.gameObject.GetComponent<NetworkIdentity>();
            
            // Don't go through if player is inactive or dead.
            if (_player._currentPlayerCondition != PlayerCondition.Active) {return;} // Inactive conditions forbidden.
            
            // With a level 10 creep, a level 15 player or higher is ignored, while level 14 still
            // draws aggro.
            if (_playerStats._currentLevel >= _baseCreep._creepLevel + 5) {return;} // Player is WAY higher level than the creep, do not aggro.
            
            // Aggro towards player...
            _baseCreep.Rpc_PlayAggroIcon(1); // 0 is interested sfx ('wild', '!' used when scans a player within interest radius).
            _baseCreep._pathFindCtrl._blocked = false;
            _baseCreep._aggroedNetObj = _netObj;
        }
    }

    private void Update()
    {
        if (!_baseCreep.isServer) {return;}
        // Disable cone check when tagged pacified.
        if (_baseCreep._scriptCreep._creepHostilityCondition != CreepHostilityCondition.Hostile) {
            _coneCollider.GetComponent<MeshCollider>().enabled = false;
            return;
        }
        if (_baseCreep._currentCreepCondition != CreepCondition.Active) {
            _coneCollider.GetComponent<MeshCollider>().enabled = false;
            // A buffer of 1 means that after the creep becomes Active again, about one second
            // passes before the next awareness roll.
            _interestBuffer = 1f;
            _isInterested = false;
            return;
        }
        // The cone is off while aggroed, so OnTriggerStay stops firing until aggro is lost.
        _coneCollider.GetComponent<MeshCollider>().enabled = !_baseCreep._aggroedNetObj;

        // These are copied every frame, so values in the ScriptableCreep apply live and the gizmo
        // shows the current radius.
        _awarenessRadius = _baseCreep._scriptCreep._awarenessRadius;
        _awarenessChance = _baseCreep._scriptCreep._awarenessChance;
        
        Handle_AggroCondition();
    }

    private void Handle_AggroCondition()
    {
        if (!_baseCreep.isServer) {return;}

        if (_baseCreep._isDeAggroed) {return;} // Override to disable aggro detection if the cnp boss animation has been played or is currently setting up.
        
        if (_baseCreep._aggroedNetObj) {return;}
        if (_baseCreep._scriptCreep._creepHostilityCondition != CreepHostilityCondition.Hostile) {return;} // Only hostile creeps can be allowed to gain aggro.
        
        // Behavior for interested counter...
        if (_interestBuffer > 0) { // Handled under creep on updating behavior.
            _interestBuffer -= Time.deltaTime;
        }
        else {
            _interestBuffer = 0;
            // When the buffer runs out, interest ends and the cone returns to its flat default
            // scale.
            _coneCollider.transform.localScale = new Vector3(1, 0.25f, 1);
            _isInterested = false;
        }
        
        PhysicsScene _physicsScene = gameObject.scene.GetPhysicsScene(); // Physics Scene object that we will use for 
        // This holds at most 3 colliders, and any further players in the sphere are not considered
        // this frame. A new array each call keeps unfilled slots null.
        Collider[] plrCollider = new Collider[3]; // Collider Objects to filter detected "players" in the sphere...
        _physicsScene.OverlapSphere(_baseCreep.transform.position, _awarenessRadius, plrCollider, LayerMask.GetMask("PlayerObject"), QueryTriggerInteraction.Collide);

        for (int i = 0; i < plrCollider.Length; i++)
        {
            if (plrCollider[i] == null) {continue;} // null invalidation...
            
            if (plrCollider[i] != null && !_isInterested && _interestBuffer <= 0) { //  If not occupied by interest by another player.
                // This rolls 0 to 99 and succeeds when the roll is at most _awarenessChance. A
                // chance of 1 gives 2%, 30 gives 31%, and 99 or more always succeeds. A failed
                // roll still sets the 3.5 second buffer, which also blocks the remaining colliders
                // this frame.
                int _winningChance = Random.Range(0, 100);
                if (_winningChance > _awarenessChance) { // If the result is not the same, wait before scanning again.
                    _interestBuffer = 3.5f;
                    continue;
                }
                // No buffer is set here, so another player in the sphere can still be tried this
                // frame.
                if (plrCollider[i].gameObject.GetComponent<Player>()._currentPlayerCondition != PlayerCondition.Active) {continue;} // Should not target a player that is dead or inactive.

                _pointOfInterestSpot = plrCollider[i].transform.position;
                _pointOfInterestSpot.y = 0;

                // The cone collapses and then grows back toward (1, 1.25, 1) while interested. The
                // creep cannot aggro by sight for a moment, then looks further than its default
                // 0.25 height.
                _coneCollider.transform.localScale = new Vector3(0, 0, 0);
                _baseCreep.Rpc_PlayAggroIcon(0); // 0 is interested sfx ('wild', '!' used when scans a player within interest radius).
                _interestBuffer = 3.5f; // reset to basic loop just so this doesn't spam.
                _isInterested = true;
            }
        }
        
        // Head Rotation Update, will also prevent the creep from wandering when spotted a player...
        if (_isInterested) {
            Vector3 _dir = _pointOfInterestSpot - _baseCreep.transform.position;
            _dir.y = 0;
        
            // The target is cleared and pathfinding is paused every frame while interested, so
            // only this rotation turns the creep.
            _baseCreep._pathFindCtrl._target = null; // Empty pathfind target object, to ensure the direction use is upon this component.
            _baseCreep._pathFindCtrl.Disable_Pathfinding(0.65f); // Reapply the overlap push when setting the direction of the creep.
            // Both lerps use a rate times deltaTime. At 60 fps the rotation closes about 16% of
            // the remaining angle per frame.
            _baseCreep.transform.rotation = Quaternion.Lerp(_baseCreep.transform.rotation, Quaternion.LookRotation(_dir), 9.5f * Time.deltaTime);
            _coneCollider.transform.localScale = Vector3.Lerp(_coneCollider.transform.localScale, new Vector3(1, 1.25f, 1), 3.5f * Time.deltaTime);
        }
    }

    private void OnDrawGizmos() {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, _awarenessRadius);
    }
}
