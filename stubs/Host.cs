// Stand-in for the Unity player: frames of 1/60 s, taps, quitting, the network switch, scene loads, a PlayerPrefs file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine;

public static class Host
{
    public const float FrameTime = 1f / 60f;
    /// <summary>Every live object, active or not, in the order they were made.</summary>
    public static readonly List<GameObject> Objects = new();
    internal static readonly List<(MonoBehaviour owner, IEnumerator routine, int due)> routines = new();
    internal static readonly List<GameObject> doomed = new();
    internal static bool loading;
    private static int frame;
    private static string prefsFile;
    private static Action buildScene;

    /// <summary>Launches the game: PlayerPrefs from the file (if it exists), online, the scene built.</summary>
    public static void Start(string prefsFile, Action buildScene)
    {
        Host.prefsFile = prefsFile;
        Host.buildScene = buildScene;
        PlayerPrefs.values = File.Exists(prefsFile)
            ? File.ReadLines(prefsFile).Select(l => l.Split('=', 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();
        Network(true);
        LoadScene();
    }

    /// <summary>Drops every object and builds the scene anew, waking it once all of it stands.</summary>
    public static void LoadScene()
    {
        foreach (GameObject o in Objects.Where(o => o.transform.parent == null).ToList())
            o.Kill();
        routines.Clear();
        doomed.Clear();
        loading = true;
        buildScene();
        loading = false;
        foreach (GameObject o in Objects.Where(o => o.transform.parent == null).ToList())
            Wake(o);
    }

    /// <summary>Awake (the first time) and OnEnable, through the object's active children.</summary>
    internal static GameObject Wake(GameObject o)
    {
        if (!loading && o.activeInHierarchy)
        {
            foreach (MonoBehaviour b in o.Behaviours)
                b.Wake();
            foreach (Transform child in o.transform)
                Wake(child.gameObject);
        }
        return o;
    }

    internal static void Run(MonoBehaviour owner, IEnumerator routine)
    {
        if (routine.MoveNext())
            routines.Add((owner, routine, frame + (routine.Current is WaitForSeconds wait ? Math.Max(1, (int)MathF.Round(wait.seconds / FrameTime)) : 1)));
    }

    /// <summary>Start and Update of the active behaviours, then the coroutines and Invokes due, then the Destroys.</summary>
    public static void Frame()
    {
        frame++;
        foreach (GameObject o in Objects.ToList())
            foreach (MonoBehaviour b in o.Behaviours)
                if (b && b.enabled && o.activeInHierarchy)
                {
                    if (!b.started)
                    {
                        b.started = true;
                        b.Call("Start");
                    }
                    b.Call("Update");
                }
        foreach (var r in routines.Where(r => r.due <= frame).ToList())
            if (routines.Remove(r) && r.owner && r.owner.gameObject.activeInHierarchy)
                Run(r.owner, r.routine);
        foreach (GameObject o in doomed)
            if (o)
                o.Kill();
        doomed.Clear();
    }

    public static void Wait(float seconds)
    {
        for (int i = 0; i < MathF.Round(seconds / FrameTime); i++)
            Frame();
    }

    /// <summary>Touches the screen at position: the mouse button is down for one frame.</summary>
    public static void Tap(Vector2 position)
    {
        Input.mousePosition = position;
        Input.buttonDown = true;
        Frame();
        Input.buttonDown = false;
    }

    public static void Network(bool online) => Application.internetReachability =
        online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

    /// <summary>OnApplicationQuit on the active behaviours, then PlayerPrefs saved.</summary>
    public static void Quit()
    {
        foreach (GameObject o in Objects.Where(o => o.activeInHierarchy).ToList())
            foreach (MonoBehaviour b in o.Behaviours)
                b.Call("OnApplicationQuit");
        File.WriteAllLines(prefsFile, PlayerPrefs.values.Select(p => p.Key + "=" + p.Value));
    }
}
