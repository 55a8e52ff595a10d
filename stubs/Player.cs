// Stand-in for the Unity player: runs frames until idle, and reads click PATH, hover PATH, leave PATH and show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine;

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
