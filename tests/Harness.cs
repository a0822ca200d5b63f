using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the server stand-in on a loopback port that HTTP_PROXY points at, registers the host's
/// scenes, and gives each test its own persistentDataPath.
/// </summary>
public static class Harness
{
    private static readonly string url;
    private static WebApplication server;
    private static int scenes;

    public static readonly string StatsLog;

    static Harness()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        url = "http://127.0.0.1:" + port;
        Environment.SetEnvironmentVariable("HTTP_PROXY", url);
        StatsLog = Path.Combine(Path.GetTempPath(), "game-stats-" + port + ".log");
        Menus.Register();
        Game.Register();
        StartServer();
    }

    public static void StartServer()
    {
        if (server != null) return;
        server = Server.Create(url, StatsLog);
        server.StartAsync().GetAwaiter().GetResult();
    }

    public static void StopServer()
    {
        server?.StopAsync().GetAwaiter().GetResult();
        server = null;
    }

    /// <summary>A new, empty device: its own data folder and preferences, no world chosen.</summary>
    public static string Fresh()
    {
        StartServer();
        var dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = dir;
        Application.dataPath = Path.Combine(dir, "Assets");
        GameData.Worlds = null;
        GameData.CurrentWorld = null;
        GameData.SelectedLevel = 0;
        GameData.Bundle = null;
        Engine.QuitRequested = false;
        return dir;
    }

    public static void Load(object scene, float seconds = 1f)
    {
        if (scene is int index) SceneManager.LoadScene(index);
        else SceneManager.LoadScene((string)scene);
        Engine.Run(seconds);
    }

    /// <summary>Loads a scene that the test builds itself, and starts its objects.</summary>
    public static void Scene(Action build)
    {
        var name = "Test" + ++scenes;
        SceneManager.Register(name, build);
        Load(name, Engine.TimeStep);
    }

    public static string Screen => Device.Show();

    /// <summary>A world whose levels are the sample levels, repeated, with progress on the first ones.</summary>
    public static WorldManifest World(int levels, params int[] ratings)
    {
        var world = new WorldManifest
        {
            Name = "Basics",
            HelpSteps = 10,
            Scenes = Enumerable.Range(0, levels).Select(i => "Level" + (i % 3 + 1)).ToList(),
            LevelsData = Enumerable.Range(0, levels).Select(i => new LevelData { MinSteps = 4, MaxSteps = 8, MinTime = 10 }).ToList(),
            UserData = ratings.Select(r => new UserData { Rating = r, Complete = r > 0 }).ToList()
        };
        GameData.Worlds = new Worlds { List = new System.Collections.Generic.List<WorldManifest> { world } };
        GameData.CurrentWorld = world;
        return world;
    }

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    public static void Click(string name, int n = 1) => Assert.True(Device.Click(name, n), "no visible " + name);

    /// <summary>What the code under test prints while it runs.</summary>
    public static string Output(Action action)
    {
        var writer = new StringWriter();
        var before = Console.Out;
        Console.SetOut(writer);
        try { action(); }
        finally { Console.SetOut(before); }
        return writer.ToString();
    }
}
