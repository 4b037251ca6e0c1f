using UnityEngine;

/// <summary>
/// Data asset for one skill. Rank arguments index _skillRanks from 0; an index outside the array
/// throws before any check runs.
/// </summary>
[CreateAssetMenu(fileName = "skill_", menuName = "ScriptableObjects/Skill/Skill", order = 0)]
public class ScriptableSkill : ScriptableObject
{
    [Header("Skill Indicator (AOE)")]
    public SkillIndicator_Parameters _skillIndicatorParams;
    [Header("Skill Effects")]
    public CastEffectCollection _castEffectCollection;
    [Header("Skill Info")]
    public string _skillName = "New Skill";
    public Sprite _skillIcon = null;
    [TextArea(4, 10)]
    public string _skillDescription = "New Skill Description";
    [Space]
    public SkillControlType _skillControlType = SkillControlType.Standard;
    public SkillTargetType _skillTargetType = SkillTargetType.NoTargetNeeded;
    public SkillType _skillType = SkillType.Offensive;
    public DamageType _damageType = DamageType.Magical;
    [Space]
    [Header("Skill Potency / Ranks")]
    public int _basePotencyValue = 0;
    public SkillRanking[] _skillRanks = new SkillRanking[1];
    [Header("Skill Movement")]
    public float _movementSpeedDecrease = -8.65f;
    public bool _strafeDirection = false;
    public bool _useGlyphEffect = true;
    [Header("Skill Animation")]
    public string _skillChargeAnimation = "Direct";
    public string _skillCastAnimation = "Direct";
    public bool _putawayWeapon = true;
    /// <summary>
    /// Runs in the editor. It clamps potency to zero or more and rebuilds every rank tag from the
    /// skill name with a 1-based rank, so name "Bolt" at index 1 gives "Bolt (Rank 2)".
    /// </summary>
    private void OnValidate()
    {
        if (_basePotencyValue < 0)
        {
            _basePotencyValue = 0;
        }
        for (int i = 0; i < _skillRanks.Length; i++)
        {
            _skillRanks[i]._rankTag = string.Format("{0} (Rank {1})", _skillName, i + 1);
        }
    }
    /// <summary>
    /// Gate for starting a cast. Costs are only checked here, nothing is spent. Only player objects
    /// go on to charge and hand off to PlayerCasting.
    /// </summary>
    public void Init_SkillInput(StatusEntity _obj, int _rankValue)
    {
        SkillRanking _rank = _skillRanks[_rankValue];
        if (_obj._currentMana < _rank._manaCost)
        {
            return;
        }
        // Health is compared with <=, so health equal to the cost refuses the cast, unlike mana
        // and stamina.
        if (_obj._currentHealth <= _rank._healthCost)
        {
            return;
        }
        if (_obj._currentStamina < _rank._staminaCost)
        {
            return;
        }
        if (_obj._isPlayer)
        {
            PlayerCasting _casting = _obj.GetComponent<PlayerCasting>();
            PlayerTargeting _targetting = _obj.GetComponent<PlayerTargeting>();
            PlayerVisual _visual = _obj.GetComponent<PlayerVisual>();
            if (_rank._requiredItem && _rank._requiredItemQuantity > 0)
            {
                PlayerInventory _inventory = _obj.GetComponent<PlayerInventory>();
                if (_inventory._syncInventory.Count == 0)
                {
                    return;
                }
                // The first stack whose name matches decides the check. Quantities in other stacks
                // of the same name are not added. Reaching the last entry with no match refuses
                // the cast.
                for (int i = 0; i < _inventory._syncInventory.Count; i++)
                {
                    if (_inventory._syncInventory[i]._itemName == _rank._requiredItem._itemName)
                    {
                        if (_inventory._syncInventory[i]._quantity < _rank._requiredItemQuantity)
                        {
                            return;
                        }
                        break;
                    }
                    else if (i >= _inventory._syncInventory.Count - 1)
                    {
                        return;
                    }
                }
            }
            // Every target type except NoTargetNeeded needs a selected entity.
            if (_targetting._syncSelectedEntity == null && _skillTargetType != SkillTargetType.NoTargetNeeded)
            {
                return;
            }
            // Clip name is prefix plus suffix: "Direct" gives "spell_chargeDirect".
            _visual.Send_CrossFadeAnim(string.Concat("spell_charge", _skillChargeAnimation), 0.1f, 9, LatencyCheck.IGNORE_LATENCY);
            _casting.Cast_Skill(this);
        }
    }
    /// <summary>
    /// Performs the cast. It repeats the input checks because state can change between charge and
    /// release.
    /// </summary>
    public void Init_SkillBehavior(StatusEntity _obj, int _rankValue)
    {
        SkillRanking _rank = _skillRanks[_rankValue];
        if (_obj._currentMana < _rank._manaCost)
        {
            return;
        }
        if (_obj._currentHealth <= _rank._healthCost)
        {
            return;
        }
        if (_obj._currentStamina < _rank._staminaCost)
        {
            return;
        }
        if (_obj._isPlayer)
        {
            PlayerTargeting _targetting = _obj.GetComponent<PlayerTargeting>();
            PlayerVisual _visual = _obj.GetComponent<PlayerVisual>();
            PlayerMove _movement = _obj.GetComponent<PlayerMove>();
            ChatBehaviour _chat = _obj.GetComponent<ChatBehaviour>();
            if (_rank._requiredItem && _rank._requiredItemQuantity > 0)
            {
                PlayerInventory _inventory = _obj.GetComponent<PlayerInventory>();
                if (_inventory._syncInventory.Count == 0)
                {
                    return;
                }
                for (int i = 0; i < _inventory._syncInventory.Count; i++)
                {
                    if (_inventory._syncInventory[i]._itemName == _rank._requiredItem._itemName)
                    {
                        if (_inventory._syncInventory[i]._quantity < _rank._requiredItemQuantity)
                        {
                            return;
                        }
                        break;
                    }
                    else if (i >= _inventory._syncInventory.Count - 1)
                    {
                        return;
                    }
                }
            }
            if (_targetting._syncSelectedEntity == null && _skillTargetType != SkillTargetType.NoTargetNeeded)
            {
                return;
            }
            _chat.Init_GameLogicMessage(string.Format("Casted {0} (Rank {1}).", _skillName, _rankValue + 1));
            //Movement
            if (_strafeDirection == true)
            {
                _movement.Apply_CastStrafeLock();
            }
            //Visual Effects
            _visual.Local_CrossFadeAnim(string.Concat("spell_cast", _skillCastAnimation), 0f, 9);
            // The rev-up speed is cleared so movement builds up again after casting.
            _movement._currentRevUpSpeed = 0f;
        }
        // This returns before any cost is charged or any item is consumed.
        if (_rank._conditionOutputs.Length == 0 && _rank._skillObjectOutputs.Length == 0)
        {
            Debug.LogError("There are no condition outputs or skill behavior object outputs on this skill you're trying to cast.");
            return;
        }
        // Mana, health and items are only spent on the server. When the item is not found, the
        // loop just ends and the cast goes on.
        if (_obj.isServer)
        {
            if (_rank._requiredItem && _rank._requiredItemQuantity > 0)
            {
                PlayerInventory _inventory = _obj.GetComponent<PlayerInventory>();
                for (int i = 0; i < _inventory._syncInventory.Count; i++)
                {
                    if (_inventory._syncInventory[i]._itemName == _rank._requiredItem._itemName)
                    {
                        if (_inventory._syncInventory[i]._quantity < _rank._requiredItemQuantity)
                        {
                            return;
                        }
                        else if (_inventory._syncInventory[i]._quantity - _rank._requiredItemQuantity <= 0)
                        {
                            _inventory._syncInventory.RemoveAt(i);
                            break;
                        }
                        else
                        {
                            // The entry is rebuilt with every field copied and assigned back
                            // through the indexer, not edited in place.
                            ItemStruct _item = new ItemStruct()
                            {
                                _itemName = _inventory._syncInventory[i]._itemName,
                                _slotNumber = _inventory._syncInventory[i]._slotNumber,
                                _statStruct = _inventory._syncInventory[i]._statStruct,
                                _isEquipped = _inventory._syncInventory[i]._isEquipped,
                                _isAltWeapon = _inventory._syncInventory[i]._isAltWeapon,
                                _maxQuantity = _inventory._syncInventory[i]._maxQuantity,
                                _modifierIndex = _inventory._syncInventory[i]._modifierIndex,
                                _quantity = _inventory._syncInventory[i]._quantity - _rank._requiredItemQuantity
                            };
                            _inventory._syncInventory[i] = _item;
                            break;
                        }
                    }
                }
            }
            // Change_Mana takes the new total, while Subtract_health takes the amount to remove.
            _obj.Change_Mana(_obj._currentMana - _rank._manaCost);
            _obj.Subtract_health(_rank._healthCost);
        }
        for (int _conditionValue = 0; _conditionValue < _rank._conditionOutputs.Length; _conditionValue++)
        {
            // An output applies when its _chance is at least the roll: 1 always applies, 0.25
            // applies about a quarter of the time.
            float _chance = Random.Range(0f, 1f);
            if (_rank._conditionOutputs[_conditionValue]._chance < _chance)
            {
                continue;
            }
            _rank._conditionOutputs[_conditionValue]._scriptableCondition.Apply_ConditionToEntity(_obj);
        }
        for (int _objValue = 0; _objValue < _rank._skillObjectOutputs.Length; _objValue++)
        {
            PlayerCombat _combat = _obj.GetComponent<PlayerCombat>();
            GameObject _skillObject = PoolManager._current.GenerateObject(_rank._skillObjectOutputs[_objValue]._skillObject, string.Empty, 0f);
            SkillObject _objScript = _skillObject.GetComponent<SkillObject>();
            _objScript._scriptSkill = this;
            // The result is truncated toward zero: base 10 at 0.55 gives 5.
            _objScript._potencyValue = (int)(_basePotencyValue * _rank._rankPotencyPercent);
            _objScript._percentageOfStatUsed = _rank._percentageOfStatUsed;
            _skillObject.transform.SetParent(_obj.transform);
            _skillObject.transform.SetParent(null);
            if (_skillObject.GetComponentInChildren<DamageCollider>())
            {
                DamageCollider _damageCol = _skillObject.GetComponentInChildren<DamageCollider>();
                _damageCol._parentObject = _obj._isPlayer.gameObject;
                _damageCol._scriptableConditionSlots = _rank._skillObjectOutputs[_objValue]._skillObjectConditions;
                _damageCol.Get_ParentObjectInfo(_obj._isPlayer.gameObject);
            }
            if (_skillObject.GetComponent<ProjectileObject>())
            {
                ProjectileObject _projObject = _skillObject.GetComponent<ProjectileObject>();
                // Rotated projectiles take the muzzle rotation and add the offset in world axes.
                if (_projObject._applyRotationToParent)
                {
                    _skillObject.transform.SetPositionAndRotation(_combat._rangeWeaponBulletPos.position + _projObject._offsetPosition, _combat._rangeWeaponBulletPos.rotation);
                }
                else
                {
                    // Otherwise only the offset's y is used in world space. Its z is applied along
                    // the muzzle's forward direction and its x is dropped, so (1,2,3) gives 2 up
                    // and 3 forward.
                    Vector3 _initPos = _projObject._offsetPosition;
                    _initPos.z = 0;
                    _initPos.x = 0;
                    _projObject.transform.position = _combat._rangeWeaponBulletPos.position + _initPos;
                    _projObject.transform.position += _combat._rangeWeaponBulletPos.forward * _projObject._offsetPosition.z;
                }
                //Assign Values
                _projObject._parentTransform = _obj.transform;
            }
            else
            {
                // Other skill objects are placed at the muzzle with their rotation left unchanged.
                _skillObject.transform.position = _combat._rangeWeaponBulletPos.position;
            }
        }
    }
}
