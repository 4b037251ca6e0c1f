/*
 * Tracks the map scenes that the server loads additively and moves player objects between them.
 * Scene loads run as coroutines that load a scene with its own 2D physics scene and then spawn its
 * networked objects. SendPeer_ToScene reuses a loaded copy of the target scene or loads a new one,
 * and then polls until a matching MapInstance appears in _loadedInstances. It then moves the
 * player in, applies zone effects, and uses SceneMessage to tell the client to load the new scene
 * and unload the old one. Update prunes destroyed entries from the shared list every frame.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MapInstancingManager : MonoBehaviour
{
    [Header("Maps / Instancing")]
    [Scene]
    public string _hubMap;
    /// <summary>
    /// Tags passed to MapInstance.SendPeer_ToSpawnPoint to choose where a player lands in the hub;
    /// ProfileDataSender uses the main tag for a player's first arrival after joining.
    /// </summary>
    public string _hubMainSpawnPointTag = "startPoint";
    public string _hubRespawnPointTag = "respawnPoint";

    /// <summary>
    /// Server-side registry of live map instances, walked by lookups, unloading and player
    /// transfers; several entries may share one scene path when an instance forces a fresh copy.
    /// </summary>
    public List<MapInstance> _loadedInstances = new List<MapInstance>();
    void Update() => Iterate_LoadedInstances();
    
    /// <summary>
    /// Drops entries whose MapInstance has been destroyed (Unity's null comparison), so the loops
    /// below that read _loadedScene do not touch dead objects.
    /// </summary>
    [ServerCallback]
    void Iterate_LoadedInstances()
    {
        if (!NetworkServer.active) return;

        for (int i = 0; i < _loadedInstances.Count; i++)
            if(_loadedInstances[i] == null)
            {
                print("A loaded instance is found null, so it is now removed from the list.");
                _loadedInstances.RemoveAt(i);
            }
    }
    
    
    /// <summary>
    /// Only starts the load, so the caller cannot tell when the scene is ready; SendPeer_ToScene
    /// polls for the instance instead of relying on this call.
    /// </summary>
    [ServerCallback]
    public void Init_LoadSubScene(string _sceneName)
    {
        if (!NetworkServer.active) return;
        
        StartCoroutine(Server_LoadScene(_sceneName));
    }

    [ServerCallback]
    IEnumerator Server_LoadScene(string _sceneName)
    {
        if (!NetworkServer.active) yield break;

        // Each copy gets its own 2D physics scene through LocalPhysicsMode.Physics2D, so two
        // copies of the same map simulate apart.
        yield return SceneManager.LoadSceneAsync(_sceneName, new LoadSceneParameters
        {
            loadSceneMode = LoadSceneMode.Additive,
            localPhysicsMode = LocalPhysicsMode.Physics2D
        });
        // Runs only after the load has finished, so the new scene's networked objects exist when
        // they are spawned.
        NetworkServer.SpawnObjects();
    }

    public void Init_UnloadSubScene(Scene _scene)
    {
        StartCoroutine(Server_UnloadSubScene(_scene));
    }

    public void Init_UnloadAllSubScenes()
    {
        StartCoroutine(Server_UnloadAllSubScenes());
    }
    
    IEnumerator Server_UnloadSubScene(Scene _scene)
    {
        AsyncOperation _aSync = SceneManager.UnloadSceneAsync(_scene);
        while (!_aSync.isDone) { yield return null; }
    }

    IEnumerator Server_UnloadAllSubScenes()
    {
        // Invalid scenes are skipped, and host camera colliders are removed before each unload.
        // The list is cleared only after every unload has finished.
        for (int i = 0; i < _loadedInstances.Count; i++)
        {
            if (_loadedInstances[i]._loadedScene.IsValid())
            {
                _loadedInstances[i].Destroy_HostCameraColliders();
                yield return SceneManager.UnloadSceneAsync(_loadedInstances[i]._loadedScene);
            }
        }

        _loadedInstances.Clear();
        // Frees assets that no loaded scene references any more, once all instances are gone.
        yield return Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Returns the first instance in list order whose scene path equals the given path, or null.
    /// With forced copies of one map, later copies are never returned.
    /// </summary>
    MapInstance Find_LoadedInstance(string _newScene)
    {
        for (int i = 0; i < _loadedInstances.Count; i++)
        {
            if (_loadedInstances[i]._loadedScene.path == _newScene)
            {
                return _loadedInstances[i];
            }
        }
        
        return null;
    }
    
    [ServerCallback]
    public void Init_SendPeer_ToScene(NetworkConnectionToClient _conn, string _oldScene, string _newScene, string _spawnTag)
    {
        if (!NetworkServer.active) return;
        
        StartCoroutine(SendPeer_ToScene(_conn, _oldScene, _newScene, _spawnTag));
    }

    [ServerCallback]
    public IEnumerator SendPeer_ToScene(NetworkConnectionToClient _conn, string _oldScene, string _newScene, string _spawnTag)
    {
        if (!NetworkServer.active) yield break;

        // The player stays in Loading_Game from here until the end of the coroutine, where it is
        // set to In_Game and Active.
        Player _player = _conn.identity.GetComponent<Player>();
        _player._currentGameCondition = GameCondition.Loading_Game;
        
        MapInstance _newInstance = null;
        yield return new WaitForSeconds(0.85f);
        // For the host player, the camera colliders of the instance it is leaving are removed
        // first.
        if (_player._isHostPlayer)
        {
            for (int i = 0; i < _loadedInstances.Count; i++)
            {
                if(_loadedInstances[i]._loadedScene == _player.gameObject.scene){
                    _loadedInstances[i].Destroy_HostCameraColliders();
                }    
            }
        }

        // Parks the player in the active scene while the target scene is found or loaded.
        SceneManager.MoveGameObjectToScene(_player.gameObject, SceneManager.GetActiveScene());
        // Reuses a loaded copy unless it forces a fresh one; otherwise it loads only at the last
        // index. Example: with instances [hub, dungeonA] and target dungeonB, i=0 does not match
        // and is not last, and i=1 does not match and is last, so dungeonB loads. With an empty
        // list the loop does not run and nothing loads here.
        for (int i = 0; i < _loadedInstances.Count; i++)
        {
            if (_loadedInstances[i]._loadedScene.path == _newScene)
            {
                if (_loadedInstances[i]._forceAbstractInstance)
                {
                    yield return Server_LoadScene(_newScene);
                    break;
                }
                else
                {
                    break;
                }
            }
            else
            {
                if(i >= _loadedInstances.Count - 1){
                    yield return Server_LoadScene(_newScene);
                    break;
                }
            }
        }

        yield return new WaitForSeconds(0.65f);

        // Polls every 0.25 seconds until an entry with the target path is in _loadedInstances;
        // this coroutine adds no entries itself.
        while(_newInstance == null)
        {
            _newInstance = Find_LoadedInstance(_newScene);
            yield return new WaitForSeconds(0.25f);
        }

        SceneManager.MoveGameObjectToScene(_player.gameObject, _newInstance._loadedScene);
        _player.gameObject.transform.SetAsLastSibling();
        _newInstance._peersInInstance.Add(_player.netIdentity);
        
        // Position Player player.
        _newInstance.SendPeer_ToSpawnPoint(_player.gameObject, _spawnTag);

        // Dungeon data is cleared only when leaving a dungeon for a zone that is not a dungeon; a
        // move from one dungeon to another keeps it.
        bool _wasInDungeon = (_player._playerZoneType == ZoneType.Dungeon);
        _player._playerZoneType = _newInstance._zoneType;
        if(_newInstance._zoneType != ZoneType.Dungeon && _wasInDungeon){
            _player.GetComponent<PlayerDungeoneering>().Clear_AllDungeonData();
        }

        if (_newInstance._zoneType == ZoneType.Safe)
        {
            _player.GetComponent<StatusEntity>().Replenish_All();
        }
        
        // The client is told to load the scene additively, and the server waits until the client
        // reports ready again or loses its identity.
        SceneMessage _message = new SceneMessage { sceneName = _newScene, sceneOperation = SceneOperation.LoadAdditive };
        HostConsole._current.New_LogMessage($"Sending {_conn.identity.GetComponent<Player>()._nickname} to scene {_message.sceneName}.");
        _conn.Send(_message);
        
        while (!_conn.isReady && _conn.identity != null) { yield return null; }

        yield return new WaitForSeconds(1.25f);
        if (_conn.identity == null)
        {
            print("no connection found, cancelled peer transport.");
            yield break;
        }

        if (_newInstance == null)
        {
            print("no set instance found (this is a problem), cancelled peer transport.");
            yield break;
        }
            
        print("Loaded instance on Server: " + _newInstance._mapName);
        // The instance's object state goes to this client only after the client has loaded the
        // scene.
        _newInstance.Send_ObjectSyncUpdateMessage(_conn);

        // Always message to our old instance, that we are leaving.
        if (_oldScene != string.Empty && _oldScene != _newScene)
        {
            // Reached only on a real change of scene; a first join passes an empty old scene and
            // sends no unload.
            SceneMessage _sceneMessage = new SceneMessage { sceneName = _oldScene, sceneOperation = SceneOperation.UnloadAdditive };
            _conn.Send(_sceneMessage);
            _sceneMessage = default;
        }

        _newInstance.Spawn_HostCameraColliders();

        yield return new WaitForSeconds(0.35f);
        // FieldZoneInstance spawn points.
        if (_newInstance.TryGetComponent(out FieldZoneInstance _fieldInstance))
        {
            // The first peer to arrive becomes the instance host, and the coroutine ends here,
            // before the closing condition changes. Later peers wait for _sessionBegin and then go
            // to the host origin.
            if (_fieldInstance._hostOfInstance == null)
            {
                _fieldInstance._hostOfInstance = _conn.identity;
                yield break;
            }

            while (_fieldInstance._sessionBegin == false)
            {
                yield return null;
            }
            
            _player.GetComponent<NetworkTransform>().RpcTeleport(_fieldInstance._hostOriginSpawn, Quaternion.Euler(_fieldInstance._hostOriginRotation));
            
            // Copies each podium's activated flag by index, so the RPC's bool array keeps the
            // order of _sessionPortalPodiums.
            bool[] _activePodiums = new bool[_fieldInstance._sessionPortalPodiums.Length];
            for (int i = 0; i < _fieldInstance._sessionPortalPodiums.Length; i++)
            {
                _activePodiums[i] = _fieldInstance._sessionPortalPodiums[i]._podiumActivated;
            }
            
            _fieldInstance.Rpc_SetPortalPodiumActive(_activePodiums);
            _activePodiums = null;
        }

        yield return new WaitForSeconds(0.85f);
        _player._currentGameCondition = GameCondition.In_Game;
        _player._currentPlayerCondition = PlayerCondition.Active;
    }
}
