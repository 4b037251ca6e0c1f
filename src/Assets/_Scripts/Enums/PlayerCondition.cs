/// <summary>
/// Byte-backed player lifecycle states; a default-initialised value reads as Connecting.
/// </summary>
public enum PlayerCondition : byte
{
    Connecting,
    Spawning,
    Active,
    Dead
}
