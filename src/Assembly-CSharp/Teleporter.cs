/*
 * Moves the local player to a fixed point when they walk into this object's trigger collider while
 * the teleporter is on. Start picks the on or off state from the serialized flag. Enabling,
 * disabling and each successful teleport all raise a short cooldown flag, which a delayed
 * Reset_TeleportBuffer call clears 1.25 seconds later. OnTriggerEnter checks the on state, the
 * cooldown, local ownership and the player's state before moving anyone.
 */
using UnityEngine;
using Mirror;

public class Teleporter : MonoBehaviour
{
    [Header("Local Teleporter Entity")]
    [SerializeField] private Transform _teleportPoint = null;
    [SerializeField] private ParticleSystem _teleporterEffect = null;
    [SerializeField] private GameObject _teleporterGlyphs = null; //the model seen.
    [SerializeField] private bool _allowCreeps = false;
    public bool _isEnabled = false;

    /// <summary>
    /// While true, trigger entries are ignored; it is set on enable, disable and each teleport, and
    /// cleared only by the delayed Reset_TeleportBuffer.
    /// </summary>
    private bool _teleportBuffer = false;
    private AudioSource _aSrc = null;

    private void Awake()
    {
        _aSrc = GetComponentInChildren<AudioSource>();
    }

    private void Start()
    {
        if(!_isEnabled)
        {
            Disable_Teleporter();
        }
        else
        {
            Enable_Teleporter();
        }
    }

    [ContextMenu("Enable Teleporter")]
    public void Enable_Teleporter()
    {
        _teleporterGlyphs.SetActive(true);
        _teleporterEffect.Play();
        _aSrc.Play();
        _isEnabled = true;

        _teleportBuffer = true;

        MeshRenderer[] childMeshRenderers = GetComponentsInChildren<MeshRenderer>();
        foreach(MeshRenderer m in childMeshRenderers)
        {
            m.enabled = true;
        }

        // Invoke looks the method up by its string name, so renaming Reset_TeleportBuffer without
        // updating these calls leaves the buffer set.
        Invoke("Reset_TeleportBuffer", 1.25f);
    }

    [ContextMenu("Disable Teleporter")]
    public void Disable_Teleporter()
    {
        _teleporterGlyphs.SetActive(false);
        _teleporterEffect.Stop();
        _aSrc.Stop();
        _isEnabled = false;
        _teleportBuffer = true;

        Invoke("Reset_TeleportBuffer", 1.25f);
    }

    private void OnTriggerEnter(Collider other)
    {
        if(!_isEnabled)
        {
            return;
        }

        if(_teleportBuffer)
        {
            return;
        }

        if(other.gameObject.GetComponent<Player>())
        {
            Player player = other.gameObject.GetComponent<Player>();
            // Only the owning client moves its own player; other clients' copies of that player
            // entering the trigger are ignored.
            if(!player.isLocalPlayer)
            {
                return;
            }

            if(player._bufferingStatus)
            {
                return;
            }

            if(!(player._currentPlayerCondition == PlayerCondition.Active))
            {
                return;
            }

            player.GetComponent<PlayerVisual>().RenderPlayerModel(true);
            // The CharacterController is switched off around the move because an active controller
            // can override a direct transform change; turning it back on restores normal movement.
            player.GetComponent<CharacterController>().enabled = false;
            player.transform.SetPositionAndRotation(_teleportPoint.position, _teleportPoint.rotation);
            player.GetComponent<CharacterController>().enabled = true;

            // Starting the cooldown here stops the player from being teleported again straight
            // away, for example by arriving on another enabled teleporter.
            _teleportBuffer = true;
            Invoke("Reset_TeleportBuffer", 1.25f);
        }
    }

    //Util
    private void Reset_TeleportBuffer() => _teleportBuffer = false;
}
