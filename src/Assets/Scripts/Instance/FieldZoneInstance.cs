/*
 * Runs a field-zone map instance on the server. It picks one map partition and one session
 * container inside it, shows only that container and that partition's minimap camera, and opens
 * the partition's portals once the session's podiums are all activated. Start reparents the
 * containers, resets every portal and creep spawner, then begins a session at a random partition
 * and portal. Each session change, whether from Start or from a portal's OnInteract, goes through
 * Init_NewSession, whose coroutine loads the peers, resets and rebuilds the partition, teleports
 * them and then releases them. Update keeps the host peer, visible container, podium list and
 * portal state in step every frame.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FieldZoneInstance : NetworkBehaviour {

    /// <summary>
    /// Synced index of the active partition in _mapPartitions; set it through _MapPartitionIndex so
    /// that values past the end are clamped.
    /// </summary>
    [SyncVar] public int _mapPartitionIndex = 0;
    public int _MapPartitionIndex {
        get { return _mapPartitionIndex; }
        set {
            // Values above the last index are clamped to it, e.g. with 4 partitions a value of 7
            // becomes 3.
            if (value > _mapPartitions.Length - 1) { value = _mapPartitions.Length - 1; }
            if (value < 0) { value = _mapPartitions.Length; }
            _mapPartitionIndex = value; }
    }
    /// <summary>
    /// Synced index of the active session container within the active partition.
    /// </summary>
    [SyncVar] public int _gameSessionIndex = 0;
    public int _GameSessionIndex {
        get { return _gameSessionIndex; }
        set {
            // The bound comes from the partition at _mapPartitionIndex, so the partition index
            // must be set before this property, as Server_InitMapPartition does.
            if(value > _mapPartitions[_mapPartitionIndex]._sessionContainers.Length - 1 ) { 
                value = _mapPartitions[_mapPartitionIndex]._sessionContainers.Length - 1; }
            if(value < 0) { value = _mapPartitions[_mapPartitionIndex]._sessionContainers.Length; }
            _gameSessionIndex = value; }
    }

    [Header("Field Zone Map Partitions")]
    public MapPartition[] _mapPartitions;
    /// <summary>
    /// Partitions already used; trimmed to its most recent entry once it holds as many entries as
    /// there are partitions.
    /// </summary>
    private List<MapPartition> _ranPartitions = new List<MapPartition>();
    /// <summary>
    /// Session containers already used, so Server_InitMapPartition avoids repeating one until this
    /// list is cleared.
    /// </summary>
    private List<GameSessionContainer> _ranSessionContainers = new List<GameSessionContainer>();
    [Header("Portal Podiums")]
    public PortalPodium[] _sessionPortalPodiums;
    /// <summary>
    /// False while Process_NewSession is running; the podium checks and the clearing of
    /// _lastUsedPortal wait for it.
    /// </summary>
    public bool _sessionBegin = false;
    /// <summary>
    /// Portal the players arrived through; Server_EnableAllPartitionPortals leaves it closed.
    /// </summary>
    public FieldZonePortal _lastUsedPortal = null;
    [Header("Debug Mode")]
    [SerializeField] private bool _enableDebugMode = false;
    [SerializeField] private int _debugPartitionIndex = 0;
    [SerializeField] private int _debugSessionIndex = 0;
    private MapInstance _mapInstance;

    private void Awake() {
        _mapInstance = GetComponent<MapInstance>();
    }

    private void Start() {
        for(int p = 0; p < _mapPartitions.Length; p++) {

            if (_mapPartitions[p]._sessionContainers.Length != 0) {

                for (int s = 0; s < _mapPartitions[p]._sessionContainers.Length; s++) {

                    // Entries without a container transform are skipped.
                    if (!_mapPartitions[p]._sessionContainers[s]._sessionContainer) { continue; }

                    // Moves each session container under the instance's environment group.
                    _mapPartitions[p]._sessionContainers[s]._sessionContainer.SetParent(_mapInstance._environmentGroup.transform); }}

        }

        // Everything is reset and hidden first, then one random partition session is started, then
        // the minimap cameras are placed.
        Server_ResetAllNetworkObjects();
        Server_InitRandomPartition();
        Init_Minimaps();
    }

    private void Init_Minimaps() {

        for(int p = 0; p < _mapPartitions.Length; p++) {
            // Lowers the camera's parent by 325 units, then pulls the camera 1000 units back along
            // its local axis and sets its far clip plane to 1000.
            _mapPartitions[p]._partitionMinimapCam.transform.parent.position -= Vector3.up * 325f;
            _mapPartitions[p]._partitionMinimapCam.transform.localPosition += Vector3.back * 1000;
            _mapPartitions[p]._partitionMinimapCam.farClipPlane = 1000;
        }

    }

    [ServerCallback] public void Server_InitRandomPartition() {
        // Random.Range with ints excludes the maximum, so this yields 0 to Length - 1.
        int _randomPartition = Random.Range(0, _mapPartitions.Length);

        // A random portal of that partition supplies the spawn point and becomes the last used
        // portal.
        FieldZonePortal _portal = _mapPartitions[_randomPartition]._fieldZonePortals[Random.Range(0, _mapPartitions[_randomPartition]._fieldZonePortals.Length)];
        Init_NewSession(_randomPartition, _portal._portalSpawnPoint, _portal);

    }

    /// <summary>
    /// Puts every partition back to idle: all portals hidden, every creep spawner listed in any
    /// session disabled with its creeps removed, and the podium list emptied.
    /// </summary>
    [ServerCallback] private void Server_ResetAllNetworkObjects() {
        for(int p = 0; p < _mapPartitions.Length; p++) {

            for(int i = 0; i < _mapPartitions[p]._fieldZonePortals.Length; i++) {
                FieldZonePortal _portal = _mapPartitions[p]._fieldZonePortals[i];
                _portal._hidePortal = true; }

            for(int s = 0; s < _mapPartitions[p]._sessionContainers.Length; s++) {

                for(int o = 0; o < _mapPartitions[p]._sessionContainers[s]._networkObjectsToEnable.Length; o++) {
                    // Only objects carrying a CreepSpawner are touched; other listed objects are
                    // left as they are.
                    if(_mapPartitions[p]._sessionContainers[s]._networkObjectsToEnable[o].GetComponent<CreepSpawner>()) {
                        CreepSpawner _creepSpawner = _mapPartitions[p]._sessionContainers[s]._networkObjectsToEnable[o].GetComponent<CreepSpawner>();
                        _creepSpawner._disableSpawner = true;
                        _creepSpawner.Remove_AllSpawnedCreeps();
                    }}
            }

        }

        // Emptied here, but Iterate_InstancePartitions refills it from the active container on the
        // next Update.
        _sessionPortalPodiums = new PortalPodium[0];

    }

    /// <summary>
    /// Picks a session for the partition while avoiding those in _ranSessionContainers, then shows
    /// the partition's portals closed, enables the session's creep spawners and opens the portals
    /// listed among its objects.
    /// </summary>
    [ServerCallback] public void Server_InitMapPartition(int _partitionIndex, Transform _spawnPoint) {
        // Instances with a quest name skip partition sessions entirely.
        if(_mapInstance._questName != string.Empty) { return; }

        _MapPartitionIndex = _partitionIndex;
        // The session is drawn after the partition index is set, because its setter bounds it by
        // that partition.
        _GameSessionIndex = Random.Range(0, _mapPartitions[_mapPartitionIndex]._sessionContainers.Length);

        if (_enableDebugMode) {
            _MapPartitionIndex = _debugPartitionIndex;
            _GameSessionIndex = _debugSessionIndex;
        }

        MapPartition _partition = _mapPartitions[_mapPartitionIndex];
        GameSessionContainer _session = _mapPartitions[_mapPartitionIndex]._sessionContainers[_gameSessionIndex];

        // Once every partition has been recorded, only the most recent one is kept, e.g. with 3
        // partitions a list of 3 shrinks to its last entry.
        if(_ranPartitions.Count >= _mapPartitions.Length) {
            MapPartition _recentPartition = _ranPartitions[_ranPartitions.Count - 1];
            
            _ranPartitions.Clear();
            _ranPartitions.Add(_recentPartition); }

        // Cleared when the list is as long as this partition's session count, so all sessions
        // become eligible again.
        if(_ranSessionContainers.Count >= (_mapPartitions[_mapPartitionIndex]._sessionContainers.Length)) {
            _ranSessionContainers.Clear(); }

        // A repeated session makes the method call itself with the same arguments to draw again;
        // e.g. with 3 sessions and 2 already used, it recurses until the unused one comes up.
        // Debug mode accepts the repeat.
        if(_ranSessionContainers.Contains(_session) && !_enableDebugMode) {
            Server_InitMapPartition(_partitionIndex, _spawnPoint); }
        else {

            _ranPartitions.Add(_mapPartitions[_mapPartitionIndex]);
            _ranSessionContainers.Add(_mapPartitions[_mapPartitionIndex]._sessionContainers[_gameSessionIndex]);

            // Every portal of the partition is shown but closed; they open later through the
            // podium check or through this session's own list.
            for(int i = 0; i < _partition._fieldZonePortals.Length; i++) {
                FieldZonePortal _portal = _partition._fieldZonePortals[i];
                _portal._hidePortal = false;
                _portal._isPortalOpen = false; }

            // Objects in the session list may carry a creep spawner, a portal or both; each
            // matching component is switched on.
            for(int o = 0; o < _session._networkObjectsToEnable.Length; o++) {
                if(_session._networkObjectsToEnable[o].GetComponent<CreepSpawner>()) {
                    CreepSpawner _creepSpawner = _session._networkObjectsToEnable[o].GetComponent<CreepSpawner>();
                    _creepSpawner._disableSpawner = false; }

                if(_session._networkObjectsToEnable[o].GetComponent<FieldZonePortal>()) {
                    FieldZonePortal _portal = _session._networkObjectsToEnable[o].GetComponent<FieldZonePortal>();
                    _portal._isPortalOpen = true; }
            }
        }
    }

    /// <summary>
    /// Entry point for every partition change; the coroutine does the timed work.
    /// </summary>
    [ServerCallback] public void Init_NewSession(int _partitionIndex, Transform _spawnPoint, FieldZonePortal _fieldZonePortal) {
        _lastUsedPortal = _fieldZonePortal;
        StartCoroutine(Process_NewSession(_partitionIndex, _spawnPoint));
    }

    /// <summary>
    /// About 1.65 s after loading starts everything is reset; after another 1.65 s the new
    /// partition is set and peers are teleported; after a third the host's origin is stored and
    /// peers are released, roughly 4.95 s in all.
    /// </summary>
    [ServerCallback] private IEnumerator Process_NewSession(int _partitionIndex, Transform _spawnPoint) {
        _sessionBegin = false;
        // Null peers are skipped; every other peer is put into the loading state.
        for(int i = 0; i < _mapInstance._peersInInstance.Count; i++) {
            if (_mapInstance._peersInInstance[i] == null) { continue; }

            Player _portalPlayer = _mapInstance._peersInInstance[i].GetComponent<Player>();
            _portalPlayer._currentGameCondition = GameCondition.Loading_Game; }

        // The host camera colliders are removed only when this process is both server and client
        // and its own player is in this instance's scene; they are spawned again at the end.
        if (isServer && isClient && (Player._mainPlayer.gameObject.scene == gameObject.scene)) {
            _mapInstance.Destroy_HostCameraColliders(); }

        yield return new WaitForSeconds(1.65f);
        Server_ResetAllNetworkObjects();

        yield return new WaitForSeconds(1.65f);
        Server_InitMapPartition(_partitionIndex, _spawnPoint);

        for (int i = 0; i < _mapInstance._peersInInstance.Count; i++) {
            if (_mapInstance._peersInInstance[i] == null) { continue; }

            // Teleporting goes through each peer's NetworkTransform RPC so that clients move as
            // well.
            NetworkTransform _peerTransform = _mapInstance._peersInInstance[i].GetComponent<NetworkTransform>();
            _peerTransform.RpcTeleport(_spawnPoint.position, _spawnPoint.rotation);}

        yield return new WaitForSeconds(1.65f);
        // Read after the last wait, once the peers have been teleported to the spawn point.
        _hostOriginSpawn = _hostOfInstance.gameObject.transform.position;
        _hostOriginRotation = _hostOfInstance.gameObject.transform.eulerAngles;

        for (int i = 0; i < _mapInstance._peersInInstance.Count; i++) {
            if (_mapInstance._peersInInstance[i] == null) { continue; }

            Player _peer = _mapInstance._peersInInstance[i].GetComponent<Player>();
            _peer._currentGameCondition = GameCondition.In_Game;
            _peer._currentPlayerCondition = PlayerCondition.Active;

            if (isServer && isClient && (Player._mainPlayer.gameObject.scene == gameObject.scene)) {
                _mapInstance.Spawn_HostCameraColliders(); }}


        // Only from here on do the podium checks and portal opening in Update resume.
        _sessionBegin = true;
    }

    private void Update() {
        // Runs every frame, so a host that leaves the scene is dropped right away.
        Server_SetHostOfInstance();

        // Quest instances keep a host but skip partition and podium handling.
        if (_mapInstance._questName != string.Empty) { return; }

        Iterate_InstancePartitions();
        Server_IteratePortalPodiums();
    }

    private void Iterate_InstancePartitions() {
        // The active container is shown first so that its podiums are found below, since
        // GetComponentsInChildren skips inactive objects by default.
        _mapPartitions[_mapPartitionIndex]._sessionContainers[_gameSessionIndex]._sessionContainer.gameObject.SetActive(true);

        for (int p = 0; p < _mapPartitions.Length; p++) {

            for (int s = 0; s < _mapPartitions[p]._sessionContainers.Length; s++) {
                // Every other container in every partition is hidden.
                if (p == _mapPartitionIndex && s == _gameSessionIndex) {
                    _sessionPortalPodiums = _mapPartitions[p]._sessionContainers[s]._sessionContainer.GetComponentsInChildren<PortalPodium>(); 
                    // A session without podiums clears the last used portal once it has begun, so
                    // Server_EnableAllPartitionPortals opens that portal too.
                    if(_sessionPortalPodiums.Length == 0 && _sessionBegin) {
                        _lastUsedPortal = null; }}
                else { _mapPartitions[p]._sessionContainers[s]._sessionContainer.gameObject.SetActive(false); }}


        }

        for(int i = 0; i < _mapPartitions.Length; i++) {
            // Only the active partition's minimap camera renders.
            if(i == _mapPartitionIndex) { _mapPartitions[i]._partitionMinimapCam.enabled = true; }
            else { _mapPartitions[i]._partitionMinimapCam.enabled = false; }
        }

    }

    /// <summary>
    /// Copies podium states to clients by position; the array must be no longer than the client's
    /// podium list.
    /// </summary>
    [ClientRpc] public void Rpc_SetPortalPodiumActive(bool[] _activeArray) {
        for(int i = 0; i < _activeArray.Length; i++) {
            _sessionPortalPodiums[i]._podiumActivated = _activeArray[i]; }
    }

    /// <summary>
    /// Peer treated as the instance's host; its position is stored as _hostOriginSpawn at the end
    /// of each session start.
    /// </summary>
    public NetworkIdentity _hostOfInstance = null;
    [ServerCallback] private void Server_SetHostOfInstance() {
        // A host that has moved to another scene is dropped, and a new one is chosen on a later
        // frame.
        if(_hostOfInstance) { 
            if(_hostOfInstance.gameObject.scene != gameObject.scene) {
                _hostOfInstance = null; }}
        else {

            // The loop does not stop at the first match, so the last non-null peer that is not
            // buffering wins, e.g. [A, B buffering, C] picks C.
            for(int i = 0; i < _mapInstance._peersInInstance.Count; i++) {
                if(_mapInstance._peersInInstance[i] == null) { continue; }
                if(_mapInstance._peersInInstance[i].GetComponent<Player>()._bufferingStatus) { continue; }
                _hostOfInstance = _mapInstance._peersInInstance[i]; }
        }
    }

    public Vector3 _hostOriginSpawn = Vector3.zero;
    public Vector3 _hostOriginRotation = Vector3.zero;

    [ServerCallback] private void Server_IteratePortalPodiums() {
        // Nothing opens while a session is still being set up.
        if(!_sessionBegin) { return; }

        // Without podiums the portals open at once; otherwise any podium not yet activated ends
        // the check, so they open only when all are active. This runs every frame.
        if(_sessionPortalPodiums.Length == 0) { Server_EnableAllPartitionPortals(); }
        else {

            for(int i = 0; i < _sessionPortalPodiums.Length; i++) {
                if(!_sessionPortalPodiums[i]._podiumActivated) { return; }}

            Server_EnableAllPartitionPortals();

        }
    }

    [ServerCallback] private void Server_EnableAllPartitionPortals() {
        // Logs a warning and returns when the active partition has no portals.
        if(_mapPartitions[_mapPartitionIndex]._fieldZonePortals.Length == 0) { Debug.LogWarning($"No portals found in the current map partition {_mapPartitionIndex}."); return; }
        for(int i = 0; i < _mapPartitions[_mapPartitionIndex]._fieldZonePortals.Length; i++) {

            // The arrival portal stays closed unless _lastUsedPortal has been cleared.
            if(_mapPartitions[_mapPartitionIndex]._fieldZonePortals[i] == _lastUsedPortal) { continue; }
            _mapPartitions[_mapPartitionIndex]._fieldZonePortals[i]._isPortalOpen = true; }

    }

    [ClientRpc] public void Rpc_ActivatePortalPodium(int _index) {
        // Ignored when the session has no podiums; otherwise the index must lie within the podium
        // list.
        if(_sessionPortalPodiums.Length == 0) { return; }

        _sessionPortalPodiums[_index]._podiumActivated = true;
    }

}
