// Stand-in for the Unity engine (UnityEngine): only what the game calls. Where the engine would animate, sound or open
// something, one line is printed. Positions ignore the parents' scale and rotation. Host.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    private static int lastId;
    private int id = ++lastId;
    internal bool destroyed;
    public string name;

    public int GetInstanceID() => id;

    private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
    public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);
    public override bool Equals(object o) => base.Equals(o);
    public override int GetHashCode() => base.GetHashCode();

    internal T Clone<T>() where T : Object
    {
        T copy = (T)MemberwiseClone();
        copy.id = ++lastId;
        return copy;
    }

    public static GameObject Instantiate(GameObject original) => Host.Wake(original.Copy(null));

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        GameObject copy = original.Copy(null);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return Host.Wake(copy);
    }

    /// <summary>Destroyed at the end of the frame; until then it stays in its parent.</summary>
    public static void Destroy(GameObject obj) => Host.doomed.Add(obj);
}

public class GameObject : Object
{
    private List<Component> components = new List<Component>();
    private bool active = true;

    public Transform transform { get; private set; }
    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    /// <summary>With typeof(RectTransform) among the components, the object's transform is a RectTransform.</summary>
    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        Host.Objects.Add(this);
        transform = (Transform)AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
        foreach (Type type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
            AddComponent(type);
    }

    public static GameObject Find(string name) => Host.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

    public void SetActive(bool value)
    {
        bool was = activeInHierarchy;
        active = value;
        // Unlike Unity, which calls OnDisable on the behaviours of an object that goes inactive,
        // this stub calls nothing then and only drops their coroutines.
        if (!was && activeInHierarchy)
            Host.Wake(this);
        else if (was && !activeInHierarchy)
            Host.routines.RemoveAll(r => !r.owner || !r.owner.gameObject.activeInHierarchy);
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    internal IEnumerable<MonoBehaviour> Behaviours => components.OfType<MonoBehaviour>().ToList();

    public Component AddComponent(Type type)
    {
        Component component = (Component)Activator.CreateInstance(type);
        component.gameObject = this;
        components.Add(component);
        if (component is MonoBehaviour behaviour && activeInHierarchy && !Host.loading)
            behaviour.Wake();
        return component;
    }

    /// <summary>A field copy of this object, its components and its children, under parent.</summary>
    internal GameObject Copy(Transform parent)
    {
        GameObject copy = Clone<GameObject>();
        copy.components = components.Select(c => c.Clone<Component>()).ToList();
        foreach (Component c in copy.components)
        {
            c.gameObject = copy;
            if (c is MonoBehaviour b)
                b.awake = b.started = false;
        }
        copy.transform = copy.GetComponent<Transform>();
        copy.transform.children = new List<Transform>();
        copy.transform.SetParent(parent);
        Host.Objects.Add(copy);
        foreach (Transform child in transform)
            child.gameObject.Copy(copy.transform);
        return copy;
    }

    /// <summary>
    /// Unlike Unity, which calls OnDisable and OnDestroy on destroyed behaviours, this stub only
    /// unlinks the object and its children, marks them destroyed and drops them from Host.Objects.
    /// </summary>
    internal void Kill()
    {
        transform.parent?.children.Remove(transform);
        foreach (Transform child in transform)
            child.gameObject.Kill();
        components.ForEach(c => c.destroyed = true);
        destroyed = true;
        Host.Objects.Remove(this);
    }
}

public class Component : Object
{
    private GameObject owner;

    /// <summary>Throws once destroyed, as the engine does.</summary>
    public GameObject gameObject
    {
        get => destroyed ? throw new InvalidOperationException("The object has been destroyed") : owner;
        internal set => owner = value;
    }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T GetComponentInParent<T>() where T : class => GetComponent<T>() ?? transform.parent?.GetComponentInParent<T>();
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool awake, started;

    internal object Call(string method) => GetType()
        .GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
        ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);

    internal void Wake()
    {
        if (!awake)
        {
            awake = true;
            Call("Awake");
        }
        if (enabled)
            Call("OnEnable");
    }

    /// <summary>Runs to the first yield at once; the rest runs with the frames.</summary>
    public void StartCoroutine(IEnumerator routine) => Host.Run(this, routine);

    public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Call(methodName));

    // The compiler names a method's iterator "<method>d__N".
    public void StopCoroutine(string methodName) => Host.routines.RemoveAll(r => r.owner == this && r.routine.GetType().Name.StartsWith($"<{methodName}>"));

    public void Invoke(string methodName, float time) => StartCoroutine(CallLater(methodName, time));

    private IEnumerator CallLater(string methodName, float time)
    {
        yield return new WaitForSeconds(time);
        Call(methodName);
    }
}

public class Transform : Component, IEnumerable
{
    internal List<Transform> children = new List<Transform>();
    public Vector3 localPosition;
    public Vector3 localScale = new Vector3(1, 1, 1);
    public Quaternion rotation = Quaternion.identity;

    public Transform parent { get; private set; }
    public int childCount => children.Count;

    public Vector3 position
    {
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }

    /// <summary>Keeps the world position, as the engine does by default.</summary>
    public void SetParent(Transform newParent)
    {
        Vector3 world = position;
        parent?.children.Remove(this);
        parent = newParent;
        newParent?.children.Add(this);
        position = world;
    }

    public Transform GetChild(int index) => children[index];
    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
}

public class RectTransform : Transform
{
    public Vector2 anchoredPosition
    {
        get => localPosition;
        set => localPosition = value;
    }
}

public struct Vector2(float x, float y)
{
    public float x = x, y = y;

    public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
}

public struct Vector3(float x, float y, float z)
{
    public float x = x, y = y, z = z;
    public static Vector3 zero => new Vector3();

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
}

public struct Quaternion
{
    public float x, y, z, w;
    public static Quaternion identity => new Quaternion { w = 1 };
}

public struct Color(float r, float g, float b, float a)
{
    public float r = r, g = g, b = b, a = a;
    public static Color white => new Color(1, 1, 1, 1);
}

public static class Mathf
{
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    public static int RoundToInt(float f) => (int)Math.Round(f);
}

public static class Random
{
    private static readonly System.Random random = new System.Random();

    public static int Range(int min, int max) => random.Next(min, max);
}

public static class Time
{
    /// <summary>
    /// A fixed 1/60 s per frame, unlike Unity, where deltaTime is the measured length of the last
    /// frame.
    /// </summary>
    public static float deltaTime => Host.FrameTime;
}

public static class Input
{
    internal static bool buttonDown;
    public static Vector3 mousePosition { get; internal set; }

    /// <summary>
    /// Only button 0 ever reports a press here; Unity also reports buttons 1 and 2.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => button == 0 && buttonDown;
}

/// <summary>Screen and world coordinates are the same here.</summary>
public class Camera : Behaviour
{
    /// <summary>
    /// The first Camera on any object, active or not, unlike Unity, which returns the first enabled
    /// camera tagged MainCamera.
    /// </summary>
    public static Camera main => Host.Objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);

    public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    public Vector3 WorldToScreenPoint(Vector3 position) => position;
}

public class Animator : Behaviour
{
    public void SetTrigger(string name) => Console.WriteLine($"{gameObject.name} animates {name}");
}

public class AudioClip : Object;

public class AudioSource : Behaviour
{
    public void Play() => Console.WriteLine($"{gameObject.name} plays its sound");
    public void PlayOneShot(AudioClip clip) => Console.WriteLine($"{gameObject.name} plays {clip.name}");
}

public class SpriteRenderer : Component
{
    public Color color = Color.white;
    public int sortingOrder;
}

/// <summary>Kept in memory; the host loads and saves them.</summary>
public static class PlayerPrefs
{
    internal static Dictionary<string, string> values = new Dictionary<string, string>();

    /// <summary>
    /// Parses whatever string is stored, so a value set with SetString reads back through GetInt;
    /// Unity keeps each key's type and gives the default when the types differ.
    /// </summary>
    public static int GetInt(string key, int defaultValue = 0) => int.TryParse(GetString(key), out int value) ? value : defaultValue;
    public static void SetInt(string key, int value) => values[key] = value.ToString();
    public static string GetString(string key, string defaultValue = "") => values.GetValueOrDefault(key, defaultValue);
    public static void SetString(string key, string value) => values[key] = value;
}

public class WaitForSeconds(float seconds)
{
    internal readonly float seconds = seconds;
}

/// <summary>The time scale is always 1 here, so real and game seconds are the same.</summary>
public class WaitForSecondsRealtime(float seconds) : WaitForSeconds(seconds);

public class SerializeField : Attribute;

public enum NetworkReachability
{
    NotReachable,
    /// <summary>
    /// Unity also has ReachableViaCarrierDataNetwork; this stub has only these two values.
    /// </summary>
    ReachableViaLocalAreaNetwork
}

public static class Application
{
    public static NetworkReachability internetReachability { get; internal set; }

    public static void OpenURL(string url) => Console.WriteLine("Opens " + url);
}

public static class Social
{
    public static void ShowLeaderboardUI() => Console.WriteLine("Shows the leaderboard");
}
