// Stand-in for UnityEngine's math types (Unity is not served by any registry): vectors, rotations,
// colours, matrices, Mathf, the seeded Random, LayerMask and AnimationCurve.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Value types and static helpers that imitate Unity's vector, quaternion, colour, matrix,
    /// Mathf, Random, LayerMask and AnimationCurve APIs, computing directly on their own fields.
    /// Mathf.SmoothDampAngle reads Time.deltaTime, and both Random.Range overloads draw from one
    /// shared generator.
    /// </summary>
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public float magnitude => Mathf.Sqrt(x * x + y * y);
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 ClampMagnitude(Vector2 v, float max) => v.magnitude > max ? new Vector2(v.x / v.magnitude * max, v.y / v.magnitude * max) : v;
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => Mathf.Sqrt(sqrMagnitude);
        public Vector3 normalized { get { var m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public void Normalize() => this = normalized;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public static float Angle(Vector3 a, Vector3 b)
        {
            var d = Mathf.Sqrt(a.sqrMagnitude * b.sqrMagnitude);
            return d < 1e-15f ? 0 : (float)Math.Acos(Mathf.Clamp(Dot(a, b) / d, -1, 1)) * Mathf.Rad2Deg;
        }
        public static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));
        public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2}, {w:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = 2f * Cross(u, v);
            return v + q.w * t + Cross(u, t);
        }

        static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        /// <summary>Unity's order: z, then x, then y.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            Quaternion Axis(Vector3 a, float deg) { var h = deg * Mathf.Deg2Rad / 2; var s = (float)Math.Sin(h); return new Quaternion(a.x * s, a.y * s, a.z * s, (float)Math.Cos(h)); }
            return Axis(Vector3.up, y) * Axis(Vector3.right, x) * Axis(Vector3.forward, z);
        }

        public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

        public Vector3 eulerAngles
        {
            get
            {
                float Deg(double r) => Mathf.Repeat((float)(r * Mathf.Rad2Deg), 360);
                return new Vector3(
                    Deg(Math.Asin(Mathf.Clamp(2 * (w * x - y * z), -1, 1))),
                    Deg(Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
                    Deg(Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
            }
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
        public static Color black => new Color(0, 0, 0);
        public override string ToString() => $"RGBA({r:F2}, {g:F2}, {b:F2}, {a:F2})";
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    /// <summary>Column-major, as Unity's: entry i is row i % 4 of column i / 4.</summary>
    public struct Matrix4x4
    {
        [System.Runtime.CompilerServices.InlineArray(16)]
        struct Entries { float _e; }

        Entries _m;

        public float this[int i] { get => _m[i]; set => _m[i] = value; }
        public float this[int row, int column] { get => _m[row + column * 4]; set => _m[row + column * 4] = value; }

        public static Matrix4x4 identity { get { var m = new Matrix4x4(); for (int i = 0; i < 4; i++) m[i, i] = 1; return m; } }

        public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
        {
            var f = 1 / (float)Math.Tan(fov * Mathf.Deg2Rad / 2);
            var m = new Matrix4x4();
            m[0, 0] = f / aspect;
            m[1, 1] = f;
            m[2, 2] = (zFar + zNear) / (zNear - zFar);
            m[2, 3] = 2 * zFar * zNear / (zNear - zFar);
            m[3, 2] = -1;
            return m;
        }

        public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
        {
            var m = identity;
            m[0, 0] = 2 / (right - left);
            m[1, 1] = 2 / (top - bottom);
            m[2, 2] = -2 / (zFar - zNear);
            m[0, 3] = -(right + left) / (right - left);
            m[1, 3] = -(top + bottom) / (top - bottom);
            m[2, 3] = -(zFar + zNear) / (zFar - zNear);
            return m;
        }
    }

    public static class Mathf
    {
        public const float Rad2Deg = 57.29578f;
        public const float Deg2Rad = 0.017453292f;
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Exp(float f) => (float)Math.Exp(f);
        public static float Log(float f, float p) => (float)Math.Log(f, p);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0, 1);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Repeat(float t, float length) => Clamp(t - (float)Math.Floor(t / length) * length, 0, length);
        public static float MoveTowards(float current, float target, float maxDelta) =>
            Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;

        public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime)
        {
            var delta = Repeat(target - current, 360);
            if (delta > 180) delta -= 360;
            return SmoothDamp(current, current + delta, ref currentVelocity, smoothTime, Time.deltaTime);
        }

        /// <summary>A critically damped spring, approximated by a polynomial in omega * dt.</summary>
        static float SmoothDamp(float current, float target, ref float velocity, float smoothTime, float dt)
        {
            smoothTime = Max(0.0001f, smoothTime);
            var omega = 2 / smoothTime;
            var x = omega * dt;
            var exp = 1 / (1 + x + 0.48f * x * x + 0.235f * x * x * x);
            var change = current - target;
            var temp = (velocity + omega * change) * dt;
            velocity = (velocity - omega * temp) * exp;
            var output = target + (change + temp) * exp;
            if (target - current > 0 == output > target)
            {
                output = target;
                velocity = 0;
            }
            return output;
        }
    }

    /// <summary>Seeded, so the same input gives the same run.</summary>
    public static class Random
    {
        /// <summary>
        /// Seeded with 0, so every run draws the same sequence, unlike Unity, which starts its
        /// generator from a seed the system picks. Replacing Generator reseeds it.
        /// </summary>
        internal static System.Random Generator = new System.Random(0);
        public static int Range(int min, int max) => max <= min ? min : Generator.Next(min, max);
        /// <summary>
        /// NextDouble stays below 1, so this never returns max, unlike Unity's float Range, whose
        /// upper bound is inclusive.
        /// </summary>
        public static float Range(float min, float max) => min + (float)Generator.NextDouble() * (max - min);
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    /// <summary>Linear between its keys, constant beyond them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        readonly List<(float time, float value)> _keys = new List<(float, float)>();

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            var c = new AnimationCurve();
            c._keys.Add((timeStart, value));
            c._keys.Add((timeEnd, value));
            return c;
        }

        public float Evaluate(float time)
        {
            if (time <= _keys[0].time) return _keys[0].value;
            for (int i = 1; i < _keys.Count; i++)
            {
                if (time <= _keys[i].time)
                    return Mathf.Lerp(_keys[i - 1].value, _keys[i].value, (time - _keys[i - 1].time) / (_keys[i].time - _keys[i - 1].time));
            }
            return _keys[_keys.Count - 1].value;
        }
    }
}
