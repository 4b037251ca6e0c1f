/// <summary>
/// Three byte-sized damage strengths, Weak through Strong, valued 0 to 2.
/// </summary>
public enum Damage_Strength : byte
{
    Weak,
    Normal,
    Strong
}
