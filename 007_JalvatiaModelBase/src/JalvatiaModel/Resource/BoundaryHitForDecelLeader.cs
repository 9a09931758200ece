using Jalvatia.Model.Base;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Finds when a follower's braking stop point first meets the leader's position, while the leader
/// moves with constant aL.
/// </summary>
public static class BoundaryHitForDecelLeader
{
    private const double EPS = 1e-9;

    // 입력:
    // t0, s0, v0 : follower 현재 상태
    // sL0, vL0, aL : leader 공통상태(감속 구간에서만 적용)
    // a, b       : follower 가감속
    // vMax       : follower 최대속도
    // tLimit     : 계산 타임아웃
    //
    // 출력:
    // follower의 이동궤적을 PosData 리스트로 반환 (남은 시간이 없으면 빈 리스트)
    //    - 타임아웃 내에 해를 못 찾으면 "타임아웃 시점 상태"라도 반환(부분 유효)
    public static List<PosData> PlanToBoundary(
    double t0, double s0, double v0,
    double sL0, double vL0, double aL,
    double a, double b,
    double vMax,
    double tLimit,
    List<(TransportLine line, double sEnd, (double time, double vel) info)> lstLine
    )
    {
        var lst = new List<PosData>();
        // tLimit is an absolute time, so the budget is measured from t0 and floored at zero.
        double tMax = Math.Max(0.0, tLimit - t0);
        if (tMax <= EPS) return lst; // 시간 거의 없음

        // follower가 이미 vMax면 가속 없음
        if (v0 >= vMax - 1e-12)
        {
            // 등속 유지: 감속 방정식만 풀어 hit 가능성 확인
            GetCoef(aL, /*aF=*/0.0, b, sL0, vL0, s0, v0, out double A, out double B, out double C);
            double tAcross = SmallestPosRootCapped(A, B, C, tMax);
            if (!double.IsInfinity(tAcross))
            {
                double sE = s0 + v0 * tAcross;
                lst.Add(new PosData(0.0, v0, s0, (Time)t0, v0, sE, (Time)(t0 + tAcross),
                    LineAt(sE, lstLine)));
                return lst;
            }
            else
            {
                // 타임아웃: 현재 v0로 tMax만큼 진행한 상태를 부분 궤적으로
                double sAtT = s0 + v0 * tMax;
                lst.Add(new PosData(0.0, v0, s0, (Time)t0, v0, sAtT, (Time)(t0 + tMax),
                    LineAt(sAtT, lstLine)));
                return lst;
            }
        }

        // 속도 캡 도달 시각 dtUp
        double dtUp = (vMax - v0) / a;

        // -----------------------------
        // 1단계: 캡 이전 구간(accel=+a)에서 교차 시도
        // -----------------------------
        GetCoef(aL, a, b, sL0, vL0, s0, v0, out double A1, out double B1, out double C1);
        // E.g. v0 1, vMax 3, a 0.5 gives dtUp 4 s; a must be non-zero. This first search covers
        // only the time before the cap or the timeout, whichever is earlier.
        double t1 = Math.Min(dtUp, tMax);
        double tmin1 = SmallestPosRootCapped(A1, B1, C1, t1);
        if (!double.IsInfinity(tmin1))
        {
            // 캡 이전 교차: vMax까지 도달 못함: s(t), v(t) 구간 적분
            double te = t0 + tmin1;
            double ve = v0 + a * tmin1;
            double se = s0 + v0 * tmin1 + 0.5 * a * tmin1 * tmin1;

            lst.Add(new PosData(a, v0, s0, (Time)t0, ve, se, (Time)te, LineAt(se, lstLine)));
            return lst;
        }

        // -----------------------------
        // 2단계: vMax 캡 이전에 교차가 없음
        // ㄱ) 캡 도달 시점이 타임아웃 전이면: 그 시점까지 가속 상태로 간 뒤 v=vMax로 진행하며 교차 판정
        // ㄴ) vMax에 도달하기 전에 타임아웃이면: 가속 상태로 tMax까지만 간 부분 궤적 반환
        // -----------------------------
        if (tMax <= dtUp + 1e-12)
        {
            // ㄴ) vMax 전에 타임아웃
            double tEnd = tMax;
            double vEnd = v0 + a * tEnd;
            double sEnd = s0 + v0 * tEnd + 0.5 * a * tEnd * tEnd;

            lst.Add(new PosData(a, v0, s0, (Time)t0, vEnd, sEnd, (Time)(t0 + tEnd),
                LineAt(sEnd, lstLine)));
            return lst;
        }

        // ㄱ) vMax 캡 도달 후 등속(accel=0)으로 진행하며 교차 판정
        (double sL_dt, double vL_dt) = LeaderStateAtDt(sL0, vL0, aL, dtUp);

        // follower 캡 도달 시 상태
        double s_vmax = s0 + v0 * dtUp + 0.5 * a * dtUp * dtUp;
        double v_vmax = vMax;
        double t_vmax = t0 + dtUp;

        // The search restarts at the cap moment with the leader advanced by dtUp and the follower
        // at vMax with zero acceleration.
        GetCoef(aL, /*aF=*/0.0, b, sL_dt, vL_dt, s_vmax, v_vmax, out double A2, out double B2, out double C2);
        double tRemain = tMax - dtUp;
        double tmin2 = SmallestPosRootCapped(A2, B2, C2, tRemain);
        if (!double.IsInfinity(tmin2))
        {
            // 교차 발생: (1) vMax 가속, (2) 등속 구간 두 개의 세그먼트로 나눠 추가
            double te = t_vmax + tmin2;
            double ve = v_vmax;
            double se = s_vmax + v_vmax * tmin2;

            // 1) 가속 구간 (dtUp)
            lst.Add(new PosData(a, v0, s0, (Time)t0, v_vmax, s_vmax, (Time)t_vmax,
                LineAt(s_vmax, lstLine)));

            // 2) 등속 구간 (tmin2)
            lst.Add(new PosData(0.0, v_vmax, s_vmax, (Time)t_vmax, v_vmax, se, (Time)te,
                LineAt(se, lstLine)));
            return lst;
        }

        // 타임아웃 이전에 교차 불가 → 현재 상태(등속, vMax) 기준으로 부분 궤적 반환
        double sEnd3 = s_vmax + v_vmax * tRemain;
        // Timeout after the cap still returns both pieces: the accel piece up to vMax and a cruise
        // piece ending at t0 + tMax.
        lst.Add(new PosData(a, v0, s0, (Time)t0, v_vmax, s_vmax,
            (Time)t_vmax, LineAt(s_vmax, lstLine)));
        lst.Add(new PosData(0.0, v_vmax, s_vmax, (Time)t_vmax, v_vmax, sEnd3,
            (Time)(t0 + tMax), LineAt(sEnd3, lstLine)));
        return lst;
    }

    // -------------------------
    // Helper: 계수 A,B,C 구하기
    // -------------------------
    internal static void GetCoef(
        double aL, double aF, double b,
        double sL0, double vL0,
        double s0, double v0,
        out double A, out double B, out double C)
    {
        // (sL0 - s0 - v0²/(2b)) + (vL0 - v0 - v0·aF/b) t + [0.5(aL - aF) - aF²/(2b)] t²
        A = 0.5 * (aL - aF) - (aF * aF) / (2.0 * b);
        // A, B, C describe the gap between the leader's position and the follower's stopping point
        // s + v²/(2b), expanded in t with the follower at acceleration aF; a root is where they
        // meet.
        B = (vL0 - v0) - v0 * aF / b;
        C = (sL0 - s0) - v0 * v0 / (2.0 * b);
    }

    // -------------------------
    // Helper: tmax 캡 포함 가장 작은 양의 실근
    // -------------------------
    internal static double SmallestPosRootCapped(double A, double B, double C, double tMax = double.PositiveInfinity)
    {
        // A ≈ 0 → 1차
        if (Math.Abs(A) < 1e-14)
        {
            // Returns +Infinity when no root lies in (EPS, tMax]; a root at the current instant is
            // not counted, and callers treat Infinity as no hit.
            if (Math.Abs(B) < 1e-14) return double.PositiveInfinity;
            double tlin = -C / B;
            return (tlin > EPS && tlin <= tMax + 1e-12) ? tlin : double.PositiveInfinity;
        }

        double disc = B * B - 4.0 * A * C;
        // Slightly negative discriminants from rounding are treated as a double root.
        if (disc < -1e-14) return double.PositiveInfinity;
        disc = Math.Max(0.0, disc);

        double sD = Math.Sqrt(disc);
        double t1 = (-B - sD) / (2.0 * A);
        double t2 = (-B + sD) / (2.0 * A);

        double res = double.PositiveInfinity;
        if (t1 > EPS && t1 <= tMax + 1e-12) res = Math.Min(res, t1);
        if (t2 > EPS && t2 <= tMax + 1e-12) res = Math.Min(res, t2);
        return res;
    }

    // -------------------------
    // Helper: Δt 후 리더 위치/속도 (감속 구간이므로 일반식)
    // -------------------------
    internal static (double sL, double vL) LeaderStateAtDt(double sL0, double vL0, double aL, double dt)
    {
        return (
            sL0 + vL0 * dt + 0.5 * aL * dt * dt, // position
            vL0 + aL * dt                        // velocity
        );
    }

    /// <summary>
    /// Returns the first line whose sEnd is at or past s, so lst must be in path order; 0 when s is
    /// past every entry.
    /// </summary>
    internal static uint LineAt(double s, List<(TransportLine line, double sEnd, (double time, double vel) info)> lst)
    {
        uint line = 0;
        foreach (var v in lst)
        {
            if (v.sEnd >= s)
            {
                line = v.line.ID;
                break;
            }
        }
        return line;
    }
}
