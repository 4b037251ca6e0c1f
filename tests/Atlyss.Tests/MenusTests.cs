// Issue 8: character creation, character select, delete and host settings, done as a player does them from the main menu.
using System.IO;
using System.Linq;
using UnityEngine.UI;

public class MenusTests : GameTest
{
    /// <summary>
    /// The menu manager is read through its static _current on every access, so after
    /// Host.BootToMenu these properties reach the newly booted menu and not one kept from before.
    /// </summary>
    static MainMenuManager Menu => MainMenuManager._current;
    static CharacterCreationManager Creation => Menu.GetComponent<CharacterCreationManager>();
    static CharacterSelectManager Select => Menu.GetComponent<CharacterSelectManager>();
    /// <summary>
    /// Joins a slot's nickname and info texts as "nickname | info": an empty slot reads "Empty Slot
    /// | -" and a new character reads "Nibbs | Lv. 1 Imp Novice".
    /// </summary>
    static string SlotText(int i) => Host.Get<Text>(Play.SlotEntries()[i], "_characterNicknameText").text + " | " + Host.Get<Text>(Play.SlotEntries()[i], "_characterInfoText").text;

    [Fact]
    public void Create_FillsAndSavesTheCharacterFile()
    {
        // Slot 0 is chosen on the select screen before creation opens, so the finished character
        // is written to the file at CharacterFilePath(0).
        Menu.Set_MenuCondition(1);
        Play.SlotEntries()[0].Select_CharacterData();
        Menu.Set_MenuCondition(2);
        Creation.SelectRace(0);                         // Imp
        // The expected ear is the rolled index stepped once and wrapped over two ears, which
        // Apply_EarValue(1) must give: a rolled 1 gives (1 + 1) % 2 = 0.
        int ear = (Host.Get<PlayerRaceModel>(Creation, "_currentRaceModel")._SetEarIndex + 1) % 2; // the roll picked one of two ears
        Creation.Apply_EarValue(1);
        Creation.SelectCustomizationTab(3);
        Creation.Apply_WeaponValue(1);                  // its second starting weapon
        Host.Get<InputField>(Creation, "_characterNameInputField").text = "Nibbs";
        // Creating waits for the stat roll to end, and the attribute counters compared with the
        // saved file below are read after this point.
        Host.Run(0.5f);                                 // the stat roll ends
        Creation.CreateCharacter();
        // A short run lets the save and the return to character select happen before the asserts.
        Host.Run(0.1f);

        Assert.True(File.Exists(Play.CharacterFilePath(0)));
        Assert.Equal(MainMenuCondition.CharacterSelect, Menu._mainMenuCondition);
        Assert.Equal("Nibbs | Lv. 1 Imp Novice", SlotText(0));
        var file = ProfileDataManager._current._characterFile;
        Assert.Equal(ear, file._appearanceProfile._setEar);
        // Equipped items carry a "*", so one sequence checks both the item order and which of them
        // are worn.
        Assert.Equal(new[] { "Health Potion", "Leather Top*", "Leather Pants*", "Wooden Bow*" }, file._inventoryProfile.Select(i => i._itemName + (i._isEquipped ? "*" : "")));
        // Each attribute holds the value its counter showed when the roll ended.
        foreach (var (name, counter) in new[] { ("Strength", "_strengthCounter"), ("Mind", "_mindCounter"), ("Dexterity", "_dexterityCounter"), ("Vitality", "_vitalityCounter") })
            Assert.Equal(Host.Get<Text>(Creation, counter).text, file._statsProfile._attributes.Single(a => a._attributeName == name)._attributeValue.ToString());
    }

    [Fact]
    public void Select_AfterRestart_ListsBothAndDisplaysTheSelected()
    {
        Play.CreateCharacter("Nibbs", 0);
        Play.CreateCharacter("Pip", 1);
        // Rebooting on the same data path checks that both characters load from disk and not from
        // memory.
        Host.BootToMenu(DataPath);

        Menu.Set_MenuCondition(1);
        Host.Run(0.05f);
        Assert.Equal(15, Play.SlotEntries().Length);
        Assert.Equal(new[] { "Nibbs | Lv. 1 Imp Novice", "Pip | Lv. 1 Poon Novice", "Empty Slot | -" }, Enumerable.Range(0, 3).Select(SlotText));

        // Choosing slot 1 shows the Poon model and hides the Imp's; its armature takes the saved
        // width and height weights, with depth fixed at 1.
        Play.SlotEntries()[1].Select_CharacterData();
        var models = Creation._raceDisplayModels;
        Assert.False(models[0].gameObject.activeSelf);
        Assert.True(models[1].gameObject.activeSelf);
        var look = ProfileDataManager._current._characterFile._appearanceProfile;
        Assert.Equal(new UnityEngine.Vector3(look._widthWeight, look._heightWeight, 1f), models[1]._armatureTransform.localScale);
        var gear = models[1].GetComponent<RaceModelEquipDisplay>();
        // Assert.Same requires the display to hold the very weapon type object of the bow in the
        // item catalogue.
        Assert.Same(((ScriptableWeapon)GameManager._current.LocateItem("Wooden Bow")).weaponType, gear._scriptWeaponType);
        Assert.Equal("Leather Pants", Host.Get<ScriptableArmor>(gear, "_cachedLegs")._itemName);
    }

    [Fact]
    public void Delete_NeedsTheExactNameThenEmptiesTheSlot()
    {
        Play.CreateCharacter("Nibbs", 0);
        // The confirm button turns interactable only when the typed text matches the nickname
        // exactly; a near miss leaves the character file in place.
        Select.Init_DeleteCharacterPrompt(true);
        var typed = Host.Get<InputField>(Select, "_characterDeleteConfirmInput");
        var confirm = Host.Get<Button>(Select, "_characterDeleteConfirmButton");

        typed.text = "Nibs";
        Host.Run(0.05f);
        Assert.False(confirm.interactable);
        Assert.True(File.Exists(Play.CharacterFilePath(0)));

        typed.text = "Nibbs";
        Host.Run(0.05f);
        Assert.True(confirm.interactable);
        Select.Init_DeleteCharacter();
        Host.Run(0.05f);
        Assert.False(File.Exists(Play.CharacterFilePath(0)));
        // After deleting, the list is still 15 entries long and the first slot reads as empty.
        Assert.Equal(15, Play.SlotEntries().Length);
        Assert.Equal("Empty Slot | -", SlotText(0));
    }

    [Fact]
    public void MenuElement_ScaleLerp_KeepsTheDepthScale()
    {
        var element = Host.Child<MenuElement>(Menu.transform, "ScaledElement");
        Host.Set(element, "lerpType", 1);               // Scale
        // The first entry, 1.5, is the open scale the element must end at; the second is its
        // closed scale.
        Host.Set(element, "rectValue", new[] { new UnityEngine.Vector2(1.5f, 1.5f), new UnityEngine.Vector2(0.5f, 0.5f) });
        Host.Set(element, "lerpSpeed", 10f);
        Host.Run(0.1f);
        element.EnableElement(true);                    // grows from its closed scale to its open one
        // At lerpSpeed 10 the scale has settled after one second, so rounding to three places
        // matches; z is not lerped and stays 1.
        Host.Run(1f);
        var scale = element.transform.localScale;
        Assert.Equal((1.5f, 1.5f, 1f), ((float)Math.Round(scale.x, 3), (float)Math.Round(scale.y, 3), scale.z));
    }

    [Fact]
    public void HostSettings_SurviveARestart()
    {
        foreach (var (field, value) in new[] { ("_serverNameInput", "Nibbs' Den"), ("_serverPasswordInput", "secret"), ("_serverPortInput", "7780"),
            ("_serverMaxConnectionsInput", "8"), ("_serverMotd1Input", "Welcome"), ("_serverMotd2Input", "Be kind"), ("_serverMotd3Input", "Have fun") })
            Host.Get<InputField>(Menu, field).text = value;
        // Saving writes hostSettings.json; after the reboot it fills the input fields and the
        // network manager, with "8" parsed into maxConnections.
        Menu.Save_HostSettingsToProfile();
        Assert.True(File.Exists(Path.Combine(Host.DataPath, "profileCollections", "hostSettings.json")));

        Host.BootToMenu(DataPath);
        Assert.Equal("Nibbs' Den", Host.Get<InputField>(Menu, "_serverNameInput").text);
        Assert.Equal("7780", Host.Get<InputField>(Menu, "_serverPortInput").text);
        Assert.Equal("Have fun", Host.Get<InputField>(Menu, "_serverMotd3Input").text);
        var net = AtlyssNetworkManager._current;
        Assert.Equal(("Nibbs' Den", "secret", 8, "Welcome", "Be kind", "Have fun"), (net._serverName, net._serverPassword, net.maxConnections, net._serverMotd1, net._serverMotd2, net._serverMotd3));
    }

    [Fact]
    public void HostSettings_BlankOrNotANumber_TheGameStillStarts()
    {
        int slot = Play.CreateCharacter("Nibbs", 0);
        // A blank max connections and a port that is not a number must not stop the solo start,
        // and the settings file is still written.
        Host.Get<InputField>(Menu, "_serverMaxConnectionsInput").text = "";
        Host.Get<InputField>(Menu, "_serverPortInput").text = "port";
        var player = Play.StartSolo(slot);   // Enter Game saves the host settings first
        Assert.True(player && player._currentGameCondition == GameCondition.In_Game);
        Assert.True(File.Exists(Path.Combine(Host.DataPath, "profileCollections", "hostSettings.json")));
    }
}
