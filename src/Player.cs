/*
 * A networked player built on Mirror. Per-player state lives in SyncVars that the server writes.
 * Hook methods react on each client when those values change, driving the load screen, the hurt
 * tint, PvP messages and the death animation. Every frame, Update runs the buffering and
 * low-health checks, then client-side UI and chat detection with the C-key PvP toggle, then
 * server-only upkeep that counts down hurt and invulnerability timers and forces PvE in safe zones
 * or on death. Clients reach the server through Commands for latency, PvP flags and scene
 * transport, and the server moves players between map scenes through the map instancing manager.
 */
using UnityEngine;
using Mirror;

public class Player : NetworkBehaviour {

    /// <summary>
    /// Set in OnStartAuthority to the instance this client owns; Handle_PvPIcon allows it to still
    /// be null.
    /// </summary>
    public static Player _mainPlayer;
    [SerializeField] private KeyCode _debugMapKey = KeyCode.F8;

    [Header("Player General Params")]
    [SyncVar] public string _nickname = "null";
    /// <summary>
    /// Round-trip time in milliseconds, reported by the owning client every 1.5 seconds; the host's
    /// own player writes 0 directly instead of sending a Command.
    /// </summary>
    [SyncVar] public int _latency = 0;

    // [[ SELF REFERENCES ]]
    private PlayerMove _pMove;
    private PlayerStats _pStats;
    private PlayerCombat _pCombat;
    private PlayerVisual _pVisual;
    private PlayerSound _pSound;

    private StatusEntity _statusEntity;

    [SyncVar(hook = nameof(OnGameConditionChange))] public GameCondition _currentGameCondition = GameCondition.Loading_Game;
    [SyncVar(hook = nameof(OnPlayerConditionChange))] public PlayerCondition _currentPlayerCondition = PlayerCondition.Connecting;
    [SyncVar(hook = nameof(OnVersusConditionChange))] public VersusCondition _currentVersusCondition = VersusCondition.Pve;

    [SerializeField] private SpriteRenderer _pvpIcon = null;
    [SerializeField] private float _maxPvpToggleBuffer = 1.5f;
    /// <summary>
    /// PvP toggle cooldown in seconds. It only counts down while the local player is not in UI or
    /// chat, so time spent in a menu does not use up the cooldown.
    /// </summary>
    private float _pvpToggleBuffer = 0f;

    [SyncVar] public MapInstance _playerMapInstance = null;
    [SyncVar] public ZoneType _playerZoneType = ZoneType.Safe;
    /// <summary>
    /// Set by the server on death and cleared after every server transport; Cmd_SceneTransport
    /// accepts a hub respawn request only while it is true.
    /// </summary>
    [HideInInspector] public bool _allowedToSceneTransport = false; // This is for pass through on-death.

    [SyncVar] public PlayerAction _currentPlayerAction = PlayerAction.Idle;

    [SyncVar] public bool _isHostPlayer = false;
    [SyncVar(hook = nameof(OnPlayerIFrame))] public bool _inIFrame = false;

    [Header("Local Conditions")]
    [Tooltip("This is set to true when the player is loading into a map or connecting to the server.")]
    public bool _bufferingStatus = false;

    [Tooltip("This is set to true when the player is looking in the Tab menu or on the general game menu.")]
    public bool _inUI = false;

    [Tooltip("This is set to true when the player is currently in the chat input field box.")]
    public bool _inChat = false;

    [Header("Player Hurt Buffer")]
    [SyncVar(hook = nameof(OnPlayerHurt))] public bool _isHurt = false;
    /// <summary>
    /// Seconds of hurt state left. The server derives _isHurt from it each frame, so setting it
    /// above zero anywhere on the server triggers OnPlayerHurt on the clients.
    /// </summary>
    public float _currentHurtBuffer = 0f;

    private float _currentIFrameBuffer = 0f;
    /// <summary>
    /// On true it tints red and turns off shader refresh so the tint holds; on false it turns
    /// refresh back on so the tint can fade.
    /// </summary>
    private void OnPlayerHurt(bool oldBool, bool newBool) {
        if (newBool) {
            _pVisual._raceModelRenderMod.Tint_Shader(Color.red);
            _pVisual._raceModelRenderMod._RefreshShader = false;
            _pVisual._hurtCloudEffect.Play();
            _pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.Hurt, 0f);
        }
        else {
            _pVisual._raceModelRenderMod.Enable_RefreshShader();
            _pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.Hurt, 2.25f);
        }
    }
    private void OnPlayerIFrame(bool _oldBool, bool _newBool) {
        if (_newBool) {
            // Returns before shining the shader when there is no race model yet, for example while
            // the player is still loading.
            if (!_pVisual._playerRaceModel) { return; }

            _pVisual._raceModelRenderMod.Shine_Shader(1f);
            _pVisual._raceModelRenderMod.Enable_RefreshShader();
        }
    }
    /// <summary>
    /// Only the owning client toggles the load screen and may auto-flag PvP on entering a non-safe
    /// map outside solo mode; every client hides the model while it loads.
    /// </summary>
    private void OnGameConditionChange(GameCondition oldCondition, GameCondition newCondition) {

        if (isLocalPlayer) {
            switch (newCondition) {
                case GameCondition.Loading_Game:
                    LoadSceneManager._current.Init_LoadScreen(); break;
                case GameCondition.In_Game:
                    SettingsManager._current.Set_TextureFilterToggle();
                    LoadSceneManager._current.Disable_LoadScreen();

                    CameraFunction._current.unlockedCamera = false;
                    _pMove.Set_MovementAction(MovementAction.Idle);

                    // Enable Networked Flag_PvP On Enter.
                    if (SettingsManager._current._networkFlagPvPOnMapEnter.isOn && isLocalPlayer) {

                        if(_playerZoneType != ZoneType.Safe && ! AtlyssNetworkManager._current._inSoloMode) {
                            Cmd_FlagPvp(true);
                        }
                    }
                    break;
            }
        }

        switch (newCondition) {
            case GameCondition.Loading_Game:
                _pVisual.RenderPlayerModel(false);

                break;
        }
    }
    private void OnPlayerConditionChange(PlayerCondition oldCondition, PlayerCondition newCondition) {

        // Dead runs Player_OnDeath on each peer that gets the hook; Active cross-fades layer 8 to
        // "Empty", clearing the PreDeath animation that Player_OnDeath put on that layer.
        if (newCondition == PlayerCondition.Dead) {
            Player_OnDeath();
        }
        if (newCondition == PlayerCondition.Active) {
            _pVisual.Local_CrossFadeAnim("Empty", 0f, 8);
        }
    }

    private void OnVersusConditionChange(VersusCondition oldCondition, VersusCondition newCondition) {

        switch (newCondition) {
            case VersusCondition.Pve:
                GetComponent<ChatBehaviour>().Init_GameLogicMessage("Unflagged for PvP.");
                _pSound._aSrcGeneral.PlayOneShot(_pSound._pvpOffSound, 0.35f);
            break;
            case VersusCondition.Pvp:
                GetComponent<ChatBehaviour>().Init_GameLogicMessage("Flagged for PvP.");
                _pSound._aSrcGeneral.PlayOneShot(_pSound._pvpFlagSound, 0.35f);
            break;
        }
    }
    /// <summary>
    /// The hooks and Update use these cached components, so all of them must sit on this same
    /// GameObject.
    /// </summary>
    private void Awake() {
        _pMove = GetComponent<PlayerMove>();
        _pStats = GetComponent<PlayerStats>();
        _pCombat = GetComponent<PlayerCombat>();
        _pVisual = GetComponent<PlayerVisual>();
        _pSound = GetComponent<PlayerSound>();

        _statusEntity = GetComponent<StatusEntity>();
    }
    private void Start() {
        // Runs for every instance, but Cache_Latency returns at once unless this is the local
        // player.
        InvokeRepeating("Cache_Latency", 0f, 1.5f);
    }

    private void Cache_Latency() {
        if (!isLocalPlayer) { return; }

        if (_isHostPlayer) {
            _latency = 0;
            return; }

        // NetworkTime.rtt is in seconds: 0.0426 becomes 42.6 ms and rounds to 43.
        int _ping = (int)System.Math.Round(NetworkTime.rtt * 1000);

        Cmd_SetLatency(_ping);
    }
    [Command]
    private void Cmd_SetLatency(int _ping) {
        _latency = _ping;
    }

    public override void OnStartAuthority() {
        base.OnStartAuthority();

        LoadSceneManager._current.Init_LoadScreen();
        // A peer that is both server and client is the host.
        _isHostPlayer = isServer && isClient;

        _mainPlayer = this;
    }


    private void Update() {
        Buffering_Checks();
        Handle_ClientConditions();
        Handle_ServerConditions();

        // Each frame these objects stay active only on the local player's own instance.
        for (int i = 0; i < _NonLocalPlayerDisableObjects.Length; i++) {
            _NonLocalPlayerDisableObjects[i].SetActive(isLocalPlayer);
        }
    }

    private void Buffering_Checks() {
        // While connecting or loading, the low-health checks below are skipped.
        _bufferingStatus = _currentPlayerCondition == PlayerCondition.Connecting || _currentGameCondition == GameCondition.Loading_Game;

        if (_bufferingStatus) { return; }

        // The threshold is 30% of max health truncated to an int: a max of 250 gives 75, so health
        // at 75 or below while Active starts the warning. The IsInvoking guard makes the warning
        // sound play once and starts the repeating flash only once; any other state cancels it.
        if (_statusEntity._currentHealth <= (int)(_pStats._statStruct._maxHealth * 0.3f) && _currentPlayerCondition == PlayerCondition.Active) {

            if (!IsInvoking("FlashPlayerLowHealth")) {
                InvokeRepeating("FlashPlayerLowHealth", 0f, 2.3f);
                _pSound._aSrcGeneral.PlayOneShot(_pSound._lowHealthWarning, 0.75f);
            }
        }
        else {
            CancelInvoke("FlashPlayerLowHealth");
        }
    }
    [ClientCallback]
    private void FlashPlayerLowHealth() {
        _pVisual._raceModelRenderMod.Tint_Shader(Color.red);
        _pVisual._raceModelRenderMod.Enable_RefreshShader();
        _pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.Hurt, 1.25f);
        GetComponent<PlayerSound>()._aSrcGeneral.PlayOneShot(GetComponent<PlayerSound>()._lowHealthPulseSfx, 0.75f);
    }

    [ClientCallback]
    private void Handle_ClientConditions() {
        if (isClientOnly) {
            this.gameObject.name = $"_player({_nickname})";
        }

        if (isLocalPlayer) {
            // The player is in UI when the tab menu or host console is open, or when the camera is
            // unlocked while nothing is targeted.
            _inUI = ((TabMenu._current._isOpen || HostConsole._current._isOpen) || (CameraFunction._current.unlockedCamera && !GetComponent<PlayerTargeting>()._isTargetingEntity));
            _inChat = (GetComponent<ChatBehaviour>()._focusedInChat || HostConsole._current._focusedInInput);

        }

        Handle_LocalPvPControl();
     }
    [ClientCallback]
    private void Handle_LocalPvPControl() {
        // Runs for every player instance, before the local-only return below.
        Handle_PvPIcon();

        if (!isLocalPlayer) { return; }

        if (_inUI || _inChat) {
            return; }

        if (_pvpToggleBuffer > 0f) {
            _pvpToggleBuffer -= Time.deltaTime;
        }
        else {
            _pvpToggleBuffer = 0f;
        }

        // // // FLAG PVP ON C KEY.
        if (Input.GetKeyDown(KeyCode.C) && _pvpToggleBuffer <= 0f) {

            // PvP is unavailable in Soloplay mode.
            if (AtlyssNetworkManager._current._inSoloMode) {
                    ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot PvP Singleplayer Mode");
                    return; }

            if (_playerZoneType == ZoneType.Safe) { 
                ErrorPromptTextManager.current.Init_ErrorPrompt("Cannot PvP Here");
                return; }

            switch (_currentVersusCondition) {
                case VersusCondition.Pve:
                    Cmd_FlagPvp(true);
                    break;
                case VersusCondition.Pvp:
                    Cmd_FlagPvp(false); 
                    break;
            }

            // The cooldown restarts only after a flag request has actually been sent.
            _pvpToggleBuffer = _maxPvpToggleBuffer;

        }
    }

    [Command]
    private void Cmd_FlagPvp(bool _isTrue) {
        if (_isTrue) {
            _currentVersusCondition = VersusCondition.Pvp;
        }
        else {
            _currentVersusCondition = VersusCondition.Pve;
        }
    }

    [ServerCallback]
    private void Handle_ServerConditions() {
        this.gameObject.name = $"[connID: {connectionToClient.connectionId}] _player({_nickname})";
        
        if (_currentPlayerCondition == PlayerCondition.Dead || _playerZoneType == ZoneType.Safe) { 
            _currentVersusCondition = VersusCondition.Pve;
        }

        // The flags are derived before the decrement. A buffer of 0.01 with a delta of 0.016 drops
        // to -0.006 and is clamped to 0, so the flags only turn false on the next frame.
        _inIFrame = _currentIFrameBuffer > 0f;
        _isHurt = _currentHurtBuffer > 0f;

        // Player IFrames on Attack.
        if(_currentIFrameBuffer > 0f) {
            _currentIFrameBuffer -= Time.deltaTime;
        }
        if(_currentHurtBuffer > 0f) {
            _currentHurtBuffer -= Time.deltaTime;
        }

        if(_currentHurtBuffer < 0f) {
            _currentHurtBuffer = 0f;
        }
        if(_currentIFrameBuffer < 0f) {
            _currentIFrameBuffer = 0f;
        }

        // DEBUG STUFF!
        if(Input.GetKeyDown(_debugMapKey)) {
            // Every player object on the server checks this key, so one press sends each player to
            // the debug map's "startPoint".
            Server_SceneTransport(_debugMapTeleport, "startPoint");
        }
    }

    [ServerCallback]
    public void Set_IFrame(float _time) {
        // Setting the flag at once fires OnPlayerIFrame without waiting for the next Update to
        // derive it.
        _currentIFrameBuffer = _time;
        _inIFrame = true;
    }

    public void Player_OnDeath() {

        // Only the server interrupts combat and permits the respawn transport; every peer plays
        // the death animation layers.
        if (isServer) {
            _pCombat.Server_InterruptCombat(true);
            _allowedToSceneTransport = true;
        }

        _pVisual.Local_CrossFadeAnim("Idle", 0f, 0);
        _pVisual.Local_CrossFadeAnim("PreDeath", 0f, 8);
    }


    [TargetRpc]
    public void Target_SaveProfile() {

        // Runs on the owning client and skips saving while it is connecting or loading.
        if (_bufferingStatus) { return; }

        ProfileDataManager._current.Save_ProfileData();

    }

    private void Handle_PvPIcon() {
        // Players in a different scene from the local player never show the icon; otherwise the
        // icon shows only on other players flagged PvP who are not buffering.
        if (_mainPlayer && this.gameObject.scene != _mainPlayer.gameObject.scene) {
            _pvpIcon.enabled = false;
            return; }

        _pvpIcon.enabled = ((_currentVersusCondition == VersusCondition.Pvp) && !_bufferingStatus && !isLocalPlayer);

    }

    [ServerCallback]
    public void Server_SceneTransport(string _subScene, string _spawnTag) {
        _pCombat._currentSheathCondition = WeaponSheatheCondition.PutAway;

        MapInstancingManager _mapInstanceManager = AtlyssNetworkManager._current._mapInstanceManager;
        NetworkIdentity _nIdentity = GetComponent<NetworkIdentity>();

        // The current scene path is passed as the origin for the move.
        _mapInstanceManager.Init_SendPeer_ToScene(_nIdentity.connectionToClient, this.gameObject.scene.path, _subScene, _spawnTag);

        // Cleared after each transport, so one death allows only one hub respawn.
        _allowedToSceneTransport = false;


    }

    [Command]
    public void Cmd_SceneTransport(string _subScene, string _spawnTag) {
        // Only where the game sends a player: the hub's respawn point once released on death, or a slot of a world portal.
        MapInstancingManager _mapInstanceManager = AtlyssNetworkManager._current._mapInstanceManager;
        // A respawn needs the death permission plus an exact match of both the hub map and the hub
        // respawn tag. Any other request must match a slot on some WorldPortal present on the
        // server; a request matching neither is dropped without reply.
        bool _isRespawn = _allowedToSceneTransport && _subScene == _mapInstanceManager._hubMap && _spawnTag == _mapInstanceManager._hubRespawnPointTag;
        if (!_isRespawn && !System.Array.Exists(FindObjectsOfType<WorldPortal>(), _portal => System.Array.Exists(_portal._worldPortalSlots, _slot => _slot._subScene == _subScene && _slot._spawnPointTag == _spawnTag))) {
            return; }

        Server_SceneTransport(_subScene, _spawnTag);
    }

    [Header("Debug")]
    [SceneAttribute, SerializeField] private string _debugMapTeleport;


    [SerializeField] private GameObject[] _NonLocalPlayerDisableObjects;
}
