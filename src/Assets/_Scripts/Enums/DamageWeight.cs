/// <summary>
/// Byte-backed enum ranking damage from light through medium to heavy.
/// </summary>
public enum DamageWeight : byte
{
    Light,
    Medium,
    Heavy
}
