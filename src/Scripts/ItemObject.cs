/*
 * A dropped item that is networked with Mirror. On spawn it is pushed upward with a small random
 * sideways kick. The server then runs its physics with extra gravity and stops it on ground, while
 * clients stay kinematic. The server counts down a tag timer and then a destroy timer, flashing
 * the mesh near the end and unspawning at zero. A server-side interaction schedules the unspawn
 * and sends Rpc_Pickup, so clients fly the item toward the player who picked it up.
 */
using UnityEngine;
using Mirror;

public class ItemObject : NetworkBehaviour, IInteractable
{
    private NetworkTransform _netTransform;

    ItemObjectVisual _itemObjVisual = null;

    [Header("Item Object General Parameters")]
    [SyncVar] public NetworkIdentity _taggedID;
    [SyncVar] public ItemStruct _itemStruct;
    /// <summary>
    /// The hook rebuilds the visual whenever clients receive a new currency amount.
    /// </summary>
    [SyncVar(hook = nameof(OnCurrencyApply))] public int _currencyDropAmount;

    [HideInInspector] public ScriptableItem _foundItem;

    public bool _isPickedUp = false;
    [SyncVar] public bool _canPickUp = true;

    public bool _localPickup = false;

    [HideInInspector] public NetworkIdentity _playerPickupParentID;

    [Header("Item Object Physics")]
    public Rigidbody _rb = null;
    [SerializeField] private float _gravityMultiplier = 3.5f;
    [SerializeField] private float _jumpForceAtSpawn = 16.5f;
    bool _canCheckGround = false;

    [Header("Equipment Sync Parameters")]
    [SyncVar] public StatStruct _statStruct;

    [Header("Item Object Timers")]
    [SerializeField] private float _tagResetTimer = 6.5f;
    [SerializeField] private float _destroyObjectTimer = 35.5f;

    float _currentTagResetTimer;
    float _currentDestroyObjectTimer;
    bool _beginDestroy = false;

    #region Server

    [ServerCallback]
    public void OnInteract(NetworkIdentity _netID)
    {
        // The guard stops repeated interactions from queuing more than one unspawn. The 0.6 s
        // delay keeps the object alive while the pickup flight started by Rpc_Pickup plays.
        if(!IsInvoking(nameof(UnspawnObject)))
        {
            Invoke(nameof(UnspawnObject), 0.6f);
        }            

        _itemObjVisual._flashItemMesh = false;
        _itemObjVisual._itemVisualObject.transform.SetParent(transform);

        Rpc_Pickup(_netID);
    }

    [ServerCallback]
    public void UnspawnObject()
    {
        NetworkServer.UnSpawn(gameObject);
        Destroy(gameObject);
    }

    [ServerCallback]
    public void SetItemData(ItemStruct _setItemStruct)
    {
        _itemStruct = _setItemStruct;
    }
    #endregion

    private void OnCurrencyApply(int _oldAmount, int _newAmount)
    {
        if(_newAmount != _oldAmount)
        {
            _itemObjVisual.Apply_ItemObjectVisual();
        }
    }

    private void Awake()
    {
        _netTransform = GetComponent<NetworkTransform>();
        _itemObjVisual = GetComponent<ItemObjectVisual>();
    }

    private void Start()
    {
        // Sideways impulse is random in [-0.8, 0.8] on x and z, and the upward impulse is 16.5 by
        // default.
        _rb.AddForce(Random.Range(-0.8f, 0.8f), _jumpForceAtSpawn, Random.Range(-0.8f, 0.8f), ForceMode.Impulse);
        // Pickup and ground stopping stay off for 1.65 s, so the item can finish its spawn hop
        // first.
        Invoke(nameof(Enable_GroundCheckToVelocityZero), 1.65f);

        _currentTagResetTimer = _tagResetTimer;
        _currentDestroyObjectTimer = _destroyObjectTimer;

        _canPickUp = false;
    }

    private void Update()
    {
        // Only the server simulates the body. Clients are kinematic and take their position from
        // the NetworkTransform.
        _rb.isKinematic = !isServer;

        Client_HandleItemVisualInit();
        Server_HandleItemObjectTimer();

        if(_localPickup && !IsInvoking(nameof(Reset_LocalItemPickup)))
        {
            Invoke(nameof(Reset_LocalItemPickup), 0.15f);
        }
    }

    [ClientCallback]
    void Reset_LocalItemPickup()
    {
        _localPickup = false;
    }

    [ClientCallback]
    void Client_HandleItemVisualInit()
    {
        // This runs once the synced item name arrives. It stops after _foundItem is found, and
        // currency drops skip it.
        if (_itemStruct._itemName != string.Empty && !_foundItem && _currencyDropAmount <= 0)
        {
            _foundItem = GameManager._current.LocateItem(_itemStruct._itemName);
            if (_foundItem != null)
            {
                _itemObjVisual.Apply_ItemObjectVisual();
            }
        }
    }

    [ServerCallback]
    void Server_HandleItemObjectTimer()
    {
        if (_isPickedUp) { return; }

        // A tagged item's tag timer falls at 3.25 per second, so the default 6.5 lasts 2 s. After
        // that the tag is cleared and the destroy countdown starts. Untagged items start the
        // destroy countdown at once.
        if (_taggedID)
        {
            if (_currentTagResetTimer > 0f)
            {
                _currentTagResetTimer -= 3.25f * Time.deltaTime;
            }

            if (_currentTagResetTimer <= 0f)
            {
                _beginDestroy = true;
                _taggedID = null;
                _currentTagResetTimer = 0f;
            }
        }
        else
        {
            _beginDestroy = true;
        }

        Handle_DestroyItemObjectTimer();
    }

    private void Handle_DestroyItemObjectTimer()
    {
        if(!_beginDestroy) { return; }

        if(_currentDestroyObjectTimer > 0f)
        {
            // With the default 35.5 at 3.25 per second, flashing starts at 7.5, about 8.6 s in.
            // Unspawn follows about 2.3 s later.
            _currentDestroyObjectTimer -= 3.25f * Time.deltaTime;
        }

        if(_currentDestroyObjectTimer <= 7.5f && !_itemObjVisual._flashItemMesh)
        {
            _itemObjVisual._flashItemMesh = true;
        }
        if(_currentDestroyObjectTimer <= 0f)
        {
            _currentDestroyObjectTimer = 0f;
            UnspawnObject();
        }
    }

    [ServerCallback]
    void Enable_GroundCheckToVelocityZero()
    {
        _canCheckGround = true;

        _canPickUp = true;

        // A currency drop that is tagged to a player is credited to that player automatically when
        // the spawn delay ends. OnInteract then plays the pickup.
        if(_taggedID != null && _currencyDropAmount > 0)
        {
            string _amtPickupMessage = "Picked up " + GameManager._current._statLogics._currencyName + ". (+" + _currencyDropAmount + ")";
            Player _tagPlayer = _taggedID.GetComponent<Player>();

            _tagPlayer.GetComponent<ChatBehaviour>().Target_GameLogicMessage(_amtPickupMessage);
            _tagPlayer.GetComponent<PlayerInventory>().AddCurrency(_currencyDropAmount);
            OnInteract(_taggedID);
        }
    }

    private void FixedUpdate()
    {
        // Clients run physics only once Rpc_Pickup has marked the item as picked up.
        if(!isServer && !_isPickedUp) { return; }

        // Extra gravity is applied as an impulse on every physics step.
        _rb.AddForce(0f, -_gravityMultiplier, 0f, ForceMode.Impulse);

        if (_isPickedUp && _playerPickupParentID)
        {
            GetComponentInChildren<CapsuleCollider>().enabled = false;

            // The direction is normalized, so the pull toward the player is always 14.5 whatever
            // the distance.
            Vector3 _attractForce = _playerPickupParentID.gameObject.transform.position - transform.position;
            _rb.AddRelativeForce(_attractForce.normalized * 14.5f, ForceMode.Force);
        }

        Handle_CheckItemObjectCollider();
    }

    void Init_FollowPlayerOnPickup() => _itemObjVisual._followPlayerOnPickup = true;

    [ServerCallback]
    private void Handle_CheckItemObjectCollider()
    {
        if (!isServer) { return; }
        if (_isPickedUp) { return; }

        Vector3 _raycastOffset = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        PhysicsScene _physicsScene = gameObject.scene.GetPhysicsScene();

        // The ray reaches 1.25 units down against the Ground layer. Velocity is zeroed only after
        // the spawn delay has enabled ground checks.
        if (_physicsScene.Raycast((_raycastOffset), Vector3.down, 1.25f, LayerMask.GetMask("Ground"), QueryTriggerInteraction.UseGlobal) && _canCheckGround)
        {  
            _rb.velocity = Vector3.zero;
        }

        // Items that fall below y = -125 are removed at once.
        if (transform.position.y <= -125f)
        {
            UnspawnObject();
        }
    }

    [ClientRpc]
    void Rpc_Pickup(NetworkIdentity _netID)
    {
        _canPickUp = false;

        _isPickedUp = true;
        _playerPickupParentID = _netID;

        StopAllCoroutines();
        _itemObjVisual._itemObjectParticle.Stop();
        // Position sync is turned off so each client animates the pickup flight locally. The item
        // is launched up at 12.5, and after 0.35 s the visual starts following the player.
        _netTransform.syncPosition = false;

        _rb.isKinematic = false;
        _rb.velocity = new Vector3(0f, 12.5f, 0f);
        Invoke(nameof(Init_FollowPlayerOnPickup), 0.35f);
    }
}
