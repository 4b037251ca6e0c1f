/*
 * Fires _onTriggerInvoked on the server through Init_InvokeTrigger. That method refuses while
 * _wasInteractedWith is set or _CurrentCounter is below _requiredCounter, and on success it sets
 * that synced flag. A player entering the trigger collider calls it only when no interact key,
 * dungeon key or counter is required, and that player is recorded in _lastNetID first. With a
 * counter and no interact key, Update calls it each frame once _CurrentCounter reaches the
 * requirement.
 */
using UnityEngine;
using UnityEngine.Events;
using Mirror;

public class InteractTrigger : NetworkBehaviour
{
    [Header("Interact Trigger")]
    [Tooltip("Fired with the interact key (PlayerInteract); otherwise by a player walking into its trigger collider.")]
    public bool _requireInteractionKey = true;
    public bool _requireDungeonKey = false;
    public DungeonKey_Type _dungeonKeyType = DungeonKey_Type.Ruby;
    [SyncVar] public bool _wasInteractedWith = false;

    [Header("Counter")]
    [Tooltip("Creeps of the spawner pointing here add to _CurrentCounter; the trigger needs this many first (0: none).")]
    public int _requiredCounter = 0;
    public int _CurrentCounter = 0;

    [Header("Reactions")]
    [Tooltip("What the trigger sets off, e.g. DungeonKey.Init_PickupKey or ItemDropEntity.Interactable_DropItems.")]
    public UnityEvent _onTriggerInvoked = new UnityEvent();

    [HideInInspector] public NetworkIdentity _lastNetID = null;

    [ServerCallback]
    private void Update()
    {
        if (!_requireInteractionKey && _requiredCounter > 0 && _CurrentCounter >= _requiredCounter)
        {
            Init_InvokeTrigger();
        }
    }

    [ServerCallback]
    private void OnTriggerEnter(Collider _other)
    {
        if (_requireInteractionKey || _requireDungeonKey || _requiredCounter > 0) { return; }

        Player _player = _other.GetComponentInParent<Player>();
        if (!_player) { return; }

        _lastNetID = _player.netIdentity;
        Init_InvokeTrigger();
    }

    [ServerCallback]
    public void Init_InvokeTrigger()
    {
        if (_wasInteractedWith || _CurrentCounter < _requiredCounter) { return; }

        _wasInteractedWith = true;
        _onTriggerInvoked.Invoke();
    }
}
