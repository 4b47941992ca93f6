// Stand-in for Unity's global services: Time, Input, PlayerPrefs, Screen, QualitySettings, Cursor, Application, Debug, Resources, Gizmos.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Equal to the frame time and read-only, so physics steps once per frame. Unity keeps a
        /// separate, settable fixed step (0.02 by default) and may step several times a frame.
        /// </summary>
        public static float fixedDeltaTime => Engine.FrameTime;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            deltaTime = Engine.FrameTime * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            unscaledTime += Engine.FrameTime;
        }

        internal static void LevelLoaded()
        {
            timeSinceLevelLoad = 0;
        }

        internal static void Reset()
        {
            timeScale = 1;
            deltaTime = time = unscaledTime = timeSinceLevelLoad = 0;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7,
        Alpha8, Alpha9, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, Mouse0, Mouse1, Mouse2
    }

    /// <summary>
    /// Input as the host feeds it: names held, names pressed this frame, axes and the mouse. Keys and
    /// the buttons bound to them (Escape and Cancel, Mouse0 and Fire1) answer for each other.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<string> Held = new HashSet<string>();
        private static readonly HashSet<string> Down = new HashSet<string>();
        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        private static Vector2 _scroll;

        private static readonly Dictionary<string, string> Bound = new Dictionary<string, string>
        {
            ["Cancel"] = "Escape", ["Escape"] = "Cancel", ["Fire1"] = "Mouse0", ["Mouse0"] = "Fire1",
            ["Aim"] = "Mouse1", ["Mouse1"] = "Aim", ["Run"] = "LeftShift", ["LeftShift"] = "Run"
        };

        public static Vector3 mousePosition = new Vector3(960, 540, 0);

        private static bool In(HashSet<string> set, string name)
        {
            return set.Contains(name) || Bound.TryGetValue(name, out var other) && set.Contains(other);
        }

        public static void Press(string name)
        {
            Held.Add(name);
            Down.Add(name);
        }

        public static void Release(string name)
        {
            Held.Remove(name);
        }

        public static void Tap(string name)
        {
            Press(name);
            pendingRelease.Add(name);
        }

        private static readonly List<string> pendingRelease = new List<string>();

        public static void SetAxis(string name, float value)
        {
            Axes[name] = value;
        }

        public static void Scroll(float dy)
        {
            _scroll = new Vector2(0, dy);
        }

        internal static void Reset()
        {
            Held.Clear();
            Axes.Clear();
            mousePosition = new Vector3(960, 540, 0);
            EndFrame();
        }

        internal static void EndFrame()
        {
            Down.Clear();
            foreach (var n in pendingRelease) Held.Remove(n);
            pendingRelease.Clear();
            _scroll = Vector2.zero;
        }

        public static bool anyKeyDown => Down.Count > 0;
        public static Vector2 mouseScrollDelta => _scroll;
        public static bool GetKeyDown(KeyCode key) => In(Down, key.ToString());
        /// <summary>
        /// Takes the KeyCode names used here, such as "Space". Unity expects its lowercase key
        /// names such as "space" and throws on unknown ones, while here an unknown name just gives
        /// false.
        /// </summary>
        public static bool GetKeyDown(string key) => In(Down, key);
        public static bool GetButton(string name) => In(Held, name);
        public static bool GetButtonDown(string name) => In(Down, name);
        public static bool GetMouseButton(int b) => In(Held, "Mouse" + b);
        public static bool GetMouseButtonDown(int b) => In(Down, "Mouse" + b);

        public static float GetAxis(string name)
        {
            // Gives the value the host set, else 1 while a button of that name is held, else 0,
            // with no smoothing. Unity throws for an axis not set up in its input manager.
            return Axes.TryGetValue(name, out var v) ? v : GetButton(name) ? 1 : 0;
        }
    }

    /// <summary>
    /// Settings store: memory, loaded from and saved to the host's file.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public static string filePath;

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() => Values.Clear();
        public static IEnumerable<KeyValuePair<string, object>> All => Values.OrderBy(p => p.Key, StringComparer.Ordinal);

        public static void Load(string path)
        {
            filePath = path;
            Values.Clear();
            if (path == null || !File.Exists(path)) return;
            foreach (var line in File.ReadAllLines(path))
            {
                var parts = line.Split('\t');
                if (parts.Length != 3) continue;
                var inv = CultureInfo.InvariantCulture;
                Values[parts[1]] = parts[0] == "int" ? int.Parse(parts[2], inv)
                    : parts[0] == "float" ? float.Parse(parts[2], inv)
                    : (object) Uri.UnescapeDataString(parts[2]);
            }
        }

        public static void Save()
        {
            if (filePath == null) return;
            File.WriteAllLines(filePath, Values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p =>
                (p.Value is int ? "int" : p.Value is float ? "float" : "string") + "\t" + p.Key + "\t" +
                (p.Value is string s ? Uri.EscapeDataString(s) : Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
        }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed list, not the display's real modes.
        /// </summary>
        public static Resolution[] resolutions =
        {
            new Resolution {width = 1280, height = 720, refreshRate = 60},
            new Resolution {width = 1600, height = 900, refreshRate = 60},
            new Resolution {width = 1920, height = 1080, refreshRate = 60}
        };

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen = true;
        public static Resolution currentResolution => new Resolution {width = width, height = height, refreshRate = 60};

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
        private static int _level = 5;

        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            // Only the index is kept: vSyncCount and other settings do not change with the level
            // as they would in Unity.
            _level = index;
        }

        public static int GetQualityLevel() => _level;
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState = CursorLockMode.None;
        public static bool visible = true;
    }

    public static class Application
    {
        public static bool isPlaying => true;

        public static void Quit()
        {
            Engine.Log("Application.Quit");
            Engine.quitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log(message?.ToString());
        public static void LogWarning(object message) => Engine.Log("Warning: " + message);

        public static void LogError(object message)
        {
            Engine.errorCount++;
            Engine.Log("Error: " + message);
        }

        public static void LogException(Exception e)
        {
            Engine.errorCount++;
            var at = e.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Engine.Log("Exception: " + e.GetType().Name + ": " + e.Message + " " + at);
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0)
        {
        }
    }

    /// Editor-only drawing: does nothing in a running game.
    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    /// <summary>
    /// Assets the host registered by path; LoadAll takes a folder.
    /// </summary>
    public static class Resources
    {
        private static readonly List<(string path, Object asset)> Assets = new List<(string, Object)>();

        public static void Register(string path, Object asset)
        {
            Assets.Add((path, asset));
        }

        public static void Clear()
        {
            Assets.Clear();
        }

        public static Object Load(string path) => Assets.FirstOrDefault(a => a.path == path).asset;

        public static T Load<T>(string path) where T : Object =>
            Assets.Where(a => a.path == path).Select(a => a.asset).OfType<T>().FirstOrDefault();

        public static Object Load(string path, Type type) =>
            Assets.Where(a => a.path == path && type.IsInstanceOfType(a.asset)).Select(a => a.asset).FirstOrDefault();

        public static T[] LoadAll<T>(string path) where T : Object =>
            Assets.Where(a => a.path == path || a.path.StartsWith(path.TrimEnd('/') + "/"))
                .Select(a => a.asset).OfType<T>().ToArray();
    }
}
