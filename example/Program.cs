// The start: registers the scenes, loads "Intro" with the local duel server running, plays the given
// simulated seconds (default 120) and prints what the screen's labels show. Saves go to ./SaveData,
// so the next run continues. "-v" also shows the game's own log lines.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = 120f;
        bool verbose = false;
        foreach (string a in args)
        {
            if (a == "-v") verbose = true;
            else seconds = float.Parse(a, CultureInfo.InvariantCulture);
        }
        TextWriter console = Console.Out;
        if (!verbose) Console.SetOut(TextWriter.Null);

        var server = new Servers.LocalServer();
        server.Start();
        Scenes.Register(server);
        SceneManager.Load(Scenes.Intro);
        PlayerLoop.Run(seconds);

        Console.SetOut(console);
        UIManager ui = UnityEngine.Object.FindObjectOfType<UIManager>();
        Console.WriteLine("After " + seconds + " s in scene " + SceneManager.GetActiveScene().name + ":");
        if (ui != null)
        {
            Console.WriteLine("Floor: " + ui.CurrentFloor.text);
            Console.WriteLine("Kills left: " + ui.RemainKill.text);
            Console.WriteLine("Coins: " + ui.CoinLabel.text);
            Console.WriteLine("Gems: " + ui.GemLabel.text);
            Console.WriteLine("Fish: " + ui.FishLabel.text);
            Console.WriteLine("Level: " + ui.CharacterLvLabel.text);
        }
        if (!verbose) Console.SetOut(TextWriter.Null);
        PlayerLoop.Quit();
        Console.SetOut(console);
        server.Stop();
        return 0;
    }
}
