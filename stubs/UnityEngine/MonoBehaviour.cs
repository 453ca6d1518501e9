// Stand-in for UnityEngine (Unity's engine API): Behaviour, MonoBehaviour with coroutines and Invoke, and the yield instructions.
using System;
using System.Collections;

namespace UnityEngine;

public class Behaviour : Component
{
    bool en = true;
    public bool enabled
    {
        get => en;
        set { if (en == value) return; en = value; EngineHost.Sync(this); }
    }
}

public class MonoBehaviour : Behaviour
{
    // awoken: Awake sent; on: OnEnable sent and no OnDisable since; started: Start sent.
    [NonSerialized] internal bool awoken, on, started;

    public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.Run(this, routine, null);

    // By name: the script's own (private or public) method, with no parameter or with one.
    public Coroutine StartCoroutine(string methodName, object value = null)
    {
        var args = value == null ? new object[0] : new[] { value };
        return EngineHost.Run(this, (IEnumerator)EngineHost.Method(GetType(), methodName, args.Length).Invoke(this, args), methodName);
    }

    public void StopCoroutine(string methodName)
    {
        foreach (var c in EngineHost.routines) if (c.owner == this && c.name == methodName) c.done = true;
    }

    public void StopAllCoroutines() => EngineHost.StopAll(this);

    // Fires on scaled time, even when the object is inactive by then.
    public void Invoke(string methodName, float time) => EngineHost.invokes.Add((this, methodName, Time.now + time));
    public bool IsInvoking(string methodName) => EngineHost.invokes.Exists(v => v.b == this && v.m == methodName);
    public void CancelInvoke() => EngineHost.invokes.RemoveAll(v => v.b == this);
}

public sealed class Coroutine
{
    internal MonoBehaviour owner;
    internal IEnumerator it;
    internal string name;
    internal object wait;
    internal int frame;
    internal double until;
    internal bool done;
}

public sealed class WaitForSeconds
{
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}

public sealed class WaitForFixedUpdate { }

public class AsyncOperation
{
    public bool isDone { get; internal set; }
}
