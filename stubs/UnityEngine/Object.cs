// Stand-in for UnityEngine (Unity's engine API): Object with Instantiate and Destroy, and the serialization attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Instantiate builds empty copies of a whole object tree, recording each original object,
/// transform and component against its copy, then copies serialized fields so references into the
/// tree point at the copies and other references stay shared. Destroy queues the object with
/// EngineHost, and destroyed objects compare equal to null.
/// </summary>
public class Object
{
    [NonSerialized] internal bool dead;
    [NonSerialized] string nm;
    public virtual string name { get => nm; set => nm = value; }

    static bool Alive(Object o) => (object)o != null && !o.dead;
    // A destroyed object equals null, as in Unity.
    public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
    public static bool operator !=(Object a, Object b) => !(a == b);
    /// <summary>
    /// This is plain reference equality, while Unity's Equals follows ==, so a destroyed object
    /// equals null in Unity but not here.
    /// </summary>
    public override bool Equals(object o) => base.Equals(o);
    public override int GetHashCode() => base.GetHashCode();

    public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, default);
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);
    public static void Destroy(Object obj) => EngineHost.doomed.Add(obj);
    public static void DestroyImmediate(Object obj) => EngineHost.Kill(obj);
    public static void DontDestroyOnLoad(Object target) => (target as GameObject ?? ((Component)target).gameObject).keep = true;

    static Object Clone(Object o, Vector3? pos, Quaternion rot)
    {
        var go = o as GameObject ?? ((Component)o).gameObject;
        var map = new Dictionary<Object, Object>();
        EngineHost.hold++;
        var copy = CopyTree(go, map);
        foreach (var kv in map) if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map);
        copy.name = go.name + "(Clone)";
        if (pos != null) { copy.transform.localPosition = pos.Value; copy.transform.localRotation = rot; }
        EngineHost.hold--;
        EngineHost.Refresh(copy);
        return map[o];
    }

    static GameObject CopyTree(GameObject g, Dictionary<Object, Object> map)
    {
        var n = new GameObject(g.name, g.transform.GetType()) { self = g.self };
        map[g] = n;
        map[g.transform] = n.transform;
        foreach (var c in g.comps) if (!(c is Transform)) map[c] = n.Add(c.GetType());
        foreach (var t in g.transform.children) CopyTree(t.gameObject, map).transform.Attach(n.transform);
        return n;
    }

    // Unity's serialization rules: public or [SerializeField], not [NonSerialized], not static or readonly.
    // The engine's own components keep their state in private fields, so those all count.
    static void CopyFields(object s, object d, Dictionary<Object, Object> map)
    {
        for (var t = s.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Namespace?.StartsWith("UnityEngine") == true))
                    f.SetValue(d, Copy(f.GetValue(s), map));
    }

    static object Copy(object v, Dictionary<Object, Object> map)
    {
        switch (v)
        {
            case null: case string _: case Delegate _: return v;
            case Object o: return map.TryGetValue(o, out var c) ? c : o;
            case Array a:
                var na = (Array)a.Clone();
                for (int i = 0; i < na.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                return na;
            case IList l when v.GetType().IsGenericType:
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) nl.Add(Copy(e, map));
                return nl;
        }
        var type = v.GetType();
        if (!type.IsDefined(typeof(SerializableAttribute)) || type.IsPrimitive || type.IsEnum || type.Assembly == typeof(object).Assembly) return v;
        var n = Activator.CreateInstance(type);
        CopyFields(v, n, map);
        return n;
    }
}

[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RequireComponent : Attribute
{
    internal Type type;
    public RequireComponent(Type requiredComponent) { type = requiredComponent; }
}
