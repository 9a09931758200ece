/*
 * Runs one polling loop per simulated object (conveyor, stocker, IROCV equipment, OHT, shuttle and
 * stocker crane). Every 100 ms each loop reads the object's counters, turns them into label/value
 * string rows and hands them to RTUpdate with the object's name. A loop ends once the form is
 * disposed or the object's NeedUpdate turns false. Rates and ratios divide by
 * SimEngine.Instance.TimeNow in seconds and fall back to zero at time zero. Rows are built on the
 * first pass and afterwards only while Animation_Tog_Switch is set; the pass counter goes to
 * RTUpdate by reference, so what RTUpdate writes to it also affects that gate.
 */
using Jalvatia.Model.Base;
using Jalvatia.Database;
using Jalvatia.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using System.Drawing.Drawing2D;
using Simulation.Engine;
using Simulation;
using Microsoft.AspNetCore.SignalR.Client;
using System.Threading.Tasks;
using OpenTK.Graphics;
using Logger;

namespace Jalvatia.Simulation.UI
{
    public partial class MainFrame : DevExpress.XtraBars.Ribbon.RibbonForm
    {

        /// <summary>
        /// Polls a conveyor's statistics and publishes them as rows. Claim counts combine parts
        /// already sent out (v1), parts on the belt now (v2) and parts at its arrival ports (v3).
        /// Being async void, it returns to the caller at the first await, and the loop continues on
        /// its own.
        /// </summary>
        async void StartUpdatingAsync_Conveyor(Conveyor conv)
        {
            // Pass counter shared with RTUpdate by reference. At 0 the rows are built even when
            // Animation_Tog_Switch is off, so the first snapshot always appears.
            int i = 0;
            // Both conditions are checked before every pass, so disposing the form or clearing
            // NeedUpdate stops the loop within one 100 ms delay.
            while (!IsDisposed && conv.NeedUpdate)
            {
                // After the first pass, rows are rebuilt only while animation is switched on; the
                // loop keeps waking every 100 ms either way.
                if (i == 0 || Animation_Tog_Switch)
                {
                    long v1 = conv.DicOutCnt[PART_TYPE.WT];
                    int v2 = conv.EnteredEntities.Count;
                    int v3 = conv.ArrivedPorts.Count;
                    // The long history count is summed with the two int counts and cast to int.
                    // For example 120 sent + 5 on belt + 3 arriving gives 128 total claims, with 8
                    // current claims.
                    int SendCNT = (int)(v1 + v2 + v3);
                    int arrivalCNT = (int)(v2 + v3);
                    // Claims per simulated hour: with SendCNT 128 at 7200 s this is 128 / 2 = 64.
                    // At time zero the string "0" is used instead of dividing by zero.
                    var avgClaimCnt = SimEngine.Instance.TimeNow.ToSecond()==0 ? "0" : Math.Round(SendCNT / (SimEngine.Instance.TimeNow.ToSecond() / 3600), 2).ToString();
                    var outCnt = conv.Capa;
                    //staytime
                    var sumST = Math.Round(conv.DicSumStayTime[PART_TYPE.WT], 2);
                    // Average stay uses the already rounded sum divided by the count of parts sent
                    // out. For example 600.5 s over 120 parts gives 5.0; with no parts sent out it
                    // shows 0.
                    var avgST = v1 != 0 ? Math.Round(sumST / v1, 2) : 0;

                    var minValue = conv.MinInCnt;
                    var maxValue = conv.MaxInCnt;
                    // The utilization fraction from GetUtilization is scaled to a percentage with
                    // two decimals, e.g. 0.4567 becomes "45.67%".
                    var utilization = (Math.Round(conv.GetUtilization() * 100, 2)).ToString() + "%";
                    var avgWaitTime = Math.Round(conv.GetAvgWaitObjTime(PART_TYPE.WT), 2);
                    var sumWaitTime = Math.Round(conv.DicSumWaitPartTime[PART_TYPE.WT], 2);
                    var allWaitCnt = conv.DicWaitObjAllCnt[PART_TYPE.WT];
                    // Spare room counts only parts on the belt now against Capa; parts still at
                    // the arrival ports are not subtracted.
                    var spareCnt = outCnt - v2;
                    // Row order here is display order. Names starting with "-" follow the total
                    // they break down, e.g. the three part counts under AllClaimCnt.
                    var listST = new List<KeyValuePair<string, string>>();
                    listST.Add(new KeyValuePair<string, string>("AllClaimCnt", SendCNT.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-HistoryPartCnt", v1.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-CurPartCnt",  v2.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-CommingPartCnt", v3.ToString()));
                    listST.Add(new KeyValuePair<string, string>("CurClaimCnt", arrivalCNT.ToString()));
                    listST.Add(new KeyValuePair<string, string>("AvgClaimCnt", avgClaimCnt.ToString()));
                    listST.Add(new KeyValuePair<string, string>("Capa", outCnt.ToString()));

                    listST.Add(new KeyValuePair<string, string>("AvgStayTime", avgST.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-StaySumTime", sumST.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-StayCnt", v1.ToString()));

                    listST.Add(new KeyValuePair<string, string>("MaxClaimCnt", maxValue.ToString()));
                    listST.Add(new KeyValuePair<string, string>("MinClaimCnt", minValue.ToString()));
                    listST.Add(new KeyValuePair<string, string>("Utilization", utilization));
                    listST.Add(new KeyValuePair<string, string>("AvgClaimWaitTime", avgWaitTime.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-ClaimWaitSumTime", sumWaitTime.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-ClaimWaitCnt", allWaitCnt.ToString()));
                    listST.Add(new KeyValuePair<string, string>("ClaimSpareCnt", spareCnt.ToString()));
                    // RTUpdate gets the conveyor name as the row set's key and may change i for
                    // the next gate check.
                    RTUpdate(conv.Name, listST, ref i);
                }

                // Awaiting rather than blocking lets other work proceed between passes; the
                // interval is fixed at 100 ms of wall time, not simulation time.
                await Task.Delay(100);
            }
        }
        /// <summary>
        /// Polls a stocker. Most figures come from its CS object read as SCS. When CS is null those
        /// figures fall back to 0 or "-", and the zone rows are left out.
        /// </summary>
        async void StartUpdatingAsync_STK(Stocker stk)
        {
            int i = 0;


            while (!IsDisposed && stk.NeedUpdate)
            {

                // Same first-pass-or-animation gate as the conveyor loop.
                if (i == 0 || Animation_Tog_Switch)
                {

                    /// 스토커 정보
                    uint v1 = stk.CS == null ? 0 : (stk.CS as SCS).OutPartCnt;
                    // The cast with as would give null if CS were not an SCS, so these reads
                    // expect CS to be either null or an SCS.
                    uint v2 = stk.CS == null ? 0 : (stk.CS as SCS).CurPartCnt;
                    // Parts heading to this stocker come from the MES table keyed by stocker ID. A
                    // stocker with no entry counts 0, which avoids a missing-key lookup.
                    uint v3 = (uint)(FactoryManager.Instance.MES.DicSTKCommingParts.ContainsKey(stk.ID) ? FactoryManager.Instance.MES.DicSTKCommingParts[stk.ID].Count : 0);
                    // Unlike the conveyor loop, these counts stay uint, so the totals and the
                    // per-hour rate below are computed from unsigned values.
                    var SendCNT = v1 + v2 + v3; //배출된 PART수 + 대기중 파트 수 + 저장소로 향하는 차량 수(skidin model의 commingPart 정보)
                    var arrivalCNT = v2 + v3;
                    var avgClaimCnt = SimEngine.Instance.TimeNow.ToSecond() == 0 ? "0" : Math.Round(SendCNT / (SimEngine.Instance.TimeNow.ToSecond() / 3600), 2).ToString();
                    var maxValue = stk.CS == null ? 0 : (stk.CS as SCS).AllCapa; // 총 용량 
                    //staytime
                    double sumST = 0;
                    uint stCnt = 0;
                    // AgvStayTime returns the average and also fills sumST and stCnt through the
                    // ref arguments. sumST is then rounded separately for its own row.
                    var avgST = stk.CS == null ? 0 : Math.Round((stk.CS as SCS).AgvStayTime(ref sumST, ref stCnt), 2); // 평균 대기시간
                    sumST = Math.Round(sumST, 2); // 총 대기시간
                    var maxClaimValue = stk.CS == null ? 0 : (stk.CS as SCS).MaxClaimCnt;
                    var minClaimValue = stk.CS == null ? 0 : (stk.CS as SCS).MinClaimCnt;
                    minClaimValue = minClaimValue == 0 ? 0 : stk.CS == null ? 0 : (stk.CS as SCS).MinClaimCnt;

                    var utilizationInfo = stk.CS == null ? default : (stk.CS as SCS).Utilization;
                    // Utilization is a tuple shown as "Item2 / Item3 [Item1 as %]". For example
                    // (0.25, 5, 20) displays "5 / 20 [25%]". A null CS shows "-".
                    var utilization = stk.CS == null ? "-" : utilizationInfo.Item2.ToString() + " / " + utilizationInfo.Item3.ToString() + " [" + (Math.Round(utilizationInfo.Item1 * 100, 2)).ToString() + "%]";
                    var avgWaitTime = stk.CS == null ? "-" : Math.Round((stk.CS as SCS).Stocker.GetAvgWaitObjTime4Stk(), 2).ToString();

                    // Spare room here subtracts both stored and incoming parts from total
                    // capacity, e.g. 40 − (12 + 3) = 25.
                    var spareCnt = maxValue - arrivalCNT; //여유 공간 = 총 용량 - 대기중 파트

                    var listST = new List<KeyValuePair<string, string>>();
                    listST.Add(new KeyValuePair<string, string>("AllClaimCnt", SendCNT.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-HistoryPartCnt", v1.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-CurPartCnt", v2.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-CommingPartCnt", v3.ToString()));
                    listST.Add(new KeyValuePair<string, string>("CurClaimCnt", arrivalCNT.ToString()));
                    listST.Add(new KeyValuePair<string, string>("AvgClaimCnt", avgClaimCnt.ToString()));
                    listST.Add(new KeyValuePair<string, string>("Capa", maxValue.ToString()));

                    listST.Add(new KeyValuePair<string, string>("AvgStayTime", avgST.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-StaySumTime", sumST.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-StayCnt", v1.ToString()));

                    listST.Add(new KeyValuePair<string, string>("MaxClaimCnt", maxClaimValue.ToString()));
                    listST.Add(new KeyValuePair<string, string>("MinClaimCnt", minClaimValue.ToString()));
                    listST.Add(new KeyValuePair<string, string>("Utilization", utilization));
                    // Zone내 빈공간 추가
                    for (int j = 0; stk.CS != null && j < (stk.CS as SCS).ZoneUtil.Count; j++)
                    {
                        // Each zone entry pairs a key with the same three-part tuple as the
                        // stocker total. It becomes a "zone: key" row placed right after the
                        // overall Utilization row.
                        var item = (stk.CS as SCS).ZoneUtil[j];

                        var utilizationZone = stk.CS == null ? "-" : item.Value.Item2.ToString() + " / " + item.Value.Item3.ToString() + " [" + (Math.Round(item.Value.Item1 * 100, 2)).ToString() + "%]";
                        listST.Add(new KeyValuePair<string, string>("zone: " + item.Key, utilizationZone));
                    }
                    listST.Add(new KeyValuePair<string, string>("AvgClaimWaitTime", avgWaitTime.ToString()));
                    listST.Add(new KeyValuePair<string, string>("ClaimSpareCnt", spareCnt.ToString()));
                    // Stocker rows are keyed by stk.Name, and the zone rows vary in number with
                    // ZoneUtil.Count.
                    RTUpdate(stk.Name, listST, ref i);
                }
                await Task.Delay(100);


            }

        }

        //OCV & IROCV
        async void StartUpdatingAsync_IROCV(IROCV eqp)
        {
            // Polls an OCV/IROCV unit. Besides claim and stay figures it reports load-port wait
            // statistics and down-time figures, all for the WT part type.
            int i = 0;
            while (!IsDisposed && eqp.NeedUpdate)
            {
                if (i == 0 || Animation_Tog_Switch)
                {
                    // CurUtilLog is shown as the State row through its ToString.
                    var state = eqp.CurUtilLog;
                    var v1 = eqp.DicOutCnt[(PART_TYPE.WT)];
                    var v2 = (uint)(eqp.EnteredEntities.Count);
                    var v3 = (uint)0; // 설비로 운송중인 파트 입고대기가 없어서 0으로 해둠
                    // With v3 fixed at 0, the total claims are finished parts plus parts inside
                    // the unit, and current claims equal the parts inside.
                    var SendCNT = v1 + v2 + v3;
                    var arrivalCNT = v2 + v3;
                    var avgClaimCnt = SimEngine.Instance.TimeNow.ToSecond() == 0 ? "0" : Math.Round(SendCNT / (SimEngine.Instance.TimeNow.ToSecond() / 3600), 2).ToString();
                    // The stay sum is rounded before dividing by the finished count, e.g. 300.456
                    // → 300.46 / 4 = 75.12 (rounded again). With no finished parts it shows 0.
                    var avgStayTime = v1 == 0 ? 0 : Math.Round(Math.Round(eqp.DicSumStayTime[(PART_TYPE.WT)], 2) / v1, 2);


                    var maxValue = eqp.ImportBufferCapa;
                    var sumST = Math.Round(eqp.DicSumStayTime[(PART_TYPE.WT)], 2);
                    var minClaimValue = eqp.MinClaimCnt;
                    var maxClaimValue = eqp.MaxClaimCnt;
                    var utilization = Math.Round(eqp.GetUtilization() * 100,2).ToString() + "%";

                    //대기포트에 간 파트 정보 추가 (로드포트)
                    var avgWaitTime = Math.Round(eqp.GetAvgWaitObjTime(PART_TYPE.WT), 2);
                    var sumWaitTime = Math.Round(eqp.DicSumWaitPartTime[(PART_TYPE.WT)], 2);
                    var allWaitCnt = eqp.DicWaitObjAllCnt[(PART_TYPE.WT)];
                    var completeWaitCnt = eqp.DicCompleteWaitPartCnt[(PART_TYPE.WT)];
                    var currentWaitCnt = eqp.DicWaitObjCurCnt[(PART_TYPE.WT)];
                    var minWaitCnt = eqp.DicMinWaitClaimCnt[(PART_TYPE.WT)];
                    var maxWaitCnt = eqp.DicMaxWaitClaimCnt[PART_TYPE.WT];
                    var avgWaitCnt = "0";
                    if (SimEngine.Instance.TimeNow.ToSecond() != 0)
                    {
                        // Time-weighted average number waiting: total waits times average wait
                        // over elapsed seconds. For example 10 waits × 30 s / 600 s = 0.5 parts
                        // waiting on average.
                        avgWaitCnt = Math.Round(allWaitCnt * avgWaitTime / (SimEngine.Instance.TimeNow.ToSecond()), 2).ToString();
                    }

                    // Because v3 is 0, the spare count is the import buffer capacity cast to uint.
                    var spareCnt = (uint)maxValue - v3;


                    var equipDownCnt = eqp.EquipDownCnt;
                    // Average down time is the summed down time per down event, e.g. 90 s over 3
                    // downs = 30; with no downs it shows 0.
                    double equipDownAvgTime = equipDownCnt == 0 ? 0 : Math.Round(eqp.SumDownTime / equipDownCnt, 2);
                    var sumDownTime = Math.Round(eqp.SumDownTime, 2);
                    var downTime = "0%";
                    if (SimEngine.Instance.TimeNow.ToSecond() != 0)
                    {
                        // Down-time ratio is down seconds over elapsed seconds as a percentage,
                        // e.g. 60 s down after 1200 s gives "5%".
                        downTime = (Math.Round(sumDownTime / (SimEngine.Instance.TimeNow.ToSecond()) * 100, 2)).ToString() + "%";
                    }




                    // State comes first, then claim, stay, wait, spare and down rows, in that
                    // display order.
                    var listST = new List<KeyValuePair<string, string>>();
                    listST.Add(new KeyValuePair<string, string>("State", state.ToString()));
                    listST.Add(new KeyValuePair<string, string>("AllClaimCnt", SendCNT.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-HistoryPartCnt", v1.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-CurPartCnt", v2.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-CommingPartCnt", v3.ToString()));
                    listST.Add(new KeyValuePair<string, string>("CurClaimCnt", arrivalCNT.ToString()));
                    listST.Add(new KeyValuePair<string, string>("AvgClaimCnt", avgClaimCnt.ToString()));

                    listST.Add(new KeyValuePair<string, string>("AvgStayTime", avgStayTime.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-StaySumTime", sumST.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-StayCnt", v1.ToString()));

                    listST.Add(new KeyValuePair<string, string>("MaxClaimCnt", maxClaimValue.ToString()));
                    listST.Add(new KeyValuePair<string, string>("MinClaimCnt", minClaimValue.ToString()));
                    listST.Add(new KeyValuePair<string, string>("Utilization", utilization));

                    listST.Add(new KeyValuePair<string, string>("AvgClaimWaitTime", avgWaitTime.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-ClaimWaitSumTime", sumWaitTime.ToString()));
                    listST.Add(new KeyValuePair<string, string>("-ClaimWaitCompleteCnt", completeWaitCnt.ToString()));
                    listST.Add(new KeyValuePair<string, string>("ClaimWaitAllCnt", allWaitCnt.ToString()));
                    listST.Add(new KeyValuePair<string, string>("ClaimWaitCurCnt", currentWaitCnt.ToString()));
                    listST.Add(new KeyValuePair<string, string>("ClaimWaitAvgCnt", avgWaitCnt.ToString()));
                    listST.Add(new KeyValuePair<string, string>("ClaimWaitMaxCnt", maxWaitCnt.ToString()));
                    listST.Add(new KeyValuePair<string, string>("ClaimWaitMinCnt", minWaitCnt.ToString()));
                    // Spare
                    listST.Add(new KeyValuePair<string, string>("ClaimSpareCnt", spareCnt.ToString()));
                    // DOWN
                    listST.Add(new KeyValuePair<string, string>("EquipDownCnt", equipDownCnt.ToString()));
                    listST.Add(new KeyValuePair<string, string>("DownTimeRatio", downTime));
                    listST.Add(new KeyValuePair<string, string>("AvgDownTime", equipDownAvgTime.ToString()));
                    listST.Add(new KeyValuePair<string, string>("DownSumTime", sumDownTime.ToString()));
                    RTUpdate(eqp.Name, listST, ref i);
                }

                await Task.Delay(100);
            }
        }
        /// <summary>
        /// Polls an OHT vehicle. Its rows cover downs, utilization, battery, transport waits,
        /// transports and lift work. The shuttle and crane loops below produce the same row labels
        /// from their own counters.
        /// </summary>
        async void StartUpdatingAsync_OHT(Oht oht)
        {
            int i = 0;
            while (!IsDisposed && oht.NeedUpdate)
            {
                if (i == 0 || Animation_Tog_Switch)
                {
                    var list = new List<KeyValuePair<string, string>>();
                    // Every receive error and transport error counts as one down event for the
                    // count and average.
                    var downCnt = oht.ErrorReCV + oht.ErrorTrans;
                    var avgDownTime = downCnt == 0 ? 0 : Math.Round(oht.SumDownTime / downCnt, 2);
                    var sumDownTime = Math.Round(oht.SumDownTime, 2);
                    var downTime = "0%";
                    if (SimEngine.Instance.TimeNow.ToSecond() != 0)
                    {
                        // Same down-ratio formula as the equipment loop: down seconds over elapsed
                        // simulation seconds, times 100.
                        downTime = (Math.Round(sumDownTime / (SimEngine.Instance.TimeNow.ToSecond()) * 100, 2)).ToString() + "%";
                    }




                    var utilization = Math.Round(oht.GetUtilization() * 100, 2).ToString() + "%";
                    // Remaining battery time is the current charge divided by the consumption
                    // weight, e.g. 50 / 0.5 = 100. No zero guard applies here, unlike the averages
                    // below.
                    var remainBatteryTime = Math.Round((oht.CurBattery / oht.BatteryConsumeWeight), 2).ToString();
                    var transChangeBatteryCnt = oht.ChangeBatteryCnt;

                    // Wait and transport averages are read as already computed by the vehicle for
                    // WT rather than derived here; only rounding is applied.
                    var avgTransWaitTime = Math.Round(oht.DicAvgWaitTime[PART_TYPE.WT], 2);
                    var addTransWaitTime = Math.Round(oht.DicSumWaitTime[PART_TYPE.WT], 2);
                    var countTransWait = oht.DicCntTransWait[PART_TYPE.WT];
                    var avgTransTime = Math.Round(oht.DicAvgTransTime[PART_TYPE.WT], 2);
                    var sumTransTime = Math.Round(oht.DicSumTransTime[PART_TYPE.WT], 2);
                    var sumTransCnt = oht.DicCntTrans[PART_TYPE.WT];
                    // Lift work counts every pick and every place as one operation each, e.g. 7
                    // picks + 5 places = 12.
                    var sumLiftWorkCnt = oht.SumPickCnt + oht.SumPlaceCnt;
                    var sumLiftPickCnt = oht.SumPickCnt;
                    var sumLiftPlaceCnt = oht.SumPlaceCnt;
                    var avgLiftPickTime = oht.SumPickCnt == 0 ? 0 : Math.Round(oht.SumPickTime / oht.SumPickCnt, 2);
                    var avgPlaceTime = oht.SumPlaceCnt == 0 ? 0 : Math.Round(oht.SumPlaceTime / oht.SumPlaceCnt, 2);
                    // Same expression as avgLiftPickTime, so the AvgLiftPickTime and
                    // AvgLifPickTime rows show one value.
                    var avgPickTime = oht.SumPickCnt == 0 ? 0 : Math.Round(oht.SumPickTime / oht.SumPickCnt, 2);
                    var sumLiftTime = Math.Round(oht.SumPickTime + oht.SumPlaceTime, 2);
                    // The overall lift average uses the rounded combined time, e.g. (70 + 40) s
                    // over 12 operations = 9.17.
                    var avgLiftTime = sumLiftWorkCnt == 0 ? 0 : Math.Round(sumLiftTime / sumLiftWorkCnt, 2);
                    // Rounding an already rounded sum leaves it unchanged, so MaxClaimLiftTime
                    // shows the same number as SumLiftTime.
                    var maxClaimLiftTime = Math.Round(sumLiftTime, 2);



                    #region 출력
                    list.Add(new KeyValuePair<string, string>("TransDownCnt", downCnt.ToString()));
                    list.Add(new KeyValuePair<string, string>("TransDownTime", sumDownTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("TransDownAvgTime", avgDownTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("TransDownTimeRatio", downTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("TransUtilization", utilization.ToString()));
                    list.Add(new KeyValuePair<string, string>("remainBatteryTime", remainBatteryTime));
                    list.Add(new KeyValuePair<string, string>("TransChangeBatteryCnt", transChangeBatteryCnt.ToString()));
                    list.Add(new KeyValuePair<string, string>("TransAvgWaitTime", avgTransWaitTime.ToString()));

                    list.Add(new KeyValuePair<string, string>("AddTransWaitTime", addTransWaitTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("TransWaitCount", countTransWait.ToString()));

                    list.Add(new KeyValuePair<string, string>("AvgTransTime", avgTransTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("SumTransTime", sumTransTime.ToString()));

                    list.Add(new KeyValuePair<string, string>("TransCount", sumTransCnt.ToString()));
                    list.Add(new KeyValuePair<string, string>("SumLiftWorkCnt", sumLiftWorkCnt.ToString()));
                    list.Add(new KeyValuePair<string, string>("AvgLiftPickTime", avgLiftPickTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("AvgLiftPlaceTime", avgPlaceTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("AvgLifPickTime", avgPickTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("SumLiftPickCnt", sumLiftPickCnt.ToString()));
                    list.Add(new KeyValuePair<string, string>("SumLiftPlaceCnt", sumLiftPlaceCnt.ToString()));
                    list.Add(new KeyValuePair<string, string>("SumLiftTime", sumLiftTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("AvgLiftTime", avgLiftTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("MaxClaimLiftTime", maxClaimLiftTime.ToString()));

                    #endregion


                    // OHT rows are keyed by the vehicle's name.
                    RTUpdate(oht.Name, list, ref i);
                }

                await Task.Delay(100);
            }
        }

        /// <summary>
        /// Polls a shuttle with the OHT row layout. The lift figures are fed from the shuttle's
        /// hoist pick and place counters.
        /// </summary>
        async void StartUpdatingAsync_OHTBAY(Shuttle shuttle)
        {
            int i = 0;
            while (!IsDisposed && shuttle.NeedUpdate)
            {
                if (i == 0 || Animation_Tog_Switch)
                {
                    var list = new List<KeyValuePair<string, string>>();
                    // Receive and transport errors together make the down count, as for the OHT.
                    var downCnt = shuttle.ErrorReCV + shuttle.ErrorTrans;
                    var avgDownTime = downCnt == 0 ? 0 : Math.Round(shuttle.SumDownTime / downCnt, 2);
                    var sumDownTime = Math.Round(shuttle.SumDownTime, 2);
                    var downTime = "0%";

                    if (SimEngine.Instance.TimeNow.ToSecond() != 0)
                    {
                        downTime = (Math.Round(sumDownTime / (SimEngine.Instance.TimeNow.ToSecond()) * 100, 2)).ToString() + "%";
                    }

                    var utilization = Math.Round(shuttle.GetUtilization() * 100, 2).ToString() + "%";
                    // Battery time left is charge over consumption weight, with no zero check on
                    // the weight.
                    var remainBatteryTime = Math.Round((shuttle.CurBattery / shuttle.BatteryConsumeWeight), 2).ToString();
                    var transChangeBatteryCnt = shuttle.ChangeBatteryCnt;

                    var avgTransWaitTime = Math.Round(shuttle.DicAvgWaitTime[PART_TYPE.WT], 2);
                    var addTransWaitTime = Math.Round(shuttle.DicSumWaitTime[PART_TYPE.WT], 2);
                    var countTransWait = shuttle.DicCntTransWait[PART_TYPE.WT];

                    var avgTransTime = Math.Round(shuttle.DicAvgTransTime[PART_TYPE.WT], 2);
                    var sumTransTime = Math.Round(shuttle.DicSumTransTime[PART_TYPE.WT], 2);

                    var sumTransCnt = shuttle.DicCntTrans[PART_TYPE.WT];

                    // Hoist picks and places each count as one lift operation, e.g. 4 + 6 = 10.
                    var sumLiftWorkCnt = shuttle.SumHoistPickCnt + shuttle.SumHoistPlaceCnt;
                    var sumLiftPickCnt = shuttle.SumHoistPickCnt;
                    var sumLiftPlaceCnt = shuttle.SumHoistPlaceCnt;
                    var avgLiftPickTime = shuttle.SumHoistPickCnt == 0 ? 0 : Math.Round(shuttle.SumHoistPickTime / shuttle.SumHoistPickCnt, 2);
                    var avgPlaceTime = shuttle.SumHoistPlaceCnt == 0 ? 0 : Math.Round(shuttle.SumHoistPlaceTime / shuttle.SumHoistPlaceCnt, 2);
                    // Computed the same way as avgLiftPickTime, so both pick rows carry the same
                    // average.
                    var avgPickTime = shuttle.SumHoistPickCnt == 0 ? 0 : Math.Round(shuttle.SumHoistPickTime / shuttle.SumHoistPickCnt, 2);
                    var sumLiftTime = Math.Round(shuttle.SumHoistPickTime + shuttle.SumHoistPlaceTime, 2);
                    var avgLiftTime = sumLiftWorkCnt == 0 ? 0 : Math.Round(sumLiftTime / sumLiftWorkCnt, 2);
                    // Equal to sumLiftTime, since rounding twice to two places changes nothing.
                    var maxClaimLiftTime = Math.Round(sumLiftTime, 2);



                    #region 출력
                    list.Add(new KeyValuePair<string, string>("TransDownCnt", downCnt.ToString()));
                    list.Add(new KeyValuePair<string, string>("TransDownTime", sumDownTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("TransDownAvgTime", avgDownTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("TransDownTimeRatio", downTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("TransUtilization", utilization.ToString()));
                    list.Add(new KeyValuePair<string, string>("remainBatteryTime", remainBatteryTime));
                    list.Add(new KeyValuePair<string, string>("TransChangeBatteryCnt", transChangeBatteryCnt.ToString()));
                    list.Add(new KeyValuePair<string, string>("TransAvgWaitTime", avgTransWaitTime.ToString()));

                    list.Add(new KeyValuePair<string, string>("AddTransWaitTime", addTransWaitTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("TransWaitCount", countTransWait.ToString()));

                    list.Add(new KeyValuePair<string, string>("AvgTransTime", avgTransTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("SumTransTime", sumTransTime.ToString()));

                    list.Add(new KeyValuePair<string, string>("TransCount", sumTransCnt.ToString()));
                    list.Add(new KeyValuePair<string, string>("SumLiftWorkCnt", sumLiftWorkCnt.ToString()));
                    list.Add(new KeyValuePair<string, string>("AvgLiftPickTime", avgLiftPickTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("AvgLiftPlaceTime", avgPlaceTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("AvgLifPickTime", avgPickTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("SumLiftPickCnt", sumLiftPickCnt.ToString()));
                    list.Add(new KeyValuePair<string, string>("SumLiftPlaceCnt", sumLiftPlaceCnt.ToString()));
                    list.Add(new KeyValuePair<string, string>("SumLiftTime", sumLiftTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("AvgLiftTime", avgLiftTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("MaxClaimLiftTime", maxClaimLiftTime.ToString()));

                    #endregion


                    // Shuttle rows go out under shuttle.Name with the same labels as the OHT rows.
                    RTUpdate(shuttle.Name, list, ref i);
                }
                await Task.Delay(100);
            }
        }
        /// <summary>
        /// Polls a stocker crane with the OHT row layout. Crane output operations fill the pick
        /// rows, and crane input operations fill the place rows.
        /// </summary>
        async void StartUpdatingAsync_STKCRANE(StockerCrane crane)
        {
            int i = 0;
            while (!IsDisposed && crane.NeedUpdate)
            {
                if (i == 0 || Animation_Tog_Switch)
                {
                    var list = new List<KeyValuePair<string, string>>();
                    // Receive and transport errors together form the down count, which also
                    // divides the summed down time.
                    var downCnt = crane.ErrorReCV + crane.ErrorTrans;
                    var avgDownTime = downCnt == 0 ? 0 : Math.Round(crane.SumDownTime / downCnt, 2);
                    var sumDownTime = Math.Round(crane.SumDownTime, 2);
                    var downTime = "0%";
                    if (SimEngine.Instance.TimeNow.ToSecond() != 0)
                    {
                        downTime = (Math.Round(sumDownTime / (SimEngine.Instance.TimeNow.ToSecond()) * 100, 2)).ToString() + "%";
                    }

                    var utilization = Math.Round(crane.GetUtilization() * 100, 2).ToString() + "%";
                    // Battery time left is charge over consumption weight, as for the other
                    // vehicles.
                    var remainBatteryTime = Math.Round((crane.CurBattery / crane.BatteryConsumeWeight), 2).ToString();
                    var transChangeBatteryCnt = crane.ChangeBatteryCnt;

                    var avgTransWaitTime = Math.Round(crane.DicAvgWaitTime[PART_TYPE.WT], 2);
                    var addTransWaitTime = Math.Round(crane.DicSumWaitTime[PART_TYPE.WT], 2);
                    var countTransWait = crane.DicCntTransWait[PART_TYPE.WT];

                    var avgTransTime = Math.Round(crane.DicAvgTransTime[PART_TYPE.WT], 2);
                    var sumTransTime = Math.Round(crane.DicSumTransTime[PART_TYPE.WT], 2);

                    var sumTransCnt = crane.DicCntTrans[PART_TYPE.WT];


                    // Output plus input operations form the lift work total, e.g. 8 outputs + 9
                    // inputs = 17.
                    var sumLiftWorkCnt = crane.SumCraneOutputCnt + crane.SumCraneInputCnt;
                    var sumLiftPickCnt = crane.SumCraneOutputCnt;
                    var sumLiftPlaceCnt = crane.SumCraneInputCnt;
                    // Average output time stands in for the pick average; with no outputs yet it
                    // shows 0.
                    var avgLiftPickTime = crane.SumCraneOutputCnt == 0 ? 0 : Math.Round(crane.SumCraneOutputTime / crane.SumCraneOutputCnt, 2);
                    // Average input time stands in for the place average; with no inputs yet it
                    // shows 0.
                    var avgPlaceTime = crane.SumCraneInputCnt == 0 ? 0 : Math.Round(crane.SumCraneInputTime / crane.SumCraneInputCnt, 2);
                    var avgPickTime =crane.SumCraneOutputCnt == 0 ? 0 : Math.Round(crane.SumCraneOutputTime / crane.SumCraneOutputCnt, 2);
                    var sumLiftTime = Math.Round(crane.SumCraneOutputTime + crane.SumCraneInputTime, 2);
                    var avgLiftTime = sumLiftWorkCnt == 0 ? 0 : Math.Round(sumLiftTime / sumLiftWorkCnt, 2);
                    // Carries the same value as sumLiftTime, because it is rounded again to the
                    // same two places.
                    var maxClaimLiftTime = Math.Round(sumLiftTime, 2);



                    #region 출력
                    list.Add(new KeyValuePair<string, string>("TransDownCnt", downCnt.ToString()));
                    list.Add(new KeyValuePair<string, string>("TransDownTime", sumDownTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("TransDownAvgTime", avgDownTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("TransDownTimeRatio", downTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("TransUtilization", utilization.ToString()));
                    list.Add(new KeyValuePair<string, string>("remainBatteryTime", remainBatteryTime));
                    list.Add(new KeyValuePair<string, string>("TransChangeBatteryCnt", transChangeBatteryCnt.ToString()));
                    list.Add(new KeyValuePair<string, string>("TransAvgWaitTime", avgTransWaitTime.ToString()));

                    list.Add(new KeyValuePair<string, string>("AddTransWaitTime", addTransWaitTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("TransWaitCount", countTransWait.ToString()));

                    list.Add(new KeyValuePair<string, string>("AvgTransTime", avgTransTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("SumTransTime", sumTransTime.ToString()));

                    list.Add(new KeyValuePair<string, string>("TransCount", sumTransCnt.ToString()));
                    list.Add(new KeyValuePair<string, string>("SumLiftWorkCnt", sumLiftWorkCnt.ToString()));
                    list.Add(new KeyValuePair<string, string>("AvgLiftPickTime", avgLiftPickTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("AvgLiftPlaceTime", avgPlaceTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("AvgLifPickTime", avgPickTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("SumLiftPickCnt", sumLiftPickCnt.ToString()));
                    list.Add(new KeyValuePair<string, string>("SumLiftPlaceCnt", sumLiftPlaceCnt.ToString()));
                    list.Add(new KeyValuePair<string, string>("SumLiftTime", sumLiftTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("AvgLiftTime", avgLiftTime.ToString()));
                    list.Add(new KeyValuePair<string, string>("MaxClaimLiftTime", maxClaimLiftTime.ToString()));

                    #endregion


                    // Crane rows go out under crane.Name; after this, the loop waits 100 ms before
                    // checking the exit conditions again.
                    RTUpdate(crane.Name, list, ref i);
                }
                await Task.Delay(100);
            }
        }
    }
}
