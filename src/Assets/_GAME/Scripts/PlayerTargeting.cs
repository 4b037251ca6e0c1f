/*
 * Lets the local player pick a StatusEntity as target and keeps that choice valid. Update drops
 * the target once it is dead, in another scene or out of range, or when the player is not active,
 * and turns the player toward it. Init_TargetSelection stores a skill slot and starts cursor
 * picking. A left click then checks the clicked entity against that skill's target type, selects
 * it and selects the skill again through PlayerCasting. Every change of target goes through
 * Client_SelectTarget, which also tells the server.
 */
using UnityEngine;
using Mirror;

public class PlayerTargeting : NetworkBehaviour
{
    private Player _player = null;
    private PlayerCasting _pCasting = null;
    private StatusEntity _statusEntity = null;

    [Header("Targeting")]
    [SyncVar] public StatusEntity _syncSelectedEntity = null;
    public StatusEntity _targetedEntity = null;
    [Tooltip("True while the player is picking a target for a skill with the cursor.")]
    public bool _isTargetingEntity = false;
    [SerializeField] private float _maxTargetDistance = 35f;
    private int _pendingSkillSlot = -1;

    private void Awake()
    {
        _player = GetComponent<Player>();
        _pCasting = GetComponent<PlayerCasting>();
        _statusEntity = GetComponent<StatusEntity>();
    }

    private void Update()
    {
        // Only the owning client reads input and keeps the target; other copies learn the choice
        // through _syncSelectedEntity.
        if (!isLocalPlayer) { return; }

        // The target is dropped when it dies, leaves or is too far, or when the player is down.
        if (_targetedEntity && (_targetedEntity._currentHealth <= 0 || _player._currentPlayerCondition != PlayerCondition.Active
            || _targetedEntity.gameObject.scene != gameObject.scene || Vector3.Distance(transform.position, _targetedEntity.transform.position) > _maxTargetDistance))
        {
            Client_SelectTarget(null);
        }
        else if (!_targetedEntity && (object)_targetedEntity != null)
        {
            // A destroyed target tests false under Unity's null check while the C# reference is
            // still set, so this clears that stale reference.
            Client_SelectTarget(null);
        }

        if (_isTargetingEntity) { Handle_TargetSelection(); }

        // Skills aim where the player faces: face the target.
        if (_targetedEntity)
        {
            Vector3 _dir = _targetedEntity.transform.position - transform.position;
            _dir.y = 0f;
            // Lerp clamps its factor: at 60 fps 36.5 × 1/60 ≈ 0.61 of the remaining turn is done
            // each frame, and below about 36.5 fps the player snaps straight to face the target.
            if (_dir != Vector3.zero) { transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(_dir), 36.5f * Time.deltaTime); }
        }
    }

    // Called by PlayerCasting when a skill needing a target is selected with none chosen.
    public void Init_TargetSelection(int _skillSlot)
    {
        _pendingSkillSlot = _skillSlot;
        _isTargetingEntity = true;
    }

    void Handle_TargetSelection()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Mouse1) || _player._currentPlayerCondition != PlayerCondition.Active)
        {
            _isTargetingEntity = false;
            return;
        }

        if (!Input.GetKeyDown(KeyCode.Mouse0) || !CameraFunction._current) { return; }

        Ray _ray = CameraFunction._current._mainCamera.ScreenPointToRay(Input.mousePosition);
        RaycastHit _hit;
        // The ray is cast in the physics scene of the player's own scene, which matters where
        // scenes are loaded with their own physics.
        if (!gameObject.scene.GetPhysicsScene().Raycast(_ray.origin, _ray.direction, out _hit, 1000f, Physics.AllLayers, QueryTriggerInteraction.Ignore)) { return; }   // all layers: creep bodies lie on Ignore Raycast

        StatusEntity _entity = _hit.collider.GetComponentInParent<StatusEntity>();
        // A click on nothing valid leaves picking on, so the player can simply click again.
        if (!Is_ValidTarget(_entity)) { return; }

        _isTargetingEntity = false;
        Client_SelectTarget(_entity);
        if (_pendingSkillSlot > -1) { _pCasting.Client_SelectSkill(_pendingSkillSlot); }
        _pendingSkillSlot = -1;
    }

    bool Is_ValidTarget(StatusEntity _entity)
    {
        if (!_entity || _entity._currentHealth <= 0) { return false; }
        // With no skill waiting, or an empty slot, any living entity is accepted.
        if (_pendingSkillSlot < 0 || !_pCasting._skillLoadoutSlots[_pendingSkillSlot]._scriptSkill) { return true; }

        switch (_pCasting._skillLoadoutSlots[_pendingSkillSlot]._scriptSkill._skillTargetType)
        {
            case SkillTargetType.TargetEnemy: return _entity != _statusEntity && (_entity._isCreep || _entity._isPlayer);
            // Any player passes, the caster included.
            case SkillTargetType.TargetFriendly: return _entity._isPlayer;
            default: return true;
        }
    }

    // Sets (or with null clears) the local target: the target display, the entity's targeted flag and the synced selection.
    public void Client_SelectTarget(StatusEntity _entity)
    {
        // The old flag is cleared before the new one is set, so selecting the same entity again
        // still ends with its flag true.
        if (_targetedEntity) { _targetedEntity._isTargeted = false; }
        _targetedEntity = _entity;
        if (_entity) { _entity._isTargeted = true; }

        if (TargetInfoDisplayManager._current) { TargetInfoDisplayManager._current._setStatusEntityTarget = _entity; }
        Cmd_SelectEntity(_entity);
    }

    [Command]
    void Cmd_SelectEntity(StatusEntity _entity)
    {
        _syncSelectedEntity = _entity;
    }
}
