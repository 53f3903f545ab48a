using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh from the launch scene that example/ builds, with no stored
/// prefs, and works it with the example's typed commands.
/// </summary>
public abstract class GameTest : IDisposable {
    protected readonly StringWriter output = new StringWriter();

    protected GameTest() {
        Console.SetOut(output);
        PlayerPrefs.DeleteAll();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Scenes.Register();
        Host.Start(Scenes.Launch);
        Host.Run(0.5f);
    }

    public virtual void Dispose() {
        Assert.Empty(Host.errors);
    }

    protected static void Do(params string[] commands) {
        foreach(string c in commands) Program.Execute(c);
    }

    protected static T Find<T>(string name) where T : class {
        GameObject g = GameObject.Find(name);
        return g ? g.GetComponent<T>() : null;
    }

    protected static string Text(string name) { return Find<SpriteText>(name).Text; }
    protected static bool Shown(string name) { return GameObject.Find(name) != null; }

    protected static PersistenceHandler EternalFlame { get { return PersistenceHandler.instance; } }
}
