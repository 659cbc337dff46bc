// Stand-in for the Unity engine: vectors, rotations and colours. Not the real engine.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 up => new Vector3(0, 1, 0);

        internal float this[int axis] => axis == 0 ? x : axis == 1 ? y : z;
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        /// <summary>
        /// Only an exactly zero length gives zero here, while Unity also returns zero for any
        /// vector shorter than about 1e-5.
        /// </summary>
        public Vector3 normalized => magnitude == 0 ? zero : this * (1 / magnitude);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        // Turns current toward target by at most maxRadiansDelta, and moves its length toward the
        // target's by at most maxMagnitudeDelta.
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            float angle = (float)Math.Acos(Math.Clamp(Dot(current.normalized, target.normalized), -1, 1));
            float length = current.magnitude + Math.Clamp(target.magnitude - current.magnitude, -maxMagnitudeDelta, maxMagnitudeDelta);
            if (angle <= maxRadiansDelta)
                return target.normalized * length;
            var turned = current.normalized * (float)Math.Sin(angle - maxRadiansDelta) + target.normalized * (float)Math.Sin(maxRadiansDelta);
            return turned.normalized * length;
        }

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    // A rotation kept as the rotated forward and up axes.
    public struct Quaternion
    {
        Vector3 forward, up;

        public static Quaternion identity => new Quaternion { forward = Vector3.forward, up = Vector3.up };

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        // A zero forward, or one along upwards, gives the identity.
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            var right = Vector3.Cross(upwards, forward).normalized;
            if (right.magnitude == 0)
                return identity;
            return new Quaternion { forward = forward.normalized, up = Vector3.Cross(forward.normalized, right) };
        }

        public static Vector3 operator *(Quaternion q, Vector3 v) => Vector3.Cross(q.up, q.forward) * v.x + q.up * v.y + q.forward * v.z;
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { forward = a * b.forward, up = a * b.up };

        internal static Quaternion Inverse(Quaternion q)
        {
            var right = Vector3.Cross(q.up, q.forward);
            return new Quaternion { forward = new Vector3(right.z, q.up.z, q.forward.z), up = new Vector3(right.y, q.up.y, q.forward.y) };
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }
}
