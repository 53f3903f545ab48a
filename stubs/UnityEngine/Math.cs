// Stand-in for the game engine's value types and transforms (namespace UnityEngine): vectors,
// rotations, colours, bounds, Mathf, Random and Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine {

public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero { get { return new Vector2(0, 0); } }
}

public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
    public static Vector3 one { get { return new Vector3(1, 1, 1); } }
    public static Vector3 right { get { return new Vector3(1, 0, 0); } }
    public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

    public float magnitude { get { return (float) Math.Sqrt(x * x + y * y + z * z); } }
    public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
    public static Vector3 operator /(Vector3 a, float f) { return new Vector3(a.x / f, a.y / f, a.z / f); }
    public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
    public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
    public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
    public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
}

public struct Quaternion {
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

    public static Quaternion AngleAxis(float angle, Vector3 axis) {
        Vector3 n = axis.normalized;
        float h = angle * Mathf.Deg2Rad / 2, s = (float) Math.Sin(h);
        return new Quaternion(n.x * s, n.y * s, n.z * s, (float) Math.Cos(h));
    }

    public static Quaternion Euler(float x, float y, float z) {
        return AngleAxis(y, new Vector3(0, 1, 0)) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    }

    public static Quaternion FromToRotation(Vector3 from, Vector3 to) {
        Vector3 a = from.normalized, b = to.normalized, axis = Vector3.Cross(a, b);
        if(b.magnitude == 0) return identity;
        float angle = (float) Math.Atan2(axis.magnitude, Vector3.Dot(a, b)) * Mathf.Rad2Deg;
        // For opposite vectors this stub always turns 180 degrees about the z axis, where Unity
        // turns about an axis perpendicular to them, so the two agree only when z is such an axis.
        return axis.magnitude > 1e-6f ? AngleAxis(angle, axis) : (angle > 90 ? AngleAxis(180, Vector3.forward) : identity);
    }

    public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

    public static Quaternion operator *(Quaternion a, Quaternion b) {
        return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                              a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                              a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                              a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v) {
        Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
        return new Vector3(r.x, r.y, r.z);
    }
}

public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public Color(float r, float g, float b) : this(r, g, b, 1) {}
    public static Color white { get { return new Color(1, 1, 1); } }
}

public struct Bounds {
    public Vector3 center, size;
    public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
}

public static class Mathf {
    public const float Deg2Rad = (float) Math.PI / 180, Rad2Deg = 180 / (float) Math.PI;
    public static float Abs(float f) { return Math.Abs(f); }
    public static int Min(int a, int b) { return Math.Min(a, b); }
    public static float Clamp(float v, float min, float max) { return Math.Max(min, Math.Min(max, v)); }
}

public static class Random {
    internal static System.Random source = new System.Random();
    public static int Range(int min, int max) { return min < max ? source.Next(min, max) : min; }
    public static float Range(float min, float max) { return min + (float) (source.Next() / (double) (int.MaxValue - 1)) * (max - min); }
}

//---------------------------------------------------------------

public class Transform : Component {
    internal List<Transform> children = new List<Transform>();
    Transform _parent;
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;

    Vector3 lossyScale { get { return _parent ? Vector3.Scale(_parent.lossyScale, localScale) : localScale; } }

    public Transform parent {
        get { return _parent; }
        set {
            Vector3 p = position;
            Quaternion r = rotation;
            if(_parent) _parent.children.Remove(this);
            _parent = value;
            if(value) value.children.Add(this);
            position = p;
            rotation = r;
        }
    }

    public Vector3 position {
        // Unlike Unity, which maps through each ancestor's full scale and rotation matrix, this
        // scales localPosition by the product of all ancestor scales along the parent's axes, so a
        // child under rotated ancestors with uneven scale lands elsewhere.
        get { return _parent ? _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition) : localPosition; }
        set {
            if(!_parent) { localPosition = value; return; }
            Vector3 s = _parent.lossyScale, l = Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
            localPosition = new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
        }
    }

    public Quaternion rotation {
        get { return _parent ? _parent.rotation * localRotation : localRotation; }
        set { localRotation = _parent ? Quaternion.Inverse(_parent.rotation) * value : value; }
    }

    public Vector3 right {
        get { return rotation * Vector3.right; }
        set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
    }

    public int childCount { get { return children.Count; } }
    public Transform GetChild(int index) { return children[index]; }

    public void Translate(float x, float y, float z) { position = position + rotation * new Vector3(x, y, z); }
    public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
}
}
