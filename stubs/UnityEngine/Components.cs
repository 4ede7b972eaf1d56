// Stand-in for the Unity engine (UnityEngine): built-in components that only hold their state, written for this project; nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Animator : Behaviour
{
    [Serializable] class ClipEvent { public string trigger, method; public float length; }

    [SerializeField] List<ClipEvent> clipEvents = new List<ClipEvent>();
    readonly Dictionary<string, bool> bools = new();
    readonly Dictionary<string, int> ints = new();

    public void SetTrigger(string name)
    {
        bools[name] = true;
        // Unlike Unity, where a trigger resets once a transition consumes it, the trigger here
        // stays set in the bools table, so GetBool(name) then returns true.
        foreach (var e in clipEvents) if (e.trigger == name) Engine.clips.Add((this, e.method, Engine.now + e.length));
    }

    public void SetBool(string name, bool value) => bools[name] = value;
    public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
    public void SetInteger(string name, int value) => ints[name] = value;
    public int GetInteger(string name) => ints.TryGetValue(name, out var v) ? v : 0;

    // Host only: the clip that SetTrigger(trigger) starts calls methodName on this object clipLength seconds later.
    public void AddClipEvent(string trigger, string methodName, float clipLength) =>
        clipEvents.Add(new ClipEvent { trigger = trigger, method = methodName, length = clipLength });
}

public class AudioSource : Behaviour
{
    public float pitch = 1;
    bool playing;
    public bool isPlaying => playing && enabled;
    public void Play() => playing = enabled;
    public void Stop() => playing = false;
}

public class ParticleSystem : Component
{
    [SerializeField] float sizeX = 1, sizeZ = 1;
    public bool isPlaying { get; private set; }
    public void Play() => isPlaying = true;
    public void Stop() => isPlaying = false;
    /// <summary>
    /// IsAlive becomes false as soon as Stop is called here, whereas Unity keeps it true while
    /// already emitted particles are still alive.
    /// </summary>
    public bool IsAlive(bool withChildren) => isPlaying;
    public MainModule main => new MainModule(this);

    public struct MainModule
    {
        readonly ParticleSystem ps;
        internal MainModule(ParticleSystem ps) { this.ps = ps; }
        public MinMaxCurve startSizeX { get => ps.sizeX; set => ps.sizeX = value.constant; }
        public MinMaxCurve startSizeZ { get => ps.sizeZ; set => ps.sizeZ = value.constant; }
    }

    public struct MinMaxCurve
    {
        public float constant;
        public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { constant = constant };
    }
}

public class Light : Behaviour
{
    public float range = 10;
    public float intensity = 1;
}

public class Camera : Behaviour
{
    public static Camera main
    {
        get
        {
            foreach (var c in Engine.Scene<Camera>()) if (c.enabled && c.tag == "MainCamera") return c;
            return null;
        }
    }
}

public class Renderer : Component
{
    public bool enabled = true;
    Material mat;
    public Material material => mat ??= new Material();
}

public class MeshRenderer : Renderer { }

public class Material : Object
{
    readonly Dictionary<string, Vector3> vectors = new();
    public void SetVector(string name, Vector3 value) => vectors[name] = value;
}

public class Canvas : Behaviour
{
    public float scaleFactor = 1;
}
