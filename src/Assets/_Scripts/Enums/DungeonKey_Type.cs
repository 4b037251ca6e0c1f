/// <summary>
/// Three dungeon key kinds; unlike the byte-backed enums, this uses default int backing.
/// </summary>
public enum DungeonKey_Type
{
    Ruby,
    Sapphire,
    Emerald
}
