/*
 * Networked dungeon key. The server hands the key to the last player who interacted and marks it
 * picked up, and the synced hooks then swap the key visuals and show the pickup effect on clients.
 */
using UnityEngine;
using Mirror;

public class DungeonKey : NetworkBehaviour
{
    InteractTrigger _interactTrigger = null;

    [Header("Dungeon Key")]
    [SyncVar(hook = nameof(OnChangeKeyType))] public DungeonKey_Type _keyType = DungeonKey_Type.Ruby;
    public GameObject[] _keyVisuals = new GameObject[3];
    public GameObject[] _keyPickupEffects = new GameObject[3];

    [SyncVar(hook = nameof(OnPickupKey))] public bool _isPickedUp = false;

    void OnChangeKeyType(DungeonKey_Type _old, DungeonKey_Type _new)
    {
        for (int i = 0; i < _keyVisuals.Length; i++)
        {
            _keyVisuals[i].SetActive(false);
        }

        _keyVisuals[(int)_new].SetActive(true);
    }

    void OnPickupKey(bool _oldBool, bool _newBool)
    {
        if (_newBool)
        {
            _keyPickupEffects[((int)_keyType)].gameObject.SetActive(true);
        }
    }

    private void Awake()
    {
        _interactTrigger = GetComponent<InteractTrigger>();

        for (int i = 0; i < _keyVisuals.Length; i++)
        {
            _keyVisuals[i].SetActive(false);
        }

        // The hook does not fire for the starting value, so Awake shows the initial key itself.
        _keyVisuals[((int)_keyType)].SetActive(true);
    }

    [ServerCallback]
    public void Init_PickupKey()
    {
        // Stops a repeat interaction from granting the same key twice.
        if(_isPickedUp) { return; }

        _interactTrigger._lastNetID.gameObject.GetComponent<PlayerDungeoneering>().Recieve_DungeonKey(_keyType);
        // Set after handing over the key. The synced change runs OnPickupKey on clients.
        _isPickedUp = true;
    }
}
