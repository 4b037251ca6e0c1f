using UnityEngine;
using UnityEngine.UI;

public class QuickSwapWeaponGUI : MonoBehaviour
{
    [Header("Weapon Quick Swapper")]
    [SerializeField] private MenuElement _weaponQuickSwapSlot;
    [SerializeField] private MenuElement _altWeaponQuickSwapSlot;

    [SerializeField] private Image _weaponQuickSwapIcon;
    [SerializeField] private Image _altWeaponQuickSwapIcon;

    // --------------
    // INITIALIZATION
    void Update()
    {
        Handle_WeaponQuickSwapDisplay();
    }

    // ------------------
    // QUICK SWAP DISPLAY
    void Handle_WeaponQuickSwapDisplay()
    {
        // The following is not useable if the player hasn't logged in yet.
        if (!Player._mainPlayer) return;

        Player _player = Player._mainPlayer;
        PlayerCombat _pc = _player.GetComponent<PlayerCombat>();

        // Selecting Alt-Weapon
        _altWeaponQuickSwapSlot.isEnabled = _pc._isUsingAltWeapon;
        _weaponQuickSwapSlot.isEnabled = !_pc._isUsingAltWeapon;

        // Turn GUI off and on, simple.
        if (_player._currentPlayerAction != PlayerAction.Idle || _player._currentPlayerCondition != PlayerCondition.Active || _pc._isChargingWeapon)
        {
            _weaponQuickSwapIcon.color = Color.gray;
            _altWeaponQuickSwapIcon.color = Color.gray;
        }
        else
        {
            _weaponQuickSwapIcon.color = Color.white;
            _altWeaponQuickSwapIcon.color = Color.white;
        }

        // Defines whether the Main Weapon Quick Swap Slot is being used.
        if (_weaponQuickSwapSlot.isEnabled)
        {
            _weaponQuickSwapSlot.transform.SetSiblingIndex(1);
        }

        // Defines whether the Alternate Weapon Quick Swap Slot is being used.
        if (_altWeaponQuickSwapSlot.isEnabled)
        {
            _altWeaponQuickSwapSlot.transform.SetSiblingIndex(1);
        }

        // If the Player's actually has their weapon sheathed and ready to go.
        if (_pc._foundWeaponEquip._scriptableEquip)
        {
            _weaponQuickSwapIcon.enabled = true;
            _weaponQuickSwapIcon.sprite = _pc._foundWeaponEquip._scriptableEquip._itemIcon;
        }
        else
            _weaponQuickSwapIcon.enabled = false;

        // If the Player's actually has their alt-weapon sheathed and ready to go.
        if (_pc._foundAltWeaponEquip._scriptableEquip)
        {
            _altWeaponQuickSwapIcon.enabled = true;
            _altWeaponQuickSwapIcon.sprite = _pc._foundAltWeaponEquip._scriptableEquip._itemIcon;
        }
        else
            _altWeaponQuickSwapIcon.enabled = false;
    }
}
