// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): a plain object tree,
// component life cycle and frame loop that lets the game's scripts run outside Unity. Engine is the
// host's side: the scene list, one frame step and a key held for one frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum KeyCode { None = 0, Escape = 27 }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) { }
    }

    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        /// <summary>
        /// Vector components are compared exactly in this stub, whereas Unity's == counts two
        /// vectors as equal when they differ by less than a small tolerance.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public override bool Equals(object o) => o is Vector2 v && v == this;
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"({x}, {y})";
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        /// <summary>
        /// t is not clamped here, so t = 2 from (0,0,0) to (1,0,0) gives (0,0,0) + (1,0,0) * 2 =
        /// (2,0,0); Unity's Lerp clamps t to 0..1 and gives (1,0,0).
        /// </summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        /// <summary>
        /// An exact comparison here as well, unlike Unity's tolerant ==.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override bool Equals(object o) => o is Vector3 v && v == this;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public struct Quaternion {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
    }

    public struct Color32 {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public struct Rect {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Vector2 center => new Vector2(x + width / 2, y + height / 2);
    }

    /// <summary>Base of everything in the scene; a destroyed object compares equal to null, as in Unity.</summary>
    public class Object {
        private string _name = "";
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }
        public HideFlags hideFlags { get; set; }

        public static bool operator ==(Object a, Object b) {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

        /// <summary>
        /// A GameObject or component is copied with its child tree; references inside that tree point
        /// at the copies. Any other object is copied alone.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object {
            GameObject source = original is Component c ? c.gameObject : original as GameObject;
            if (source == null) {
                return (T)original.MemberwiseClone();
            }
            var map = new Dictionary<Object, Object>();
            foreach (var go in source.transform.Tree()) {
                map[go.gameObject] = (Object)RuntimeHelpers.GetUninitializedObject(go.gameObject.GetType());
                foreach (var comp in go.gameObject.components) {
                    map[comp] = (Object)RuntimeHelpers.GetUninitializedObject(comp.GetType());
                }
            }
            foreach (var pair in map) {
                Engine.CopyFields(pair.Key, pair.Value, map);
            }
            var copy = (GameObject)map[source];
            copy.name = source.name + "(Clone)";
            copy.transform.parent = null;
            foreach (var go in copy.transform.Tree()) {
                Engine.objects.Add(go.gameObject);
            }
            Engine.Awaken(copy);
            return (T)map[original];
        }

        /// <summary>
        /// Objects are marked destroyed at once, so they compare equal to null straight away; Unity
        /// delays the destruction until after the current Update loop, and the object stays usable
        /// for the rest of that frame.
        /// </summary>
        public static void Destroy(Object obj) {
            if (obj == null) {
                return;
            }
            if (obj is GameObject go) {
                go.transform.SetParent(null);
                foreach (var t in go.transform.Tree().ToList()) {
                    t.gameObject.destroyed = true;
                    t.gameObject.components.ForEach(x => x.destroyed = true);
                    Engine.objects.Remove(t.gameObject);
                }
            } else if (obj is Component comp) {
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            } else {
                obj.destroyed = true;
            }
        }

        public static void DontDestroyOnLoad(Object target) {
            var go = target is Component c ? c.gameObject : (GameObject)target;
            go.transform.root.gameObject.keptOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object {
            foreach (var go in Engine.objects.Where(o => o.activeInHierarchy)) {
                foreach (var comp in go.components.OfType<T>()) {
                    return comp;
                }
            }
            return null;
        }
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool keptOnLoad;
        private bool _active = true;

        public Transform transform { get; private set; }

        public GameObject(string name = "GameObject") {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public bool activeSelf => _active;
        public bool activeInHierarchy => _active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public GameObject gameObject => this;

        public void SetActive(bool value) {
            _active = value;
            if (value) {
                Engine.Awaken(this);
            }
        }

        public T AddComponent<T>() where T : Component, new() {
            var comp = new T { gameObject = this };
            if (comp is Transform t && transform != null) {
                // A RectTransform takes the place of the plain Transform.
                components.Remove(transform);
                t.children.AddRange(transform.children);
                transform = t;
            }
            components.Add(comp);
            Engine.Awaken(this);
            return comp;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() where T : class => components.OfType<T>().ToArray();
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component {
        public bool enabled { get; set; } = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    /// <summary>Awake, Start, Update, LateUpdate and OnApplicationQuit are called by name, as Unity does.</summary>
    public class MonoBehaviour : Behaviour {
        /// <summary>
        /// OnEnable, OnDisable and OnDestroy are never called in this stub, though Unity calls them
        /// when a behaviour is enabled, deactivated or destroyed.
        /// </summary>
        internal bool awoken, started;
        public bool useGUILayout { get; set; } = true;
    }

    public class Transform : Component {
        private Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// Position, local position and the rotations are independent stored values here: setting
        /// one changes no other, and a child does not follow its parent, whereas Unity derives
        /// world and local values from each other through the parent chain.
        /// </summary>
        public Vector3 position { get; set; }
        public Vector3 localPosition { get; set; }
        public Vector3 eulerAngles { get; set; }
        public Vector3 localEulerAngles { get; set; }
        /// <summary>
        /// These axes are stored values that rotation never changes; in Unity they are computed
        /// from rotation.
        /// </summary>
        public Vector3 right { get; set; } = new Vector3(1, 0, 0);
        public Vector3 up { get; set; } = new Vector3(0, 1, 0);
        public Vector3 forward { get; set; } = new Vector3(0, 0, 1);
        public Quaternion rotation { get; set; } = Quaternion.identity;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public bool hasChanged { get; set; }

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent == null ? this : _parent.root;

        /// <summary>
        /// worldPositionStays is ignored in this stub; in Unity, true keeps the world position by
        /// changing the local one.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays = true) {
            _parent?.children.Remove(this);
            _parent = parent;
            parent?.children.Add(this);
        }

        /// <summary>This transform and every one below it, parents first.</summary>
        public IEnumerable<Transform> Tree() => new[] { this }.Concat(children.ToList().SelectMany(c => c.Tree()));
    }

    public class RectTransform : Transform {
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector3 anchoredPosition3D { get; set; }
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Vector2 pivot { get; set; }
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Behaviour { }

    public class TextAsset : Object {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class CanvasGroup : Behaviour {
        public float alpha = 1f;
    }

    public class Camera : Behaviour {
        /// <summary>
        /// Any active camera is returned here; Unity's Camera.main returns only an enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();

        /// <summary>One world unit is a hundred pixels, and the world origin is the screen's centre.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(Screen.width / 2f + p.x * 100, Screen.height / 2f + p.y * 100, p.z);
    }

    public class AudioClip : Object {
        private float[] _data;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, _data = new float[lengthSamples * channels] };
        }

        public bool GetData(float[] data, int offsetSamples) {
            Array.Copy(_data, offsetSamples * channels, data, 0, Math.Min(data.Length, _data.Length - offsetSamples * channels));
            return true;
        }

        public bool SetData(float[] data, int offsetSamples) {
            Array.Copy(data, 0, _data, offsetSamples * channels, Math.Min(data.Length, _data.Length - offsetSamples * channels));
            return true;
        }
    }

    public class AudioSource : Behaviour {
        public float pitch = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true for good in this stub; in Unity it turns false once the clip has
        /// finished.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public static class Screen {
        /// <summary>
        /// Fixed, settable sizes here; in Unity width and height are read-only and report the real
        /// screen or window.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Time {
        public static float time { get; internal set; }
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Input {
        internal static KeyCode held;
        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && key == held;
    }

    public static class Application {
        /// <summary>
        /// A settable folder beside the program in this stub; in Unity it is a read-only property
        /// naming the platform's user data folder.
        /// </summary>
        public static string persistentDataPath = Path.Combine(AppContext.BaseDirectory, "save");

        /// <summary>Every behaviour gets OnApplicationQuit, then the host stops.</summary>
        public static void Quit() {
            foreach (var b in Engine.Behaviours()) {
                Engine.Call(b, "OnApplicationQuit");
            }
            Engine.HasQuit = true;
        }
    }

    public static class PlayerPrefs {
        /// <summary>
        /// Values live only in memory and are gone when the program ends; Unity's PlayerPrefs keep
        /// them on disk between runs.
        /// </summary>
        private static readonly Dictionary<string, int> Ints = new Dictionary<string, int>();
        public static void SetInt(string key, int value) => Ints[key] = value;
    }

    public static class Resources {
        /// <summary>Finds Assets/Resources/PATH.png beside the program.</summary>
        public static T Load<T>(string path) where T : Object, new() {
            // Only a .png is looked for, and the result is an empty object named after the file;
            // Unity loads the asset's contents, for any supported asset type.
            var file = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", path + ".png");
            return File.Exists(file) ? new T { name = Path.GetFileName(path) } : null;
        }
    }

    public static class Social {
        public static LocalUser localUser { get; } = new LocalUser();

        /// <summary>No sign-in service here: the player is never signed in.</summary>
        public class LocalUser {
            public bool authenticated => false;
            public string userName => "";
            public void Authenticate(Action<bool> callback) => callback(false);
        }
    }

    /// <summary>The host's side of the engine: scenes, frames and keys.</summary>
    public static class Engine {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        private static bool _building;

        /// <summary>The build list: each scene's name and the method that builds its objects.</summary>
        public static readonly List<(string name, Action build)> Scenes = new List<(string, Action)>();
        public static bool HasQuit { get; internal set; }
        public static IEnumerable<GameObject> Objects => objects.ToList();

        public static void Press(KeyCode key) => Input.held = key;

        /// <summary>Runs one frame: Start where due, Update, LateUpdate, then a pending scene load.</summary>
        public static void Step(float deltaTime = 1f / 30) {
            Time.time += deltaTime;
            foreach (var b in Behaviours().Where(b => !b.started)) {
                if (b.isActiveAndEnabled && !b.destroyed) {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            Run("Update");
            MEC.Timing.Run(false);
            DG.Tweening.DOTween.Update(deltaTime);
            Run("LateUpdate");
            MEC.Timing.Run(true);
            Input.held = KeyCode.None;
            SceneManager.LoadPending();
        }

        /// <summary>Destroys every object and forgets all state, for a fresh start.</summary>
        public static void Reset() {
            objects.ToList().ForEach(Object.Destroy);
            DG.Tweening.DOTween.KillAll();
            MEC.Timing.KillAll();
            SceneManager.Clear();
            HasQuit = false;
            Input.held = KeyCode.None;
            Time.time = 0;
        }

        internal static void Build(string name) {
            foreach (var go in objects.Where(o => !o.transform.root.gameObject.keptOnLoad).ToList()) {
                Object.Destroy(go);
            }
            MEC.Timing.KillAll();
            // Awake waits until the whole scene stands with its fields set, as in Unity.
            _building = true;
            Scenes.First(s => s.name == name).build();
            _building = false;
            objects.ToList().ForEach(Awaken);
        }

        internal static IEnumerable<MonoBehaviour> Behaviours() => objects.ToList().SelectMany(o => o.components.OfType<MonoBehaviour>().ToList());

        private static void Run(string method) {
            foreach (var b in Behaviours()) {
                if (b.started && b.isActiveAndEnabled && !b.destroyed) {
                    Call(b, method);
                }
            }
        }

        internal static void Awaken(GameObject go) {
            if (_building || !go.activeInHierarchy) {
                return;
            }
            foreach (var b in go.transform.Tree().Where(t => t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.components.OfType<MonoBehaviour>()).ToList()) {
                if (!b.awoken && !b.destroyed) {
                    b.awoken = true;
                    Call(b, "Awake");
                }
            }
        }

        internal static void Call(MonoBehaviour b, string name) {
            var key = (b.GetType(), name);
            if (!Methods.TryGetValue(key, out var method)) {
                for (var t = b.GetType(); t != null && method == null; t = t.BaseType) {
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                Methods[key] = method;
            }
            method?.Invoke(b, null);
        }

        /// <summary>Copies every field; objects of the copied tree are replaced by their copies.</summary>
        internal static void CopyFields(Object from, Object to, Dictionary<Object, Object> map) {
            object Mapped(object v) => v is Object o && map.TryGetValue(o, out var m) ? m : v;
            for (var t = from.GetType(); t != null; t = t.BaseType) {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    var value = f.GetValue(from);
                    if (value is List<Component> comps) {
                        value = comps.Select(c => (Component)Mapped(c)).ToList();
                    } else if (value is List<Transform> kids) {
                        value = kids.Select(c => (Transform)Mapped(c)).ToList();
                    }
                    f.SetValue(to, Mapped(value));
                }
            }
            if (to is MonoBehaviour b) {
                b.awoken = b.started = false;
            }
        }
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name;
        public int buildIndex;
    }

    /// <summary>A load takes effect at the end of the frame, as in Unity.</summary>
    public static class SceneManager {
        private static int _active = -1, _pending = -1;

        public static void LoadScene(int index) => _pending = index;
        public static void LoadScene(string name) => _pending = Engine.Scenes.FindIndex(s => s.name == name);
        public static Scene GetActiveScene() => new Scene { name = _active < 0 ? "" : Engine.Scenes[_active].name, buildIndex = _active };

        internal static void LoadPending() {
            if (_pending < 0) {
                return;
            }
            _active = _pending;
            _pending = -1;
            Engine.Build(Engine.Scenes[_active].name);
        }

        internal static void Clear() => _active = _pending = -1;
    }
}
