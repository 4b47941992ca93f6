using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the host as the start command does, on a prefs file the test fills first.
/// </summary>
public abstract class HostTest : IDisposable
{
    protected readonly StringWriter Log = new StringWriter();
    protected readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid() + ".prefs");
    protected Host Game;

    protected Host Start(Action<Host> beforeStart = null, int seed = 1, params (string key, object value)[] prefs)
    {
        PlayerPrefs.Load(PrefsFile);
        foreach (var (key, value) in prefs)
        {
            if (value is int i) PlayerPrefs.SetInt(key, i);
            else PlayerPrefs.SetFloat(key, (float) value);
        }

        PlayerPrefs.Save();
        Game = new Host(Log, seed, PrefsFile);
        beforeStart?.Invoke(Game);
        return Game;
    }

    protected Host Start(params (string key, object value)[] prefs) => Start(null, 1, prefs);

    protected void Run(params string[] commands)
    {
        foreach (var c in commands) Game.Execute(c);
    }

    protected static GameObject Obj(string path) => Host.Lookup(path);

    protected static string Text(string path) => Obj(path).GetComponent<TMPro.TMP_Text>().text;

    public void Dispose()
    {
        File.Delete(PrefsFile);
    }
}
