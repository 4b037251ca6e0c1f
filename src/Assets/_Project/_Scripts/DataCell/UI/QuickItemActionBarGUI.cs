/*
 * Binds F1 to F5 to the five quick item slots for the local player and, shortly after start, fills
 * each slot's item name from the saved character profile.
 */
using UnityEngine;

public class QuickItemActionBarGUI : MonoBehaviour {
    public QuickItemSlot[] _quickItemSlots = new QuickItemSlot[5];
    public static QuickItemActionBarGUI _current;

    /// <summary>
    /// Each new instance overwrites _current.
    /// </summary>
    private void Awake() => _current = this;
    /// <summary>
    /// The 0.65 s delay is the wait before the saved profile is read.
    /// </summary>
    private void Start() => Invoke(nameof(Load_SavedQuickSlotItems), 0.65f);
    private void Update() {
        if(!Player._mainPlayer) { return; }
        // Keys are ignored with no player, a non-Active condition, or while buffering.
        if(Player._mainPlayer._currentPlayerCondition != PlayerCondition.Active) { return; }
        if(Player._mainPlayer._bufferingStatus == true) { return; }

        if (Input.GetKeyDown(KeyCode.F1)) {
            _quickItemSlots[0].Use_QuickSlotItem();
        }
        if (Input.GetKeyDown(KeyCode.F2)) {
            _quickItemSlots[1].Use_QuickSlotItem();
        }
        if (Input.GetKeyDown(KeyCode.F3)) {
            _quickItemSlots[2].Use_QuickSlotItem();
        }
        if (Input.GetKeyDown(KeyCode.F4)) {
            _quickItemSlots[3].Use_QuickSlotItem();
        }
        if (Input.GetKeyDown(KeyCode.F5)) {
            _quickItemSlots[4].Use_QuickSlotItem();
        }
    }
    public void Load_SavedQuickSlotItems() {
        for(int i = 0; i < _quickItemSlots.Length; i++) {
            // Slot i takes saved entry i, so the profile list needs at least as many entries as
            // there are slots.
            _quickItemSlots[i]._setItemName = ProfileDataManager._current._characterFile._quickItemSlotProfile[i];
        }
    }
}
