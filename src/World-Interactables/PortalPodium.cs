/*
 * Implements a podium that lights up once interacted with. OnInteract marks it activated and sends
 * the zone instance its index in _sessionPortalPodiums through an RPC. Update then shows a cyan
 * minimap icon and starts the torch and both sounds once; while inactive, the icon is grey and the
 * torch is stopped.
 */
using Mirror;
using UnityEngine;

public class PortalPodium : MonoBehaviour, IInteractable
{
    public FieldZoneInstance _fieldZoneInstance;
    [Header("Portal Podium")]
    [SerializeField] private ParticleSystem _podiumTorchEffect = null;
    [SerializeField] private SpriteRenderer _podiumMinimapIco = null;
    [SerializeField] private AudioSource _aSrc01, _aSrc02;
    public bool _podiumActivated = false;
    bool _initEffect = false;

    private void OnValidate()
    {
        // In the editor, the zone reference is refilled with the first FieldZoneInstance found.
        _fieldZoneInstance = FindObjectOfType<FieldZoneInstance>();
    }

    private void OnDisable()
    {
        // Disabling clears both flags, so a re-enabled podium shows as inactive and replays its
        // effects on its next activation.
        _podiumActivated = false;
        _initEffect = false;
    }

    private void Update()
    {
        if (_podiumActivated)
        {
            _podiumMinimapIco.color = Color.cyan;
        }
        else
        {
            _podiumMinimapIco.color = Color.grey;
        }

        if (!_podiumActivated)
        {
            _podiumTorchEffect.Stop();
        }
        else
        {
            // _initEffect makes the torch and sounds start once per activation instead of every
            // frame.
            if (!_initEffect)
            {
                _podiumTorchEffect.Play();
                _aSrc01.Play();
                _aSrc02.Play();
                _initEffect = true;
            }
        }
    }

    public void OnInteract(NetworkIdentity _netID)
    {
        _podiumActivated = true;

        // The podium's array index identifies it in the RPC; if it isn't in the array, no RPC is
        // sent.
        for (int i = 0; i < _fieldZoneInstance._sessionPortalPodiums.Length; i++)
        {
            if (this == _fieldZoneInstance._sessionPortalPodiums[i])
            {
                _fieldZoneInstance.Rpc_ActivatePortalPodium(i);
                break;
            }
        }
    }
}
