// Stand-in for the Unity engine's core loop: lifecycle messages, Instantiate, Destroy, SendMessage, coroutines, frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What the engine does between the scripts: the host builds scenes and calls Step once a frame.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 0.02f;
        public static TextWriter Out = Console.Out;
        public static bool trace;
        public static int errorCount;
        public static bool quitRequested;
        public static event Action UpdateDone, LateUpdateDone;

        internal static bool building;
        private static readonly List<GameObject> Objects = new List<GameObject>();
        private static readonly List<Component> Live = new List<Component>();
        private static readonly List<(Object obj, float at)> Doomed = new List<(Object, float)>();
        private static readonly List<Routine> Routines = new List<Routine>();
        private static readonly Dictionary<(Type, string, Type), (MethodInfo m, Type param)> Methods = new Dictionary<(Type, string, Type), (MethodInfo, Type)>();

        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static void Log(string text)
        {
            Out.WriteLine("[" + Time.time.ToString("F2") + "] " + text);
        }

        public static void Trace(string text)
        {
            if (trace) Log(text);
        }

        /// Every engine state back to a fresh start (tests run many games in one process).
        public static void Reset()
        {
            foreach (var go in Objects.ToList()) DestroyNow(go);
            Objects.Clear();
            Live.Clear();
            Doomed.Clear();
            Routines.Clear();
            errorCount = 0;
            quitRequested = false;
            Time.Reset();
            Input.Reset();
        }

        /// The host builds a scene's objects between BeginBuild and EndBuild; then they wake.
        public static void BeginBuild()
        {
            building = true;
        }

        public static void EndBuild()
        {
            building = false;
            foreach (var root in Objects.Where(g => g.transform.parent == null && !g.persistent).ToList())
                RefreshTree(root);
        }

        /// Builds a prefab or asset: nothing wakes while it is made, and it stays out of the scene.
        public static T Asset<T>(Func<T> make) where T : Object
        {
            var was = building;
            building = true;
            try
            {
                return MakeAsset(make());
            }
            finally
            {
                building = was;
            }
        }

        /// Takes a built object out of the scene: a prefab or asset that only Instantiate copies.
        public static T MakeAsset<T>(T go) where T : Object
        {
            var g = go as GameObject ?? (go as Component)?.gameObject;
            foreach (var d in g.transform.Descendants(true).ToList())
            {
                d.isAsset = true;
                Objects.Remove(d);
            }

            return go;
        }

        internal static void Register(GameObject go)
        {
            Objects.Add(go);
        }

        /// Every object of the scene and of DontDestroyOnLoad, active or not.
        public static IEnumerable<GameObject> SceneObjects()
        {
            return Objects.ToArray();
        }

        public static void UnloadScene()
        {
            foreach (var root in Objects.Where(g => g.transform.parent == null && !g.transform.root.gameObject.persistent).ToList())
                DestroyNow(root);
            Doomed.RemoveAll(d => !d.obj);
        }

        internal static void Refresh(Component c)
        {
            if (building || c.destroyed || c.owner.isAsset) return;
            if (!c.owner.activeInHierarchy)
            {
                if (!c.enabledState) return;
                c.enabledState = false;
                Call(c, "OnDisable");
                return;
            }

            if (!c.awoken)
            {
                c.awoken = true;
                Live.Add(c);
                Call(c, "Awake");
                if (c.destroyed || !c.owner.activeInHierarchy) return;
            }

            if (c.IsEnabled && !c.enabledState)
            {
                c.enabledState = true;
                Call(c, "OnEnable");
            }
            else if (!c.IsEnabled && c.enabledState)
            {
                c.enabledState = false;
                Call(c, "OnDisable");
            }
        }

        internal static void RefreshTree(GameObject go)
        {
            if (building || go.isAsset) return;
            foreach (var g in go.T.Descendants(true).ToList())
            foreach (var c in g.components.ToList())
                Refresh(c);
        }

        private static (MethodInfo m, Type param) Find(Type type, string name, object arg = null)
        {
            var key = (type, name, arg?.GetType());
            if (Methods.TryGetValue(key, out var found)) return found;
            MethodInfo m = null;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(All).Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod)
                    .OrderBy(x => arg == null ? x.GetParameters().Length : x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(arg) ? 0 : 1)
                    .FirstOrDefault();
            return Methods[key] = (m, m?.GetParameters().FirstOrDefault()?.ParameterType);
        }

        /// Calls a message method on one component; an exception is logged as Unity logs it, and play goes on.
        internal static bool Call(Component c, string name, object arg = null)
        {
            var (m, param) = Find(c.GetType(), name, arg);
            if (m == null) return false;
            var args = param == null ? null : new[] {Convert(arg, param)};
            try
            {
                var result = m.Invoke(c, args);
                if (result is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException);
            }

            return true;
        }

        private static object Convert(object arg, Type type)
        {
            if (arg == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(arg)) return arg;
            if (type.IsEnum && arg is string s) return Enum.Parse(type, s);
            if (arg is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);

            return System.Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// Sends a message to each component of the object; true when one received it.
        public static bool Send(GameObject go, string name, object arg)
        {
            var any = false;
            foreach (var c in go.components.ToList())
                if (!c.destroyed)
                    any |= Call(c, name, arg);
            return any;
        }

        private static bool Running(Component c)
        {
            return !c.destroyed && c.awoken && c.IsEnabled && c.owner.activeInHierarchy;
        }

        /// One frame: FixedUpdate, physics, Start, Update, coroutines, LateUpdate, end of frame, destroys, scene loads.
        public static void Step()
        {
            Time.Advance();
            // FixedUpdate and Physics.Step run exactly once per Step here, while Unity runs the
            // fixed update zero or more times per rendered frame, depending on how much time has
            // passed.
            foreach (var c in Live.ToList())
                if (c.started && Running(c))
                    Call(c, "FixedUpdate");
            Physics.Step();
            var snapshot = Live.ToList();
            foreach (var c in snapshot)
                if (Running(c) && !c.started)
                {
                    c.started = true;
                    Call(c, "Start");
                }

            foreach (var c in snapshot)
                if (c.started && Running(c))
                    Call(c, "Update");
            RunRoutines(false);
            UpdateDone?.Invoke();
            foreach (var c in Live.ToList())
                if (c.started && Running(c))
                    Call(c, "LateUpdate");
            LateUpdateDone?.Invoke();
            RunRoutines(true);
            foreach (var d in Doomed.Where(d => d.at <= Time.time).ToList())
            {
                Doomed.Remove(d);
                DestroyNow(d.obj);
            }

            SceneManagement.SceneManager.LoadPending();
            Input.EndFrame();
        }

        internal static T Clone<T>(T original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot) where T : Object
        {
            if (!(original is GameObject) && !(original is Component))
            {
                var asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return (T) asset;
            }

            var src = original as GameObject ?? ((Component) (Object) original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CopyTree(src, null, map);
            copy.name = src.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform))
                    CopyFields(c, (Component) pair.Value, map);
            var t = copy.transform;
            if (parent != null)
            {
                t.parentT = parent;
                parent.children.Add(t);
                if (worldStays && !pos.HasValue)
                {
                    t.parentT = null;
                    parent.children.Remove(t);
                    t.SetParent(parent, true);
                }
            }

            if (pos.HasValue)
            {
                t.position = pos.Value;
                t.rotation = rot.Value;
            }

            RefreshTree(copy);
            return (T) map[original];
        }

        private static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) {tag = src.tag, layer = src.layer, activeSelfState = src.activeSelfState};
            map[src] = go;
            var t = go.transform;
            map[src.transform] = t;
            t.localPosition = src.transform.localPosition;
            t.localRotation = src.transform.localRotation;
            t.localScale = src.transform.localScale;
            if (parent != null)
            {
                t.parentT = parent;
                parent.children.Add(t);
            }

            foreach (var c in src.components.Skip(1))
            {
                var n = (Component) Activator.CreateInstance(c.GetType(), true);
                n.owner = go;
                go.components.Add(n);
                map[c] = n;
            }

            foreach (var child in src.transform.children)
                CopyTree(child.gameObject, t, map);
            return go;
        }

        private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            for (var type = src.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                var engineType = type.Namespace != null && (type.Namespace.StartsWith("UnityEngine") || type.Namespace == "TMPro");
                foreach (var f in type.GetFields(All))
                {
                    var serialized = f.IsPublic && !f.IsInitOnly && !f.IsNotSerialized || f.IsDefined(typeof(SerializeField));
                    if (f.IsLiteral || !engineType && !serialized) continue;
                    f.SetValue(dst, MapValue(f.GetValue(src), map));
                }
            }

            if (src is Behaviour b) ((Behaviour) dst).enabledField = b.enabledField;
        }

        private static object MapValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var m) ? m : o;
                case Array a:
                    var arr = (Array) a.Clone();
                    for (var i = 0; i < arr.Length; i++) arr.SetValue(MapValue(arr.GetValue(i), map), i);
                    return arr;
                case IList list when v.GetType().IsGenericType:
                    var l = (IList) Activator.CreateInstance(v.GetType());
                    foreach (var e in list) l.Add(MapValue(e, map));
                    return l;
                // Unity's serializer skips Dictionary fields, so a Unity clone gets whatever its
                // constructor sets for them. Here a public or SerializeField dictionary is rebuilt
                // in the clone with the mapped entries.
                case IDictionary dict:
                    var d = (IDictionary) Activator.CreateInstance(v.GetType());
                    foreach (DictionaryEntry e in dict) d[MapValue(e.Key, map)] = MapValue(e.Value, map);
                    return d;
                // Any other reference value, such as an instance of a plain serializable class, is
                // shared between the original and the copy here. Unity's Instantiate gives such a
                // field its own copy in the clone.
                default:
                    return v;
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj) Doomed.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                var all = go.transform.Descendants(true).ToList();
                foreach (var c in all.SelectMany(g => g.components).ToList())
                    if (c.enabledState)
                    {
                        c.enabledState = false;
                        Call(c, "OnDisable");
                    }

                foreach (var c in all.SelectMany(g => g.components).ToList())
                {
                    if (c.awoken) Call(c, "OnDestroy");
                    c.destroyed = true;
                    Live.Remove(c);
                }

                foreach (var g in all)
                {
                    g.destroyed = true;
                    Objects.Remove(g);
                }

                go.T.parentT?.children.Remove(go.T);
                go.T.parentT = null;
            }
            else if (obj is Transform t)
            {
                // Destroying a Transform here destroys its whole GameObject. Unity refuses to
                // destroy a Transform component and logs an error instead.
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                if (c.enabledState) Call(c, "OnDisable");
                if (c.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                c.owner.components.Remove(c);
                Live.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        /// Ends the game as Unity does on quit: OnApplicationQuit, then every object is destroyed.
        public static void Shutdown()
        {
            foreach (var c in Live.ToList())
                if (!c.destroyed)
                    Call(c, "OnApplicationQuit");
            foreach (var go in Objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
        }

        private class Routine
        {
            public MonoBehaviour owner;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public Coroutine handle;
            public float until;
            public bool endOfFrame;
            public int frame;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator e)
        {
            var r = new Routine {owner = owner, handle = new Coroutine()};
            r.stack.Push(e);
            Routines.Add(r);
            Advance(r);
            return r.handle;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var r in Routines.Where(r => r.owner == owner).ToList())
            {
                r.handle.done = true;
                Routines.Remove(r);
            }
        }

        private static void Advance(Routine r)
        {
            r.frame = Time.frameCount;
            r.endOfFrame = false;
            r.until = 0;
            while (r.stack.Count > 0)
            {
                var top = r.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    more = false;
                    r.stack.Clear();
                }

                if (!more)
                {
                    if (r.stack.Count > 0) r.stack.Pop();
                    continue;
                }

                switch (top.Current)
                {
                    case IEnumerator inner:
                        r.stack.Push(inner);
                        continue;
                    case Coroutine co:
                        r.stack.Push(WaitFor(co));
                        continue;
                    case WaitForSeconds w:
                        r.until = Time.time + w.seconds;
                        break;
                    case WaitForEndOfFrame _:
                        r.endOfFrame = true;
                        break;
                }

                return;
            }

            r.handle.done = true;
            Routines.Remove(r);
        }

        private static IEnumerator WaitFor(Coroutine co)
        {
            while (!co.done) yield return null;
        }

        private static void RunRoutines(bool endOfFrame)
        {
            foreach (var r in Routines.ToList())
            {
                if (!Routines.Contains(r)) continue;
                if (!r.owner || !r.owner.gameObject.activeInHierarchy)
                {
                    r.handle.done = true;
                    Routines.Remove(r);
                    continue;
                }

                if (endOfFrame ? r.endOfFrame : !r.endOfFrame && r.frame < Time.frameCount && r.until <= Time.time)
                    Advance(r);
            }
        }
    }

    public class Coroutine
    {
        internal bool done;
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }
}
