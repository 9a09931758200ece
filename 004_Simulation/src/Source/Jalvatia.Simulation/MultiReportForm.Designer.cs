using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;

namespace Jalvatia.Simulation.UI.AnalysisUI
{
    public enum CHARTTYPE
    {
        STK_UTIL, STK_PRD, STK_LOAD, LFT_UTIL, AGV_CMD, RECIPE_CMD, AGV_UTIL, AGV_BAY_UTIL, AGV_BAY_TRACKING, AGV_RECIPE_TRACKING,
        AGV_LT, OHT_CMD, OHT_UTIL, OHT_SPD, EQP_IN, EQP_OUT, WIP, EQP_PART, TRS_PART, EQP_UTIL
    }

    public partial class MultiReportForm
    {
        /// <summary>
        /// 왼쪽 : 결과 파일 타일(tileControl1), 차트 타일(tileControl2) / 오른쪽 : 기간·시간 단위, MainChart·SubChart, 표(Dgrid_Chart, Dgrid_Summary)
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContainer1 = new SplitContainer() { Dock = DockStyle.Fill };
            this.splitContainer2 = new SplitContainer() { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            this.splitContainer3 = new SplitContainer() { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            this.splitContainer4 = new SplitContainer() { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            this.splitContainer5 = new SplitContainer() { Dock = DockStyle.Fill };
            this.splitContainer6 = new SplitContainer() { Dock = DockStyle.Fill };
            this.groupBox1 = new GroupBox() { Dock = DockStyle.Fill, Text = "Files" };
            this.groupBox2 = new GroupBox() { Dock = DockStyle.Fill, Text = "Charts" };
            this.tileControl1 = new TileControl() { Dock = DockStyle.Fill };
            this.tileControl2 = new TileControl() { Dock = DockStyle.Fill };
            this.tileGroup1 = new TileGroup() { Name = "tileGroup1" };
            this.tileGroup2 = new TileGroup() { Name = "tileGroup2" };
            this.label3 = new System.Windows.Forms.Label() { Text = "Period", Left = 5, Top = 8, Width = 45 };
            this.timeEdit1 = new TimeEdit() { Left = 55, Top = 5, Width = 170 };
            this.timeEdit2 = new TimeEdit() { Left = 230, Top = 5, Width = 170 };
            this.radioGroup1 = new RadioGroup() { Left = 410, Top = 2, Width = 200, Height = 26 };
            this.checkEdit_Merge = new CheckEdit() { Left = 620, Top = 5, Width = 80, Text = "Merge" };
            this.MainChart = new ChartControl() { Dock = DockStyle.Fill };
            this.SubChart = new ChartControl() { Dock = DockStyle.Fill };
            this.Dgrid_Chart = new DataGridView() { Dock = DockStyle.Fill, ReadOnly = true };
            this.Dgrid_Summary = new DataGridView() { Dock = DockStyle.Fill, ReadOnly = true };

            this.tileControl1.Groups.Add(this.tileGroup1);
            this.tileControl2.Groups.Add(this.tileGroup2);
            this.tileControl2.ItemClick += new TileItemClickEventHandler(this.tileControl2_ItemClick);
            this.radioGroup1.Properties.Items.Add(new DevExpress.XtraEditors.Controls.RadioGroupItem("Hour", "Hour"));
            this.radioGroup1.Properties.Items.Add(new DevExpress.XtraEditors.Controls.RadioGroupItem("Day", "Day"));
            this.radioGroup1.SelectedIndex = 0;

            this.groupBox1.Controls.Add(this.tileControl1);
            this.groupBox2.Controls.Add(this.tileControl2);
            this.splitContainer2.Panel1.Controls.Add(this.groupBox1);
            this.splitContainer2.Panel2.Controls.Add(this.groupBox2);
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            this.splitContainer3.Panel1.Controls.AddRange(new Control[] { this.label3, this.timeEdit1, this.timeEdit2, this.radioGroup1, this.checkEdit_Merge });
            this.splitContainer5.Panel1.Controls.Add(this.MainChart);
            this.splitContainer5.Panel2.Controls.Add(this.SubChart);
            this.splitContainer6.Panel1.Controls.Add(this.Dgrid_Chart);
            this.splitContainer6.Panel2.Controls.Add(this.Dgrid_Summary);
            this.splitContainer4.Panel1.Controls.Add(this.splitContainer5);
            this.splitContainer4.Panel2.Controls.Add(this.splitContainer6);
            this.splitContainer3.Panel2.Controls.Add(this.splitContainer4);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer3);
            this.Controls.Add(this.splitContainer1);
            this.ClientSize = new System.Drawing.Size(1280, 800);
            this.Text = "KPI Report";
            this.splitContainer1.SplitterDistance = 280;
            this.splitContainer3.SplitterDistance = 40;
            this.splitContainer4.SplitterDistance = 480;
        }

        /// <summary>
        /// 차트 타일 : 그 차트를 그림
        /// </summary>
        private void tileControl2_ItemClick(object sender, TileItemEventArgs e)
        {
            if (LastCheckedTileItem != null)
                LastCheckedTileItem.Checked = false;
            LastCheckedTileItem = e.Item;
            e.Item.Checked = true;

            ClearChart();
            Dgrid_Chart.DataSource = null; // 기록이 없는 차트는 앞 차트의 표를 남기지 않음
            Dgrid_Summary.DataSource = null;
            MainChart.Visible = true;
            if (GanttChartForm != null)
                GanttChartForm.Visible = false;
            switch ((CHARTTYPE)Enum.Parse(typeof(CHARTTYPE), e.Item.Name))
            {
                case CHARTTYPE.AGV_UTIL: ShowAGVUtil(); break;
                case CHARTTYPE.OHT_UTIL: ShowOHTUtil(); break;
                case CHARTTYPE.EQP_UTIL: ShowEQPUtil(); break;
                case CHARTTYPE.EQP_PART: ShowEQP_PART(); break;
                case CHARTTYPE.OHT_SPD: ShowOHTSpeed(); break;
                case CHARTTYPE.EQP_IN: ShowEQPIn(); break;
                case CHARTTYPE.EQP_OUT: ShowEQPOut(); break;
                case CHARTTYPE.WIP: ShowWIP(); break;
                case CHARTTYPE.TRS_PART: ShowTRSPart(); break;
            }
        }

        private void chartControl1_CustomDrawCrosshair(object sender, CustomDrawCrosshairEventArgs e)
        {
        }

        /// <summary>
        /// 시간 단위 (radioGroup1 : 시간 / 일)
        /// </summary>
        private TimeSpan getTimeUnit()
        {
            return radioGroup1.SelectedIndex == 1 ? TimeSpan.FromDays(1) : TimeSpan.FromHours(1);
        }

        /// <summary>
        /// lst 에서 data 와 같은 파일(, 이름), 같은 시간 단위 구간의 항목
        /// </summary>
        private ReportViewModel IsContain(List<ReportViewModel> lst, ReportViewModel data, TimeSpan timeUnit, bool isSameName)
        {
            return lst.Find(x => x.FileName == data.FileName && (!isSameName || x.Name == data.Name) && x.ST.Ticks / timeUnit.Ticks == data.ST.Ticks / timeUnit.Ticks);
        }

        private void DateTimeScaleChange()
        {
            MainChart.Invalidate();
            SubChart.Invalidate();
        }

        /// <summary>
        /// 로그 구간들의 횟수, 합계·평균 시간(초)
        /// </summary>
        private List<SummaryELEMENT> GetAgvSummaries(List<ReportViewModel> lst, string name)
        {
            double sum = lst.Sum(x => (x.ET - x.ST).TotalSeconds);
            return new List<SummaryELEMENT>()
            {
                new SummaryELEMENT(name + " Count", lst.Count.ToString()),
                new SummaryELEMENT(name + " Total(sec)", Math.Round(sum, 2).ToString()),
                new SummaryELEMENT(name + " Average(sec)", lst.Count == 0 ? "0" : Math.Round(sum / lst.Count, 2).ToString())
            };
        }
    }
}
