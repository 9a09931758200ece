using System;

namespace Jalvatia.Geometry
{
    /// <summary>
    /// 평면 좌표. 각도는 +Y 기준 반시계 방향 (PVector3 와 같음).
    /// </summary>
    [Serializable]
    public struct PVector2
    {
        public double X { get; set; }
        public double Y { get; set; }

        public static PVector2 UnitY { get { return new PVector2(0, 1); } }

        public PVector2(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// a 에서 b 까지 반시계 방향 각도 (0 ~ 2PI)
        /// </summary>
        public static double AbsoluteAngleRadian(PVector2 a, PVector2 b)
        {
            double angle = Math.Atan2(a.X * b.Y - a.Y * b.X, a.X * b.X + a.Y * b.Y);
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        /// <summary>
        /// a 에서 b 까지 반시계 방향 각도 (0 ~ 360)
        /// </summary>
        public static double AbsoluteAngleDegree(PVector2 a, PVector2 b)
        {
            return AbsoluteAngleRadian(a, b) * 180 / Math.PI;
        }

        /// <summary>
        /// 곡선 시작점 기준 원점. arcDegree > 0 이면 진행 방향 왼쪽, 아니면 오른쪽
        /// </summary>
        public static PVector2 GetOrigin(double radius, double startDegree, double arcDegree)
        {
            double radian = startDegree * Math.PI / 180;
            double sign = arcDegree > 0 ? -1 : 1;
            return new PVector2(sign * radius * Math.Cos(radian), sign * radius * Math.Sin(radian));
        }

        /// <summary>
        /// startDegree 방향으로 시작점에 접하고 끝점(시작점 기준 se)을 지나는 원의 원점 (시작점 기준)
        /// </summary>
        public static PVector2 GetOrigin(double startDegree, PVector2 se, out double radius)
        {
            double radian = startDegree * Math.PI / 180;
            PVector2 left = new PVector2(-Math.Cos(radian), -Math.Sin(radian));
            double t = (se.X * se.X + se.Y * se.Y) / (2 * (left.X * se.X + left.Y * se.Y));
            radius = Math.Abs(t);
            return new PVector2(left.X * t, left.Y * t);
        }

        /// <summary>
        /// origin 중심으로 start 에서 end 까지 startDegree 방향으로 도는 각도 (반시계 양수)
        /// </summary>
        public static double GetArcDegreeV(PVector2 origin, PVector2 start, PVector2 end, double startDegree, out bool clockWise)
        {
            double radian = startDegree * Math.PI / 180;
            PVector2 os = new PVector2(start.X - origin.X, start.Y - origin.Y);
            PVector2 oe = new PVector2(end.X - origin.X, end.Y - origin.Y);
            // 진행 방향 (-sin, cos) 이 os 의 반시계 쪽이면 반시계
            clockWise = os.X * Math.Cos(radian) + os.Y * Math.Sin(radian) < 0;
            if (clockWise)
                return -AbsoluteAngleDegree(oe, os);
            return AbsoluteAngleDegree(os, oe);
        }

        /// <summary>
        /// point 에서 a-b 직선까지의 거리, foot 은 수선의 발
        /// </summary>
        public static double GetShortestDistance(PVector2 point, PVector2 a, PVector2 b, out PVector2 foot)
        {
            double dx = b.X - a.X, dy = b.Y - a.Y;
            double lenSq = dx * dx + dy * dy;
            double t = lenSq == 0 ? 0 : ((point.X - a.X) * dx + (point.Y - a.Y) * dy) / lenSq;
            foot = new PVector2(a.X + t * dx, a.Y + t * dy);
            return Math.Sqrt((point.X - foot.X) * (point.X - foot.X) + (point.Y - foot.Y) * (point.Y - foot.Y));
        }
    }
}
