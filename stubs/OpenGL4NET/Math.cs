// Replacement for the OpenGL4NET binding library: the vector and matrix types and enums that
// this program calls.
using System;

namespace OpenGL4NET
{
    public enum TextureUnit { Texture0 = 0x84C0, Texture1 = 0x84C1, Texture2 = 0x84C2, Texture3 = 0x84C3 }

    public enum TextureTarget { Texture2D = 0x0DE1, TextureCubeMap = 0x8513 }

    public struct Vector2f
    {
        public float x, y;

        public Vector2f(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3f
    {
        public float x, y, z;

        public Vector3f(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static readonly Vector3f Zero = new Vector3f(0, 0, 0);

        public float Length { get { return (float)Math.Sqrt(LengthSquared()); } }

        public float LengthSquared() { return x * x + y * y + z * z; }

        public static Vector3f operator +(Vector3f a, Vector3f b) { return new Vector3f(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3f operator -(Vector3f a, Vector3f b) { return new Vector3f(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3f operator *(Vector3f a, float s) { return new Vector3f(a.x * s, a.y * s, a.z * s); }
    }

    public struct Vector4f
    {
        public float x, y, z, w;

        public Vector4f(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    /// <summary>
    /// 4x4 matrix stored m11..m44 in memory order and uploaded as it is, so each row mN1..mN4
    /// here is column N of the matrix GL sees (translation in m41, m42, m43). a.Mult(ref b)
    /// makes a = a * b for column vectors, as glMultMatrix does.
    /// </summary>
    public struct Matrixf
    {
        public float m11, m12, m13, m14, m21, m22, m23, m24, m31, m32, m33, m34, m41, m42, m43, m44;

        float this[int column, int row]
        {
            get { unsafe { fixed (float* m = &m11) return m[column * 4 + row]; } }
            set { unsafe { fixed (float* m = &m11) m[column * 4 + row] = value; } }
        }

        public static Matrixf Identity
        {
            get { return new Matrixf { m11 = 1, m22 = 1, m33 = 1, m44 = 1 }; }
        }

        public static Matrixf Translation(float x, float y, float z)
        {
            Matrixf m = Identity;
            m.m41 = x; m.m42 = y; m.m43 = z;
            return m;
        }

        public static Matrixf Scaling(float x, float y, float z)
        {
            return new Matrixf { m11 = x, m22 = y, m33 = z, m44 = 1 };
        }

        public static Matrixf Perspective(float fovy, float aspect, float near, float far)
        {
            float f = 1f / (float)Math.Tan(fovy * Math.PI / 360.0);
            return new Matrixf { m11 = f / aspect, m22 = f, m33 = (far + near) / (near - far), m34 = -1, m43 = 2 * far * near / (near - far) };
        }

        public static Matrixf LookAt(ref Vector3f eye, ref Vector3f target, ref Vector3f up)
        {
            Vector3f f = Normalize(target - eye);
            Vector3f s = Normalize(Cross(f, up));
            Vector3f u = Cross(s, f);
            return new Matrixf {
                m11 = s.x, m21 = s.y, m31 = s.z,
                m12 = u.x, m22 = u.y, m32 = u.z,
                m13 = -f.x, m23 = -f.y, m33 = -f.z,
                m41 = -Dot(s, eye), m42 = -Dot(u, eye), m43 = Dot(f, eye), m44 = 1 };
        }

        /// <summary>Rotation by z, then y, then x degrees applied last to first: Rz * Ry * Rx.</summary>
        public static Matrixf RotationZYX(float x, float y, float z)
        {
            Matrixf m = Identity;
            m.Rotate(z, 0, 0, 1);
            m.Rotate(y, 0, 1, 0);
            m.Rotate(x, 1, 0, 0);
            return m;
        }

        public void SetIdentity() { this = Identity; }

        public void Mult(ref Matrixf b)
        {
            Matrixf r = new Matrixf();
            for (int c = 0; c < 4; c++)
                for (int row = 0; row < 4; row++)
                {
                    float sum = 0;
                    for (int k = 0; k < 4; k++)
                        sum += this[k, row] * b[c, k];
                    r[c, row] = sum;
                }
            this = r;
        }

        public void Translate(float x, float y, float z)
        {
            Matrixf t = Translation(x, y, z);
            Mult(ref t);
        }

        /// <summary>Rotates by angle degrees about the axis (x, y, z), as glRotate does.</summary>
        public void Rotate(float angle, float x, float y, float z)
        {
            Vector3f a = Normalize(new Vector3f(x, y, z));
            float c = (float)Math.Cos(angle * Math.PI / 180.0), s = (float)Math.Sin(angle * Math.PI / 180.0), t = 1 - c;
            Matrixf r = new Matrixf {
                m11 = t * a.x * a.x + c, m12 = t * a.x * a.y + s * a.z, m13 = t * a.x * a.z - s * a.y,
                m21 = t * a.x * a.y - s * a.z, m22 = t * a.y * a.y + c, m23 = t * a.y * a.z + s * a.x,
                m31 = t * a.x * a.z + s * a.y, m32 = t * a.y * a.z - s * a.x, m33 = t * a.z * a.z + c,
                m44 = 1 };
            Mult(ref r);
        }

        public void Transpose()
        {
            Matrixf r = new Matrixf();
            for (int c = 0; c < 4; c++)
                for (int row = 0; row < 4; row++)
                    r[row, c] = this[c, row];
            this = r;
        }

        /// <summary>Inverts by Gauss-Jordan elimination; throws on a singular matrix.</summary>
        public void Invert()
        {
            float[,] a = new float[4, 8];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                    a[i, j] = this[i, j];
                a[i, 4 + i] = 1;
            }
            for (int i = 0; i < 4; i++)
            {
                int p = i;
                for (int k = i + 1; k < 4; k++)
                    if (Math.Abs(a[k, i]) > Math.Abs(a[p, i])) p = k;
                if (Math.Abs(a[p, i]) < 1e-12f)
                    throw new InvalidOperationException("Matrix is singular.");
                for (int j = 0; j < 8; j++) { float tmp = a[i, j]; a[i, j] = a[p, j]; a[p, j] = tmp; }
                float d = a[i, i];
                for (int j = 0; j < 8; j++) a[i, j] /= d;
                for (int k = 0; k < 4; k++)
                {
                    if (k == i) continue;
                    float f = a[k, i];
                    for (int j = 0; j < 8; j++) a[k, j] -= f * a[i, j];
                }
            }
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    this[i, j] = a[i, 4 + j];
        }

        /// <summary>Transforms a point (w = 1) by the upper 3x4 part, without a perspective divide.</summary>
        public Vector3f TransformPos(Vector3f p)
        {
            return new Vector3f(m11 * p.x + m21 * p.y + m31 * p.z + m41,
                                m12 * p.x + m22 * p.y + m32 * p.z + m42,
                                m13 * p.x + m23 * p.y + m33 * p.z + m43);
        }

        static float Dot(Vector3f a, Vector3f b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        static Vector3f Cross(Vector3f a, Vector3f b) { return new Vector3f(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
        static Vector3f Normalize(Vector3f v) { return v * (1f / v.Length); }
    }
}
