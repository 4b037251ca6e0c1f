using UnityEngine;
using UnityEngine.UI;

public class MenusTests : GameTest
{
    static void Dump(List<string> log) { foreach (var l in log) if (!l.Contains("Cannot see if") && !l.StartsWith("   at")) Console.WriteLine(l); log.Clear(); }
    static string Info(CharacterSelectListDataEntry e) => Host.Get<Text>(e, "_characterNicknameText").text + " | " + Host.Get<Text>(e, "_characterInfoText").text;
    [Fact]
    public void Scratch()
    {
        var mmm = MainMenuManager._current;
        var ccm = mmm.GetComponent<CharacterCreationManager>();
        var csm = mmm.GetComponent<CharacterSelectManager>();
        Console.WriteLine("slot " + Play.CreateCharacter("Nibbs", 0));
        Console.WriteLine("slot " + Play.CreateCharacter("Pip", 1));
        Dump(Log);
        Host.BootToMenu(DataPath);
        mmm = MainMenuManager._current; ccm = mmm.GetComponent<CharacterCreationManager>(); csm = mmm.GetComponent<CharacterSelectManager>();
        mmm.Set_MenuCondition(1);
        Host.Run(0.1f);
        foreach (var e in Play.SlotEntries().Take(3)) Console.WriteLine(Info(e));
        Play.SlotEntries()[1].Select_CharacterData();
        Host.Run(0.1f);
        for (int i = 0; i < ccm._raceDisplayModels.Length; i++) { var m = ccm._raceDisplayModels[i]; var ed = m.GetComponent<RaceModelEquipDisplay>(); Console.WriteLine($"{i} {m.gameObject.activeSelf} {m._scriptablePlayerRace._raceName} scale {m._armatureTransform.localScale} hue {m._setSkinColorProfile._hue} wt {ed._scriptWeaponType?.name} legs {Host.Get<ScriptableArmor>(ed, "_cachedLegs")?._itemName}"); }
        Console.WriteLine(ProfileDataManager._current._characterFile._appearanceProfile._setSkinColorProfile._hue);
        csm.Init_DeleteCharacterPrompt(true);
        var input = Host.Get<InputField>(csm, "_characterDeleteConfirmInput");
        var confirm = Host.Get<Button>(csm, "_characterDeleteConfirmButton");
        input.text = "Pipp"; Host.Run(0.05f);
        Console.WriteLine("confirm wrong " + confirm.interactable);
        input.text = "Pip"; Host.Run(0.05f);
        Console.WriteLine("confirm right " + confirm.interactable);
        csm.Init_DeleteCharacter();
        Host.Run(0.1f);
        Dump(Log);
        foreach (var e in Play.SlotEntries().Take(3)) Console.WriteLine(Info(e));
        Console.WriteLine(File.Exists(Play.CharacterFilePath(1)) + " " + Play.SlotEntries().Length);
        Console.WriteLine(Host.Screen());
    }
}
