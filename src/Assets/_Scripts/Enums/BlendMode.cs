/// <summary>
/// Byte-backed enum of three blend modes, numbered 0 to 2.
/// </summary>
public enum BlendMode : byte
{
    Multiply,
    Overlay,
    Screen
}
