// Stand-in for UnityEngine's math types (no engine here): vectors, quaternion, colours, rect, bounds, Mathf, Random.
using System;
using System.Globalization;
using SN = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0f, 0f);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);

        public override bool Equals(object other) => other is Vector2 v && x == v.x && y == v.y;
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2);
        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        public float sqrMagnitude => x * x + y * y + z * z;
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => Normalize(this);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 Normalize(Vector3 v)
        {
            float m = v.magnitude;
            return m > 1e-5f ? v / m : zero;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

        public override bool Equals(object other) => other is Vector3 v && x == v.x && y == v.y && z == v.z;
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        static SN.Quaternion ToSN(Quaternion q) => new SN.Quaternion(q.x, q.y, q.z, q.w);
        static Quaternion FromSN(SN.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);

        // Degrees; Unity order: about z, then x, then y (q = qY * qX * qZ), which is CreateFromYawPitchRoll's order.
        public static Quaternion Euler(float x, float y, float z) =>
            FromSN(SN.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));
        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public Vector3 eulerAngles
        {
            get
            {
                // Inverse of R = Ry * Rx * Rz, read from the rotation matrix of the normalised quaternion.
                double qx = x, qy = y, qz = z, qw = w;
                double n = Math.Sqrt(qx * qx + qy * qy + qz * qz + qw * qw);
                if (n == 0) return Vector3.zero;
                qx /= n; qy /= n; qz /= n; qw /= n;
                double m00 = 1 - 2 * (qy * qy + qz * qz), m01 = 2 * (qx * qy - qw * qz), m02 = 2 * (qx * qz + qw * qy);
                double m10 = 2 * (qx * qy + qw * qz), m11 = 1 - 2 * (qx * qx + qz * qz), m12 = 2 * (qy * qz - qw * qx);
                double m20 = 2 * (qx * qz - qw * qy), m21 = 2 * (qy * qz + qw * qx), m22 = 1 - 2 * (qx * qx + qy * qy);
                double cosX = Math.Sqrt(m10 * m10 + m11 * m11); // row 1 = (cos x sin z, cos x cos z, -sin x)
                double ex = Math.Atan2(-m12, cosX);
                // Gimbal lock (x = ±90°): y and z turn about the same axis; give it all to y (z = 0).
                double ey = cosX > 1e-6 ? Math.Atan2(m02, m22) : Math.Atan2(-m20, m00);
                // z from row 0 of Ry^T * R = (cos z, -sin z, 0): well conditioned, absorbs any error in y.
                double cy = Math.Cos(ey), sy = Math.Sin(ey);
                double ez = Math.Atan2(-(cy * m01 - sy * m21), cy * m00 - sy * m20);
                return new Vector3(Wrap360(ex), Wrap360(ey), Wrap360(ez));
            }
            set { this = Euler(value); }
        }

        static float Wrap360(double rad)
        {
            double d = rad * (180.0 / Math.PI) % 360.0;
            if (d < 0) d += 360.0;
            float f = (float)d;
            return f >= 360f || f == 0f ? 0f : f; // also turns -0 into 0
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            if (n == Vector3.zero) return identity;
            return FromSN(SN.Quaternion.CreateFromAxisAngle(new SN.Vector3(n.x, n.y, n.z), angle * Mathf.Deg2Rad));
        }

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static float Angle(Quaternion a, Quaternion b)
        {
            float dot = Math.Min(Math.Abs(Dot(a, b)), 1f);
            return dot > 1f - 1e-6f ? 0f : (float)(Math.Acos(dot) * 2.0 * (180.0 / Math.PI));
        }

        public static Quaternion Inverse(Quaternion q) => FromSN(SN.Quaternion.Inverse(ToSN(q)));

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) =>
            FromSN(SN.Quaternion.Slerp(ToSN(a), ToSN(b), Mathf.Clamp01(t)));

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = Angle(from, to);
            if (angle == 0f) return to;
            // System.Numerics' Slerp does not clamp t, so this is the unclamped slerp.
            return FromSN(SN.Quaternion.Slerp(ToSN(from), ToSN(to), Math.Min(1f, maxDegreesDelta / angle)));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => FromSN(ToSN(a) * ToSN(b));

        // v' = q v q*; with Unity's component values this gives its left-handed results directly.
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            SN.Vector3 r = SN.Vector3.Transform(new SN.Vector3(v.x, v.y, v.z), ToSN(q));
            return new Vector3(r.X, r.Y, r.Z);
        }

        public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 1f - 1e-6f;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

        public override bool Equals(object other) =>
            other is Quaternion q && x == q.x && y == q.y && z == q.z && w == q.w;
        public override int GetHashCode() =>
            x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);
        public static Color cyan => new Color(0f, 1f, 1f, 1f);
        public static Color magenta => new Color(1f, 0f, 1f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1f);

        public static bool operator ==(Color a, Color b)
        {
            float dr = a.r - b.r, dg = a.g - b.g, db = a.b - b.b, da = a.a - b.a;
            return dr * dr + dg * dg + db * db + da * da < 1e-10f;
        }
        public static bool operator !=(Color a, Color b) => !(a == b);

        public override bool Equals(object other) =>
            other is Color c && r == c.r && g == c.g && b == c.b && a == c.a;
        public override int GetHashCode() =>
            r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);
        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    // No ==/!= here on purpose: Color32 == Color must resolve through the conversion to Color's operator.
    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color32 Lerp(Color32 a, Color32 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color32((byte)(a.r + (b.r - a.r) * t), (byte)(a.g + (b.g - a.g) * t),
                               (byte)(a.b + (b.b - a.b) * t), (byte)(a.a + (b.a - a.a) * t));
        }

        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        public static implicit operator Color32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        static byte ToByte(float f) => (byte)Math.Round(Mathf.Clamp01(f) * 255f);

        public override bool Equals(object other) =>
            other is Color32 c && r == c.r && g == c.g && b == c.b && a == c.a;
        public override int GetHashCode() => r | (g << 8) | (b << 16) | (a << 24);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})", r, g, b, a);
    }

    public struct Rect
    {
        float m_X, m_Y, m_Width, m_Height;

        public Rect(float x, float y, float width, float height) { m_X = x; m_Y = y; m_Width = width; m_Height = height; }

        public float width { get => m_Width; set => m_Width = value; }
        public float height { get => m_Height; set => m_Height = value; }

        /// <summary>
        /// This stub swaps the edges when width is negative, so xMin is always the smaller one; in
        /// Unity xMin is x itself and xMax is x + width, so Contains there is false for a rect with
        /// negative width or height, while here it tests the swapped area.
        /// </summary>
        public float xMin => Math.Min(m_X, m_X + m_Width);
        public float yMin => Math.Min(m_Y, m_Y + m_Height);
        public float xMax => Math.Max(m_X, m_X + m_Width);
        public float yMax => Math.Max(m_Y, m_Y + m_Height);

        public bool Contains(Vector2 point) =>
            point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
    }

    public struct Bounds
    {
        Vector3 m_Center, m_Extents;

        public Bounds(Vector3 center, Vector3 size) { m_Center = center; m_Extents = size * 0.5f; }

        public Vector3 size { get => m_Extents * 2f; set => m_Extents = value * 0.5f; }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI * 2f / 360f;
        public const float Rad2Deg = 1f / Deg2Rad;

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static int Max(int a, int b) => a > b ? a : b;

        public static int CeilToInt(float f) => (int)Math.Ceiling(f);

        public static float Clamp01(float value) => value < 0f ? 0f : value > 1f ? 1f : value;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Random
    {
        static System.Random s_Rng = new System.Random(0); // fixed seed: deterministic runs

        public static void InitState(int seed) { s_Rng = new System.Random(seed); }

        // Inclusive of both 0 and 1: an integer in [0, 2^24] over 2^24.
        public static float value => (float)(s_Rng.Next(0, 16777217) / 16777216.0);

        public static int Range(int min, int max) => max <= min ? min : s_Rng.Next(min, max);
        public static float Range(float min, float max) => min + (max - min) * value;
    }
}
