using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalvatia.Simulation.UI.AnalysisUI;
using Xunit;

namespace Jalvatia.Tests.Simulation
{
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
    }
}
