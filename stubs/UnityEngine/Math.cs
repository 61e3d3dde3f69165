// Stand-in for the Unity engine's maths, not Unity itself: Unity's conventions (left-handed, Y up,
// Euler degrees applied Z, then X, then Y), with System.Numerics doing the quaternion work.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float X, float Y, float Z)
        {
            x = X;
            y = Y;
            z = Z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public static Vector3 operator +(Vector3 A, Vector3 B) => new Vector3(A.x + B.x, A.y + B.y, A.z + B.z);
        public static Vector3 operator -(Vector3 A, Vector3 B) => new Vector3(A.x - B.x, A.y - B.y, A.z - B.z);
        public static Vector3 operator -(Vector3 A) => new Vector3(-A.x, -A.y, -A.z);
        public static Vector3 operator *(Vector3 A, float F) => new Vector3(A.x * F, A.y * F, A.z * F);
        public static Vector3 operator /(Vector3 A, float F) => new Vector3(A.x / F, A.y / F, A.z / F);
        public static float Distance(Vector3 A, Vector3 B) => (A - B).magnitude;
        public static Vector3 Lerp(Vector3 A, Vector3 B, float T) => A + (B - A) * Mathf.Clamp(T, 0, 1);
    }

    public struct Quaternion
    {
        private N.Quaternion Value;

        private Quaternion(N.Quaternion Value)
        {
            this.Value = Value;
        }

        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

        public static Quaternion Euler(float X, float Y, float Z) => new Quaternion(Axis(Vector3.up, Y) * Axis(Vector3.right, X) * Axis(Vector3.forward, Z));
        public static Quaternion Euler(Vector3 Angles) => Euler(Angles.x, Angles.y, Angles.z);
        private static N.Quaternion Axis(Vector3 A, float Degrees) => N.Quaternion.CreateFromAxisAngle(new N.Vector3(A.x, A.y, A.z), Degrees * Mathf.Deg2Rad);

        public static Quaternion Inverse(Quaternion Q) => new Quaternion(N.Quaternion.Inverse(Q.Value));
        public static Quaternion Lerp(Quaternion A, Quaternion B, float T) => new Quaternion(N.Quaternion.Lerp(A.Value, B.Value, Mathf.Clamp(T, 0, 1)));

        // Turns forward onto Direction with Y up: yaw from +Z toward +X, pitch positive downward.
        public static Quaternion LookRotation(Vector3 Direction) =>
            Euler(Mathf.Atan2(-Direction.y, MathF.Sqrt(Direction.x * Direction.x + Direction.z * Direction.z)) * Mathf.Rad2Deg, Mathf.Atan2(Direction.x, Direction.z) * Mathf.Rad2Deg, 0);

        public static Quaternion operator *(Quaternion A, Quaternion B) => new Quaternion(A.Value * B.Value);

        public static Vector3 operator *(Quaternion Q, Vector3 V)
        {
            N.Vector3 R = N.Vector3.Transform(new N.Vector3(V.x, V.y, V.z), Q.Value);
            return new Vector3(R.X, R.Y, R.Z);
        }

        public Vector3 eulerAngles
        {
            get
            {
                Vector3 F = this * Vector3.forward, U = this * Vector3.up, R = this * Vector3.right;
                return new Vector3(Degrees(MathF.Asin(Mathf.Clamp(-F.y, -1, 1))), Degrees(Mathf.Atan2(F.x, F.z)), Degrees(Mathf.Atan2(R.y, U.y)));
            }
        }

        private static float Degrees(float Radians) => Mathf.Repeat(Radians * Mathf.Rad2Deg, 360);
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        internal const float Deg2Rad = PI / 180, Rad2Deg = 180 / PI;

        public static float Atan2(float Y, float X) => MathF.Atan2(Y, X);
        /// <summary>
        /// Math.Clamp throws when Min is above Max; Unity's Mathf.Clamp does not throw.
        /// </summary>
        public static float Clamp(float Value, float Min, float Max) => Math.Clamp(Value, Min, Max);
        public static float Lerp(float A, float B, float T) => A + (B - A) * Clamp(T, 0, 1);
        /// <summary>
        /// Unity's Repeat also clamps its result to the range 0 to Length; this stub does not.
        /// </summary>
        internal static float Repeat(float T, float Length) => T - MathF.Floor(T / Length) * Length;

        // Takes the short way round: from 350 toward 10 it passes through 0.
        public static float LerpAngle(float A, float B, float T)
        {
            float Delta = Repeat(B - A, 360);
            return Lerp(A, A + (Delta > 180 ? Delta - 360 : Delta), T);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
    }
}
