/// <summary>
/// Byte-backed skill categories: Offensive 0, Cure 1, Buff 2.
/// </summary>
public enum SkillType : byte
{
    Offensive,
    Cure,
    Buff
}
