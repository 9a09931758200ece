/*
 * Tests for the multi-file KPI report form and the raw XML view. Some tests write small result XML
 * files by hand. The others build a model database with the shared ModelManager and SQLiteDB
 * singletons, run it to its end in a MainFrame, and let SaveData write the result file. Each test
 * opens the result in MultiReportForm, presses a KPI tile button and checks the grid rows and
 * chart points it shows. Every temporary file is deleted once the forms using it are disposed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Jalvatia.Model.Base;
using Jalvatia.Simulation.UI;
using Jalvatia.Simulation.UI.AnalysisUI;
using Simulation.Engine;
using Xunit;

namespace Jalvatia.Tests.Simulation
{
    /// <summary>
    /// The tests share the ModelManager and SQLiteDB singletons and the "Simulation Results"
    /// folder, so they run in one xUnit collection, which keeps them from running in parallel with
    /// each other.
    /// </summary>
    [Collection("SimulationWindow")]
    public class MultiReportFormTests
    {
        /// <summary>A result file: one AGV moving 900 s, charging 600 s and idle 300 s (and agvs more AGVs idle all the time), from start to end.</summary>
        private static string WriteResult(string start = "2026-01-01 00:00:00.000", string end = "2026-01-01 10:00:00.000", int agvs = 0)
        {
            // A GUID in the name keeps each call's file apart, so no test reads or deletes another
            // test's result.
            string path = Path.Combine(Path.GetTempPath(), "jv_result_" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path,
                "<Result><Tables>" +
                "<LOGTYPE LOG_TYPE=\"BASE\" REUNTIME=\"00:10:00\" />" +
                "<SIM_TIME NAME=\"SIMULATION_START_TIME\" VALUE=\"" + start + "\" />" +
                "<SIM_TIME NAME=\"SIMULATION_END_TIME\" VALUE=\"" + end + "\" />" +
                "<AGVUTIL NAME=\"AGV1\" BAY=\"1\"><Data>Moving^0^600</Data><Data>Charged^600^1200</Data><Data>Moving^1200^1500</Data><Data>NONE^1500^1800</Data></AGVUTIL>" +
                string.Concat(Enumerable.Range(2, agvs).Select(i => "<AGVUTIL NAME=\"AGV" + i + "\" BAY=\"1\"><Data>NONE^0^1800</Data></AGVUTIL>")) +
                "</Tables></Result>");
            return path;
        }

        [Fact]
        public void KPIReport_LoadsTheResultFile_AndShowsAGVUtilizationByLogType()
        {
            string path = WriteResult();
            using (var form = new MultiReportForm(new[] { path }))
            {
                Assert.Equal(new DateTime(2026, 1, 1, 0, 0, 0), form.LstSimTimes["1"].Item1);

                form.ShowAGVUtil();

                // ToDictionary throws on a repeated LogType, so this also checks that AGV1's two
                // Moving spans are merged into one row.
                var percents = ((List<AGVPercentViewModel>)form.Dgrid_Chart.DataSource).ToDictionary(x => x.LogType, x => x.Percent);
                // Of AGV1's 1800 s, Moving takes 600 + 300 = 900 s, which is 50%. Charged takes
                // 600 s, which is 33.33%, and NONE takes 300 s, which is 16.67%.
                Assert.Equal(50, percents["Moving"]);
                // The exact match expects the percent to be rounded to two decimals.
                Assert.Equal(33.33, percents["Charged"]);
                Assert.Equal(16.67, percents["NONE"]);
            }
            File.Delete(path);
        }

        /// <summary>KPI Report of two result files, the first long enough to be read in several pieces: its Period spans both runs.</summary>
        [Fact]
        public void KPIReport_OfTwoResultFiles_ThePeriodSpansBothRuns()
        {
            // The 5000 idle AGVs make the first file large. The second file runs from 2026-01-02
            // 00:00 to 06:00.
            var paths = new[] { WriteResult(agvs: 5000), WriteResult("2026-01-02 00:00:00.000", "2026-01-02 06:00:00.000") };
            using (var form = new MultiReportForm(paths))
            {
                // Keys follow the order of the paths, starting at "1".
                Assert.Equal(new[] { "1", "2" }, form.LstSimTimes.Keys);
                // The first TimeEdit gets the first run's start and the second gets the second
                // run's end.
                Assert.Equal(new[] { new DateTime(2026, 1, 1, 0, 0, 0), new DateTime(2026, 1, 2, 6, 0, 0) }, All(form).OfType<TimeEdit>().Select(x => x.Time));
            }
            Array.ForEach(paths, File.Delete);
        }

        /// <summary>A model with one source: every hour of the run it records the parts in the factory (WIP).</summary>
        internal static string SaveModel()
        {
            string path = Path.Combine(Path.GetTempPath(), "jv_report_model_" + Guid.NewGuid().ToString("N") + ".db");
            // Clearing first keeps nodes left by an earlier test out of the saved model.
            ModelManager.Instance.ClearAllData();
            ModelManager.Instance.AddNode(new SourcePinSample(21, "SRC_21") { PosVec3 = new PVector3(0, 0, 0) });
            // The database file must exist and be connected before SaveSimNodes writes to it.
            SQLiteDB.Instance.CreateSQLiteDBFile(path);
            SQLiteDB.Instance.ConnectDB();
            ModelManager.Instance.SaveSimNodes();
            SQLiteDB.Instance.DisconnectDB();
            // Clearing again leaves the singleton empty, so a later OpenModel loads the model only
            // from this file.
            ModelManager.Instance.ClearAllData();
            return path;
        }

        [Fact]
        public void SaveData_AtTheEndOfARun_WritesTheResultXml_WhoseRowsKPIReportsWIPTileAndRawDataViewShow()
        {
            string path = SaveModel();
            using (var frame = new MainFrame())
            {
                Assert.True(frame.OpenModel(path));
                MainFrameTests.RunToEnd(frame, 180);

                frame.SaveData();

                // Single fails if no file or more than one file matches. The GUID in the model's
                // name makes a match unique, and the delete at the end keeps reruns from finding
                // old files.
                string result = Directory.GetFiles("Simulation Results", "SimResult_[" + Path.GetFileNameWithoutExtension(path) + "]_*.xml").Single();
                using (var report = new MultiReportForm(new[] { result }))
                {
                    report.Show();
                    // The two TimeEdits hold the run's start and end, in that order.
                    Assert.Equal(new[] { frame.SimStartTime, frame.SimEndTime }, All(report).OfType<TimeEdit>().Select(x => x.Time)); // Period : the run's

                    All(report).OfType<Button>().Single(x => x.Text.StartsWith("WIP\n")).PerformClick();

                    // The expected WIP rows are one per hour after the start, at +1 h, +2 h and +3
                    // h, each for source SRC_21.
                    var hours = new[] { 1, 2, 3 }.Select(h => ("SRC_21", frame.SimStartTime.AddHours(h)));
                    Assert.Equal(hours, ((List<WIPViewModel>)report.Dgrid_Chart.DataSource).Select(x => (x.Name, x.ST)));
                    Assert.Equal(3, report.Dgrid_Chart.Rows.Count);
                    // The chart must plot exactly the grid's 3 rows, summed over all series.
                    Assert.Equal(3, All(report).OfType<ChartControl>().SelectMany(x => x.Series).Sum(x => x.Points.Count));
                }
                using (var view = new XmlViewForm(result, frame))
                {
                    MainFrameTests.WaitWhile(() => view.Dgrid_Raw.DataSource == null); // the form reads the file, then shows it on its own thread
                    // The view's DataSource is expected to be the WIP table written by SaveData.
                    var table = (DataTable)view.Dgrid_Raw.DataSource;
                    Assert.Equal("WIP", table.TableName);
                    Assert.Equal(3, table.Rows.Count);
                }
                File.Delete(result);
            }
            File.Delete(path);
        }

        /// <summary>TransportTests' OHT loop (2 OHTs), run to its end: KPI Report's OHT_UTIL tile shows each OHT's share per state, and OHT_SPD its drives' speeds, above 0 and at most the OHT type's speed.</summary>
        [Fact]
        public void KPIReport_OnARunWithOHTs_ShowsEachOHTsUtilizationAndSpeed()
        {
            string path = TransportTests.SaveModel(TransportTests.AddOht);
            using (var frame = new MainFrame())
            {
                Assert.True(frame.OpenModel(path));
                MainFrameTests.RunToEnd(frame, 20);
                frame.SaveData();

                string result = Directory.GetFiles("Simulation Results", "SimResult_[" + Path.GetFileNameWithoutExtension(path) + "]_*.xml").Single();
                using (var report = new MultiReportForm(new[] { result }))
                {
                    report.Show();
                    var ohts = new[] { "B1Bay_OHT_1", "B1Bay_OHT_2" };

                    All(report).OfType<Button>().Single(x => x.Text.StartsWith("OHT_UTIL\n")).PerformClick();
                    // Grouping by VehicleName and ordering by it makes the check independent of
                    // row order.
                    var percents = ((List<AGVPercentViewModel>)report.Dgrid_Chart.DataSource).GroupBy(x => x.VehicleName).OrderBy(x => x.Key);
                    Assert.Equal(ohts, percents.Select(x => x.Key));
                    // A precision of 0 compares after rounding to whole numbers, so small rounding
                    // differences in each OHT's shares still total 100.
                    Assert.All(percents, x => Assert.Equal(100, x.Sum(y => y.Percent), 0));
                    Assert.Equal(report.Dgrid_Chart.Rows.Count, All(report).OfType<ChartControl>().SelectMany(x => x.Series).Sum(x => x.Points.Count));

                    All(report).OfType<Button>().Single(x => x.Text.StartsWith("OHT_SPD\n")).PerformClick();
                    // The speed grid must list exactly one row per OHT; sorting removes any
                    // dependence on row order.
                    Assert.Equal(ohts, report.Dgrid_Chart.Rows.Cast<DataGridViewRow>().Select(x => (string)x.Cells["Name"].Value).OrderBy(x => x));
                    // The bound is read after the run, while the model is still loaded, and each
                    // failure message names the OHT and its speed.
                    Assert.All(report.LstOHTSpeed, x => Assert.True(x.AvgSpeed > 0 && x.AvgSpeed <= ModelManager.Instance.OHT_TypeList["T1"].Speed, x.Name + ": " + x.AvgSpeed));
                }
                File.Delete(result);
            }
            File.Delete(path);
        }

        /// <summary>
        /// Returns every descendant of control in depth-first order, each control before its own
        /// children, so nested TimeEdits, Buttons and ChartControls are found.
        /// </summary>
        private static IEnumerable<Control> All(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
        }
    }
}
