// Stand-in for the Unity engine (UnityEngine): object model, written for this project; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class Header : Attribute { public Header(string header) { } }
[AttributeUsage(AttributeTargets.Field)] public sealed class TextArea : Attribute { }

public class Object
{
    internal string nm;
    internal bool dead;
    internal readonly int id = ++Engine.ids;

    public string name => this is Component c ? c.gameObject.nm : nm;

    static bool Null(Object o) => (object)o == null || o.dead;
    public static bool operator ==(Object a, Object b) => Null(a) ? Null(b) : !Null(b) && ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object exists) => !Null(exists);
    public override bool Equals(object other) => other is Object o ? this == o : other == null && dead;
    public override int GetHashCode() => id;

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) => Instantiate(original, position, rotation, null);
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent) =>
        (GameObject)Engine.Clone(original, parent, position, rotation)[original];

    public static void Destroy(Object obj) => Destroy(obj, 0);
    public static void Destroy(Object obj, float t) { if (obj) Engine.destroys.Add((obj, Engine.now + t)); }

    public static T FindObjectOfType<T>() { foreach (var c in Engine.Scene<T>()) return c; return default; }
    public static T[] FindObjectsOfType<T>() => new List<T>(Engine.Scene<T>()).ToArray();

    public static void DontDestroyOnLoad(Object target)
    {
        var t = target is GameObject g ? g.transform : ((Component)target).transform;
        while (t.parent != null) t = t.parent;
        // Any object is accepted here and the root above it is kept across loads, whereas Unity
        // keeps only root objects and logs a warning for a child.
        t.gameObject.keep = true;
    }
}

public sealed class GameObject : Object
{
    internal readonly List<Component> comps = new List<Component>();
    internal bool active = true, live, prefab, keep;

    public GameObject(string name, params Type[] components)
    {
        nm = name;
        live = Engine.Live;
        Engine.objects.Add(this);
        transform = (Transform)Attach(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
        foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
    }

    public Transform transform { get; }
    public string tag { get; set; } = "Untagged";
    public int layer { get; set; }
    public bool activeSelf => active;
    public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (active == value || dead) return;
        bool was = activeInHierarchy;
        active = value;
        if (live && was != activeInHierarchy) Engine.Activated(this, value);
    }

    internal Component Attach(Component c)
    {
        c.go = this;
        comps.Add(c);
        Engine.components.Add(c);
        return c;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type componentType)
    {
        var c = Attach((Component)Activator.CreateInstance(componentType, true));
        if (live && c is MonoBehaviour m && activeInHierarchy) Engine.Activate(new List<MonoBehaviour> { m });
        return c;
    }

    public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
    public T GetComponentInChildren<T>() { var l = new List<T>(); Collect(l, true); return l.Count > 0 ? l[0] : default; }
    public T[] GetComponentsInChildren<T>() { var l = new List<T>(); Collect(l, false); return l.ToArray(); }
    public T GetComponentInParent<T>()
    {
        for (var t = transform; t != null; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
        return default;
    }

    void Collect<T>(List<T> list, bool one)
    {
        if (!activeInHierarchy) return;
        foreach (var c in comps) if (c is T t) { list.Add(t); if (one) return; }
        foreach (var k in transform.kids) { if (one && list.Count > 0) return; k.gameObject.Collect(list, one); }
    }

    public void SendMessage(string methodName)
    {
        // A method that no script has is skipped here without the error Unity logs for a message
        // with no receiver.
        foreach (var c in comps.ToArray()) if (c is MonoBehaviour m) Engine.Send(m, methodName);
    }

    public static GameObject Find(string name)
    {
        // Only an exact name match counts here; Unity's Find also takes a path with slashes
        // through the hierarchy.
        foreach (var g in Engine.objects) if (!g.dead && !g.prefab && g.nm == name && g.activeInHierarchy) return g;
        return null;
    }
}

public class Component : Object
{
    internal GameObject go;
    public GameObject gameObject => go;
    public Transform transform => go.transform;
    public string tag => go.tag;
    public T GetComponent<T>() => go.GetComponent<T>();
    public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
    public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>();
    public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
}

public class Behaviour : Component
{
    [SerializeField] bool m_Enabled = true;
    internal bool awoken, started, onEnabled;

    public bool enabled
    {
        get => m_Enabled;
        set
        {
            if (m_Enabled == value) return;
            m_Enabled = value;
            // Disabling sends no OnDisable here, unlike Unity. Clearing onEnabled only lets
            // OnEnable be sent again when the script is next enabled.
            if (!value) onEnabled = false;
            else if (this is MonoBehaviour m && go.live && go.activeInHierarchy) Engine.Activate(new List<MonoBehaviour> { m });
        }
    }
}

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);
    public void StopCoroutine(IEnumerator routine) => Engine.StopRoutines(this, routine);
    public void StopAllCoroutines() => Engine.StopRoutines(this, null);
}

public sealed class Coroutine { internal Coroutine() { } }

public sealed class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}
