// Stand-in for the Unity engine (UnityEngine): colliders, trigger messages and overlap queries, written for this project; nothing is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
}

public class Rigidbody : Component { }

public class Collider : Component
{
    public bool enabled = true;
    public bool isTrigger;

    // The shape as an axis-aligned box [min, max] grown by a radius.
    internal virtual (Vector3 min, Vector3 max, float r) Shape() => (transform.position, transform.position, 0);
}

public class BoxCollider : Collider
{
    public Vector3 center;
    public Vector3 size = Vector3.one;

    /// <summary>
    /// The box ignores the transform's rotation and scale, unlike Unity, whose box collider turns
    /// and scales with its transform.
    /// </summary>
    internal override (Vector3 min, Vector3 max, float r) Shape()
    {
        var c = transform.position + center;
        return (c - size / 2, c + size / 2, 0);
    }
}

public class CapsuleCollider : Collider
{
    public Vector3 center;
    public float radius = 0.5f;
    public float height = 2;

    /// <summary>
    /// The capsule always stands along world Y and ignores scale, unlike Unity, whose capsule
    /// follows its direction setting, rotation and scale.
    /// </summary>
    internal override (Vector3 min, Vector3 max, float r) Shape()
    {
        var c = transform.position + center;
        float h = Mathf.Max(0, height / 2 - radius);
        return (new Vector3(c.x, c.y - h, c.z), new Vector3(c.x, c.y + h, c.z), radius);
    }
}

public static class Physics
{
    internal static Dictionary<long, (Collider a, Collider b)> touching = new();

    static float Gap2(float amin, float amax, float bmin, float bmax)
    {
        float g = Mathf.Max(0, Mathf.Max(amin - bmax, bmin - amax));
        return g * g;
    }

    static bool Overlap((Vector3 min, Vector3 max, float r) a, (Vector3 min, Vector3 max, float r) b) =>
        Gap2(a.min.x, a.max.x, b.min.x, b.max.x) + Gap2(a.min.y, a.max.y, b.min.y, b.max.y) + Gap2(a.min.z, a.max.z, b.min.z, b.max.z)
        <= (a.r + b.r) * (a.r + b.r);

    static List<Collider> Colliders()
    {
        var list = new List<Collider>();
        foreach (var c in Engine.Scene<Collider>()) if (c.enabled) list.Add(c);
        return list;
    }

    public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius)
    {
        // Only point0's x and z are used, so the query is always a vertical capsule, and there is
        // no layer mask; Unity's OverlapCapsule spans the segment between both points in any
        // direction and can filter by layer.
        var q = (new Vector3(point0.x, Mathf.Min(point0.y, point1.y), point0.z), new Vector3(point0.x, Mathf.Max(point0.y, point1.y), point0.z), radius);
        return Colliders().FindAll(c => Overlap(c.Shape(), q)).ToArray();
    }

    public static bool CheckSphere(Vector3 position, float radius, int layerMask) =>
        Colliders().Exists(c => (layerMask & 1 << c.gameObject.layer) != 0 && Overlap(c.Shape(), (position, position, radius)));

    // Unity's rule: one of the pair is a trigger and one has a Rigidbody, not both on the same one.
    internal static void Triggers()
    {
        var cols = Colliders();
        var bodies = cols.ConvertAll(c => c.GetComponentInParent<Rigidbody>());
        var valid = new HashSet<int>();
        var now = new Dictionary<long, (Collider a, Collider b)>();
        for (int i = 0; i < cols.Count; i++)
        {
            valid.Add(cols[i].id);
            for (int j = i + 1; j < cols.Count; j++)
            {
                Collider a = cols[i], b = cols[j];
                Rigidbody ra = bodies[i], rb = bodies[j];
                if (!a.isTrigger && !b.isTrigger || (object)ra == null && (object)rb == null || (object)ra == rb) continue;
                if (Overlap(a.Shape(), b.Shape())) now[(long)Math.Min(a.id, b.id) << 32 | (uint)Math.Max(a.id, b.id)] = (a, b);
            }
        }
        var before = touching;
        touching = now;
        foreach (var p in before)
            if (!now.ContainsKey(p.Key) && valid.Contains(p.Value.a.id) && valid.Contains(p.Value.b.id)) Tell(p.Value, "OnTriggerExit");
        foreach (var p in now)
            if (!before.ContainsKey(p.Key)) Tell(p.Value, "OnTriggerEnter");
    }

    static void Tell((Collider a, Collider b) p, string message)
    {
        Send(p.a, message, p.b);
        Send(p.b, message, p.a);
    }

    static void Send(Collider to, string message, Collider other)
    {
        if (!to.dead && to.gameObject.activeInHierarchy)
            foreach (var c in to.gameObject.comps.ToArray()) if (c is MonoBehaviour m) Engine.Send(m, message, other);
    }
}
