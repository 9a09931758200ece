// Stands in for devDept.Geometry (Eyeshot's maths): points, vectors, planes and 4x4 transformations,
// computed for real.
using System;

namespace devDept.Geometry
{
    [Serializable]
    public class Point2D
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    [Serializable]
    public class Point3D : Point2D
    {
        public double Z { get; set; }

        public static Point3D Origin => new Point3D(0, 0, 0);

        public Point3D(double x, double y) : base(x, y)
        {
        }

        public Point3D(double x, double y, double z) : base(x, y)
        {
            Z = z;
        }

        public static Point3D operator +(Point3D a, Point3D b) => new Point3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3D operator -(Point3D a, Point3D b) => new Vector3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3D operator /(Point3D a, double d) => new Point3D(a.X / d, a.Y / d, a.Z / d);

        public static Vector3D Subtract(Point3D a, Point3D b) => a - b;

        public static double Distance(Point3D a, Point3D b) => (a - b).Length;

        public bool Equals(Point3D p) => p != null && X == p.X && Y == p.Y && Z == p.Z;

        public override bool Equals(object obj) => Equals(obj as Point3D);

        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);

        public override string ToString() => $"{X}, {Y}, {Z}";
    }

    [Serializable]
    public class Vector3D : Point3D
    {
        public static Vector3D AxisX => new Vector3D(1, 0, 0);
        public static Vector3D AxisZ => new Vector3D(0, 0, 1);

        public Vector3D(double x, double y, double z) : base(x, y, z)
        {
        }

        /// <summary>
        /// The vector from p1 to p2.
        /// </summary>
        public Vector3D(Point3D p1, Point3D p2) : base(p2.X - p1.X, p2.Y - p1.Y, p2.Z - p1.Z)
        {
        }

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);

        public void Normalize()
        {
            double l = Length;
            if (l == 0)
                return;
            X /= l;
            Y /= l;
            Z /= l;
        }

        public static Vector3D operator +(Vector3D a, Vector3D b) => new Vector3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3D operator *(Vector3D a, double d) => new Vector3D(a.X * d, a.Y * d, a.Z * d);

        public static double Dot(Vector3D a, Vector3D b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;

        public static Vector3D Cross(Vector3D a, Vector3D b) =>
            new Vector3D(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    }

    [Serializable]
    public class Vector2D
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Vector2D(double x, double y)
        {
            X = x;
            Y = y;
        }
    }

    [Serializable]
    public class Size3D
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public Size3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }
    }

    /// <summary>
    /// A plane by its origin and axes; a point (u, v) of the plane is Origin + u AxisX + v AxisY.
    /// </summary>
    [Serializable]
    public class Plane
    {
        public Point3D Origin { get; }
        public Vector3D AxisX { get; }
        public Vector3D AxisY { get; }
        public Vector3D AxisZ { get; }

        /// <summary>
        /// The XY plane.
        /// </summary>
        public Plane() : this(Point3D.Origin, Vector3D.AxisX, new Vector3D(0, 1, 0))
        {
        }

        public Plane(Point3D origin, Vector3D normal)
            : this(origin, XAxisFor(normal), Vector3D.Cross(normal, XAxisFor(normal)))
        {
        }

        public Plane(Point3D origin, Vector3D xAxis, Vector3D yAxis)
        {
            Origin = origin;
            AxisX = new Vector3D(xAxis.X, xAxis.Y, xAxis.Z);
            AxisX.Normalize();
            AxisZ = Vector3D.Cross(xAxis, yAxis);
            AxisZ.Normalize();
            AxisY = Vector3D.Cross(AxisZ, AxisX);
        }

        static Vector3D XAxisFor(Vector3D normal)
        {
            var x = Vector3D.Cross(Math.Abs(normal.Z) > 0.9 * normal.Length ? new Vector3D(0, 1, 0) : Vector3D.AxisZ, normal);
            x.Normalize();
            return x;
        }

        internal Point3D PointAt(double u, double v) => Origin + AxisX * u + AxisY * v;
    }

    /// <summary>
    /// A 4x4 transformation matrix (row-major, translation in column 3).
    /// </summary>
    [Serializable]
    public class Transformation
    {
        double[,] _matrix = Identity();

        public double[,] Matrix
        {
            get { return _matrix; }
            set { _matrix = value; }
        }

        public double this[int row, int column]
        {
            get { return _matrix[row, column]; }
            set { _matrix[row, column] = value; }
        }

        public Transformation()
        {
        }

        public Transformation(double[,] matrix)
        {
            _matrix = (double[,])matrix.Clone();
        }

        static double[,] Identity() => new double[,] { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } };

        public static Transformation operator *(Transformation a, Transformation b)
        {
            var m = new double[4, 4];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    for (int k = 0; k < 4; k++)
                        m[i, j] += a[i, k] * b[k, j];
            return new Transformation { _matrix = m };
        }

        public static Point3D operator *(Transformation t, Point3D p) =>
            new Point3D(t[0, 0] * p.X + t[0, 1] * p.Y + t[0, 2] * p.Z + t[0, 3],
                        t[1, 0] * p.X + t[1, 1] * p.Y + t[1, 2] * p.Z + t[1, 3],
                        t[2, 0] * p.X + t[2, 1] * p.Y + t[2, 2] * p.Z + t[2, 3]);

        /// <summary>
        /// The transformation for normals: the inverse transpose of the 3x3 part, without translation.
        /// </summary>
        public Transformation GetTransformationForNormals()
        {
            var m = _matrix;
            double det = m[0, 0] * (m[1, 1] * m[2, 2] - m[1, 2] * m[2, 1])
                       - m[0, 1] * (m[1, 0] * m[2, 2] - m[1, 2] * m[2, 0])
                       + m[0, 2] * (m[1, 0] * m[2, 1] - m[1, 1] * m[2, 0]);
            var n = new Transformation();
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    // (A^-1)^T [i,j] = cofactor(i,j) / det
                    int r1 = (i + 1) % 3, r2 = (i + 2) % 3, c1 = (j + 1) % 3, c2 = (j + 2) % 3;
                    n[i, j] = (m[r1, c1] * m[r2, c2] - m[r1, c2] * m[r2, c1]) / det;
                }
            return n;
        }

        /// <summary>
        /// Rotation by angle (radians) about the axis through center.
        /// </summary>
        internal static Transformation Rotation(double angle, Vector3D axis, Point3D center)
        {
            var a = new Vector3D(axis.X, axis.Y, axis.Z);
            a.Normalize();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            var r = new Transformation();
            r[0, 0] = c + a.X * a.X * t; r[0, 1] = a.X * a.Y * t - a.Z * s; r[0, 2] = a.X * a.Z * t + a.Y * s;
            r[1, 0] = a.Y * a.X * t + a.Z * s; r[1, 1] = c + a.Y * a.Y * t; r[1, 2] = a.Y * a.Z * t - a.X * s;
            r[2, 0] = a.Z * a.X * t - a.Y * s; r[2, 1] = a.Z * a.Y * t + a.X * s; r[2, 2] = c + a.Z * a.Z * t;
            return new Translation(center.X, center.Y, center.Z) * r * new Translation(-center.X, -center.Y, -center.Z);
        }

        internal static Transformation Scaling(Point3D center, double factor)
        {
            var s = new Transformation();
            s[0, 0] = s[1, 1] = s[2, 2] = factor;
            return new Translation(center.X, center.Y, center.Z) * s * new Translation(-center.X, -center.Y, -center.Z);
        }
    }

    [Serializable]
    public class Translation : Transformation
    {
        public Translation(double dx, double dy, double dz)
        {
            this[0, 3] = dx;
            this[1, 3] = dy;
            this[2, 3] = dz;
        }
    }
}
