/*
 * Base class for tests that drive the engine. Every test instance starts from a reset engine, its
 * own temporary folder for persistent data and reloaded PlayerPrefs, and the folder is removed on
 * dispose. Test parallelism is turned off because the engine and game managers keep static state
 * that concurrent tests would share.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on an empty engine with its own data folder.</summary>
public abstract class EngineTest : IDisposable
{
    /// <summary>
    /// The Guid in "N" format is 32 hex digits without hyphens, so every test instance gets its own
    /// folder under the temp directory.
    /// </summary>
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Engine.Reset();
        // Resources load from the project's Resources folder, found relative to this source file.
        Resources.root = ProjectPath("Resources");
        Directory.CreateDirectory(dataPath);
        // The data path is set before PlayerPrefs reload, so the reload follows the new folder.
        Application.persistentDataPath = dataPath;
        PlayerPrefs.Reload();
        UILog.isDebugMode = false;
    }

    /// <summary>
    /// CallerFilePath holds the calling source file. For tests/Game.Tests/EngineTest.cs, going two
    /// folders up and appending "Resources" gives the repository's Resources folder.
    /// </summary>
    protected static string ProjectPath(string name, [CallerFilePath] string here = "") =>
        Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", name));

    protected static T Make<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        // SetParent with false keeps the new object's local position, rotation and scale at their
        // defaults under the parent.
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>Runs frames of dt seconds until the condition holds or the seconds pass.</summary>
    protected static bool RunUntil(Func<bool> condition, float seconds = 5f, float dt = 0.02f)
    {
        // Time here is simulated: with the defaults, 5 seconds at 0.02 gives about 250 frames,
        // however long each frame takes in real time. The condition is checked before each frame
        // and once more after the last.
        for (float t = 0; t < seconds; t += dt)
        {
            if (condition()) return true;
            Engine.Frame(dt);
        }
        return condition();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        // An IOException while deleting the folder is swallowed, so a file still held open does
        // not fail the test.
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
