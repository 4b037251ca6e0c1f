using UnityEngine;
using Mirror;

public class MovementScratch : GameTest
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
        Host.Run(1f);
        var p = Player._mainPlayer;
        var pm = p.GetComponent<PlayerMove>();
        Console.WriteLine($"ok {ok} {p.transform.position} {pm._currentMovementAction} speed {pm._movSpeed} air {pm._airTime}");
        Log.Clear();
        Input.Press(KeyCode.W);
        for (int i = 0; i < 10; i++) { Host.Run(0.1f); Console.WriteLine($"{p.transform.position} {pm._currentMovementAction} rev {pm._currentRevUpSpeed} air {pm._airTime}"); }
        Input.Release(KeyCode.W);
        Host.Run(0.2f);
        Input.Press(KeyCode.Space); Host.Run(0.02f); Input.Release(KeyCode.Space);
        for (int i = 0; i < 20; i++) { Host.Run(0.05f); Console.WriteLine($"J {p.transform.position} {pm._currentMovementAction} jumps {pm._currentJumps} air {pm._airTime}"); }
        foreach (var l in Log) Console.WriteLine(l.Split('\n')[0]);
    }
}
