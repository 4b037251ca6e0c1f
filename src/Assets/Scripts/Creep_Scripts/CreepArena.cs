using System.Collections.Generic;
using Mirror;
using UnityEngine;

/// <summary>
/// One possible wave set for an arena. _creepArenaChance is compared with a roll of 1 to 100, so 0
/// never picks this slot and 100 always does.
/// </summary>
[System.Serializable]
internal class CreepArenaSlot {
    public CreepArenaWave[] _creepArenaWaves;
    [Range(0,100)] public int _creepArenaChance = 50; // Chance upon trigger start for this slot to be used.
}

[System.Serializable]
internal class CreepArenaWave {
    public ScriptableCreep[] _creepPool = null; // Only one creep type can be set, per wave.
    public int _creepCount = 5;
}

/// <summary>
/// Server side, this picks a slot when the first player enters the trigger. Each frame it feeds the
/// current wave's pool and count into the CreepSpawner on this object. It ends the session once the
/// last wave is cleared. Clients only mirror _arenaEnabled into walls, teleporters and lerps.
/// </summary>
public class CreepArena : NetworkBehaviour // GENERIC SCRIPT! will be used for both creep and boss arenas.
{
    private CreepSpawner _creepSpawnerObject = null;
    
    [Header("Creep Arena Elements")]
    [SerializeField] private CreepArenaSlot[] _creepArenaSlots = new CreepArenaSlot[0];
    [SerializeField] private Collider[] _arenaWallColliders = new Collider[0]; // Any collider that will be turned on, when the arena is enabled.
    [SerializeField] private LerpPosition[] _wallDisplayLerpPositions = new LerpPosition[0];
    [SerializeField] private Teleporter[] _arenaJoinTeleports = new Teleporter[0]; // Teleporter objects that will be used as red carpet for accceptance.

    private CreepArenaSlot _setArenaSlot = null; // The set arena object, used to setup the creep arena.
    [SyncVar] public bool _arenaEnabled = false;
    [SyncVar] public int _currentWave = 0;
    private int _setCreepArena = 0; 
    public int _killedCreepsInWave = 0; // Amount of spawned creeps, in the current wave.
    private int _maxCreepsToKill = 0; // total amount of creeps to kill, before the arena ends.
    private bool _arenaWasEnabled = false;

    // Assigned Peers when stepping on the trigger.
    public List<NetworkIdentity> _peersInArenaTrigger = new List<NetworkIdentity>();

    private void Awake() {
        _creepSpawnerObject = GetComponent<CreepSpawner>();
    }

    public override void OnStartClient() {
        base.OnStartClient();

    }
    
    private void Update() {
        // Arena Wall Colliders.
        for (int i = 0; i < _arenaWallColliders.Length; i++) { _arenaWallColliders[i].enabled = _arenaEnabled;}
        
        // Update the peers that are in the trigger.
        for (int i = 0; i < _peersInArenaTrigger.Count; i++) {
            // A destroyed player's NetworkIdentity compares equal to null under Unity's overloaded
            // ==, so departed players drop out here.
            if (_peersInArenaTrigger[i] == null) {_peersInArenaTrigger.RemoveAt(i);}
        }
        
        // Arena Combat Teleporters.
        for (int i = 0; i < _arenaJoinTeleports.Length; i++) {
            // When active
            if (_arenaEnabled && !_arenaJoinTeleports[i]._isEnabled) {
                _arenaJoinTeleports[i].Enable_Teleporter(); 
            }
            // When not active
            if (!_arenaEnabled && _arenaJoinTeleports[i]._isEnabled) {
                _arenaJoinTeleports[i].Disable_Teleporter(); 
            }
        }
        
        // Wall/Enclosure Movement, similar to the arena teleport...
        for (int i = 0; i < _wallDisplayLerpPositions.Length; i++) {
            // Lerp index 1 is the closed-arena position and 0 is the open one.
            int _currentPositionIndex = (_arenaEnabled) ? 1 : 0;
            _wallDisplayLerpPositions[i].Apply_PositionIndex(_currentPositionIndex);
        }
        
        // When the spawner is disabled, reset the arena engine.
        if (_creepSpawnerObject._disableSpawner) {
            // Clearing this lets the next player entry roll a new session, once the spawner is
            // enabled again.
            _arenaWasEnabled = false;             
            _setArenaSlot = null;
        }
        
        // This is called on every peer, but ServerCallback makes it a no-op on clients.
        Server_HandleCreepArenaParams(); // Handle the creep arena params...    
    }

    [ServerCallback]
    private void Server_HandleCreepArenaParams() {
        if (_setArenaSlot == null) {return;} // Don't update the params if the setarenaslot is null. and return.
        
        // This is pushed every frame, so the spawner always spawns from the current wave, even
        // right after the wave index advances.
        _creepSpawnerObject._creepToSpawn = _setArenaSlot._creepArenaWaves[_currentWave]._creepPool;
        _creepSpawnerObject._creepCount = _setArenaSlot._creepArenaWaves[_currentWave]._creepCount;
        _maxCreepsToKill = _setArenaSlot._creepArenaWaves[_currentWave]._creepCount;

        // The session ends on the last wave once its count is reached. With 3 waves of 5, it ends
        // at wave index 2 after 5 kills.
        if (_currentWave >= _setArenaSlot._creepArenaWaves.Length-1 && _killedCreepsInWave >= _maxCreepsToKill) {
            _arenaEnabled = false;
            _killedCreepsInWave = 0;
            _currentWave = 0;

            _setArenaSlot = null;                
            _creepSpawnerObject.Clear_DisableSpawner();
            return;
        }   
        
        // Kills arrive from CreepSpawner.Remove_SingleCreep, one per removed dead creep.
        if (_killedCreepsInWave >= _setArenaSlot._creepArenaWaves[_currentWave]._creepCount) {
            _killedCreepsInWave = 0;
            _currentWave = _currentWave + 1;
        }
    }
    
    [ServerCallback]
    private void OnTriggerEnter(Collider other) {
        if (other.gameObject.scene != gameObject.scene) {return;} // If not within the same scene, don't do l shit.

        bool isPlayer = other.gameObject.GetComponent<Player>();
        if (!isPlayer) {return;} // Only acknowledge players.

        if (_creepSpawnerObject._disableSpawner) {return;} // If the spawner is disabled, don't start another session.

        Player _player = other.gameObject.GetComponent<Player>();
        if (!_peersInArenaTrigger.Contains(_player.netIdentity)) {
            _peersInArenaTrigger.Add(_player.netIdentity);
        }
        
        // Only the first entry of a session rolls a slot. Later players just join
        // _peersInArenaTrigger, which the spawner uses to pick aggro targets.
        if (_arenaWasEnabled) {return;}
        
        // If previously unassigned, begin arena session.
        Init_ArenaSession();
        _arenaEnabled = _setArenaSlot != null; // No slot could be set: no session.
        _arenaWasEnabled = true;
    }

    [ServerCallback]
    private void OnTriggerExit(Collider other) {
        if (other.gameObject.scene != gameObject.scene) {return;} // If not within the same scene, don't do l shit.

        bool isPlayer = other.gameObject.GetComponent<Player>();
        if (!isPlayer) {return;} // Only acknowledge players.

        if (_creepSpawnerObject._disableSpawner) {return;} // If the spawner is disabled, don't start another session.

        Player _player = other.gameObject.GetComponent<Player>();
        if (_peersInArenaTrigger.Contains(_player.netIdentity)) {
            _peersInArenaTrigger.Remove(_player.netIdentity);
        }
    }

    /// <summary>
    /// Slots are rolled in array order and the first hit wins, so earlier slots take precedence.
    /// With two slots at 50, the first is used 50% of the time, the second 25%, and 25% rerolls.
    /// </summary>
    [ServerCallback]
    private void Init_ArenaSession() {
        _killedCreepsInWave = 0;

        // setup the creep params for the arena.
        for (int i = 0; i < _creepArenaSlots.Length; i++) {
            // Random.Range with ints excludes the maximum, so this yields 1 to 100.
            int _arenaChance = Random.Range(1, 101);
            if (_arenaChance <= _creepArenaSlots[i]._creepArenaChance) {
                _setArenaSlot = _creepArenaSlots[i];
                break;
            }
        }

        if (_setArenaSlot == null) {
            // If every chance is 0, this stops with no slot and the session is not enabled.
            if (System.Array.Exists(_creepArenaSlots, _slot => _slot._creepArenaChance > 0)) Init_ArenaSession(); // Roll again while any slot can be set.
        }
        else _creepSpawnerObject.Init_Trigger();
    }
}
