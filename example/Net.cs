// The start's join path: `--join <address> [--password <pw>] [--slot <n>]` stands for the player's clicks: join mode, the character slot,
// Enter Game (which opens the join prompt), the address and password typed in the prompt, then its Connect button.
// While joined, lines on stdin stand for the player's keys: "say <text>" (Return, typing, Return), "attack", "leave" (F6), "travel <scene>"
// (a portal), "near" (walking up to the nearest creep), "walk" (the forward key held a second), "release" (the death prompt's Release Soul),
// and "status" prints what this player sees: the players present, its own player's state, scene and position, the creeps, the last chat line, the menu state.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static partial class Host
{
    static readonly ConcurrentQueue<string> _stdin = new ConcurrentQueue<string>();
    static IEnumerator _acting;

    public static void Join(string address, string password, int slot)
    {
        var mmm = MainMenuManager._current;
        var csm = mmm.GetComponent<CharacterSelectManager>();
        mmm.Set_HostMode((int)NetworkInitCondition.Join_Multiplayer);
        mmm.Set_MenuCondition(1);
        Get<List<CharacterSelectListDataEntry>>(csm, "_characterSelectEntries")[slot].Select_CharacterData();
        csm.Select_CharacterFile();
        Get<InputField>(mmm, "_ipAddressField").text = address;
        Get<InputField>(mmm, "_passwordField").text = password ?? "";
        mmm.Connect_ToServer();

        new Thread(() => { for (string l; (l = Console.ReadLine()) != null;) _stdin.Enqueue(l); }) { IsBackground = true }.Start();
        EngineHost.FrameEnd += PlayScript;
    }

    static void PlayScript()
    {
        if (_acting != null && !_acting.MoveNext()) _acting = null;
        if (_acting != null || !_stdin.TryDequeue(out string line)) return;
        string arg = line.Contains(' ') ? line.Substring(line.IndexOf(' ') + 1) : "";
        switch (line.Split(' ')[0])
        {
            case "say": _acting = Say(arg); break;
            case "attack": _acting = Tap(InputControlManager.current.attack); break;
            case "leave": _acting = Tap(KeyCode.F6); break;
            case "travel": Player._mainPlayer.Cmd_SceneTransport(arg, "startPoint"); break;   // a portal's travel
            case "near": StepUpToCreep(); break;
            case "status": Console.WriteLine(NetStatus()); break;
            case "walk": _acting = Hold(InputControlManager.current.forward, 50); break;
            case "release": UnityEngine.Object.FindObjectOfType<DeathPromptManager>().Init_ReleaseSoul(); break;   // the death prompt's button
        }
    }

    /// <summary>Stands for walking up to the nearest active creep: 2.5 units before it, facing it.</summary>
    static void StepUpToCreep()
    {
        var me = Player._mainPlayer;
        var c = UnityEngine.Object.FindObjectsOfType<Creep>().Where(x => x._currentCreepCondition == CreepCondition.Active)
            .OrderBy(x => (x.transform.position - me.transform.position).sqrMagnitude).FirstOrDefault();
        if (!c) return;
        var at = c.transform.position; at.y = 0;
        me.transform.position = at + new Vector3(0, 0, -2.5f);
        me.transform.rotation = Quaternion.LookRotation(Vector3.forward);
    }

    static IEnumerator Tap(KeyCode key) { Input.Press(key); yield return null; Input.Release(key); }
    static IEnumerator Hold(KeyCode key, int frames) { Input.Press(key); for (int i = 0; i < frames; i++) yield return null; Input.Release(key); }

    static IEnumerator Say(string text)
    {
        var chat = Player._mainPlayer ? Player._mainPlayer.GetComponent<ChatBehaviour>() : null;
        if (!chat) yield break;
        Input.Press(KeyCode.Return); yield return null; Input.Release(KeyCode.Return);
        for (int i = 0; i < 50 && !chat._focusedInChat; i++) yield return null;
        Input.TypeString(text); yield return null;
        Input.Press(KeyCode.Return); yield return null; Input.Release(KeyCode.Return);
    }

    /// <summary>One line: the players this process sees, its own player's state, scene and position, the menu state, the creeps (netId:health), the last chat line.</summary>
    public static string NetStatus()
    {
        var players = UnityEngine.Object.FindObjectsOfType<Player>().Where(p => p._nickname != "null").Select(p => p._nickname + (p.isLocalPlayer ? "*" : "")).OrderBy(n => n);
        var me = Player._mainPlayer;
        string chat = me ? Get<Text>(me.GetComponent<ChatBehaviour>(), "_chatText").text : "";
        var mmm = MainMenuManager._current;
        var creeps = UnityEngine.Object.FindObjectsOfType<Creep>().Select(c => $"{c.netId}:{c.GetComponent<StatusEntity>()._currentHealth}").OrderBy(x => x);
        return $"[net] players: {string.Join(",", players)} | me: {(me ? $"{me._currentGameCondition}/{me._currentPlayerCondition} {me.gameObject.scene.name} {me.transform.position}" : "-")}"
            + $" | menu: {(mmm ? mmm._mainMenuCondition.ToString() : "-")} | creeps: {string.Join(",", creeps)} | chat: {chat.Split('\n').LastOrDefault()}";
    }
}
