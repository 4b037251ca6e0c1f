// The start: `dotnet run --project example [--data <folder>] [--server]` boots the game and runs its player loop until Application.Quit.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = Path.Combine(Environment.CurrentDirectory, "GameData");
        bool server = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (args[i] == "--server") server = true;
            else { Console.Error.WriteLine("usage: example [--data <folder>] [--server]"); return 2; }
        }

        Host.BootToMenu(data);
        // --server stands for the player pressing the menu's dedicated-server button.
        if (server) MainMenuManager._current.Init_MultiplayerServer();
        EngineHost.RunUntilQuit();
        return 0;
    }
}
