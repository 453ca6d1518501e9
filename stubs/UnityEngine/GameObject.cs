// Stand-in for UnityEngine (Unity's engine API): GameObject, Component, Transform and RectTransform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Keeps Unity's object tree in memory: a GameObject owns a component list and a Transform, whose
/// parent and child lists form the hierarchy, and parentless objects sit in EngineHost's root list.
/// Activation changes, parenting and public AddComponent calls are passed to EngineHost, and world
/// positions are computed through the parent chain on each read.
/// </summary>
public sealed class GameObject : Object
{
    [NonSerialized] internal List<Component> comps = new List<Component>();
    [NonSerialized] internal bool self = true, dying, keep;
    [NonSerialized] Transform tr;

    // A UI object is made with new GameObject(name, typeof(RectTransform)): its transform is a RectTransform.
    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        tr = (Transform)Add(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? typeof(RectTransform) : typeof(Transform));
        EngineHost.roots.Add(this);
        foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
    }

    public Transform transform => tr;
    public bool activeSelf => self;
    public bool activeInHierarchy => self && !dying && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (self == value) return;
        self = value;
        EngineHost.Refresh(this);
    }

    internal Component Add(Type t)
    {
        var c = (Component)Activator.CreateInstance(t);
        c.go = this;
        comps.Add(c);
        return c;
    }

    public Component AddComponent(Type componentType)
    {
        foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            if (GetComponent(r.type) == null) AddComponent(r.type);
        var c = Add(componentType);
        EngineHost.Sync(c);
        return c;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    internal Component GetComponent(Type type) => comps.Find(type.IsInstanceOfType);

    public T GetComponent<T>()
    {
        foreach (var c in comps) if (c is T x) return x;
        return default;
    }

    public T GetComponentInChildren<T>(bool includeInactive = false)
    {
        var l = GetComponentsInChildren<T>(includeInactive);
        return l.Length > 0 ? l[0] : default;
    }

    // Self first, then the children depth first; without includeInactive only objects active in the hierarchy.
    public T[] GetComponentsInChildren<T>(bool includeInactive = false)
    {
        var l = new List<T>();
        if (includeInactive || activeInHierarchy) Collect(l, includeInactive);
        return l.ToArray();
    }

    void Collect<T>(List<T> l, bool all)
    {
        foreach (var c in comps) if (c is T x) l.Add(x);
        foreach (var t in tr.children) if (all || t.gameObject.self) t.gameObject.Collect(l, all);
    }
}

public class Component : Object
{
    [NonSerialized] internal GameObject go;
    public GameObject gameObject => go;
    public Transform transform => go.transform;
    public override string name { get => go.name; set => go.name = value; }
    public T GetComponent<T>() => go.GetComponent<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
}

public class Transform : Component, IEnumerable
{
    Vector3 lp, ls = Vector3.one;
    Quaternion lr = Quaternion.identity;
    [NonSerialized] Transform par;
    [NonSerialized] internal List<Transform> children = new List<Transform>();

    public Vector3 localPosition { get => lp; set => lp = value; }
    public Quaternion localRotation { get => lr; set => lr = value; }
    public Vector3 localScale { get => ls; set => ls = value; }
    public Transform parent { get => par; set => SetParent(value); }
    public Vector3 position { get => par == null ? lp : par.TransformPoint(lp); set => lp = par == null ? value : par.InverseTransformPoint(value); }
    public Quaternion rotation { get => par == null ? lr : par.rotation * lr; set => lr = par == null ? value : Quaternion.Inverse(par.rotation) * value; }
    Vector3 lossy => par == null ? ls : Vector3.Scale(par.lossy, ls);

    public Vector3 TransformPoint(Vector3 p)
    {
        var v = lp + lr * Vector3.Scale(ls, p);
        return par == null ? v : par.TransformPoint(v);
    }

    Vector3 InverseTransformPoint(Vector3 w)
    {
        var v = Quaternion.Inverse(lr) * ((par == null ? w : par.InverseTransformPoint(w)) - lp);
        return new Vector3(v.x / ls.x, v.y / ls.y, v.z / ls.z);
    }

    public void SetParent(Transform p, bool worldPositionStays = true)
    {
        Vector3 wp = position, ws = lossy;
        Quaternion wr = rotation;
        Attach(p);
        if (worldPositionStays)
        {
            position = wp;
            rotation = wr;
            ls = p == null ? ws : new Vector3(ws.x / p.lossy.x, ws.y / p.lossy.y, ws.z / p.lossy.z);
        }
        EngineHost.Refresh(go);
    }

    internal void Attach(Transform p)
    {
        if (par != null) par.children.Remove(this); else EngineHost.roots.Remove(go);
        par = p;
        if (p != null) p.children.Add(this); else EngineHost.roots.Add(go);
    }

    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    /// <summary>
    /// Matches only a direct child's exact name; Unity also follows a path such as "a/b", which
    /// this stub does not.
    /// </summary>
    public Transform Find(string n) => children.Find(c => c.name == n);

    public void SetAsLastSibling()
    {
        // A root object stays where it is here, while Unity moves it to the end of the scene's
        // roots.
        if (par == null) return;
        par.children.Remove(this);
        par.children.Add(this);
    }

    public void Rotate(Vector3 axis, float angle) => lr = lr * Quaternion.AngleAxis(angle, axis);
    public void LookAt(Transform target) => LookAt(target.position);
    public void LookAt(Vector3 worldPosition)
    {
        var d = worldPosition - position;
        if (d.magnitude > 0) rotation = Quaternion.LookRotation(d);
    }
}

public class RectTransform : Transform { }

public static class RectTransformUtility
{
    // Nothing is drawn: the screen point is the world point's x and y.
    public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => worldPoint;
}
