// Issue 7: the start, the main menu, settings, key bindings and quit, as a new user meets them.
using UnityEngine;
using UnityEngine.UI;

public class StartTests : GameTest
{
    /// <summary>
    /// Both settings.json and inputControl/inputProfile.json are read from this folder under the
    /// test's data path.
    /// </summary>
    static string Profiles(string dataPath) => Path.Combine(dataPath, "profileCollections");

    [Fact]
    public void Boot_ShowsMainMenuWithVersionAndSlots()
    {
        var menu = MainMenuManager._current;
        Assert.Equal(MainMenuCondition.MainMenu, menu._mainMenuCondition);
        // The version label is expected to show Application.version unchanged, with no prefix or
        // suffix.
        Assert.Equal(Application.version, Host.Get<Text>(menu, "_versionDisplayText").text);
        // The profile manager's slot array is expected to hold 15 entries right after boot.
        Assert.Equal(15, Host.Get<CharacterFile[]>(ProfileDataManager._current, "_characterFiles").Length);
        // Booting alone must leave the quit flag false, so QuitGame_EndsTheProgram shows that only
        // Quit_Game sets it.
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
        // The check matches the file text literally: one space after the colon and 75 written
        // without a decimal part.
        Assert.Contains("\"_cameraFieldOfView\": 75", File.ReadAllText(Path.Combine(Profiles(DataPath), "settings.json")));

        // Closing without saving is expected to put the slider back to the last saved 75, so the
        // unsaved 90 is lost.
        fov.value = 90f;
        sm.Close_SettingsMenu();
        Assert.Equal(75f, fov.value);

        Host.BootToMenu(DataPath);
        // The slider is looked up again rather than reusing fov, so the value comes from the
        // manager present after the reboot.
        Assert.Equal(75f, Host.Get<Slider>(SettingsManager._current, "_cameraFieldOfViewSlider").value);
    }

    [Fact]
    public void Settings_SetDefaultsRestoresTheProfileDefaults_TheTextureFilterReachesTheGraphics()
    {
        var sm = SettingsManager._current;
        // Each call reads from SettingsManager._current, so the helper still finds the live slider
        // after BootToMenu below.
        Slider Slider(string name) => Host.Get<Slider>(SettingsManager._current, name);
        // A freshly built profile supplies the default values to compare against.
        var defaults = new SettingsProfile();
        sm.Open_SettingsMenu();
        Slider("_cameraFieldOfViewSlider").value = 72f;
        Slider("_masterVolumeSlider").value = 0.4f;
        Host.Get<Toggle>(sm, "_vSyncToggle").isOn = false;
        sm.Save_SettingsData();
        // A short run lets the saved settings apply before the vSync count is read; with the
        // toggle off it must be 0.
        Host.Run(0.1f);
        Assert.Equal(0, QualitySettings.vSyncCount);

        sm.Set_DefaultSettings();
        Host.Run(0.1f);
        Assert.Equal(defaults._cameraFieldOfView, Slider("_cameraFieldOfViewSlider").value);
        Assert.Equal(defaults._cameraFieldOfView, CameraFunction._current._mainCamera.fieldOfView);
        Assert.Equal(defaults._masterVolume, Slider("_masterVolumeSlider").value);
        Host.Get<UnityEngine.Audio.AudioMixer>(sm, "_masterMixer").GetFloat("masterVolume", out float master);
        // The mixer holds decibels, 20·log10 of the linear slider value; for example 0.4 gives
        // about -7.96 dB.
        Assert.Equal(Mathf.Log10(defaults._masterVolume) * 20, master);
        Assert.Equal(1, QualitySettings.vSyncCount);
        // Rebooting shows that Set_DefaultSettings also persisted the defaults, not just the
        // sliders.
        Host.BootToMenu(DataPath);
        Assert.Equal(defaults._cameraFieldOfView, Slider("_cameraFieldOfViewSlider").value);
        Assert.Equal(defaults._masterVolume, Slider("_masterVolumeSlider").value);

        var filter = Host.Get<Dropdown>(SettingsManager._current, "_textureFilterDropdown");
        // Assert.Single requires exactly one texture under the _GRAPHIC resources folder.
        var graphic = Assert.Single(Resources.LoadAll<Texture>("_GRAPHIC/"));
        // Dropdown index 1 should give Point filtering and index 0 Bilinear; the test calls
        // Set_TextureFilterToggle after each change.
        filter.value = 1;
        SettingsManager._current.Set_TextureFilterToggle();
        Assert.Equal(FilterMode.Point, graphic.filterMode);
        filter.value = 0;
        SettingsManager._current.Set_TextureFilterToggle();
        Assert.Equal(FilterMode.Bilinear, graphic.filterMode);
    }

    [Fact]
    public void KeyBindings_DefaultWrittenThenLoadedProfileIsTheKeys()
    {
        string file = Path.Combine(Profiles(DataPath), "inputControl", "inputProfile.json");
        // On first start a default input profile is written, with jump on Space.
        Assert.Contains("\"jumpInput\": \"Space\"", File.ReadAllText(file));
        Assert.Equal(KeyCode.Space, InputControlManager.current.jump);

        // The file is edited directly, so the J binding can only reach the game by being loaded on
        // the next boot.
        File.WriteAllText(file, File.ReadAllText(file).Replace("\"jumpInput\": \"Space\"", "\"jumpInput\": \"J\""));
        Host.BootToMenu(DataPath);
        Assert.Equal(KeyCode.J, InputControlManager.current.jump);

        InputControlManager.current.ChangeAxisType((int)AnalogAxisType.Axis_Xbox);
        Assert.Contains("\"axisType\": " + (int)AnalogAxisType.Axis_Xbox, File.ReadAllText(file));
        // Switching the axis type rewrites the profile, and the jump key no longer keeps the
        // hand-edited J.
        Assert.NotEqual(KeyCode.J, InputControlManager.current.jump);
    }

    [Fact]
    public void QuitGame_EndsTheProgram()
    {
        MainMenuManager._current.Quit_Game();
        // Quitting is observed only through this flag, which was false at boot.
        Assert.True(EngineHost.quitRequested);
    }
}
