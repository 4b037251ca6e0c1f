/// <summary>
/// Byte-backed time of day with two values, DAY at zero and NIGHT at one.
/// </summary>
public enum WorldTime : byte
{
    DAY,
    NIGHT
}
