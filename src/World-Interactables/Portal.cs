/*
 * Implements a networked interactable that, while open, has the server's map instancing manager
 * send the interacting player's connection from its current scene to the configured subscene spawn
 * point. _isPortalOpen is synced from the server, changed through Enable_Portal, and read on
 * clients each frame to start or stop the particle effect.
 */
using Mirror;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class ScenePortal
{
    /// <summary>
    /// An empty value means the portal has no destination, and OnInteract only logs a warning.
    /// </summary>
    [Scene] public string _subScene = string.Empty;
    public string _portalCaptionTitle = "";
    public string _spawnPointTag = "startPoint";
}
public class Portal : NetworkBehaviour, IInteractable
{
    [SyncVar]
    public bool _isPortalOpen = true;

    [Header("Portal Entity")]
    public ParticleSystem _portalEffect = null;
    public Light _portalLight = null;

    [Header("SubScene Portal")]
    public ScenePortal _scenePortal;

    public virtual void Update()
    {
        Handle_PortalEffect();
    }

    [ClientCallback]
    void Handle_PortalEffect()
    {
        if (_isPortalOpen)
        {
            // Play is only called when the effect isn't emitting, so it isn't restarted every
            // frame.
            if (!_portalEffect.isEmitting)
            {
                _portalEffect.Play();
            }
        }
        else
        {
            _portalEffect.Stop();
        }


        // For the host player, audio and light are enabled only when the portal is in the same
        // scene as that player.
        if (Player._mainPlayer && Player._mainPlayer._isHostPlayer)
        {
            // Inactive children are included in the search, and only the first AudioSource found
            // is toggled.
            GetComponentInChildren<AudioSource>(true).enabled = (gameObject.scene == Player._mainPlayer.gameObject.scene);
            _portalLight.enabled = (gameObject.scene == Player._mainPlayer.gameObject.scene);
        }
    }

    [ServerCallback]
    public virtual void OnInteract(NetworkIdentity _netID)
    {
        // A closed portal ignores interaction.
        if (!_isPortalOpen) { return; }

        MapInstancingManager _instanceManager = AtlyssNetworkManager._current._mapInstanceManager;
        Player _targetPlayer = _netID.GetComponent<Player>();
        if (_scenePortal._subScene != string.Empty)
        {
            // The player's current scene path is passed as the origin, together with the target
            // subscene and spawn tag.
            _instanceManager.Init_SendPeer_ToScene(_netID.connectionToClient, _targetPlayer.gameObject.scene.path, _scenePortal._subScene, _scenePortal._spawnPointTag);
        }
        else
        {
            Debug.LogWarning("No subscene applied to this portal.");
        }
    }

    [ServerCallback]
    public void Enable_Portal(bool _isTrue)
    {
        _isPortalOpen = _isTrue;
    }

    public virtual void OnDrawGizmos()
    {
        // The gizmo icon is drawn 4.5 units above the portal.
        Gizmos.DrawIcon((transform.position) + (Vector3.up * 4.5f), "_portalIco", false);
    }
}
