// Each test starts the game as example/ does, in a data folder of its own, and acts as a player.
using UnityEngine;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A fresh folder per test keeps saved characters from one test out of the next.
    /// </summary>
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "atlyss-test-" + Guid.NewGuid().ToString("N"));
    protected readonly List<string> Log = new List<string>();

    protected GameTest()
    {
        // Must be set before the boot below starts the server console.
        Console.SetIn(TextReader.Null); // the dedicated server's console must not read the test runner's input
        Debug.logged += OnLog;
        Host.BootToMenu(DataPath);
    }

    void OnLog(string line, LogType type) => Log.Add(line);

    public void Dispose()
    {
        Debug.logged -= OnLog;
        EngineHost.Reset();
        // A failed cleanup of the folder does not fail the test.
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
