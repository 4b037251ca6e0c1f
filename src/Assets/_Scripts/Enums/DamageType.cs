/// <summary>
/// Byte-backed enum with two damage kinds, physical and magical.
/// </summary>
public enum DamageType : byte
{
    Physical,
    Magical
}
