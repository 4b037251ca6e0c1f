/*
 * Drives the six-slot skill action bar from the local player's state each frame. Update waits for
 * Player._mainPlayer, caches the player's components again, then runs the cast bar, the per-slot
 * display and hotkeys, and the cooldown overlays, in that order. Each slot's icon colour doubles
 * as its usable flag: Handle_Actionkeys resets it to the default colour and then greys it for any
 * blocking condition, and OnActionkeyPress reads that colour to pick press or cancel feedback. The
 * public press, click and tooltip methods rely on the references Update cached.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class ActionBarManager : MonoBehaviour
{
    // Action Bar Config -- Private Class Based Variables
    Player _player;
    PlayerCasting _pCast;
    PlayerCombat _pCombat;
    PlayerInventory _pInventory;
    PlayerMove _pMove;
    StatusEntity _statusEntity;
    /// <summary>
    /// Cast time of the current skill rank, used as the divisor for the cast bar fill.
    /// </summary>
    float castBarMaxFill;
    float _globalCoolDownFillAmount;

    [Header("Actionbar Manager")]
    public RectTransform[] _actionSlotTransforms = new RectTransform[6];
    [SerializeField] ActionSlot[] _actionSlots = new ActionSlot[6];

    [SerializeField] GameObject _castBarObject = null;
    [SerializeField] Image _castBarImage = null;
    [SerializeField] Text _castBarTag = null;
    public Sprite _emptySkillIcon = null;
    public Color _defaultIconColor = Color.white;
    public Color _inactiveIconColor = Color.grey;

    [Header("Tooltip Config")]
    [SerializeField] Vector3 _skillToolTipAnchor = 
        new Vector3(0, 160, 0);
    /// <summary>
    /// Set by Init_SkillToolTip to the slot whose tooltip is open; Disable_SkillToolTip clears
    /// _isHighlightingSlot again.
    /// </summary>
    public int _currentHighlightedSlotIndex = 0;
    public bool _isHighlightingSlot = false;

    [Header("Audio")]
    [SerializeField] AudioSource _aSrc = null;
    [SerializeField] AudioClip _actionSlotPress;
    [SerializeField] AudioClip _actionSlotCancel;

    /// <summary>
    /// Shared instance assigned in Awake; if several exist, the last one to wake is the one held.
    /// </summary>
    public static ActionBarManager _current;

    private void Awake()
    {
        _current = this;    
    }

    private void Update()
    {
        // With no local player nothing is cached and every handler is skipped, so they never run
        // against a null _player.
        if (!Player._mainPlayer) return;

        _player = Player._mainPlayer;

        // Components are fetched again every frame, so a replaced main player is picked up on the
        // next Update.
        _pCast = _player.GetComponent<PlayerCasting>();
        _pCombat = _player.GetComponent<PlayerCombat>();
        _pMove = _player.GetComponent<PlayerMove>();
        _statusEntity = _player.GetComponent<StatusEntity>();
        _pInventory = _player.GetComponent<PlayerInventory>();

        Handle_CastBar();
        Handle_Actionkeys();
        Handle_GlobalCoolDownDisplay();
    }

    private void Handle_Actionkeys()
    {
        // Slots are refreshed and keys read only when the mouse axis is active or the gamepad
        // action bar flag is set; otherwise the bar keeps its last state.
        if (InputControlManager.current.axisType !=
            AnalogAxisType.Axis_Mouse
            && !InputControlManager.current.isGamePad_Actionbar) return;

        // Each slot is labelled with the name of its bound KeyCode, and the loop below shortens
        // top-row digit names such as Alpha1 to 1.
        _actionSlots[0]._actionSlotHotkey.text =
            ApplyNumKey_ToText(InputControlManager.current.actionBar_0);
        _actionSlots[1]._actionSlotHotkey.text =
            ApplyNumKey_ToText(InputControlManager.current.actionBar_1);
        _actionSlots[2]._actionSlotHotkey.text =
            ApplyNumKey_ToText(InputControlManager.current.actionBar_2);
        _actionSlots[3]._actionSlotHotkey.text =
           ApplyNumKey_ToText(InputControlManager.current.actionBar_3);
        _actionSlots[4]._actionSlotHotkey.text =
            ApplyNumKey_ToText(InputControlManager.current.actionBar_4);
        _actionSlots[5]._actionSlotHotkey.text =
            ApplyNumKey_ToText(InputControlManager.current.actionBar_5);

        // The loadout slots and cooldown arrays must have at least as many entries as
        // _actionSlots, since both are indexed by i.
        for(int i = 0; i < _actionSlots.Length; i++)
        {
            // Clean up Hotkey text
            if (_actionSlots[i]._actionSlotHotkey.text == "Alpha1")
            {
                _actionSlots[i]._actionSlotHotkey.text = "1";
            }
            if (_actionSlots[i]._actionSlotHotkey.text == "Alpha2")
            {
                _actionSlots[i]._actionSlotHotkey.text = "2";
            }
            if (_actionSlots[i]._actionSlotHotkey.text == "Alpha3")
            {
                _actionSlots[i]._actionSlotHotkey.text = "3";
            }
            if (_actionSlots[i]._actionSlotHotkey.text == "Alpha4")
            {
                _actionSlots[i]._actionSlotHotkey.text = "4";
            }
            if (_actionSlots[i]._actionSlotHotkey.text == "Alpha5")
            {
                _actionSlots[i]._actionSlotHotkey.text = "5";
            }
            if (_actionSlots[i]._actionSlotHotkey.text == "Alpha6")
            {
                _actionSlots[i]._actionSlotHotkey.text = "6";
            }
            if (_actionSlots[i]._actionSlotHotkey.text == "Alpha7")
            {
                _actionSlots[i]._actionSlotHotkey.text = "7";
            }
            if (_actionSlots[i]._actionSlotHotkey.text == "Alpha8")
            {
                _actionSlots[i]._actionSlotHotkey.text = "8";
            }
            if (_actionSlots[i]._actionSlotHotkey.text == "Alpha9")
            {
                _actionSlots[i]._actionSlotHotkey.text = "9";
            }
            if (_actionSlots[i]._actionSlotHotkey.text == "Alpha0")
            {
                _actionSlots[i]._actionSlotHotkey.text = "0";
            }

            // Assign Skill Data
            if (_pCast._skillLoadoutSlots[i]._scriptSkill != null)
            {
                // Filled slots reset their icon and cost counters to default colours every frame
                // before the checks below grey or redden them again, so a condition that clears
                // stops showing on the next frame.
                _actionSlots[i]._scriptSkill =
                    _pCast._skillLoadoutSlots[i]._scriptSkill;

                if (_actionSlots[i]._skillIcon.color != _defaultIconColor)
                {
                    _actionSlots[i]._skillIcon.color = _defaultIconColor;
                }
                if (_actionSlots[i]._ammoCounter.color != _actionSlots[i]._defaultAmmoColor)
                {
                    _actionSlots[i]._ammoCounter.color = _actionSlots[i]._defaultAmmoColor;
                }
                if (_actionSlots[i]._manaCounter.color != _actionSlots[i]._defaultManaColor)
                {
                    _actionSlots[i]._manaCounter.color = _actionSlots[i]._defaultManaColor;
                }
                if (_actionSlots[i]._healthCounter.color != _actionSlots[i]._defaultHealthColor)
                {
                    _actionSlots[i]._healthCounter.color = _actionSlots[i]._defaultHealthColor;
                }
                if (_actionSlots[i]._staminaCounter.color != _actionSlots[i].defaultStaminaColor)
                {
                    _actionSlots[i]._staminaCounter.color = _actionSlots[i].defaultStaminaColor;
                }
            }
            else
            {
                _actionSlots[i]._scriptSkill = null;
            }

            // Handle Actionbar Masking Events
            if (_player._currentPlayerAction != PlayerAction.Idle)
            {
                // Any one of these player states greys every slot; the later checks can only grey
                // or redden further and never restore the colour.
                DisableActionSkill(i);
            }
            if (_pMove._movementLockType != MovementLockType.None)
            {
                DisableActionSkill(i);
            }
            if (_pMove._currentMovementAction == MovementAction.Climbing)
            {
                DisableActionSkill(i);
            }
            if (_pMove._currentMovementAction == MovementAction.OnLedge)
            {
                DisableActionSkill(i);
            }
            if (_pCast._underGlobalCooldown)
            {
                DisableActionSkill(i);
            }
            if (_pCombat._isChargingWeapon)
            {
                DisableActionSkill(i);
            }
            if (_pCombat._blockControlBuffer > 0f)
            {
                DisableActionSkill(i);
            }
            if (_pCast._skillLoadoutSlots[i]._scriptSkill != null)
            {
                // Ranks are 1-based while _skillRanks is 0-based, so rank 1 reads _skillRanks[0].
                int rank = _pCast._skillLoadoutSlots[i]._skillStruct._rank - 1;
                SkillRanking sRef = _pCast._skillLoadoutSlots[i]._scriptSkill._skillRanks[rank];

                // Each resource below the rank's cost greys the slot and turns that cost counter
                // red; for example, 8 current mana against a cost of 10 shows a red 10.
                if (_statusEntity._currentMana < sRef._manaCost)
                {
                    DisableActionSkill(i);
                    _actionSlots[i]._manaCounter.color = Color.red;
                }
                if (_statusEntity._currentHealth < sRef._healthCost)
                {
                    DisableActionSkill(i);
                    _actionSlots[i]._healthCounter.color = Color.red;
                }
                if (_statusEntity._currentStamina < sRef._staminaCost)
                {
                    DisableActionSkill(i);
                    _actionSlots[i]._staminaCounter.color = Color.red;
                }

                // Set Skill Cost Values
                _actionSlots[i]._manaCounterObject.SetActive(sRef._manaCost > 0);
                _actionSlots[i]._manaCounter.text = string.Format("{0}", sRef._manaCost);
                // Mana and health counters are hidden when the cost is zero, though their text is
                // still written.
                _actionSlots[i]._healthCounterObject.SetActive(sRef._healthCost > 0);
                _actionSlots[i]._healthCounter.text = string.Format("{0}", sRef._healthCost);
                
                // Create local bool for required item
                bool _hasRequiredItem = sRef._requiredItem
                    && sRef._requiredItemQuantity > 0;

                // The ammo counter shows only for skills that name a required item with a positive
                // quantity.
                _actionSlots[i]._ammoCounterObject.SetActive(_hasRequiredItem);

                // Set Required ammo counters
                if (_hasRequiredItem)
                {
                    // Quantities are summed over every inventory entry whose item name matches, so
                    // split stacks count together: stacks of 20 and 15 give 35, and with 40
                    // required the slot is greyed and 35 shown in red.
                    int currentAmmo = 0;

                    for(int j = 0; j < _pInventory._syncInventory.Count; j++)
                    {
                        if (_pInventory._syncInventory[j]._itemName
                            == sRef._requiredItem._itemName)
                        {
                            currentAmmo += _pInventory._syncInventory[j]._quantity;
                        }
                    }

                    _actionSlots[i]._ammoCounter.text =
                        string.Format("{0}", currentAmmo);
                    if (currentAmmo < sRef._requiredItemQuantity)
                    {
                        DisableActionSkill(i);
                        _actionSlots[i]._ammoCounter.color = Color.red;
                    }
                }
            }
            // Handle Skill Cooldown
            if (_pCast._skillCoolDowns[i] > 0f)
            {
                // A running cooldown keeps the radial overlay on and the slot greyed;
                // Handle_GlobalCoolDownDisplay sets how full the overlay is.
                _actionSlots[i]._skillCoolDown.enabled = true;
                DisableActionSkill(i);
            }

            // Handle Player Condition
            if (_player._currentPlayerCondition != PlayerCondition.Active)
            {
                // A player who is not Active sees every icon greyed, and OnActionkeyPress also
                // refuses input in that state.
                _actionSlots[i]._skillIcon.color = _inactiveIconColor;
            }
        }

        // Slot visuals are refreshed before this exit, so while the cursor is free in a UI the bar
        // still updates but its hotkeys are ignored.
        if (_player._inUI
            && Cursor.lockState == CursorLockMode.None) return;

        // Handle Input Action
        if (Input.GetKeyDown(InputControlManager.current.actionBar_0)) OnActionkeyPress(0);
        if (Input.GetKeyDown(InputControlManager.current.actionBar_1)) OnActionkeyPress(1);
        if (Input.GetKeyDown(InputControlManager.current.actionBar_2)) OnActionkeyPress(2);
        if (Input.GetKeyDown(InputControlManager.current.actionBar_3)) OnActionkeyPress(3);
        if (Input.GetKeyDown(InputControlManager.current.actionBar_4)) OnActionkeyPress(4);
        if (Input.GetKeyDown(InputControlManager.current.actionBar_5)) OnActionkeyPress(5);
    }

    internal static string ApplyNumKey_ToText(KeyCode _keyCode)
    {
        // ToString gives the KeyCode enum name, such as Alpha1 for the top-row 1 key.
        string _keyText = _keyCode.ToString();
        _keyText.Replace("Alpha", " ");
        return _keyText;
    }

    void DisableActionSkill(int i)
    {
        // The inactive colour is what OnActionkeyPress treats as an unusable slot.
        _actionSlots[i]._skillIcon.color = _inactiveIconColor;
    }

    public void OnActionkeyPress(int index)
    {
        // Gives press feedback only and does not select the skill itself; input is refused while
        // the player is not Active, buffering status or chatting.
        if (_player._currentPlayerCondition !=
            PlayerCondition.Active) return;
        if (_player._bufferingStatus) return;
        if (_player._inChat) return;

        // A usable slot plays the press sound and shrinks to 0.75 scale; any other plays the
        // cancel sound and shrinks to 0.95.
        if (_actionSlots[index]._skillIcon.color == _defaultIconColor)
        {
            _aSrc.PlayOneShot(_actionSlotPress, 0.45f);
            _actionSlotTransforms[index].localScale =
                new Vector2(0.75f, 0.75f);
        }
        else
        {
            _aSrc.PlayOneShot(_actionSlotCancel, 0.45f);
            _actionSlotTransforms[index].localScale =
                new Vector2(0.95f, 0.95f);
        }
    }

    public void OnActionKeyClick(int _index)
    {
        if (_player._currentPlayerCondition !=
            PlayerCondition.Active) return;
        if (_player._bufferingStatus) return;
        if (_player._inChat) return;
        // Clicks act only while the player is in a UI, where keyboard hotkeys are ignored once the
        // cursor is free; a click gives the same feedback and then asks PlayerCasting to select
        // the slot.
        if (!_player._inUI) return;

        OnActionkeyPress(_index);
        _pCast.Client_SelectSkill(_index);
    }

    void Handle_GlobalCoolDownDisplay()
    {
        // Empty slots hide the overlay; a slot on cooldown fills it with remaining time over the
        // rank's cooldown, so 3 seconds left of 12 gives 0.25 and the overlay drains as the
        // cooldown ends.
        for (int i = 0; i < _actionSlots.Length; i++)
        {
            if (!_pCast._skillLoadoutSlots[i]._scriptSkill)
            {
                _globalCoolDownFillAmount = 1f;
                _actionSlots[i]._skillCoolDown.enabled = false;
                continue;
            }

            if (_pCast._skillCoolDowns[i] > 0f)
            {
                _actionSlots[i]._skillCoolDown.fillAmount =
                    _pCast._skillCoolDowns[i] / _pCast._skillLoadoutSlots[i]._scriptSkill._skillRanks[
                    _pCast._skillLoadoutSlots[i]._skillStruct._rank - 1]._coolDown;
                _actionSlots[i]._skillCoolDown.enabled = true;

                continue;
            }
            _globalCoolDownFillAmount = 1f;
            _actionSlots[i]._skillCoolDown.enabled = false;
        }
    }

    void Handle_CastBar()
    {
        // The bar shows only while the player action is Casting and PlayerCasting reports an
        // active cast; in every other case it is hidden.
        if (_player._currentPlayerAction !=
            PlayerAction.Casting)
        {
            _castBarObject.SetActive(false);
            return;
        }

        if (_pCast._isCasting)
        {
            _castBarObject.SetActive(true);

            _castBarTag.text =
                _pCast._currentCastSkill._skillName;

            // Fill is _castTimer over the rank's cast time, so a timer of 0.5 on a 2-second cast
            // fills 0.25.
            castBarMaxFill =
                _pCast._currentCastSkill._skillRanks[_pCast._currentCastRank]._castTime;

            _castBarImage.fillAmount =
                _pCast._castTimer / castBarMaxFill;

            return;
        }

        _castBarObject.SetActive(false);
    }

    public void Init_SkillToolTip(int _index)
    {
        // Returns while no player has been cached yet or while its status is buffering.
        if (!_player) return;

        if (_player._bufferingStatus) return;

        // An empty loadout entry closes any open skill tooltip instead of showing one.
        if (_pCast._skillLoadoutSlots[_index] == null)
        {
            ToolTipManager._current._skillToolTip.Disable_ToolTip();
            return;
        }

        // The tooltip shows the current rank only at the fixed _skillToolTipAnchor, and the
        // hovered slot is recorded and enlarged to 1.45 scale.
        ToolTipManager._current.Apply_SkillDataToolTip(
            _pCast._skillLoadoutSlots[_index]._scriptSkill,
            _pCast._skillLoadoutSlots[_index]._skillStruct);

        ToolTipManager._current._skillToolTip._displayNextRankInfo = false;
        ToolTipManager._current._skillToolTip.Set_TooltipAnchorPos(_skillToolTipAnchor);
        ToolTipManager._current._skillToolTip.Enable_ToolTip();

        _isHighlightingSlot = true;
        _currentHighlightedSlotIndex = _index;

        _actionSlotTransforms[_currentHighlightedSlotIndex].localScale =
            new Vector2(1.45f, 1.45f);
    }

    public void Disable_SkillToolTip()
    {
        // Only the tooltip and the highlight flag are reset; the slot's scale is left as it is.
        ToolTipManager._current._skillToolTip.Disable_ToolTip();
        _isHighlightingSlot = false;
    }
}
