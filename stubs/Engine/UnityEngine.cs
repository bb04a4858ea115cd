// Stand-in for the Unity engine (UnityEngine): not Unity, only the members the scripts call plus
// what a host needs to drive them. Objects form a transform tree in one scene; AddComponent runs
// Awake, Engine.RunFrame runs Start before a component's first Update and Update each frame, finding
// those methods by reflection; an exception from them is logged and the frame goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>The host's side: the scene's root objects, the frame count and this frame's keys.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static int frameCount { get; private set; }

        /// <summary>Empties the scene and starts counting frames again.</summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray())
                Object.Destroy(root);
            frameCount = 0;
            keys.Clear();
            SceneManagement.SceneManager.active = "Main";
        }

        public static bool IsDestroyed(object obj) => obj is Object o && (o.destroyed || (o is Component c && c.gameObject.destroyed));

        public static IEnumerable<GameObject> Objects()
        {
            foreach (GameObject root in roots.ToArray())
                foreach (Transform t in root.transform.Tree())
                    yield return t.gameObject;
        }

        /// <summary>One frame: the keys are down for this frame only.</summary>
        public static void RunFrame(IEnumerable<KeyCode> pressed)
        {
            frameCount++;
            keys = new HashSet<KeyCode>(pressed);
            List<MonoBehaviour> all = Objects().SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in all)
                if (!b.started && !b.destroyed)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (MonoBehaviour b in all)
                if (!b.destroyed)
                    Call(b, "Update");
        }

        internal static void Call(Component c, string method)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null)
                    continue;
                try
                {
                    m.Invoke(c, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
                return;
            }
        }
    }

    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once here; Unity defers Destroy until after the current
            // Update loop, so later code in the same frame still sees the object.
            obj.destroyed = true;
            if (obj is Component c)
                c.gameObject.components.Remove(c);
            else if (obj is GameObject g)
            {
                g.transform.parent = null;
                Engine.roots.Remove(g);
                foreach (Transform t in g.transform.Tree())
                    t.gameObject.destroyed = true;
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? ((Component)target).gameObject;
            // Marks the root of the object's tree as kept; Unity applies DontDestroyOnLoad only to
            // root objects and warns for others.
            g.transform.root.gameObject.kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.Objects().SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Gives the bare name; Unity's ToString adds the type in parentheses.
        /// </summary>
        public override string ToString() => name;

        /// <summary>As in Unity, a destroyed object equals null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || Engine.IsDestroyed(a), bNull = b is null || Engine.IsDestroyed(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && this == null;
        public override int GetHashCode() => base.GetHashCode();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.roots.Add(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour)
                Engine.Call(c, "Awake");
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the coroutine to its end now; an exception in it is logged.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            try
            {
                // Every yield resumes at once, so waits take no time here; Unity resumes a
                // coroutine on later frames.
                while (routine.MoveNext())
                    if (routine.Current is IEnumerator inner)
                        StartCoroutine(inner);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        private readonly List<Transform> children = new List<Transform>();
        private Vector3 euler;
        public Vector3 localPosition;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                // Only the link changes and localPosition stays, so the world position can move;
                // Unity's parent setter keeps the world position.
                parentTransform = value;
                if (value == null)
                {
                    if (!gameObject.destroyed && !Engine.roots.Contains(gameObject))
                        Engine.roots.Add(gameObject);
                    return;
                }
                Engine.roots.Remove(gameObject);
                value.children.Add(this);
            }
        }

        public Transform root => parentTransform == null ? this : parentTransform.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        internal IEnumerable<Transform> Tree()
        {
            yield return this;
            foreach (Transform child in children.ToArray())
                foreach (Transform t in child.Tree())
                    yield return t;
        }

        /// <summary>Kept in [0, 360) as Unity reports them.</summary>
        public Vector3 localEulerAngles
        {
            get => euler;
            set => euler = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z));
        }

        internal static float Wrap(float angle)
        {
            angle %= 360f;
            if (angle < 0)
                angle += 360f;
            return angle >= 360f ? 0f : angle;
        }

        public Quaternion localRotation => Quaternion.Euler(euler);
        public Quaternion rotation => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
        public Vector3 position => parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition;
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

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        /// <summary>Unity's order: z first, then x, then y.</summary>
        public static Quaternion Euler(Vector3 e)
        {
            double h = Math.PI / 360;
            Quaternion qx = new Quaternion((float)Math.Sin(e.x * h), 0, 0, (float)Math.Cos(e.x * h));
            Quaternion qy = new Quaternion(0, (float)Math.Sin(e.y * h), 0, (float)Math.Cos(e.y * h));
            Quaternion qz = new Quaternion(0, 0, (float)Math.Sin(e.z * h), (float)Math.Cos(e.z * h));
            return qy * qx * qz;
        }

        /// <summary>Degrees in [0, 360), taken apart in Unity's order (z, then x, then y).</summary>
        public Vector3 eulerAngles
        {
            get
            {
                double d = 180 / Math.PI;
                return new Vector3(Transform.Wrap((float)(Math.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1)) * d)),
                    Transform.Wrap((float)(Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y)) * d)),
                    Transform.Wrap((float)(Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z)) * d)));
            }
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
            return new Vector3(r.x, r.y, r.z);
        }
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

        public static Color white => new Color(1, 1, 1, 1);
        public static Color red => new Color(1, 0, 0, 1);
        public static Color green => new Color(0, 1, 0, 1);
        public static Color yellow => new Color(1, 0.92156863f, 0.015686275f, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    /// <summary>
    /// Member values differ from Unity's, where KeyCode.A is 97.
    /// </summary>
    public enum KeyCode { A, D, G, N, R, S, Y, Alpha1, Alpha2, Keypad1, Keypad2 }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
    }

    /// <summary>A frame lasts 1/60 s.</summary>
    public static class Time
    {
        /// <summary>
        /// Fixed here; Unity measures deltaTime from the real frame time.
        /// </summary>
        public static float deltaTime => 1 / 60f;
        public static float time => Engine.frameCount / 60f;
    }

    public static class Application
    {
        public static bool runInBackground;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception e) => Console.WriteLine(e);
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float[] data;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        public bool SetData(float[] values, int offsetSamples)
        {
            Array.Copy(values, 0, data, offsetSamples * channels, Math.Min(values.Length, data.Length - offsetSamples * channels));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true once set; in Unity it turns false when the clip ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
    }

    /// <summary>Downloads with HttpClient through the default proxy; https goes to it as plain http.</summary>
    public class WWW : IDisposable
    {
        public byte[] bytes = new byte[0];
        /// <summary>Null after a download that succeeded, else what went wrong.</summary>
        public string error;

        public WWW(string url)
        {
            if (url.StartsWith("https://"))
                url = "http://" + url.Substring("https://".Length);
            try
            {
                using (HttpClient client = new HttpClient())
                    bytes = client.GetByteArrayAsync(url).GetAwaiter().GetResult();
            }
            catch (HttpRequestException e)
            {
                // A failed download leaves no bytes, as in Unity.
                error = e.Message;
            }
        }

        /// <summary>The download is done when the constructor returns, so nothing is left to release.</summary>
        public void Dispose() { }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj, bool prettyPrint)
        {
            // System.Text.Json also writes public properties; Unity's JsonUtility writes fields
            // only.
            JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = prettyPrint, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    /// <summary>Loading a scene drops every object not kept by DontDestroyOnLoad.</summary>
    public static class SceneManager
    {
        internal static string active = "Main";

        public static Scene GetActiveScene() => new Scene { name = active };

        public static void LoadScene(string sceneName)
        {
            // The name switches and objects are destroyed at once; Unity completes LoadScene in
            // the next frame.
            active = sceneName;
            foreach (GameObject g in Engine.roots.ToArray())
                if (!g.kept)
                    Object.Destroy(g);
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Imported by a script, not used.</summary>
    public class UnityWebRequest { }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Graphic { }

    /// <summary>The value is kept within 0..maxValue.</summary>
    public class Slider : MonoBehaviour
    {
        /// <summary>
        /// The lower bound is always 0 here; Unity's Slider has a settable minValue.
        /// </summary>
        private float max = 1, current;

        public float maxValue { get => max; set { max = value; this.value = current; } }
        public float value { get => current; set => current = Math.Clamp(value, 0, max); }
    }
}
