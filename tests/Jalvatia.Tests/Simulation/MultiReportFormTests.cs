using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Jalvatia.Model.Base;
using Jalvatia.Simulation.UI;
using Jalvatia.Simulation.UI.AnalysisUI;
using Simulation.Engine;
using Xunit;

namespace Jalvatia.Tests.Simulation
{
    [Collection("SimulationWindow")]
    public class MultiReportFormTests
    {
        /// <summary>A result file: one AGV moving 900 s, charging 600 s and idle 300 s.</summary>
        private static string WriteResult()
        {
            string path = Path.Combine(Path.GetTempPath(), "jv_result_" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path,
                "<Result><Tables>" +
                "<LOGTYPE LOG_TYPE=\"BASE\" REUNTIME=\"00:10:00\" />" +
                "<SIM_TIME NAME=\"SIMULATION_START_TIME\" VALUE=\"2026-01-01 00:00:00.000\" />" +
                "<SIM_TIME NAME=\"SIMULATION_END_TIME\" VALUE=\"2026-01-01 10:00:00.000\" />" +
                "<AGVUTIL HEADER=\"AGV1\" BAY=\"1\"><Data>Moving^0^600</Data><Data>Charged^600^1200</Data><Data>Moving^1200^1500</Data><Data>NONE^1500^1800</Data></AGVUTIL>" +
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

                var percents = ((List<AGVPercentViewModel>)form.Dgrid_Chart.DataSource).ToDictionary(x => x.LogType, x => x.Percent);
                Assert.Equal(50, percents["Moving"]);
                Assert.Equal(33.33, percents["Charged"]);
                Assert.Equal(16.67, percents["NONE"]);
            }
            File.Delete(path);
        }

        /// <summary>A model with one source: every hour of the run it records the parts in the factory (WIP).</summary>
        private static string SaveModel()
        {
            string path = Path.Combine(Path.GetTempPath(), "jv_report_model_" + Guid.NewGuid().ToString("N") + ".db");
            ModelManager.Instance.ClearAllData();
            ModelManager.Instance.AddNode(new SourcePinSample(21, "SRC_21") { PosVec3 = new PVector3(0, 0, 0) });
            SQLiteDB.Instance.CreateSQLiteDBFile(path);
            SQLiteDB.Instance.ConnectDB();
            ModelManager.Instance.SaveSimNodes();
            SQLiteDB.Instance.DisconnectDB();
            ModelManager.Instance.ClearAllData();
            return path;
        }

        [Fact]
        public void SaveData_AtTheEndOfARun_WritesTheResultXml_ThatKPIReportAndRawDataViewOpen()
        {
            string path = SaveModel();
            using (var frame = new MainFrame())
            {
                Assert.True(frame.OpenModel(path));
                MainFrameTests.RunToEnd(frame, 90);

                frame.SaveData();

                string result = Directory.GetFiles("Simulation Results", "SimResult_[" + Path.GetFileNameWithoutExtension(path) + "]_*.xml").Single();
                using (var report = new MultiReportForm(new[] { result }))
                {
                    Assert.Equal(Tuple.Create(frame.SimStartTime, frame.SimEndTime), report.LstSimTimes["1"]);
                    var wip = report.LstWIP.Single();
                    Assert.Equal("SRC_21", wip.Name);
                    Assert.Equal(frame.SimStartTime.AddHours(1), wip.ST);
                }
                // Mono posts WinForms continuations to the thread that first made a control, which the test runner may not pump:
                // the form's (async) reading goes on on the thread pool instead
                System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
                System.Threading.SynchronizationContext.SetSynchronizationContext(null);
                using (var view = new XmlViewForm(result, frame))
                {
                    var until = DateTime.Now.AddSeconds(10);
                    while (view.Dgrid_Raw.DataSource == null && DateTime.Now < until)
                        System.Threading.Thread.Sleep(20);
                    var table = (DataTable)view.Dgrid_Raw.DataSource;
                    Assert.Equal("WIP", table.TableName);
                    Assert.Equal("0", table.Rows.Cast<DataRow>().Single()["PARTTYPE"]);
                }
                System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = true;
                File.Delete(result);
            }
            File.Delete(path);
        }
    }
}
