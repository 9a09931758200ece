/*
 * Turns the tables of one simulation result XML file into the form's per-chart lists. Each loader
 * receives a reader positioned on a table element, reads that element's attributes first, then
 * pulls its child Data rows through ReadDataRows. Row times are seconds offset from SimST and
 * become DateTime values in SimSec, which uses whatever SimST holds at that moment, so the
 * start-time table should be read before tables that depend on it. Most records are tagged with
 * the file index as a string, so that results from several files can share the same lists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Jalvatia.Model.Base;

namespace Jalvatia.Simulation.UI.AnalysisUI
{
    /// <summary>
    /// 결과 파일(Xml) 읽기 : 표 요소의 속성 + 자식 &lt;Data&gt; 의 '^' 로 나눈 값 (XmlViewForm 과 같은 형식, 시간은 SimST 부터의 초)
    /// </summary>
    public partial class MultiReportForm
    {
        /// <summary>
        /// Returns one string array per Data child, split on '^'. It stops at the end tag whose
        /// name matches the table, so the reader is left on that end tag. An empty table element
        /// returns an empty list without moving the reader.
        /// </summary>
        private List<string[]> ReadDataRows(XmlReader xr)
        {
            // Saved before reading because the reader's Name changes as it moves into the child
            // nodes.
            string tableName = xr.Name;
            List<string[]> rows = new List<string[]>();
            if (xr.IsEmptyElement)
                return rows;
            while (xr.Read())
            {
                if (xr.NodeType == XmlNodeType.Element && xr.Name == "Data")
                {
                    // Moves from the Data start tag onto its text node, whose Value holds the
                    // '^'-joined row.
                    xr.Read();
                    rows.Add(xr.Value.Split('^'));
                }
                else if (xr.NodeType == XmlNodeType.EndElement && xr.Name == tableName)
                    break;
            }
            return rows;
        }

        /// <summary>
        /// Parses with the invariant culture, so "90.5" always means 90.5 seconds after SimST,
        /// whatever the machine's decimal separator is.
        /// </summary>
        private DateTime SimSec(string seconds) { return SimST.AddSeconds(Convert.ToDouble(seconds, CultureInfo.InvariantCulture)); }

        private void LoadSimTime(int fileIndex, XmlReader xr)
        {
            // The VALUE attribute must match this exact millisecond format, or ParseExact throws.
            DateTime value = DateTime.ParseExact(xr.GetAttribute(SimResultDBManager.RESULT_TIME_COL.VALUE.ToString()), "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            // Only the end-time name sets SimET; any other NAME is taken as the start time.
            if (xr.GetAttribute(SimResultDBManager.RESULT_TIME_COL.NAME.ToString()) == SimResultDBManager.RESULT_TIME_LOW.SIMULATION_END_TIME.ToString())
                SimET = value;
            else
                SimST = value;
            // Rewritten on each call, so once both time tables are read, this file's entry holds
            // its start and end together.
            LstSimTimes[fileIndex.ToString()] = new Tuple<DateTime, DateTime>(SimST, SimET);
        }

        // Data : 상태^시작^끝 (표 속성 NAME, BAY)
        private List<UtilViewModel> LoadUtilData(int fileIndex, XmlReader xr)
        {
            string name = xr.GetAttribute(SimResultDBManager.TRAFFIC_LOG_COL.NAME.ToString());
            // A missing BAY attribute becomes an empty string rather than null.
            string bay = xr.GetAttribute(SimResultDBManager.OHT_WORK_LOG_COL.BAY.ToString()) ?? string.Empty;
            // Row fields: v[0] is the state and v[1]/v[2] are the start and end offsets in
            // seconds.
            return ReadDataRows(xr).Select(v => new UtilViewModel(fileIndex.ToString(), name, v[0], SimSec(v[1]), SimSec(v[2]), 0, bay)).ToList();
        }

        // Data : Part^시작^끝 (표 속성 NAME = 설비)
        private List<UtilViewModel> LoadUtilPartData(int fileIndex, XmlReader xr)
        {
            string name = xr.GetAttribute(SimResultDBManager.TRAFFIC_LOG_COL.NAME.ToString());
            // v[0] is the part here, and it is passed through a different constructor overload
            // than the state rows use.
            return ReadDataRows(xr).Select(v => new UtilViewModel(fileIndex.ToString(), name, SimSec(v[1]), SimSec(v[2]), v[0])).ToList();
        }

        private void LoadSTKLoad(int fileIndex, XmlReader xr)
        {
            string id = xr.GetAttribute(SimResultDBManager.STK_LOAD_LOG_COL.ID.ToString());
            int capa = int.Parse(xr.GetAttribute(SimResultDBManager.STK_LOAD_LOG_COL.MAX_VALUE.ToString()));
            // Keyed only by id, so when several files contain the same stocker, the capacity from
            // the last one loaded wins.
            DicStkBuffer[id] = capa;
            foreach (var v in ReadDataRows(xr))
                LstSTKLoad.Add(new LoadModel(fileIndex.ToString(), id, SimSec(v[0]), int.Parse(v[1]), capa));
        }

        private void LoadSTKLoad_Zone(int fileIndex, XmlReader xr)
        {
            string id = xr.GetAttribute(SimResultDBManager.STK_LOAD_LOG_COL.ID.ToString());
            string zone = xr.GetAttribute(SimResultDBManager.STK_LOAD_LOG_COL.ZONE.ToString());
            int capa = int.Parse(xr.GetAttribute(SimResultDBManager.STK_LOAD_LOG_COL.MAX_VALUE.ToString()));
            foreach (var v in ReadDataRows(xr))
                LstSTKLoad_Zone.Add(new LoadModel(fileIndex.ToString(), id, zone, SimSec(v[0]), int.Parse(v[1]), capa));
        }

        // Data : 차량^Bay^생성^할당^적재^하역^From^To^Recipe^PartType (표 속성 TYPE)
        private List<AGVCmdModel> LoadCMD(int fileIndex, XmlReader xr)
        {
            string type = xr.GetAttribute(SimResultDBManager.COMMAND_LOG_COL.TYPE.ToString());
            // Maps the fields in order: vehicle, bay, then created, assigned, loaded and unloaded
            // times (v[2]..v[5]), then from, to, recipe and part type (v[6]..v[9]). A row with
            // fewer than ten fields throws.
            return ReadDataRows(xr).Select(v => new AGVCmdModel(fileIndex.ToString(), v[0], v[1], SimSec(v[2]), SimSec(v[3]), SimSec(v[4]), SimSec(v[5]), type, v[6], v[7], v[8], v[9])).ToList();
        }

        private void LoadAGVCMD(int fileIndex, XmlReader xr) { LstAGVCmd.AddRange(LoadCMD(fileIndex, xr)); }

        private void LoadOHTCMD(int fileIndex, XmlReader xr) { LstOHTCmd.AddRange(LoadCMD(fileIndex, xr)); }

        // Data : 평균속도^시작^끝 (표 속성 NAME, BAY : Oht.SaveTrafficData)
        private List<OHTSpeedModel> LoadSpeedData(int fileIndex, XmlReader xr)
        {
            string name = xr.GetAttribute(SimResultDBManager.OHT_WORK_LOG_COL.NAME.ToString());
            string bay = xr.GetAttribute(SimResultDBManager.OHT_WORK_LOG_COL.BAY.ToString()) ?? string.Empty;
            // The average speed in v[0] also uses invariant parsing.
            return ReadDataRows(xr).Select(v => new OHTSpeedModel(fileIndex.ToString(), name, bay, SimSec(v[1]), SimSec(v[2]), Convert.ToDouble(v[0], CultureInfo.InvariantCulture))).ToList();
        }

        // Data : 교착시각^Bay (표 속성 HEADER)
        private void LoadAGVDEADLOCK(int fileIndex, XmlReader xr)
        {
            string name = xr.GetAttribute(SimResultDBManager.UTIL_LOG_COL.HEADER.ToString()) ?? string.Empty;
            foreach (var v in ReadDataRows(xr))
                LstAGVDeadLock.Add(new AGVDeadLockViewModel(fileIndex.ToString(), name, int.Parse(v[1]), SimSec(v[0])));
        }

        // Data : 들어온 시각 하나씩 (표 속성 ID, NAME : AgvRailLine, Conveyor.SaveTrafficData)
        private void LoadTRSPart_AGV(int fileIndex, XmlReader xr)
        {
            string name = xr.GetAttribute(SimResultDBManager.TRAFFIC_LOG_COL.NAME.ToString());
            foreach (var v in ReadDataRows(xr))
                LstTRSPart.Add(new TRSPartViewModel(fileIndex.ToString(), name, 1, SimSec(v[0])));
        }

        // Data : 개수^시각 (표 속성 NAME, SourcePinSample.SaveTrafficData)
        private void LoadWIP(int fileIndex, XmlReader xr)
        {
            string name = xr.GetAttribute(SimResultDBManager.TRAFFIC_LOG_COL.NAME.ToString());
            foreach (var v in ReadDataRows(xr))
                LstWIP.Add(new WIPViewModel(fileIndex.ToString(), name, SimSec(v[1]), int.Parse(v[0])));
        }

        // Data : 투입수^배출수^시각 (표 속성 NAME : PortEquipment, IROCV.SaveTrafficData)
        private void LoadEQPInOutPartNum(int fileIndex, XmlReader xr)
        {
            string name = xr.GetAttribute(SimResultDBManager.TRAFFIC_LOG_COL.NAME.ToString());
            foreach (var v in ReadDataRows(xr))
            {
                // A single row feeds both the input and output lists, which share the time in
                // v[2].
                _lstEQPInPart.Add(new EQPInPartNumViewModel(fileIndex.ToString(), name, int.Parse(v[0]), SimSec(v[2])));
                _lstEQPOutPart.Add(new EQPOutPartNumViewModel(fileIndex.ToString(), name, int.Parse(v[1]), SimSec(v[2])));
            }
        }

        // Data : 구간^값 (표 속성 HEADER = PartType) : 구간별 상자 그림 값
        private void LoadPTypeTracking(int fileIndex, XmlReader xr)
        {
            string pType = xr.GetAttribute(SimResultDBManager.UTIL_LOG_COL.HEADER.ToString());
            // Rows are grouped by section, and each group becomes one box-plot point. For example,
            // values 1,2,3,4,100 give q1=2, median=3 and q3=4, so the IQR is 2 and the fences are
            // -1 and 7, which marks 100 as an outlier.
            foreach (var g in ReadDataRows(xr).GroupBy(v => v[0]))
            {
                // Sorted ascending, so that First and Last are the minimum and maximum and
                // Quantile gets ordered input.
                double[] values = g.Select(v => Convert.ToDouble(v[1], CultureInfo.InvariantCulture)).OrderBy(x => x).ToArray();
                double q1 = Quantile(values, 0.25), q3 = Quantile(values, 0.75);
                LstTrackingPart.Add(new PTypeDataPointViewModel(fileIndex.ToString(), pType, g.Key, values.First(), values.Last(), q1, q3, Quantile(values, 0.5), values.Average(),
                    values.Where(x => x < q1 - 1.5 * (q3 - q1) || x > q3 + 1.5 * (q3 - q1)).ToArray()));
            }
        }

        /// <summary>
        /// Uses linear interpolation between neighbouring sorted values. With 4 values and p=0.5,
        /// pos=1.5 and lo=1, so the result is sorted[1] plus half the gap to sorted[2]. Groups from
        /// GroupBy always have at least one value, so sorted is never empty here.
        /// </summary>
        private static double Quantile(double[] sorted, double p)
        {
            double pos = (sorted.Length - 1) * p;
            int lo = (int)Math.Floor(pos);
            // When lo is the last index (p=1, or a single value), that value is returned directly.
            return lo + 1 < sorted.Length ? sorted[lo] + (sorted[lo + 1] - sorted[lo]) * (pos - lo) : sorted[lo];
        }

        private void LoadAGVNetwork(int fileIndex, XmlReader xr)
        {
            // A small helper that reads the named column attribute as an invariant-culture double.
            Func<SimResultDBManager.AGV_NETWORK_COL, double> at = c => Convert.ToDouble(xr.GetAttribute(c.ToString()), CultureInfo.InvariantCulture);
            LstAGVLines.Add(new AGVLineData(uint.Parse(xr.GetAttribute(SimResultDBManager.AGV_NETWORK_COL.ID.ToString())), xr.GetAttribute(SimResultDBManager.AGV_NETWORK_COL.NAME.ToString()),
                at(SimResultDBManager.AGV_NETWORK_COL.START_X), at(SimResultDBManager.AGV_NETWORK_COL.START_Y), at(SimResultDBManager.AGV_NETWORK_COL.START_Z),
                at(SimResultDBManager.AGV_NETWORK_COL.END_X), at(SimResultDBManager.AGV_NETWORK_COL.END_Y), at(SimResultDBManager.AGV_NETWORK_COL.END_Z)));
        }

        // Data : ID^시각^값^노드 (표 속성 HEADER = PartType)
        private List<PTypeRecipeViewModel> LoadPtypeRecipe(XmlReader xr)
        {
            string name = xr.GetAttribute(SimResultDBManager.UTIL_LOG_COL.HEADER.ToString());
            // The node field is optional: a three-field row gets an empty node. These records
            // carry no file index.
            return ReadDataRows(xr).Select(v => new PTypeRecipeViewModel(name, int.Parse(v[0]), SimSec(v[1]), Convert.ToDouble(v[2], CultureInfo.InvariantCulture), v.Length > 3 ? v[3] : "")).ToList();
        }

        private void LoadPtypeWaitTime(int fileIndex, XmlReader xr) { LstPTypeRecipeWaitTime.AddRange(LoadPtypeRecipe(xr)); }

        private void LoadPtypeStayTime(int fileIndex, XmlReader xr) { LstPTypeRecipeStayTime.AddRange(LoadPtypeRecipe(xr)); }
    }
}
