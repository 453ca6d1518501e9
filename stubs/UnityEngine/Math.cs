// Stand-in for UnityEngine (Unity's engine API): Vector2, Vector3, Quaternion, Mathf, Color and Random.
using System;

namespace UnityEngine;

/// <summary>
/// Float versions of Unity's vector, quaternion, color and random helpers: quaternions rotate
/// vectors by the cross-product form and invert by negating x, y and z, which is a true inverse
/// only for unit quaternions, and Random draws from one shared System.Random.
/// </summary>
public struct Vector2
{
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
}

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 back => new Vector3(0, 0, -1);
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        var d = target - current;
        var m = d.magnitude;
        return m <= maxDistanceDelta || m == 0 ? target : current + d / m * maxDistanceDelta;
    }

    internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var u = new Vector3(q.x, q.y, q.z);
        var t = 2 * Vector3.Cross(u, v);
        return v + q.w * t + Vector3.Cross(u, t);
    }

    internal static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    internal static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        double h = angle * Math.PI / 360;
        var a = axis / axis.magnitude * (float)Math.Sin(h);
        return new Quaternion(a.x, a.y, a.z, (float)Math.Cos(h));
    }

    // Unity's order: z around Z, then x around X, then y around Y.
    public static Quaternion Euler(Vector3 euler) =>
        AngleAxis(euler.y, Vector3.up) * AngleAxis(euler.x, new Vector3(1, 0, 0)) * AngleAxis(euler.z, new Vector3(0, 0, 1));

    // World up; the direction must not be zero.
    internal static Quaternion LookRotation(Vector3 f) =>
        Euler(new Vector3(-Deg(Math.Asin(f.y / f.magnitude)), Deg(Math.Atan2(f.x, f.z)), 0));

    static float Deg(double rad) => (float)(rad * 180 / Math.PI);
    static float Wrap(double rad) { var d = Deg(rad) % 360; return d < 0 ? d + 360 : d; }

    public Vector3 eulerAngles
    {
        get
        {
            double sx = 2 * (w * x - y * z);
            if (Math.Abs(sx) > 0.99999)
                return new Vector3(Wrap(Math.Sign(sx) * Math.PI / 2), Wrap(Math.Atan2(2 * (w * y - x * z), 1 - 2 * (y * y + z * z))), 0);
            return new Vector3(Wrap(Math.Asin(sx)), Wrap(Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
                Wrap(Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
        }
    }
}

public static class Mathf
{
    public static float Clamp01(float value) => value < 0 ? 0 : value > 1 ? 1 : value;
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float Abs(float f) => Math.Abs(f);
    public static float Sign(float f) => f >= 0 ? 1 : -1;
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new Color(1, 1, 1);
    public static Color red => new Color(1, 0, 0);
}

public static class Random
{
    static System.Random rng = new System.Random();
    public static int Range(int min, int max) => rng.Next(min, max);
    /// <summary>
    /// Stays below max here, since NextDouble is under 1, while Unity's float Range can also return
    /// max.
    /// </summary>
    public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
    /// <summary>
    /// Also stays under 1 here, while Unity's value can reach 1.
    /// </summary>
    public static float value => (float)rng.NextDouble();
}
