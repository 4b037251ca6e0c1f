/*
 * Serializable item record holding quantity limits, slot, equip flags and a StatStruct.
 */
using System;

[Serializable]
public struct ItemStruct
{
    public string _itemName;

    public int _quantity;

    public int _maxQuantity;

    public bool _isEquipped;

    public bool _isAltWeapon;

    public int _slotNumber;

    public int _modifierIndex;

    public StatStruct _statStruct;
}
