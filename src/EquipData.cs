/*
 * A serializable record of one equipment slot: its tag, equipment asset and held item.
 */
using System;

[Serializable]
public class EquipData
{
    public string _equipTag = string.Empty;
    public ScriptableEquipment _scriptableEquip;
    public ItemData _heldItem;
}
