// Stand-in for the Unity engine, which is not rebuilt: only what src/ and example/ call, with Unity's names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using StbImageSharp;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine;

public class SerializeField : Attribute { }

public class Object
{
    public virtual string name { get; set; }

    internal static GameObject Of(Object obj) => obj as GameObject ?? ((Component)obj).gameObject;

    public static T Instantiate<T>(T original, Transform parent = null) where T : Object
    {
        var prefab = Of(original);
        var clone = prefab.build();
        clone.name = prefab.name + "(Clone)";
        clone.transform.SetParent(parent);
        clone.Activate();
        // Unity copies the original with its current state. Here the clone comes from running the
        // prefab's build function again, so changes made to the prefab after Prefab returned are
        // not carried over.
        return original is GameObject ? (T)(Object)clone : (T)(Object)clone.components.First(original.GetType().IsInstanceOfType);
    }

    /// <summary>
    /// Here the object is later only deactivated and detached, and OnDestroy is never sent. Unity
    /// sends OnDestroy when it destroys the object.
    /// </summary>
    public static void Destroy(Object obj, float t = 0) => Player.Destroys.Add((Of(obj), Player.Time + t));

    public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object =>
        GameObject.All().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
}

public class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal Func<GameObject> build;
    public bool activeSelf { get; private set; } = true;
    public Transform transform { get; }

    public GameObject(string name = "GameObject")
    {
        this.name = name;
        // Every object here gets a RectTransform. In Unity, new GameObject gives a plain
        // Transform.
        transform = AddComponent<RectTransform>();
        Player.Roots.Add(transform);
    }

    public bool activeInHierarchy => activeSelf && (transform.parent == null ? Player.Roots.Contains(transform) : transform.parent.gameObject.activeInHierarchy);

    internal string Path => transform.parent == null ? name : transform.parent.gameObject.Path + "/" + name;

    internal IEnumerable<GameObject> Tree() => transform.children.ToList().SelectMany(c => c.gameObject.Tree()).Prepend(this);

    internal static IEnumerable<GameObject> All() => Player.Roots.ToList().SelectMany(r => r.gameObject.Tree());

    public static GameObject Find(string path) => All().FirstOrDefault(g => g.activeInHierarchy && ("/" + g.Path).EndsWith("/" + path));

    public T AddComponent<T>() where T : Component, new()
    {
        // Unity sends Awake and OnEnable at once when a component is added to an active object.
        // Here they wait until Activate runs, from Instantiate, SetActive or Load.
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public void SetActive(bool value)
    {
        if (activeSelf == value) return;
        var wasActive = Tree().Where(g => g.activeInHierarchy).ToList();
        activeSelf = value;
        if (value) Activate();
        else foreach (var behaviour in wasActive.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.awoken).ToList()) behaviour.Send("OnDisable");
    }

    internal void Activate()
    {
        foreach (var behaviour in Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                behaviour.Send("Awake");
            }
            behaviour.Send("OnEnable");
        }
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    internal virtual string Describe() => null;
}

public class Transform : Component, IEnumerable
{
    internal readonly List<Transform> children = new List<Transform>();
    public Vector3 localScale = Vector3.one;
    public Vector3 localPosition;
    public Transform parent { get; internal set; }

    internal List<Transform> Siblings => parent?.children ?? Player.Roots;

    public void SetParent(Transform value)
    {
        Siblings.Remove(this);
        parent = value;
        Siblings.Add(this);
    }

    public void SetSiblingIndex(int index)
    {
        Siblings.Remove(this);
        Siblings.Insert(index, this);
    }

    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

    internal override string Describe() => localScale.x == 1 ? null : $"(scale {localScale.x})";
}

public class RectTransform : Transform
{
    public Vector2 sizeDelta;
    public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);
}

public class MonoBehaviour : Component
{
    internal bool awoken, started;

    /// <summary>
    /// Returns nothing here. Unity returns a Coroutine handle that StopCoroutine can take.
    /// </summary>
    public void StartCoroutine(IEnumerator routine)
    {
        if (Player.Safely(routine.MoveNext)) Player.Coroutines.Add((this, routine));
    }

    internal void Send(string message)
    {
        var method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
        if (method != null)
            Player.Safely(() =>
            {
                if (method.Invoke(this, null) is IEnumerator routine) StartCoroutine(routine);
            });
    }
}

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) => (this.x, this.y) = (x, y);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
    public static Vector3 zero => default;
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
}

public struct Rect
{
    public float width, height;
    /// <summary>
    /// x and y are dropped here; Unity's Rect keeps them.
    /// </summary>
    public Rect(float x, float y, float width, float height) => (this.width, this.height) = (width, height);
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
    public override string ToString() => $"#{(int)(r * 255):X2}{(int)(g * 255):X2}{(int)(b * 255):X2}";
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.WriteLine("Error: " + message);
}

public static class Application
{
    private static string _persistentDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Launcher");

    public static string persistentDataPath
    {
        // Unity's persistentDataPath is read-only. Here it can be set, and every read creates the
        // folder.
        get => Directory.CreateDirectory(_persistentDataPath).FullName;
        set => _persistentDataPath = value;
    }

    /// <summary>
    /// This is the entry assembly's version, not the application version set in Unity's project
    /// settings.
    /// </summary>
    public static string version => Assembly.GetEntryAssembly()?.GetName().Version?.ToString();

    // The browser is not rebuilt: the address is printed.
    public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
}

public class Texture2D : Object
{
    public int width, height;

    /// <summary>
    /// The size arguments are ignored: width and height stay 0 until LoadImage succeeds. In Unity
    /// this texture is 2 by 2 from the start.
    /// </summary>
    public Texture2D(int width, int height) { }

    public bool LoadImage(byte[] data)
    {
        try
        {
            // Only the decoded size is kept; no pixel data is stored, unlike Unity's LoadImage.
            var image = ImageResult.FromMemory(data);
            (width, height) = (image.Width, image.Height);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}

public class Sprite : Object
{
    public Texture2D texture;

    /// <summary>
    /// The rect, pivot and pixels-per-unit are ignored; only the texture is kept.
    /// </summary>
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => new Sprite { texture = texture };
}

public static class JsonUtility
{
    private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

    public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);

    public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Options);
}

// Stand-in for the Unity player: runs frames until idle, and reads click PATH, hover PATH, leave PATH and show.
public static class Player
{
    internal static readonly List<Transform> Roots = new List<Transform>();
    internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> Coroutines = new List<(MonoBehaviour, IEnumerator)>();
    internal static readonly List<(GameObject target, double time)> Destroys = new List<(GameObject, double)>();
    internal static double Time => Environment.TickCount64 / 1000.0;

    // A prefab is kept out of the scene with the function that builds it, which Instantiate runs again.
    public static T Prefab<T>(Func<T> build) where T : Object
    {
        var made = build();
        var prefab = Object.Of(made);
        prefab.build = () => Object.Of(build());
        Roots.Remove(prefab.transform);
        return made;
    }

    public static void Reset()
    {
        Roots.Clear();
        Coroutines.Clear();
        Destroys.Clear();
    }

    public static void Load()
    {
        foreach (var root in Roots.ToList()) root.gameObject.Activate();
        RunUntilIdle();
    }

    public static void Run(TextReader input)
    {
        Load();
        for (string line; (line = input.ReadLine()) != null;) Send(line);
    }

    public static void Send(string line)
    {
        var words = line.Trim().Split(' ', 2);
        var target = words.Length > 1 ? GameObject.Find(words[1]) : null;
        if (words[0] == "show") Roots.ForEach(root => Show(root, ""));
        else if (target == null) Console.WriteLine("Type: show, or click, hover or leave with the path of an active object");
        else if (words[0] == "click")
        {
            target.GetComponent<Button>()?.onClick.Invoke();
            var toggle = target.GetComponent<Toggle>();
            if (toggle != null) toggle.isOn = !toggle.isOn;
        }
        else if (words[0] == "hover") target.components.OfType<IPointerEnterHandler>().ToList().ForEach(h => Safely(() => h.OnPointerEnter(new PointerEventData())));
        else if (words[0] == "leave") target.components.OfType<IPointerExitHandler>().ToList().ForEach(h => Safely(() => h.OnPointerExit(new PointerEventData())));
        RunUntilIdle();
    }

    private static void Show(Transform transform, string indent)
    {
        if (!transform.gameObject.activeSelf) return;
        Console.WriteLine(indent + transform.name + string.Concat(transform.gameObject.components.Select(c => c.Describe()).Where(d => d != null).Select(d => " " + d)));
        foreach (var child in transform.children) Show(child, indent + "  ");
    }

    private static IEnumerable<MonoBehaviour> PendingStarts() =>
        GameObject.All().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.awoken && !b.started);

    private static void RunUntilIdle()
    {
        do
        {
            foreach (var destroy in Destroys.Where(d => d.time <= Time).ToList())
            {
                Destroys.Remove(destroy);
                destroy.target.SetActive(false);
                destroy.target.transform.Siblings.Remove(destroy.target.transform);
                destroy.target.transform.parent = null;
            }
            foreach (var behaviour in PendingStarts().ToList())
            {
                behaviour.started = true;
                behaviour.Send("Start");
            }
            foreach (var coroutine in Coroutines.ToList())
                if (!coroutine.owner.gameObject.activeInHierarchy || !Safely(coroutine.routine.MoveNext)) Coroutines.Remove(coroutine);
            Thread.Sleep(1);
        } while (Coroutines.Count > 0 || PendingStarts().Any());
    }

    // As in Unity, an exception in a message, coroutine or listener is logged, not thrown.
    internal static bool Safely(Func<bool> action)
    {
        try
        {
            return action();
        }
        catch (Exception e)
        {
            var error = (e as TargetInvocationException)?.InnerException ?? e;
            Debug.LogError($"{error.GetType().Name}: {error.Message}");
            return false;
        }
    }

    internal static void Safely(Action action) => Safely(() => { action(); return true; });
}
