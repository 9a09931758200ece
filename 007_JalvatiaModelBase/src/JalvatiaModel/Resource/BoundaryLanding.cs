using System;
using System.Collections.Generic;

public static class BoundaryLanding
{
    // 현재 상태에서 dt 후 경계 L1에 정착(sL_end)하는 공통 가속 a* 를 닫힌해로 도출
    // 조건: s + v*dt + 0.5*a*dt^2 = sL_end - (v + a*dt)^2/(2b)
    // 두 근 중:
    //  (1) [aMin,aMax] 안에 들어오는 것만 후보
    //  (2) s_a(dt) = s + v*dt + 0.5*a*dt^2  가 최대가 되는 쪽을 선택
    //  (3) 동률이거나 차이가 시간 해상도 안이면 작은 a(완만한 가속) 선택
    //  (4) dt 또는 b <= eps → 해 없음
    public static bool TrySolveLandingA(
        double s, double v,           // 현재 follower 위치/속도
        double dt,              // 경과 시간
        double sL_end,          // 합류 후 위치 (리더와 공유)
        double b,
        double aMin, double aMax,
        out double aStar,
        double eps = 1e-9)
    {
        // aStar stays NaN whenever false is returned.
        aStar = double.NaN;

        // 0) 퇴화 케이스
        if (dt <= eps || b <= eps)
            return false;

        // 1) A,B,C 계수
        // A = dt^2/(2b)
        // B = 0.5*dt^2 + dt*v/b
        double a = dt * dt / (2.0 * b);
        // The local a above is the leading coefficient of the quadratic in the unknown
        // acceleration, not an acceleration.
        double bCoef = 0.5 * dt * dt + dt * v / b;

        // C = (s + vdt) - s_end + v^2/(2b)
        double cCoef = s + v * dt - sL_end + (v * v) / (2.0 * b);

        // 2) 근의 공식
        if (Math.Abs(a) < 1e-14)
        {
            // 1차: bCoef*a + cCoef = 0
            if (Math.Abs(bCoef) < 1e-14) return false;
            double aCand = -cCoef / bCoef;
            if (aCand < aMin - eps || aCand > aMax + eps) return false;
            aStar = Clamp(aCand, aMin, aMax);
            return true;
        }

        double disc = bCoef * bCoef - 4.0 * a * cCoef;
        if (disc < -1e-14) return false;
        disc = Math.Max(0.0, disc);
        double sd = Math.Sqrt(disc);

        double r1 = (-bCoef - sd) / (2.0 * a);
        double r2 = (-bCoef + sd) / (2.0 * a);

        // 3) 후보 허용치 필터
        var cand = new List<double>(2);
        // Roots within eps outside [aMin, aMax] are kept and clamped into the range.
        if (r1 >= aMin - eps && r1 <= aMax + eps) cand.Add(Clamp(r1, aMin, aMax));
        if (r2 >= aMin - eps && r2 <= aMax + eps) cand.Add(Clamp(r2, aMin, aMax));
        if (cand.Count == 0) return false;

        // 4) s_a(dt) 최대화로 고르기
        double bestA = cand[0];
        // For fixed s, v and dt, final speed rises with a just as the landing position does, so
        // comparing v + a·dt picks the same root. Ties within 1e-12 keep the first candidate, the
        // smaller root, since the leading coefficient is positive.
        double bestSa = v + cand[0] * dt; // vf = v + a*dt (등가환산)
        for (int i = 1; i < cand.Count; ++i)
        {
            double vf = v + cand[i] * dt;
            if (vf > bestSa + 1e-12)
            {
                bestSa = vf; bestA = cand[i];
            }
        }

        aStar = bestA;
        return true;
    }

    public static bool TrySolveLandingA_WithLeader(
    double s, double v,          // follower 상태
    double sL0, double vL0, double aL,  // leader 상태
    double sL_end,         // 합류 후 공통 위치 (결국 L0 경계에서 멈추도록)
    double b,
    double aMin, double aMax,
    out double aStar,
    double eps = 1e-9)
    {
        aStar = double.NaN;

        // leader 감속 구간 기준 dt 정의
        // sL(0) + vL0*t + 0.5*aL*t² = sL_end
        // ⇒ 0.5*aL*t² + vL0*t + (sL0 - sL_end) = 0
        double A = 0.5 * aL;
        double B = vL0;
        double C = sL0 - sL_end;

        // dt is the leader's first time past eps to reach sL_end; the follower must land there at
        // that same moment.
        double dt;
        if (Math.Abs(aL) < 1e-14) // 등속이면 선형
        {
            // A stopped leader at constant speed never arrives.
            if (Math.Abs(vL0) < eps) return false;
            dt = -(C / B);
            if (dt <= eps) return false;
        }
        else
        {
            double disc = B * B - 4 * A * C;
            if (disc < 0) return false;
            double sqrtDisc = Math.Sqrt(Math.Max(0, disc));
            double r1 = (-B - sqrtDisc) / (2 * A);
            double r2 = (-B + sqrtDisc) / (2 * A);
            dt = double.PositiveInfinity;
            if (r1 > eps) dt = Math.Min(dt, r1);
            if (r2 > eps) dt = Math.Min(dt, r2);
            if (double.IsNaN(dt) || double.IsInfinity(dt)) return false;
        }

        // 이제 TrySolveLandingA에 dt, 경계 위치 전달
        return TrySolveLandingA(s, v, dt, sL_end, b, aMin, aMax, out aStar, eps);
    }

    private static double Clamp(double x, double lo, double hi) =>
        Math.Max(lo, Math.Min(hi, x));
}
