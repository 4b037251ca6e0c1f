/// <summary>
/// Byte-backed rule for which targets a skill accepts, including needing none.
/// </summary>
public enum SkillTargetType : byte
{
    NoTargetNeeded,
    TargetAll,
    TargetEnemy,
    TargetFriendly
}
