/// <summary>
/// Byte-backed rarity tiers in order Common, Rare, Legendary, numbered 0 to 2.
/// </summary>
public enum ItemRarity : byte
{
    Common,
    Rare,
    Legendary
}
