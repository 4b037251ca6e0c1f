/*
 * Base item asset with name, icon, rarity, description, stack limit and vendor prices. Validation
 * clamps both prices to zero or above, and subclasses set the consumable, equipment and armor
 * flags.
 */
using UnityEngine;

public abstract class ScriptableItem : ScriptableObject
{
    protected virtual void OnValidate() 
    {
        if (this._vendorValue < 0)  
        {
            this._vendorValue = 0;
        }

        if (this._vendorCost < 0) 
        {
            this._vendorCost = 0;
        }
    }

    public bool _isConsumableItem = false;
    public bool _isEquipmentItem = false;
    public bool _isArmor = false;

    [Header("General Item Parameters")]
    public string _itemName = "New Item";
    public Sprite _itemIcon = null;
    public ItemRarity _itemRarity = ItemRarity.Common;

    [TextArea] public string _itemDescription = string.Empty;

    [Range(1, 999)] public int _maxStackAmount = 1;

    [Space(10)]
    public int _vendorCost = 10;
    public int _vendorValue = 1;
}
