/// <summary>
/// Byte-backed current player action; Idle is zero, so it is the default.
/// </summary>
public enum PlayerAction : byte
{
    Idle,
    Attacking,
    Blocking,
    Casting,
    Interacting
}
