/*
 * Item slot that reports pointer hover to the tab menu's item cell: entering marks this slot as
 * highlighted and disables the quantity drop prompt, leaving clears the highlight; the bool array
 * holds one entry per InventoryTab value.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemSlotUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    public bool[] _filledSlotTab;

    private void Awake() => _filledSlotTab = new bool[Enum.GetValues(typeof(ItemMenuCell.InventoryTab)).Length];
    #region --- Events ---     
    #region --- Pointer Events ---
    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        TabMenu._current._itemCell._itemCell_quantityDropPromptElement.isEnabled = false;
        TabMenu._current._itemCell._currentHighlightedItemSlot = this;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TabMenu._current._itemCell._currentHighlightedItemSlot = null;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }
    #endregion
    #endregion
}
