// Stand-in for the THREE (three.js C# port) library: vectors, quaternion, Euler angles, 4x4 matrix,
// colour and MathUtils, with the members the project calls. The maths is real (three.js conventions:
// column-major matrix elements, right-handed, Euler order XYZ).
using System;

namespace THREE
{
    public class Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x = 0, float y = 0)
        {
            X = x;
            Y = y;
        }

        public Vector2 Set(float x, float y)
        {
            X = x;
            Y = y;
            return this;
        }
    }

    public class Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x = 0, float y = 0, float z = 0)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 Zero()
        {
            return new Vector3();
        }

        public Vector3 Set(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
            return this;
        }

        public Vector3 Clone()
        {
            return new Vector3(X, Y, Z);
        }

        public Vector3 Copy(Vector3 v)
        {
            return Set(v.X, v.Y, v.Z);
        }

        public Vector3 Add(Vector3 v)
        {
            return Set(X + v.X, Y + v.Y, Z + v.Z);
        }

        public Vector3 Sub(Vector3 v)
        {
            return Set(X - v.X, Y - v.Y, Z - v.Z);
        }

        public Vector3 AddVectors(Vector3 a, Vector3 b)
        {
            return Set(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public Vector3 SubVectors(Vector3 a, Vector3 b)
        {
            return Set(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public Vector3 AddScaledVector(Vector3 v, float s)
        {
            return Set(X + v.X * s, Y + v.Y * s, Z + v.Z * s);
        }

        public Vector3 MultiplyScalar(float s)
        {
            return Set(X * s, Y * s, Z * s);
        }

        public Vector3 DivideScalar(float s)
        {
            return MultiplyScalar(1 / s);
        }

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public Vector3 Normalize()
        {
            float l = Length();
            return l == 0 ? this : DivideScalar(l);
        }

        public float DistanceTo(Vector3 v)
        {
            float dx = X - v.X, dy = Y - v.Y, dz = Z - v.Z;
            return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        public float Dot(Vector3 v)
        {
            return X * v.X + Y * v.Y + Z * v.Z;
        }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.Dot(b);
        }

        public Vector3 Cross(Vector3 v)
        {
            return CrossVectors(this, v);
        }

        public Vector3 CrossVectors(Vector3 a, Vector3 b)
        {
            return Set(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        public float AngleTo(Vector3 v)
        {
            float denominator = (float)Math.Sqrt((X * X + Y * Y + Z * Z) * (v.X * v.X + v.Y * v.Y + v.Z * v.Z));
            if (denominator == 0)
                throw new Exception("THREE.Vector3: AngleTo() can't handle zero length vectors.");
            return (float)Math.Acos(Math.Max(-1, Math.Min(1, Dot(v) / denominator)));
        }

        public bool Equals(Vector3 v)
        {
            return v.X == X && v.Y == Y && v.Z == Z;
        }

        public Vector3 ApplyQuaternion(Quaternion q)
        {
            float x = X, y = Y, z = Z;
            float qx = q.X, qy = q.Y, qz = q.Z, qw = q.W;
            float ix = qw * x + qy * z - qz * y;
            float iy = qw * y + qz * x - qx * z;
            float iz = qw * z + qx * y - qy * x;
            float iw = -qx * x - qy * y - qz * z;
            return Set(ix * qw + iw * -qx + iy * -qz - iz * -qy,
                       iy * qw + iw * -qy + iz * -qx - ix * -qz,
                       iz * qw + iw * -qz + ix * -qy - iy * -qx);
        }

        public Vector3 ApplyMatrix4(Matrix4 m)
        {
            float x = X, y = Y, z = Z;
            float[] e = m.Elements;
            float w = 1 / (e[3] * x + e[7] * y + e[11] * z + e[15]);
            return Set((e[0] * x + e[4] * y + e[8] * z + e[12]) * w,
                       (e[1] * x + e[5] * y + e[9] * z + e[13]) * w,
                       (e[2] * x + e[6] * y + e[10] * z + e[14]) * w);
        }

        // direction only: upper 3x3 of m, normalized
        internal Vector3 TransformDirection(Matrix4 m)
        {
            float x = X, y = Y, z = Z;
            float[] e = m.Elements;
            return Set(e[0] * x + e[4] * y + e[8] * z, e[1] * x + e[5] * y + e[9] * z, e[2] * x + e[6] * y + e[10] * z).Normalize();
        }

        // world -> normalized device coordinates (-1..1)
        public Vector3 Project(Camera camera)
        {
            // Updates the camera's world matrix before using it and inverts MatrixWorld again on
            // every call, unlike three.js, whose project uses the camera's matrices as they stand
            // and calls no update.
            camera.UpdateMatrixWorld();
            return ApplyMatrix4(new Matrix4().Invert(camera.MatrixWorld)).ApplyMatrix4(camera.ProjectionMatrix);
        }

        internal Vector3 Unproject(Camera camera)
        {
            // Also updates the camera's world matrix first, which three.js's unproject does not
            // do.
            camera.UpdateMatrixWorld();
            return ApplyMatrix4(new Matrix4().Invert(camera.ProjectionMatrix)).ApplyMatrix4(camera.MatrixWorld);
        }

        internal Vector3 SetFromMatrixPosition(Matrix4 m)
        {
            return Set(m.Elements[12], m.Elements[13], m.Elements[14]);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3 operator +(Vector3 a, float s)
        {
            return new Vector3(a.X + s, a.Y + s, a.Z + s);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static Vector3 operator *(Vector3 a, float s)
        {
            return new Vector3(a.X * s, a.Y * s, a.Z * s);
        }

        public static Vector3 operator /(Vector3 a, float s)
        {
            return new Vector3(a.X / s, a.Y / s, a.Z / s);
        }

        public override string ToString()
        {
            return "(" + X + ", " + Y + ", " + Z + ")";
        }
    }

    public class Quaternion
    {
        public float X { get; set; }
        public float Y { get; set; }
        public float Z { get; set; }
        public float W { get; set; }

        public Quaternion(float x = 0, float y = 0, float z = 0, float w = 1)
        {
            Set(x, y, z, w);
        }

        public static Quaternion Identity()
        {
            return new Quaternion();
        }

        internal Quaternion Set(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
            return this;
        }

        public Quaternion Clone()
        {
            return new Quaternion(X, Y, Z, W);
        }

        public Quaternion Copy(Quaternion q)
        {
            return Set(q.X, q.Y, q.Z, q.W);
        }

        internal Quaternion Normalize()
        {
            float l = (float)Math.Sqrt(X * X + Y * Y + Z * Z + W * W);
            return l == 0 ? Set(0, 0, 0, 1) : Set(X / l, Y / l, Z / l, W / l);
        }

        // axis must be normalized
        public Quaternion SetFromAxisAngle(Vector3 axis, float angle)
        {
            float s = (float)Math.Sin(angle / 2);
            return Set(axis.X * s, axis.Y * s, axis.Z * s, (float)Math.Cos(angle / 2));
        }

        /// <summary>
        /// euler.Order is never read here, so an Euler given any other order is still converted as
        /// XYZ, whereas three.js picks the formula by the Euler's order.
        /// </summary>
        internal Quaternion SetFromEuler(Euler euler)
        {
            // order XYZ
            double c1 = Math.Cos(euler.X / 2), c2 = Math.Cos(euler.Y / 2), c3 = Math.Cos(euler.Z / 2);
            double s1 = Math.Sin(euler.X / 2), s2 = Math.Sin(euler.Y / 2), s3 = Math.Sin(euler.Z / 2);
            return Set((float)(s1 * c2 * c3 + c1 * s2 * s3), (float)(c1 * s2 * c3 - s1 * c2 * s3),
                       (float)(c1 * c2 * s3 + s1 * s2 * c3), (float)(c1 * c2 * c3 - s1 * s2 * s3));
        }

        // upper 3x3 of m must be a pure (unscaled) rotation
        public Quaternion SetFromRotationMatrix(Matrix4 m)
        {
            float[] te = m.Elements;
            float m11 = te[0], m12 = te[4], m13 = te[8];
            float m21 = te[1], m22 = te[5], m23 = te[9];
            float m31 = te[2], m32 = te[6], m33 = te[10];
            float trace = m11 + m22 + m33;
            if (trace > 0)
            {
                float s = 0.5f / (float)Math.Sqrt(trace + 1.0f);
                return Set((m32 - m23) * s, (m13 - m31) * s, (m21 - m12) * s, 0.25f / s);
            }
            if (m11 > m22 && m11 > m33)
            {
                float s = 2.0f * (float)Math.Sqrt(1.0f + m11 - m22 - m33);
                return Set(0.25f * s, (m12 + m21) / s, (m13 + m31) / s, (m32 - m23) / s);
            }
            if (m22 > m33)
            {
                float s = 2.0f * (float)Math.Sqrt(1.0f + m22 - m11 - m33);
                return Set((m12 + m21) / s, 0.25f * s, (m23 + m32) / s, (m13 - m31) / s);
            }
            float s3 = 2.0f * (float)Math.Sqrt(1.0f + m33 - m11 - m22);
            return Set((m13 + m31) / s3, (m23 + m32) / s3, 0.25f * s3, (m21 - m12) / s3);
        }

        // vFrom and vTo must be normalized
        public Quaternion SetFromUnitVectors(Vector3 vFrom, Vector3 vTo)
        {
            float r = vFrom.Dot(vTo) + 1;
            if (r < 1e-6f)
            {
                // opposite vectors: any perpendicular axis
                if (Math.Abs(vFrom.X) > Math.Abs(vFrom.Z))
                    Set(-vFrom.Y, vFrom.X, 0, 0);
                else
                    Set(0, -vFrom.Z, vFrom.Y, 0);
            }
            else
            {
                Set(vFrom.Y * vTo.Z - vFrom.Z * vTo.Y, vFrom.Z * vTo.X - vFrom.X * vTo.Z, vFrom.X * vTo.Y - vFrom.Y * vTo.X, r);
            }
            return Normalize();
        }

        public Quaternion Multiply(Quaternion q)
        {
            return MultiplyQuaternions(this, q);
        }

        internal Quaternion MultiplyQuaternions(Quaternion a, Quaternion b)
        {
            float qax = a.X, qay = a.Y, qaz = a.Z, qaw = a.W;
            float qbx = b.X, qby = b.Y, qbz = b.Z, qbw = b.W;
            return Set(qax * qbw + qaw * qbx + qay * qbz - qaz * qby,
                       qay * qbw + qaw * qby + qaz * qbx - qax * qbz,
                       qaz * qbw + qaw * qbz + qax * qby - qay * qbx,
                       qaw * qbw - qax * qbx - qay * qby - qaz * qbz);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion().MultiplyQuaternions(a, b);
        }
    }

    public enum RotationOrder
    {
        XYZ, YZX, ZXY, XZY, YXZ, ZYX
    }

    // Euler angles, order XYZ. An Euler that belongs to an Object3D (its Rotation) stays in step with
    // the object's Quaternion: it reads its angles from it and writes them back on every change.
    public class Euler
    {
        private float _x, _y, _z;
        internal Object3D Owner;

        /// <summary>
        /// Order is stored but nothing in this class reads it: Sync and Changed always convert as
        /// XYZ, so setting another order has no effect, unlike three.js, where the order changes
        /// how the angles map to the quaternion.
        /// </summary>
        public RotationOrder Order = RotationOrder.XYZ;

        public Euler(float x = 0, float y = 0, float z = 0, RotationOrder order = RotationOrder.XYZ)
        {
            _x = x;
            _y = y;
            _z = z;
            Order = order;
        }

        /// <summary>
        /// For an owned Euler, each read recomputes all three angles from the owner's quaternion,
        /// so a value can come back different from the one set, unlike three.js, which returns the
        /// stored angle. For example, setting X to 4 with Y and Z at 0 gives a rotation of 4
        /// radians about X, and Sync reads atan2(sin 4, cos 4), so X comes back as about -2.28.
        /// </summary>
        public float X { get { Sync(); return _x; } set { Sync(); _x = value; Changed(); } }
        public float Y { get { Sync(); return _y; } set { Sync(); _y = value; Changed(); } }
        public float Z { get { Sync(); return _z; } set { Sync(); _z = value; Changed(); } }

        private void Sync()
        {
            if (Owner == null)
                return;
            var m = new Matrix4().MakeRotationFromQuaternion(Owner.Quaternion);
            float[] te = m.Elements;
            float m11 = te[0], m12 = te[4], m13 = te[8];
            float m22 = te[5], m23 = te[9];
            float m32 = te[6], m33 = te[10];
            _y = (float)Math.Asin(Math.Max(-1, Math.Min(1, m13)));
            if (Math.Abs(m13) < 0.9999999)
            {
                _x = (float)Math.Atan2(-m23, m33);
                _z = (float)Math.Atan2(-m12, m11);
            }
            else
            {
                _x = (float)Math.Atan2(m32, m22);
                _z = 0;
            }
        }

        private void Changed()
        {
            if (Owner != null)
                Owner.Quaternion.SetFromEuler(new Euler(_x, _y, _z));
        }
    }

    public class Matrix4
    {
        // column-major, like three.js
        public float[] Elements = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        // arguments in row-major order
        public Matrix4 Set(float n11, float n12, float n13, float n14, float n21, float n22, float n23, float n24,
                           float n31, float n32, float n33, float n34, float n41, float n42, float n43, float n44)
        {
            float[] te = Elements;
            te[0] = n11; te[4] = n12; te[8] = n13; te[12] = n14;
            te[1] = n21; te[5] = n22; te[9] = n23; te[13] = n24;
            te[2] = n31; te[6] = n32; te[10] = n33; te[14] = n34;
            te[3] = n41; te[7] = n42; te[11] = n43; te[15] = n44;
            return this;
        }

        public Matrix4 Clone()
        {
            return new Matrix4().Copy(this);
        }

        public Matrix4 Copy(Matrix4 m)
        {
            Array.Copy(m.Elements, Elements, 16);
            return this;
        }

        // this = this * m
        public Matrix4 Multiply(Matrix4 m)
        {
            return MultiplyMatrices(this, m);
        }

        public Matrix4 MultiplyMatrices(Matrix4 a, Matrix4 b)
        {
            float[] ae = a.Elements, be = b.Elements, te = new float[16];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    te[c * 4 + r] = ae[r] * be[c * 4] + ae[4 + r] * be[c * 4 + 1] + ae[8 + r] * be[c * 4 + 2] + ae[12 + r] * be[c * 4 + 3];
            Array.Copy(te, Elements, 16);
            return this;
        }

        internal float Determinant()
        {
            return Cofactors(Elements, out float[] _);
        }

        // this = inverse of m (all zero when m is singular, as three.js does)
        public Matrix4 Invert(Matrix4 m)
        {
            float det = Cofactors(m.Elements, out float[] inv);
            for (int i = 0; i < 16; i++)
                Elements[i] = det == 0 ? 0 : inv[i] / det;
            return this;
        }

        private static float Cofactors(float[] m, out float[] inv)
        {
            inv = new float[16];
            inv[0] = m[5] * m[10] * m[15] - m[5] * m[11] * m[14] - m[9] * m[6] * m[15] + m[9] * m[7] * m[14] + m[13] * m[6] * m[11] - m[13] * m[7] * m[10];
            inv[4] = -m[4] * m[10] * m[15] + m[4] * m[11] * m[14] + m[8] * m[6] * m[15] - m[8] * m[7] * m[14] - m[12] * m[6] * m[11] + m[12] * m[7] * m[10];
            inv[8] = m[4] * m[9] * m[15] - m[4] * m[11] * m[13] - m[8] * m[5] * m[15] + m[8] * m[7] * m[13] + m[12] * m[5] * m[11] - m[12] * m[7] * m[9];
            inv[12] = -m[4] * m[9] * m[14] + m[4] * m[10] * m[13] + m[8] * m[5] * m[14] - m[8] * m[6] * m[13] - m[12] * m[5] * m[10] + m[12] * m[6] * m[9];
            inv[1] = -m[1] * m[10] * m[15] + m[1] * m[11] * m[14] + m[9] * m[2] * m[15] - m[9] * m[3] * m[14] - m[13] * m[2] * m[11] + m[13] * m[3] * m[10];
            inv[5] = m[0] * m[10] * m[15] - m[0] * m[11] * m[14] - m[8] * m[2] * m[15] + m[8] * m[3] * m[14] + m[12] * m[2] * m[11] - m[12] * m[3] * m[10];
            inv[9] = -m[0] * m[9] * m[15] + m[0] * m[11] * m[13] + m[8] * m[1] * m[15] - m[8] * m[3] * m[13] - m[12] * m[1] * m[11] + m[12] * m[3] * m[9];
            inv[13] = m[0] * m[9] * m[14] - m[0] * m[10] * m[13] - m[8] * m[1] * m[14] + m[8] * m[2] * m[13] + m[12] * m[1] * m[10] - m[12] * m[2] * m[9];
            inv[2] = m[1] * m[6] * m[15] - m[1] * m[7] * m[14] - m[5] * m[2] * m[15] + m[5] * m[3] * m[14] + m[13] * m[2] * m[7] - m[13] * m[3] * m[6];
            inv[6] = -m[0] * m[6] * m[15] + m[0] * m[7] * m[14] + m[4] * m[2] * m[15] - m[4] * m[3] * m[14] - m[12] * m[2] * m[7] + m[12] * m[3] * m[6];
            inv[10] = m[0] * m[5] * m[15] - m[0] * m[7] * m[13] - m[4] * m[1] * m[15] + m[4] * m[3] * m[13] + m[12] * m[1] * m[7] - m[12] * m[3] * m[5];
            inv[14] = -m[0] * m[5] * m[14] + m[0] * m[6] * m[13] + m[4] * m[1] * m[14] - m[4] * m[2] * m[13] - m[12] * m[1] * m[6] + m[12] * m[2] * m[5];
            inv[3] = -m[1] * m[6] * m[11] + m[1] * m[7] * m[10] + m[5] * m[2] * m[11] - m[5] * m[3] * m[10] - m[9] * m[2] * m[7] + m[9] * m[3] * m[6];
            inv[7] = m[0] * m[6] * m[11] - m[0] * m[7] * m[10] - m[4] * m[2] * m[11] + m[4] * m[3] * m[10] + m[8] * m[2] * m[7] - m[8] * m[3] * m[6];
            inv[11] = -m[0] * m[5] * m[11] + m[0] * m[7] * m[9] + m[4] * m[1] * m[11] - m[4] * m[3] * m[9] - m[8] * m[1] * m[7] + m[8] * m[3] * m[5];
            inv[15] = m[0] * m[5] * m[10] - m[0] * m[6] * m[9] - m[4] * m[1] * m[10] + m[4] * m[2] * m[9] + m[8] * m[1] * m[6] - m[8] * m[2] * m[5];
            return m[0] * inv[0] + m[1] * inv[4] + m[2] * inv[8] + m[3] * inv[12];
        }

        internal Matrix4 MakeRotationFromQuaternion(Quaternion q)
        {
            return Compose(new Vector3(), q, new Vector3(1, 1, 1));
        }

        public Matrix4 Compose(Vector3 position, Quaternion quaternion, Vector3 scale)
        {
            float x = quaternion.X, y = quaternion.Y, z = quaternion.Z, w = quaternion.W;
            float x2 = x + x, y2 = y + y, z2 = z + z;
            float xx = x * x2, xy = x * y2, xz = x * z2;
            float yy = y * y2, yz = y * z2, zz = z * z2;
            float wx = w * x2, wy = w * y2, wz = w * z2;
            float sx = scale.X, sy = scale.Y, sz = scale.Z;
            return Set((1 - (yy + zz)) * sx, (xy - wz) * sy, (xz + wy) * sz, position.X,
                       (xy + wz) * sx, (1 - (xx + zz)) * sy, (yz - wx) * sz, position.Y,
                       (xz - wy) * sx, (yz + wx) * sy, (1 - (xx + yy)) * sz, position.Z,
                       0, 0, 0, 1);
        }

        public Matrix4 Decompose(Vector3 position, Quaternion quaternion, Vector3 scale)
        {
            float[] te = Elements;
            float sx = new Vector3(te[0], te[1], te[2]).Length();
            float sy = new Vector3(te[4], te[5], te[6]).Length();
            float sz = new Vector3(te[8], te[9], te[10]).Length();
            if (Determinant() < 0)
                sx = -sx;
            position.Set(te[12], te[13], te[14]);
            var m = Clone();
            float[] me = m.Elements;
            float isx = sx == 0 ? 0 : 1 / sx, isy = sy == 0 ? 0 : 1 / sy, isz = sz == 0 ? 0 : 1 / sz;
            me[0] *= isx; me[1] *= isx; me[2] *= isx;
            me[4] *= isy; me[5] *= isy; me[6] *= isy;
            me[8] *= isz; me[9] *= isz; me[10] *= isz;
            quaternion.SetFromRotationMatrix(m);
            scale.Set(sx, sy, sz);
            return this;
        }

        // rotation whose -Z axis (for cameras) or +Z axis (eye and target swapped) points from eye to target
        internal Matrix4 LookAt(Vector3 eye, Vector3 target, Vector3 up)
        {
            var z = new Vector3().SubVectors(eye, target);
            if (z.Length() == 0)
                z.Z = 1;
            z.Normalize();
            var x = new Vector3().CrossVectors(up, z);
            if (x.Length() == 0)
            {
                if (Math.Abs(up.Z) == 1)
                    z.X += 0.0001f;
                else
                    z.Z += 0.0001f;
                z.Normalize();
                x.CrossVectors(up, z);
            }
            x.Normalize();
            var y = new Vector3().CrossVectors(z, x);
            return Set(x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0, 0, 0, 0, 1);
        }
    }

    /// <summary>
    /// Only two colour names are defined here, while three.js knows the full set of CSS colour
    /// keywords.
    /// </summary>
    public enum ColorKeywords
    {
        mediumaquamarine = 0x66CDAA,
        White = 0xFFFFFF
    }

    // Colour with components R, G, B. Hex values give 0..1 components; the (r, g, b) constructor keeps
    // the numbers it is given.
    public struct Color
    {
        public float R;
        public float G;
        public float B;

        public Color(int hex)
        {
            R = G = B = 0;
            SetHex(hex);
        }

        public Color(float r, float? g = null, float? b = null)
        {
            R = G = B = 0;
            if (g == null && b == null)
                SetHex((int)r);
            else
            {
                R = r;
                G = g ?? 0;
                B = b ?? 0;
            }
        }

        public static Color Hex(int hex)
        {
            return new Color(hex);
        }

        public static Color ColorName(ColorKeywords keyword)
        {
            return new Color((int)keyword);
        }

        public Color SetHex(int hex)
        {
            R = ((hex >> 16) & 255) / 255f;
            G = ((hex >> 8) & 255) / 255f;
            B = (hex & 255) / 255f;
            return this;
        }
    }

    public static class MathUtils
    {
        public static float DegToRad(float degrees)
        {
            return degrees * (float)Math.PI / 180;
        }
    }
}
