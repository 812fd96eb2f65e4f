// Stand-in for ScriptHookVDotNet v3 (GTA V): GTA.Math.Vector3, a position in the world in metres.
using System;

namespace GTA.Math
{
    public struct Vector3
    {
        static readonly Random random = new Random();

        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 Zero => new Vector3(0f, 0f, 0f);
        public static Vector3 UnitY => new Vector3(0f, 1f, 0f);

        public static float Distance(Vector3 a, Vector3 b)
        {
            float dx = a.X - b.X, dy = a.Y - b.Y, dz = a.Z - b.Z;
            return (float)System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        public float DistanceTo(Vector3 position) => Distance(this, position);

        // A point at this distance from here, in a random direction on the ground plane.
        public Vector3 Around(float distance)
        {
            double angle = random.NextDouble() * 2 * System.Math.PI;
            return this + new Vector3((float)System.Math.Cos(angle), (float)System.Math.Sin(angle), 0f) * distance;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        public static Vector3 operator *(Vector3 v, float scale) => new Vector3(v.X * scale, v.Y * scale, v.Z * scale);
    }
}
