// Issue 7: the start, the main menu, settings, key bindings and quit, as a new user meets them.
using UnityEngine;
using UnityEngine.UI;

public class StartTests : GameTest
{
    static string Profiles(string dataPath) => Path.Combine(dataPath, "profileCollections");

    [Fact]
    public void Boot_ShowsMainMenuWithVersionAndSlots()
    {
        var menu = MainMenuManager._current;
        Assert.Equal(MainMenuCondition.MainMenu, menu._mainMenuCondition);
        Assert.Equal(Application.version, Host.Get<Text>(menu, "_versionDisplayText").text);
        Assert.Equal(15, Host.Get<CharacterFile[]>(ProfileDataManager._current, "_characterFiles").Length);
        Assert.False(EngineHost.quitRequested);
    }

    [Fact]
    public void Settings_SavedLoadedOnNextStart_UnsavedEditsDropped()
    {
        var sm = SettingsManager._current;
        var fov = Host.Get<Slider>(sm, "_cameraFieldOfViewSlider");
        Assert.False(File.Exists(Path.Combine(Profiles(DataPath), "settings.json"))); // the first start has none: defaults stay

        sm.Open_SettingsMenu();
        fov.value = 75f;
        sm.Save_SettingsData();
        Assert.Contains("\"_cameraFieldOfView\": 75", File.ReadAllText(Path.Combine(Profiles(DataPath), "settings.json")));

        fov.value = 90f;
        sm.Close_SettingsMenu();
        Assert.Equal(75f, fov.value);

        Host.BootToMenu(DataPath);
        Assert.Equal(75f, Host.Get<Slider>(SettingsManager._current, "_cameraFieldOfViewSlider").value);
    }

    [Fact]
    public void KeyBindings_DefaultWrittenThenLoadedProfileIsTheKeys()
    {
        string file = Path.Combine(Profiles(DataPath), "inputControl", "inputProfile.json");
        Assert.Contains("\"jumpInput\": \"Space\"", File.ReadAllText(file));
        Assert.Equal(KeyCode.Space, InputControlManager.current.jump);

        File.WriteAllText(file, File.ReadAllText(file).Replace("\"jumpInput\": \"Space\"", "\"jumpInput\": \"J\""));
        Host.BootToMenu(DataPath);
        Assert.Equal(KeyCode.J, InputControlManager.current.jump);

        InputControlManager.current.ChangeAxisType((int)AnalogAxisType.Axis_Xbox);
        Assert.Contains("\"axisType\": " + (int)AnalogAxisType.Axis_Xbox, File.ReadAllText(file));
        Assert.NotEqual(KeyCode.J, InputControlManager.current.jump);
    }

    [Fact]
    public void QuitGame_EndsTheProgram()
    {
        MainMenuManager._current.Quit_Game();
        Assert.True(EngineHost.quitRequested);
    }
}
