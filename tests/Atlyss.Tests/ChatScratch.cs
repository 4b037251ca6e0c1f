using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class ChatScratch : GameTest
{
    [Fact]
    public void Scratch()
    {
        int slot = Play.CreateCharacter("Nibbs", 0);
        Log.Clear();
        var mmm = MainMenuManager._current;
        var csm = mmm.GetComponent<CharacterSelectManager>();
        mmm.Set_HostMode(1);
        mmm.Set_MenuCondition(1);
        Play.SlotEntries()[slot].Select_CharacterData();
        csm.Select_CharacterFile();
        bool ok = Host.RunUntil(() => Player._mainPlayer && Player._mainPlayer._currentGameCondition == GameCondition.In_Game && Player._mainPlayer._currentPlayerCondition == PlayerCondition.Active, 20f);
        Console.WriteLine("ok " + ok + " t=" + Time.time);
        var chat = ChatBehaviour._current;
        Console.WriteLine("chat " + (chat != null) + " msgs: " + string.Join(" | ", chat._chatMessages));
        Input.Press(KeyCode.Return); Host.Run(0.1f); Input.Release(KeyCode.Return); Host.Run(0.3f);
        Console.WriteLine("focused " + chat._focusedInChat);
        Host.Get<InputField>(chat, "_chatInput").text = "hello all";
        Input.Press(KeyCode.Return); Host.Run(0.1f); Input.Release(KeyCode.Return); Host.Run(0.3f);
        Console.WriteLine("msgs: " + string.Join(" | ", chat._chatMessages) + " tm=" + Host.Get<TextMesh>(chat, "_chatTm").text);
        foreach (var l in Log) if (!l.Contains("Cannot see if")) Console.WriteLine(l.Split('\n')[0]);
    }
}
