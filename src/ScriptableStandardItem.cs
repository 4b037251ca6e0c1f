using UnityEngine;

/// <summary>
/// Menu order 1 sorts this entry before the Weapon entry at order 4.
/// </summary>
[CreateAssetMenu(fileName = "item_", menuName = "ScriptableObjects/Item/Standard", order = 1)]
public class ScriptableStandardItem : ScriptableItem
{
    // Any property defined here will be only available for this specific category of item.
    // Properties defined in the root ScriptableItem instead will be available to ALL items.
}
