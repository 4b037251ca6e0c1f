/// <summary>
/// Byte-backed list of nine eye states, covering gaze directions and expressions.
/// </summary>
public enum EyeCondition : byte
{
    Center,
    Up,
    Down,
    Left,
    Right,
    Hurt,
    Happy,
    Pissed,
    Closed
}
