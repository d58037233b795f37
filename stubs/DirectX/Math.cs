// Stand-in for Managed DirectX 9 that draws and plays nothing. This file holds the vector and
// matrix math, computed as D3DX does: row vectors (v * M), left-handed view and projection.
using System;

namespace Microsoft.DirectX
{
    /// <summary>
    /// Plain-float vector and matrix math with no device behind it, where Multiply, Invert and the
    /// camera builders all go through the row-major 16-element array shared by ToArray and
    /// FromArray, element i*4+j being row i+1, column j+1.
    /// </summary>
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y) { X = x; Y = y; }
    }

    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator *(Vector3 v, float s) => new Vector3(v.X * s, v.Y * s, v.Z * s);
        public static Vector3 operator *(float s, Vector3 v) => v * s;

        public static Vector3 Add(Vector3 a, Vector3 b) => a + b;
        public static Vector3 Subtract(Vector3 a, Vector3 b) => a - b;
        public static Vector3 Scale(Vector3 v, float s) => v * s;

        // A zero vector stays zero.
        public static Vector3 Normalize(Vector3 v)
        {
            double len = Math.Sqrt((double)v.X * v.X + (double)v.Y * v.Y + (double)v.Z * v.Z);
            return len == 0 ? new Vector3() : new Vector3((float)(v.X / len), (float)(v.Y / len), (float)(v.Z / len));
        }

        // (x, y, z, 1) * m, divided by the resulting w.
        public static Vector3 TransformCoordinate(Vector3 v, Matrix m)
        {
            float x = v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41;
            float y = v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42;
            float z = v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43;
            float w = v.X * m.M14 + v.Y * m.M24 + v.Z * m.M34 + m.M44;
            return new Vector3(x / w, y / w, z / w);
        }

        /// <summary>
        /// Dot and Cross are internal in this stub, while Managed DirectX exposes Vector3.Dot and
        /// Vector3.Cross as public static methods, so other assemblies cannot call them here.
        /// </summary>
        internal static float Dot(Vector3 a, Vector3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        internal static Vector3 Cross(Vector3 a, Vector3 b) =>
            new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    }

    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public static Matrix Identity => new Matrix { M11 = 1, M22 = 1, M33 = 1, M44 = 1 };

        public static Matrix Translation(float x, float y, float z)
        {
            Matrix m = Identity;
            m.M41 = x; m.M42 = y; m.M43 = z;
            return m;
        }

        public static Matrix Translation(Vector3 v) => Translation(v.X, v.Y, v.Z);

        public static Matrix RotationX(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            Matrix m = Identity;
            m.M22 = c; m.M23 = s; m.M32 = -s; m.M33 = c;
            return m;
        }

        public static Matrix RotationY(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            Matrix m = Identity;
            m.M11 = c; m.M13 = -s; m.M31 = s; m.M33 = c;
            return m;
        }

        /// <summary>
        /// Private in this stub, while Managed DirectX makes Matrix.RotationZ public, so outside
        /// code can reach a Z rotation only through RotationYawPitchRoll.
        /// </summary>
        private static Matrix RotationZ(float angle)
        {
            float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
            Matrix m = Identity;
            m.M11 = c; m.M12 = s; m.M21 = -s; m.M22 = c;
            return m;
        }

        // Roll about Z first, then pitch about X, then yaw about Y.
        public static Matrix RotationYawPitchRoll(float yaw, float pitch, float roll) =>
            Multiply(Multiply(RotationZ(roll), RotationX(pitch)), RotationY(yaw));

        public static Matrix LookAtLH(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 z = Vector3.Normalize(cameraTarget - cameraPosition);
            Vector3 x = Vector3.Normalize(Vector3.Cross(cameraUpVector, z));
            Vector3 y = Vector3.Cross(z, x);
            return new Matrix
            {
                M11 = x.X, M12 = y.X, M13 = z.X,
                M21 = x.Y, M22 = y.Y, M23 = z.Y,
                M31 = x.Z, M32 = y.Z, M33 = z.Z,
                M41 = -Vector3.Dot(x, cameraPosition),
                M42 = -Vector3.Dot(y, cameraPosition),
                M43 = -Vector3.Dot(z, cameraPosition),
                M44 = 1
            };
        }

        public static Matrix PerspectiveFovLH(float fieldOfViewY, float aspectRatio, float znearPlane, float zfarPlane)
        {
            float yScale = (float)(1 / Math.Tan(fieldOfViewY / 2));
            return new Matrix
            {
                M11 = yScale / aspectRatio,
                M22 = yScale,
                M33 = zfarPlane / (zfarPlane - znearPlane),
                M34 = 1,
                M43 = -znearPlane * zfarPlane / (zfarPlane - znearPlane)
            };
        }

        public static Matrix Multiply(Matrix left, Matrix right)
        {
            float[] a = left.ToArray(), b = right.ToArray(), r = new float[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        r[i * 4 + j] += a[i * 4 + k] * b[k * 4 + j];
            return FromArray(r);
        }

        // this = this * right
        public void Multiply(Matrix right) { this = Multiply(this, right); }

        // Gauss-Jordan elimination in double precision. A singular matrix gives all NaN.
        public static Matrix Invert(Matrix source)
        {
            float[] s = source.ToArray();
            double[,] a = new double[4, 8];
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++) a[i, j] = s[i * 4 + j];
                a[i, i + 4] = 1;
            }
            float[] r = new float[16];
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int i = c + 1; i < 4; i++)
                    if (Math.Abs(a[i, c]) > Math.Abs(a[p, c])) p = i;
                if (a[p, c] == 0)
                {
                    for (int i = 0; i < 16; i++) r[i] = float.NaN;
                    return FromArray(r);
                }
                for (int j = 0; j < 8; j++) { double t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; }
                double d = a[c, c];
                for (int j = 0; j < 8; j++) a[c, j] /= d;
                for (int i = 0; i < 4; i++)
                {
                    if (i == c) continue;
                    double f = a[i, c];
                    for (int j = 0; j < 8; j++) a[i, j] -= f * a[c, j];
                }
            }
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++) r[i * 4 + j] = (float)a[i, j + 4];
            return FromArray(r);
        }

        private float[] ToArray() => new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };

        private static Matrix FromArray(float[] r) => new Matrix
        {
            M11 = r[0], M12 = r[1], M13 = r[2], M14 = r[3],
            M21 = r[4], M22 = r[5], M23 = r[6], M24 = r[7],
            M31 = r[8], M32 = r[9], M33 = r[10], M34 = r[11],
            M41 = r[12], M42 = r[13], M43 = r[14], M44 = r[15]
        };
    }
}
