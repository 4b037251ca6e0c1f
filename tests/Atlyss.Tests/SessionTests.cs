// Issue 9: solo, host and dedicated-server sessions started from the menus; leaving saves the character and returns to the menu.
using System.Diagnostics;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Each test first creates a character through the menus with Play.CreateCharacter, since a session
/// can only start from a written slot.
/// </summary>
public class SessionTests : GameTest
{
    /// <summary>
    /// Checks every loaded scene, not only the active one, so a hub loaded beside other scenes
    /// still counts; the leave test uses it to show the hub was unloaded.
    /// </summary>
    static bool HubLoaded()
    {
        for (int i = 0; i < SceneManager.sceneCount; i++) if (SceneManager.GetSceneAt(i).name == "map_hub") return true;
        return false;
    }

    [Fact]
    public void Solo_SpawnsTheSelectedCharacterInTheHubWithItsFileValues()
    {
        // Race index 0 with the default weapon; CreateCharacter returns with this slot selected,
        // so the profile manager's current file is the character just written.
        int slot = Play.CreateCharacter("Nibbs", 0);
        // Taken before the session starts, so the assertions compare the spawned player against
        // the file's values and not against the player itself.
        var file = ProfileDataManager._current._characterFile;

        var p = Play.StartSolo(slot);

        Assert.NotNull(p);
        Assert.True(AtlyssNetworkManager._current._inSoloMode);
        Assert.Equal("Nibbs", p._nickname);
        Assert.Equal("map_hub", p.gameObject.scene.name);
        Assert.Equal("Sanctum", p._playerMapInstance._mapName);
        // Single fails unless exactly one spawn point in the loaded scenes has the startPoint tag;
        // the player must stand within half a unit of it.
        var start = UnityEngine.Object.FindObjectsOfType<SpawnPoint>().Single(s => s._spawnPointTag == "startPoint");
        Assert.True(Vector3.Distance(start.transform.position, p.transform.position) < 0.5f);
        Assert.False(LoadSceneManager._current._isLoadingScreen);
        var stats = p.GetComponent<PlayerStats>();
        // Level, attribute values, race tag and skin hue must carry over from the file to the
        // spawned player's components.
        Assert.Equal(file._statsProfile._currentLevel, stats._currentLevel);
        Assert.Equal(file._statsProfile._attributes.Select(a => a._attributeValue), stats._playerAttributes.Select(a => a._attributeValue));
        var look = p.GetComponent<PlayerVisual>()._playerAppearanceStruct;
        Assert.Equal(file._appearanceProfile._setRaceTag, look._setRaceTag);
        Assert.Equal(file._appearanceProfile._setSkinColorProfile._hue, look._bodyColorHue);
        // Joining name and equipped flag compares both, in order, in one sequence; the next check
        // sorts the names, and it skips equipment slots with no item.
        Assert.Equal(file._inventoryProfile.Select(i => i._itemName + i._isEquipped), p.GetComponent<PlayerInventory>()._heldItems.Select(i => i._itemName + i._isEquipped));
        Assert.Equal(file._inventoryProfile.Where(i => i._isEquipped).Select(i => i._itemName).OrderBy(n => n),
            p.GetComponent<PlayerEquipment>()._equips.Where(e => e._scriptableEquip).Select(e => e._scriptableEquip._itemName).OrderBy(n => n));
        var casting = p.GetComponent<PlayerCasting>();
        // Every skill in the library must also be in the synced list, so the two counts match.
        Assert.NotEmpty(casting._skillLibrary);
        Assert.Equal(casting._skillLibrary.Count, casting._syncSkills.Count);
    }

    [Fact]
    public void Host_LogsTheConnectListsThePeerAndIgnoresASecondStart()
    {
        int slot = Play.CreateCharacter("Nibbs", 0);
        // Hosting (mode 1) instead of solo, so a connect message, a peer list entry and a chat
        // broadcast are produced.
        var p = Play.StartHost(slot);

        Assert.NotNull(p);
        Assert.False(AtlyssNetworkManager._current._inSoloMode);
        // EndsWith lets the logged line carry anything before the connection id.
        Assert.Contains(Log, l => l.EndsWith("[ID 0] Nibbs connected to the server."));
        // The host's own player is the first peer list entry.
        Assert.Same(p, HostConsole._current._peerListEntries[0]);
        Assert.Contains(p.GetComponent<ChatBehaviour>()._chatMessages, m => m.Contains("[SERVER]</b>: Nibbs connected to the server."));

        // The harmless mistake: pressing start again while the session runs changes nothing.
        MainMenuManager._current.Init_MultiplayerHost();
        // Then Enter Game is pressed again; three seconds give a second spawn or profile exchange
        // time to show up.
        MainMenuManager._current.GetComponent<CharacterSelectManager>().Select_CharacterFile();
        Host.Run(3f);
        // Exactly one Player object and one profile data log line show the second start spawned
        // nothing; the matched text keeps the log's own spelling.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Player>());
        Assert.Single(Log, l => l.Contains("Profile player data recieved"));
        Assert.Equal(GameCondition.In_Game, p._currentGameCondition);
    }

    [Fact]
    public void DedicatedServer_ServesAJoinerWhileItsPipedInputIsSilent_ALaterTypedLineIsSent()
    {
        int slot = Play.CreateCharacter("Joiny", 0);
        var mmm = MainMenuManager._current;
        // A free loopback port keeps the server clear of ports in use; the save writes port and
        // password into hostSettings.json, which is copied below.
        Host.Get<UnityEngine.UI.InputField>(mmm, "_serverPortInput").text = Play.FreePort().ToString();
        Host.Get<UnityEngine.UI.InputField>(mmm, "_serverPasswordInput").text = "sesame";
        mmm.Save_HostSettingsToProfile();

        // From the terminal: the start with --server (these host settings), its standard input an open pipe that nobody writes to yet.
        string serverData = Path.Combine(DataPath, "server", "profileCollections");
        // The server process gets its own data root through --data, so it reads this copy and not
        // the client's profile folder.
        Directory.CreateDirectory(serverData);
        File.Copy(Path.Combine(DataPath, "profileCollections", "hostSettings.json"), Path.Combine(serverData, "hostSettings.json"));
        // Redirected input leaves a pipe open with nothing written; redirected output lets the
        // test read the server's console lines.
        var psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory };
        foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "Example.dll"), "--server", "--data", Path.Combine(DataPath, "server") }) psi.ArgumentList.Add(a);
        using var server = Process.Start(psi);
        var output = new List<string>();
        // The handler runs on another thread, so the list is locked here and in Printed; e.Data
        // can be null, hence the null check.
        server.OutputDataReceived += (_, e) => { lock (output) output.Add(e.Data); };
        server.BeginOutputReadLine();
        bool Printed(string text) { lock (output) return output.Any(l => l != null && l.Contains(text)); }
        try
        {
            // RunReal instead of Host.Run, because the server process runs in real time; 30
            // seconds cover its start.
            Assert.True(Play.RunReal(() => Printed("ATLYSS Server successfully hosted!"), 30f));
            Host.Join("localhost", "guess", slot);   // refused at once
            Assert.True(Play.RunReal(() => Printed("incorrect password was recieved"), 10f));
            // One second of frames lets the refused connection finish before the second join.
            Host.Run(1f);
            Host.Join("localhost", "sesame", slot);
            // Up to 40 seconds for joining, loading the hub scene and spawning the player.
            Assert.True(Play.RunReal(() => Player._mainPlayer && Player._mainPlayer._currentGameCondition == GameCondition.In_Game && Player._mainPlayer.gameObject.scene.path == Host.HubScene, 40f));
            var chat = Player._mainPlayer.GetComponent<ChatBehaviour>();
            chat.Cmd_SendMessage("hello server");
            Assert.True(Play.RunReal(() => Printed("Joiny: hello server"), 10f));
            // Written only after the joiner is in, so the silent pipe must not have held up
            // serving; the line has to reach both the server's output and the player's chat.
            server.StandardInput.WriteLine("hello everyone");   // typed later: logged, and sent to the joined player
            server.StandardInput.Flush();
            Assert.True(Play.RunReal(() => Printed("[SERVER]: hello everyone") && chat._chatMessages.Any(m => m.Contains("hello everyone")), 10f));
        }
        finally { server.Kill(); server.WaitForExit(); }
    }

    [Fact]
    public void Leave_SavesTheCharacterReturnsToTheMenuAndTheNextSessionStartsFromTheFile()
    {
        int slot = Play.CreateCharacter("Nibbs", 0);
        var p = Play.StartHost(slot);
        // 77 is the value looked for after the next start, where it can only come from the saved
        // file.
        p.GetComponent<PlayerInventory>().AddCurrency(77);   // as a pickup would, on the server

        // Half a second lets the leave save the character, stop the network and unload the hub.
        InGameUI._current.Disonnect_Game();
        Host.Run(0.5f);

        Assert.Contains("Disconnected.", Log);
        // Both sides must be down, since a host runs server and client.
        Assert.False(NetworkServer.active || NetworkClient.active);
        Assert.False(HubLoaded());
        Assert.False(Player._mainPlayer);
        Assert.Equal(MainMenuCondition.MainMenu, MainMenuManager._current._mainMenuCondition);

        // 77 here shows the leave wrote the currency to disk before the slot list was read again.
        var p2 = Play.StartSolo(slot);   // the menu reloaded the slots from disk
        Assert.NotNull(p2);
        Assert.Equal(77, p2.GetComponent<PlayerInventory>()._currentCurrency);

        // Log cleared, so the exception check covers only the F6 press.
        Log.Clear();
        // F6 held for half a second must end the session the same way: no network, no hub, main
        // menu shown.
        Input.Press(KeyCode.F6);
        Host.Run(0.5f);
        Input.Release(KeyCode.F6);
        Assert.DoesNotContain(Log, l => l.Contains("Exception"));
        Assert.False(NetworkServer.active || NetworkClient.active);
        Assert.False(HubLoaded());
        Assert.Equal(MainMenuCondition.MainMenu, MainMenuManager._current._mainMenuCondition);
    }
}
