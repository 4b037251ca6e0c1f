/// <summary>
/// Byte-backed skill tiers in order: Novice 0, Class 1, Tier_2 2.
/// </summary>
public enum SkillTier : byte
{
    Novice,
    Class,
    Tier_2
}
