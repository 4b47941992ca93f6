/*
 * Each test runs the game in a new Host, built on its own temporary prefs file. Start puts the
 * static fields of the script types back to their first values, writes the given prefs to that
 * file, then builds the Host. Spawn and Run then drive the game with text commands. The assembly
 * attribute runs tests one at a time, because all tests share those statics. Dispose deletes the
 * prefs file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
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

    /// <summary>
    /// Non-const static fields, public or private, of the global-namespace and TacticalAI types.
    /// </summary>
    private static readonly FieldInfo[] Statics = typeof(GameManagerScript).Assembly.GetTypes()
        .Where(t => t.Namespace == null || t.Namespace == "TacticalAI")
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)).Where(f => !f.IsLiteral).ToArray();

    /// <summary>
    /// These values are read once, the first time HostTest is used, before any test has run the
    /// game.
    /// </summary>
    private static readonly object[] Initial = Statics.Select(f => f.GetValue(null)).ToArray();

    /// Each test is a new run of the game: the scripts' static fields start over, as in a new process.
    private static void ResetStatics()
    {
        for (var i = 0; i < Statics.Length; i++)
        {
            var value = Statics[i].GetValue(null);
            // A readonly field can't be reassigned, so its object is emptied in place: an array
            // has its elements cleared, and any other object is emptied by its parameterless Clear
            // method if it has one.
            if (Statics[i].IsInitOnly)
            {
                if (value is Array a) Array.Clear(a);
                else value?.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(value, null);
            }
            else Statics[i].SetValue(null, Initial[i] is Array init ? Array.CreateInstance(init.GetType().GetElementType(), init.Length) : Initial[i]);
        }
    }

    protected Host Start(Action<Host> beforeStart = null, int seed = 1, params (string key, object value)[] prefs)
    {
        ResetStatics();
        // Points PlayerPrefs at this test's own file, so values saved by other tests are not seen.
        PlayerPrefs.Load(PrefsFile);
        foreach (var (key, value) in prefs)
        {
            // Any value that is not an int must be a boxed float, or the cast throws.
            if (value is int i) PlayerPrefs.SetInt(key, i);
            else PlayerPrefs.SetFloat(key, (float) value);
        }

        PlayerPrefs.Save();
        Game = new Host(Log, seed, PrefsFile);
        beforeStart?.Invoke(Game);
        return Game;
    }

    protected Host Start(params (string key, object value)[] prefs) => Start(null, 1, prefs);

    protected static string Gun(string name) => "WeaponSelection/Guns/" + name;

    /// Loads map 1 and spawns the player with the Kar98 and the Colt, as a player clicks them.
    protected void Spawn(params (string key, object value)[] prefs)
    {
        // AI_COUNT_PER_TEAM is set first, so the same key in prefs overrides it.
        Start(new[] {("AI_COUNT_PER_TEAM", (object) 3)}.Concat(prefs).ToArray());
        Run("scene 1", "wait 3", "point " + Gun("Kar98"), "frames 1", "click 0", "point " + Gun("Colt"), "frames 1", "click 0",
            "point WeaponSelection/SelectionStuff/RespawnButton", "frames 1", "click 0", "wait 1.1");
    }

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
