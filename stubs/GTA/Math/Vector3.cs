// Plain stand-in for ScriptHookVDotNet's GTA.Math.Vector3: only what the script, the start and the tests call.
namespace GTA.Math
{
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 operator +(Vector3 left, Vector3 right)
        {
            return new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }

        public static Vector3 operator *(Vector3 vector, float scale)
        {
            return new Vector3(vector.X * scale, vector.Y * scale, vector.Z * scale);
        }

        public float DistanceTo(Vector3 other)
        {
            float x = X - other.X, y = Y - other.Y, z = Z - other.Z;
            return (float)System.Math.Sqrt(x * x + y * y + z * z);
        }
    }
}
