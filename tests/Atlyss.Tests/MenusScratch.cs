using UnityEngine;
using UnityEngine.UI;

public class MenusScratch : GameTest
{
    [Fact]
    public void Scratch()
    {
        var mmm = MainMenuManager._current;
        var ccm = mmm.GetComponent<CharacterCreationManager>();
        mmm.Set_MenuCondition(1);
        Play.SlotEntries()[0].Select_CharacterData();
        mmm.Set_MenuCondition(2);
        Host.Run(0.1f);
        Log.Clear();
        ccm.SelectRace(0);
        var acts = new (string, Action)[] {
            ("tex", () => ccm.Apply_TextureValue(1)), ("ear", () => ccm.Apply_EarValue(1)), ("eye", () => ccm.Apply_EyeValue(-1)), ("mouth", () => ccm.Apply_MouthValue(1)),
            ("hair", () => ccm.Apply_HairValue(1)), ("misc", () => ccm.Apply_MiscValue(1)), ("tail", () => ccm.Apply_TailValue(1)),
            ("randAll", ccm.RandomizeAll), ("randHair", ccm.Randomize_HairStyle), ("randMisc", ccm.Randomize_Misc), ("randFace", ccm.Randomize_Face), ("randHead", ccm.Randomize_HeadSettings),
            ("randColor", ccm.Randomize_ColorSliders), ("randBody", ccm.Randomize_BodySliders), ("defAll", ccm.DefaultAll), ("defBody", ccm.DefaultBodySliders), ("defColor", ccm.DefaultColorSliders),
            ("boobs", ccm.ToggleBoobs), ("male", ccm.SelectBodyPreset_Male), ("female", ccm.SelectBodyPreset_Female), ("roll", ccm.Roll_BaseStats),
            ("tab0", () => ccm.SelectCustomizationTab(0)), ("tab1", () => ccm.SelectCustomizationTab(1)), ("tab2", () => ccm.SelectCustomizationTab(2)), ("tab3", () => ccm.SelectCustomizationTab(3)),
            ("weap", () => ccm.Apply_WeaponValue(1)), ("chest", () => ccm.Apply_ChestpieceValue(1)), ("legs", () => ccm.Apply_LeggingsValue(-1)), ("dye", () => ccm.Apply_ArmorDyeValue(1)),
            ("name", ccm.RandomizeCharacterName), ("boobHold", ccm.OnBoobSliderHold), ("boobRel", ccm.OnBoobSliderRelease), ("boobS", ccm.BoobSurpriseEffect),
            ("botHold", ccm.OnBottomSliderHold), ("botRel", ccm.OnBottomSliderRelease), ("botS", ccm.BottomSurpriseEffect), ("armHold", ccm.OnArmSliderHold), ("armRel", ccm.OnArmSliderRelease),
            ("voice", ccm.OnVoiceSliderRelease),
        };
        foreach (var (n, a) in acts)
        {
            try { a(); } catch (Exception e) { Console.WriteLine(n + " THROWS " + e.GetType().Name + " " + e.Message + "\n" + e.StackTrace.Split('\n')[0]); }
            Host.Run(0.04f);
            foreach (var l in Log) if (!l.Contains("Cannot see if")) Console.WriteLine(n + ": " + l.Split('\n')[0]);
            Log.Clear();
        }
        var rm = ccm._raceDisplayModels[0];
        Console.WriteLine($"ear {rm._SetEarIndex} tail {rm._SetTailIndex} name {Host.Get<InputField>(ccm, "_characterNameInputField").text} weap {Host.Get<int>(ccm, "_setWeaponIndex")}");
        Host.Run(0.5f);
        ccm.CreateCharacter();
        Host.Run(0.1f);
        foreach (var l in Log) if (!l.Contains("Cannot see if")) Console.WriteLine("create: " + l.Split('\n')[0]);
        var f = ProfileDataManager._current._characterFile;
        Console.WriteLine($"{f._nickName} {f._appearanceProfile._setRaceTag} ear {f._appearanceProfile._setEar} tail {f._appearanceProfile._setTail} inv {string.Join(",", f._inventoryProfile.Select(i => i._itemName + (i._isEquipped ? "*" : "")))} dye {f._appearanceProfile._chestDyeIndex} attrs {string.Join(",", f._statsProfile._attributes.Select(a => a._attributeName + "=" + a._attributeValue))}");
    }
}
