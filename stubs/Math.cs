// Stand-in for Unity's math types, with only the members that the game's scripts and the host use.
using System;
using System.Globalization;

namespace UnityEngine {
    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public float magnitude { get { return (float)Math.Sqrt(this.x * this.x + this.y * this.y); } }
        public Vector2 normalized { get { float m = this.magnitude; return m > 1e-5f ? this / m : zero; } }

        public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator *(float d, Vector2 a) { return a * d; }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        public override string ToString() { return this.ToString("F2"); }
        public string ToString(string format) {
            return "(" + this.x.ToString(format, CultureInfo.InvariantCulture) + ", " + this.y.ToString(format, CultureInfo.InvariantCulture) + ")";
        }
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public float magnitude { get { return (float)Math.Sqrt(Dot(this, this)); } }
        public Vector3 normalized { get { float m = this.magnitude; return m > 1e-5f ? this / m : zero; } }

        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        public static Vector3 Cross(Vector3 a, Vector3 b) {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        public override string ToString() { return this.ToString("F2"); }
        public string ToString(string format) {
            return "(" + this.x.ToString(format, CultureInfo.InvariantCulture) + ", " + this.y.ToString(format, CultureInfo.InvariantCulture)
                + ", " + this.z.ToString(format, CultureInfo.InvariantCulture) + ")";
        }
    }

    public struct Quaternion {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion operator *(Quaternion a, Quaternion b) {
            return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }
        public static Vector3 operator *(Quaternion q, Vector3 v) {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2 * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }
        public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        public static Quaternion AngleAxis(float angle, Vector3 axis) {
            axis = axis.normalized;
            float half = angle * Mathf.Deg2Rad / 2, s = (float)Math.Sin(half);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }
        /// <summary>Turns z degrees about z, then x about x, then y about y.</summary>
        public static Quaternion Euler(Vector3 euler) {
            return AngleAxis(euler.y, Vector3.up) * AngleAxis(euler.x, Vector3.right) * AngleAxis(euler.z, Vector3.forward);
        }
        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection) {
            Vector3 axis = Vector3.Cross(fromDirection, toDirection);
            if (axis.magnitude < 1e-6f) {
                axis = Vector3.Cross(fromDirection, Vector3.up);
            }
            if (axis.magnitude < 1e-6f) {
                axis = Vector3.Cross(fromDirection, Vector3.right);
            }
            float cos = Vector3.Dot(fromDirection.normalized, toDirection.normalized);
            return AngleAxis((float)Math.Acos(Math.Clamp(cos, -1, 1)) * Mathf.Rad2Deg, axis);
        }

        public Vector3 eulerAngles {
            get {
                float ex = (float)Math.Asin(Math.Clamp(2 * (this.w * this.x - this.y * this.z), -1, 1));
                float ey = (float)Math.Atan2(2 * (this.w * this.y + this.x * this.z), 1 - 2 * (this.x * this.x + this.y * this.y));
                float ez = (float)Math.Atan2(2 * (this.w * this.z + this.x * this.y), 1 - 2 * (this.x * this.x + this.z * this.z));
                return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
            }
        }
        private static float Degrees(float radians) { return (radians * Mathf.Rad2Deg + 360) % 360; }
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color green { get { return new Color(0, 1, 0); } }
        public static Color white { get { return new Color(1, 1, 1); } }
        /// <summary>
        /// Writes each channel with the default float format of the current culture, so green reads
        /// RGBA(0, 1, 0, 1); Unity writes three decimals, as RGBA(0.000, 1.000, 0.000, 1.000).
        /// </summary>
        public override string ToString() { return "RGBA(" + this.r + ", " + this.g + ", " + this.b + ", " + this.a + ")"; }
    }

    public static class Mathf {
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = (float)(Math.PI / 180);
        public const float Rad2Deg = (float)(180 / Math.PI);
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
    }

    public static class Random {
        private static readonly System.Random random = new System.Random();
        /// <summary>max is exclusive.</summary>
        public static int Range(int min, int max) { return random.Next(min, max); }
    }

    public struct Ray {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return this.origin + this.direction * distance; }
    }

    public struct Plane {
        public Vector3 normal;
        public float distance;

        public Plane(Vector3 inNormal, Vector3 inPoint) {
            this.normal = inNormal.normalized;
            this.distance = -Vector3.Dot(this.normal, inPoint);
        }

        /// <summary>False, with enter 0, for a ray along the plane; enter is negative behind the origin.</summary>
        public bool Raycast(Ray ray, out float enter) {
            float along = Vector3.Dot(ray.direction, this.normal);
            if (Math.Abs(along) < 1e-6f) {
                enter = 0;
                return false;
            }
            enter = (-Vector3.Dot(ray.origin, this.normal) - this.distance) / along;
            return enter > 0;
        }
    }
}
