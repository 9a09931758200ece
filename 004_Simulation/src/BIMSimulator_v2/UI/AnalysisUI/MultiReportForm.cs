/*
 * Turns the loaded simulation result lists into DevExpress chart series on MainChart and rows in
 * Dgrid_Chart, limited to the time range picked in timeEdit1 and timeEdit2. AGV deadlock records
 * are grouped per file and bay into bar series of counts plotted against their start time. Crane
 * and equipment utilization logs are clipped to the window, summed in minutes per log type for
 * each equipment and file, and turned into percentages of the window as stacked bars. When
 * checkEdit_Merge is checked, those percentages are averaged across files per equipment and log
 * type. Each method sets the axis titles, then calls DateTimeScaleChange before binding the grid.
 */
using DevExpress.Utils;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using Jalvatia.Model.Base;
using Jalvatia.Model.Base.SimResults;
using Jalvatia.Model.Base.SimResult;
using Jalvatia.Model.Base.SimResults.TranportAnalyzer;
using Simulation.UI.AnalysisUI;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvatia.Model.Base.SimResults.SimResultModelBase;
using static Jalvatia.Model.Base.SimResultDBManager;

namespace Jalvatia.Simulation.UI.AnalysisUI
{
    public partial class MultiReportForm : XtraForm
    {
        public void ShowAgvDeadlock()
        {
            List<AGVDeadLockViewModel> rslst = new List<AGVDeadLockViewModel>();
            // One bar series is built for every distinct file and bay pair, even a pair with no
            // records. For example, 2 files and 3 bays give 6 series, and empty ones are still
            // added to the chart.
            foreach (var filename in LstAGVDeadLock.Select(x => x.FileName).Distinct())
            {
                foreach (var bay in LstAGVDeadLock.Select(x => x.BayName).Distinct())
                {
                    Series series = new Series("#" + filename + "_" + bay + " BAY", ViewType.Bar);
                    List<ReportViewModel> lst = new List<ReportViewModel>();
                    // Both ends of the picked range are inclusive, and only the record's start
                    // time (ST) is tested against them.
                    foreach (var data in LstAGVDeadLock.FindAll(x => x.FileName == filename && x.BayName == bay && (x.ST >= timeEdit1.Time && x.ST <= timeEdit2.Time)))
                    {
                        // A non-null result is treated as the existing bucket for this record at
                        // the current time unit, and its Count grows by the record's Count.
                        // Otherwise a new view model is started for this record.
                        var obj = IsContain(lst, data, getTimeUnit(), true);
                        if (obj != null)
                        {
                            obj.Count += data.Count;
                        }
                        else
                        {
                            lst.Add(new AGVDeadLockViewModel(data.FileName, data.Name, data.BayName, data.ST));
                        }
                    }
                    // The cast in this loop holds because only AGVDeadLockViewModel objects are
                    // ever added to lst.
                    foreach (AGVDeadLockViewModel data in lst)
                    {
                        rslst.Add(data);
                        // The point argument is the bucket's start time, so the X axis is a time
                        // axis here.
                        series.Points.Add(new SeriesPoint(data.ST, data.Count));
                    }
                    series.LabelsVisibility = DefaultBoolean.True;
                    MainChart.Series.Add(series);
                }
            }
            //데이터가 없을 경우
            if (rslst.Count == 0)
            {
                // Returning here skips the axis setup and leaves Dgrid_Chart bound to whatever it
                // showed before. Series added in the loop stay on the chart.
                MainChart.ClearCache();
                return;
            }
            //차트 기본 설정
            ((XYDiagram)MainChart.Diagram).AxisX.DateTimeScaleOptions.AggregateFunction = AggregateFunction.Maximum;
            ((XYDiagram)MainChart.Diagram).SecondaryAxesY[0].Visibility = DefaultBoolean.False;
            ((XYDiagram)MainChart.Diagram).Rotated = false;
            ((XYDiagram)MainChart.Diagram).AxisX.Title.Text = "#FileName/BAY Name";
            ((XYDiagram)MainChart.Diagram).AxisY.Title.Text = "Count";
            DateTimeScaleChange();
            //요약 그리드뷰
            Dgrid_Chart.DataSource = null;
            // The grid shows every bucket from all file and bay pairs in a single flat list.
            Dgrid_Chart.DataSource = rslst;
        }

        public void ShowCraneUtil()
        {
            // With no crane logs loaded, the chart and both grids are left untouched.
            if (LstCraneUtil.Count == 0)
            {
                return;
            }
            List<RatioModel> rslst = new List<RatioModel>();
            List<Series> seriesLst = new List<Series>();

            Dgrid_Summary.DataSource = null;
            //차트 시리즈 설정
            foreach (UTIL_LOG_TYPE type in Enum.GetValues(typeof(UTIL_LOG_TYPE)))
            {
                // One stacked series is made per UTIL_LOG_TYPE value, so each log type becomes one
                // layer of the bar for each file and crane.
                seriesLst.Add(new Series(type.ToString(), ViewType.StackedBar));
            }
            foreach (var FileName in LstCraneUtil.Select(x => x.FileName).Distinct())
            {
                // The window is the overlap of the simulation range and the picked range. For
                // example, a simulation from 08:00 to 20:00 and a pick of 06:00 to 12:00 give
                // 08:00 to 12:00, which is 240 minutes.
                DateTime startTime = ((SimST >= timeEdit1.Time) ? SimST : timeEdit1.Time);
                DateTime endTime = ((SimET <= timeEdit2.Time) ? SimET : timeEdit2.Time);
                //데이터 누산 부분
                foreach (var eqpName in LstCraneUtil.Select(x => x.Name).Distinct())
                {
                    Dictionary<UTIL_LOG_TYPE, double> tmpDic = new Dictionary<UTIL_LOG_TYPE, double>();
                    // A log is kept if it starts inside the window, ends inside it, or spans all
                    // of it. Crane names come from every file, so a name missing from this file
                    // finds nothing and is skipped.
                    var lstEQPUtil = LstCraneUtil.FindAll(x => (x.Name == eqpName && x.FileName == FileName) && (
                    (x.ST >= startTime && x.ST <= endTime) ||
                    (x.ET >= startTime && x.ET <= endTime) ||
                    (x.ST < startTime && x.ET > endTime)));

                    //UTIL 구하기 시작
                    if (lstEQPUtil.Count == 0)
                    {
                        continue;
                    }
                    foreach (var data in lstEQPUtil)
                    {
                        // Each log is clipped to the window. For example, a log from 07:30 to
                        // 09:00 in an 08:00 to 12:00 window counts as 08:00 to 09:00, which is 60
                        // minutes.
                        DateTime logST = data.ST < startTime
                            ? startTime
                            : data.ST;
                        DateTime logET = data.ET > endTime
                            ? endTime
                            : data.ET;
                        // Enum.Parse throws ArgumentException when LogType is not the name of an
                        // enum member, and this stops the whole report.
                        var type = (UTIL_LOG_TYPE)Enum.Parse(typeof(UTIL_LOG_TYPE), data.LogType);
                        if (!tmpDic.ContainsKey(type))
                        {
                            tmpDic.Add(type, (logET - logST).TotalMinutes);
                        }
                        else
                        {
                            tmpDic[type] += (logET - logST).TotalMinutes;
                        }
                    }
                    // Every percentage is divided by this value, so a zero-length window gives NaN
                    // or infinity instead of a number.
                    var totalTime = (endTime - startTime).TotalMinutes;
                    var totalSum = tmpDic.Sum(x => x.Value);
                    // IDLE and NORMAL always get an entry, so every crane shows both layers, at 0%
                    // if no logs of that type were found.
                    if (!tmpDic.ContainsKey(UTIL_LOG_TYPE.IDLE))
                    {
                        tmpDic.Add(UTIL_LOG_TYPE.IDLE, 0);

                        if (seriesLst.Find(x => x.Name == UTIL_LOG_TYPE.IDLE.ToString()) == null)
                        {
                            seriesLst.Add(new Series(UTIL_LOG_TYPE.IDLE.ToString(), ViewType.StackedBar));
                        }
                    }
                    if (!tmpDic.ContainsKey(UTIL_LOG_TYPE.NORMAL))
                    {
                        tmpDic.Add(UTIL_LOG_TYPE.NORMAL, 0);

                        if (seriesLst.Find(x => x.Name == UTIL_LOG_TYPE.NORMAL.ToString()) == null)
                        {
                            seriesLst.Add(new Series(UTIL_LOG_TYPE.NORMAL.ToString(), ViewType.StackedBar));
                        }
                    }
                    foreach (var data in tmpDic)
                    {
                        // The percentage is the log type's minutes divided by the window length,
                        // times 100, rounded to 2 decimals. For example, 60 of 240 minutes gives
                        // 25.
                        RatioModel ratioModel = new RatioModel(FileName, eqpName, Math.Round((data.Value / totalTime * 100), 2), data.Key.ToString());
                        rslst.Add(ratioModel);
                        // In this mode the point argument is "#file_crane", so the same crane in
                        // different files becomes separate bars.
                        seriesLst.Find(x => x.Name == ratioModel.LogType.ToString()).Points.Add(new SeriesPoint("#" + FileName + "_" + ratioModel.Name, ratioModel.Percent));
                    }
                }
                foreach (var series in seriesLst)
                {
                    series.LabelsVisibility = DefaultBoolean.True;
                    // The same series objects collect points across all files, so the Contains
                    // check adds each one to the chart only once. In merge mode they are never
                    // added.
                    if(!checkEdit_Merge.Checked && !MainChart.Series.Contains(series))
                        MainChart.Series.Add(series);
                }
            }
            if (checkEdit_Merge.Checked)
            {
                // The per-file series are thrown away and rebuilt empty, so only the averaged
                // points are drawn.
                seriesLst.Clear();
                foreach (UTIL_LOG_TYPE type in Enum.GetValues(typeof(UTIL_LOG_TYPE)))
                {
                    seriesLst.Add(new Series(type.ToString(), ViewType.StackedBar));
                }

                List<RatioModel> result = new List<RatioModel>();
                // Results are grouped by crane name and log type across files. The first result in
                // each group is reused and changed in place.
                foreach (var name in rslst.Select(x=> x.Name).Distinct())
                {
                    var lst = rslst.FindAll(x => x.Name == name);
                    foreach (var type in lst.Select(x=> x.LogType).Distinct())
                    {
                        var tmp = new List<RatioModel>();
                        tmp = lst.FindAll(x => x.LogType == type);
                        RatioModel model = null;
                        for (int i = 0; i < tmp.Count; i++)
                        {
                            if(i == 0)
                            {
                                model = tmp[i];
                            }
                            else
                            {
                                // File names are joined with "_" to show which files went into the
                                // average.
                                model.Filename = model.Filename + "_" + tmp[i].Filename;
                            }
                        }
                        // Files where a crane had no logs have no entry, so they are left out of
                        // the average rather than counted as zero. For example, 30 in file A and
                        // 50 in file B gives Filename "A_B" and Percent 40.
                        model.Percent = tmp.Average(x => x.Percent);
                        result.Add(model);
                    }
                }
                rslst = result;
                for (int i = 0; i < rslst.Count; i++)
                {
                    RatioModel ratioModel = rslst[i];
                    // Merged points use the crane name alone as the argument, with no file prefix.
                    seriesLst.Find(x => x.Name == ratioModel.LogType).Points.Add(new SeriesPoint(ratioModel.Name, ratioModel.Percent));
                }
                foreach (var series in seriesLst)
                {
                    series.LabelsVisibility = DefaultBoolean.True;
                    MainChart.Series.Add(series);
                }
            }
            ((XYDiagram)MainChart.Diagram).AxisX.DateTimeScaleOptions.AggregateFunction = AggregateFunction.Maximum;
            ((XYDiagram)MainChart.Diagram).AxisX.Title.Text = "#FileName/CRANE Name";
            ((XYDiagram)MainChart.Diagram).AxisY.Title.Text = "utilization";

            DateTimeScaleChange();
            Dgrid_Chart.DataSource = null;
            // SortingMode.None keeps the series in the order they were added, which is enum order
            // followed by any series added later.
            MainChart.SeriesSorting = SortingMode.None;

            // When nothing fell inside the window, the grid stays unbound because its source was
            // set to null above.
            if (rslst.Count == 0)
                return;

            Dgrid_Chart.DataSource = rslst;
        }

        public void ShowEQPUtil()
        {
            // With no equipment logs loaded, the chart and both grids are left untouched.
            if (LstEQPUtil.Count == 0)
            {
                return;
            }
            List<RatioModel> rslst = new List<RatioModel>();
            List<Series> seriesLst = new List<Series>();

            Dgrid_Summary.DataSource = null;
            //차트 시리즈 설정
            foreach (EQP_UTIL_TYPE type in Enum.GetValues(typeof(EQP_UTIL_TYPE)))
            {
                seriesLst.Add(new Series(type.ToString(), ViewType.StackedBar));
            }
            // The steps here follow ShowCraneUtil: window overlap, clipping, and minutes per type.
            // The difference is how WORK is computed.
            foreach (var FileName in LstEQPUtil.Select(x => x.FileName).Distinct())
            {
                DateTime startTime = ((SimST >= timeEdit1.Time) ? SimST : timeEdit1.Time);
                DateTime endTime = ((SimET <= timeEdit2.Time) ? SimET : timeEdit2.Time);
                //데이터 누산 부분
                foreach (var eqpName in LstEQPUtil.Select(x => x.Name).Distinct())
                {
                    Dictionary<EQP_UTIL_TYPE, double> tmpDic = new Dictionary<EQP_UTIL_TYPE, double>();
                    var lstEQPUtil = LstEQPUtil.FindAll(x => (x.Name == eqpName && x.FileName == FileName) && (
                    (x.ST >= startTime && x.ST <= endTime) ||
                    (x.ET >= startTime && x.ET <= endTime) ||
                    (x.ST < startTime && x.ET > endTime)));

                    //UTIL 구하기 시작
                    if (lstEQPUtil.Count == 0)
                    {
                        continue;
                    }
                    foreach (var data in lstEQPUtil)
                    {
                        DateTime logST = data.ST < startTime
                            ? startTime
                            : data.ST;
                        DateTime logET = data.ET > endTime
                            ? endTime
                            : data.ET;
                        // Enum.Parse throws ArgumentException when LogType is not an EQP_UTIL_TYPE
                        // member name.
                        var type = (EQP_UTIL_TYPE)Enum.Parse(typeof(EQP_UTIL_TYPE), data.LogType);
                        if (!tmpDic.ContainsKey(type))
                        {
                            tmpDic.Add(type, (logET - logST).TotalMinutes);
                        }
                        else
                        {
                            tmpDic[type] += (logET - logST).TotalMinutes;
                        }
                    }
                    var totalTime = (endTime - startTime).TotalMinutes;
                    // totalSum adds up the logged minutes of every type, including any WORK logs.
                    // It is computed before the zero entries below are added.
                    var totalSum = tmpDic.Sum(x => x.Value);
                    // A WORK entry is always created, because its value is derived below rather
                    // than taken from the logs.
                    if (!tmpDic.ContainsKey(EQP_UTIL_TYPE.WORK))
                    {
                        tmpDic.Add(EQP_UTIL_TYPE.WORK, 0);

                        if (seriesLst.Find(x => x.Name == EQP_UTIL_TYPE.WORK.ToString()) == null)
                        {
                            seriesLst.Add(new Series(EQP_UTIL_TYPE.WORK.ToString(), ViewType.StackedBar));
                        }
                    }
                    // IDLE gets a 0 entry when it has no logs, so every equipment shows that
                    // layer.
                    if (!tmpDic.ContainsKey(EQP_UTIL_TYPE.IDLE))
                    {
                        tmpDic.Add(EQP_UTIL_TYPE.IDLE, 0);

                        if (seriesLst.Find(x => x.Name == EQP_UTIL_TYPE.IDLE.ToString()) == null)
                        {
                            seriesLst.Add(new Series(EQP_UTIL_TYPE.IDLE.ToString(), ViewType.StackedBar));
                        }
                    }
                    foreach (var data in tmpDic)
                    {
                        RatioModel ratioModel = new RatioModel(FileName, eqpName, Math.Round((data.Value / totalTime * 100), 2), data.Key.ToString());
                        if (data.Key == EQP_UTIL_TYPE.WORK)
                        {
                            // WORK is replaced by the time the logs do not cover. For example,
                            // with a 240-minute window and 90 logged minutes, WORK is 150 / 240,
                            // which is 62.5%. Any minutes logged as WORK are counted in totalSum
                            // and reduce this value instead of setting it.
                            ratioModel = new RatioModel(FileName, eqpName, Math.Round(((totalTime - totalSum) / totalTime * 100), 2), EQP_UTIL_TYPE.WORK.ToString());
                        }
                        rslst.Add(ratioModel);
                        seriesLst.Find(x => x.Name == ratioModel.LogType.ToString()).Points.Add(new SeriesPoint("#" + FileName + "_" + ratioModel.Name, ratioModel.Percent));
                    }
                }
                foreach (var series in seriesLst)
                {
                    series.LabelsVisibility = DefaultBoolean.True;
                    // The series are shared across files, so each is added to the chart once, and
                    // only when not merging.
                    if(!checkEdit_Merge.Checked && !MainChart.Series.Contains(series))
                        MainChart.Series.Add(series);
                }
            }
            if (checkEdit_Merge.Checked)
            {
                // Merge mode rebuilds empty series and plots only the averages across files.
                seriesLst.Clear();
                foreach (EQP_UTIL_TYPE type in Enum.GetValues(typeof(EQP_UTIL_TYPE)))
                {
                    seriesLst.Add(new Series(type.ToString(), ViewType.StackedBar));
                }

                List<RatioModel> result = new List<RatioModel>();
                foreach (var name in rslst.Select(x => x.Name).Distinct())
                {
                    var lst = rslst.FindAll(x => x.Name == name);
                    foreach (var type in lst.Select(x => x.LogType).Distinct())
                    {
                        var tmp = new List<RatioModel>();
                        tmp = lst.FindAll(x => x.LogType == type);
                        RatioModel model = null;
                        for (int i = 0; i < tmp.Count; i++)
                        {
                            if (i == 0)
                            {
                                model = tmp[i];
                            }
                            else
                            {
                                model.Filename = model.Filename + "_" + tmp[i].Filename;
                            }
                        }
                        // The average covers only the files that have this equipment and type, and
                        // the Filename records which files those were.
                        model.Percent = tmp.Average(x => x.Percent);
                        result.Add(model);
                    }
                }
                rslst = result;
                for (int i = 0; i < rslst.Count; i++)
                {
                    RatioModel ratioModel = rslst[i];
                    // Merged points are keyed by equipment name only.
                    seriesLst.Find(x => x.Name == ratioModel.LogType).Points.Add(new SeriesPoint(ratioModel.Name, ratioModel.Percent));
                }
                foreach (var series in seriesLst)
                {
                    series.LabelsVisibility = DefaultBoolean.True;
                    MainChart.Series.Add(series);
                }
            }
            ((XYDiagram)MainChart.Diagram).AxisX.DateTimeScaleOptions.AggregateFunction = AggregateFunction.Maximum;
            ((XYDiagram)MainChart.Diagram).AxisX.Title.Text = "#FileName/EQP Name";
            ((XYDiagram)MainChart.Diagram).AxisY.Title.Text = "utilization";
            

            DateTimeScaleChange();

            Dgrid_Chart.DataSource = null;
            // Series keep the order they were added instead of being sorted.
            MainChart.SeriesSorting = SortingMode.None;

            // An empty result leaves the grid unbound.
            if (rslst.Count == 0)
                return;

            Dgrid_Chart.DataSource = rslst;
        }
    }
}
