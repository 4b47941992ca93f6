// Stand-in for Unity's renderers, camera, light, audio, animation and particle components (state over time, nothing drawn or heard).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;

        public Material(string name = "Material")
        {
            this.name = name;
        }

        public Material(Material source) : this(source.name)
        {
            color = source.color;
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        private Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public void SetTextureOffset(string propertyName, Vector2 value)
        {
            offsets[propertyName] = value;
        }

        public Vector2 GetTextureOffset(string propertyName)
        {
            return offsets.TryGetValue(propertyName, out var v) ? v : Vector2.zero;
        }
    }

    public class Mesh : Object
    {
        public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
    }

    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial = new Material("Default-Material");
        private bool _ownMaterial;

        /// The first read gives this renderer its own copy of the shared material, as Unity does.
        public Material material
        {
            get
            {
                if (!_ownMaterial && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial) {name = sharedMaterial.name + " (Instance)"};
                    _ownMaterial = true;
                }

                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                _ownMaterial = false;
            }
        }

        /// <summary>
        /// Only one material exists here. The getter gives a one-item array and the setter keeps
        /// just its first entry, where Unity keeps one material per submesh.
        /// </summary>
        public Material[] materials
        {
            get { return new[] {material}; }
            set { material = value.FirstOrDefault(); }
        }

        /// World box of the object: the mesh's bounds (a unit cube when none) scaled and placed by the transform.
        public Bounds bounds
        {
            get
            {
                var mesh = GetComponent<MeshFilter>()?.sharedMesh ?? (this as SkinnedMeshRenderer)?.sharedMesh;
                var local = mesh != null ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
                return Physics.WorldBox(transform, local.center, local.size);
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class TrailRenderer : Renderer
    {
        public float time = 1f;

        /// <summary>
        /// An empty body: this stub keeps no trail points, while Unity's TrailRenderer.Clear
        /// removes every point of the trail.
        /// </summary>
        public void Clear()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>
        /// Reading mesh gives the shared mesh itself, unlike Unity, which first gives this filter
        /// its own copy.
        /// </summary>
        public Mesh mesh
        {
            get { return sharedMesh; }
            set { sharedMesh = value; }
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public float range = 10f;
        public Color color = Color.white;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public Rect rect = new Rect(0, 0, 1, 1);

        private float _aspect = -1;

        /// Width over height of the camera's part of the screen, unless set.
        public float aspect
        {
            get { return _aspect > 0 ? _aspect : rect.width * Screen.width / (rect.height * Screen.height); }
            set { _aspect = value; }
        }

        private static readonly List<Camera> Enabled = new List<Camera>();

        private void OnEnable() => Enabled.Add(this);
        private void OnDisable() => Enabled.Remove(this);

        /// The first enabled camera tagged MainCamera.
        public static Camera main => Enabled.FirstOrDefault(c => c.CompareTag("MainCamera"));

        public Ray ScreenPointToRay(Vector3 p)
        {
            var vx = (p.x / Screen.width - rect.x) / rect.width * 2 - 1;
            var vy = (p.y / Screen.height - rect.y) / rect.height * 2 - 1;
            if (orthographic)
            {
                var origin = transform.position + transform.right * (vx * orthographicSize * aspect) +
                             transform.up * (vy * orthographicSize);
                return new Ray(origin, transform.forward);
            }

            var h = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            var dir = transform.rotation * new Vector3(vx * h * aspect, vy * h, 1);
            // The ray starts at the camera's position, while Unity's starts on the near clip
            // plane.
            return new Ray(transform.position, dir);
        }

        /// Where a world point appears on the 1920x1080 screen (z is the distance in front of the camera).
        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            float vx, vy;
            if (orthographic)
            {
                vx = local.x / (orthographicSize * aspect);
                vy = local.y / orthographicSize;
            }
            else
            {
                var h = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
                vx = local.x / (local.z * h * aspect);
                vy = local.y / (local.z * h);
            }

            return new Vector3(((vx + 1) / 2 * rect.width + rect.x) * Screen.width,
                ((vy + 1) / 2 * rect.height + rect.y) * Screen.height, local.z);
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip {name = name, length = (float) lengthSamples / frequency};
        }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    /// <summary>
    /// Plays for the clip's length in real time (pitch shortens it); looped clips play until stopped.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        private float _until = -1, _oneShotsUntil = -1;
        private bool _playing;

        private void OnEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        public bool isPlaying => _playing && (loop || Time.unscaledTime < _until) || Time.unscaledTime < _oneShotsUntil;

        private float Length(AudioClip c) => c.length / Mathf.Max(0.01f, Mathf.Abs(pitch));

        public void Play()
        {
            if (clip == null) return;
            _until = Time.unscaledTime + Length(clip);
            _playing = true;
            Engine.Trace("sound " + name + ": " + clip.name + (loop ? " (loop)" : ""));
        }

        public void PlayOneShot(AudioClip c, float volumeScale = 1f)
        {
            if (c == null) return;
            _oneShotsUntil = Mathf.Max(_oneShotsUntil, Time.unscaledTime + Length(c));
            Engine.Trace("sound " + name + ": " + c.name + " (one shot)");
        }

        public void Stop()
        {
            _until = _oneShotsUntil = -1;
            _playing = false;
        }

        /// <summary>
        /// Pausing is a full stop here, so there is nothing to resume from, unlike Unity's Pause
        /// and UnPause.
        /// </summary>
        public void Pause()
        {
            Stop();
        }
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;
        public bool legacy = true;
    }

    public class AnimationState
    {
        private readonly Animation _owner;

        internal AnimationState(Animation owner, AnimationClip clip)
        {
            _owner = owner;
            this.clip = clip;
        }

        public AnimationClip clip { get; }
        public string name => clip.name;
        public float length => clip.length;

        public float speed
        {
            get { return _owner.speeds.TryGetValue(clip.name, out var s) ? s : 1f; }
            set { _owner.speeds[clip.name] = value; }
        }
    }

    /// <summary>
    /// Legacy animation: plays a named clip of its own for the clip's length at the state's speed, in game time.
    /// </summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public List<AnimationClip> clips = new List<AnimationClip>();
        internal Dictionary<string, float> speeds = new Dictionary<string, float>();
        private AnimationClip _playing;
        private float _until;

        private void OnEnable()
        {
            if (playAutomatically && clip != null) Play();
        }

        public void AddClip(AnimationClip c, string newName)
        {
            // The given clip object itself is renamed, so its old name is lost. Unity adds a state
            // under the new name and leaves the clip's name alone.
            c.name = newName;
            clips.Add(c);
        }

        private AnimationClip Clip(string n) => clips.FirstOrDefault(c => c.name == n) ?? (clip != null && clip.name == n ? clip : null);

        public AnimationState this[string n]
        {
            get
            {
                var c = Clip(n);
                return c == null ? null : new AnimationState(this, c);
            }
        }

        public bool isPlaying => _playing != null && Time.time < _until;

        public bool IsPlaying(string n) => isPlaying && _playing.name == n;

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        public bool Play(string n)
        {
            var c = Clip(n);
            if (c == null)
            {
                Debug.LogWarning("The animation state " + n + " could not be played because it couldn't be found!");
                return false;
            }

            _playing = c;
            // Every clip ends after one pass at the state's speed, unlike Unity, where a looping
            // clip plays on. For example, a 2-second clip at speed 0.5 plays until Time.time + 4.
            _until = Time.time + c.length / Mathf.Max(0.001f, Mathf.Abs(this[n].speed));
            Engine.Trace("animation " + name + ": " + n);
            return true;
        }

        /// <summary>
        /// There is no blend: the clip starts at once and fadeLength is ignored.
        /// </summary>
        public void CrossFade(string n, float fadeLength = 0.3f)
        {
            Play(n);
        }

        public void Stop()
        {
            _playing = null;
        }

        public override string ToString() => isPlaying ? "Animation playing " + _playing.name : "Animation idle";
    }

    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>
    /// Keeps its parameters, triggers, speed and controller; there is no state machine behind them.
    /// </summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        private Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private HashSet<string> _triggers = new HashSet<string>();
        public string currentState;

        private static readonly Dictionary<int, string> Hashes = new Dictionary<int, string>();

        /// <summary>
        /// The hash gives other numbers than Unity's. An id not made by this method maps back only
        /// to its own digits.
        /// </summary>
        public static int StringToHash(string n)
        {
            var h = 17;
            foreach (var ch in n) h = h * 31 + ch;
            Hashes[h] = n;
            return h;
        }

        private static string Name(int id) => Hashes.TryGetValue(id, out var n) ? n : id.ToString();
        public void SetTrigger(int id) => SetTrigger(Name(id));
        public void SetBool(int id, bool v) => Set(Name(id), v);
        public void SetFloat(int id, float v) => Set(Name(id), v);
        public void SetInteger(int id, int v) => Set(Name(id), v);
        public float GetFloat(int id) => GetFloat(Name(id));

        private void Set(string n, object v)
        {
            _parameters[n] = v;
            Engine.Trace("animator " + name + ": " + n + " = " + v);
        }

        /// <summary>
        /// Triggers stay set for good here, while in Unity a transition that uses a trigger clears
        /// it.
        /// </summary>
        public void SetTrigger(string n)
        {
            _triggers.Add(n);
            Engine.Trace("animator " + name + ": trigger " + n);
        }

        public bool IsTriggerSet(string n) => _triggers.Contains(n);
        public void SetBool(string n, bool v) => Set(n, v);
        public void SetFloat(string n, float v) => Set(n, v);
        public void SetInteger(string n, int v) => Set(n, v);
        public float GetFloat(string n) => _parameters.TryGetValue(n, out var v) && v is float f ? f : 0;
        public int GetInteger(string n) => _parameters.TryGetValue(n, out var v) && v is int i ? i : 0;

        public override string ToString() =>
            "Animator" + (enabled ? "" : " disabled") + (currentState != null ? " state " + currentState : "") +
            string.Concat(_triggers.Select(t => " trigger " + t)) + string.Concat(_parameters.Select(p => " " + p.Key + "=" + p.Value));

        public void Play(string stateName, int layer = -1, float normalizedTime = 0)
        {
            currentState = stateName;
            Engine.Trace("animator " + name + ": play " + stateName);
        }

        public void CrossFade(string stateName, float duration)
        {
            Play(stateName);
        }
    }

    /// <summary>
    /// Only the constant mode of Unity's MinMaxCurve is kept; curves and random ranges are missing.
    /// </summary>
    public struct MinMaxCurve
    {
        public float constant;

        public MinMaxCurve(float constant)
        {
            this.constant = constant;
        }

        public static implicit operator MinMaxCurve(float v) => new MinMaxCurve(v);
    }

    /// <summary>
    /// Keeps playing state, the count it emitted and its emission rate.
    /// </summary>
    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        public float duration = 1f;
        public bool looping;
        internal float rate = 10f;
        private bool _playing;
        private float _until;
        public int emittedCount;

        private void OnEnable()
        {
            if (playOnAwake) Play();
        }

        public bool isPlaying => _playing && (looping || Time.time < _until);

        public void Play()
        {
            _playing = true;
            _until = Time.time + duration;
            foreach (var child in GetComponentsInChildren<ParticleSystem>().Where(p => p != this)) child.Play();
            Engine.Trace("particles " + name + ": play");
        }

        /// <summary>
        /// Stops only this system, while Unity's Stop also stops child systems by default.
        /// </summary>
        public void Stop()
        {
            _playing = false;
        }

        public void Clear()
        {
            emittedCount = 0;
        }

        public void Emit(int count)
        {
            emittedCount += count;
            Engine.Trace("particles " + name + ": emit " + count);
        }

        public EmissionModule emission => new EmissionModule(this);
        public MainModule main => new MainModule(this);

        public struct EmissionModule
        {
            private readonly ParticleSystem _ps;

            internal EmissionModule(ParticleSystem ps)
            {
                _ps = ps;
            }

            public MinMaxCurve rateOverTime
            {
                get { return new MinMaxCurve(_ps.rate); }
                set { _ps.rate = value.constant; }
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem _ps;

            internal MainModule(ParticleSystem ps)
            {
                _ps = ps;
            }

            public float duration => _ps.duration;

            public bool loop
            {
                get { return _ps.looping; }
                set { _ps.looping = value; }
            }
        }
    }
}
