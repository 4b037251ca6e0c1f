/*
 * Runs the local player's interactions each frame. A small sphere around the player finds at most
 * one object on the Interactable layer, and a context prompt and a floating reticle mark it.
 * Holding the interact key then sends a Mirror command so the server applies the pickup, portal,
 * trigger or podium effect. Update runs the control pass, then the reticle pass, then the
 * countdown of _currentCommandBuffer, which each handler sets after a send; while the countdown is
 * above zero, _unableToInteract stays true and no new command goes out. The world portal path
 * opens the zone selection menu and frees the cursor, and the blocked or empty paths close it
 * again.
 */
using UnityEngine;
using UnityEngine.Events;

using Mirror;
using TMPro;

public class PlayerInteract : NetworkBehaviour
{
    /// <summary>
    /// Sibling components on the same player object, cached in Awake; the methods below dereference
    /// them without null checks, so each one must be present.
    /// </summary>
    private Player _player = null;
    private PlayerMove _pMove = null;
    private PlayerCombat _pCombat = null;
    private PlayerInventory _pInventory = null;
    private PlayerVisual _pVisual = null;
    private PlayerSound _pSound = null;
    private PlayerTargeting _pTargeting = null;

    /// <summary>
    /// Open UI only blocks interaction while the zone selection menu is closed, but the tab menu
    /// open together with that menu blocks it again; a running command buffer also counts as
    /// blocked, which is what throttles repeated sends.
    /// </summary>
    private bool _unableToInteract
    {
        get
        {
            if (_player._inChat)
            {
                return true;
            }
            else if (_player._inUI && !ZoneSelectionManager._current._isOpen)
            {
                return true;
            }
            else if (TabMenu._current._isOpen && ZoneSelectionManager._current._isOpen)
            {
                return true;
            }
            else if (_player._bufferingStatus)
            {
                return true;
            }
            else if (_bufferCommandRequest)
            {
                return true;
            }
            else if (_player._currentPlayerAction != PlayerAction.Idle || _player._currentPlayerCondition != PlayerCondition.Active)
            {
                return true;
            }
            else if (_pCombat._isChargingWeapon || _pTargeting._isTargetingEntity)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Seconds left before another command may be sent; handlers set it after a send (0.1 for
    /// items, up to 2.35 for portals) and Handle_CommandBufferParams counts it down and copies
    /// "above zero" into _bufferCommandRequest.
    /// </summary>
    private float _currentCommandBuffer = 0f;
    private bool _bufferCommandRequest = false;

    /// <summary>
    /// Target the reticle is placed over; the item, trigger and podium handlers set it, and an
    /// empty sphere query clears it.
    /// </summary>
    private Transform _interactableObj = null;

    [Header("Interact Reticle")]
    [SerializeField] private Transform _interactReticleObject = null;
    [SerializeField] private Transform _interactReticleContainer = null;
    [SerializeField] private GameObject _interactReticlePrefab = null;

    /// <summary>
    /// Uses GetKey, so this is true on every frame the key is held; only the command buffer keeps a
    /// held key from sending a command each frame.
    /// </summary>
    private bool _isInteractionInput
    {
        get
        {
            return Input.GetKey(InputControlManager.current.interact);
        }
    }
    private void Awake()
    {
        _player = GetComponent<Player>();
        _pInventory = GetComponent<PlayerInventory>();
        _pMove = GetComponent<PlayerMove>();
        _pCombat = GetComponent<PlayerCombat>();
        _pVisual = GetComponent<PlayerVisual>();
        _pSound = GetComponent<PlayerSound>();
        _pTargeting = GetComponent<PlayerTargeting>();

        // Starts hidden; it first appears when Handle_InteractReticleDisplay has a target.
        _interactReticleObject.gameObject.SetActive(false);
    }

    private void Update()
    {
        // Only the owning client runs interaction; while status is buffering or the condition is
        // not Active, none of the three passes run, so the buffer countdown pauses too.
        if (!isLocalPlayer)
            return;

        if (_player._bufferingStatus)
            return;

        if (_player._currentPlayerCondition != PlayerCondition.Active)
            return;

        // The control pass picks the target and may set a new buffer, the reticle pass then uses
        // that target, and the countdown runs last, so a fresh buffer turns _bufferCommandRequest
        // true at the end of this frame and blocks from the next one.
        Handle_InteractControl();
        Handle_InteractReticleDisplay();
        Handle_CommandBufferParams();
    }

    [ClientCallback]
    private void Handle_CommandBufferParams()
    {
        if (!NetworkClient.active) return;

        // Example: a 0.65 buffer at 60 frames per second drops about 0.0167 per frame and expires
        // after roughly 39 frames; ending slightly below zero still counts as expired.
        if (_currentCommandBuffer > 0)
        {
            _currentCommandBuffer -= Time.deltaTime;
        }

        _bufferCommandRequest = _currentCommandBuffer > 0;
    }

    [ClientCallback]
    private void Handle_InteractReticleDisplay()
    {
        if (!NetworkClient.active) return;

        if (_player._currentPlayerCondition != PlayerCondition.Active)
        {
            DisableInteractReticle();
            return;
        }

        // Hides the reticle when interaction is blocked or nothing is targeted; the reticle check
        // skips this when the reticle object is gone.
        if ((_unableToInteract || _interactableObj == default) && _interactReticleObject)
        {
            DisableInteractReticle();
            return;
        }

        if (_interactableObj == default)
            return;

        // Items already picked up, and currency drops tagged to a player, get no reticle.
        if (_interactableObj.GetComponent<ItemObject>())
        {
            ItemObject _itemObj = _interactableObj.GetComponent<ItemObject>();
            if (_itemObj._isPickedUp || (_itemObj._currencyDropAmount > 0 && _itemObj._taggedID))
            {
                _interactReticleObject.gameObject.SetActive(false);
                return;
            }
        }

        // The reticle is parented to the player only after being hidden, so this runs once per new
        // appearance: it plays the blip, pops the scale to 9.5 and moves the reticle to world
        // space.
        if (_interactReticleObject.transform.parent != null)
        {
            _pSound._aSrcInteractBlip.Play();
            _interactReticleObject.localScale = Vector3.one * 9.5f;
            _interactReticleObject.SetParent(null);
        }

        _interactReticleObject.gameObject.SetActive(true);

        // Follows the target every frame, 0.45 units above its origin.
        _interactReticleObject.position = _interactableObj.transform.position + new Vector3(0f, 0.45f, 0f);
    }

    [ClientCallback]
    private void Handle_InteractControl()
    {
        if (!NetworkClient.active) return;

        // Blocked: park the reticle on the player, clear the prompt and portal caption, and close
        // the zone selection menu with the camera and cursor locked again.
        if (_unableToInteract)
        {
            if (_interactReticleObject)
            {
                _interactReticleObject.SetParent(transform);
            }

            InGameUI._current.ContextPrompt(false, string.Empty);
            InGameUI._current.DisablePortalCaption();
            if (ZoneSelectionManager._current._isOpen)
            {
                CameraFunction._current.unlockedCamera = false;
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;

                ZoneSelectionManager._current._isOpen = false;
            }
            return;
        }

        if (_interactReticleObject)
        {
            // Shrinks the popped reticle toward 2.5; at 60 fps the factor is about 0.425, so 9.5
            // becomes about 6.5 after one frame, and below about 25.5 fps Lerp clamps the factor
            // to 1 and the scale snaps to 2.5.
            _interactReticleObject.localScale = Vector3.Lerp(_interactReticleObject.localScale, Vector3.one * 2.5f, 25.5f * Time.deltaTime);
        }
        else
        {
            // Recreates the reticle from the prefab under the container when the reference is
            // gone.
            GameObject _instance = Instantiate(_interactReticlePrefab, transform.position, Quaternion.identity, _interactReticleContainer);
            _interactReticleObject = _instance.transform;
        }

        // The non-allocating query fills at most this one slot, so only one interactable is
        // considered per frame and the slot stays null when nothing is hit; it runs in the
        // player's own scene's physics scene and ignores trigger colliders.
        Collider[] _colliders = new Collider[1];
        UnityEngine.SceneManagement.Scene _scene = gameObject.scene;
        PhysicsScene _physicsScene = _scene.GetPhysicsScene();

        Vector3 _orbPos = transform.position;
        _physicsScene.OverlapSphere(_orbPos, 2.35f, _colliders, LayerMask.GetMask("Interactable"), QueryTriggerInteraction.Ignore);

        for (int i = 0; i < _colliders.Length; i++)
        {
            // Nothing in range: clear prompt and caption, close the zone menu, and drop the target
            // so the reticle hides.
            if (_colliders[i] == null)
            {
                InGameUI._current.ContextPrompt(false, string.Empty);
                InGameUI._current.DisablePortalCaption();
                if (ZoneSelectionManager._current._isOpen)
                {
                    CameraFunction._current.unlockedCamera = false;
                    Cursor.lockState = CursorLockMode.Locked;
                    Cursor.visible = false;

                    ZoneSelectionManager._current._isOpen = false;
                }
                _interactableObj = null;
                continue;
            }

            // Components are checked in a fixed order (item, portal, world portal, trigger,
            // podium) and the first match is handled; a continue skips the object, which with one
            // slot ends the loop and leaves the target unchanged.
            ItemObject _foundItemObj = null;
            if (_colliders[i].gameObject.TryGetComponent<ItemObject>(out _foundItemObj))
            {
                if (!_foundItemObj) continue;
                // Items tagged to another player are ignored; untagged items and items tagged to
                // this player go through.
                if (_foundItemObj._taggedID && _foundItemObj._taggedID != netIdentity) continue;
                Handle_ItemObjectInteractQueue(_foundItemObj);
                break;
            }

            Portal _foundPortal = null;
            if (_colliders[i].gameObject.TryGetComponent<Portal>(out _foundPortal))
            {
                // Portals, world portals and podiums can't be used mid-jump.
                if (_pMove._currentMovementAction == MovementAction.Jumping) continue;
                if (!_foundPortal._isPortalOpen) continue;
                Handle_PortalInteractQueue(_foundPortal);
                break;
            }

            WorldPortal _foundWorldPortal = null;
            if (_colliders[i].gameObject.TryGetComponent<WorldPortal>(out _foundWorldPortal))
            {
                if (_pMove._currentMovementAction == MovementAction.Jumping) continue;
                Handle_WorldPortalInteractQueue(_foundWorldPortal);
                break;
            }

            InteractTrigger _foundTrigger = null;
            if (_colliders[i].gameObject.TryGetComponent<InteractTrigger>(out _foundTrigger))
            {
                // Only triggers that need the interact key and have not fired yet are offered.
                if (!_foundTrigger._requireInteractionKey) continue;
                if (_foundTrigger._wasInteractedWith) continue;
                Handle_GameTriggerInteractQueue(_foundTrigger);
                break;
            }

            PortalPodium _portalPodium = null;
            if (_colliders[i].gameObject.TryGetComponent<PortalPodium>(out _portalPodium))
            {
                if (_pMove._currentMovementAction == MovementAction.Jumping) continue;
                // A podium outside the player's current field zone instance ends the whole control
                // pass with return, not just this object.
                FieldZoneInstance _fZI = _player._playerMapInstance.GetComponent<FieldZoneInstance>();
                if (_fZI != _portalPodium._fieldZoneInstance) return;
                if (_portalPodium._podiumActivated) continue;
                Handle_PortalPodiumInteractQueue(_portalPodium);
            }
        }

        if (_bufferCommandRequest)
        {
            InGameUI._current.ContextPrompt(false, string.Empty);
        }
    }

    /// <summary>
    /// Server side: if the trigger needs a dungeon key, checks this player's matching key and
    /// replies in chat and stops when it is missing; key types outside these three cases pass
    /// unchecked. Otherwise records this player as the trigger's last user before invoking it.
    /// </summary>
    [Command]
    private void Cmd_InteractWithTrigger(NetworkIdentity _triggerID)
    {
        InteractTrigger _foundTrigger = _triggerID.GetComponent<InteractTrigger>();

        PlayerDungeoneering _pDungeoneer = GetComponent<PlayerDungeoneering>();
        ChatBehaviour _chatBehaviour = GetComponent<ChatBehaviour>();

        if (_foundTrigger._requireDungeonKey)
        {
            switch (_foundTrigger._dungeonKeyType)
            {
                case DungeonKey_Type.Ruby:
                    if (!_pDungeoneer._hasRubyKey)
                    {
                        _chatBehaviour.Target_RecieveMessage("The door is locked. It needs a Ruby Key.");
                        return;
                    }
                    break;
                case DungeonKey_Type.Sapphire:
                    if (!_pDungeoneer._hasSapphireKey)
                    {
                        _chatBehaviour.Target_RecieveMessage("The door is locked. It needs a Sapphire Key.");
                        return;
                    }
                    break;
                case DungeonKey_Type.Emerald:
                    if (!_pDungeoneer._hasEmeraldKey)
                    {
                        _chatBehaviour.Target_RecieveMessage("The door is locked. It needs an Emerald Key.");
                        return;
                    }
                    break;
            }
        }

        _foundTrigger._lastNetID = GetComponent<NetworkIdentity>();
        _foundTrigger.Init_InvokeTrigger();
        _currentCommandBuffer = 0.85f;
    }

    /// <summary>
    /// Marks the trigger as target and shows the prompt each frame it is in range; on a held key it
    /// plays the button animation, sends the command and sets a 0.85 second buffer.
    /// </summary>
    [ClientCallback]
    private void Handle_GameTriggerInteractQueue(InteractTrigger _foundTrigger)
    {
        if (!NetworkClient.active) return;

        _interactableObj = _foundTrigger.transform;

        InGameUI._current.ContextPrompt(true, "INTERACT");

        if (!_isInteractionInput)
            return;

        _pVisual.Send_CrossFadeAnim("interact_button", 0.1f, 7, LatencyCheck.IGNORE_LATENCY);
        Cmd_InteractWithTrigger(_foundTrigger.netIdentity);
        _currentCommandBuffer = 0.85f;
    }

    /// <summary>
    /// Server side: puts the weapon away and hands the portal this player's identity; the buffer
    /// written here is on the instance running the command, while the client's own timer is set in
    /// the matching handler.
    /// </summary>
    [Command]
    private void Cmd_InteractWithPortal(NetworkIdentity _playerID, Portal _portal)
    {
        _pCombat._currentSheathCondition = WeaponSheatheCondition.PutAway;
        _portal.OnInteract(netIdentity);
        _currentCommandBuffer = 2.35f;
    }

    [ClientCallback]
    private void Handle_PortalInteractQueue(Portal _foundPortal)
    {
        if (!NetworkClient.active) return;

        // The caption shows even for a field zone portal that can't be used; only the TELEPORT
        // prompt and the send are skipped.
        InGameUI._current.PortalCaptionPrompt(_foundPortal._scenePortal._portalCaptionTitle ?? "");

        // GetType equality matches only the exact FieldZonePortal type, so a subclass of it skips
        // this check.
        if (_foundPortal.GetType() == typeof(FieldZonePortal))
        {
            FieldZonePortal fPortal = (FieldZonePortal)_foundPortal;
            if (!fPortal._canUsePortal)
            {
                return;
            }
        }

        InGameUI._current.ContextPrompt(true, "TELEPORT");

        if (!_isInteractionInput)
            return;

        GetComponent<PlayerGroundConstraint>().Init_ResetConstraint(0.1f);

        Cmd_InteractWithPortal(netIdentity, _foundPortal);

        InGameUI._current.DisablePortalCaption();

        _pSound._aSrcGeneral.PlayOneShot(_pSound._portalInteract, 0.85f);

        _pVisual.Send_CrossFadeAnim("Idle", 0f, 0, LatencyCheck.IGNORE_LATENCY);

        // Portals with a sub-scene get the 2.35 second buffer; others get 0.65.
        if (_foundPortal._scenePortal._subScene != string.Empty)
        {
            _currentCommandBuffer = 2.35f;
        }
        else
        {
            _currentCommandBuffer = 0.65f;
        }
    }

    /// <summary>
    /// Each frame in range, this portal becomes the zone manager's current portal and the menu
    /// stays open with a free cursor and camera. Entries are refreshed and the selection reset to 0
    /// only when the menu opens, so the player's choice survives later frames.
    /// </summary>
    [ClientCallback]
    private void Handle_WorldPortalInteractQueue(WorldPortal _foundWorldPortal)
    {
        if (!NetworkClient.active) return;

        ZoneSelectionManager._current._worldPortal = _foundWorldPortal;

         if (!ZoneSelectionManager._current._isOpen)
        {
            ZoneSelectionManager._current.Refresh_ZoneEntries();
            _foundWorldPortal._SelectedPortalEntry = 0;
        }

        ZoneSelectionManager._current._isOpen = true;

        InGameUI._current.ContextPrompt(true, "TELEPORT");

        Cursor.lockState = CursorLockMode.None;
        CameraFunction._current.unlockedCamera = true;
        Cursor.visible = true;

        if (!_isInteractionInput)
            return;

        // Sends the selected slot's sub-scene and spawn tag through the player's scene transport
        // command.
        _player.Cmd_SceneTransport(_foundWorldPortal._worldPortalSlots[_foundWorldPortal._selectedPortalEntry]._subScene, _foundWorldPortal._worldPortalSlots[_foundWorldPortal._selectedPortalEntry]._spawnPointTag);

        _pSound._aSrcGeneral.PlayOneShot(_pSound._portalInteract, 0.85f);
        _pVisual.Send_CrossFadeAnim("Idle", 0f, 0, LatencyCheck.IGNORE_LATENCY);

        // A non-empty sub-scene gives the 2.35 second buffer, otherwise 0.65.
        if (_foundWorldPortal._worldPortalSlots[_foundWorldPortal._SelectedPortalEntry]._subScene != string.Empty)
        {
            _currentCommandBuffer = 2.35f;
        }
        else
        {
            _currentCommandBuffer = 0.65f;
        }
    }

    /// <summary>
    /// Server side pickup: turns away missing, picked-up or unpickable items, items tagged to
    /// another player, and items in another scene or too far away. Then it credits currency or
    /// queues the item, tells the owning client, and marks the item picked up.
    /// </summary>
    [Command]
    private void Cmd_InteractWithItemObject(NetworkIdentity _playerID, NetworkIdentity _itemObjNetdID)
    {
        if (_itemObjNetdID == null) return;

        ItemObject _itemObj = _itemObjNetdID.GetComponent<ItemObject>();

        if (_itemObj._isPickedUp) return;
        if (!_itemObj._canPickUp) return;
        // Only an item left to this player or to anyone, within its reach (the interact sphere, the item's size and the client's lead).
        if (_itemObj._taggedID && _itemObj._taggedID != netIdentity) return;
        if (_itemObj.gameObject.scene != gameObject.scene || Vector3.Distance(_itemObj.transform.position, transform.position) > 3.5f) return;

        // Currency is added on the server and reported in chat; other items only go to
        // _pickedUpItems here, and Target_PickupItem then has the owning client call Cmd_GetItem.
        if (_itemObj._currencyDropAmount > 0)
        {
            string _msg = string.Format("Picked up {0}. (+{1})", GameManager._current._statLogics._currencyName, _itemObj._currencyDropAmount);
            GetComponent<ChatBehaviour>().Target_GameLogicMessage(_msg);
            _pInventory.AddCurrency(_itemObj._currencyDropAmount);
        }
        else
        {
            _pInventory._pickedUpItems.Add(_itemObj._itemStruct);
        }

        Target_PickupItem(_itemObj);

        _itemObj.OnInteract(netIdentity);
        // Set after OnInteract; the _isPickedUp check above is what turns away later commands for
        // the same item.
        _itemObj._isPickedUp = true;

        _currentCommandBuffer = 0.25f;
    }

    /// <summary>
    /// Runs on the owning client: currency drops only play the sound, since the server already
    /// added the amount; other items play it and call Cmd_GetItem with the item struct, 0 and
    /// false; a null reference does nothing.
    /// </summary>
    [TargetRpc]
    private void Target_PickupItem(ItemObject _itemObj)
    {
        if (_itemObj != null && _itemObj._currencyDropAmount > 0)
        {
            _pSound._aSrcItemPickup.Play();
        }
        else
        {
            if (_itemObj == null)
            {
                return;
            }

            _pSound._aSrcItemPickup.Play();
            _pInventory.Cmd_GetItem(_itemObj._itemStruct, 0, false);
        }
    }

    /// <summary>
    /// Client side request: skips items that can't be picked up or that this client already
    /// requested, shows the prompt, and on a held key checks inventory room for the item's category
    /// before sending the command.
    /// </summary>
    [ClientCallback]
    private void Handle_ItemObjectInteractQueue(ItemObject _foundItemObj)
    {
        if (!NetworkClient.active) return;

        if (!_foundItemObj._canPickUp) return;
        if (_foundItemObj._localPickup) return;

        _interactableObj = _foundItemObj.transform;

        if (!_foundItemObj._isPickedUp)
        {
            InGameUI._current.ContextPrompt(true, "PICK UP");
        }
        else
        {
            InGameUI._current.ContextPrompt(false, string.Empty);
        }

        if (!_isInteractionInput)
            return;

        // Room checks only run when _foundItem is set; an item flagged as neither equipment nor
        // consumable counts as a trade item.
        if (_foundItemObj._foundItem)
        {
            bool _isDefault = !_foundItemObj._foundItem._isEquipmentItem && !_foundItemObj._foundItem._isConsumableItem;
            bool _isEquip = _foundItemObj._foundItem._isEquipmentItem;
            bool _isConsumable = _foundItemObj._foundItem._isConsumableItem;

            if (_isDefault)
            {
                // With trade slots full, the pickup still goes ahead if a same-named stack is
                // below its max. Example: inventory [A 5/5, B 2/10], picking up A with max 5: i=0
                // is a full A, i=1 is B and the last index, so the error shows; with [A 3/5] the
                // loop breaks and the pickup proceeds. An empty list runs no iterations and allows
                // it.
                if (_pInventory._usedTradeItemSlots >= _pInventory._maxInventoryStruct._maxTradeItemSlots)
                {
                    for (int i = 0; i < _pInventory._syncInventory.Count; i++)
                    {
                        if (_pInventory._syncInventory[i]._itemName == _foundItemObj._foundItem._itemName && _pInventory._syncInventory[i]._quantity >= _foundItemObj._foundItem._maxStackAmount)
                        {
                            if (i >= _pInventory._syncInventory.Count - 1)
                            {
                                ErrorPromptTextManager.current.Init_ErrorPrompt("Full Trade Item Inventory");
                                return;
                            }
                        }
                        else if (_pInventory._syncInventory[i]._itemName == _foundItemObj._foundItem._itemName && _pInventory._syncInventory[i]._quantity < _foundItemObj._foundItem._maxStackAmount)
                        {
                            break;
                        }

                        if (i >= _pInventory._syncInventory.Count - 1)
                        {
                            ErrorPromptTextManager.current.Init_ErrorPrompt("Full Trade Item Inventory");
                            return;
                        }
                    }
                }
            }

            // Consumables and equipment get no stacking check; a full slot count alone blocks
            // them.
            if (_isConsumable)
            {
                if (_pInventory._usedConsumableItemSlots >= _pInventory._maxInventoryStruct._maxConsumableItemSlots)
                {
                    ErrorPromptTextManager.current.Init_ErrorPrompt("Full Consumable Inventory");
                    return;
                }
            }

            if (_isEquip)
            {
                if (_pInventory._usedEquipmentSlots >= _pInventory._maxInventoryStruct._maxEquipmentSlots)
                {
                    ErrorPromptTextManager.current.Init_ErrorPrompt("Full Equipment Inventory");
                    return;
                }
            }
        }

        Cmd_InteractWithItemObject(netIdentity, _foundItemObj.netIdentity);
        // Marks the item as requested so later frames skip it, and the 0.1 second buffer throttles
        // the held key.
        _foundItemObj._localPickup = true;
        _currentCommandBuffer = 0.1f;
    }

    /// <summary>
    /// Server side: finds the podium by the index the client located in the player's field zone
    /// instance's session list, and passes the sent player identity to OnInteract.
    /// </summary>
    [Command]
    private void Cmd_InteractWithPortalPodium(NetworkIdentity _playerID, int _podiumIndex)
    {
        FieldZoneInstance _fZI = _player._playerMapInstance.GetComponent<FieldZoneInstance>();
        _fZI._sessionPortalPodiums[_podiumIndex].OnInteract(_playerID);

        _currentCommandBuffer = 2.35f;
    }

    /// <summary>
    /// Returns when already hidden, so calling it on every blocked frame does nothing more;
    /// otherwise it parks the reticle on the player at its origin and hides it, and that parenting
    /// is what makes the next display blip and pop again.
    /// </summary>
    private void DisableInteractReticle()
    {
        if (!_interactReticleObject.gameObject.activeInHierarchy) return;

        _interactReticleObject.SetParent(transform);
        _interactReticleObject.localPosition = Vector3.zero;
        _interactReticleObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// Searches the session list for this podium and sends its index; if the podium is not in the
    /// list, no command or animation goes out, but the 0.65 second buffer is still set.
    /// </summary>
    [ClientCallback]
    private void Handle_PortalPodiumInteractQueue(PortalPodium _portalPodium)
    {
        if (!NetworkClient.active) return;

        InGameUI._current.ContextPrompt(true, "ACTIVATE");
        _interactableObj = _portalPodium.transform;

        if (!_isInteractionInput)
            return;

        FieldZoneInstance _fZI = _player._playerMapInstance.GetComponent<FieldZoneInstance>();

        for (int i = 0; i < _fZI._sessionPortalPodiums.Length; i++)
        {
            if (_fZI._sessionPortalPodiums[i] == _portalPodium)
            {
                Cmd_InteractWithPortalPodium(netIdentity, i);
                _pVisual.Send_CrossFadeAnim("interact_button", 0.1f, 7, LatencyCheck.IGNORE_LATENCY);
                break;
            }
        }

        _currentCommandBuffer = 0.65f;
    }
}
