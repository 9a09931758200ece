using System;

namespace Jalvatia.Geometry
{
    /// <summary>
    /// 등가속도 운동 (v: 속도, v0: 초기 속도, a: 가속도, s: 거리, t: 시간)
    /// </summary>
    public static class Physics
    {
        public static double GetLength_v0_a_t(double v0, double a, double t)
        {
            return v0 * t + 0.5 * a * t * t;
        }

        public static double GetVelocity_v0_a_t(double v0, double a, double t)
        {
            return v0 + a * t;
        }

        // v0 에서 v 까지 가/감속하는 거리 (a 는 크기)
        public static double GetLength_v_v0_a(double v, double v0, double a)
        {
            return Math.Abs(v * v - v0 * v0) / (2 * a);
        }

        // 거리 s 동안 감속도 a 로 v 까지 줄일 수 있는 초기 속도
        public static double GetVelocity0_v_a_s(double v, double a, double s)
        {
            return Math.Sqrt(v * v + 2 * a * s);
        }

        public static double GetTime_v_s(double v, double s)
        {
            return s / v;
        }
    }
}
