/*
 * Equipment modifier asset: a name tag, an override rarity, an element, stats, an added damage
 * range and vendor adjustments. The item visual prefixes the tag to the item name and uses the
 * override rarity for colour and particles.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "equipModifier_", menuName = "ScriptableObjects/Item/Equipment/EquipModifier", order = 0)]
public class ScriptableEquipModifier : ScriptableObject
{
    [Header("Equipment Modifier")]

    public string _modifierTag = "New Modifier";
    public ItemRarity _rarityOverride = ItemRarity.Rare;

    public ScriptableCombatElement _modifierElement = null;

    public StatStruct _modifierStatStruct = new StatStruct();

    public Vector2 _damageRangeAdd = new Vector2(1f, 5f);

    [Range(0, 1)]
    public float _modifierPercentage = 0.45f;

    [Space(10)]
    public int _vendorCostAdd = 5;
    public int _vendorValueAdd = 0;

    /// <summary>
    /// Clamps x to at least 1, then keeps y at least x + 1 and rounds both. For example, (3, 2) has
    /// x above y, so x becomes 1; y is already 2, giving (1, 2).
    /// </summary>
    private void OnValidate() 
    {
        if (this._damageRangeAdd.x <= 0) 
        {
            this._damageRangeAdd.x = 1;
        }

        if (this._damageRangeAdd.x > this._damageRangeAdd.y) 
        {
            this._damageRangeAdd.x = this._damageRangeAdd.y - 1;
        }

        if (this._damageRangeAdd.y < (this._damageRangeAdd.x + 1)) 
        {
            this._damageRangeAdd.y = this._damageRangeAdd.x + 1;
        }

        this._damageRangeAdd.x = Mathf.RoundToInt(this._damageRangeAdd.x);
        this._damageRangeAdd.y = Mathf.RoundToInt(this._damageRangeAdd.y);
    }
}
