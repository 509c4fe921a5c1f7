/*
 * Base for every test class here. The constructor resets the engine and points persistent data at
 * a new temp folder. UseServerData writes the JSON that the game server reads. Dispose resets the
 * engine and the fixed clock and deletes the folder. Parallel runs are off for the assembly, so
 * tests use EngineHost one after another.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test a fresh engine, a fresh persistent data folder and the server data it names.
/// </summary>
public abstract class TestEnv : IDisposable
{
    protected readonly string DataPath;

    protected TestEnv()
    {
        EngineHost.Reset();
        DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        EngineHost.PersistentDataPath = DataPath;
        // Cleared so a test has server data only after it calls UseServerData.
        GameServer.GameServerStandIn.DataFile = null;
    }

    protected void UseServerData(string json)
    {
        string path = Path.Combine(DataPath, "server-data.json");
        File.WriteAllText(path, json);
        GameServer.GameServerStandIn.DataFile = path;
    }

    /// <summary>
    /// Each frame advances 0.1 seconds by default, so 10 frames are one second of game time.
    /// </summary>
    protected static void RunFrames(int count, float step = 0.1f)
    {
        for (int i = 0; i < count; i++)
            EngineHost.RunFrame(step);
    }

    protected static GameManager StartGame()
    {
        GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
        RunFrames(10);
        return game;
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        MTUnity.Utils.TimeUtil.SetNowForTest(null);
        // A folder still in use is left behind rather than failing the test.
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
