/*
 * Builds an equipment/part processing-time view and defines the row models that report screens and
 * grids bind to. ShowEQP_PART rebuilds an embedded Gantt form inside the form's split panel and
 * keeps only the LstEQPPartPT entries that fall entirely within the two time editors. It feeds
 * those entries to the Gantt control and draws one bar per name, showing total busy seconds.
 * ReportViewModel holds the shared fields: file, name, id, start/end time, count, average and
 * percent, all hidden from grids that honour BrowsableAttribute. Most subclasses expose chosen
 * base fields again through DisplayName-tagged wrapper properties that read and write the same
 * storage. The remaining classes are standalone row types.
 */
using CSScriptLib;
using ClosedXML.Excel;
using DevExpress.Charts.Native;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Svg;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraCharts;
using DevExpress.XtraCharts.Native;
using DevExpress.XtraCharts.UI;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using DevExpress.XtraMap;
using DevExpress.XtraTreeList;
using DevExpress.XtraVerticalGrid;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using Jalvatia.Model.Base;
using Jalvatia.Simulation.UI.Chart;
using Simulation.Engine.Modeling.Logic.FMem;
using Simulation.Engine.Modeling.Process.LT;
using Simulation.Engine.Modeling.Process.STK;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Numerics;
using System.Windows.Forms;
using DataTable = System.Data.DataTable;

namespace Jalvatia.Simulation.UI.AnalysisUI
{
    public partial class MultiReportForm : DevExpress.XtraEditors.XtraForm
    {
        //PART PT
        public void ShowEQP_PART()
        {
            // Returning here leaves the previously built Gantt form and the MainChart visibility
            // exactly as they were, so an empty list does not clear the old view.
            if (LstEQPPartPT.Count == 0) return;

            // The previous embedded form is detached from the panel and disposed before a new one
            // is made. Bar series added below therefore go onto a fresh chart rather than piling
            // up on the old one across calls.
            if (GanttChartForm != null)
            {
                splitContainer5.Panel1.Controls.Remove(GanttChartForm);
                GanttChartForm.Dispose();
                GanttChartForm = null;
            }
            // TopLevel must be false before the form is added to another control's Controls
            // collection, because WinForms rejects adding a top-level control there. Without a
            // border it looks like a plain panel.
            GanttChartForm = new GanttChartForm() { TopLevel = false, FormBorderStyle = FormBorderStyle.None };
            GanttChartForm.Dock = DockStyle.Fill;
            splitContainer5.Panel1.Controls.Add(GanttChartForm);
            // A non-top-level form still starts hidden, so Show is needed for it to appear inside
            // the panel.
            GanttChartForm.Show();

            MainChart.Visible = false;

            //여기까지 초기화
            var filterlst = LstEQPPartPT.FindAll(x => x.ST >= timeEdit1.Time && x.ET <= timeEdit2.Time).ToList();

            // Only entries whose ST is at or after the start time and whose ET is at or before the
            // end time reach the Gantt control. Entries that straddle either edge are dropped, not
            // clipped. Example: with a 10:00–11:00 window, an entry from 09:59 to 10:05 is
            // excluded entirely.
            GanttChartForm.ganttChartControl.SetData(filterlst, timeEdit1.Time, timeEdit2.Time);

            // Chart
            GanttChartForm.chartControl1.Legend.Visibility = DefaultBoolean.False;
            // One UtilViewModel is kept per distinct Name, and its Percent field is used as a
            // running total of seconds, not as a percentage. Lookup is a linear Find, so the cost
            // grows with the number of distinct names times the number of entries.
            List<UtilViewModel> sublst = new List<UtilViewModel>();
            foreach (var svm in filterlst)
            {
                // Example: entries for "A" from 10:00:00 to 10:00:30 and from 10:01:00 to 10:01:15
                // leave "A" with 30 + 15 = 45 seconds. A name seen for the first time gets a new
                // row starting from zero.
                UtilViewModel subvm = sublst.Find(x => x.Name == svm.Name);
                if (subvm != null)
                {
                    subvm.Percent += (svm.ET - svm.ST).TotalSeconds;
                }
                else
                {
                    subvm = new UtilViewModel();
                    subvm.Name = svm.Name;
                    subvm.Percent += (svm.ET - svm.ST).TotalSeconds;
                    sublst.Add(subvm);
                }
            }
            // Each name becomes its own bar series with a single point whose argument is also the
            // name, rounded to two decimals. This is why the legend is hidden above: it would only
            // repeat the axis labels.
            foreach (var s in sublst)
            {
                Series mseries = new Series(s.Name, ViewType.Bar);
                mseries.Points.Add(new SeriesPoint(s.Name, Math.Round(s.Percent, 2)));
                mseries.LabelsVisibility = DefaultBoolean.True;
                GanttChartForm.chartControl1.Series.Add(mseries);
            }

            ((XYDiagram)GanttChartForm.chartControl1.Diagram).AxisX.DateTimeScaleOptions.AggregateFunction = AggregateFunction.Minimum;
            ((XYDiagram)GanttChartForm.chartControl1.Diagram).Rotated = false;
            ((XYDiagram)GanttChartForm.chartControl1.Diagram).AxisX.Title.Text = "Process Name";
            ((XYDiagram)GanttChartForm.chartControl1.Diagram).AxisY.Title.Text = "Time(sec)";

            // Clearing the source first makes the grid rebind even when the same list instance is
            // assigned again. The grid shows the full LstEQPPartPT, not the time-filtered subset
            // used by the charts.
            Dgrid_Chart.DataSource = null;
            Dgrid_Chart.DataSource = LstEQPPartPT;
        }
    }

    /// <summary>
    /// Base row for report data. Subclasses reuse its fields and give them visible column names
    /// through wrapper properties, because every property here is marked non-browsable.
    /// </summary>
    public class ReportViewModel
    {
        public ReportViewModel()
        {
            
        }
        /// <summary>
        /// The copy constructor copies ID, Name, FileName, ST, ET and Count. AvgCnt and Percent
        /// keep their default of zero, unlike Clone, which copies all eight fields.
        /// </summary>
        public ReportViewModel(ReportViewModel order)
        {
            ID = order.ID;
            Name = order.Name;
            FileName = order.FileName;
            ST = order.ST;
            ET = order.ET;
            Count = order.Count;
        }
        /// <summary>
        /// Sets only file and name. Times stay at DateTime.MinValue and the numeric fields stay at
        /// zero until a subclass constructor or the caller fills them.
        /// </summary>
        public ReportViewModel(string fileName, string name)
        {
            FileName = fileName;
            Name = name;
        }

        private DateTime sT;
        private DateTime eT;
        private int _count;
        private double _percent;
        private double _avgCnt;
        private int _id;

        [System.ComponentModel.Browsable(false)]
        public string FileName { get; set; }

        [System.ComponentModel.Browsable(false)]
        public string Name { get; set; }

        [System.ComponentModel.Browsable(false)]
        public int ID { get { return _id; } set { _id = value; } }
        [System.ComponentModel.Browsable(false)]
        public DateTime ST
        {
            get { return sT; }
            set
            {
                sT = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public DateTime ET
        {
            get { return eT; }
            set
            {
                eT = value;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public int Count { get { return _count; } set { _count = value; } }

        [System.ComponentModel.Browsable(false)]
        public double AvgCnt { get { return _avgCnt; } set { _avgCnt = value; } }

        [System.ComponentModel.Browsable(false)]
        public double Percent { get { return _percent; } set { _percent = value; } }

        /// <summary>
        /// Subclasses that do not override Clone get back a plain ReportViewModel. Their own extra
        /// properties, such as BayName on UtilViewModel, are not carried over.
        /// </summary>
        public virtual ReportViewModel Clone() 
        {
            return new ReportViewModel()
            {
                FileName = FileName,
                Name = Name,
                ID = ID,
                ST = ST,
                ET = ET,
                Count = Count,
                AvgCnt = AvgCnt,
                Percent = Percent
            };
        }
    }
    /// <summary>
    /// Adds bay and log-type text to the base row. ShowEQP_PART uses this type as a per-name
    /// accumulator, storing seconds in Percent.
    /// </summary>
    public class UtilViewModel : ReportViewModel
    {
        [DisplayName("BayName")]
        public string BayName { get; set; }

        [DisplayName("LogType")]
        public string LogType { get; set; }
        /// <summary>
        /// The base constructor has already stored fileName and name. The reassignment here adds
        /// the null checks, so a null argument throws ArgumentNullException. bayName defaults to an
        /// empty string when omitted.
        /// </summary>
        public UtilViewModel(string fileName, string name, string logType, DateTime sT, DateTime eT, double percent, string bayName="") : base(fileName, name)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Name = name ?? throw new ArgumentNullException(nameof(name));
            LogType = logType;
            ET = eT;
            ST = sT;
            Percent = percent;
            BayName = bayName;
        }

        public UtilViewModel() { }

        /// <summary>
        /// Here the partType argument is stored in LogType, and Percent is left at zero.
        /// </summary>
        public UtilViewModel(string fileName, string name, DateTime sT, DateTime eT, string partType, string bayName = "") : base(fileName, name)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Name = name ?? throw new ArgumentNullException(nameof(name));
            ET = eT;
            ST = sT;
            LogType = partType;
            BayName = bayName;
        }
    }
    /// <summary>
    /// Standalone ratio row that does not derive from ReportViewModel, so it has no time span,
    /// count or Clone.
    /// </summary>
    public class RatioModel
    {
        public RatioModel(string filename, string name, double percent, string logType)
        {
            Filename = filename;
            Name= name;
            Percent= percent;   
            LogType = logType;
        }
        public string Filename { get; set; }
        public string Name { get; set; }
        public double Percent { get; set; }

        public string LogType { get; set; }
    }

    /// <summary>
    /// One sample of occupancy (Cnt) against capacity (Capa) at a point in time.
    /// </summary>
    public class LoadModel
    {
        public LoadModel(string filename, string name, DateTime time, int cnt, int capa)
        {
            FileName = filename;
            Name = name;
            Time = time;
            Cnt = cnt;
            Capa = capa;
        }

        /// <summary>
        /// The only constructor that sets Name_zone. Rows made with the other constructor leave it
        /// null.
        /// </summary>
        public LoadModel(string filename, string name, string zoneName, DateTime time, int cnt, int capa)
        {
            FileName = filename;
            Name = name;
            Name_zone = zoneName;
            Time = time;
            Cnt = cnt;
            Capa = capa;
        }

        public string FileName { get; set; }
        public string Name { get; set; }
        public string Name_zone { get; set; }
        public DateTime Time { get; set; }
        /// <summary>
        /// Formats Time with the current culture's default DateTime pattern on every read, so the
        /// text varies with the machine's locale.
        /// </summary>
        public string StrTime { get { return Time.ToString(); } }
        public int Cnt { get; set; }
        public int Capa { get; set; }
    }
    /// <summary>
    /// Time-span row that also records its parent name and two flags, both of which default to
    /// false.
    /// </summary>
    public class STKTimeViewModel : ReportViewModel
    {
        public bool IsImport{ get; set; }
        public bool IsTwin { get; set; }
        public string ParentName { get; set; }
        public STKTimeViewModel(string fileName, string name, DateTime sT,
            DateTime eT, double percent, string parentsName, bool isImport = false, bool isTwin =false) : base(fileName, name)
        {
            ST = sT;
            ET = eT;
            Percent = percent;
            IsImport = isImport;
            IsTwin = isTwin;
            ParentName = parentsName;
        }
    }
    public class OHTSpeedModel : ReportViewModel
    {
        public double AvgSpeed { get; set; }
        public string Bay { get; set; }
        public OHTSpeedModel(string fileName, string name,string bay, DateTime sT, DateTime eT, double avgSpeed) : base(fileName, name)
        {
            Bay = bay;
            ST = sT;
            ET = eT;
            AvgSpeed = avgSpeed;
        }

        public OHTSpeedModel()
        {
        }
    }
    /// <summary>
    /// Command timing row. The constructor sets only AssignTime and UnloadTime, so ActivateTime and
    /// LoadTime stay at DateTime.MinValue unless the caller sets them.
    /// </summary>
    public class STKCmdModel
    {
        public string FileName { get; set; }
        public string Name { get; set; }
        public DateTime ActivateTime { get; set; }
        public DateTime AssignTime { get; set; }
        public DateTime LoadTime { get; set; }
        public DateTime UnloadTime { get; set; }
        public int TotalBuffer { get; set; }
        [DisplayName("Production")]
        public int ProdCount { get; set; }


        public STKCmdModel(string fileName, string sTKName,DateTime assignTime,
            DateTime unloadTime, int productionCount, int totalBuffer) 
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Name = sTKName ?? throw new ArgumentNullException(nameof(sTKName));
            AssignTime = assignTime;
            UnloadTime = unloadTime;
            ProdCount = productionCount;
            TotalBuffer = totalBuffer;
        }
        public STKCmdModel() { }
    }
    /// <summary>
    /// Each wrapper property reads and writes the base storage. For example, setting ProdCount
    /// changes Count, and prodST is the same value as ST. This gives the hidden base fields
    /// visible, renamed grid columns.
    /// </summary>
    public class WIPViewModel : ReportViewModel
    {
        [DisplayName("FileName")]
        new public string uFileName { get { return FileName; } set { FileName = value; } }
        [DisplayName("Name")]
        new public string uName { get { return Name; } set { Name = value; } }
        [DisplayName("Count")]
        public int ProdCount { get { return Count; } set { Count = value; } }
        [DisplayName("ReferenceTime")]
        public DateTime prodST { get { return ST; } set { ST = value; } }

        public WIPViewModel(string fileName, string sourceName, DateTime sT, int count ) : base(fileName, sourceName)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Name = sourceName ?? throw new ArgumentNullException(nameof(sourceName));
            ST = sT;
            Count = count;
        }
        public WIPViewModel() { }
    }
    /// <summary>
    /// The sums and counts for stay and wait times sit beside the averages as independent
    /// properties. Nothing in this class computes StayAvg or WaitAvg from them, so whoever fills
    /// the row must keep the values in step.
    /// </summary>
    public class RecipeTimeViewModel : ReportViewModel
    {
        [DisplayName("PartName")]
        public string PName { get; set; }

        [DisplayName("ProcessOrder")]
        public double Idx { get; set; }

        [DisplayName("AvgWaitTime")]
        public double WaitAvg { get; set; }

        [DisplayName("ReferenceTime")]
        public DateTime prodST { get { return ST; } set { ST = value; } }

        [DisplayName("AvgDuration")]
        public double StayAvg { get; set; }

        public double SumStay { get; set; }

        public double SumWait { get; set; }

        public int WaitCnt { get; set; }

        public int StayCnt { get; set; }

        public string NodeName { get; set; }


        /// <summary>
        /// The count argument goes into the base Count field, and the reference time goes into ST,
        /// which prodST exposes.
        /// </summary>
        public RecipeTimeViewModel(string fileName, string sourceName,
            DateTime sT, int count) : base(fileName, sourceName)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Name = sourceName ?? throw new ArgumentNullException(nameof(sourceName));
            ST = sT;
            Count = count;
        }
        public RecipeTimeViewModel() { }
    }
    /// <summary>
    /// Standalone vehicle command row holding four timestamps, a route (FromNode to ToNode), a
    /// recipe and a part type. Only Name and FileName are checked for null.
    /// </summary>
    public class AGVCmdModel
    {
        public string FileName { get; set; }
        public string Name { get; set; }
        public string Bay { get; set; }
        public DateTime ActivateTime { get; set; }
        public DateTime AssignTime { get; set; }
        public DateTime LoadTime { get; set; }
        public DateTime UnloadTime { get; set; }
        public string Type { get; set; }
        public string FromNode { get; set; }
        public string ToNode { get; set; }
        public string RecipeName { get; set; }
        public string PartType { get; set; }

        public AGVCmdModel() { }
        public AGVCmdModel(string fileName,string agvName,string bayName, DateTime activateTime,
           DateTime assignTime, DateTime loadTime, DateTime unloadTime, string type, string fromNode, string toNode, string recipeName, string partType)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Name = agvName ?? throw new ArgumentNullException(nameof(agvName));
            Bay = bayName;
            ActivateTime = activateTime;
            AssignTime = assignTime;
            LoadTime = loadTime;
            UnloadTime = unloadTime;
            Type = type;
            FromNode = fromNode;
            ToNode = toNode;
            RecipeName = recipeName;
            PartType = partType;
        }
    }
    /// <summary>
    /// Each instance records one deadlock event. BayName is an integer here, and TimeUnit is an
    /// alias of ST.
    /// </summary>
    public class AGVDeadLockViewModel : ReportViewModel
    {
        [DisplayName("FileName")]
        new public string uFileName { get { return FileName; } set { FileName = value; } }
        public int BayName { get; set; }
        public DateTime TimeUnit { get { return ST; } set { ST = value; } }
        public AGVDeadLockViewModel() { }
        public AGVDeadLockViewModel(string fileName, string agvName, int bayName , DateTime DeadlockTime): base(fileName, agvName)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Name = agvName ?? throw new ArgumentNullException(nameof(agvName));
            BayName = bayName;
            // Count is fixed at 1, so adding up Count across rows for a vehicle or bay gives the
            // number of deadlock events.
            Count = 1;
            ST = DeadlockTime;
        }
    }

    /// <summary>
    /// Standalone per-vehicle percentage row with display names set for grid columns.
    /// </summary>
    public class AGVPercentViewModel
    {
        public AGVPercentViewModel(string filename, string bayname, string aGVName, double percent, string logType)
        {
            Filename = filename;
            Bayname = bayname;
            VehicleName = aGVName;
            Percent = percent;
            LogType = logType;
        }

        [DisplayName("FileName")]
        public string Filename { get; set; }
        [DisplayName("BayName")]
        public string Bayname { get; set; }
        [DisplayName("VehicleName")]
        public string VehicleName { get; set; }
        [DisplayName("Percent")]
        public double Percent { get; set; }
        [DisplayName("LogType")]
        public string LogType { get; set; }
    }

    /// <summary>
    /// Plain type/value text pair for summary tables. Both parts are strings, so numbers must be
    /// formatted before they are stored.
    /// </summary>
    public class SummaryELEMENT
    {
        public SummaryELEMENT(string type, string value)
        {
            this.type = type;
            this.Value = value;
        }

        [DisplayName("Type")]
        public string type { get; set; }
        [DisplayName("Value")]
        public string Value { get; set; }
    }
    /// <summary>
    /// Counts parts entering equipment. The entry time is stored in ST and shown as ReferenceTime.
    /// </summary>
    public class EQPInPartNumViewModel : ReportViewModel
    {
        [DisplayName("FileName")]
        new public string uFileName { get { return FileName; } set { FileName = value; } }
        [DisplayName("Name")]
        new public string uName { get { return Name; } set { Name = value; } }
        [DisplayName("Count")]
        public int ProdCount { get { return Count; } set { Count = value; } }
        [DisplayName("ReferenceTime")]
        public DateTime prodST { get { return ST; } set { ST = value; } }

        public EQPInPartNumViewModel(string fileName, string eqpName, int count, DateTime inTime) : base(fileName, eqpName)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Name = eqpName ?? throw new ArgumentNullException(nameof(eqpName));
            ST = inTime;
            Count = count;
        }
        public EQPInPartNumViewModel() { }
        /// <summary>
        /// Overriding Clone keeps the concrete type and copies all base fields, including ID, so
        /// copies still bind to the same renamed columns.
        /// </summary>
        public override ReportViewModel Clone()
        {
            return new EQPInPartNumViewModel()
            {
                FileName = FileName,
                Name = Name,
                ST = ST,
                ET = ET,
                Count = Count,
                AvgCnt = AvgCnt,
                Percent = Percent,
                ID = ID
            };
        }
    }
    /// <summary>
    /// Mirror of the input count row for parts leaving equipment, with the same field mapping.
    /// </summary>
    public class EQPOutPartNumViewModel : ReportViewModel
    {
        [DisplayName("FileName")]
        new public string uFileName { get { return FileName; } set { FileName = value; } }
        [DisplayName("Name")]
        new public string uName { get { return Name; } set { Name = value; } }
        [DisplayName("Count")]
        public int ProdCount { get { return Count; } set { Count = value; } }
        [DisplayName("ReferenceTime")]
        public DateTime prodST { get { return ST; } set { ST = value; } }

        public EQPOutPartNumViewModel(string fileName, string eqpName, int count, DateTime inTime) : base(fileName, eqpName)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Name = eqpName ?? throw new ArgumentNullException(nameof(eqpName));
            ST = inTime;
            Count = count;
        }
        public EQPOutPartNumViewModel() { }

        /// <summary>
        /// As with the input row, the clone keeps the concrete type and copies every base field.
        /// </summary>
        public override ReportViewModel Clone()
        {
            return new EQPOutPartNumViewModel()
            {
                FileName = FileName,
                Name = Name,
                ST = ST,
                ET = ET,
                Count = Count,
                AvgCnt = AvgCnt,
                Percent = Percent,
                ID = ID
            };
        }
    }

    /// <summary>
    /// The log type is an AGV_LT_TYPE enum value, not text. The column labelled "Percent" is the
    /// double-typed ProdCount alias of the base Percent field.
    /// </summary>
    public class AGVLTViewModel : ReportViewModel
    {
        [DisplayName("FileName")]
        new public string uFileName { get { return FileName; } set { FileName = value; } }
        [DisplayName("Name")]
        new public string uName { get { return Name; } set { Name = value; } }
        [DisplayName("LogType")]
        public SimResultDBManager.AGV_LT_TYPE LogType { get; set; }
        [DisplayName("Percent")]
        public double ProdCount { get { return Percent; } set { Percent = value; } }

        /// <summary>
        /// Duration value kept off the grid. Only the second constructor sets it.
        /// </summary>
        [Browsable(false)]
        public double Time { get; set; }


        /// <summary>
        /// Percentage form: sets Percent and leaves ST, ET and Time at their defaults.
        /// </summary>
        public AGVLTViewModel(string fileName, string sTKName,double percent, SimResultDBManager.AGV_LT_TYPE logtype  ) : base(fileName, sTKName)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Name = sTKName ?? throw new ArgumentNullException(nameof(sTKName));
            LogType = logtype;
            Percent = percent;
        }

        /// <summary>
        /// Time-span form: sets ST, ET and Time, and leaves Percent, and so the visible "Percent"
        /// column, at zero.
        /// </summary>
        public AGVLTViewModel(string fileName, string sTKName, DateTime st, DateTime et, double time, SimResultDBManager.AGV_LT_TYPE logType) : base(fileName, sTKName)
        {
            ST = st;
            ET = et;
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Name = sTKName ?? throw new ArgumentNullException(nameof(sTKName));
            Time = time;
            LogType = logType;
        }
    }
    /// <summary>
    /// A 3D line segment, given as start and end coordinates with an unsigned ID and a name.
    /// </summary>
    public class AGVLineData
    {
        public uint ID { get; set; }
        public string Name { get; set; }
        public double Start_X { get; set; }
        public double Start_Y { get; set; }
        public double Start_Z { get; set; }
        public double End_X { get; set; }
        public double End_Y { get; set; }
        public double End_Z { get; set; }

        public AGVLineData(uint id, string name,
            double st_X, double st_Y, double st_Z,
            double end_X, double end_Y, double end_Z)
        {
            this.ID = id;
            this.Name = name;
            this.Start_X = st_X;
            this.Start_Y = st_Y;
            this.Start_Z = st_Z;
            this.End_X = end_X;
            this.End_Y = end_Y;
            this.End_Z = end_Z;
        }
    }
    /// <summary>
    /// Transfer count row. Both constructors set ST and ET to the same inTime, so each row marks a
    /// single moment with zero duration.
    /// </summary>
    public class TRSPartViewModel : ReportViewModel
    {
        [DisplayName("FileName")]
        new public string uFileName { get { return FileName; } set { FileName = value; } }
        [DisplayName("Name")]
        new public string uName { get { return Name; } set { Name = value; } }
        [DisplayName("ReferenceTime")]
        public DateTime trsST { get { return ST; } set { ST = value; } }
        [DisplayName("Count")]
        public int ProdCount { get { return Count; } set { Count = value; } }

        public TRSPartViewModel(string fileName, string sTKName, int count, DateTime inTime) : base(fileName, sTKName)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Name = sTKName ?? throw new ArgumentNullException(nameof(sTKName)); 
            ST = inTime;
            ET = inTime;
            Count = count;
        }

        /// <summary>
        /// Same as the previous constructor but also stores an explicit ID. The other constructor
        /// leaves ID at zero.
        /// </summary>
        public TRSPartViewModel(string fileName, string sTKName, int id, int count, DateTime inTime) : base(fileName, sTKName)
        {
            FileName = fileName ?? throw new ArgumentNullException(nameof(fileName));
            Name = sTKName ?? throw new ArgumentNullException(nameof(sTKName));
            ID = id;
            ST = inTime;
            ET = inTime;
            Count = count;
        }

        /// <summary>
        /// The copy constructor duplicates ID, times and Count. AvgCnt and Percent stay at zero in
        /// the copy.
        /// </summary>
        public TRSPartViewModel(TRSPartViewModel order) : base(order.FileName, order.Name)
        {
            FileName = order.FileName;
            Name = order.Name;
            ID = order.ID;
            ST = order.ST;
            ET = order.ET;
            Count = order.Count;
        }
    }
}
