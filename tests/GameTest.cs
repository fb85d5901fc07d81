using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Each test plays the game the way the start does: the start's scenes, a local duel server, a
/// save folder of its own, and the player loop over simulated time.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly Servers.LocalServer Server = new Servers.LocalServer();
    readonly string saveDir = Path.Combine(Path.GetTempPath(), "cattower-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        NewProcess();
        Application.persistentDataPath = saveDir;
        UnityEngine.Random.InitState(1);
        Server.Start();
        Scenes.Register(Server);
    }

    protected GameManager GM { get { return GameManager.Instance; } }
    protected UIManager UI { get { return Scenes.Get<UIManager>(); } }
    protected MyCharacter MC { get { return Scenes.Get<MyCharacter>(); } }

    /// <summary>Loads "Intro" and plays until the game scene is up.</summary>
    protected void StartGame()
    {
        SceneManager.Load(Scenes.Intro);
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == Scenes.Game, 20), "the game scene never loaded");
        PlayerLoop.Frame();
    }

    /// <summary>Quits (which saves) and starts the game again in a fresh process, keeping the save folder.</summary>
    protected void Restart()
    {
        PlayerLoop.Quit();
        NewProcess();
        StartGame();
    }

    /// <summary>Plays until the condition holds, failing after the simulated seconds.</summary>
    protected void PlayUntil(Func<bool> condition, float seconds, string what)
    {
        Assert.True(PlayerLoop.RunUntil(condition, seconds), what);
    }

    // A new process starts with the engine empty and the scripts' static fields at their defaults.
    protected static void NewProcess()
    {
        PlayerLoop.Reset();
        typeof(GameManager).GetField("COUNT", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
        GameManager.Instance = null;
        ThirdPartyManager.instance = null;
        typeof(LocalizeManager).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        Server.Stop();
        if (Directory.Exists(saveDir)) Directory.Delete(saveDir, true);
    }
}
