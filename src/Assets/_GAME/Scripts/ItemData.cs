/*
 * Plain serializable data holder with no behaviour: a name, a StatStruct, quantity with a cap, two
 * flags, slot number and modifier index.
 */
using System;

using UnityEngine;
using UnityEngine.Events;

using Mirror;
using TMPro;

/// <summary>
/// Serializable lets Unity save and show these public fields.
/// </summary>
[Serializable]
public class ItemData
{
    public string _itemName;
    public StatStruct _statStruct;
    public int _quantity = 1;
    public int _maxQuantity = 1;

    public bool _isEquipped = false;
    public bool _isAltWeapon = false;
    public int _slotNumber = 0;
    public int _modifierIndex = -1;
}
