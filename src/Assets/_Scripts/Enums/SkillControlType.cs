/// <summary>
/// Six byte-backed skill input kinds, from Standard at zero to Passive at five.
/// </summary>
public enum SkillControlType : byte
{
    Standard,
    AreaOfEffect,
    Channel,
    HoldKeyDown,
    HoldAndReleaseKey,
    Passive
}
