/*
 * Turns timed calls from the player's model into combat, movement, visual and sound actions on
 * sibling player components. Awake caches the race model from the parents, and Update casts a
 * sphere down each frame to find the ground material that PlayFootstep later uses to pick a sound
 * and effect. Hitbox methods turn melee hitboxes on and a restartable coroutine turns them off
 * after the weapon type's hitbox time. Most effect and sound methods return early when a main
 * player exists in a different scene, so players in other scenes stay silent and unseen.
 */
using System.Collections;
using UnityEngine;

public class PlayerModelAnimManager : MonoBehaviour
{
    /// <summary>
    /// These four references are never assigned here and most methods use them without null checks,
    /// so they must be set before any call.
    /// </summary>
    [HideInInspector]
    public Player _player;

    [HideInInspector]
    public PlayerCombat _pCombat;

    [HideInInspector]
    public PlayerVisual _pVisual;

    [HideInInspector]
    public PlayerSound _pSound;

    private PlayerRaceModel _raceModel;

    private RaceModelEquipDisplay _raceModelED;

    /// <summary>
    /// Overwritten by Detect_GroundMaterialType and cast to int as an index into the footstep
    /// sounds and effects, so every enum value needs a matching entry.
    /// </summary>
    public GroundMaterial _walkGroundMaterial;

    [Header("Magic Weapon Charge Effect")]
    public ParticleSystem[] _scepterChargeEffects = new ParticleSystem[2];

    /// <summary>
    /// Latch so Set_ZRotation picks a random tilt once per attack; only Init_ResetAllHitboxes
    /// clears it.
    /// </summary>
    private bool _isRandomRotated;

    private void Awake()
    {
        _raceModel = GetComponentInParent<PlayerRaceModel>();
        _raceModelED = GetComponentInParent<RaceModelEquipDisplay>();
    }

    /// <summary>
    /// Cross-fades the Animator above the selected tail to its "Move" state on layer 0; returns
    /// when the race has no tails.
    /// </summary>
    public void Set_TailMovementCondition()
    {
        if (_raceModel._tailDisplays.Length == 0)
        {
            return;
        }
        if (!_raceModel._tailDisplays[_raceModel._SetTailIndex].transform.parent.gameObject)
        {
            return;
        }
        _raceModel._tailDisplays[_raceModel._SetTailIndex].GetComponentInParent<Animator>().CrossFade("Move", 0.5f, 0);
    }

    private void Update()
    {
        Detect_GroundMaterialType();
    }

    private void Detect_GroundMaterialType()
    {
        // Skips sampling while the player is missing or buffering, and for players outside the
        // main player's scene.
        if (!_player || _player._bufferingStatus)
        {
            return;
        }
        Player mainPlayer = Player._mainPlayer;
        if (mainPlayer && mainPlayer.gameObject.scene != base.gameObject.scene)
        {
            return;
        }
        PhysicsScene physicsScene = base.gameObject.scene.GetPhysicsScene();
        Vector3 origin = base.transform.position;
        // The cast starts 3.5 units above the model's pivot, so it still finds the ground when the
        // pivot has sunk slightly into it.
        origin.y = base.transform.position.y + 3.5f;
        RaycastHit hitInfo;
        physicsScene.SphereCast(origin, 0.3f, Vector3.down, out hitInfo, float.PositiveInfinity, LayerMask.GetMask("Ground", "Water"));
        // Pitch is jittered every frame, even when nothing is hit; a race pitch of 1.0 gives a
        // value between about 0.905 and 1.095.
        _pSound._aSrcFootstep.pitch = _raceModel._scriptablePlayerRace._footstepPitch + Random.Range(-0.0946982f, 0.0945692f);
        if (!hitInfo.collider)
        {
            // On a miss the last found material is kept.
            return;
        }
        if (hitInfo.collider.gameObject.GetComponent<GroundType>())
        {
            _walkGroundMaterial = hitInfo.collider.gameObject.GetComponent<GroundType>().groundMaterial;
        }
        else
        {
            // Colliders without a GroundType count as Basic ground.
            _walkGroundMaterial = GroundMaterial.Basic;
        }
    }

    public void Init_AttackMoveForce()
    {
        // Only the owning client writes attack force into PlayerMove.
        if (!_player.isLocalPlayer)
        {
            return;
        }
        PlayerMove pMove = _player.GetComponent<PlayerMove>();
        pMove._attackForceDampen = _pCombat._equippedWeapon.weaponType._attackMoveForceDampen;
        pMove._attackForce = _pCombat._equippedWeapon.weaponType._attackMoveForce;
    }

    /// <summary>
    /// Same as Init_AttackMoveForce but copies the weapon type's charge-attack force and dampen.
    /// </summary>
    public void Init_ChargeAttackMoveForce()
    {
        if (!_player.isLocalPlayer)
        {
            return;
        }
        PlayerMove pMove = _player.GetComponent<PlayerMove>();
        pMove._attackForceDampen = _pCombat._equippedWeapon.weaponType._chargeAttackMoveForceDampen;
        pMove._attackForce = _pCombat._equippedWeapon.weaponType._chargeAttackMoveForce;
    }

    public void Init_RangedWeaponAttack(int _swingState)
    {
        _pCombat.Init_ShootProjectile(_swingState);
    }

    public void Init_HitboxCollider()
    {
        _pCombat._meleeHitBox.enabled = true;
        // Stopping by name first restarts the timer on repeated calls; otherwise an older timer
        // would turn the new hitbox off early.
        StopCoroutine("Reset_Hitboxes");
        StartCoroutine("Reset_Hitboxes");
    }

    public void Init_JumpHitboxCollider()
    {
        // The sound plays only when the jump hitbox turns on, while the eye and air-attack flag
        // are set on every call.
        if (!_pCombat._meleeJumpHitBox.enabled)
        {
            _pCombat._meleeJumpHitBox.enabled = true;
            if (_pSound._aSrcGeneral.enabled)
            {
                _pSound._aSrcGeneral.PlayOneShot(_pSound._airAttackInitSound, 0.45f);
            }
        }
        _pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.Pissed, 2.75f);
        _pCombat._isAirAttacked = true;
    }

    private IEnumerator Reset_Hitboxes()
    {
        // Uses the current weapon type's time, read when the coroutine starts.
        yield return new WaitForSeconds(_pCombat._currentScriptableWeaponType._hitboxTime);
        Init_ResetAllHitboxes();
    }

    public void Init_ResetAllHitboxes()
    {
        _pCombat._meleeHitBox.enabled = false;
        _pCombat._meleeJumpHitBox.enabled = false;
        _pCombat._isAirAttacked = false;
        // Clearing the latch lets the next attack roll a fresh tilt direction.
        _isRandomRotated = false;
    }

    /// <summary>
    /// Both spin methods set preventRotationLerp, which stays set until Reset_Spin clears it.
    /// </summary>
    public void Init_VerticalSpin(float _value)
    {
        _pVisual._raceModelRotater.Alter_RotationValues(new Vector3(_value, 0f, 0f));
        _pVisual._preventRotationLerp = true;
    }

    public void Init_HoriztonalSpin(float _value)
    {
        _pVisual._raceModelRotater.Alter_RotationValues(new Vector3(0f, _value, 0f));
        _pVisual._preventRotationLerp = true;
    }

    public void Init_IFrameTime()
    {
        _player.Set_IFrame(GameManager._current._statLogics._dashIFrameTime);
    }

    public void Set_ZRotation(float _value)
    {
        // Random.Range(1, 3) on ints returns 1 or 2, so the tilt is flipped half the time, e.g. 30
        // becomes -30.
        if (!_isRandomRotated)
        {
            if (Random.Range(1, 3) == 2)
            {
                _value *= -1f;
            }
            _pVisual._raceModelRotater.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, _value));
            _pVisual._preventRotationLerp = true;
        }
        // Set even when skipped, so later calls do nothing until the hitboxes are reset.
        _isRandomRotated = true;
    }

    public void Reset_Spin()
    {
        _pVisual._preventRotationLerp = false;
        // Only the server sends the reset to clients; elsewhere just the local lerp block is
        // lifted.
        if (_pVisual.isServer)
        {
            _pVisual.Rpc_ResetSpinPlayerModel();
        }
    }

    public void Set_WeaponForce(int _index)
    {
        // _index must be within the weapon type's force array.
        _pCombat._meleeHitBox.GetComponent<DamageCollider>()._damageForce = _pCombat._currentScriptableWeaponType._weaponForces[_index];
    }

    public void Init_ChargeEffect(int _value)
    {
        // 0 stops both effects, 1 and 2 start one each, and any other value does nothing.
        switch (_value)
        {
            case 0:
                _scepterChargeEffects[0].Stop();
                _scepterChargeEffects[1].Stop();
                break;
            case 1:
                _scepterChargeEffects[0].Play();
                break;
            case 2:
                _scepterChargeEffects[1].Play();
                break;
        }
    }

    public void PlayDashEffect()
    {
        // The server alone charges stamina, e.g. 100 minus a cost of 25 stores 75 and passes it to
        // Change_Stamina.
        if (_player.isServer)
        {
            StatusEntity statusEntity = _player.GetComponent<StatusEntity>();
            int newStamina = statusEntity._currentStamina = statusEntity._currentStamina - GameManager._current._statLogics._dashStaminaCost;
            _player.GetComponent<StatusEntity>().Change_Stamina(newStamina);
        }
        Player mainPlayer = Player._mainPlayer;
        if (mainPlayer && mainPlayer.gameObject.scene != base.gameObject.scene)
        {
            return;
        }
        // No dash effect while in water.
        if (_player.GetComponentInChildren<PlayerWater>()._isInWater)
        {
            return;
        }
        _pVisual._dashEffect.gameObject.SetActive(value: true);
    }

    public void PlayKnockbackCloudEffect()
    {
        Player mainPlayer = Player._mainPlayer;
        // Plays when there is no main player or it shares this scene.
        if (!(mainPlayer && mainPlayer.gameObject.scene != base.gameObject.scene))
        {
            _pVisual._knockbackCloudEffect.Play();
        }
    }

    public void PlaySound(int _index)
    {
        if (!_player || _player._bufferingStatus)
        {
            return;
        }
        if (!_pSound._aSrcGeneral.enabled)
        {
            return;
        }
        Player mainPlayer = Player._mainPlayer;
        if (mainPlayer && mainPlayer.gameObject.scene != base.gameObject.scene)
        {
            return;
        }
        // _index must be within the general sound list; plays at 0.65 volume.
        _pSound._aSrcGeneral.PlayOneShot(_pSound._generalSounds[_index], 0.65f);
    }

    public void PlayWeaponSwingSound()
    {
        if (!_player || _player._bufferingStatus)
        {
            return;
        }
        if (!_pSound._aSrcGeneral.enabled)
        {
            return;
        }
        Player mainPlayer = Player._mainPlayer;
        if (mainPlayer && mainPlayer.gameObject.scene != base.gameObject.scene)
        {
            return;
        }
        ScriptableWeaponType currentScriptableWeaponType = _pCombat._currentScriptableWeaponType;
        // A missing clip logs a warning instead of playing nothing silently.
        if (currentScriptableWeaponType._swingSfx)
        {
            _pSound._aSrcGeneral.PlayOneShot(currentScriptableWeaponType._swingSfx, 0.45f);
        }
        else
        {
            Debug.LogWarning("Cannot find weapon swing sound in weapon type. Check that.");
        }
    }

    public void PlayWeaponTakeOutSound()
    {
        if (!_player || _player._bufferingStatus)
        {
            return;
        }
        if (!_pSound._aSrcGeneral.enabled)
        {
            return;
        }
        Player mainPlayer = Player._mainPlayer;
        if (mainPlayer && mainPlayer.gameObject.scene != base.gameObject.scene)
        {
            return;
        }
        ScriptableWeaponType currentScriptableWeaponType = _pCombat._currentScriptableWeaponType;
        // Same checks as the swing sound, using the unsheathe clip.
        if (currentScriptableWeaponType._unsheatheSfx)
        {
            _pSound._aSrcGeneral.PlayOneShot(currentScriptableWeaponType._unsheatheSfx, 0.45f);
        }
        else
        {
            Debug.LogWarning("Cannot find weapon take out sound in weapon type. Check that.");
        }
    }

    public void PlayFootstep()
    {
        if (!_player || _player._bufferingStatus)
        {
            return;
        }
        Player mainPlayer = Player._mainPlayer;
        if (mainPlayer && mainPlayer.gameObject.scene != base.gameObject.scene)
        {
            return;
        }
        PlayerMove pMove = GetComponentInParent<PlayerMove>();
        // No steps while movement is locked or the ground ray misses, so airborne frames stay
        // silent.
        if (pMove._movementLockType != MovementLockType.None)
        {
            return;
        }
        if (!pMove.RayGroundCheck())
        {
            return;
        }
        if (_pSound._aSrcFootstep.enabled)
        {
            // Water steps play one fixed sound and no effect; land steps play the sound and effect
            // chosen by the last sampled material.
            if (_player.GetComponentInChildren<PlayerWater>()._isInWater)
            {
                _pSound._aSrcFootstep.PlayOneShot(_pSound._waterWalkStep);
            }
            else
            {
                _pSound._aSrcFootstep.PlayOneShot(_pSound._footstepSounds[(int)_walkGroundMaterial]);
                _pVisual.Play_FootstepEffect((int)_walkGroundMaterial);
            }
        }
    }

    public void Init_EyeCondition(int _index)
    {
        // An infinite eye condition is left alone; otherwise the condition is set from the index
        // with 1.25 as the timing argument.
        if (!_raceModel._eyeConditionIsInfinite)
        {
            _raceModel.Set_EyeCondition((EyeCondition)_index, 1.25f);
        }
    }

    public void Init_MouthCondition(int _index)
    {
        // Mirrors Init_EyeCondition for the mouth.
        if (!_raceModel._mouthConditionIsInfinite)
        {
            _raceModel.Set_MouthCondition((MouthCondition)_index, 1.25f);
        }
    }
}
