// Stand-in for the Unity engine (UnityEngine): frame loop, messages, coroutines, copying and scene loading, with the host's controls; written for this project, nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class Host
{
    // Host only
    public static void Step(float deltaTime) => Engine.Step(deltaTime);

    // Host only
    public static void Reset() => Engine.Reset();

    // Host only
    public static void MakePrefab(GameObject go)
    {
        go.prefab = true;
        go.live = false;
        foreach (Transform t in go.transform) MakePrefab(t.gameObject);
    }

    // Host only
    public static void SetMouse(Vector3 position, bool held)
    {
        Input.mousePosition = position;
        Input.held = held;
    }

    // Host only
    public static void SetScreen(int width, int height, Rect safeArea, ScreenOrientation orientation)
    {
        Screen.width = width;
        Screen.height = height;
        Screen.safeArea = safeArea;
        Screen.orientation = orientation;
    }

    // Host only
    public static void SetPrefsFile(string path) => PlayerPrefs.Use(path);
}

internal static class Engine
{
    internal sealed class Routine
    {
        internal MonoBehaviour owner;
        internal IEnumerator e;
        internal int frame;
        internal double until;
        internal bool done;
    }

    internal static int ids, frame;
    internal static double now;
    internal static bool stepping, building;
    internal static bool Live => stepping && !building;
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<Component> components = new();
    internal static readonly List<(Object obj, double due)> destroys = new();
    internal static readonly List<(Animator anim, string method, double due)> clips = new();
    static readonly List<Routine> routines = new();
    static readonly Dictionary<(Type, string, int), MethodInfo> methods = new();
    static readonly Dictionary<Type, List<FieldInfo>> fields = new();

    static bool Due(double t) => now + 1e-5 >= t;
    internal static bool Ok(Component c) => !c.dead && c.go.live && c.go.activeInHierarchy;

    internal static IEnumerable<T> Scene<T>()
    {
        foreach (var c in components.ToArray())
            if (c is T t && !c.dead && !c.go.prefab && c.go.activeInHierarchy) yield return t;
    }

    internal static void Send(MonoBehaviour m, string name, object arg = null)
    {
        int n = arg == null ? 0 : 1;
        var key = (m.GetType(), name, n);
        if (!methods.TryGetValue(key, out var mi))
        {
            for (var t = m.GetType(); mi == null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var c in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (c.Name == name && c.GetParameters().Length == n) { mi = c; break; }
            methods[key] = mi;
        }
        if (mi == null || m.dead) return;
        try { mi.Invoke(m, n == 0 ? null : new[] { arg }); }
        catch (TargetInvocationException x) { Debug.LogError(x.InnerException); }
    }

    // Awake for those never woken, then OnEnable, as Unity does for objects becoming active.
    internal static void Activate(List<MonoBehaviour> list)
    {
        foreach (var m in list)
            if (!m.awoken && Ok(m)) { m.awoken = true; Send(m, "Awake"); }
        foreach (var m in list)
            if (m.awoken && !m.onEnabled && m.enabled && Ok(m)) { m.onEnabled = true; Send(m, "OnEnable"); }
    }

    internal static void Activated(GameObject g, bool on)
    {
        var list = new List<MonoBehaviour>();
        Subtree(g, list);
        // Going inactive sends no OnDisable here, unlike Unity. It only clears onEnabled, so
        // OnEnable is sent again on reactivation, and it stops the scripts' coroutines, as Unity
        // also does.
        if (on) Activate(list);
        else foreach (var m in list) { m.onEnabled = false; StopRoutines(m, null); }
    }

    static void Subtree(GameObject g, List<MonoBehaviour> list)
    {
        foreach (var c in g.comps) if (c is MonoBehaviour m) list.Add(m);
        foreach (var k in g.transform.kids) if (k.gameObject.active) Subtree(k.gameObject, list);
    }

    internal static Coroutine StartRoutine(MonoBehaviour m, IEnumerator e)
    {
        if (m.dead || !m.go.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + m.name + "' is inactive!");
            return null;
        }
        var r = new Routine { owner = m, e = e };
        routines.Add(r);
        Advance(r);
        return new Coroutine();
    }

    static void Advance(Routine r)
    {
        bool more;
        try { more = r.e.MoveNext(); }
        catch (Exception x) { Debug.LogError(x); more = false; }
        if (!more) { r.done = true; return; }
        r.frame = frame;
        // Any yielded value other than WaitForSeconds, including a nested coroutine or enumerator,
        // waits only one frame here; Unity would wait until a yielded coroutine finishes.
        r.until = r.e.Current is WaitForSeconds w ? now + w.seconds : 0;
    }

    internal static void StopRoutines(MonoBehaviour m, IEnumerator e)
    {
        foreach (var r in routines)
            if ((object)r.owner == m && (e == null || r.e == e)) r.done = true;
    }

    internal static void Step(float dt)
    {
        stepping = true;
        try
        {
            if (SceneManager.pending != null) Load();
            var fresh = new List<MonoBehaviour>();
            foreach (var c in components) if (!c.go.live && !c.go.prefab && !c.dead && c is MonoBehaviour m) fresh.Add(m);
            foreach (var g in objects) if (!g.prefab && !g.dead) g.live = true;
            Activate(fresh);

            frame++;
            Time.deltaTime = dt * Time.timeScale;
            now += Time.deltaTime;
            Input.Tick();

            foreach (var m in Behaviours())
                if (!m.started && m.awoken && m.enabled && Ok(m)) { m.started = true; Send(m, "Start"); }
            foreach (var m in Behaviours())
                if (m.started && m.enabled && Ok(m)) Send(m, "Update");
            foreach (var r in routines.ToArray())
                if (!r.done && r.frame < frame && Due(r.until)) { if (Ok(r.owner)) Advance(r); else r.done = true; }
            foreach (var c in clips.ToArray())
            {
                bool alive = !c.anim.dead && c.anim.enabled && Ok(c.anim);
                if (alive && !Due(c.due)) continue;
                clips.Remove(c);
                // A clip event whose method no script has is dropped silently, as SendMessage is
                // here, unlike the no-receiver error Unity logs for an animation event.
                if (alive) c.anim.gameObject.SendMessage(c.method);
            }
            foreach (var m in Behaviours())
                if (m.started && m.enabled && Ok(m)) Send(m, "LateUpdate");
            Physics.Triggers();
            foreach (var d in destroys.ToArray())
                if (Due(d.due)) { destroys.Remove(d); Kill(d.obj); }
            Purge();
        }
        finally { stepping = false; }
    }

    static List<MonoBehaviour> Behaviours()
    {
        var list = new List<MonoBehaviour>();
        foreach (var c in components) if (c is MonoBehaviour m) list.Add(m);
        return list;
    }

    static void Load()
    {
        string name = SceneManager.pending;
        SceneManager.pending = null;
        foreach (var g in objects.ToArray()) if (g.transform.parent == null && !g.keep) Kill(g);
        Purge();
        SceneManager.active = name;
        building = true;
        try { SceneManager.scenes[name](); }
        finally { building = false; }
    }

    /// <summary>
    /// Destroying sends neither OnDisable nor OnDestroy here, unlike Unity, which calls them on the
    /// scripts of each destroyed object; this holds both for Destroy and for objects dropped by a
    /// scene load.
    /// </summary>
    internal static void Kill(Object o)
    {
        if (o.dead) return;
        if (o is GameObject g)
        {
            g.transform.Reparent(null);
            Mark(g);
        }
        else o.dead = true;
    }

    static void Mark(GameObject g)
    {
        g.dead = true;
        foreach (var c in g.comps) c.dead = true;
        foreach (var k in g.transform.kids) Mark(k.gameObject);
    }

    static void Purge()
    {
        objects.RemoveAll(g => g.dead);
        components.RemoveAll(c => c.dead);
        routines.RemoveAll(r => r.done || r.owner.dead);
    }

    internal static void Reset()
    {
        foreach (var g in objects.ToArray()) Kill(g);
        objects.Clear();
        components.Clear();
        destroys.Clear();
        routines.Clear();
        clips.Clear();
        Physics.touching.Clear();
        SceneManager.pending = null;
        SceneManager.active = "";
        stepping = building = false;
        now = 0;
        frame = 0;
        Time.deltaTime = 0;
        Time.timeScale = 1;
        Input.mousePosition = Vector3.zero;
        Input.held = Input.was = Input.down = false;
    }

    // Unity's copy: new components, then only serialized fields, references into the copy remapped.
    internal static Dictionary<Object, Object> Clone(GameObject src, Transform parent, Vector3 position, Quaternion rotation)
    {
        var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
        var made = new List<Component>();
        var root = Copy(src, map, made);
        foreach (var kv in map)
            if (kv.Key is Component c)
                foreach (var f in Serialized(c.GetType())) f.SetValue(kv.Value, Map(f.GetValue(c), map));
        root.nm += "(Clone)";
        root.transform.Reparent(parent);
        root.transform.position = position;
        root.transform.rotation = rotation;
        foreach (var kv in map) if (kv.Value is GameObject g) g.live = !building;
        if (!building)
        {
            var list = new List<MonoBehaviour>();
            foreach (var c in made) if (c is MonoBehaviour m) list.Add(m);
            Activate(list);
        }
        return map;
    }

    static GameObject Copy(GameObject s, Dictionary<Object, Object> map, List<Component> made)
    {
        var g = new GameObject(s.nm, s.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            { tag = s.tag, layer = s.layer, active = s.active };
        map[s] = g;
        map[s.transform] = g.transform;
        foreach (var c in s.comps)
            if (!(c is Transform)) made.Add((Component)(map[c] = g.Attach((Component)Activator.CreateInstance(c.GetType(), true))));
        foreach (var k in s.transform.kids) Copy(k.gameObject, map, made).transform.Reparent(g.transform);
        return g;
    }

    static List<FieldInfo> Serialized(Type type)
    {
        if (fields.TryGetValue(type, out var list)) return list;
        list = new List<FieldInfo>();
        for (var t = type; t != typeof(Object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var ft = f.FieldType;
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))
                    || typeof(Delegate).IsAssignableFrom(ft) || typeof(UnityEvent).IsAssignableFrom(ft)) continue;
                // Like Unity, plain C# objects are serialized only when their class is [Serializable].
                if (ft.IsValueType || ft == typeof(string) || ft.IsArray || typeof(Object).IsAssignableFrom(ft)
                    || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) || ft.Assembly == typeof(Object).Assembly
                    || ft.IsDefined(typeof(SerializableAttribute), false) && !(ft.Namespace ?? "").StartsWith("System"))
                    list.Add(f);
            }
        return fields[type] = list;
    }

    static object Map(object v, Dictionary<Object, Object> map)
    {
        if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
        if (v is Array a && a.Rank == 1)
        {
            var b = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++) b.SetValue(Map(a.GetValue(i), map), i);
            return b;
        }
        if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
        {
            var copy = (IList)Activator.CreateInstance(v.GetType());
            foreach (var x in l) copy.Add(Map(x, map));
            return copy;
        }
        // A [Serializable] plain class instance, alone or inside an array or list, is handed to
        // the copy as the same reference here, whereas Unity gives the copy its own instance.
        return v;
    }
}
