using UnityEngine;

/// <summary>
/// Weapon data asset made from the Create menu. The field defaults below apply only to newly
/// created assets; existing assets keep their serialized values.
/// </summary>
[CreateAssetMenu(fileName = "weaponType_", menuName = "ScriptableObjects/Item/Equipment/Weapon Type", order = 5)]
public class ScriptableWeaponType : ScriptableObject
{
    [Header("Weapon Type")]
    public string _weaponTypeName = "New Weapon Type";
    public DamageType _combatType = DamageType.Physical;
    public DamageWeight _damageWeight = DamageWeight.Medium;
    public ScriptableStatAttribute _attributePercentFocus = null;

    [Header("Attack Parameters")]
    public bool _autoAttackOnHold = false;
    public int _maxSwingStates = 3;
    public float _attackSwingCooldown = 0.25f;
    public float _maxComboResetBuffer = 0.85f;
    public float _attackActionBuffer = 0.5f;
    /// <summary>
    /// Both speed decreases default to negative values, so they are stored signed rather than as
    /// magnitudes.
    /// </summary>
    public float _movSpeedDecrease = -8.65f;
    public float _smoothBetweenClips = 0.05f;
    public float _hitboxTime = 0.15f;
    public Vector3 _hitboxScale = new Vector3(3.5f, 3.5f, 3.5f);
    /// <summary>
    /// Empty by default. A weapon type that needs per-swing forces must fill it in the asset.
    /// </summary>
    public float[] _weaponForces = new float[0];
    public float _attackMoveForce = 0f;
    public float _attackMoveForceDampen = 0f;

    [Header("Charge Attack")]
    public bool _allowChargeAttack = false;
    public bool _useChargeInputDirection = false;
    public int _maxChargeIntervals = 0;
    public float _chargeInputBuffer = 0.08f;
    public float _chargeTime = 1f;
    public float _chargeAttackCooldown = 0.5f;
    public float _chargeMovSpeedDecrease = -8.65f;
    public float _chargeAttackMoveForce = 0f;
    public float _chargeAttackMoveForceDampen = 0f;

    [Header("Jump Attack")]
    public bool _allowJumpAttack = false;
    public bool _jumpAtkPersistantDamage = false;
    public float _persistantDamageRate = 0.5f;
    public float _jumpAttackActionBuffer = 0.5f;
    public float _JumpAttackJumpForce = 0f;
    public float _JumpAttackFowardForce = 0f;
    public float _JumpAttackJumpGravityMultiply = 0f;

    [Header("Animation Handles")]
    public string _weaponTypeAttackClipHandle = string.Empty;
    public string[] _weaponTypeChargeAttackHandles = new string[0];
    public string _weaponTypeChargeHandle = string.Empty;
    public string _weaponTypeJumpAttackClipHandle = string.Empty;
    public string _weaponTypeJumpLandClipHandle = string.Empty;
    public string _weaponTypeSheatheClipHandle = string.Empty;
    public string _weaponTypeUnsheatheClipHandle = string.Empty;

    [Header("Model Display")]
    public bool _rightHandWeapon = true;
    public int _rightHandWeaponindex = 0;
    public int _leftHandWeaponIndex = 0;
    public bool _heldOnHip = false;
    public int _hipWeaponIndex = 0;
    public int _backWeaponIndex = 0;

    [Header("Audio")]
    public AudioClip _swingSfx = null;
    public AudioClip _unsheatheSfx = null;
    public AudioClip _chargeWeakSfx = null;
    public AudioClip _chargeSfx = null;
}
