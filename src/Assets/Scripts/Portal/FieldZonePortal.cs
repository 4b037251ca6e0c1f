/*
 * Drives one field-zone portal. Each frame it shows or hides its effect, objects and minimap icons
 * from the synced hidden, open and last-used flags, and on the server it tracks which players
 * stand in its trigger. Interacting with an open portal asks the FieldZoneInstance to start a new
 * session in _partitionIndex at the target portal's spawn point, then closes this portal.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class FieldZonePortal : Portal {

    [Header("Field Zone Portal")]
    public FieldZoneInstance _fieldZoneInstance = null;
    /// <summary>
    /// Arrival portal whose spawn point players are moved to; it also becomes the last used portal.
    /// </summary>
    public FieldZonePortal _targetPortal = null;
    public int _partitionIndex = 0;
    [HideInInspector] public Transform _portalSpawnPoint = null;
    [Header("Display Elements")]
    [SerializeField] private SpriteRenderer _minimapIcon = null;
    [SerializeField] private SpriteRenderer _minimapLastUsedIcon = null;
    public GameObject[] _objectsToHide;
    [SyncVar] public bool _hidePortal = false;
    /// <summary>
    /// True on the server only while every peer of the instance is inside the trigger.
    /// </summary>
    [SyncVar] public bool _canUsePortal = false;
    [SyncVar] public bool _isLastUsedPortal = false;
    /// <summary>
    /// True on a host whose own player is in another scene, so the portal is hidden locally.
    /// </summary>
    private bool _hostHidePortal = false;
    private Animator _animator = null;
    private List<NetworkIdentity> _peersOnPortal = new List<NetworkIdentity>();

    /// <summary>
    /// Editor-time wiring that finds the scene's FieldZoneInstance and a child transform named
    /// _spawnPoint.
    /// </summary>
    private void OnValidate() {
        _fieldZoneInstance = FindObjectOfType<FieldZoneInstance>();
        _portalSpawnPoint = transform.Find("_spawnPoint");
    }

    private void Awake() {
        _animator = GetComponent<Animator>();
        // Detaches the minimap icon to the scene root and lays it flat at 90 degrees on X, so it
        // no longer follows the portal's rotation.
        _minimapIcon.transform.SetParent(null);
        _minimapIcon.transform.rotation = Quaternion.Euler(90, 0, 0);
    }

    public override void Update() {
        base.Update();
        _hostHidePortal = isServer && isClient && (Player._mainPlayer.gameObject.scene != gameObject.scene);


        // Stops the effect when hidden or closed; Play runs only when the portal is visible, open
        // and not already emitting, so the effect is not restarted every frame.
        if (_hidePortal || !_isPortalOpen || _hostHidePortal) { _portalEffect.Stop(); }
        if (!_hidePortal && !_hostHidePortal && !_portalEffect.isEmitting && _isPortalOpen) {
            _portalEffect.Play(); }

        for(int o = 0; o < _objectsToHide.Length; o++) {
            _objectsToHide[o].SetActive(!_hidePortal && !_hostHidePortal);
            // Both the object and its Renderer follow the same visibility.
            if(_objectsToHide[o].GetComponent<Renderer>()) { _objectsToHide[o].GetComponent<Renderer>().enabled = !_hostHidePortal && !_hidePortal; }}

        _animator.SetBool("_isOff", !_isPortalOpen);

        // Closed portals show a grey minimap icon.
        if (!_isPortalOpen) { _minimapIcon.color = Color.grey; }
        else { _minimapIcon.color = Color.white; }

        _minimapLastUsedIcon.enabled = _isLastUsedPortal;

        if(isServer) {
            _isLastUsedPortal = _fieldZoneInstance._lastUsedPortal == this;
            // The count check means every peer of the instance stands on the portal, e.g. 3 of 3
            // peers gives true and 2 of 3 gives false.
            _canUsePortal = (_peersOnPortal.Count == _fieldZoneInstance.GetComponent<MapInstance>()._peersInInstance.Count) && isServer; }

        // Drops destroyed peers and peers now in another scene; RemoveAt(i--) keeps the index on
        // the next element.
        for (int i = 0; i < _peersOnPortal.Count; i++) { 
            if(_peersOnPortal[i] == null) { 
                _peersOnPortal.RemoveAt(i--); continue; }
            if(_peersOnPortal[i].gameObject.scene != gameObject.scene) {
                _peersOnPortal.RemoveAt(i--); }
        }
    }

    [ServerCallback] public override void OnInteract(NetworkIdentity _netID) {
        // Closed portals ignore interaction; the session starts in this portal's partition index,
        // with the target portal as the arrival point.
        if(!_isPortalOpen) { return; }
        _fieldZoneInstance.Init_NewSession(_partitionIndex, _targetPortal._portalSpawnPoint, _targetPortal);
        this._isPortalOpen = false;
    }

    public override void OnDrawGizmos() {
        base.OnDrawGizmos();

        if (!_targetPortal) { return; }

        Gizmos.color = Color.cyan;
        Gizmos.DrawLine(transform.position, _targetPortal.transform.position);
    }

    /// <summary>
    /// Players in this scene are added once while inside the trigger; OnTriggerExit removes them.
    /// </summary>
    [ServerCallback] private void OnTriggerStay(Collider other) {
        NetworkIdentity _netID = other.GetComponentInParent<NetworkIdentity>();
        if(_netID && _netID.GetComponentInParent<Player>()) {
            if(other.gameObject.scene != gameObject.scene) { return; }
            if(!_peersOnPortal.Contains(_netID)) { 
                _peersOnPortal.Add(_netID); }
        }
    }

    [ServerCallback] private void OnTriggerExit(Collider other) {
        NetworkIdentity _netID = other.GetComponentInParent<NetworkIdentity>();
        if(_netID && _netID.GetComponentInParent<Player>()) {
            if(other.gameObject.scene != gameObject.scene) { return; }
            if(_peersOnPortal.Contains(_netID)) { 
                _peersOnPortal.Remove(_netID); }
        }
    }
}
