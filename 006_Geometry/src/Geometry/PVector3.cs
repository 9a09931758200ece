/*
 * A value-type 3D vector of doubles with arithmetic operators, normalization, axis rotations, a
 * signed angle about an axis and a conversion from heading to direction. The static helpers
 * Normalize, RotateByDegree and Direction take the vector by value, change that copy with the
 * instance method and return it, so the caller's vector stays untouched. Rotation, AngleRadian and
 * DegreeToDirection share one convention: counterclockwise about the axis is positive, and
 * headings are measured from +Y.
 */
using System;

namespace Jalvatia.Geometry
{
    /// <summary>
    /// 시뮬레이션 좌표 (mm). 각도는 +Y 기준, 축을 중심으로 반시계 방향이 양수.
    /// </summary>
    [Serializable]
    public struct PVector3
    {
        /// <summary>
        /// Picks the rotation axis; any value other than X or Y is handled as Z by the switch
        /// defaults.
        /// </summary>
        public enum Coordinate
        {
            X,
            Y,
            Z
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public static PVector3 Zero { get { return new PVector3(0, 0, 0); } }
        public static PVector3 UnitZ { get { return new PVector3(0, 0, 1); } }

        public PVector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public PVector3(PVector2 xy, double z) : this(xy.X, xy.Y, z)
        {
        }

        private double Length()
        {
            return Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public void Normalize()
        {
            double len = Length();
            // A zero vector is left as it is instead of dividing by zero, so Direction between two
            // equal points returns Zero.
            if (len > 0)
            {
                X /= len;
                Y /= len;
                Z /= len;
            }
        }

        public static PVector3 Normalize(PVector3 v)
        {
            v.Normalize();
            return v;
        }

        public void RotateByRadian(double radian, Coordinate axis)
        {
            double cos = Math.Cos(radian);
            double sin = Math.Sin(radian);
            // The old components are copied first because each new component needs the values from
            // before the rotation.
            double x = X, y = Y, z = Z;

            switch (axis)
            {
                case Coordinate.X:
                    Y = y * cos - z * sin;
                    Z = y * sin + z * cos;
                    break;
                case Coordinate.Y:
                    // About Y the plane is ordered (Z, X), so rotating +Z by 90 degrees gives +X,
                    // which keeps counterclockwise positive as seen from +Y.
                    Z = z * cos - x * sin;
                    X = z * sin + x * cos;
                    break;
                default:
                    // Example about Z: (1,0,0) rotated by 90 degrees becomes (about 0, 1, 0),
                    // since cos of PI/2 is only approximately zero in floating point.
                    X = x * cos - y * sin;
                    Y = x * sin + y * cos;
                    break;
            }
        }

        public void RotateByDegree(double degree, Coordinate axis)
        {
            RotateByRadian(degree * Math.PI / 180, axis);
        }

        public static PVector3 RotateByDegree(PVector3 v, double degree, Coordinate axis)
        {
            v.RotateByDegree(degree, axis);
            return v;
        }

        public static double Distance(PVector3 a, PVector3 b)
        {
            return (b - a).Length();
        }

        public static PVector3 Direction(PVector3 from, PVector3 to)
        {
            return Normalize(to - from);
        }

        public static PVector3 Center(PVector3 a, PVector3 b)
        {
            return (a + b) / 2;
        }

        /// <summary>
        /// a 에서 b 까지 axis 를 중심으로 회전한 각도 (-PI ~ PI, 반시계 양수)
        /// </summary>
        public static double AngleRadian(PVector3 a, PVector3 b, Coordinate axis)
        {
            // Projects both vectors onto the plane normal to the axis, using the same component
            // order as RotateByRadian.
            double ax, ay, bx, by;
            switch (axis)
            {
                case Coordinate.X:
                    ax = a.Y; ay = a.Z; bx = b.Y; by = b.Z;
                    break;
                case Coordinate.Y:
                    ax = a.Z; ay = a.X; bx = b.Z; by = b.X;
                    break;
                default:
                    ax = a.X; ay = a.Y; bx = b.X; by = b.Y;
                    break;
            }
            // Atan2 of the 2D cross and dot products gives the signed angle in [-PI, PI]; for
            // (1,0,0) to (0,1,0) about Z this is atan2(1, 0) = PI/2, and zero vectors give 0.
            return Math.Atan2(ax * by - ay * bx, ax * bx + ay * by);
        }

        public static double AngleDegree(PVector3 a, PVector3 b, Coordinate axis)
        {
            return AngleRadian(a, b, axis) * 180 / Math.PI;
        }

        /// <summary>
        /// 0도 = +Y, Z 축 반시계 방향 단위 벡터
        /// </summary>
        public static PVector3 DegreeToDirection(double degree)
        {
            double radian = degree * Math.PI / 180;
            // Rotates +Y counterclockwise about Z, so 0 degrees gives (0,1,0) and 90 degrees gives
            // (-1, about 0, 0).
            return new PVector3(-Math.Sin(radian), Math.Cos(radian), 0);
        }

        public static PVector3 operator +(PVector3 a, PVector3 b)
        {
            return new PVector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static PVector3 operator -(PVector3 a, PVector3 b)
        {
            return new PVector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        public static PVector3 operator -(PVector3 a)
        {
            return new PVector3(-a.X, -a.Y, -a.Z);
        }

        public static PVector3 operator *(PVector3 a, double d)
        {
            return new PVector3(a.X * d, a.Y * d, a.Z * d);
        }

        public static PVector3 operator *(double d, PVector3 a)
        {
            return a * d;
        }

        public static PVector3 operator /(PVector3 a, double d)
        {
            return new PVector3(a.X / d, a.Y / d, a.Z / d);
        }

        public static bool operator ==(PVector3 a, PVector3 b)
        {
            // Components are compared exactly, with no tolerance.
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(PVector3 a, PVector3 b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is PVector3 && this == (PVector3)obj;
        }

        public override int GetHashCode()
        {
            // The Y and Z hash codes are shifted in opposite directions before the XOR, so swapped
            // components usually hash differently.
            return X.GetHashCode() ^ (Y.GetHashCode() << 2) ^ (Z.GetHashCode() >> 2);
        }

        public override string ToString()
        {
            // Invariant culture keeps '.' as the decimal point, so commas separate only the
            // components, as in "1.5,0,-2".
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
        }
    }
}
