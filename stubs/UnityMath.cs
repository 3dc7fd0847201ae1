// Stands in for Unity here: the vector, quaternion, matrix and ray types that the scripts call,
// doing the real math through System.Numerics.
using System;
using Num = System.Numerics;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);

        public static float SqrMagnitude(Vector2 vector) => vector.x * vector.x + vector.y * vector.y;

        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero    => new Vector3(0f, 0f, 0f);
        public static Vector3 one     => new Vector3(1f, 1f, 1f);
        public static Vector3 up      => new Vector3(0f, 1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);

        public float   sqrMagnitude => Dot(this, this);
        public float   magnitude    => MathF.Sqrt(sqrMagnitude);
        /// <summary>
        /// A vector too short to have a direction gives zero, as in Unity.
        /// </summary>
        public Vector3 normalized   => magnitude > 1e-5f ? this * (1f / magnitude) : zero;

        public static float SqrMagnitude(Vector3 vector) => vector.sqrMagnitude;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        /// <summary>
        /// Only vector-times-float is defined here; Unity also has float-times-vector and division
        /// by a float.
        /// </summary>
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        internal Num.Vector3 ToNumerics() => new Num.Vector3(x, y, z);
        internal static Vector3 From(Num.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        internal Num.Quaternion value;

        public static Quaternion identity => new Quaternion { value = Num.Quaternion.Identity };

        /// <summary>
        /// The rotation whose forward (z) is the given direction and whose up leans to world up.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            var f = forward.normalized;
            if (f.sqrMagnitude == 0f)
            {
                return identity;
            }
            var right = Vector3.Cross(Vector3.up, f).normalized;
            if (right.sqrMagnitude == 0f)
            {
                // Straight up or down: any right will do, so take world x.
                right = new Vector3(1f, 0f, 0f);
            }
            var up = Vector3.Cross(f, right);
            var basis = new Num.Matrix4x4(right.x, right.y, right.z, 0f,
                                          up.x,    up.y,    up.z,    0f,
                                          f.x,     f.y,     f.z,     0f,
                                          0f,      0f,      0f,      1f);
            return new Quaternion { value = Num.Quaternion.CreateFromRotationMatrix(basis) };
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point) => Vector3.From(Num.Vector3.Transform(point.ToNumerics(), rotation.value));
    }

    public struct Matrix4x4
    {
        internal Num.Matrix4x4 value;

        public Vector3 MultiplyPoint3x4(Vector3 point) => Vector3.From(Num.Vector3.Transform(point.ToNumerics(), value));
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin    = origin;
            this.direction = direction.normalized;
        }
    }
}
