// Stand-in for Unity's SceneManager: scenes the host registers by name and build index, loaded at the end of a frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation
    {
        /// <summary>
        /// An async load here finishes on its tenth end-of-frame pass, its progress climbing to 0.9
        /// and then 1, whatever the scene's size. Unity's timing follows the real load.
        /// </summary>
        internal int framesLeft = 10;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly List<(string name, int index, Action build)> Scenes = new List<(string, int, Action)>();
        private static (string name, int index, Action build)? _pending;
        private static readonly List<(AsyncOperation op, (string, int, Action) scene)> Loading = new List<(AsyncOperation, (string, int, Action))>();
        private static Scene _active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// The host's scenes: a builder that makes the scene's objects.
        public static void Register(string name, int index, Action build)
        {
            Scenes.Add((name, index, build));
        }

        public static void Reset()
        {
            Scenes.Clear();
            Loading.Clear();
            _pending = null;
            sceneLoaded = null;
        }

        public static Scene GetActiveScene() => _active;

        private static (string, int, Action)? Lookup(string name, int index)
        {
            foreach (var s in Scenes)
                if (name != null ? s.name == name : s.index == index)
                    return s;
            Debug.LogError("Scene '" + (name ?? index.ToString()) +
                           "' couldn't be loaded because it has not been added to the build settings or the host has no such scene");
            return null;
        }

        public static void LoadScene(string name) => _pending = Lookup(name, -1) ?? _pending;
        public static void LoadScene(int index) => _pending = Lookup(null, index) ?? _pending;

        public static AsyncOperation LoadSceneAsync(string name) => Async(Lookup(name, -1));
        public static AsyncOperation LoadSceneAsync(int index) => Async(Lookup(null, index));

        private static AsyncOperation Async((string, int, Action)? scene)
        {
            var op = new AsyncOperation();
            if (scene.HasValue) Loading.Add((op, scene.Value));
            return op;
        }

        /// Runs at the end of each frame: async loads make progress, then a requested scene replaces the old one.
        internal static void LoadPending()
        {
            foreach (var l in Loading.ToList())
            {
                l.op.framesLeft--;
                l.op.progress = Math.Min(0.9f, 0.9f * (10 - l.op.framesLeft) / 9f);
                if (l.op.framesLeft > 0) continue;
                Loading.Remove(l);
                Load(l.scene);
                l.op.progress = 1;
                l.op.isDone = true;
                return;
            }

            if (!_pending.HasValue) return;
            var s = _pending.Value;
            _pending = null;
            Load(s);
        }

        /// Replaces the scene: the old objects go (but those kept by DontDestroyOnLoad), the new ones are built, then wake.
        public static void Load(string name)
        {
            var s = Lookup(name, -1);
            if (s.HasValue) Load(s.Value);
        }

        private static void Load((string name, int index, Action build) s)
        {
            Loading.Clear();
            Engine.UnloadScene();
            _active = new Scene {name = s.name, buildIndex = s.index};
            Time.LevelLoaded();
            Engine.Log("scene loaded: " + s.name + (s.index >= 0 ? " (build index " + s.index + ")" : ""));
            Engine.BeginBuild();
            try
            {
                s.build();
            }
            finally
            {
                Engine.EndBuild();
            }

            // sceneLoaded always reports Single, since no load here adds a scene on top of the old
            // one.
            sceneLoaded?.Invoke(_active, LoadSceneMode.Single);
        }
    }
}
