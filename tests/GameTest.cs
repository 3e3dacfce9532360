using System;
using System.IO;
using UnityEngine;
using Xunit;

// Every test drives the same engine stand-in, whose state is global: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: a fresh engine (no objects, time 0, no input, no assets) and a data folder of
/// its own, so PlayerPrefs and saved files start empty.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        Host.Reset();
        Host.Quiet = true;
        Host.DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Host.DataPath);
    }

    public virtual void Dispose()
    {
        Host.Reset();
    }

    /// <summary>Runs a Lua chunk in the game's shared environment, as the game's scripts run.</summary>
    protected static object[] Lua(string code)
    {
        return RunEnv.LuaEnv.DoString(code, "test");
    }

    /// <summary>A GameObject with the given components, as a scene would hold it.</summary>
    protected static GameObject Go(string name, params Type[] components)
    {
        return new GameObject(name, components);
    }

    /// <summary>
    /// The main camera of a 2D scene: orthographic, size 5, at z -10 on 1920x1080, so world (x, y)
    /// is screen (960 + 108x, 540 + 108y).
    /// </summary>
    protected static Camera Cam()
    {
        var c = Go("Main Camera", typeof(Camera)).GetComponent<Camera>();
        c.tag = "MainCamera";
        c.transform.position = new Vector3(0, 0, -10);
        c.orthographic = true;
        return c;
    }

    protected static bool Logged(string part)
    {
        return Host.Logs.Exists(l => l.Contains(part));
    }
}
