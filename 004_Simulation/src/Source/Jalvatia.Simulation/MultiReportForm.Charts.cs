/*
 * Draws four count charts through one shared routine, plus an OHT average-speed chart, onto
 * MainChart and fills Dgrid_Chart with the rows. ShowCountByTime keeps records whose start lies in
 * the timeEdit1–timeEdit2 period, makes one bar series per file and name, and buckets records by
 * the hour or day from getTimeUnit. ShowOHTSpeed instead clips each record to the period and
 * weights speeds by the seconds kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Utils;
using DevExpress.XtraCharts;

namespace Jalvatia.Simulation.UI.AnalysisUI
{
    /// <summary>
    /// 차트 타일 중 Show 함수가 없던 것 : WIP, 설비 투입/배출 수, 라인별 통과 수, OHT 평균 속도
    /// </summary>
    public partial class MultiReportForm
    {
        public void ShowWIP()
        {
            ShowCountByTime(LstWIP, (file, name, time, count) => new WIPViewModel(file, name, time, count), true, "#FileName/Source Name", "WIP");
        }

        public void ShowEQPIn()
        {
            // The lambdas adapt each view model's argument order to the shared (file, name, time,
            // count) shape.
            ShowCountByTime(_lstEQPInPart, (file, name, time, count) => new EQPInPartNumViewModel(file, name, count, time), false, "#FileName/EQP Name", "Input Count");
        }

        public void ShowEQPOut()
        {
            ShowCountByTime(_lstEQPOutPart, (file, name, time, count) => new EQPOutPartNumViewModel(file, name, count, time), false, "#FileName/EQP Name", "Output Count");
        }

        public void ShowTRSPart()
        {
            ShowCountByTime(LstTRSPart, (file, name, time, count) => new TRSPartViewModel(file, name, count, time), false, "#FileName/Line Name", "Count");
        }

        /// <summary>
        /// 기간 안의 기록을 파일·이름별, 시간 단위(getTimeUnit) 구간별로 모아 (합계, isAverage 면 평균) 막대 차트와 표로
        /// </summary>
        private void ShowCountByTime<T>(List<T> lst, Func<string, string, DateTime, int, T> newModel, bool isAverage, string axisX, string axisY) where T : ReportViewModel
        {
            TimeSpan timeUnit = getTimeUnit();
            List<T> rslst = new List<T>();
            // Only the start time is checked, inclusive at both ends, so a record starting before
            // the period is left out.
            foreach (var byName in lst.FindAll(x => x.ST >= timeEdit1.Time && x.ST <= timeEdit2.Time).GroupBy(x => new { x.FileName, x.Name }))
            {
                Series series = new Series("#" + byName.Key.FileName + "_" + byName.Key.Name, ViewType.Bar);
                // Integer division of ticks gives the bucket: with hourly units 10:10 and 10:45
                // share one, which the next step rebuilds as 10:00.
                foreach (var byTime in byName.GroupBy(x => x.ST.Ticks / timeUnit.Ticks))
                {
                    // Only WIP averages. Math.Round rounds halves to even, so counts 3 and 4 give
                    // 4, while 2 and 3 give 2.
                    int count = isAverage ? (int)Math.Round(byTime.Average(x => x.Count)) : byTime.Sum(x => x.Count);
                    T data = newModel(byName.Key.FileName, byName.Key.Name, new DateTime(byTime.Key * timeUnit.Ticks), count);
                    rslst.Add(data);
                    series.Points.Add(new SeriesPoint(data.ST, data.Count));
                }
                series.LabelsVisibility = DefaultBoolean.True;
                MainChart.Series.Add(series);
            }
            ((XYDiagram)MainChart.Diagram).AxisX.Title.Text = axisX;
            ((XYDiagram)MainChart.Diagram).AxisY.Title.Text = axisY;
            DateTimeScaleChange();

            // Cleared first so that an empty result leaves no earlier table behind.
            Dgrid_Chart.DataSource = null;
            if (rslst.Count == 0)
                return;
            Dgrid_Chart.DataSource = rslst;
        }

        /// <summary>
        /// OHT 별 평균 속도 : 기간 안 구간들의 (구간 길이로 가중한) 평균
        /// </summary>
        public void ShowOHTSpeed()
        {
            var rslst = LstOHTSpeed.FindAll(x => x.ET >= timeEdit1.Time && x.ST <= timeEdit2.Time).GroupBy(x => new { x.FileName, x.Name, x.Bay }).Select(g =>
            {
                // Each record is clipped to the period. For 10:00–11:00, speed 2 over 9:30–10:20
                // counts 1200 s and speed 4 over 10:40–11:30 counts 1200 s, giving a weighted
                // average of 3.
                var spans = g.Select(x => (x.AvgSpeed, Sec: ((x.ET > timeEdit2.Time ? timeEdit2.Time : x.ET) - (x.ST < timeEdit1.Time ? timeEdit1.Time : x.ST)).TotalSeconds)).ToList();
                double sec = spans.Sum(x => x.Sec);
                // If every clipped span is zero seconds, the plain mean is used, so there is no
                // division by zero.
                return new { g.Key.FileName, g.Key.Name, g.Key.Bay, AvgSpeed = Math.Round(sec > 0 ? spans.Sum(x => x.AvgSpeed * x.Sec) / sec : spans.Average(x => x.AvgSpeed), 2) };
            }).ToList();

            Series series = new Series("AvgSpeed", ViewType.Bar) { LabelsVisibility = DefaultBoolean.True };
            rslst.ForEach(x => series.Points.Add(new SeriesPoint("#" + x.FileName + "_" + x.Name + "_" + x.Bay, x.AvgSpeed)));
            MainChart.Series.Add(series);
            ((XYDiagram)MainChart.Diagram).AxisX.Title.Text = "#FileName/OHTName";
            ((XYDiagram)MainChart.Diagram).AxisY.Title.Text = "Average Speed";
            DateTimeScaleChange();

            Dgrid_Chart.DataSource = null;
            if (rslst.Count == 0)
                return;
            Dgrid_Chart.DataSource = rslst;
        }
    }
}
