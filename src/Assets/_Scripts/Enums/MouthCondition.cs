/// <summary>
/// Five byte-backed mouth states; Closed is zero, the default value.
/// </summary>
public enum MouthCondition : byte
{
    Closed,
    Open,
    Hurt,
    Happy,
    Pissed
}
