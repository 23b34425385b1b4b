using System;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a fresh engine on the menu as the start builds it, and plays it as a player
/// would: taps, the pointer and frames. What the engine writes (sounds, scenes, particles) is kept in log.
/// </summary>
public abstract class Play : IDisposable
{
    protected readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected Play()
    {
        Host.Reset();
        GameDataManager.instance = null;
        SoundManagerScript.instance = null;
        LocalizationManager.instance = null;
        Console.SetOut(log);
        Scenes.Register();
        Host.Start();
        Host.Step();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Assert.False(log.ToString().Contains("exception"), log.ToString());
    }

    /// <summary>An active object.</summary>
    protected static GameObject Find(string name) => GameObject.Find(name);

    /// <summary>An object under the canvas, active or not.</summary>
    protected static GameObject Any(string name) => Search(Find("Canvas").transform, name);

    static GameObject Search(Transform t, string name)
    {
        if (t.name == name) return t.gameObject;
        for (int i = 0; i < t.childCount; i++)
            if (Search(t.GetChild(i), name) is GameObject found) return found;
        return null;
    }

    protected static T Get<T>(string name) => Find(name).GetComponent<T>();
    protected static string Text(string name) => Any(name).GetComponent<TextMeshProUGUI>().text;
    protected static void Tap(string name) => Assert.True(Host.Tap(name), "no button to tap: " + name);
    protected static void Wait(float seconds) => Host.Wait(seconds);

    /// <summary>What the engine wrote since the last call.</summary>
    protected string Said()
    {
        var text = log.ToString();
        log.GetStringBuilder().Clear();
        return text;
    }

    protected static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
}
