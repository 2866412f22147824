using System;
using OpenGL4NET;

namespace LORRARO {
    public partial class MainWindow {
        /// <summary>
        /// Finds the quaternion corresponding to the given matrix.
        /// </summary>
        /// <param name="m">The matrix to find the quaternion of.</param>
        /// <returns>The quaternion corresponding to <paramref name="m"/>.</returns>
        /// <remarks>The orthonormality of the matrix is not checked, only the left upper 3x3 part is used.</remarks>
        public static Vector4f MatrixToQuaternion(Matrixf m) {
            Vector4f ret = new Vector4f();
            float trace = m.m11 + m.m22 + m.m33;

            // The branch is chosen by the largest of the trace and the diagonal entries, which
            // keeps s away from zero. The 3x3 part must be a pure rotation for a unit result.
            if (trace > 0.0f) {
                float s = (float)Math.Sqrt(trace + 1.0f) * 2.0f;
                ret.w = 0.25f * s;
                ret.x = (m.m32 - m.m23) / s;
                ret.y = (m.m13 - m.m31) / s;
                ret.z = (m.m21 - m.m12) / s;
            } else if ((m.m11 > m.m22) && (m.m11 > m.m33)) {
                float s = (float)Math.Sqrt(1.0f + m.m11 - m.m22 - m.m33) * 2.0f;
                ret.w = (m.m32 - m.m23) / s;
                ret.x = 0.25f * s;
                ret.y = (m.m12 + m.m21) / s;
                ret.z = (m.m13 + m.m31) / s;
            } else if (m.m22 > m.m33) {
                float s = (float)Math.Sqrt(1.0f + m.m22 - m.m11 - m.m33) * 2.0f;
                ret.w = (m.m13 - m.m31) / s;
                ret.x = (m.m12 + m.m21) / s;
                ret.y = 0.25f * s;
                ret.z = (m.m23 + m.m32) / s;
            } else {
                float s = (float)Math.Sqrt(1.0f + m.m33 - m.m11 - m.m22) * 2.0f;
                ret.w = (m.m21 - m.m12) / s;
                ret.x = (m.m13 + m.m31) / s;
                ret.y = (m.m23 + m.m32) / s;
                ret.z = 0.25f * s;
            }

            return ret;
        }

        /// <summary>
        /// Converts a quaternion to the corresponding matrix.
        /// </summary>
        /// <param name="q">The quaternion to convert.</param>
        /// <returns>The matrix corresponding to the given quaternion.</returns>
        public static Matrixf QuaternionToMatrix(Vector4f q) {
            // Assumes a unit quaternion; otherwise the 3x3 part is not a pure rotation.
            Matrixf ret = new Matrixf();

            ret.m11 = 1 - 2 * q.y * q.y - 2 * q.z * q.z;
            ret.m12 = 2 * q.x * q.y - 2 * q.z * q.w;
            ret.m13 = 2 * q.x * q.z + 2 * q.y * q.w;
            ret.m21 = 2 * q.x * q.y + 2 * q.z * q.w;
            ret.m22 = 1 - 2 * q.x * q.x - 2 * q.z * q.z;
            ret.m23 = 2 * q.y * q.z - 2 * q.x * q.w;
            ret.m31 = 2 * q.x * q.z - 2 * q.y * q.w;
            ret.m32 = 2 * q.y * q.z + 2 * q.x * q.w;
            ret.m33 = 1 - 2 * q.x * q.x - 2 * q.y * q.y;
            ret.m44 = 1.0f;

            return ret;
        }

        /// <summary>
        /// Performs spherical linear interpolation between quaternions.
        /// </summary>
        /// <param name="qa">The first quaternion.</param>
        /// <param name="qb">The second quaternion.</param>
        /// <param name="t">The interpolation parameter.</param>
        /// <returns>The interpolated quaternion.</returns>
        public Vector4f Slerp(Vector4f qa, Vector4f qb, float t) {
            // t = 0 returns qa and t = 1 returns qb (or -qb, the same rotation), with the angle
            // in between shared in proportion to t.
            Vector4f ret = new Vector4f();
            // Calculate angle between them.
            double cosHalfTheta = qa.w * qb.w + qa.x * qb.x + qa.y * qb.y + qa.z * qb.z;
            // qb and -qb are the same rotation; take the one nearer qa, so the shorter way is taken.
            if (cosHalfTheta < 0) {
                qb = new Vector4f(-qb.x, -qb.y, -qb.z, -qb.w);
                cosHalfTheta = -cosHalfTheta;
            }
            // if qa = qb or qa = -qb then theta = 0 and we can return qa
            if (Math.Abs(cosHalfTheta) >= 1.0) {
                ret.w = qa.w;
                ret.x = qa.x;
                ret.y = qa.y;
                ret.z = qa.z;
                return ret;
            }
            // Calculate temporary values.
            float halfTheta = (float)Math.Acos(cosHalfTheta);
            float sinHalfTheta = (float)Math.Sqrt(1.0f - cosHalfTheta * cosHalfTheta);
            // if theta is nearly 0 the ratios below divide by almost zero; the average is close enough
            if (Math.Abs(sinHalfTheta) < 0.001) {
                ret.w = (qa.w * 0.5f + qb.w * 0.5f);
                ret.x = (qa.x * 0.5f + qb.x * 0.5f);
                ret.y = (qa.y * 0.5f + qb.y * 0.5f);
                ret.z = (qa.z * 0.5f + qb.z * 0.5f);
                return ret;
            }
            // Example: halfTheta = 90° and t = 0.5 give ratioA = ratioB = sin 45° / sin 90° ≈
            // 0.707.
            float ratioA = (float)Math.Sin((1.0f - t) * halfTheta) / sinHalfTheta;
            float ratioB = (float)Math.Sin(t * halfTheta) / sinHalfTheta;
            //calculate Quaternion.
            ret.w = (qa.w * ratioA + qb.w * ratioB);
            ret.x = (qa.x * ratioA + qb.x * ratioB);
            ret.y = (qa.y * ratioA + qb.y * ratioB);
            ret.z = (qa.z * ratioA + qb.z * ratioB);
            return ret;
        }
    }
}
