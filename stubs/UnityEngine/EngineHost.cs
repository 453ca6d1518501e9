// Stand-in for UnityEngine (Unity's engine API): the player loop, lifecycle messages and scene loading, with the controls the host and the tests drive it by.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class EngineHost
{
    internal static List<GameObject> roots = new List<GameObject>();
    internal static List<Object> doomed = new List<Object>();
    internal static List<Coroutine> routines = new List<Coroutine>();
    internal static List<(MonoBehaviour b, string m, double t)> invokes = new List<(MonoBehaviour, string, double)>();
    internal static int hold;   // > 0 while a scene builder or Instantiate runs: lifecycle messages wait
    static Action[] scenes = new Action[0];
    static (int index, LoadSceneMode mode, AsyncOperation op)? next;
    static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

    internal static event Action EarlyUpdate;
    internal static event Action Cleared;

    public static void RegisterScenes(params Action[] builders) => scenes = builders;
    public static void LoadScene(int index) => Load(index, LoadSceneMode.Single);
    public static void SetPlatform(RuntimePlatform platform) => Application.platform = platform;
    public static void SetKey(KeyCode key, bool held) => Input.Set((int)key, held);
    public static void SetMouseButton(int button, bool held) => Input.Set(-1 - button, held);
    public static void SetTouch(bool touching) => Input.Set(-100, touching);
    public static void SendFocus(bool hasFocus) => Broadcast("OnApplicationFocus", hasFocus);
    public static void SendPause(bool paused) => Broadcast("OnApplicationPause", paused);

    public static void Frame(float deltaTime)
    {
        Time.Advance(deltaTime);
        Input.Advance();
        EarlyUpdate?.Invoke();
        foreach (var b in All<MonoBehaviour>()) if (b.on && !b.started && !b.dead) { b.started = true; Send(b, "Start"); }
        // FixedUpdate runs once per frame while timeScale is above zero, whatever the step; Unity
        // runs it per Time.fixedDeltaTime, zero or more times a frame.
        if (Time.timeScale > 0) { Call("FixedUpdate"); Routines(true); }
        Call("Update");
        Routines(false);
        foreach (var v in invokes.ToArray())
            if (v.b.dead) invokes.Remove(v);
            else if (Time.now + 1e-5 >= v.t) { invokes.Remove(v); Send(v.b, v.m); }
        foreach (var a in All<Animator>()) if (a.enabled) a.Update(Time.deltaTime);
        Call("LateUpdate");
        while (doomed.Count > 0)
        {
            var d = doomed.ToArray();
            doomed.Clear();
            foreach (var o in d) Kill(o);
        }
        if (next is var (index, mode, op)) { next = null; Load(index, mode); op.isDone = true; }
    }

    // Drops every object without messages and resets the engine's state, for a fresh start.
    public static void Clear()
    {
        foreach (var g in roots) foreach (var x in Tree(g)) { x.dead = true; foreach (var c in x.comps) c.dead = true; }
        roots.Clear(); doomed.Clear(); routines.Clear(); invokes.Clear(); Camera.all.Clear();
        scenes = new Action[0];
        next = null;
        hold = 0;
        Time.Reset();
        Input.Reset();
        Application.platform = RuntimePlatform.LinuxPlayer;
        Application.targetFrameRate = -1;
        Cleared?.Invoke();
    }

    internal static AsyncOperation LoadLater(int index, LoadSceneMode mode)
    {
        var op = new AsyncOperation();
        next = (index, mode, op);
        return op;
    }

    static void Load(int index, LoadSceneMode mode)
    {
        if (mode == LoadSceneMode.Single) foreach (var g in roots.ToArray()) if (!g.keep) Kill(g);
        hold++;
        try { scenes[index](); } finally { hold--; }
        foreach (var g in roots.ToArray()) Refresh(g);
    }

    static List<T> All<T>()
    {
        var l = new List<T>();
        foreach (var g in roots.ToArray()) l.AddRange(g.GetComponentsInChildren<T>());
        return l;
    }

    static void Call(string message)
    {
        foreach (var b in All<MonoBehaviour>()) if (b.on && b.started && !b.dead) Send(b, message);
    }

    static void Broadcast(string message, bool value)
    {
        foreach (var b in All<MonoBehaviour>()) if (b.on && !b.dead) Send(b, message, value);
    }

    // A script's own method by name and parameter count, private ones of base scripts too; cached per type.
    internal static MethodInfo Method(Type t, string name, int argc)
    {
        if (methods.TryGetValue((t, name, argc), out var m)) return m;
        for (var k = t; m == null && k != typeof(MonoBehaviour); k = k.BaseType)
            m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
        return methods[(t, name, argc)] = m;
    }

    // As in Unity, an exception in a script is logged and the frame goes on.
    static void Send(MonoBehaviour b, string message, params object[] args)
    {
        try { Method(b.GetType(), message, args.Length)?.Invoke(b, args); }
        catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
    }

    // Brings the messages of g and everything below it in line with their active and enabled state.
    internal static void Refresh(GameObject g)
    {
        if (hold > 0 || g.dead) return;
        foreach (var c in g.comps.ToArray()) Sync(c);
        foreach (var t in g.transform.children.ToArray()) Refresh(t.gameObject);
    }

    internal static void Sync(Component c)
    {
        if (hold > 0 || c.dead || !(c is MonoBehaviour b)) return;
        if (!b.awoken && b.gameObject.activeInHierarchy) { b.awoken = true; Send(b, "Awake"); }
        bool active = b.gameObject.activeInHierarchy, want = active && b.enabled && !b.dead;
        if (want && !b.on) { b.on = true; Send(b, "OnEnable"); }
        else if (!want && b.on) { b.on = false; Send(b, "OnDisable"); }
        if (!active) StopAll(b);
    }

    internal static void StopAll(MonoBehaviour b)
    {
        foreach (var c in routines) if (c.owner == b) c.done = true;
    }

    static List<GameObject> Tree(GameObject g)
    {
        var l = new List<GameObject> { g };
        for (int i = 0; i < l.Count; i++) foreach (var t in l[i].transform.children) l.Add(t.gameObject);
        return l;
    }

    // Destroys now: OnDisable (the objects count as inactive), OnDestroy where Awake ran, then gone.
    internal static void Kill(Object o)
    {
        if ((object)o == null || o.dead) return;
        if (o is GameObject g)
        {
            foreach (var x in Tree(g)) x.dying = true;
            Refresh(g);
            foreach (var x in Tree(g)) foreach (var c in x.comps.ToArray()) if (c is MonoBehaviour b && b.awoken && !b.dead) Send(b, "OnDestroy");
            var p = g.transform.parent;
            if (p != null) p.children.Remove(g.transform); else roots.Remove(g);
            foreach (var x in Tree(g)) { x.dead = true; foreach (var c in x.comps) c.dead = true; }
            return;
        }
        if (o is MonoBehaviour mb)
        {
            if (mb.on) { mb.on = false; Send(mb, "OnDisable"); }
            if (mb.awoken) Send(mb, "OnDestroy");
        }
        if (o is Component cp) cp.gameObject.comps.Remove(cp);
        o.dead = true;
    }

    internal static Coroutine Run(MonoBehaviour b, IEnumerator it, string name)
    {
        if (!b.gameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
            return null;
        }
        var c = new Coroutine { owner = b, it = it, name = name };
        routines.Add(c);
        Step(c);
        return c;
    }

    static void Step(Coroutine c)
    {
        try
        {
            if (!c.it.MoveNext()) { c.done = true; return; }
        }
        catch (Exception e) { c.done = true; Debug.LogError(e); return; }
        // A yielded IEnumerator is only waited on for one frame here, never stepped, while Unity
        // runs it as a nested coroutine and resumes once it ends.
        c.wait = c.it.Current;
        c.frame = Time.frameCount;
        if (c.wait is WaitForSeconds w) c.until = Time.now + w.seconds;
    }

    // Resumes the coroutines whose wait is over: WaitForFixedUpdate ones after FixedUpdate, the others after Update.
    static void Routines(bool fixedStep)
    {
        foreach (var c in routines.ToArray())
        {
            if (c.owner.dead) c.done = true;
            if (c.done || (c.wait is WaitForFixedUpdate) != fixedStep || c.frame >= Time.frameCount) continue;
            if (c.wait is WaitForSeconds && Time.now + 1e-5 < c.until || c.wait is AsyncOperation a && !a.isDone) continue;
            Step(c);
        }
        routines.RemoveAll(c => c.done);
    }
}
