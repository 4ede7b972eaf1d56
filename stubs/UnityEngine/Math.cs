// Stand-in of the Unity engine's math types, written for this project.
using System;

namespace UnityEngine;

public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public float magnitude => MathF.Sqrt(x * x + y * y);
    public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : new(0, 0); } }
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static readonly Vector3 zero = new(0, 0, 0), one = new(1, 1, 1), up = new(0, 1, 0), forward = new(0, 0, 1), right = new(1, 0, 0);
    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => MathF.Sqrt(sqrMagnitude);
    public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override bool Equals(object o) => o is Vector3 v && (x, y, z).Equals((v.x, v.y, v.z));
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        Vector3 d = target - current;
        float m = d.magnitude;
        return m == 0 || m <= maxDistanceDelta ? target : current + d / m * maxDistanceDelta;
    }
    public static float Angle(Vector3 from, Vector3 to)
    {
        float n = MathF.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
        return n < 1e-15f ? 0 : MathF.Acos(Mathf.Clamp(Dot(from, to) / n, -1, 1)) * Mathf.Rad2Deg;
    }
    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new(0, 0, 0, 1);
    // Unity order: Z, then X, then Y.
    public static Quaternion Euler(float x, float y, float z)
    {
        float a = x * Mathf.Deg2Rad / 2, b = y * Mathf.Deg2Rad / 2, c = z * Mathf.Deg2Rad / 2;
        return new Quaternion(0, MathF.Sin(b), 0, MathF.Cos(b)) * new Quaternion(MathF.Sin(a), 0, 0, MathF.Cos(a)) * new Quaternion(0, 0, MathF.Sin(c), MathF.Cos(c));
    }
    public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
    public Vector3 eulerAngles
    {
        get
        {
            double X = x, Y = y, Z = z, W = w, s = 2 / (X * X + Y * Y + Z * Z + W * W);
            double m00 = 1 - s * (Y * Y + Z * Z), m01 = s * (X * Y - W * Z), m02 = s * (X * Z + W * Y), m10 = s * (X * Y + W * Z), m11 = 1 - s * (X * X + Z * Z);
            double m12 = s * (Y * Z - W * X), m20 = s * (X * Z - W * Y), m21 = s * (Y * Z + W * X), m22 = 1 - s * (X * X + Y * Y);
            double cx = Math.Sqrt(m10 * m10 + m11 * m11), ey = Math.Atan2(m02, m22), ez = Math.Atan2(m10, m11), g = m12 < 0 ? 1 : -1;
            // Near the poles (x = +/-90) only y - g*z is well defined: take it from c.
            double c = Math.Atan2(g * m01 - m20, m00 + g * m21), d = Math.IEEERemainder(c - ey + g * ez, 2 * Math.PI);
            if (cx < 1e-5) { ey = c; ez = 0; } else { ey += d / 2; ez -= g * d / 2; }
            return new(Wrap(Math.Atan2(-m12, cx)), Wrap(ey), Wrap(ez));
        }
    }
    static float Wrap(double r) { float d = (float)(r * (180 / Math.PI)) % 360 + 0f; if (d < 0) d += 360; return d >= 360 ? 0 : d; }
    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Vector3 u = new(q.x, q.y, q.z), t = Cross(u, v) * 2;
        return v + t * q.w + Cross(u, t);
    }
    static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
    {
        Vector3 f = forward.normalized;
        // A zero forward returns identity silently here; Unity also logs a message that the look
        // rotation viewing vector is zero.
        if (f == Vector3.zero) return identity;
        // Yaw and pitch aim at forward, then roll brings right onto upwards x forward.
        Quaternion q = Euler(MathF.Atan2(-f.y, MathF.Sqrt(f.x * f.x + f.z * f.z)) * Mathf.Rad2Deg, MathF.Atan2(f.x + 0f, f.z + 0f) * Mathf.Rad2Deg, 0);
        Vector3 r = Inverse(q) * Cross(upwards, f);
        return r.sqrMagnitude < 1e-12f ? q : q * Euler(0, 0, MathF.Atan2(r.y, r.x) * Mathf.Rad2Deg);
    }
    static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
    static Quaternion Mix(Quaternion a, Quaternion b, float sa, float sb)
    {
        Quaternion q = new(a.x * sa + b.x * sb, a.y * sa + b.y * sb, a.z * sa + b.z * sb, a.w * sa + b.w * sb);
        float n = MathF.Sqrt(Dot(q, q));
        return n > 0 ? new(q.x / n, q.y / n, q.z / n, q.w / n) : identity;
    }
    public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
    {
        t = Mathf.Clamp01(t);
        return Mix(a, b, 1 - t, Dot(a, b) < 0 ? -t : t);
    }
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
    {
        t = Mathf.Clamp01(t);
        float d = MathF.Abs(Dot(a, b)), th = MathF.Acos(d), sn = MathF.Sin(th);
        return d > 0.9995f ? Lerp(a, b, t) : Mix(a, b, MathF.Sin((1 - t) * th) / sn, MathF.Sign(Dot(a, b)) * MathF.Sin(t * th) / sn);
    }
    public static Quaternion Inverse(Quaternion q) { float n = Dot(q, q); return new(-q.x / n, -q.y / n, -q.z / n, q.w / n); }
}

public static class Mathf
{
    public const float Infinity = float.PositiveInfinity, Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;
    public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
    public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
    public static float Clamp01(float v) => Clamp(v, 0, 1);
    public static float Round(float f) => MathF.Round(f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float Abs(float f) => MathF.Abs(f);
    public static float Min(float a, float b) => a < b ? a : b;
    public static float Max(float a, float b) => a > b ? a : b;
    public static float MoveTowards(float current, float target, float maxDelta) =>
        Abs(target - current) <= maxDelta ? target : current + (target >= current ? maxDelta : -maxDelta);
    public static float DeltaAngle(float current, float target)
    {
        float t = target - current, d = Clamp(t - MathF.Floor(t / 360) * 360, 0, 360);
        return d > 180 ? d - 360 : d;
    }
    public static float MoveTowardsAngle(float current, float target, float maxDelta)
    {
        float d = DeltaAngle(current, target);
        return -maxDelta < d && d < maxDelta ? target : MoveTowards(current, current + d, maxDelta);
    }
}

public static class Random
{
    /// <summary>
    /// Numbers come from System.Random here, not Unity's own generator, so no sequence matches what
    /// Unity would produce.
    /// </summary>
    static readonly System.Random R = new();
    public static int Range(int min, int max) => max <= min ? min : R.Next(min, max);
    public static float Range(float min, float max) { float t = (float)(R.Next() / (int.MaxValue - 1.0)); return min * (1 - t) + max * t; }
}

public struct Rect
{
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public Color(float r, float g, float b) : this(r, g, b, 1) { }
    public static readonly Color black = new(0, 0, 0), gray = new(.5f, .5f, .5f), white = new(1, 1, 1), green = new(0, 1, 0), blue = new(0, 0, 1),
        yellow = new(1, .92156863f, .015686275f), red = new(1, 0, 0);
    public override bool Equals(object o) => o is Color c && (r, g, b, a).Equals((c.r, c.g, c.b, c.a));
    public override int GetHashCode() => HashCode.Combine(r, g, b, a);
}

public class AnimationCurve
{
    float t0, v0, t1, v1;
    public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) => new() { t0 = timeStart, v0 = valueStart, t1 = timeEnd, v1 = valueEnd };
    public float Evaluate(float time)
    {
        if (time <= t0) return v0;
        if (time >= t1) return v1;
        float s = (time - t0) / (t1 - t0);
        return v0 + (v1 - v0) * s * s * (3 - 2 * s);
    }
}
