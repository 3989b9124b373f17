// Plain stand-in of Unity's UnityEngine.Matrix4x4 (column vectors, mRC = row R column C), for running the game's scripts without Unity.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Matrix4x4
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        float[] ToArray() => new[] { m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33 };

        static Matrix4x4 FromArray(float[] a) => new Matrix4x4
        {
            m00 = a[0], m10 = a[1], m20 = a[2], m30 = a[3], m01 = a[4], m11 = a[5], m21 = a[6], m31 = a[7],
            m02 = a[8], m12 = a[9], m22 = a[10], m32 = a[11], m03 = a[12], m13 = a[13], m23 = a[14], m33 = a[15],
        };

        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1, m11 = 1, m22 = 1, m33 = 1 };

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Vector3 r = q * new Vector3(s.x, 0, 0), u = q * new Vector3(0, s.y, 0), f = q * new Vector3(0, 0, s.z);
            return new Matrix4x4
            {
                m00 = r.x, m10 = r.y, m20 = r.z, m01 = u.x, m11 = u.y, m21 = u.z,
                m02 = f.x, m12 = f.y, m22 = f.z, m03 = pos.x, m13 = pos.y, m23 = pos.z, m33 = 1,
            };
        }

        public Matrix4x4 inverse => Inverse(this);

        // Gauss-Jordan elimination with partial pivoting; a singular matrix gives zero, as Unity.
        public static Matrix4x4 Inverse(Matrix4x4 m)
        {
            float[] a = m.ToArray(), b = identity.ToArray();
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int r = c + 1; r < 4; r++) if (Math.Abs(a[r + c * 4]) > Math.Abs(a[p + c * 4])) p = r;
                if (Math.Abs(a[p + c * 4]) < 1e-12f) return new Matrix4x4();
                for (int k = 0; k < 4; k++)
                {
                    float t = a[c + k * 4]; a[c + k * 4] = a[p + k * 4]; a[p + k * 4] = t;
                    t = b[c + k * 4]; b[c + k * 4] = b[p + k * 4]; b[p + k * 4] = t;
                }
                float d = a[c + c * 4];
                for (int k = 0; k < 4; k++) { a[c + k * 4] /= d; b[c + k * 4] /= d; }
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    float f = a[r + c * 4];
                    for (int k = 0; k < 4; k++) { a[r + k * 4] -= f * a[c + k * 4]; b[r + k * 4] -= f * b[c + k * 4]; }
                }
            }
            return FromArray(b);
        }

        public Vector3 MultiplyPoint(Vector3 v)
        {
            Vector3 p = MultiplyPoint3x4(v);
            float w = m30 * v.x + m31 * v.y + m32 * v.z + m33;
            return w == 0 ? p : p / w;
        }

        public Vector3 MultiplyPoint3x4(Vector3 v) => MultiplyVector(v) + new Vector3(m03, m13, m23);

        public Vector3 MultiplyVector(Vector3 v) => new Vector3(
            m00 * v.x + m01 * v.y + m02 * v.z,
            m10 * v.x + m11 * v.y + m12 * v.z,
            m20 * v.x + m21 * v.y + m22 * v.z);

        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            float[] a = lhs.ToArray(), b = rhs.ToArray(), c = new float[16];
            for (int r = 0; r < 4; r++)
                for (int k = 0; k < 4; k++)
                    for (int i = 0; i < 4; i++) c[r + k * 4] += a[r + i * 4] * b[i + k * 4];
            return FromArray(c);
        }
    }
}
