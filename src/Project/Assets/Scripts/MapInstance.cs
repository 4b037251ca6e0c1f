/*
 * Runs one loaded copy of a scene map: the server registers it with the instance manager, gives it
 * an ID, tracks the peers inside it and unloads it once it is empty, while clients drive its
 * lighting, fog, weather and audio every frame. OnStartServer feeds Apply_InstanceData, which adds
 * the instance to the manager's list that Set_InstanceID later counts. Each Update runs the server
 * path (world time, peers, audio, weather rolls) and then the client path, which builds a
 * VisualState and passes it by reference through the visual handlers. On a host several instances
 * can be loaded at once, so most visual handlers act only for the instance holding the local
 * player, and invisible collider clones of the environment are spawned into the active scene while
 * the host player stays in this one.
 */
using Mirror;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.SceneManagement;


/*  Class Summary:
    *   This class handles the Instance Management of Scene-Based Maps.
    *   
    *Instance Management refers to the Server management of dynamic Scene Map Instances.
    *Every Server will have at least one Loaded Scene containing Peers.
    *A Map Instance can be seen as a Director for Scene Objects, 
    *   with various controls including World Time, Visuals, Hide/Show Player Names, and more.
    *
    */
public class MapInstance : NetworkBehaviour
{
    #region MAP_INSTANCE:

    [HideInInspector] public Scene _loadedScene; //cached loaded scene obj.

    /// <summary>
    /// Starts false and is set only after a fixed delay once the server loads the instance, so a
    /// freshly loaded map is not unloaded before any peer arrives; cleared again after an unload
    /// request so the request is made once.
    /// </summary>
    [HideInInspector] public bool _availableToUnload = false;

    /// <summary>
    /// Searched in list order by SendPeer_ToSpawnPoint; the first point whose tag matches wins.
    /// </summary>
    public List<SpawnPoint> _instanceSpawnPoints;

    FieldZoneInstance _fieldZoneInstance = null;

    [Header("Scene Map Info")]
    public string _mapName = "New Map";
    public ZoneType _zoneType = ZoneType.Explorable;

    /// <summary>
    /// Pruned every server frame: entries that were destroyed or whose object has left this scene
    /// are removed, and an empty list lets the instance unload.
    /// </summary>
    public List<NetworkIdentity> _peersInInstance = new List<NetworkIdentity>(); //tracks Peer GameObjs located inside this loaded Instance.
    [SyncVar]
    public WorldTime _instanceWorldTime;
    [SyncVar]
    public bool _isWeatherEnabled = false;

    [Header("Abstract Instance / Instance ID")]
    public int _instanceID; //internal id for loaded instances of the same map.
    public bool _isHubMap = false;
    public bool _forceAbstractInstance = false; //for overworld maps that is always the sole instance.
    public bool _unloadMapIfEmpty = true; //maps that are force abstract should NOT be unloaded when empty.

    [Header("Instance Quest")]
    [SerializeField] ScriptableQuest _scriptableQuest = null;
    [SyncVar(hook = nameof(OnQuestNameChange))]
    public string _questName;

    [Header("Environmental Objects")]
    public GameObject _environmentGroup;
    /// <summary>
    /// Filled by Spawn_HostCameraColliders and emptied by Handle_CheckHostCameraColliders;
    /// Destroy_HostCameraColliders only destroys the objects and leaves the list as it is.
    /// </summary>
    List<GameObject> _environmentHostColliders = new List<GameObject>(); //stores List of cloned object colliders for host camera.

    /// <summary>
    /// Order must match on server and client, because sync messages carry positions by index only.
    /// </summary>
    List<Transform> _environmentMovingObjects = new List<Transform>();

    [Header("Instance Minimap")]
    [SerializeField] Camera _instanceMinimapCam = null;

    [Header("Map Visuals")]
    [SerializeField] Camera _skyboxCamera = null;
    [SerializeField] CameraFogDensity _skyboxCamFogParams = null;

    [SerializeField] Light _directionalLightObj = null;

    [Space]
    [SerializeField] MapInstanceVisuals _mapVisuals = null;

    /// <summary>
    /// Captured in Start from the scene's light and used as the day rotation target, since night
    /// overwrites the light's rotation.
    /// </summary>
    private Vector3 _originDirectionalLightRotation = Vector3.zero;

    Renderer[] _environmentRenders;
    Light[] _environmentLights;
    Terrain _terrainData;
    public TerrainCollider _terrainCollider;

    /// <summary>
    /// Seconds gathered toward the next weather roll; reset to zero each time a roll happens.
    /// </summary>
    float _currentWeatherIntervalBuffer = 0;

    [Header("Map Audio")]
    [SerializeField] AudioSource _weatherASrc = null;
    AudioSource[] _cachedAudioSources;
    AudioReverbZone[] _cachedAudioReverbZones;
    #endregion


    #region Instance Common Methods:

    //Syncs Instance Quest Name on Clients. Instance Quest Name is unique and changes based on how many people are currently in the map.
    void OnQuestNameChange(string _oldString, string _newString)
    {
        // An empty name or a forced abstract map leaves the ID unchanged; Set_InstanceID itself
        // does nothing unless the server is active.
        if (_newString == string.Empty || _forceAbstractInstance == true) return;
        Set_InstanceID();
    }

    void Awake()
    {
        _fieldZoneInstance = GetComponent<FieldZoneInstance>();

        // Field zone instances turn off their own minimap camera.
        if (_fieldZoneInstance != null && _instanceMinimapCam != null)
            _instanceMinimapCam.gameObject.SetActive(false);
    }

    void Start()
    {
        // Moving objects must be collected before any sync message can be sent or applied.
        Allocate_MovingObjects();
        Allocate_AudioSources();

        // The zone title only appears for the client whose local player is already in this
        // instance's scene.
        if (Player._mainPlayer != null && Player._mainPlayer.gameObject.scene == this.gameObject.scene)
        {
            InGameUI._current.ZoneTitlePrompt(this._mapName, this._zoneType);
        }

        if (_directionalLightObj != null)
        {
            _originDirectionalLightRotation = _directionalLightObj.transform.rotation.eulerAngles;
        }

        //Resets Physics BounceThreshold.
        Physics.bounceThreshold = 1f;
        Physics.bounceThreshold = 0f;
    }

    void Allocate_MovingObjects()
    {
        // Only objects under the environment group that carry a Collider are considered.
        Collider[] _envObjListColl = _environmentGroup.GetComponentsInChildren<Collider>();

        for (int i = 0; i < _envObjListColl.Length; i++)
        {
            // Both checks run separately, so an object with both RotateObject and LerpPosition is
            // listed twice; sender and receiver build the list the same way, so indices still line
            // up.
            if (_envObjListColl[i].gameObject.GetComponent<RotateObject>() != null)
                _environmentMovingObjects.Add(_envObjListColl[i].gameObject.transform);
            if (_envObjListColl[i].gameObject.GetComponent<LerpPosition>() != null)
                _environmentMovingObjects.Add(_envObjListColl[i].gameObject.transform);

        }
    }

    void Allocate_AudioSources()
    {
        // Cached once so Handle_Audio can mute or unmute them each frame without searching again.
        _cachedAudioSources = _environmentGroup.GetComponentsInChildren<AudioSource>();
        _cachedAudioReverbZones = _environmentGroup.GetComponentsInChildren<AudioReverbZone>();
    }

    public override void OnStartClient()
    {
        base.OnStartClient();
        // ReplaceHandler keeps one handler per message type, so the handler registered by the
        // instance that started most recently is the one that receives the message.
        NetworkClient.ReplaceHandler<MoveObjectUpdateMessage>(OnObjectSyncUpdate);
    }

    public override void OnStartServer()
    {
        base.OnStartServer();
        Apply_InstanceData();
    }

    [ServerCallback]
    void Apply_InstanceData()
    {
        if (!NetworkServer.active) { return; }
        AtlyssNetworkManager _nManager = AtlyssNetworkManager._current;

        HostConsole._current.Create_InstanceListEntry(this.netIdentity);

        HostConsole._current.New_LogMessage(string.Format("Instance {0} [ID: {1}] loaded.", _mapName, _instanceID));
        // Cached here because Handle_PeersInInstance compares each peer's scene against it and
        // Set_InstanceID reads it from every loaded instance.
        this._loadedScene = gameObject.scene;
        // Must be added before Set_InstanceID runs, since ID assignment counts entries in this
        // list.
        _nManager._mapInstanceManager._loadedInstances.Add(this);

        if (_isHubMap == true)
            GameManager._current._loadedHubScene = this;

        if (_forceAbstractInstance == true) Set_InstanceID();

        // The 10.35 second delay gives peers time to be moved into the new scene before the empty
        // check in Handle_PeersInInstance can trigger an unload.
        if (_unloadMapIfEmpty)
            Invoke(nameof(Enable_UnloadAvailability), 10.35f);

        // Random.Range with int bounds excludes the upper bound, so this yields 0 or 1, a 50%
        // chance to start with weather when a particle system exists.
        int _weatherCheckRNG = UnityEngine.Random.Range(0, 2);

        if (_mapVisuals._weatherParticleSystem != null && _weatherCheckRNG == 1)
            _isWeatherEnabled = true;

        // Cached so that on a host, instances the player is not in can switch off their lights and
        // renderers.
        _environmentLights = _environmentGroup.GetComponentsInChildren<Light>();
        _environmentRenders = _environmentGroup.GetComponentsInChildren<Renderer>();
    }

    /// <summary>
    /// Sends one connection a snapshot of every moving object's world position and Euler angles, so
    /// a joining client can line up rotating or lerping objects with the server.
    /// </summary>
    public void Send_ObjectSyncUpdateMessage(NetworkConnectionToClient _conn)
    {
        if (_conn == null) return;
        if (_environmentMovingObjects.Count <= 0) return;

        Vector3[] _movingObjects_positions = new Vector3[_environmentMovingObjects.Count];
        Vector3[] _movingObjects_eulerAngles = new Vector3[_environmentMovingObjects.Count];

        if (_movingObjects_positions.Length == 0) return;
        if (_movingObjects_eulerAngles.Length == 0) return;

        for (int i = 0; i < _movingObjects_positions.Length; i++)
        {
            _movingObjects_positions[i] = _environmentMovingObjects[i].position;
        }
        for (int i = 0; i < _movingObjects_eulerAngles.Length; i++)
        {
            _movingObjects_eulerAngles[i] = _environmentMovingObjects[i].eulerAngles;
        }

        MoveObjectUpdateMessage _syncUpdateMessage = new MoveObjectUpdateMessage
        {
            _positions = _movingObjects_positions,
            _rotations = _movingObjects_eulerAngles
        };

        _conn.Send(_syncUpdateMessage);
    }

    void OnObjectSyncUpdate(MoveObjectUpdateMessage _message)
    {
        // Arrays are read by the local list's index, so the message must hold at least as many
        // entries as _environmentMovingObjects, in the same order.
        if (_message._positions.Length == 0) return;

        // A host already holds the server's objects, so applying its own snapshot is skipped.
        if (isServer && isClient) return;

        for (int i = 0; i < _environmentMovingObjects.Count; i++)
        {
            _environmentMovingObjects[i].SetPositionAndRotation(_message._positions[i], Quaternion.Euler(_message._rotations[i]));
        }
    }

    void Update()
    {
        Handle_InstanceRuntime();
        Handle_VisualSettings();
    }

    void Enable_UnloadAvailability() => _availableToUnload = true;

    [ServerCallback]
    public void SendPeer_ToSpawnPoint(GameObject _peerObject, string _spawnTag)
    {
        if (!NetworkServer.active) { return; }
        // A null or empty tag means no teleport is requested.
        if (string.IsNullOrEmpty(_spawnTag)) return;

        bool _isFieldZone = _fieldZoneInstance != null;

        // The peer object is expected to carry a NetworkTransform; the teleport goes out as an RPC
        // on it.
        NetworkTransform _playerTransform = _peerObject.GetComponent<NetworkTransform>();
        Transform _peerSpawnTransform = null;

        // Field zones leave the peer where it is and skip the spawn point lookup.
        if (_isFieldZone) return;

        for (int i = 0; i < _instanceSpawnPoints.Count; i++)
        {
            if (_instanceSpawnPoints[i]._spawnPointTag == _spawnTag)
            {
                _peerSpawnTransform = _instanceSpawnPoints[i].transform;
                break;
            }
        }
        if (_peerSpawnTransform == null)
        {
            Debug.LogError("No spawn point with Tag " + _spawnTag + " found in the Map Instance Array.");
            return;
        }
        // Reached only when a matching spawn point was found.
        _playerTransform.RpcTeleport(_peerSpawnTransform.position, _peerSpawnTransform.rotation);
    }

    [ServerCallback]
    void Set_InstanceID()
    {
        if (!NetworkServer.active) { return; }
        AtlyssNetworkManager _nManager = AtlyssNetworkManager._current;
        int _internalAssignID = 0;

        // Example: two other instances of the same scene path already loaded gives this one ID 2;
        // instances of different maps are not counted.
        for (int i = 0; i < _nManager._mapInstanceManager._loadedInstances.Count; i++)
        {
            if (_nManager._mapInstanceManager._loadedInstances[i] == this) continue;

            if ((_nManager._mapInstanceManager._loadedInstances[i]._loadedScene.path == this.gameObject.scene.path))
                _internalAssignID++;
        }
        _instanceID = _internalAssignID;
    }

    #endregion

    #region Common Multiplayer Methods:

    [ServerCallback]
    void Handle_InstanceRuntime()
    {
        if (!NetworkServer.active) { return; }
        // Handlers below run on the server only; world time is re-copied every frame so a change
        // in the global cycle reaches every instance.
        _instanceWorldTime = GameWorldManager._current._worldTime; //!!makeshift DNC-cycle transition!!//

        Handle_PeersInInstance();
        Handle_Audio();
        Handle_PeriodicWeather();
    }

    void Handle_PeersInInstance()
    {
        for (int i = 0; i < _peersInInstance.Count; i++)
        {
            if (_peersInInstance[i] == null)
            {
                // RemoveAt with i-- keeps the loop from skipping the element that shifts into the
                // removed slot.
                _peersInInstance.RemoveAt(i--);
                continue;
            }

            if (_peersInInstance[i].gameObject.scene != _loadedScene)
            {
                _peersInInstance.RemoveAt(i--);
                continue;
            }
            // Re-pointed every frame so each remaining player refers to the instance it is in now.
            _peersInInstance[i].GetComponent<Player>()._playerMapInstance = this;
        }
        if (_peersInInstance.Count > 0) return;
        if (!_availableToUnload) return;
        // Collider clones live in the active scene, not in this instance's scene, so they are
        // destroyed before the scene is unloaded.
        Destroy_HostCameraColliders();
        HostConsole._current.New_LogMessage(string.Format("{0} [ID: {1}] is empty. Unloading instance.", _mapName, _instanceID));
        AtlyssNetworkManager _nManager = AtlyssNetworkManager._current;
        _nManager._mapInstanceManager.Init_UnloadSubScene(_loadedScene);
        // Cleared so this instance asks the manager to unload only once.
        _availableToUnload = false;


    }

    // Instance Audio Handler
    void Handle_Audio()
    {
        // Only a host, which is both server and client, goes on.
        if (!isClient || !isServer) { return; }
        if (_cachedAudioSources.Length == 0) return;
        if (Player._mainPlayer == null) return;

        for (int i = 0; i < _cachedAudioSources.Length; i++)
        {
            if (_cachedAudioSources[i] != null)
            {
                // Sources in an instance the local player is not in are muted, so only the current
                // map's audio is heard.
                _cachedAudioSources[i].mute = Player._mainPlayer.gameObject.scene != this.gameObject.scene;
            }
        }

        for (int i = 0; i < _cachedAudioReverbZones.Length; i++)
        {
            _cachedAudioReverbZones[i].enabled = Player._mainPlayer.gameObject.scene == this.gameObject.scene;
        }
    }

    void Handle_PeriodicWeather()
    {
        if (_mapVisuals._weatherParticleSystem == null) return;
        // A chance of zero or less disables periodic weather changes altogether.
        if (_mapVisuals._chanceForWeather <= 0) return;

        // Example: with an interval of 60, about 60 seconds of frames add up before one roll, then
        // the counter restarts at 0.
        if (_currentWeatherIntervalBuffer < _mapVisuals._weatherIntervalBuffer) _currentWeatherIntervalBuffer += Time.deltaTime;
        else
        {
            _currentWeatherIntervalBuffer = 0;
            Update_PeriodicWeather();
        }
    }

    void Update_PeriodicWeather()
    {
        // The roll is 0 to 99; a chance of 30 passes on rolls 0 through 30, so 31 of 100 outcomes
        // flip the weather.
        int _percent = UnityEngine.Random.Range(0, 100);
        if (_percent > _mapVisuals._chanceForWeather) return;
        // The roll toggles the state, so a passing roll can also end weather that was running.
        _isWeatherEnabled = !_isWeatherEnabled;
    }

    void Handle_InstanceDirectionalLightWeather(ref VisualState _visState)
    {
        // A pure client holds only its own map, so this instance always becomes the UI's current
        // one.
        if (!_visState._isHost)
        {
            InGameUI._current._setInstance = this;
        }
        else
        {
            // On a host only the instance holding the local player claims the UI; the others
            // switch off their sky camera, lights, renderers and terrain drawing below.
            if (_visState._hostInScene == true)
            {
                InGameUI._current._setInstance = this;
            }

            _skyboxCamera.enabled = _visState._hostInScene;

            foreach (Light _light in _environmentLights)
                _light.enabled = _visState._hostInScene;
            for (int i = 0; i < _environmentRenders.Length; i++)
                _environmentRenders[i].enabled = _visState._hostInScene;


            // Terrain is looked up lazily from the collider's object on first need and kept
            // afterwards.
            if (_terrainData == null && _terrainCollider)
                _terrainData = _terrainCollider.GetComponent<Terrain>();

            if (_terrainData != null)
            {
                _terrainData.drawHeightmap = _visState._hostInScene;
                _terrainData.drawTreesAndFoliage = _visState._hostInScene;
            }
        }
    }

    void Skybox_ApplyDay(ref VisualState _visState)
    {
        _skyboxCamera.backgroundColor = _mapVisuals._skySolidColor;
        // Day restores the rotation captured in Start.
        _directionalLightObj.transform.rotation = Quaternion.Euler(_originDirectionalLightRotation);
        _directionalLightObj.color = _mapVisuals._directionalLightColor;

        RenderSettings.fogColor = _mapVisuals._skySolidColor;
        RenderSettings.ambientSkyColor = _mapVisuals._ambientColor;
    }

    void Skybox_ApplyNight(ref VisualState _visState)
    {
        _skyboxCamera.backgroundColor = _mapVisuals._skySolidNightColor;
        _directionalLightObj.transform.rotation = Quaternion.Euler(_mapVisuals._directionalLightNightRotation);
        _directionalLightObj.color = _mapVisuals._directionalLightNightColor;

        RenderSettings.fogColor = _mapVisuals._skySolidNightColor;
        RenderSettings.ambientSkyColor = _mapVisuals._ambientNightColor;
    }

    void Handle_DayNighCycle(ref VisualState _visState)
    {
        // RenderSettings are global, so on a host only the instance holding the player may write
        // them.
        if (!_visState._hostInScene && _visState._isHost)
            return;

        if (_mapVisuals._isInteriorInstance)
        {
            Skybox_ApplyDay(ref _visState);
        }
        else
        {
            // While the load buffer flag is set the day or night look is applied at once instead
            // of blended.
            if (LoadSceneManager._current._loadInteractionBuffer)
            {
                switch (_instanceWorldTime)
                {
                    case WorldTime.DAY:
                        Skybox_ApplyDay(ref _visState);
                        break;
                    case WorldTime.NIGHT:
                        Skybox_ApplyNight(ref _visState);
                        break;
                }
                // Weather audio also jumps straight to its full volume of 0.45.
                if (_isWeatherEnabled)
                    _weatherASrc.volume = 0.45f;
            }
            else
            {
                switch (_instanceWorldTime)
                {
                    case WorldTime.DAY:
                        // Each frame closes part of the gap; with smoothing 2 and a 0.016 second
                        // frame the factor is 0.032, about 3% of the remaining difference per
                        // frame.
                        _skyboxCamera.backgroundColor = Color.Lerp(_skyboxCamera.backgroundColor, _mapVisuals._skySolidColor, _visState._dayNightCycleSmooth * Time.deltaTime);
                        _directionalLightObj.transform.rotation = Quaternion.Lerp(_directionalLightObj.transform.rotation, Quaternion.Euler(_originDirectionalLightRotation), _visState._dayNightCycleSmooth * Time.deltaTime);
                        _directionalLightObj.color = Color.Lerp(_directionalLightObj.color, _mapVisuals._directionalLightColor, _visState._dayNightCycleSmooth * Time.deltaTime);

                        RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, _mapVisuals._skySolidColor, _visState._dayNightCycleSmooth * Time.deltaTime);

                        RenderSettings.ambientSkyColor = Color.Lerp(RenderSettings.ambientSkyColor, _mapVisuals._ambientColor, _visState._dayNightCycleSmooth * Time.deltaTime);
                        break;
                    case WorldTime.NIGHT:
                        _skyboxCamera.backgroundColor = Color.Lerp(_skyboxCamera.backgroundColor, _mapVisuals._skySolidNightColor, _visState._dayNightCycleSmooth * Time.deltaTime);
                        _directionalLightObj.transform.rotation = Quaternion.Lerp(_directionalLightObj.transform.rotation, Quaternion.Euler(_mapVisuals._directionalLightNightRotation), _visState._dayNightCycleSmooth * Time.deltaTime);
                        _directionalLightObj.color = Color.Lerp(_directionalLightObj.color, _mapVisuals._directionalLightNightColor, _visState._dayNightCycleSmooth * Time.deltaTime);

                        RenderSettings.fogColor = Color.Lerp(RenderSettings.fogColor, _mapVisuals._skySolidNightColor, _visState._dayNightCycleSmooth * Time.deltaTime);

                        RenderSettings.ambientSkyColor = Color.Lerp(RenderSettings.ambientSkyColor, _mapVisuals._ambientNightColor, _visState._dayNightCycleSmooth * Time.deltaTime);
                        break;
                    // WorldTime values other than DAY and NIGHT leave the visuals as they are.
                    default: break;
                }
            }
        }
    }

    void Handle_ApplyFog(ref VisualState _visState)
    {
        // Maps with fog disabled leave the current fog settings untouched.
        if (!_mapVisuals._enableFog) return;
        if (!_visState._hostInScene && _visState._isHost) return;


        RenderSettings.fog = true;
        RenderSettings.fogMode = _mapVisuals._fogMode;
        RenderSettings.fogDensity = _mapVisuals._skybox_fogDensity;
        // The sky camera's fog density is set separately from the scene-wide fog density.
        if (_skyboxCamFogParams != null)
            _skyboxCamFogParams.fogDensity = _mapVisuals._mainCam_fogDensity;
    }

    void Handle_ApplyAmbience(ref VisualState _visState)
    {
        if (!_visState._hostInScene && _visState._isHost) return;

        RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
    }

    void Handle_WeatherParticles(ref VisualState _visState)
    {
        if (_mapVisuals._weatherParticleSystem == null) return;

        if (!_visState._hostInScene && _visState._isHost) return;

        if (_isWeatherEnabled)
        {
            // The particle system follows the local player on the horizontal plane while its
            // height is fixed at 320.5.
            Vector3 _playerObjPos = Player._mainPlayer.gameObject.transform.position;
            _playerObjPos.y = 320.5f;

            if (!_mapVisuals._weatherParticleSystem.isEmitting)
                _mapVisuals._weatherParticleSystem.Play();

            _mapVisuals._weatherParticleSystem.gameObject.transform.position = _playerObjPos;
            // Fades in slowly toward 0.45 and, below, fades out toward 0 at four times that rate.
            _weatherASrc.volume = Mathf.Lerp(_weatherASrc.volume, 0.45f, 0.075f * Time.deltaTime);
        }
        else
        {
            _mapVisuals._weatherParticleSystem.Stop();
            _weatherASrc.volume = Mathf.Lerp(_weatherASrc.volume, 0f, 0.3f * Time.deltaTime);
        }
    }

    // Server method that checks if the host is in the scene. Creates clones of the Instance Objects and disables their mesh renders.
    [ServerCallback]
    public void Handle_CheckHostCameraColliders()
    {
        if (!NetworkServer.active) { return; }
        if (Player._mainPlayer == null) { return; }
        if (!Player._mainPlayer._isHostPlayer) return;
        // Clones exist only while the host player stays in this scene; an empty list is the signal
        // to spawn them.
        if (Player._mainPlayer.gameObject.scene == this.gameObject.scene)
        {
            if (_environmentHostColliders.Count <= 0)
            {
                Spawn_HostCameraColliders();
            }
        }
        else
        {
            if (_environmentHostColliders.Count > 0)
            {
                Destroy_HostCameraColliders();
                // The list is cleared here so the next visit to this scene spawns new clones.
                _environmentHostColliders.Clear();
            }
        }
    }
    [ServerCallback]
    public void Spawn_HostCameraColliders()
    {
        if (!NetworkServer.active) { return; }
        if (Player._mainPlayer == null) { return; }
        if (Player._mainPlayer.gameObject.scene != this.gameObject.scene) return;
        Collider[] _envObjListColl = _environmentGroup.GetComponentsInChildren<Collider>();

        for (int i = 0; i < _envObjListColl.Length; i++)
        {
            // Water colliders are not cloned.
            if (_envObjListColl[i].gameObject.layer == LayerMask.NameToLayer("Water"))
                continue;
            GameObject _hostCollObject = null;
            // Box and sphere colliders get a new empty object with a matching collider; trigger
            // colliders are skipped.
            if (_envObjListColl[i].gameObject.TryGetComponent<BoxCollider>(out BoxCollider _boxCollider))
            {
                if (_boxCollider.isTrigger == false)
                {
                    _hostCollObject = new GameObject(string.Format("_hostCameraCollider_{0}", i));
                    BoxCollider _cloneBoxColl = _hostCollObject.AddComponent<BoxCollider>();
                    _cloneBoxColl.center = _boxCollider.center;
                    _cloneBoxColl.size = _boxCollider.size;
                }
            }
            if (_envObjListColl[i].gameObject.TryGetComponent<MeshCollider>(out MeshCollider _meshCollider))
            {
                if (_meshCollider.isTrigger == false)
                {
                    // Mesh colliders clone the whole object and then hide its MeshRenderer so the
                    // copy is invisible.
                    _hostCollObject = Instantiate(_envObjListColl[i].gameObject);
                    if (_hostCollObject.TryGetComponent(out MeshRenderer _meshRenderer)) _meshRenderer.enabled = false;
                    MeshCollider _cloneMeshColl = _hostCollObject.AddComponent<MeshCollider>();
                    _cloneMeshColl = _meshCollider;
                }
            }
            if (_envObjListColl[i].gameObject.TryGetComponent<SphereCollider>(out SphereCollider _sphereCollider))
            {
                if (_sphereCollider.isTrigger == false)
                {
                    _hostCollObject = new GameObject(string.Format("_hostCameraCollider_{0}", i));
                    SphereCollider _cloneSphereColl = _hostCollObject.AddComponent<SphereCollider>();
                    _cloneSphereColl.center = _sphereCollider.center;
                    _cloneSphereColl.radius = _sphereCollider.radius;
                }
            }
            if (_hostCollObject != null)
            {
                // Copies the source's world position, rotation and local scale.
                _hostCollObject.transform.SetPositionAndRotation(_envObjListColl[i].gameObject.transform.position, _envObjListColl[i].gameObject.transform.rotation);
                _hostCollObject.transform.localScale = _envObjListColl[i].gameObject.transform.localScale;

                // Objects that move get a ParentConstraint with full weight so the clone keeps
                // following its source; the clone is moved into this scene while the constraint is
                // added and then back to the active scene.
                if (_envObjListColl[i].gameObject.GetComponent<RotateObject>() != null || _envObjListColl[i].gameObject.GetComponent<LerpPosition>() != null)
                {              
                    SceneManager.MoveGameObjectToScene(_hostCollObject, this.gameObject.scene);
                    ParentConstraint _parentConstraint = _hostCollObject.AddComponent<ParentConstraint>();
                    ConstraintSource _constrainSrc = new ConstraintSource();
                    _constrainSrc.sourceTransform = _envObjListColl[i].gameObject.transform;
                    _constrainSrc.weight = 1;
                    _parentConstraint.AddSource(_constrainSrc);
                    _parentConstraint.constraintActive = true;
                    SceneManager.MoveGameObjectToScene(_hostCollObject, SceneManager.GetActiveScene());
                }
                // Every clone, terrain included, is placed on the Ground layer.
                _hostCollObject.layer = LayerMask.NameToLayer("Ground");
                _environmentHostColliders.Add(_hostCollObject);
            }
        }
        if (_terrainCollider != null)
        {
            GameObject _cloneTerrainObj = null;
            // The terrain clone shares the original terrainData and copies only its position.
            _cloneTerrainObj = new GameObject("_hostCameraCollider_terrain");
            TerrainCollider _cloneTerrainColl = _cloneTerrainObj.AddComponent<TerrainCollider>();
            _cloneTerrainColl.terrainData = _terrainCollider.terrainData;
            SceneManager.MoveGameObjectToScene(_cloneTerrainObj, SceneManager.GetActiveScene());
            _cloneTerrainObj.layer = LayerMask.NameToLayer("Ground");
            _cloneTerrainObj.transform.position = _terrainCollider.gameObject.transform.position;
            _environmentHostColliders.Add(_cloneTerrainObj);
        }
    }
    [ServerCallback]
    public void Destroy_HostCameraColliders()
    {
        if (!NetworkServer.active) { return; }
        // Nothing to do when no clones were spawned.
        if (_environmentHostColliders.Count <= 0)
        {
            return;
        }
        for (int i = 0; i < _environmentHostColliders.Count; i++)
        {
            Destroy(_environmentHostColliders[i]);
        }
    }
    /// <summary>
    /// Built fresh each frame in Handle_VisualSettings and passed by reference to each visual
    /// handler.
    /// </summary>
    private struct VisualState
    {
        public bool _isHost;
        public MapInstance _mapInstance;

        public bool _hostInScene;

        /// <summary>
        /// Blend speed copied from GameWorldManager; multiplied by deltaTime to form each lerp
        /// factor.
        /// </summary>
        public float _dayNightCycleSmooth;
    }
    [ClientCallback]
    void Handle_VisualSettings()
    {
        if (!NetworkClient.active) { return; }

        VisualState _visState = new VisualState();
        _visState._mapInstance = this;
        // Each guard leaves the visuals unchanged for this frame until the world, camera and local
        // player exist.
        if (GameWorldManager._current == null) return;
        if (CameraFunction._current == null) return; //Local Camera isn't ready
        if (Player._mainPlayer == null) return; // Local character hasn't spawned yet

        _visState._dayNightCycleSmooth = GameWorldManager._current._dayNightCycleSmooth;
        _visState._isHost = isServer && isClient;
        // A pure client always has false here, so the host-only early returns in the handlers
        // never stop it.
        _visState._hostInScene = _visState._isHost && Player._mainPlayer.gameObject.scene == this.gameObject.scene;

        // Order: UI, light and renderer toggles first, then sky and day or night, fog, ambience
        // and weather.
        Handle_InstanceDirectionalLightWeather(ref _visState);
        Handle_DayNighCycle(ref _visState);
        Handle_ApplyFog(ref _visState);
        Handle_ApplyAmbience(ref _visState);
        Handle_WeatherParticles(ref _visState);
    }

    private void OnDrawGizmos()
    {
        // Editor-only icon drawn 1.5 units above the instance's position.
        Gizmos.DrawIcon(transform.position + Vector3.up * 1.5f, "_mapInstanceIco", false);
    }

    #endregion
}
