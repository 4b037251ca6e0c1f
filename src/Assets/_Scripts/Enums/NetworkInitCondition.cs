/// <summary>
/// Byte-backed start modes: Singleplayer 0, Host_Multiplayer 1, Join_Multiplayer 2.
/// </summary>
public enum NetworkInitCondition : byte
{
    Singleplayer,
    Host_Multiplayer,
    Join_Multiplayer
}
