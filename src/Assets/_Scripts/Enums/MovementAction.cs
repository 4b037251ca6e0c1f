/// <summary>
/// Eight byte-backed movement states, from Idle at zero to OnLedge at seven.
/// </summary>
public enum MovementAction : byte
{
    Idle,
    Moving,
    Jumping,
    Dashing,
    JumpDashing,
    Falling,
    Climbing,
    OnLedge
}
