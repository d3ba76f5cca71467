// Stand-in for the Unity engine (namespace UnityEngine), which is not here: only the members the
// game's scripts call, behaving as the engine does where they depend on it, and Host, which plays
// the Unity player's part (one call a frame, key presses). Nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Only meshes are destroyed by the scripts; here they hold no native memory to free.
        public static void Destroy(Object obj) { }

        public static GameObject Instantiate(GameObject original, Transform parent, bool instantiateInWorldSpace)
        {
            // Every copy here, children included through the recursion below, gets "(Clone)"
            // appended, while Unity appends it only to the root copy's name.
            var copy = new GameObject(original.name + "(Clone)", original.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.transform.SetParent(parent, instantiateInWorldSpace);
            foreach (var component in original.Components.Where(c => !(c is Transform)))
            {
                // A shallow copy: fields that pointed into the original's hierarchy still point
                // there, whereas Unity's Instantiate redirects such references to the matching
                // copies.
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.Add(clone);
            }
            for (int i = 0; i < original.transform.childCount; i++)
                Instantiate(original.transform.GetChild(i).gameObject, copy.transform, instantiateInWorldSpace);
            copy.SetActive(original.activeSelf);
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            Components.Add(transform);
            foreach (var type in components.Where(t => t != typeof(RectTransform)))
                AddComponent(type);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!Components.Any(required.type.IsInstanceOfType))
                    AddComponent(required.type);
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            Add(component);
            return component;
        }

        internal void Add(Component component)
        {
            // A component joins its object unstarted and not yet enabled, a copy made by Instantiate too.
            if (component is Behaviour joining)
                joining.Started = joining.Live = false;
            Components.Add(component);
            if (component is MonoBehaviour behaviour)
                Host.Behaviours.Add(behaviour);
            // Awake runs as soon as a component is added, even on an inactive object such as a
            // copy of an inactive original; Unity waits until the object first becomes active.
            Host.Call(component, "Awake");
            (component as Behaviour)?.Refresh();
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            Refresh();
        }

        // Runs OnEnable or OnDisable on the behaviours, here and below, whose state changed.
        internal void Refresh()
        {
            foreach (var behaviour in Components.OfType<Behaviour>().ToList())
                behaviour.Refresh();
            for (int i = 0; i < transform.childCount; i++)
                transform.GetChild(i).gameObject.Refresh();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public new string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool Started, Live;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; Refresh(); }
        }

        public bool isActiveAndEnabled => Live;

        internal void Refresh()
        {
            bool live = _enabled && gameObject.activeInHierarchy;
            if (live == Live)
                return;
            Live = live;
            Host.Call(this, live ? "OnEnable" : "OnDisable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            Host.Invokes.Add(Tuple.Create(this, methodName, Time.time + time));
        }
    }

    public class Transform : Component
    {
        readonly List<Transform> _children = new List<Transform>();
        Transform _parent;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];

        /// <summary>
        /// worldPositionStays is ignored, since no position is kept; in Unity, true changes the
        /// local values to keep the world position.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            _parent?._children.Remove(this);
            _parent = parent;
            _parent?._children.Add(this);
            gameObject.Refresh();
        }

        public void SetAsLastSibling()
        {
            if (_parent != null)
            {
                _parent._children.Remove(this);
                _parent._children.Add(this);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin, offsetMax, anchoredPosition;
        /// <summary>
        /// Only the offsets give the size, as in Unity when both anchors coincide; there, stretched
        /// anchors also add the parent's size.
        /// </summary>
        public Rect rect => new Rect(0, 0, offsetMax.x - offsetMin.x, offsetMax.y - offsetMin.y);
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public override string ToString() => $"({x}, {y})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Clamp01(float f) => f < 0 ? 0 : f > 1 ? 1 : f;
    }

    public static class Random
    {
        static System.Random _random = new System.Random();
        public static void InitState(int seed) => _random = new System.Random(seed);
        // As in Unity, the maximum is excluded, and a maximum not above the minimum gives the minimum.
        public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);
    }

    public static class Time
    {
        /// <summary>
        /// Set by Host.Frame from a wall clock since start-up, unlike Unity's frame time, which
        /// timeScale scales and a per-frame cap limits.
        /// </summary>
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static KeyCode? Released;
        public static bool GetKeyUp(KeyCode key) => Released == key;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("error: " + message);
    }

    public static class Application
    {
        public static string persistentDataPath = Path.GetTempPath();
        /// <summary>
        /// A fixed value; Unity reports the version set in the player settings.
        /// </summary>
        public static string version = "1.0";
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested;
        public static void OpenURL(string url) => OpenedUrls.Add(url);
        public static void Quit() => QuitRequested = true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        // Unity's Resources folder: here the one beside the program.
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object
        {
            // Only files directly in the folder are matched, by name without extension, so a path
            // with subfolders gives null where Unity would load the asset.
            string file = Directory.Exists(Folder) ? Directory.GetFiles(Folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == path) : null;
            if (file == null)
                return null;
            Object asset = null;
            if (typeof(T) == typeof(TextAsset))
                asset = new TextAsset { text = File.ReadAllText(file) };
            else if (typeof(T) == typeof(Texture2D))
            {
                var texture = new Texture2D(0, 0);
                if (texture.LoadImage(File.ReadAllBytes(file)))
                    asset = texture;
            }
            else if (typeof(T) == typeof(Font))
                asset = new Font();
            if (asset != null)
                asset.name = path;
            return asset as T;
        }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public void Reinitialize(int width, int height) { this.width = width; this.height = height; }

        // Reads the size of a PNG image; pixels are not kept, since nothing is drawn.
        public bool LoadImage(byte[] data)
        {
            // Only PNG data is accepted, while Unity's LoadImage also decodes JPG.
            if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
                return false;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public class Shader : Object
    {
        public int renderQueue = 2000;
    }

    public class Material : Object
    {
        public Shader shader = new Shader();
        public int renderQueue = -1;
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }

        public void SetVertices(List<Vector3> list) => vertices = list.ToArray();
        public void SetUVs(int channel, List<Vector2> list) => uv = list.ToArray();
        public void SetTriangles(List<int> list, int submesh) => triangles = list.ToArray();
    }

    public class CanvasRenderer : Component
    {
        public int materialCount;
        public Color color;
        public Mesh mesh;
        public Material material;
        public Texture texture;

        public void SetColor(Color color) => this.color = color;
        public void SetMesh(Mesh mesh) => this.mesh = mesh;
        public void SetMaterial(Material material, int index) => this.material = material;
        public void SetTexture(Texture texture) => this.texture = texture;
    }

    public class Animator : Behaviour
    {
        // Triggers stay set until the host's animation consumes them.
        public readonly HashSet<string> Triggers = new HashSet<string>();
        readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();

        public void SetTrigger(string name) => Triggers.Add(name);
        public void SetBool(string name, bool value) => _bools[name] = value;
        public bool GetBool(string name) => _bools.TryGetValue(name, out bool value) && value;
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying;
        /// <summary>
        /// isPlaying stays true until Stop, since no clip plays to its end, unlike Unity, where it
        /// turns false when a non-looping clip finishes.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public enum FontStyle { Normal, Bold }

    public class Font : Object
    {
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
    }

    /// <summary>
    /// The Unity player's part: Frame() runs one frame, PressKey releases a key during the next one.
    /// </summary>
    public static class Host
    {
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Tuple<MonoBehaviour, string, float>> Invokes = new List<Tuple<MonoBehaviour, string, float>>();
        internal static readonly List<Func<bool>> Tweens = new List<Func<bool>>();
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        static KeyCode? _pressed;

        public static IEnumerable<MonoBehaviour> All => Behaviours;

        /// <summary>Forgets the scene, as loading another one does.</summary>
        public static void Reset()
        {
            // Objects are only forgotten: no OnDisable or OnDestroy runs, unlike a Unity scene
            // load.
            Behaviours.Clear();
            Invokes.Clear();
            Tweens.Clear();
            Application.OpenedUrls.Clear();
            Application.QuitRequested = false;
        }

        public static void PressKey(KeyCode key) => _pressed = key;

        public static void Frame()
        {
            Time.time = (float)Clock.Elapsed.TotalSeconds;
            Time.frameCount++;
            Input.Released = _pressed;
            _pressed = null;
            foreach (var behaviour in Behaviours.ToList())
            {
                if (!behaviour.isActiveAndEnabled)
                    continue;
                if (!behaviour.Started)
                {
                    behaviour.Started = true;
                    Call(behaviour, "Start");
                }
                Call(behaviour, "Update");
            }
            foreach (var due in Invokes.Where(i => i.Item3 <= Time.time).ToList())
            {
                Invokes.Remove(due);
                Call(due.Item1, due.Item2);
            }
            foreach (var tween in Tweens.ToList())
                if (!tween())
                    Tweens.Remove(tween);
            Input.Released = null;
        }

        // Unity's messages are the scripts' own methods, found by name, base classes included.
        internal static void Call(object target, string method)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var found = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found == null)
                    continue;
                try
                {
                    found.Invoke(target, null);
                }
                catch (TargetInvocationException e)
                {
                    // The script's exception is rethrown, which skips the rest of the frame and
                    // leaves the Frame call; Unity logs it and goes on with the other scripts.
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                return;
            }
        }
    }
}
