using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host: registers the scenes, loads the first one and runs the frame loop between typed commands.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Menus.Register();
        Game.Register();
        if (Array.IndexOf(args, "--debug") >= 0) SceneManager.LoadScene("Debug");
        else SceneManager.LoadScene(0);
        Engine.Run(1f);
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            if (!Device.Execute(line)) Console.WriteLine("Unknown command: " + line);
    }
}
