// Player actions several test files need, done as a player does them through the menus' own buttons; pacing frames to another process's real time.
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Play
{
    /// <summary>Character select (state 1) → clicks the first empty slot → Create (state 2) → picks the race, types the name, waits for the stat roll, presses Create.
    /// weaponIndex picks another of the race's starting weapons on the weapons tab. Returns the slot once its file is written and the menu is back at character select with that character selected.</summary>
    public static int CreateCharacter(string nickname, int raceIndex, int weaponIndex = 0)
    {
        var mmm = MainMenuManager._current;
        var ccm = mmm.GetComponent<CharacterCreationManager>();
        mmm.Set_MenuCondition(1);
        // The slot is picked before Create so that its _dataID names the file the new character
        // goes to. First throws when no slot is empty.
        var slot = SlotEntries().First(e => e._characterFileData._isEmptySlot);
        slot.Select_CharacterData();
        mmm.Set_MenuCondition(2);
        // Gives the create screen frames to open before the race is set.
        Host.Run(0.1f);
        ccm.SelectRace(raceIndex);
        // Index 0 leaves the tab alone and keeps the race's default weapon.
        if (weaponIndex > 0) { ccm.SelectCustomizationTab(3); ccm.Apply_WeaponValue(weaponIndex); }   // the weapons tab: the race's starting weapon by index
        Host.Get<InputField>(ccm, "_characterNameInputField").text = nickname;
        Host.RunUntil(() => Host.Get<Button>(ccm, "_createCharacterButton").interactable, 2f);   // the stat roll ends
        ccm.CreateCharacter();
        Host.Run(0.1f);
        // StartSession indexes SlotEntries by this value, so a slot's _dataID must equal its place
        // in the list.
        return slot._dataID;
    }

    /// <summary>The character select list's entries, one a slot.</summary>
    public static CharacterSelectListDataEntry[] SlotEntries() =>
        Host.Get<System.Collections.Generic.List<CharacterSelectListDataEntry>>(MainMenuManager._current.GetComponent<CharacterSelectManager>(), "_characterSelectEntries").ToArray();

    /// <summary>Path of a saved character slot (ProfileDataManager's data folder).</summary>
    public static string CharacterFilePath(int slot) => Path.Combine(Host.DataPath, "profileCollections", "characterProfile_" + slot);

    /// <summary>Solo: the menu's solo mode (Set_HostMode(0)) → character select → clicks the slot → Enter Game (Select_CharacterFile);
    /// runs until the local player stands in the hub, In_Game and Active. Returns that player.</summary>
    public static Player StartSolo(int slot) => StartSession(slot, 0);

    /// <summary>As StartSolo, hosting a multiplayer game (Set_HostMode(1)).</summary>
    public static Player StartHost(int slot) => StartSession(slot, 1);

    static Player StartSession(int slot, int hostMode)
    {
        var mmm = MainMenuManager._current;
        mmm.Set_HostMode(hostMode);
        mmm.Set_MenuCondition(1);
        SlotEntries()[slot].Select_CharacterData();
        mmm.GetComponent<CharacterSelectManager>().Select_CharacterFile();
        Host.RunUntil(() => Player._mainPlayer && Player._mainPlayer._currentGameCondition == GameCondition.In_Game
            && Player._mainPlayer._currentPlayerCondition == PlayerCondition.Active, 30f);
        return Player._mainPlayer;
    }

    /// <summary>Runs frames paced to real time (the other process runs in real time) until the condition holds.</summary>
    public static bool RunReal(Func<bool> condition, double seconds)
    {
        var clock = Stopwatch.StartNew();
        // Timed by the wall clock, not by frames, because the server process runs in real time
        // whatever this one's frame rate is.
        while (clock.Elapsed.TotalSeconds < seconds)
        {
            if (condition()) return true;
            EngineHost.Step(1);
            // Gives the other process time between frames.
            Thread.Sleep(10);
        }
        // One last check, so a condition met in the final step still counts.
        return condition();
    }

    /// <summary>A port nobody listens on now, for a server's host settings.</summary>
    public static int FreePort() { var l = new TcpListener(IPAddress.Loopback, 0); l.Start(); int port = ((IPEndPoint)l.LocalEndpoint).Port; l.Stop(); return port; }
}
