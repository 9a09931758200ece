using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Jalvatia.Model
{
    public sealed class Line
    {
        public uint Id { get; }
        public double Length { get; }
        public double Vmax { get; }

        public Line(uint id, double length, double vmax)
        {
            Id = id;
            Length = length; // >=0
            Vmax = vmax; // >0
        }
    }

    public sealed class PathSeg
    {
        public Line Line { get; }
        public double S0 { get; }  // [0..line.Length]
        public double S1 { get; }  // [0..line.Length], S0<S1

        /// <summary>
        /// Never negative; the constructor already requires S0 &lt; S1, so this is S1 - S0.
        /// </summary>
        public double L => Math.Max(0.0, S1 - S0);

        public PathSeg(Line line, double s0, double s1)
        {
            Line = line ?? throw new ArgumentNullException(nameof(line));
            // S1 may overshoot the line length by up to 1e-9 to absorb rounding; S0 == S1 is
            // rejected.
            if (s0 < 0 || s1 < 0 || s0 >= s1 || s1 > line.Length + 1e-9)
                throw new ArgumentException("Invalid segment range.");
            S0 = s0; S1 = s1;
        }
    }

    // 속도 밴드: vmin이상 vmax이하에서 acc/dec
    public sealed class SpeedBand
    {
        public double VMin { get; }
        public double VMax { get; }
        public double Accel { get; }   // m/s²
        public double Decel { get; }   // m/s²

        public SpeedBand(double vmin, double vmax, double accel, double decel)
        {
            // Bands need VMin >= 0, VMax > VMin and strictly positive rates, since the distance
            // formulas divide by 2·Accel or 2·Decel.
            if (vmin < 0 || vmax <= vmin) throw new ArgumentException("Bad band range");
            if (accel <= 0 || decel <= 0) throw new ArgumentOutOfRangeException("acc/dec > 0");
            VMin = vmin; VMax = vmax; Accel = accel; Decel = decel;
        }
    }

    public sealed class OhtSpec
    {
        public double MaxSpeed { get; }                       // VehicleTypeSpec.speed (m/s)
        /// <summary>
        /// Loops walk Bands in list order and stop at the first band starting at or above the
        /// target speed, so the list must be ascending; speeds not covered by any band add no
        /// distance.
        /// </summary>
        public IReadOnlyList<SpeedBand> Bands { get; }        // 속도 밴드들 (vmin→vmax 순서로 오름차순)
        public OhtSpec(double maxSpeed, IReadOnlyList<SpeedBand> bands)
        {
            if (maxSpeed <= 0) throw new ArgumentOutOfRangeException(nameof(maxSpeed));
            if (bands == null || bands.Count == 0) throw new ArgumentException("bands empty");
            MaxSpeed = maxSpeed; Bands = bands;
        }
    }

    public sealed class SegKinematics
    {
        public uint LineId { get; init; }
        public double S0 { get; init; }
        public double S1 { get; init; }
        public double VIn { get; init; }
        public double VOut { get; init; }
        public double AUsed { get; init; }   // +acc, -dec, 0 (cruise)
        public string Phase { get; init; } // "accel" / "cruise" / "decel"
    }

    /// <summary>
    /// 인접 선분 접합 속도(카인매틱 조건) 하에서 구간별 vmax만으로 동역학 최소시간 프로파일(분해) 계산
    ///
    /// 핵심:
    /// - 접합 속도(오른쪽→왼쪽): 브레이크 가능 조건으로 vcap 계산
    /// - 접합 속도(왼쪽→오른쪽): 가속 가능 조건으로 vin 계산
    /// - 각 구간은 [vin → vcap → vout]을 가속/등속/감속 조각으로 밴드별 분해
    /// </summary>
    public static class MinTimeProfilePiecewise
    {
        /// <summary>
        /// Returns phase pieces for all segments in path order. A null or empty path yields an
        /// empty list; negative vStart or vEnd throws.
        /// </summary>
        public static List<SegKinematics> Compute(
            IReadOnlyList<PathSeg> path,
            OhtSpec oht,
            double vStart,
            double vEnd)
        {
            if (path == null || path.Count == 0) return new List<SegKinematics>();
            if (vStart < 0 || vEnd < 0) throw new ArgumentOutOfRangeException();

            int n = path.Count;

            // 구간별 유효 vmax = min(line.Vmax, oht.MaxSpeed)
            double[] vmaxPath = new double[n];
            for (int i = 0; i < n; i++)
                vmaxPath[i] = Math.Min(path[i].Line.Vmax, oht.MaxSpeed);

            // ---------- 1) vcap(접합 최대 진입속도): 오른쪽→왼쪽 ----------
            double[] vcap = new double[n];
            {
                double vEndReq = vEnd; // 마지막 진출 제약
                // Backward pass: vcap[i] is the highest entry speed into segment i from which
                // braking still meets the next segment's cap, or vEnd at the end. E.g. vEnd 0, L 2
                // m, one band over [0,3] with Decel 1 m/s² and limit 3: vcap = sqrt(2·1·2) = 2.
                for (int i = n - 1; i >= 0; i--)
                {
                    double vcapi = ReachableVInByBrake_Piecewise(
                        vOut: vEndReq,
                        L: path[i].L,
                        vmaxLine: vmaxPath[i],
                        oht: oht);

                    vcap[i] = vcapi;       // i-1의 진출 상한
                    vEndReq = vcapi;
                }
            }

            // ---------- 2) vin(접합 실제배분): 왼쪽→오른쪽 ----------
            double[] vin = new double[n];
            {
                double vCur = Math.Min(vStart, oht.MaxSpeed); // 시작의 클립
                // Forward pass: entry speed is the lowest of what the previous segment could
                // reach, this segment's limit and its braking cap. vCur then becomes the exit
                // speed reachable by accelerating over the segment.
                for (int i = 0; i < n; i++)
                {
                    double cap = Math.Min(vmaxPath[i], vcap[i]); // 접합 상한
                    double vinI = Math.Min(vCur, vmaxPath[i]);    // 구간 캡 기준 1차 진입

                    // 최종 진입은 항상 접합 상한을 넘지 않도록.
                    double vinFinal = Math.Min(vinI, cap);
                    vin[i] = vinFinal;

                    // 이 구간에서 실제로 도달 가능한 진출 속도
                    vCur = ReachableVOutByAccel_Piecewise(
                        vIn: vinFinal,
                        L: path[i].L,
                        vmaxLine: vmaxPath[i],
                        oht: oht);
                }
            }

            // ---------- 3) 구간별 동역학 분해 (a → cruise → a/0/d) ----------
            var outputList = new List<SegKinematics>(n * 3);

            for (int i = 0; i < n; i++)
            {
                var seg = path[i];
                double vMag = vin[i];
                // Inner segments exit at the next entry speed; the last exits at the lower of
                // vEnd, its limit and what acceleration can reach.
                double vOut = (i < n - 1) ? vin[i + 1] : Math.Min(Math.Min(vEnd, vmaxPath[i]),
                    ReachableVOutByAccel_Piecewise(vin[i], seg.L, vmaxPath[i], oht));

                // 밴드별 분해 수행
                double L = seg.L;
                // Pieces are built against the segment limit, not vcap[i]; the junction caps only
                // enter through vin and vOut.
                double vcapI = vmaxPath[i]; // 구간 최대 속도
                var decomposed = DecomposeLocalPhases(
                    lineId: seg.Line.Id,
                    segS0: seg.S0,
                    L: L,
                    vin: vMag,
                    vout: vOut,
                    vcap: vcapI,
                    oht: oht);

                outputList.AddRange(decomposed);
            }

            return outputList;
        }

        /// <summary>
        /// 한 구간에서 [vin → vcap → vout]을 가속·등속·감속 조각으로 분해.
        /// 거리가 충분하면 남는 거리를 등속으로, 부족하면 이분탐색으로 도달 가능한 최고속도를 구한다.
        /// 가속/감속 구간은 밴드 경계에서 잘라 밴드별 가감속을 사용.
        /// </summary>
        private static List<SegKinematics> DecomposeLocalPhases(
            uint lineId,
            double segS0,
            double L,
            double vin,
            double vout,
            double vcap,
            OhtSpec oht)
        {
            var list = new List<SegKinematics>(4);

            // 구간 길이가 0이면 단일 cruise 조각
            if (L <= 0)
            {
                list.Add(new SegKinematics
                {
                    LineId = lineId,
                    S0 = segS0,
                    S1 = segS0,
                    VIn = vin,
                    VOut = vout,
                    AUsed = 0.0,
                    Phase = "cruise"
                });
                return list;
            }

            // 1) accel d_s(vin→vcap) + decel d_g(vcap→vout)
            double dMin = DistAcc(vin, vcap, oht) + DistDec(vcap, vout, oht);

            // 2) 거리 충분 여부에 따라 cruise 길이 또는 최고속도 결정
            double vcapEff = vcap;
            double cruiseD = 0.0;

            // The 1e-12 slack keeps a just-fitting segment on the cruise path instead of
            // bisecting.
            if (dMin <= L + 1e-12)
            {
                // 충분: 남는 거리는 cruise
                vcapEff = vcap;
                cruiseD = Math.Max(0.0, L - dMin);
            }
            else
            {
                // 부족: 이분탐색으로 도달 가능한 최고속도
                double lo = Math.Max(vin, vout);
                double hi = vcap;
                // Bisection starts from the higher end speed and shrinks the bracket by 2^40 over
                // 40 rounds; the result is the midpoint of the final bracket.
                for (int it = 0; it < 40; ++it)
                {
                    double mid = 0.5 * (lo + hi);
                    double needed = DistAcc(vin, mid, oht) + DistDec(mid, vout, oht);
                    if (needed <= L) lo = mid; else hi = mid; // lo는 항상 feasible
                }
                vcapEff = 0.5 * (lo + hi);
                cruiseD = 0.0;
            }

            // 3) 가속 → cruise → 감속 조각 생성
            double s = segS0;
            // Accel and decel pieces are emitted only when the peak clears the end speed by more
            // than 1e-12.
            if (vcapEff > vin + 1e-12)
                s = EmitAccelPieces(list, lineId, s, vin, vcapEff, oht);

            // Cruise shorter than 1e-9 is dropped rather than stored as a near-zero piece.
            if (cruiseD > 1e-9)
            {
                list.Add(new SegKinematics
                {
                    LineId = lineId,
                    S0 = s,
                    S1 = s + cruiseD,
                    VIn = vcapEff,
                    VOut = vcapEff,
                    AUsed = 0.0,
                    Phase = "cruise"
                });
                s += cruiseD;
            }

            if (vcapEff > vout + 1e-12)
                s = EmitDecelPieces(list, lineId, s, vcapEff, vout, oht);

            // 누적오차 방지: 마지막 조각의 S1을 segment 끝에 스냅
            if (list.Count > 0)
            {
                double targetEnd = segS0 + L;
                // SegKinematics is init-only, so the last piece is rebuilt with S1 moved to the
                // segment end; drift under 1e-7 is left.
                if (Math.Abs(list[^1].S1 - targetEnd) > 1e-7)
                {
                    var last = list[^1];
                    list[^1] = new SegKinematics
                    {
                        LineId = last.LineId,
                        S0 = last.S0,
                        S1 = targetEnd,
                        VIn = last.VIn,
                        VOut = last.VOut,
                        AUsed = last.AUsed,
                        Phase = last.Phase
                    };
                }
            }

            return list;
        }

        // 밴드 거리 계산(가속: v1<v2)
        private static double DistAcc(double v1, double v2, OhtSpec oht)
        {
            // Distance to speed up from v1 to v2, summing v² differences over 2·Accel per band.
            // E.g. bands [0,1] at 0.5 and [1,3] at 1: DistAcc(0,2) = 1/1 + 3/2 = 2.5.
            if (v2 <= v1 + 1e-12) return 0.0;
            double d = 0.0;
            for (int i = 0; i < oht.Bands.Count; i++)
            {
                var bd = oht.Bands[i];
                if (v2 <= bd.VMin) break;
                double a = Math.Max(v1, bd.VMin);
                double b = Math.Min(v2, bd.VMax);
                if (b > a) d += (b * b - a * a) / (2.0 * bd.Accel);
            }
            return d;
        }

        // 밴드 거리 계산(감속: v1>v2)
        private static double DistDec(double v1, double v2, OhtSpec oht)
        {
            // Mirror of DistAcc using Decel; returns zero unless v1 exceeds v2.
            if (v1 <= v2 + 1e-12) return 0.0;
            double d = 0.0;
            for (int i = 0; i < oht.Bands.Count; i++)
            {
                var bd = oht.Bands[i];
                if (v1 <= bd.VMin) break;
                double a = Math.Min(v1, bd.VMax);
                double b = Math.Max(v2, bd.VMin);
                if (a > b) d += (a * a - b * b) / (2.0 * bd.Decel);
            }
            return d;
        }

        // [vStart → vEnd] 가속 구간을 밴드별 조각으로 생성
        // vStart..vEnd ⊂ [vmin_low .. vmax_high]
        private static double EmitAccelPieces(
            List<SegKinematics> outList,
            uint lineId,
            double s,
            double vStart,
            double vEnd,
            OhtSpec oht)
        {
            double v = vStart;

            for (int i = 0; i < oht.Bands.Count; i++)
            {
                var bd = oht.Bands[i];
                // Pieces chain band by band: each starts at the previous piece's end speed, and
                // bands below vStart or above vEnd are skipped.
                if (v >= vEnd - 1e-12) break;

                double a1 = Math.Max(bd.VMin, v);
                double b1 = Math.Min(bd.VMax, vEnd);
                if (b1 <= a1) continue;

                // 이번 밴드 a로 b1에 도달할 수 있는 거리
                double dL = (b1 * b1 - a1 * a1) / (2.0 * bd.Accel);

                outList.Add(new SegKinematics
                {
                    LineId = lineId,
                    S0 = s,
                    S1 = s + dL,
                    VIn = a1,
                    VOut = b1,
                    AUsed = bd.Accel,
                    Phase = "accel"
                });
                s += dL;
                v = b1;
            }
            return s;
        }

        // [vStart → vEnd] 감속 구간을 밴드별 조각으로 생성
        // vStart ⊂ [vmin_low .. vmax_high], vEnd<vStart
        private static double EmitDecelPieces(
            List<SegKinematics> outList,
            uint lineId,
            double s,
            double vStart,
            double vEnd,
            OhtSpec oht)
        {
            double v = vStart;

            // 위(high speed)에서 아래(low speed)로 내려가는 밴드부터
            for (int i = oht.Bands.Count - 1; i >= 0; i--)
            {
                var bd = oht.Bands[i];
                if (v <= vEnd + 1e-12) break;

                double a1 = Math.Min(bd.VMax, v);
                double b1 = Math.Max(bd.VMin, vEnd);
                if (a1 <= b1) continue;

                // 이번 밴드 d로 b1(목표)에 도달할 수 있는 거리
                double dL = (a1 * a1 - b1 * b1) / (2.0 * bd.Decel);

                outList.Add(new SegKinematics
                {
                    LineId = lineId,
                    S0 = s,
                    S1 = s + dL,
                    VIn = a1,
                    VOut = b1,
                    AUsed = -bd.Decel,
                    Phase = "decel"
                });
                s += dL;
                v = b1;
            }
            return s;
        }

        /// <summary>
        /// 감속 경로: 길이 L 구간 끝에서 vOut이 되려면 허용되는 최대 진입속도 vIn.
        /// vOut에서 시작해 밴드를 낮은 쪽부터 올라가며 밴드별 감속도로 거리를 소비하고,
        /// 남은 거리가 밴드 하나보다 짧으면 vi² = lo² + 2·Decel·d 로 계산.
        /// </summary>
        public static double ReachableVInByBrake_Piecewise(
            double vOut, double L, double vmaxLine, OhtSpec oht)
        {
            // Zero length gives no braking room, so entry can be no higher than exit or the limit.
            if (L <= 0)
                return Math.Min(vOut, Math.Min(vmaxLine, oht.MaxSpeed));

            double vmax = Math.Min(vmaxLine, oht.MaxSpeed);
            double cur = ClampNonNeg(vOut);
            double capMax = vmax;
            double d = L;

            for (int i = 0; i < oht.Bands.Count; i++)
            {
                var bd = oht.Bands[i];
                if (cur >= capMax) break;

                double lo = Math.Max(bd.VMin, cur);
                double hi = Math.Min(bd.VMax, capMax);
                if (hi <= lo) continue;

                double band = (hi * hi - lo * lo) / (2.0 * bd.Decel);
                // The 1e-15 slack lets a band that exactly uses the remaining distance be crossed
                // whole.
                if (band <= d + 1e-15)
                {
                    d -= band;
                    cur = hi;           // 밴드 끝까지 올릴 수 있음
                    if (d <= 1e-12) break;
                    // d가 남았으면 다음 밴드로
                }
                else
                {
                    // d 내에서 밴드 부분 사용: vi = sqrt(lo^2 + 2·Decel·d)
                    double vi = lo * lo + 2.0 * bd.Decel * d;
                    cur = Math.Sqrt(Math.Max(0.0, vi));
                    d = 0.0;
                    break;
                }
            }
            // The result never exceeds the segment limit and is never negative.
            return ClampAtMost(cur, vmax);
        }

        /// <summary>
        /// 가속 경로: vIn으로 시작해 길이 L 구간에서 도달 가능한 진출속도 vOut.
        /// 밴드를 낮은 쪽부터 올라가며 밴드별 가속도로 거리를 소비하고, vmax로 제한.
        /// </summary>
        public static double ReachableVOutByAccel_Piecewise(
            double vIn, double L, double vmaxLine, OhtSpec oht)
        {
            if (L <= 0)
                return Math.Min(vIn, Math.Min(vmaxLine, oht.MaxSpeed));

            double vmax = Math.Min(vmaxLine, oht.MaxSpeed);
            double cur = ClampNonNeg(vIn);
            double capMax = vmax;
            double d = L;

            for (int i = 0; i < oht.Bands.Count; i++)
            {
                var bd = oht.Bands[i];
                if (cur >= capMax) break;

                double lo = Math.Max(bd.VMin, cur);
                double hi = Math.Min(bd.VMax, capMax);
                if (hi <= lo) continue;

                double band = (hi * hi - lo * lo) / (2.0 * bd.Accel);
                if (band <= d + 1e-15)
                {
                    d -= band;
                    cur = hi;           // 올라갈 수 있는 데에 끝까지
                    if (d <= 1e-12) break;
                    // d가 남았으면 다음 윗 밴드로
                }
                else
                {
                    // d 내에서 밴드 부분 사용: vi = sqrt(lo^2 + 2·Accel·d)
                    double vi = lo * lo + 2.0 * bd.Accel * d;
                    cur = Math.Sqrt(Math.Max(0.0, vi));
                    d = 0.0;
                    break;
                }
            }
            return ClampAtMost(cur, vmax);
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static double ClampNonNeg(double v) => v < 0.0 ? 0.0 : v;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static double ClampAtMost(double v, double vmax) => (v > vmax) ? vmax : ((v < 0.0) ? 0.0 : v);
    }
}
