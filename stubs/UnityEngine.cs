// Stand-in for the Unity engine (UnityEngine, UnityEngine.Events, UnityEngine.SceneManagement), which
// can't run here: only the members that the game's scripts and the console player in example/ call.
// It draws nothing; the player prints the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using StbImageSharp;

namespace UnityEngine
{
    public class Object
    {
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal Object Clone()
        {
            return (Object)MemberwiseClone();
        }

        // A deep copy of the object with its children and components under parent, then woken.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            Component component = original as Component;
            GameObject source = component != null ? component.gameObject : original as GameObject;
            GameObject copy = source.Copy(parent);
            copy.BroadcastMessage("Awake");
            return component != null ? (T)(Object)copy.components[source.components.IndexOf(component)] : (T)(Object)copy;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes here; in Unity, activating or deactivating also calls OnEnable
            // or OnDisable on the object's behaviours.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        // The object itself, then its children, depth first.
        public T GetComponentInChildren<T>()
        {
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            return found;
        }

        // Calls the named method, private ones too, on each behaviour of this active object and its
        // children, as the engine calls Awake, Start and Update.
        public void BroadcastMessage(string methodName)
        {
            if (!activeInHierarchy)
                return;
            foreach (Component component in components.ToArray())
                component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(component, null);
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.BroadcastMessage(methodName);
        }

        internal GameObject Copy(Transform parent)
        {
            GameObject copy = (GameObject)Clone();
            // Components are copied field by field with MemberwiseClone, so a field that points to
            // another object of the copied hierarchy still points to the original's object,
            // whereas Unity's Instantiate points such references to the copies.
            copy.components = components.Select(component => (Component)component.Clone()).ToList();
            foreach (Component component in copy.components)
                component.gameObject = copy;
            copy.transform = copy.GetComponent<Transform>();
            copy.transform.children = new List<Transform>();
            copy.transform.parent = parent;
            foreach (Transform child in transform.children)
                child.gameObject.Copy(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                // The child keeps its localPosition, so its place in the world moves with the new
                // parent, whereas Unity's parent setter keeps the world position.
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        // World point to this transform's local space, through its parents; nothing is rotated here.
        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 point = parent != null ? parent.InverseTransformPoint(position) : position;
            return new Vector3((point.x - localPosition.x) / localScale.x, (point.y - localPosition.y) / localScale.y, (point.z - localPosition.z) / localScale.z);
        }
    }

    public class MonoBehaviour : Component
    {
        // Runs the routine through at once, with any routine that it yields.
        public void StartCoroutine(IEnumerator routine)
        {
            while (routine.MoveNext())
                if (routine.Current is IEnumerator inner)
                    StartCoroutine(inner);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class Camera : Component
    {
        // The camera is not rebuilt: a screen point is taken as the world point.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public record struct Vector2(float x, float y)
    {
        public static Vector2 zero
        {
            get { return new Vector2(0, 0); }
        }
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }
    }

    public record struct Rect(float x, float y, float width, float height);

    public record struct Color(float r, float g, float b, float a);

    public record struct Color32(byte r, byte g, byte b, byte a)
    {
        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }

        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }

        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }

        public static int Clamp(int value, int min, int max)
        {
            return Math.Clamp(value, min, max);
        }
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return source.Next(minInclusive, maxExclusive);
        }
    }

    public static class Input
    {
        // Set by the player for the one frame in which the button goes down.
        public static bool mouseButtonDown;
        public static Vector3 mousePosition;

        public static bool GetMouseButtonDown(int button)
        {
            // Only the left button can be reported; Unity also reports buttons 1 and 2.
            return button == 0 && mouseButtonDown;
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float time
        {
            // Read from the wall clock on every access, so it advances within a frame, whereas
            // Unity's Time.time stays fixed for the whole frame.
            get { return (float)clock.Elapsed.TotalSeconds; }
        }
    }

    // Kept in a file of lines: type, key and value, split by tabs.
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static string file;

        // Reads the player's prefs file; a missing file gives empty prefs.
        public static void Load(string path)
        {
            file = path;
            values.Clear();
            if (!File.Exists(path))
                return;
            foreach (string[] entry in File.ReadAllLines(path).Select(line => line.Split('\t', 3)))
                values[entry[1]] = entry[0] == "int" ? int.Parse(entry[2]) : entry[0] == "float" ? float.Parse(entry[2], CultureInfo.InvariantCulture) : entry[2];
        }

        public static void Save()
        {
            File.WriteAllLines(file, values.Select(entry => $"{(entry.Value is int ? "int" : entry.Value is float ? "float" : "string")}\t{entry.Key}\t{Convert.ToString(entry.Value, CultureInfo.InvariantCulture)}"));
        }

        public static int GetInt(string key, int defaultValue)
        {
            return values.TryGetValue(key, out object value) && value is int stored ? stored : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return values.TryGetValue(key, out object value) && value is float stored ? stored : defaultValue;
        }

        public static string GetString(string key, string defaultValue)
        {
            return values.TryGetValue(key, out object value) && value is string stored ? stored : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
        }
    }

    public enum TextureFormat { RGBA32 }

    public enum FilterMode { Bilinear }

    public enum TextureWrapMode { Clamp }

    public class Texture2D : Object
    {
        Color[] pixels;
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
        {
        }

        // Decodes PNG or JPEG bytes, rows stored bottom first as in the engine; false when they are
        // no image.
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            width = image.Width;
            height = image.Height;
            pixels = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            }
            return true;
        }

        public Color GetPixel(int x, int y)
        {
            // The coordinates index the array directly, whereas Unity clamps or repeats
            // out-of-range ones according to wrapMode.
            return pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
        }

        // Nothing to upload: there is no graphics card here.
        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            // pivot and pixelsPerUnit are ignored, whereas Unity uses them to place and size the
            // sprite in the world.
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class Material : Object
    {
        public Texture2D mainTexture;
        public Color color;
    }

    public enum CursorMode { Auto }

    public static class Cursor
    {
        // No cursor is drawn on the console.
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        public static event Action quitting;

        // As the engine does on quitting, the prefs are written first.
        public static void Quit()
        {
            PlayerPrefs.Save();
            quitting?.Invoke();
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T>
    {
        event Action<T> calls;

        public void AddListener(Action<T> call)
        {
            calls += call;
        }

        public void Invoke(T value)
        {
            calls?.Invoke(value);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Set by the console player, which builds the named scene.
        public static Action<string> loader;

        public static void LoadScene(string sceneName)
        {
            loader(sceneName);
        }
    }
}
