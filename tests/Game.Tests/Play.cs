using System;
using System.IO;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the game as the player program does, on a fresh persistent folder.</summary>
public static class Play
{
    /// <summary>A new player: empty prefs, a fresh copy of the user database, no objects.</summary>
    public static string NewPlayer()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
        Restart();
        return dir;
    }

    /// <summary>Quits and starts the program again on the same persistent folder.</summary>
    public static void Restart()
    {
        Engine.Quit();
        Engine.Reset();
        DBHandler.closeDB();
        UserDBHandler.closeDB();
        Global.g_bRunning = false;
    }

    /// <summary>Loads a scene as the player does and runs one frame.</summary>
    public static void Scene(string name = "StartScene")
    {
        Engine.BuildScene(name);
        Engine.Frame();
    }

    public static GameObject Find(string path) => Engine.Lookup(path);

    public static T Get<T>(string path) where T : Component =>
        (Engine.Lookup(path) ?? throw new Exception("no object " + path)).GetComponent<T>();

    public static string Text(string path) => Get<UnityEngine.UI.Text>(path).text;

    /// <summary>Presses Escape for a frame and lets a requested scene load.</summary>
    public static void Escape()
    {
        Input.Key(KeyCode.Escape);
        Engine.RunFrames(2);
    }

    public static void Wait(float seconds) => Engine.RunFrames((int)Math.Ceiling(seconds / Engine.FrameTime));
}
