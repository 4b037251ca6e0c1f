// The start: `dotnet run --project example [--data <folder>] [--server] [--join <address> [--password <pw>] [--slot <n>]]` boots the game and runs its player loop until Application.Quit.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = Path.Combine(Environment.CurrentDirectory, "GameData");
        bool server = false;
        string join = null, password = null; int slot = 0;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (args[i] == "--server") server = true;
            else if (args[i] == "--join" && i + 1 < args.Length) join = args[++i];
            else if (args[i] == "--password" && i + 1 < args.Length) password = args[++i];
            else if (args[i] == "--slot" && i + 1 < args.Length) slot = int.Parse(args[++i]);
            else { Console.Error.WriteLine("usage: example [--data <folder>] [--server] [--join <address> [--password <pw>] [--slot <n>]]"); return 2; }
        }

        Host.BootToMenu(data);
        Console.WriteLine(Host.Screen());
        // --server stands for the player pressing the menu's dedicated-server button.
        if (server) MainMenuManager._current.Init_MultiplayerServer();
        // --join stands for joining that address with the character in --slot (the join prompt's fields and Connect).
        if (join != null) Host.Join(join, password, slot);

        EngineHost.RunUntilQuit(); // the player loop, one fixed step per frame, paced to real time
        return 0;
    }
}
