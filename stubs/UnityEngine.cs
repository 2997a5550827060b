// A plain stand-in for the Unity engine (UnityEngine), written for this project so that its
// scripts run without the engine: a frame loop, coroutines, input set by a host and the members
// the scripts call. It draws nothing and plays no sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static float Distance(Vector2 a, Vector2 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        /// <summary>
        /// Equality here is exact, while Unity's Vector2 == treats vectors within a tiny distance
        /// as equal.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public override bool Equals(object other) => other is Vector2 v && this == v;
        // Tuple hashing folds -0 into 0, as == does.
        public override int GetHashCode() => (x, y).GetHashCode();
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
        public static Vector3 left => new Vector3(-1f, 0f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
    }

    public enum KeyCode {W, A, S, D, Space, R}

    public class SerializeField : Attribute
    {
    }

    public static class Mathf
    {
        public static float Round(float f) => (float)Math.Round(f);
    }

    public static class Random
    {
        private static readonly System.Random rng = new System.Random();
        /// <summary>
        /// The max is never returned here, since NextDouble stays below 1; Unity's float
        /// Random.Range includes both ends.
        /// </summary>
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Console.WriteLine(message);
    }

    /// <summary>
    /// Held keys, the mouse button and the cursor are set by the host; a key or button counts as
    /// pressed in the first frame it is held.
    /// </summary>
    public static class Input
    {
        public static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static bool mouseButton;
        public static Vector3 mousePosition;
        internal static HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();
        internal static bool lastMouseButton;

        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !lastKeys.Contains(key);
        /// <summary>
        /// The button argument is ignored here, so every button reads as the one mouse button,
        /// unlike Unity's separate buttons 0, 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => mouseButton;
        public static bool GetMouseButtonDown(int button) => mouseButton && !lastMouseButton;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class GameObject
    {
        public string name;
        public int layer;
        public Transform transform;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.children.Select(child => child.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);

        /// <summary>
        /// Only the object's own active flag is checked here, so an active child of an inactive
        /// parent is still found; Unity skips objects that are inactive in the hierarchy.
        /// </summary>
        public static T FindObjectOfType<T>() where T : class => Engine.Live<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : class => Engine.Live<T>().ToArray();
    }

    public class Transform : Component
    {
        public Vector3 position;
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;

        /// <summary>
        /// Children here keep their own position when the parent moves, while in Unity they move
        /// with it. A null parent throws here, where Unity accepts it.
        /// </summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform = value;
                value.children.Add(this);
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.Run(routine);
    }

    public class Camera : Component
    {
        public static Camera main => FindObjectOfType<Camera>();

        // One world unit per screen unit.
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Animator : Component
    {
        public float speed = 1f;
        /// <summary>The state last played, for the host to show.</summary>
        public string state = "";

        public void Play(string stateName) => state = stateName;
    }

    public class AudioSource : Component
    {
        public float pitch = 1f;
        public int plays;

        public void Play() => plays++;
    }

    public class SpriteRenderer : Component
    {
        public Color color;
    }

    /// <summary>A 1x1 box centred on its object.</summary>
    public class Collider2D : Component
    {
        internal bool Touches(Vector2 point, float radius)
        {
            float dx = Math.Max(Math.Abs(point.x - transform.position.x) - 0.5f, 0f);
            float dy = Math.Max(Math.Abs(point.y - transform.position.y) - 0.5f, 0f);
            return dx * dx + dy * dy <= radius * radius;
        }
    }

    public static class Physics2D
    {
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
            Engine.Live<Collider2D>().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.Touches(point, radius));
    }

    /// <summary>
    /// The host's handle, not the engine's API: the host registers a builder for each build index,
    /// loads a scene and steps frames of 1/60 s in the engine's order.
    /// </summary>
    public static class Engine
    {
        public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<(IEnumerator body, long wake)> routines = new List<(IEnumerator, long)>();
        internal static int activeScene, pendingScene = -1;
        private static long frame;
        private static Collider2D hovered;

        internal static List<T> Live<T>() where T : class =>
            objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<T>()).ToList();

        /// <summary>Drops every object, coroutine and tween, then builds the scene.</summary>
        public static void Load(int buildIndex)
        {
            objects.Clear();
            routines.Clear();
            DG.Tweening.Tween.running.Clear();
            hovered = null;
            pendingScene = -1;
            activeScene = buildIndex;
            Scenes[buildIndex]();
        }

        public static void Step()
        {
            frame++;
            List<MonoBehaviour> behaviours = Live<MonoBehaviour>();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.awoken))
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            behaviours.ForEach(b => Call(b, "Update"));
            foreach (var routine in routines.Where(r => r.wake <= frame).ToList())
            {
                routines.Remove(routine);
                Run(routine.body);
            }
            DG.Tweening.Tween.Advance(1f / 60f);
            behaviours.ForEach(b => Call(b, "LateUpdate"));

            Collider2D over = Live<Collider2D>().FirstOrDefault(c => c.Touches(Input.mousePosition, 0f));
            if (hovered != null && over != hovered)
            {
                Send(hovered, "OnMouseExit");
            }
            hovered = over;
            if (over != null)
            {
                Send(over, "OnMouseOver");
            }

            Input.lastKeys = new HashSet<KeyCode>(Input.keys);
            Input.lastMouseButton = Input.mouseButton;
            if (pendingScene >= 0)
            {
                Load(pendingScene);
            }
        }

        /// <summary>Runs a coroutine to its next yield and books its wake-up frame.</summary>
        internal static void Run(IEnumerator body)
        {
            if (body.MoveNext())
            {
                long frames = body.Current is WaitForSeconds wait ? Math.Max(1, (long)Math.Ceiling(wait.seconds * 60f - 0.001f)) : 1;
                routines.Add((body, frame + frames));
            }
        }

        private static void Send(Component target, string message) =>
            target.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(b => Call(b, message));

        // The engine calls these by name, private or not.
        private static void Call(MonoBehaviour b, string name) =>
            b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };

        /// <summary>The load happens at the end of the frame.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
    }
}
