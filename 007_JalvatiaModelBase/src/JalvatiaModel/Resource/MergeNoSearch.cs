// MergeNoSearch.cs
using System;

public static class MergeNoSearch
{
    /// <summary>
    /// When Feasible is false, only Segments (0) and Note are set; other fields stay at default.
    /// </summary>
    public struct Result
    {
        public bool Feasible;
        public int Segments;       // 1 또는 2
        public double a1;          // first  segment accel
        public double tau;         // first segment duration
        public double a2;          // second segment accel (감속이면 음수)
        public double sigma;       // second segment duration
        public double T;           // total time to merge
        public double vStar;       // merge speed
        public double sStar;       // shared position
        public string Note;

        public override string ToString()
        {
            return
              $"Feasible={Feasible}, Segments={Segments}, a1={a1:F6}, tau={tau:F6}, a2={a2:F6}, sigma={sigma:F6}, T={T:F6}, v*={vStar:F6}, s*={sStar:F6} | {Note}";
        }
    }

    /// <summary>
    /// 같은 라인에서 follower가 leader 뒤에 L=0으로 합류하는 시점/속도 계산(비탐색).
    /// 1구간 닫힌해를 우선 시도하고, 없으면 2구간(bang-bang) 닫힌해를 리턴.
    /// </summary>
    /// <param name="vb0">follower 초기 속도</param>
    /// <param name="sb0">follower 초기 위치(= leader S1)</param>
    /// <param name="ab">follower 감속도 크기(>0)</param>
    /// <param name="av0">leader 상수 속도 (a=0 가정)</param>
    /// <param name="aMin">허용 최소가속(감속이면 음수; 최대감속 크기는 에너지한계 반영)</param>
    /// <param name="aMax">허용 최대가속</param>
    public static Result Plan(
        double vb0, double sb0, double ab, double av0, double aMin, double aMax)
    {
        // -------------------------
        // 1) 1구간 닫힌해(우선, 가장 단순/빠름)
        //   tau=-2sb0/(vb0-av0), a1=ab- (vb0-av0)^2/(2 sb0)
        //   (조건: vb0 != av0, sb0·(vb0-av0) < 0, a1 ∈ [aMin,aMax])
        // -------------------------
        double s0 = sb0 - 0.0;
        // Positions and speeds are relative to the leader: s0 is the follower's offset, v0 its
        // relative speed.
        double v0 = vb0 - av0;
        {
            // A single phase needs the offset and relative speed of opposite sign. E.g. sb0 -2, v0
            // 1: tau = 4 and a1 = ab + 0.25.
            if (Math.Abs(v0) > 1e-9 && s0 * v0 < 0.0) // 실제로 recede
            {
                double tau = -2.0 * s0 / v0;                    // must be >0 → sb0 와 v0 부호 반대
                double a1Single = ab - (v0 * v0) / (2.0 * s0);
                if (a1Single >= aMin - 1e-6 && a1Single <= aMax + 1e-6)
                {
                    double vStar = vb0 + ab * tau;
                    double sStar = sb0 + vb0 * tau + 0.5 * ab * tau * tau;
                    return new Result
                    {
                        Feasible = true,
                        Segments = 1,
                        a1 = a1Single,
                        tau = tau,
                        a2 = 0.0,
                        sigma = 0.0,
                        T = tau,
                        vStar = vStar,
                        sStar = sStar,
                        Note = "1구간 닫힌해"
                    };
                }
            }
        }

        // -------------------------
        // 2) 2구간 닫힌해: a1=aMax, a2=aMin (비탐색)
        // -------------------------
        // 정의
        double a1 = aMax;
        double a2 = aMin;
        // g and H are ab minus each bound; the two-phase formulas divide by H and by H - g.
        double g = ab - a1;                    // >0 기대(감속 캡 > a_max)
        double H = ab - a2;

        // 특이점/무의미 케이스는 불가 처리
        if (Math.Abs(H) < 1e-9 || Math.Abs(H - g) < 1e-9)
        {
            return new Result
            {
                Feasible = false,
                Segments = 0,
                Note = "u2=0 또는 u2=u1 (병행가속)으로 2구간 닫힌해 불가"
            };
        }

        // 2차식 계수
        double B = (2.0 * H * s0 - v0 * v0) / (H - g);
        double A = g;
        double bb = 2.0 * v0;
        double D = bb * bb - 4.0 * A * B;

        if (D < -1e-9)
        {
            return new Result
            {
                Feasible = false,
                Segments = 0,
                Note = "판별식<0: 해당 a1/a2로 실해 없음"
            };
        }
        D = Math.Max(0.0, D);
        double sqrtD = Math.Sqrt(D);

        // 근후보
        double r1 = 2.0 * A, r2 = 2.0 * A;
        // Both roots share the denominator 2g; g near zero leaves them NaN, which the selection
        // below treats as no root.
        double tau1 = (Math.Abs(r1) < 1e-9) ? double.NaN : (-bb + sqrtD) / r1;
        double tau2 = (Math.Abs(r2) < 1e-9) ? double.NaN : (-bb - sqrtD) / r2;

        // The smaller positive root is taken, giving the earlier merge.
        double tauSel = double.NaN;
        // 양(+)만 유효
        if (tau1 > 1e-9 && tau2 > 1e-9) tauSel = Math.Min(tau1, tau2);
        else if (tau1 > 1e-9) tauSel = tau1;
        else if (tau2 > 1e-9) tauSel = tau2;

        if (double.IsNaN(tauSel))
        {
            return new Result
            {
                Feasible = false,
                Segments = 0,
                Note = "양의 τ 해 없음"
            };
        }

        // σ
        double sigma = -(v0 + g * tauSel) / H;
        // The second phase must last longer than 1e-9; a shorter or negative sigma rejects this
        // a1/a2 pair.
        if (sigma <= 1e-9)
        {
            return new Result
            {
                Feasible = false,
                Segments = 0,
                Note = "σ<=0: 해당 a1/a2 불가"
            };
        }

        // T is the total merge time; vStar and sStar follow the ab motion over T.
        double T = tauSel + sigma;

        // 합류 시 v*, s*
        double vMerge = vb0 + ab * T;
        double sMerge = sb0 + vb0 * T + 0.5 * ab * T * T;

        // 구간별 적분값
        double vL_end = av0 + a1 * tauSel;
        double sL_end = 0.0 + av0 * tauSel + 0.5 * a1 * tauSel * tauSel;

        // The two phases are integrated separately and compared with vMerge and sMerge; a mismatch
        // over 1e-6 rejects the plan.
        double vFollow_end = vL_end + a2 * sigma;
        double sFollow_end = sL_end + vL_end * sigma + 0.5 * a2 * sigma * sigma;

        // 검증(오차 허용)
        if (Math.Abs(vFollow_end - vMerge) > 1e-6 ||
            Math.Abs(sFollow_end - sMerge) > 1e-6)
        {
            return new Result
            {
                Feasible = false,
                Segments = 0,
                Note = "수치 검증 실패(희박)"
            };
        }

        return new Result
        {
            Feasible = true,
            Segments = 2,
            a1 = a1,
            tau = tauSel,
            a2 = a2,
            sigma = sigma,
            T = T,
            vStar = vMerge,
            sStar = sMerge,
            Note = "2구간 닫힌해 (비탐색, bang-bang)"
        };
    }
}
