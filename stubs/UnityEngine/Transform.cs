// Stand-in for the Unity engine (UnityEngine): transform hierarchy, written for this project; nothing is drawn.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public enum Space { World, Self }

public class Transform : Component, IEnumerable
{
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;
    internal Transform par;
    internal readonly List<Transform> kids = new List<Transform>();

    public Transform parent => par;
    public int childCount => kids.Count;
    public Transform GetChild(int index) => kids[index];
    public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();

    Vector3 LossyScale => par == null ? localScale : Vector3.Scale(par.LossyScale, localScale);
    static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

    public Vector3 position
    {
        get => par == null ? localPosition : par.position + par.rotation * Vector3.Scale(par.LossyScale, localPosition);
        set => localPosition = par == null ? value : Div(Quaternion.Inverse(par.rotation) * (value - par.position), par.LossyScale);
    }

    public Quaternion rotation
    {
        get => par == null ? localRotation : par.rotation * localRotation;
        set => localRotation = par == null ? value : Quaternion.Inverse(par.rotation) * value;
    }

    public Vector3 forward => rotation * Vector3.forward;

    public void SetParent(Transform parent)
    {
        Vector3 pos = position, scale = LossyScale;
        Quaternion rot = rotation;
        Reparent(parent);
        position = pos;
        rotation = rot;
        localScale = par == null ? scale : Div(scale, par.LossyScale);
    }

    internal void Reparent(Transform p)
    {
        par?.kids.Remove(this);
        par = p;
        p?.kids.Add(this);
    }

    public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
    public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.Self ? rotation * translation : translation;

    public void LookAt(Transform target) => LookAt(target.position);
    public void LookAt(Vector3 worldPosition)
    {
        var d = worldPosition - position;
        if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, Vector3.up);
    }
}

public class RectTransform : Transform
{
    public Vector2 sizeDelta;
    /// <summary>
    /// Here the anchored position is just the local position, and rect is sizeDelta centred on the
    /// origin; in Unity both also depend on the anchors and the pivot.
    /// </summary>
    public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
}
