using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own saved-data folder, a fixed random seed and the scene as the host builds
/// it; what the engine reports (sounds, particles, triggers) is collected in Log.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly List<string> Log = new List<string>();
    protected readonly string DataPath;

    protected GameTest()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "data");
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        // Saver keeps the paths it made for the whole process; each test starts it afresh.
        var cache = (Dictionary<string, string>)typeof(Saver).GetField("cachedPath", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        cache.Clear();
        Engine.Log += Log.Add;
        UnityEngine.Random.InitState(1);
    }

    protected GameScene Build(bool mobile = false, int seed = 1)
    {
        UnityEngine.Random.InitState(seed);
        return GameScene.Build(mobile);
    }

    public void Dispose()
    {
        Engine.Log -= Log.Add;
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", null);
    }
}
