// Stand-in for UnityEngine.Vector4: the engine's 4D vector (mesh tangents, sprite borders, quaternion maths).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public Vector4 normalized
        {
            get
            {
                float mag = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
                return mag > 1e-5f ? new Vector4(x / mag, y / mag, z / mag, w / mag) : new Vector4(0f, 0f, 0f, 0f);
            }
        }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w);
    }
}
