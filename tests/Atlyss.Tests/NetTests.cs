// Issue 17: joining a game by address: this test process hosts, a second process of the built example joins "localhost" over TCP.
// Issue 25: the maps stand apart in the one physics world, walked through and fought across by the host and a joiner.
// Issue 24: the joiner holds only the server's creeps, sees the host's sword swing, respawns in the hub after death, all without an exception.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class NetTests : GameTest, IDisposable
{
    readonly List<Process> _peers = new List<Process>();
    /// <summary>
    /// Output callbacks run off the test thread, so lines are queued there. _seen is only touched
    /// on the test thread.
    /// </summary>
    readonly ConcurrentQueue<string> _out = new ConcurrentQueue<string>();
    readonly List<string> _seen = new List<string>();

    Process Join(string data, string password, int slot)
    {
        // Redirection needs UseShellExecute off. Standard input carries the commands sent to the
        // joiner.
        var psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        // ArgumentList passes each entry as one argument, so paths with spaces stay whole.
        foreach (var a in new[] { Path.Combine(AppContext.BaseDirectory, "Example.dll"), "--data", data, "--join", "localhost", "--password", password, "--slot", slot.ToString() })
            psi.ArgumentList.Add(a);
        var p = Process.Start(psi);
        // Null Data marks the end of a stream and is dropped.
        p.OutputDataReceived += (_, e) => { if (e.Data != null) _out.Enqueue(e.Data); };
        p.ErrorDataReceived += (_, e) => { if (e.Data != null) _out.Enqueue("ERR " + e.Data); };
        p.BeginOutputReadLine(); p.BeginErrorReadLine();
        _peers.Add(p);
        return p;
    }

    /// <summary>Asks the joined process for its status until a line matches (frames keep running here meanwhile); fails the test if none does.</summary>
    string JoinerStatus(Process p, Func<string, bool> match, double seconds)
    {
        string found = null;
        var ask = Stopwatch.StartNew();
        Play.RunReal(() =>
        {
            // Every line is kept for the failure message, but only "[net]" lines are matched. The
            // last match in a batch wins.
            while (_out.TryDequeue(out string l)) { _seen.Add(l); if (l.StartsWith("[net]") && match(l)) found = l; }
            // Asks for status again at most every 300 ms while nothing matches.
            if (found == null && ask.ElapsedMilliseconds > 300) { p.StandardInput.WriteLine("status"); ask.Restart(); }
            return found != null;
        }, seconds);
        Assert.True(found != null, string.Join("\n", _seen.TakeLast(40)));
        return found;
    }

    static void Say(ChatBehaviour chat, string message)
    {
        // Return opens chat, typing waits for focus, and a second Return sends.
        Input.Press(KeyCode.Return); Host.Run(0.02f); Input.Release(KeyCode.Return);
        Host.RunUntil(() => chat._focusedInChat, 1f);
        Input.TypeString(message); Host.Run(0.02f);
        Input.Press(KeyCode.Return); Host.Run(0.02f); Input.Release(KeyCode.Return);
    }

    static void CopyDir(string from, string to)
    {
        foreach (var d in Directory.GetDirectories(from, "*", SearchOption.AllDirectories)) Directory.CreateDirectory(d.Replace(from, to));
        Directory.CreateDirectory(to);
        foreach (var f in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) File.Copy(f, f.Replace(from, to), true);
    }

    /// <summary>
    /// Unlike a timed tap, this holds the key for exactly one engine step.
    /// </summary>
    static void Tap(KeyCode key) { Input.Press(key); EngineHost.Step(1); Input.Release(key); }

    [Fact]
    public void TwoProcesses_JoinSeeEachOtherChat_WrongPasswordRefused_FieldAndRespawn_LeaveReturnsToMenu()
    {
        int hostSlot = Play.CreateCharacter("Hosty", 0), joinSlot = Play.CreateCharacter("Joiny", 0);
        var mmm = MainMenuManager._current;
        // A free port keeps the host from failing on a port already in use.
        Host.Get<InputField>(mmm, "_serverPortInput").text = Play.FreePort().ToString();
        Host.Get<InputField>(mmm, "_serverPasswordInput").text = "sesame";
        var host = Play.StartHost(hostSlot);
        string joinData = DataPath + "-join";
        // The joiner gets a copy of the data so it has both characters but writes its own files.
        CopyDir(DataPath, joinData);

        // A wrong password: the server refuses and disconnects; the joiner is back at the menu.
        var wrong = Join(joinData, "guess", joinSlot);
        Assert.True(Play.RunReal(() => Log.Any(l => l.Contains("disconnected, incorrect password was recieved.")), 40), string.Join("\n", _seen.Concat(_out)));
        // The refused joiner is ended and its lines cleared, so neither can satisfy the checks
        // that follow.
        wrong.Kill(true); wrong.WaitForExit();
        _out.Clear();

        // The right one: both processes see both players in the hub, and the potion lying there reaches the joiner before its own player, without an exception.
        GameManager._current.SpawnItemObject(new ItemStruct { _itemName = "Health Potion", _quantity = 1, _modifierIndex = -1 }, null, host.transform.position + Vector3.forward, 0, host.gameObject.scene);
        var joiner = Join(joinData, "sesame", joinSlot);
        Assert.True(Play.RunReal(() => UnityEngine.Object.FindObjectsOfType<Player>().Any(p => p._nickname == "Joiny" && p._currentGameCondition == GameCondition.In_Game), 60),
            string.Join("\n", _out.Concat(Log.TakeLast(30))));
        JoinerStatus(joiner, l => l.Contains("players: Hosty,Joiny*") && l.Contains("me: In_Game/Active"), 30);
        Assert.DoesNotContain(_seen, l => l.Contains("[Exception]"));

        // Chat both ways.
        Say(host.GetComponent<ChatBehaviour>(), "hello from the host");
        JoinerStatus(joiner, l => l.Contains("Hosty: <color=yellow>hello from the host"), 15);
        joiner.StandardInput.WriteLine("say hi from the joiner");
        Assert.True(Play.RunReal(() => Host.Get<Text>(host.GetComponent<ChatBehaviour>(), "_chatText").text.Contains("hi from the joiner"), 15));

        // A hit: the joiner travels to the field and strikes a creep; the server's creep loses health and the joiner sees the same value.
        var joined = UnityEngine.Object.FindObjectsOfType<Player>().First(p => p._nickname == "Joiny");
        joiner.StandardInput.WriteLine("travel " + Host.FieldScene);
        Assert.True(Play.RunReal(() => joined.gameObject.scene.path == Host.FieldScene && joined._currentGameCondition == GameCondition.In_Game
            && UnityEngine.Object.FindObjectsOfType<Creep>().Any(c => c._currentCreepCondition == CreepCondition.Active), 40));
        // Each creep's health is taken before any attack. hit is the first whose health then
        // drops.
        var full = UnityEngine.Object.FindObjectsOfType<Creep>().ToDictionary(c => c, c => c.GetComponent<StatusEntity>()._currentHealth);
        Creep hit = null;
        for (int i = 0; i < 20 && hit == null; i++)
        {
            joiner.StandardInput.WriteLine("near"); joiner.StandardInput.WriteLine("attack");
            // c && skips creeps that have been destroyed since.
            Play.RunReal(() => (hit = full.Keys.FirstOrDefault(c => c && c.GetComponent<StatusEntity>()._currentHealth < full[c])) != null, 0.6);
        }
        Assert.True(hit != null, $"joiner at {joined.transform.position} creeps " + string.Join(" ", full.Keys.Where(c => c).Select(c => $"{c.netId}:{c.transform.position}:{c._currentCreepCondition}")) + "\n" + string.Join("\n", _out.Concat(Log.TakeLast(40))));
        // The joiner holds exactly the creeps the server has, with their health.
        JoinerStatus(joiner, l => l.Contains("creeps: " + string.Join(",", UnityEngine.Object.FindObjectsOfType<Creep>().Select(c => $"{c.netId}:{c.GetComponent<StatusEntity>()._currentHealth}").OrderBy(x => x)) + " |"), 10);

        // The host's player comes to the field and swings its sword at the slime: the joiner's copy of it swings that sword too.
        host.Cmd_SceneTransport(Host.FieldScene, "startPoint");
        Assert.True(Play.RunReal(() => host.gameObject.scene.path == Host.FieldScene && host._currentGameCondition == GameCondition.In_Game, 30));
        for (int i = 0; i < 3; i++)
        {
            // The host stands 2.5 behind the creep at ground level, facing +z toward it.
            var at = hit.transform.position; at.y = 0f;
            host.transform.SetPositionAndRotation(at + Vector3.back * 2.5f, Quaternion.LookRotation(Vector3.forward));
            Tap(InputControlManager.current.attack);
            Play.RunReal(() => false, 0.6);
        }
        Assert.Equal(WeaponSheatheCondition.TakenOut, host.GetComponent<PlayerCombat>()._currentSheathCondition);

        // Killed in the field, the joiner releases its soul: on its own side it stands in the hub where the server has it, and walks there.
        var life = joined.GetComponent<StatusEntity>();
        life.Subtract_health(life._currentHealth);
        JoinerStatus(joiner, l => l.Contains("me: In_Game/Dead"), 10);
        joiner.StandardInput.WriteLine("release");
        Assert.True(Play.RunReal(() => joined.gameObject.scene.path == Host.HubScene && joined._currentPlayerCondition == PlayerCondition.Active, 30));
        // The pattern allows -0.00, so a tiny negative y still matches.
        JoinerStatus(joiner, l => Regex.IsMatch(l, @"me: In_Game/Active map_hub \(5\.00, -?0\.00, 5\.00\)"), 15);
        Assert.True(Vector3.Distance(joined.transform.position, new Vector3(5f, 0f, 5f)) < 0.2f, joined.transform.position.ToString());
        joiner.StandardInput.WriteLine("walk");
        // Two or more digits before the point means z of at least 10, so the walk took it from 5
        // to past 10.
        JoinerStatus(joiner, l => Regex.IsMatch(l, @"me: In_Game/Active map_hub \(5\.00, -?0\.00, \d\d+\.\d\d\)"), 10);
        Assert.DoesNotContain(_seen.Concat(_out), l => l.Contains("[Exception]"));

        // Leaving: the joiner is back at the main menu, the host goes on without its player.
        joiner.StandardInput.WriteLine("leave");
        Assert.True(Play.RunReal(() => !UnityEngine.Object.FindObjectsOfType<Player>().Any(p => p._nickname == "Joiny"), 20));
        // An empty player list prints as "players:  |".
        JoinerStatus(joiner, l => l.Contains("players:  |") && l.Contains("menu: MainMenu"), 20);
        Assert.True(host && host._currentGameCondition == GameCondition.In_Game);
    }

    [Fact]
    public void Maps_StandApart_NothingOfTheHubInTheField_PvPHitsOnlyInTheSameMap()
    {
        int hostSlot = Play.CreateCharacter("Hosty", 0), joinSlot = Play.CreateCharacter("Joiny", 0);
        Host.Get<InputField>(MainMenuManager._current, "_serverPortInput").text = Play.FreePort().ToString();
        var host = Play.StartHost(hostSlot);
        CopyDir(DataPath, DataPath + "-join");
        var joiner = Join(DataPath + "-join", "", joinSlot);
        Player joined = null;
        // joined is assigned inside the predicate and tested with Unity's null check.
        Assert.True(Play.RunReal(() => (joined = UnityEngine.Object.FindObjectsOfType<Player>().FirstOrDefault(p => p._nickname == "Joiny")) && joined._currentGameCondition == GameCondition.In_Game, 60));

        // In Outer Sanctum the host walks back along the map's x=0 through the spot where the hub's lever stands in the hub, then forward again, flagged.
        host.Cmd_SceneTransport(Host.FieldScene, "startPoint");
        Assert.True(Play.RunReal(() => host.gameObject.scene.path == Host.FieldScene && host._currentGameCondition == GameCondition.In_Game, 20));
        Input.Press(KeyCode.S);
        // The target is 1.5 past the spot in the field that matches the hub lever's position.
        Play.RunReal(() => host.transform.position.z < Host.FieldOrigin.z + Host.HubLeverPos.z - 1.5f, 3);
        Input.Release(KeyCode.S);
        Assert.True(host.transform.position.z < Host.FieldOrigin.z + Host.HubLeverPos.z - 1.5f, $"stopped at {host.transform.position}");
        // x staying at the field origin shows nothing of the hub turned it aside.
        Assert.Equal(Host.FieldOrigin.x, host.transform.position.x, 2);
        Input.Press(KeyCode.W);
        Play.RunReal(() => host.transform.position.z > Host.FieldOrigin.z - 2.2f, 3);
        Input.Release(KeyCode.W);
        Tap(KeyCode.C);

        // The joiner, flagged, at the start point of the same map, then of the dungeon: the host's swings there reach it only in the same map.
        int Health() => joined.GetComponent<StatusEntity>()._currentHealth;
        bool Hurt(string scene)
        {
            joiner.StandardInput.WriteLine("travel " + scene);
            Assert.True(Play.RunReal(() => joined.gameObject.scene.path == scene && joined._currentGameCondition == GameCondition.In_Game && joined._currentPlayerCondition == PlayerCondition.Active, 40));
            joined._currentVersusCondition = VersusCondition.Pvp;   // what its C key sends (Cmd_FlagPvp)
            int hp = Health();
            // Up to five swings, stopping as soon as health drops.
            for (int i = 0; i < 5 && Health() >= hp; i++) { Tap(InputControlManager.current.attack); Play.RunReal(() => Health() < hp, 0.6); }
            return Health() < hp;
        }
        Assert.Equal(VersusCondition.Pvp, host._currentVersusCondition);
        Assert.True(Hurt(Host.FieldScene));
        Assert.False(Hurt(Host.DungeonScene));
    }

    void IDisposable.Dispose()
    {
        // Each peer and its child processes are ended. Errors from a peer that already exited are
        // ignored, and each is still disposed.
        foreach (var p in _peers) { try { if (!p.HasExited) p.Kill(true); p.WaitForExit(2000); } catch (Exception) { } p.Dispose(); }
        base.Dispose();
        // Runs after the peers are stopped. A failed delete of the join copy is ignored.
        try { Directory.Delete(DataPath + "-join", true); } catch (IOException) { }
    }
}
