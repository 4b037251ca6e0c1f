/// <summary>
/// Byte-backed creep states: Active is 0, Dead 1, Spawning 2.
/// </summary>
public enum CreepCondition : byte
{
    Active,
    Dead,
    Spawning
}
