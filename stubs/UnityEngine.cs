// Stand-in for the Unity engine: the parts of UnityEngine and UnityEngine.UI that the scripts in src/ and
// the start in example/ call. It is not Unity: nothing is rendered and there are no assets or physics
// engine. Engine is the player's part: it runs a scene's frames, coroutines, Invoke timers, trigger
// contacts and key presses, and finds messages such as Start or OnTriggerEnter by name, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        static readonly Dictionary<Type, FieldInfo[]> references = new Dictionary<Type, FieldInfo[]>();

        /// <summary>
        /// Copies a GameObject with its children and components. References inside the copied
        /// hierarchy are pointed at the copy's own parts; the copy stands at the scene's root.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var root = original as GameObject ?? ((Component)(Object)original).gameObject;
            Copy(root, map);
            foreach (var copy in map.Values)
                foreach (var field in References(copy.GetType()))
                    if (field.GetValue(copy) is Object o && map.TryGetValue(o, out var own))
                        field.SetValue(copy, own);
            foreach (var t in map.Values.OfType<Transform>())
                t.children = t.children.ConvertAll(c => (Transform)map[c]);
            ((GameObject)map[root]).transform.parentTransform = null;
            foreach (var c in map.Values.OfType<Component>())
                Engine.Add(c);
            return (T)map[original];
        }

        static void Copy(GameObject g, Dictionary<Object, Object> map)
        {
            var copy = (GameObject)g.MemberwiseClone();
            map[g] = copy;
            copy.components = g.components.ConvertAll(c => { var k = (Component)c.MemberwiseClone(); map[c] = k; return k; });
            foreach (var child in g.transform.children)
                Copy(child.gameObject, map);
        }

        static FieldInfo[] References(Type type)
        {
            if (!references.TryGetValue(type, out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != typeof(Object); t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => typeof(Object).IsAssignableFrom(f.FieldType)));
                references[type] = fields = list.ToArray();
            }
            return fields;
        }

        /// <summary>The active behaviours of that type in the running scene.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only behaviours are searched here, so asking for a Transform, Collider or any other
            // non-MonoBehaviour component gives an empty array. Unity returns active objects of
            // any such type.
            return Engine.Live().OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        public bool activeSelf = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes here. Unity also sends OnEnable or OnDisable, which this stub
        /// never calls.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake runs at the next Engine.Frame here. Unity calls it at once from AddComponent
            // when the object is active.
            var c = new T { gameObject = this };
            components.Add(c);
            Engine.Add(c);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    /// <summary>Position only: the world position adds the parent chain's positions.</summary>
    public class Transform : Component
    {
        /// <summary>
        /// Rotation and scale play no part: localEulerAngles is stored but the position ignores it.
        /// In Unity, both rotation and scale affect where children stand.
        /// </summary>
        public Vector3 localPosition, localEulerAngles;
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        /// <summary>Keeps the world position, as Unity does.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                var p = position;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p;
            }
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
            set => localPosition = parentTransform == null ? value : value - parentTransform.position;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        public void StartCoroutine(IEnumerator routine) => Engine.Run(routine, this, null);

        public void StartCoroutine(string methodName) => Engine.Run((IEnumerator)Engine.Call(this, methodName), this, methodName);

        public void StopCoroutine(string methodName) => Engine.routines.RemoveAll(r => r.owner == this && r.name == methodName);

        public void Invoke(string methodName, float time) => Engine.timers.Add((this, methodName, Engine.time + time));

        public void CancelInvoke(string methodName) => Engine.timers.RemoveAll(t => t.owner == this && t.name == methodName);
    }

    /// <summary>An axis-aligned box of the given size around its transform's position.</summary>
    public class Collider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public class Camera : Component
    {
        public static Camera main;
        /// <summary>
        /// Camera.main is simply the last Camera built here. Unity returns an enabled camera tagged
        /// MainCamera.
        /// </summary>
        public Camera() => main = this;
    }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        /// <summary>
        /// volumeScale is ignored and nothing is heard. Unity plays the clip at that volume.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) => Console.WriteLine($"sound: {clip.name} played");
        public void Pause() => Console.WriteLine("sound: paused");
    }

    public class ParticleSystem : Component
    {
        public void Play() => Console.WriteLine($"particles: {gameObject.name} at {transform.position}");
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class HideInInspector : Attribute { }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        /// <summary>max is left out.</summary>
        public static int Range(int min, int max) => random.Next(min, max);
        /// <summary>max is included.</summary>
        public static float Range(float min, float max) => min + (max - min) * random.Next(0x1000001) / 0x1000000;
    }

    public static class Time
    {
        public static float deltaTime => Engine.frameTime;
    }

    /// <summary>
    /// Only two keys exist here, while Unity's KeyCode has many.
    /// </summary>
    public enum KeyCode { D, M }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>
    /// Saved values, kept in a plain text file in the working folder, one "key=value" a line.
    /// </summary>
    public static class PlayerPrefs
    {
        const string path = "PlayerPrefs.txt";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, string>();
                    foreach (var line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
                        if (line.IndexOf('=') > 0)
                            values[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static void SetInt(string key, int value) => SetString(key, value.ToString());
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            // Every change is written to the file at once. Unity writes PlayerPrefs on Save or
            // when the application quits.
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        static void Save() => File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value));
    }

    /// <summary>
    /// The player's frame loop, as Unity runs a loaded scene, at 60 frames a second of game time unless a
    /// device's other rate is set.
    /// </summary>
    public static class Engine
    {
        public static float frameTime = 1 / 60f;
        internal static double time;
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<(MonoBehaviour owner, string name, double at)> timers = new List<(MonoBehaviour, string, double)>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal class Routine
        {
            public MonoBehaviour owner;
            public string name;
            public IEnumerator steps;
            public double at;
        }

        /// <summary>Empties the scene, for a new one.</summary>
        public static void Reset()
        {
            behaviours.Clear();
            colliders.Clear();
            routines.Clear();
            timers.Clear();
            keys.Clear();
            touching.Clear();
            time = 0;
            frameTime = 1 / 60f;
            Camera.main = null;
        }

        /// <summary>GetKeyDown reports the key during the next frame.</summary>
        public static void Press(KeyCode key) => keys.Add(key);

        /// <summary>Sends a message such as OnApplicationQuit to every active behaviour.</summary>
        public static void Send(string message, params object[] args)
        {
            foreach (var b in Live())
                Call(b, message, args);
        }

        /// <summary>
        /// One frame: Awake on every new active behaviour, then Start, trigger contacts, Update, then
        /// the coroutines and Invoke timers that are due.
        /// </summary>
        public static void Frame()
        {
            time += frameTime;
            foreach (var b in Live().Where(b => !b.awoken))
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (var b in Live().Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            Triggers();
            foreach (var b in Live().Where(b => b.started))
                Call(b, "Update");
            foreach (var r in routines.ToArray())
                if (r.at <= time + 1e-6 && routines.Contains(r))
                    Step(r);
            foreach (var t in timers.ToArray())
                if (t.at <= time + 1e-6 && timers.Remove(t))
                    Call(t.owner, t.name);
            keys.Clear();
        }

        internal static void Add(Component c)
        {
            if (c is MonoBehaviour b)
                behaviours.Add(b);
            if (c is Collider collider)
                colliders.Add(collider);
        }

        internal static MonoBehaviour[] Live() => behaviours.Where(b => b.gameObject.activeInHierarchy).ToArray();

        static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var m))
                methods[(type, name)] = m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m;
        }

        internal static object Call(MonoBehaviour b, string name, params object[] args)
        {
            var m = Method(b.GetType(), name);
            return m?.Invoke(b, m.GetParameters().Length == 0 ? null : args);
        }

        /// <summary>Runs a coroutine up to its first yield, as StartCoroutine does.</summary>
        internal static void Run(IEnumerator steps, MonoBehaviour owner = null, string name = null)
        {
            var r = new Routine { owner = owner, name = name, steps = steps };
            routines.Add(r);
            Step(r);
        }

        /// <summary>WaitForSeconds counts game time; anything else waits one frame.</summary>
        static void Step(Routine r)
        {
            if (!r.steps.MoveNext())
                routines.Remove(r);
            else
                r.at = time + (r.steps.Current is WaitForSeconds w ? w.seconds : frameTime / 2);
        }

        /// <summary>
        /// OnTriggerEnter goes to a listening collider's behaviours when another active collider
        /// begins to overlap it, once until they part.
        /// </summary>
        static void Triggers()
        {
            var live = colliders.Where(c => c.gameObject.activeInHierarchy).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in live)
            {
                // Any overlap between two active colliders counts here, with no isTrigger flag or
                // Rigidbody needed as in Unity.
                var listeners = a.gameObject.components.OfType<MonoBehaviour>().Where(b => Method(b.GetType(), "OnTriggerEnter") != null).ToArray();
                if (listeners.Length == 0)
                    continue;
                foreach (var b in live)
                    if (b != a && Overlap(a, b) && now.Add((a, b)) && !touching.Contains((a, b)))
                        foreach (var l in listeners)
                            Call(l, "OnTriggerEnter", b);
            }
            touching = now;
        }

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 d = a.transform.position - b.transform.position, s = a.size + b.size;
            return Math.Abs(d.x) * 2 < s.x && Math.Abs(d.y) * 2 < s.y && Math.Abs(d.z) * 2 < s.z;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public float fillAmount = 1;
        public Sprite sprite;
    }

    public class Button : MonoBehaviour
    {
        public bool interactable = true;
        public Image image;
        /// <summary>
        /// A plain Action here, not Unity's UnityEvent with AddListener.
        /// </summary>
        public Action onClick;

        /// <summary>A click does nothing unless the button is interactable and active in the hierarchy.</summary>
        public void Click()
        {
            if (interactable && gameObject.activeInHierarchy)
                onClick?.Invoke();
        }
    }
}
