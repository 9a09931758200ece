using System.Windows.Forms;
using DevExpress.XtraCharts;

namespace Jalvatia.Simulation.UI.AnalysisUI
{
    /// <summary>
    /// 설비/Part 별 실행 시간 : 위 Gantt 차트, 아래 설비별 합계 막대 차트 (MultiReportForm.ShowEQP_PART 가 채움)
    /// </summary>
    public class GanttChartForm : DevExpress.XtraEditors.XtraForm
    {
        public GanttChartControl ganttChartControl = new GanttChartControl() { Dock = DockStyle.Fill };
        public ChartControl chartControl1 = new ChartControl() { Dock = DockStyle.Fill };

        public GanttChartForm()
        {
            SplitContainer split = new SplitContainer() { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            split.Panel1.Controls.Add(ganttChartControl);
            split.Panel2.Controls.Add(chartControl1);
            Controls.Add(split);
        }
    }

    /// <summary>
    /// AGV 네트워크 결과 창 (MultiReportForm.NetworkForm)
    /// </summary>
    public class ReportNetworkForm : DevExpress.XtraEditors.XtraForm
    {
    }
}
