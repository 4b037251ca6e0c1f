using UnityEngine;
using Mirror;

public class SkillsScratch : GameTest
{
    [Fact]
    public void Scratch()
    {
        int slot = Play.CreateCharacter("Nibbs", 0);
        var mmm = MainMenuManager._current;
        var csm = mmm.GetComponent<CharacterSelectManager>();
        mmm.Set_HostMode(0);
        mmm.Set_MenuCondition(1);
        Play.SlotEntries()[slot].Select_CharacterData();
        csm.Select_CharacterFile();
        bool ok = Host.RunUntil(() => Player._mainPlayer && Player._mainPlayer._currentGameCondition == GameCondition.In_Game && Player._mainPlayer._currentPlayerCondition == PlayerCondition.Active, 20f);
        Console.WriteLine("ok " + ok + " t=" + Time.time);
        Host.Run(1f);
        var p = Player._mainPlayer;
        var st = p.GetComponent<PlayerStats>();
        var pc = p.GetComponent<PlayerCasting>();
        var se = p.GetComponent<StatusEntity>();
        void Dump(string tag) {
            Console.WriteLine($"[{tag}] lvl {st._currentLevel} exp {st._currentExp}/{st._statStruct._experience} ap {st._currentAttributePoints} sp {st._currentSkillPoints} class '{st._syncClass}' {(st._class ? st._class._className : "-")} hp {se._currentHealth}/{st._statStruct._maxHealth} mp {se._currentMana}/{st._statStruct._maxMana} atk {st._statStruct._attack}");
            Console.WriteLine($"  attrs sync {st._syncAttributes.Count} player {string.Join(",", st._playerAttributes.ConvertAll(a => a._attributeName + "=" + a._attributeValue))} statEntries {TabMenu._current._statsCell._listDataEntries.Count}");
            Console.WriteLine($"  lib {pc._skillLibrary.Count} sync {pc._syncSkills.Count} structs {pc._playerSkillStructs.Count} skillEntries {TabMenu._current._skillsCell._listDataEntries.Count}");
        }
        Dump("start");
        Input.Press(KeyCode.F7); Host.Run(0.1f); Input.Release(KeyCode.F7); Host.Run(0.1f);
        Dump("F7");
        st.GainExp(200, 1); Host.Run(0.1f);
        Dump("exp");
        foreach (var l in Log) if (!l.Contains("Cannot see if")) Console.WriteLine(l.Split('\n')[0]);
    }
}
