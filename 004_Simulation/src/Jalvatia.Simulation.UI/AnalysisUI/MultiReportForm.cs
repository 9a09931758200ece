using DevExpress.XtraBars;
using DevExpress.XtraCharts;

using DevExpress.XtraEditors;

using Jalvatia.Model.Base;
using Jalvatia.UI.Base;

using System;
using System.Collections.Generic;
using System.Linq;

using static Jalvatia.Model.Base.SimResultDBManager;

namespace Jalvatia.Simulation.UI.AnalysisUI
{
    public partial class MultiReportForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Builds per-file stacked utilization bars for each AGV. With merge checked, it instead
        /// averages each AGV's share across files.
        /// </summary>
        public void ShowAGVUtil()
        {
            if (LstAGVUtil.Count == 0)
            {
                return;
            }

            List<AGVPercentViewModel> viewModels = new List<AGVPercentViewModel>();
            // This series list is shared by all files. The Find checks below keep one series per
            // log type.
            List<Series> Series = new List<Series>();

            List<SummaryELEMENT> SummaryELEMENTS = new List<SummaryELEMENT>();
            Dgrid_Summary.DataSource = null;

            foreach (var FileName in LstAGVUtil.Select(x => x.FileName).Distinct())
            {
                // NONE is always appended, so every chart has a NONE series even when no record
                // uses it.
                foreach (string LogTypes in LstAGVUtil.Select(x => x.LogType.ToString()).Append(AGV_LOG_TYPE.NONE.ToString()).Distinct())
                {
                    if (Series.Find(x => x.Name == LogTypes) == null)
                    {
                        Series.Add(new Series(LogTypes, ViewType.StackedBar));

                    }
                }
                foreach (var agvName in LstAGVUtil.Select(x => x.Name).Distinct())
                {
                    Dictionary<AGV_LOG_TYPE, double> AgvLogTime = new Dictionary<AGV_LOG_TYPE, double>();
                    // The bay is taken from the AGV's first record in any file.
                    string BayName = LstAGVUtil.First(x => x.Name == agvName).BayName.ToString();

                    // Keeps records that overlap the window from timeEdit1 to timeEdit2: those
                    // that start inside it, end inside it, or span all of it.
                    List<UtilViewModel> agvlog = LstAGVUtil.FindAll(x => x.Name == agvName && x.FileName == FileName
                    && ((x.ST >= timeEdit1.Time && x.ST <= timeEdit2.Time)
                    || (x.ET >= timeEdit1.Time && x.ET <= timeEdit2.Time) || (x.ST < timeEdit1.Time && x.ET > timeEdit2.Time)));

                    if (agvlog.Count != 0)
                    {
                        SummaryELEMENTS.AddRange(GetAgvSummaries(new List<ReportViewModel>(agvlog.FindAll(x => (AGV_LOG_TYPE)Enum.Parse(typeof(AGV_LOG_TYPE), x.LogType) == AGV_LOG_TYPE.Moving)), "#" + FileName + "_" + agvName + "_" + AGV_LOG_TYPE.Moving.ToString()));

                        SummaryELEMENTS.AddRange(GetAgvSummaries(new List<ReportViewModel>(agvlog.FindAll(x => (AGV_LOG_TYPE)Enum.Parse(typeof(AGV_LOG_TYPE), x.LogType) == AGV_LOG_TYPE.Charged)), "#" + FileName + "_" + agvName + "_" + AGV_LOG_TYPE.Charged.ToString()));

                        foreach (var model in agvlog)
                        {
                            // Clips each record to the window, so only minutes inside it count.
                            var start = model.ST < timeEdit1.Time ? timeEdit1.Time : model.ST;
                            var End = model.ET > timeEdit2.Time ? timeEdit2.Time : model.ET;

                            AGV_LOG_TYPE type = (AGV_LOG_TYPE)Enum.Parse(typeof(AGV_LOG_TYPE), model.LogType);
                            if (!AgvLogTime.ContainsKey(type))
                            {
                                AgvLogTime.Add(type, (End - start).TotalMinutes);
                            }
                            else
                            {
                                AgvLogTime[type] = AgvLogTime[type] + (End - start).TotalMinutes;
                            }
                        }

                        // The total is taken before NONE is added with 0, so NONE never changes
                        // the percentages. For example, Moving 30 min and Charged 10 min give 75,
                        // 25 and NONE 0. A total of 0 gives NaN.
                        double total = AgvLogTime.Sum(x => x.Value);

                        if (!AgvLogTime.ContainsKey(AGV_LOG_TYPE.NONE))
                        {
                            AgvLogTime.Add(AGV_LOG_TYPE.NONE, 0);
                        }

                        foreach (var item in AgvLogTime)
                        {
                            AGVPercentViewModel viewModel = new AGVPercentViewModel(FileName, BayName, agvName, Math.Round(item.Value / total * 100, 2), item.Key.ToString());
                            viewModels.Add(viewModel);

                            // The series is always found, because series were created for every
                            // log type in LstAGVUtil.
                            Series.Find(x => x.Name == viewModel.LogType).Points.Add(new SeriesPoint("#" + FileName + "_" + viewModel.VehicleName, viewModel.Percent));
                        }
                    }
                }
                foreach (Series series in Series)
                {
                    series.LabelsVisibility = DevExpress.Utils.DefaultBoolean.True;
                    // When merging, per-file series stay off the chart. The Contains check adds
                    // each shared series only once.
                    if (checkEdit_Merge.Checked == false && !MainChart.Series.Contains(series))
                        MainChart.Series.Add(series);
                }
            }
            Dgrid_Summary.DataSource = SummaryELEMENTS;
            if (checkEdit_Merge.Checked == true)
            {
                // Merge mode starts from fresh series, so points from the per-file pass are
                // dropped.
                Series.Clear();
                foreach (string LogTypes in LstAGVUtil.Select(x => x.LogType.ToString()).Append(AGV_LOG_TYPE.NONE.ToString()).Distinct())
                {
                    if (Series.Find(x => x.Name == LogTypes) == null)
                    {
                        Series.Add(new Series(LogTypes, ViewType.StackedBar));
                    }
                }

                List<AGVPercentViewModel> neo_viewModels = new List<AGVPercentViewModel>();

                // Groups by vehicle name and log type across files. A vehicle that appears in only
                // some files is averaged over those files alone.
                foreach (var name in viewModels.Select(x => x.VehicleName).Distinct())
                {
                    List<AGVPercentViewModel> t = viewModels.FindAll(x => x.VehicleName == name);

                    foreach (var type in t.Select(x => x.LogType).Distinct())
                    {
                        List<AGVPercentViewModel> add = new List<AGVPercentViewModel>();
                        add = t.FindAll(x => x.LogType == type);
                        AGVPercentViewModel v = null;
                        for (int i = 0; i < add.Count; i++)
                        {
                            if (i == 0)
                            {
                                // The first file's view model is reused and changed, so it takes
                                // the joined file names and the averaged percent.
                                v = add[i];
                            }
                            else
                            {
                                v.Filename = v.Filename + "_" + add[i].Filename;
                            }
                        }
                        // For example, 60 in one file and 80 in another give 70, with Filename
                        // "a_b".
                        v.Percent = add.Average(x => x.Percent);
                        neo_viewModels.Add(v);
                    }
                }

                viewModels = neo_viewModels;

                for (int i = 0; i < viewModels.Count; i++)
                {
                    AGVPercentViewModel v = viewModels[i];
                    // Merged points are labelled by vehicle name only, without a file prefix.
                    Series.Find(x => x.Name == v.LogType).Points.Add(new SeriesPoint(v.VehicleName, v.Percent));
                }

                foreach (Series series in Series)
                {
                    series.LabelsVisibility = DevExpress.Utils.DefaultBoolean.True;
                    MainChart.Series.Add(series);
                }
            }

            ((XYDiagram)MainChart.Diagram).AxisX.DateTimeScaleOptions.AggregateFunction = AggregateFunction.Maximum;
            ((XYDiagram)MainChart.Diagram).AxisX.Title.Text = "#FileName/BAYName/AGVName";
            ((XYDiagram)MainChart.Diagram).AxisY.Title.Text = "utilization";

            DateTimeScaleChange();

            Dgrid_Chart.DataSource = null;
            // Sorts the grid by bay. The chart keeps its insertion order because SeriesSorting is
            // None.
            viewModels = viewModels.OrderBy(x => x.Bayname).ToList();
            MainChart.SeriesSorting = SortingMode.None;
            Dgrid_Chart.DataSource = viewModels;
        }

        /// <summary>
        /// Same flow as ShowAGVUtil over LstOHTUtil, with OHT_LOG_TYPE for the series and time
        /// sums.
        /// </summary>
        public void ShowOHTUtil()
        {
            if (LstOHTUtil.Count == 0)
            {
                return;
            }

            List<AGVPercentViewModel> viewModels = new List<AGVPercentViewModel>();
            List<Series> Series = new List<Series>();
            List<SummaryELEMENT> SummaryELEMENTS = new List<SummaryELEMENT>();
            Dgrid_Summary.DataSource = null;

            foreach (var FileName in LstOHTUtil.Select(x => x.FileName).Distinct())
            {
                foreach (string LogTypes in LstOHTUtil.Select(x => x.LogType.ToString()).Append(OHT_LOG_TYPE.NONE.ToString()).Distinct())
                {
                    if (Series.Find(x => x.Name == LogTypes) == null)
                    {
                        Series.Add(new Series(LogTypes, ViewType.StackedBar));

                    }
                }
                foreach (var agvName in LstOHTUtil.Select(x => x.Name).Distinct())
                {
                    Dictionary<OHT_LOG_TYPE, double> AgvLogTime = new Dictionary<OHT_LOG_TYPE, double>();
                    string BayName = LstOHTUtil.First(x => x.Name == agvName).BayName.ToString();

                    // Keeps records overlapping the window from timeEdit1 to timeEdit2, as in
                    // ShowAGVUtil.
                    List<UtilViewModel> agvlog = LstOHTUtil.FindAll(x => x.Name == agvName && x.FileName == FileName
                    && ((x.ST >= timeEdit1.Time && x.ST <= timeEdit2.Time)
                    || (x.ET >= timeEdit1.Time && x.ET <= timeEdit2.Time) || (x.ST < timeEdit1.Time && x.ET > timeEdit2.Time)));

                    if (agvlog.Count != 0)
                    {
                        SummaryELEMENTS.AddRange(GetAgvSummaries(new List<ReportViewModel>(agvlog.FindAll(x => x.LogType == AGV_LOG_TYPE.Moving.ToString())), "#" + FileName + "_" + agvName + "_" + AGV_LOG_TYPE.Moving.ToString()));

                        SummaryELEMENTS.AddRange(GetAgvSummaries(new List<ReportViewModel>(agvlog.FindAll(x => x.LogType == AGV_LOG_TYPE.Charged.ToString())), "#" + FileName + "_" + agvName + "_" + OHT_LOG_TYPE.Charged.ToString()));


                        foreach (var model in agvlog)
                        {
                            // Clips to the window before summing minutes.
                            var start = model.ST < timeEdit1.Time ? timeEdit1.Time : model.ST;
                            var End = model.ET > timeEdit2.Time ? timeEdit2.Time : model.ET;

                            OHT_LOG_TYPE type = (OHT_LOG_TYPE)Enum.Parse(typeof(OHT_LOG_TYPE), model.LogType);
                            if (!AgvLogTime.ContainsKey(type))
                            {
                                AgvLogTime.Add(type, (End - start).TotalMinutes);
                            }
                            else
                            {
                                AgvLogTime[type] = AgvLogTime[type] + (End - start).TotalMinutes;
                            }
                        }

                        // The total excludes the NONE entry added next, so NONE shows 0% unless
                        // records carry it.
                        double total = AgvLogTime.Sum(x => x.Value);

                        if (!AgvLogTime.ContainsKey(OHT_LOG_TYPE.NONE))
                        {
                            AgvLogTime.Add(OHT_LOG_TYPE.NONE, 0);
                        }

                        foreach (var item in AgvLogTime)
                        {
                            AGVPercentViewModel viewModel = new AGVPercentViewModel(FileName, BayName, agvName, Math.Round(item.Value / total * 100, 2), item.Key.ToString());
                            viewModels.Add(viewModel);

                            Series.Find(x => x.Name == viewModel.LogType).Points.Add(new SeriesPoint("#" + FileName + "_" + viewModel.VehicleName, viewModel.Percent));
                        }
                    }
                }
                foreach (Series series in Series)
                {
                    series.LabelsVisibility = DevExpress.Utils.DefaultBoolean.True;
                    if (checkEdit_Merge.Checked == false && !MainChart.Series.Contains(series))
                        MainChart.Series.Add(series);
                }
            }
            Dgrid_Summary.DataSource = SummaryELEMENTS;
            if (checkEdit_Merge.Checked == true)
            {
                // Merge mode rebuilds the series and averages each vehicle's share per log type
                // across files.
                Series.Clear();
                foreach (string LogTypes in LstOHTUtil.Select(x => x.LogType.ToString()).Append(OHT_LOG_TYPE.NONE.ToString()).Distinct())
                {
                    if (Series.Find(x => x.Name == LogTypes) == null)
                    {
                        Series.Add(new Series(LogTypes, ViewType.StackedBar));
                    }
                }

                List<AGVPercentViewModel> neo_viewModels = new List<AGVPercentViewModel>();

                foreach (var name in viewModels.Select(x => x.VehicleName).Distinct())
                {
                    List<AGVPercentViewModel> t = viewModels.FindAll(x => x.VehicleName == name);

                    foreach (var type in t.Select(x => x.LogType).Distinct())
                    {
                        List<AGVPercentViewModel> add = new List<AGVPercentViewModel>();
                        add = t.FindAll(x => x.LogType == type);
                        AGVPercentViewModel v = null;
                        for (int i = 0; i < add.Count; i++)
                        {
                            if (i == 0)
                            {
                                v = add[i];
                            }
                            else
                            {
                                v.Filename = v.Filename + "_" + add[i].Filename;
                            }
                        }
                        v.Percent = add.Average(x => x.Percent);
                        neo_viewModels.Add(v);
                    }
                }

                viewModels = neo_viewModels;

                for (int i = 0; i < viewModels.Count; i++)
                {
                    AGVPercentViewModel v = viewModels[i];
                    Series.Find(x => x.Name == v.LogType).Points.Add(new SeriesPoint(v.VehicleName, v.Percent));
                }

                foreach (Series series in Series)
                {
                    series.LabelsVisibility = DevExpress.Utils.DefaultBoolean.True;
                    MainChart.Series.Add(series);
                }
            }

            ((XYDiagram)MainChart.Diagram).AxisX.DateTimeScaleOptions.AggregateFunction = AggregateFunction.Maximum;
            ((XYDiagram)MainChart.Diagram).AxisX.Title.Text = "#FileName/BAYName/OHTName";
            ((XYDiagram)MainChart.Diagram).AxisY.Title.Text = "utilization";

            DateTimeScaleChange();

            Dgrid_Chart.DataSource = null;
            viewModels = viewModels.OrderBy(x => x.Bayname).ToList();
            MainChart.SeriesSorting = SortingMode.None;
            Dgrid_Chart.DataSource = viewModels;
        }
    }
}
