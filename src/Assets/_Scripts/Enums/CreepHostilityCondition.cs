/// <summary>
/// Byte-backed hostility levels; Neutral is zero and so the default value.
/// </summary>
public enum CreepHostilityCondition : byte
{
    Neutral,
    Hostile,
    Pack
}
