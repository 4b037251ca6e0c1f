/// <summary>
/// Byte-backed two-state flag: the game is still loading, or in game.
/// </summary>
public enum GameCondition : byte
{
    Loading_Game,
    In_Game
}
