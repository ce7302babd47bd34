// Stand-in for the Unity engine, which can't be had here, and its player loop (Engine, called by the
// start and the tests alone): only what src/ and the start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DG.Tweening.Core;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;
        internal virtual bool Dead => destroyed;

        // Destroyed objects equal null, as in Unity.
        public static bool operator ==(Object a, Object b) => a is null || a.Dead ? b is null || b.Dead : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Destroy takes effect at once here; Unity waits until the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => obj.destroyed = true;

        /// <summary>
        /// Instantiate adds fresh components of the same types with default fields and no children,
        /// where Unity copies the values and the children too.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var from = (original as Component).gameObject;
            var copy = new GameObject(from.name + "(Clone)");
            copy.transform.position = position;
            foreach (var c in from.components) copy.AddComponent(c.GetType());
            return copy.components.Find(original.GetType().IsInstanceOfType) as T;
        }

        public static T FindObjectOfType<T>() where T : Object => Engine.All<T>().FirstOrDefault();
    }

    public class ScriptableObject : Object { }

    public class GameObject : Object
    {
        public int layer;
        public readonly Transform transform;
        internal readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.objects.Add(this);
        }

        internal override bool Dead => destroyed || transform.parent is not null && transform.parent.gameObject.Dead;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SendMessage(string method, params object[] args)
        {
            foreach (var c in components.ToList()) Engine.Send(c, method, args);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override bool Dead => destroyed || gameObject.Dead;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t is not null; t = t.parent)
                if (t.GetComponent<T>() is T c) return c;
            return default;
        }

        public T GetComponentInChildren<T>() => GetComponent<T>() is T c ? c
            : transform.children.Select(t => t.GetComponentInChildren<T>()).FirstOrDefault(x => x != null);
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new();
        public Vector3 localPosition;
        public Vector3 localScale = new(1, 1, 1);

        /// <summary>
        /// Setting the parent keeps localPosition here, so the world position moves; Unity's parent
        /// setter keeps the world position.
        /// </summary>
        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                value?.children.Add(this);
            }
        }

        /// <summary>
        /// Parent rotation and scale are ignored here, unlike Unity.
        /// </summary>
        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent is null ? value : value - _parent.position;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
        public static void print(object message) => Console.WriteLine(message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Application
    {
        public static bool isPlaying => true;
        /// <summary>
        /// A Game folder under the system temp path, made on read; Unity uses a per-platform app
        /// folder.
        /// </summary>
        public static string persistentDataPath => Directory.CreateDirectory(Path.GetTempPath() + "Game").FullName;
    }

    public static class Resources
    {
        internal static readonly List<(string path, Object asset)> assets = new();
        public static void Add(string path, Object asset) => assets.Add((path, asset));
        public static T Load<T>(string path) where T : Object => assets.Find(a => a.path == path).asset as T;
        public static T[] LoadAll<T>(string path) where T : Object =>
            assets.Where(a => a.path.StartsWith(path + "/")).Select(a => a.asset).OfType<T>().ToArray();
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Any first camera here; Unity takes the first enabled one tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();
    }

    public class SpriteRenderer : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector3> vectors = new();
        public void SetVector(string name, Vector3 value) => vectors[name] = value;
        public Vector3 GetVector(string name) => vectors.GetValueOrDefault(name);
    }

    public class AnimationClip : Object
    {
        public float length;
        public (float time, string functionName)[] events = { };
    }

    public record struct AnimatorStateInfo(string state)
    {
        public bool IsName(string name) => state == name;
    }

    /// <summary>
    /// Play jumps to a clip by name and the state empties once its length passes; SetBool and
    /// SetTrigger drive no transitions, unlike Unity's state machine.
    /// </summary>
    public class Animator : Behaviour
    {
        public readonly Dictionary<string, AnimationClip> clips = new();
        readonly Dictionary<string, float> parameters = new();
        string state;
        float stateTime;

        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.GetValueOrDefault(name);
        public void SetBool(string name, bool value) => parameters[name] = value ? 1 : 0;
        public void SetTrigger(string name) => parameters[name] = 1;

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
            stateTime = normalizedTime * (clips.GetValueOrDefault(stateName)?.length ?? 0);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new(state);

        internal void Step(float deltaTime)
        {
            if (state == null || !clips.TryGetValue(state, out var clip)) return;
            float from = stateTime;
            stateTime += deltaTime;
            foreach (var e in clip.events)
                if (e.time >= from && e.time < stateTime) gameObject.SendMessage(e.functionName);
            if (stateTime >= clip.length) state = null;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public Vector2 position { get => transform.position; set => transform.position = value; }
    }

    // A circle around its transform's position.
    public class Collider2D : Behaviour
    {
        public float radius = 0.5f;
        public bool isTrigger;
        /// <summary>
        /// Colliders never push each other apart here; only triggers and overlap queries read them.
        /// </summary>
        internal bool Touches(Vector2 point, float r) => Vector2.Distance(transform.position, point) <= radius + r;
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) => Engine.All<Collider2D>()
            .Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.Touches(point, radius)).ToArray();
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }

    public abstract class PropertyAttribute : Attribute { }
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : PropertyAttribute { }
    public class HideInInspectorAttribute : Attribute { }

    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero => default;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float f) => new(a.x * f, a.y * f);
        public static float Distance(Vector2 a, Vector2 b) => ((Vector3)(a - b)).magnitude;
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 up => new(0, 1, 0);
        public override string ToString() => $"({x}, {y}, {z})";
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : default;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
    }

    public record struct Vector2Int(int x, int y);
    public record struct Vector3Int(int x, int y, int z);

    public struct Quaternion { public static Quaternion identity => default; }
    public struct Color { public static Color red => default; }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new() { value = value };
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)MathF.Round(f);
        public static float Round(float f) => MathF.Round(f);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float MoveTowards(float current, float target, float maxDelta) => current + Math.Clamp(target - current, -maxDelta, maxDelta);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; set; } = 0.02f;
        public static float unscaledDeltaTime => deltaTime;
        /// <summary>
        /// Counts from system start here, not from the app's start as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => Environment.TickCount64 / 1000f;
    }

    public static class Random
    {
        /// <summary>
        /// Excludes max here, where Unity's float Range includes it.
        /// </summary>
        public static float Range(float min, float max) => min + System.Random.Shared.NextSingle() * (max - min);
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, float until)> routines = new();
        static readonly HashSet<(Collider2D, Collider2D)> touching = new();

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Time.time += Time.deltaTime;
                // New scripts wake after the scene has set their fields.
                var fresh = All<MonoBehaviour>().Where(b => !b.awoken).ToList();
                foreach (var b in fresh)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
                foreach (var b in fresh) Send(b, "Start");

                var scripts = All<MonoBehaviour>().Where(b => b.awoken).ToList();
                // FixedUpdate runs once a frame with the frame's deltaTime here, not on Unity's
                // own fixed step.
                foreach (var b in scripts) Send(b, "FixedUpdate");
                foreach (var rb in All<Rigidbody2D>()) rb.position += rb.velocity * Time.deltaTime;
                Triggers();
                foreach (var b in scripts) Send(b, "Update");

                foreach (var r in routines.ToList())
                    if (r.until <= Time.time + 1e-4f)
                    {
                        routines.Remove(r);
                        if (!r.owner.Dead) Resume(r.owner, r.routine);
                    }
                TweenManager.Update(Time.deltaTime);
                foreach (var a in All<Animator>().ToList()) a.Step(Time.deltaTime);
            }
        }

        public static void Clear()
        {
            foreach (var b in All<MonoBehaviour>().ToList()) Send(b, "OnDestroy");
            objects.ForEach(o => o.destroyed = true);
            objects.Clear();
            routines.Clear();
            touching.Clear();
            TweenManager.tweens.Clear();
            Resources.assets.Clear();
            Time.deltaTime = 0.02f;
        }

        internal static IEnumerable<T> All<T>() => objects.Where(o => !o.Dead).SelectMany(o => o.components).OfType<T>();

        internal static void Send(Component c, string method, params object[] args)
        {
            // Disabled scripts get no message here, not even Awake, which Unity still calls; and
            // as Run marks them awoken anyway, one enabled later never gets Awake or Start.
            if (c is MonoBehaviour b && b.enabled && !b.Dead)
                b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, args);
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            // Anything but WaitForSeconds is due at once and may resume the same frame; Unity's
            // yield null waits a frame.
            if (routine.MoveNext())
                routines.Add((owner, routine, Time.time + (routine.Current is WaitForSeconds w ? w.seconds : 0)));
        }

        static void Triggers()
        {
            var colliders = All<Collider2D>().ToList();
            foreach (var a in colliders)
                foreach (var b in colliders)
                {
                    // Trigger messages need no Rigidbody2D here, unlike Unity.
                    bool now = a != b && (a.isTrigger || b.isTrigger) && a.Touches(b.transform.position, b.radius);
                    if (now == touching.Contains((a, b))) continue;
                    if (now) touching.Add((a, b));
                    else touching.Remove((a, b));
                    a.gameObject.SendMessage(now ? "OnTriggerEnter2D" : "OnTriggerExit2D", b);
                }
        }
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : System.Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { }
}
