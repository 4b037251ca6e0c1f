using UnityEngine;

public class StartTests : GameTest
{
    [Fact]
    public void Boot_ShowsMainMenu()
    {
        Assert.Equal(MainMenuCondition.MainMenu, MainMenuManager._current._mainMenuCondition);
    }
}
