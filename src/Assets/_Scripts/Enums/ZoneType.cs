/// <summary>
/// Four byte-backed zone kinds; Safe is zero and therefore the default.
/// </summary>
public enum ZoneType : byte
{
    Safe,
    Explorable,
    Dungeon,
    Arena
}
