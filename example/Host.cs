/*
 * Runs the game without a player. The constructor resets the engine and global state, seeds
 * randomness, loads saved preferences and the opening scene. Run or Execute then feed text
 * commands that step frames, fake keyboard, mouse and axis input, send messages, set sliders and
 * print what is in the scene. Every command is echoed first, and results go to the same writer the
 * engine logs to. Lookup and PathOf let commands address objects by full slash path or by the end
 * of one. Close shuts the engine down and saves PlayerPrefs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using MEC;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The engine's part: starts scene 0, runs frames of 0.02 s and feeds a player's input from commands.
/// </summary>
public class Host
{
    private readonly TextWriter _out;

    public Host(TextWriter output, int? seed = null, string prefsFile = null)
    {
        _out = output;
        // The writer is set before Reset and everything after it, so all engine output in this
        // session goes to one place.
        Engine.Out = output;
        Engine.Reset();
        Timing.KillCoroutines();
        Steamworks.SteamUserStats.Reset();
        LapinerTools.Steam.UI.SteamLeaderboardsUI.Boards.Clear();
        // A fixed seed makes a run repeatable. Without one, the tick count gives a different
        // sequence each time.
        UnityEngine.Random.InitState(seed ?? Environment.TickCount);
        PlayerPrefs.Load(prefsFile);
        // Scenes are registered before the first load, which looks up Scenes.Opening.
        Scenes.Register();
        SceneManager.Load(Scenes.Opening);
    }

    public bool Quit => Engine.quitRequested;

    public void Frames(int n)
    {
        // Stops early once quit is requested, so the remaining frames are skipped.
        for (var i = 0; i < n && !Engine.quitRequested; i++) Engine.Step();
    }

    public void Wait(float seconds)
    {
        // Rounded to whole frames. At a FrameTime of 0.02, 0.5 s gives 25 frames and 0.01 s gives
        // none.
        Frames(Mathf.RoundToInt(seconds / Engine.FrameTime));
    }

    /// Ends the game as Unity does on quit and keeps the settings.
    public void Close()
    {
        Engine.Shutdown();
        PlayerPrefs.Save();
    }

    public void Run(TextReader input)
    {
        string line;
        while (!Engine.quitRequested && (line = input.ReadLine()) != null) Execute(line);
    }

    private static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// An object by path or name, active or not.
    public static GameObject Lookup(string path)
    {
        // GameObject.Find sees only active objects. The fallback scan also finds inactive ones, by
        // full path or by a path ending in "/" plus the given text.
        return GameObject.Find(path) ?? Engine.SceneObjects().FirstOrDefault(g => PathOf(g) == path || PathOf(g).EndsWith("/" + path));
    }

    public void Execute(string line)
    {
        var hash = line.IndexOf('#');
        // Everything after # is a comment.
        if (hash >= 0) line = line.Substring(0, hash);
        // Null separators split on any whitespace and empty entries are dropped, so blank or
        // comment-only lines do nothing.
        var w = line.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        _out.WriteLine("> " + string.Join(" ", w));
        try
        {
            // A missing argument indexes past the word array, and an unparsable number throws
            // FormatException. Both are reported as a bad command instead of ending the run.
            Command(w);
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
            _out.WriteLine("bad command: " + line.Trim());
        }
    }

    private void Command(string[] w)
    {
        switch (w[0])
        {
            case "scene":
                // A numeric word loads by build index and anything else by scene name, e.g. scene
                // CommanderMap.
                if (int.TryParse(w[1], out var index)) SceneManager.LoadScene(index);
                else SceneManager.LoadScene(w[1]);
                Frames(1);
                break;
            case "wait":
                Wait(Number(w[1]));
                break;
            case "frames":
                Frames(int.Parse(w[1]));
                break;
            case "press":
                // press taps and runs one frame so the tap is seen. hold and release change the
                // key state without advancing time.
                Input.Tap(w[1]);
                Frames(1);
                break;
            case "hold":
                Input.Press(w[1]);
                break;
            case "release":
                Input.Release(w[1]);
                break;
            case "axis":
                // The axis name is every word between the command and the last word, which is the
                // value. So axis Mouse X 0.5 sets Mouse X to 0.5.
                Input.SetAxis(string.Join(" ", w.Skip(1).Take(w.Length - 2)), Number(w[w.Length - 1]));
                break;
            case "mouse":
                Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0);
                break;
            case "click":
                // The button word is appended to Mouse, so click 0 taps Mouse0.
                Input.Tap("Mouse" + w[1]);
                Frames(1);
                break;
            case "scroll":
                Input.Scroll(Number(w[1]));
                Frames(1);
                break;
            case "point":
                Point(w);
                break;
            case "send":
                Send(w);
                break;
            case "slider":
                var slider = Lookup(w[1])?.GetComponent<Slider>();
                if (slider == null) _out.WriteLine("no slider at " + w[1]);
                else slider.value = Number(w[2]);
                break;
            case "show":
                if (w.Length > 1) ShowObject(w[1]);
                else ShowScene();
                break;
            case "find":
                foreach (var g in Engine.SceneObjects().Where(g => g.activeInHierarchy && g.name.Contains(w[1])))
                    _out.WriteLine(PathOf(g) + " " + g.transform.position);
                break;
            case "count":
                _out.WriteLine(w[1] + ": " + GameObject.FindGameObjectsWithTag(w[1]).Length);
                break;
            case "prefs":
                foreach (var p in PlayerPrefs.All)
                    _out.WriteLine(p.Key + " = " + Convert.ToString(p.Value, CultureInfo.InvariantCulture));
                break;
            case "trace":
                // Any word other than on turns tracing off.
                Engine.trace = w[1] == "on";
                break;
            default:
                _out.WriteLine("unknown command: " + w[0]);
                break;
        }
    }

    private void Send(string[] w)
    {
        // Unlike Lookup, this finds only active objects, by exact path or name.
        var target = GameObject.Find(w[1]);
        if (!target)
        {
            _out.WriteLine("no active object at " + w[1]);
            return;
        }

        object arg = null;
        if (w.Length > 3)
        {
            // The argument is all words after the message name. It is tried as an int, then an
            // invariant-culture float, then a bool, then an object found by Lookup, and last as
            // raw text. So 10 passes an int and 1.5 a float.
            var word = string.Join(" ", w.Skip(3));
            if (int.TryParse(word, out var i)) arg = i;
            else if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var f)) arg = f;
            else if (bool.TryParse(word, out var b)) arg = b;
            else arg = (object) Lookup(word) ?? word;
        }

        if (!Engine.Send(target, w[2], arg)) _out.WriteLine(w[2] + " has no receiver on " + w[1]);
    }

    private void Point(string[] w)
    {
        var target = Lookup(w[1]);
        // An optional third word names the camera object. Otherwise the main camera is used.
        var cam = w.Length > 2 ? Lookup(w[2])?.GetComponent<Camera>() : Camera.main;
        if (!target || cam == null)
        {
            _out.WriteLine("cannot point at " + w[1]);
            return;
        }

        var collider = target.GetComponent<Collider>();
        // Aims at the collider's bounds center when there is a collider, else at the transform
        // position. The screen depth is dropped.
        var screen = cam.WorldToScreenPoint(collider != null ? collider.bounds.center : target.transform.position);
        Input.mousePosition = new Vector3(screen.x, screen.y, 0);
        _out.WriteLine("mouse at " + screen.x.ToString("F0") + " " + screen.y.ToString("F0"));
    }

    private void ShowScene()
    {
        _out.WriteLine("scene " + SceneManager.GetActiveScene().name + ", time " + Time.time.ToString("F2") + ", time scale " + Time.timeScale);
        // Lists only enabled, non-empty TMP texts on objects that are active in the hierarchy.
        foreach (var t in Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<TMP_Text>()))
            if (t.enabled && !string.IsNullOrEmpty(t.text))
                _out.WriteLine("  " + PathOf(t.gameObject) + ": " + t.text);
    }

    private void ShowObject(string path)
    {
        var go = Lookup(path);
        if (!go)
        {
            _out.WriteLine("no object at " + path);
            return;
        }

        // The three states are: active in the hierarchy, active itself but under an inactive
        // parent, or inactive itself.
        _out.WriteLine(PathOf(go) + (go.activeInHierarchy ? " active" : go.activeSelf ? " inactive parent" : " inactive") +
                       ", tag " + go.tag + ", layer " + go.layer + ", position " + go.transform.position +
                       ", rotation " + go.transform.eulerAngles + ", children " + go.transform.childCount);
        foreach (var c in go.GetComponents<Component>()) _out.WriteLine("  " + Describe(c));
    }

    private static string Describe(Component c)
    {
        var s = c.GetType().Name;
        switch (c)
        {
            case TMP_Text t: return s + " \"" + t.text + "\" color " + t.color + (t.font ? " font " + t.font.name : "");
            case Image i: return s + " fill " + i.fillAmount.ToString("F2") + " color " + i.color;
            case Slider sl: return s + " value " + sl.value;
            case AudioSource a: return s + (a.isPlaying ? " playing " : " idle ") + (a.clip ? a.clip.name : "") + " volume " + a.volume.ToString("F2");
            case Animation an: return an.ToString();
            case Animator am: return am.ToString();
            case Camera cam: return s + (cam.enabled ? "" : " disabled") + " fov " + cam.fieldOfView.ToString("F1") + " ortho size " + cam.orthographicSize.ToString("F1");
            // This case comes after the specific ones, all of which are Behaviours, so it catches
            // only the remaining types.
            case Behaviour b: return s + (b.enabled ? "" : " disabled");
            default: return s;
        }
    }
}
