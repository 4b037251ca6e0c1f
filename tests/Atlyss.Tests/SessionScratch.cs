using UnityEngine;
using Mirror;

public class SessionScratch : GameTest
{
    void Dump(string tag) { foreach (var l in Log) if (!l.Contains("Cannot see if") && !l.StartsWith("   at")) Console.WriteLine(tag + ": " + l.Split('\n')[0]); Log.Clear(); }
    [Fact]
    public void Scratch()
    {
        int slot = Play.CreateCharacter("Nibbs", 0);
        var f = ProfileDataManager._current._characterFile;
        Console.WriteLine($"file: {f._nickName} lv {f._statsProfile._currentLevel} class '{f._statsProfile._classID}' attrs {string.Join(",", f._statsProfile._attributes.Select(a => a._attributeName + "=" + a._attributeValue))} inv {string.Join(",", f._inventoryProfile.Select(i => i._itemName + (i._isEquipped ? "*" : "")))} race {f._appearanceProfile._setRaceTag} hue {f._appearanceProfile._setSkinColorProfile._hue} skills {f._skillsProfile._skillStructs.Length} cur {f._currency}");
        Log.Clear();
        var t0 = DateTime.Now;
        var p = Play.StartSolo(slot);
        Console.WriteLine("solo took " + (DateTime.Now - t0).TotalSeconds + " t=" + Time.time);
        Dump("solo");
        var st = p.GetComponent<PlayerStats>(); var inv = p.GetComponent<PlayerInventory>(); var vis = p.GetComponent<PlayerVisual>(); var cast = p.GetComponent<PlayerCasting>(); var eq = p.GetComponent<PlayerEquipment>();
        Console.WriteLine($"player: {p._nickname} {p._currentGameCondition} {p._currentPlayerCondition} pos {p.transform.position} scene {p.gameObject.scene.name} lv {st._currentLevel} attrs {string.Join(",", st._playerAttributes.Select(a => a._attributeName + "=" + a._attributeValue))} inv {string.Join(",", inv._heldItems.Select(i => i._itemName + (i._isEquipped ? "*" : "")))} race {vis._playerAppearanceStruct._setRaceTag} hue {vis._playerAppearanceStruct._bodyColorHue} skills {cast._skillLibrary.Count}/{cast._syncSkills.Count} cur {inv._currentCurrency} zone {p._playerZoneType} map {p._playerMapInstance?._mapName}");
        st.GainExp(100000, 1);
        inv._currentCurrency = 77;
        Host.Run(0.2f);
        Dump("exp");
        Console.WriteLine("lv now " + st._currentLevel);
        UnityEngine.Object.FindObjectOfType<InGameUI>().Disonnect_Game();
        Host.Run(1f);
        Dump("leave");
        Console.WriteLine($"after: server {NetworkServer.active} client {NetworkClient.active} menu {MainMenuManager._current?._mainMenuCondition} scenes {SceneManagerCount()} player {(bool)Player._mainPlayer}");
        Console.WriteLine(Host.Screen());
        var p2 = Play.StartSolo(slot);
        Dump("solo2");
        Console.WriteLine($"p2: {(bool)p2} {p2?._nickname} lv {p2?.GetComponent<PlayerStats>()._currentLevel} cur {p2?.GetComponent<PlayerInventory>()._currentCurrency}");
        Input.Press(KeyCode.F6); Host.Run(0.1f); Input.Release(KeyCode.F6); Host.Run(1f);
        Dump("f6");
        Console.WriteLine(Host.Screen());
        var p3 = Play.StartHost(slot);
        Dump("host");
        Console.WriteLine($"p3: {(bool)p3} peers {HostConsole._current._peerListEntries.Count}");
        MainMenuManager._current.Init_SingleplayerHost();
        MainMenuManager._current.GetComponent<CharacterSelectManager>().Select_CharacterFile();
        Host.Run(3f);
        Dump("mistake");
    }
    static string SceneManagerCount() { var s = ""; for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++) s += UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name + " "; return s; }
}
