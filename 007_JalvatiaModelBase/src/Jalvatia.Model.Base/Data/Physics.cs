using System;

namespace Jalvatia.Model.Base
{
    /// <summary>
    /// Uniformly accelerated motion (v0: start speed, v: end speed, a: acceleration, t: time, s: length).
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

        /// <summary>Length to change speed from v0 to v (a given as a magnitude).</summary>
        public static double GetLength_v_v0_a(double v, double v0, double a)
        {
            return Math.Abs(v * v - v0 * v0) / (2 * a);
        }

        public static double GetTime_v_s(double v, double s)
        {
            return s / v;
        }

        /// <summary>Start speed from which deceleration a over length s ends at speed v.</summary>
        public static double GetVelocity0_v_a_s(double v, double a, double s)
        {
            return Math.Sqrt(v * v + 2 * a * s);
        }
    }
}
