/// <summary>
/// Byte-backed set of menu screens, with In_Game as its last value.
/// </summary>
public enum MainMenuCondition : byte
{
    MainMenu,
    CharacterSelect,
    CharacterCreation,
    ServerMenu,
    AboutMenu,
    In_Game
}
