/*
 * Builds a comparison report window for several simulation result XML files. The constructor sets
 * up the charts and the fixed chart-type tiles, then streams each file with an XmlReader. Every
 * element at depth two or more that has attributes is sent, by its name parsed as
 * RESULT_TABLE_TYPE, to a loader that appends to shared record lists. Those lists gather all files
 * together, and each loader call gets the 1-based file index, while SimST, SimET and LstAGVLines
 * are reset for each file. After each file, a wide tile sums up its log type, options, runtime and
 * period.
 */
using DevExpress.Utils;
using DevExpress.XtraCharts;
using DevExpress.XtraEditors;
using Microsoft.AspNetCore.SignalR.Client;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Jalvatia.Model.Base;
using Jalvatia.Simulation.Algorithms;
using Jalvatia.Simulation.Algorithms.Routing;
using Jalvatia.Simulation.UI.AnalysisUI;
using Jalvatia.UI.AnalysisUI.Form;
using Jalvatia.UI.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

using SIM_LOGTYPE_COL = Jalvatia.Model.Base.SimResultDBManager.SIM_LOGTYPE_COL;
using RESULT_TABLE_TYPE = Jalvatia.Model.Base.SimResultDBManager.RESULT_TABLE_TYPE;

namespace Jalvatia.Simulation.UI.AnalysisUI
{
    public partial class MultiReportForm : XtraForm
    {
        #region VAR
        public ReportNetworkForm NetworkForm;
        private TileItem _lastCheckedTileItem;
        public TileItem LastCheckedTileItem { get => _lastCheckedTileItem; set => _lastCheckedTileItem = value; }
        private Dictionary<string, int> _dicStkBuffer = new Dictionary<string, int>();
        private XDocument _xmlData = new XDocument();
        private DateTime _simST;
        private DateTime _simET;

        public XDocument XmlData { get => _xmlData; set => _xmlData = value; }
        private GanttChartForm _ganttChartForm;
        private GanttChartControl _ganttChartControl;

        public GanttChartControl GanttChartControl { get => _ganttChartControl; set => _ganttChartControl = value; }
        public GanttChartForm GanttChartForm { get => _ganttChartForm; set => _ganttChartForm = value; }

        private System.ComponentModel.IContainer components;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer2;
        private SplitContainer splitContainer3;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private SplitContainer splitContainer4;
        public DataGridView Dgrid_Chart;
        private System.Windows.Forms.Label label3;
        private TimeEdit timeEdit1;
        private TimeEdit timeEdit2;
        private RadioGroup radioGroup1;
        private TileControl tileControl1;
        private TileGroup tileGroup1;
        private TileControl tileControl2;
        private TileGroup tileGroup2;
        private SplitContainer splitContainer5;
        private ChartControl MainChart;
        private SplitContainer splitContainer6;
        private ChartControl SubChart;
        private DataGridView Dgrid_Summary;
        private CheckEdit checkEdit_Merge;
        private int idx;

        /// <summary>
        /// The record lists below are appended to by loadXML for every file in turn and are not
        /// cleared between files, so each one holds the records of all loaded files; the public
        /// properties hand out these same list objects.
        /// </summary>
        private List<string> _filePathes = new List<string>();
        /// <summary>
        /// Keyed by string, each with a (start, end) pair; the constructor takes the earliest Item1
        /// and the latest Item2 across all entries to set the two time editors.
        /// </summary>
        private Dictionary<string, Tuple<DateTime, DateTime>> _lstSimTimes = new Dictionary<string, Tuple<DateTime, DateTime>>();
        private List<STKTimeViewModel> _lstSTKWorkTime = new List<STKTimeViewModel>();
        private List<AGVCmdModel> _lstAGVCmd = new List<AGVCmdModel>();
        private List<AGVCmdModel> _lstOHTCmd = new List<AGVCmdModel>();
        private List<UtilViewModel> _lstAGVUtil = new List<UtilViewModel>();
        private List<UtilViewModel> _lstOHTUtil = new List<UtilViewModel>();
        private List<UtilViewModel> _lstSTKUtil = new List<UtilViewModel>();
        private List<UtilViewModel> _lstLFTUtil = new List<UtilViewModel>();
        private List<OHTSpeedModel> _lstOHTSpeed = new List<OHTSpeedModel>();
        private List<LoadModel> _lstSTKLoad = new List<LoadModel>();
        private List<LoadModel> _lstSTKLoad_Zone = new List<LoadModel>();
        private List<STKTimeViewModel> _lstSTKDelivery = new List<STKTimeViewModel>();
        private List<STKTimeViewModel> _lstSTKRetrive = new List<STKTimeViewModel>();
        private List<EQPInPartNumViewModel> _lstEQPInPart = new List<EQPInPartNumViewModel>();
        private List<EQPOutPartNumViewModel> _lstEQPOutPart = new List<EQPOutPartNumViewModel>();
        private List<WIPViewModel> _lstWip = new List<WIPViewModel>();
        private List<UtilViewModel> _lstEQPUtil = new List<UtilViewModel>();
        private List<UtilViewModel> _lstCraneUtil = new List<UtilViewModel>();
        private List<UtilViewModel> _lstEQPPartPT = new List<UtilViewModel>();
        private List<AGVDeadLockViewModel> _lstAGVDeadlock = new List<AGVDeadLockViewModel>();
        private List<TRSPartViewModel> _lstTRSPart = new List<TRSPartViewModel>();

        /// <summary>
        /// Backs _lstSTKWorkTime; the property name does not match the field name, so search for
        /// both when tracing STK work-time data.
        /// </summary>
        public List<STKTimeViewModel> LstSTKUtilTime { get => _lstSTKWorkTime; set => _lstSTKWorkTime = value; }
        public List<AGVCmdModel> LstAGVCmd { get => _lstAGVCmd; set => _lstAGVCmd = value; }
        public List<AGVCmdModel> LstOHTCmd { get => _lstOHTCmd; set => _lstOHTCmd = value; }
        public List<UtilViewModel> LstSTKUtil { get => _lstSTKUtil; set => _lstSTKUtil = value; }
        public List<UtilViewModel> LstLFTUtil { get => _lstLFTUtil; set => _lstLFTUtil = value; }
        public List<OHTSpeedModel> LstOHTSpeed { get => _lstOHTSpeed; set => _lstOHTSpeed = value; }
        public List<UtilViewModel> LstEQPPartPT { get => _lstEQPPartPT; set => _lstEQPPartPT = value; }
        public List<LoadModel> LstSTKLoad { get => _lstSTKLoad; set => _lstSTKLoad = value; }
        public List<LoadModel> LstSTKLoad_Zone { get => _lstSTKLoad_Zone; set => _lstSTKLoad_Zone = value; }
        public List<string> FilePathes { get => _filePathes; set => _filePathes = value; }
        public Dictionary<string, Tuple<DateTime, DateTime>> LstSimTimes { get => _lstSimTimes; set => _lstSimTimes = value; }
        public Dictionary<string, int> DicStkBuffer { get => _dicStkBuffer; set => _dicStkBuffer = value; }
        public List<PTypeRecipeViewModel> LstPTypeRecipeStayTime { get => _lstPTypeRecipeStayTime; set => _lstPTypeRecipeStayTime = value; }
        public List<PTypeRecipeViewModel> LstPTypeRecipeWaitTime { get => _lstPTypeRecipeWaitTime; set => _lstPTypeRecipeWaitTime = value; }
        public List<UtilViewModel> LstAGVUtil { get => _lstAGVUtil; set => _lstAGVUtil = value; }
        public List<UtilViewModel> LstOHTUtil { get => _lstOHTUtil; set => _lstOHTUtil = value; }
        public List<AGVDeadLockViewModel> LstAGVDeadLock { get => _lstAGVDeadlock; set => _lstAGVDeadlock = value; }

        public List<STKTimeViewModel> LstSTKDelivery { get => _lstSTKDelivery; set => _lstSTKDelivery = value; }
        public List<STKTimeViewModel> LstSTKRetrive { get => _lstSTKRetrive; set => _lstSTKRetrive = value; }
        public List<WIPViewModel> LstWIP { get => _lstWip; set => _lstWip = value; }
        public List<UtilViewModel> LstCraneUtil { get => _lstCraneUtil; set => _lstCraneUtil = value; }
        public List<UtilViewModel> LstEQPUtil { get => _lstEQPUtil; set => _lstEQPUtil = value; }
        public List<TRSPartViewModel> LstTRSPart { get => _lstTRSPart; set => _lstTRSPart = value; }
        public List<AGVLineData> LstAGVLines { get => _lstAGVLines; set => _lstAGVLines = value; }
        public DateTime SimST { get => _simST; set => _simST = value; }
        public DateTime SimET { get => _simET; set => _simET = value; }
        public List<PTypeDataPointViewModel> LstTrackingPart { get => _lstTrackingPart; set => _lstTrackingPart = value; }

        /// <summary>
        /// Unlike the other record lists, this one is cleared at the start of each file in loadXML,
        /// so after loading it holds only the last file's network lines.
        /// </summary>
        private List<AGVLineData> _lstAGVLines = new List<AGVLineData>();

        private List<PTypeDataPointViewModel> _lstTrackingPart = new List<PTypeDataPointViewModel>();
        private List<PTypeRecipeViewModel> _lstPTypeRecipeStayTime = new List<PTypeRecipeViewModel>();
        private List<PTypeRecipeViewModel> _lstPTypeRecipeWaitTime = new List<PTypeRecipeViewModel>();
        private List<TRSPartViewModel> _trsDatas = new List<TRSPartViewModel>();
        #endregion VAR

        #region INITIAL LOAD DATA
        /// <summary>
        /// Order matters: InitMultiReportForm resets SimST/SimET and rebuilds the chart tiles
        /// before loadXML adds one file tile per path, and the time editors are read from
        /// LstSimTimes only after every file is loaded. filePaths must not be null, because ToList
        /// throws ArgumentNullException on null.
        /// </summary>
        public MultiReportForm(string[] filePaths)
        {
            this.InitializeComponent();
            this.InitMultiReportForm();

            FilePathes = filePaths.ToList();
            loadXML(FilePathes);
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.LookAndFeel.SetSkinStyle("Classic");
            // Enumerable.Min and Max throw InvalidOperationException on an empty sequence, so
            // LstSimTimes must hold at least one entry by this point.
            this.timeEdit1.EditValue = this.LstSimTimes.Min(x => x.Value.Item1);
            this.timeEdit2.EditValue = this.LstSimTimes.Max(x => x.Value.Item2);
        }

        /// <summary>
        /// Removes every series except those named Default from both charts; ToList takes a
        /// snapshot so that Remove does not change the collection being enumerated.
        /// </summary>
        public void ClearChart()
        {
            foreach (var series in MainChart.Series.ToList().FindAll(x => !x.Name.Equals("Default")))
            {
                MainChart.Series.Remove((Series)series);
            }

            foreach (var series in SubChart.Series.ToList().FindAll(x => !x.Name.Equals("Default")))
            {
                SubChart.Series.Remove((Series)series);
            }
        }

        /// <summary>
        /// Sets up both charts and both grids, then clears both tile groups and adds one medium
        /// tile per chart type to tileGroup2; it runs before loadXML, so the file tiles added later
        /// survive the clearing.
        /// </summary>
        public void InitMultiReportForm()
        {
            // Index 0 is hidden rather than removed, so it stays in the Series collection.
            if (this.MainChart.Series.Count > 0)
                this.MainChart.Series[0].Visible = false;

            this.MainChart.Legend.UseCheckBoxes = true;

            // Crosshair drawing on MainChart is routed to chartControl1_CustomDrawCrosshair;
            // SubChart gets no such handler here.
            this.MainChart.CustomDrawCrosshair += new CustomDrawCrosshairEventHandler(this.chartControl1_CustomDrawCrosshair);

            //차트 범례 설정
            this.MainChart.Legend.Visibility = DefaultBoolean.True;
            this.MainChart.Legend.AlignmentHorizontal = LegendAlignmentHorizontal.RightOutside;
            this.MainChart.Legend.AlignmentVertical = LegendAlignmentVertical.Top;
            this.MainChart.Legend.Direction = LegendDirection.TopToBottom;
            // The legend may take up to half of the chart's width and all of its height.
            this.MainChart.Legend.MaxHorizontalPercentage = 50;
            this.MainChart.Legend.MaxVerticalPercentage = 100;


            if (this.SubChart.Series.Count > 0)
                this.SubChart.Series[0].Visible = false;

            this.SubChart.Legend.UseCheckBoxes = true;

            //Data table view 설정
            this.Dgrid_Chart.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            this.Dgrid_Summary.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

            // Clearing both groups first means the tile set always starts from just the twenty
            // chart tiles added below.
            this.tileGroup1.Items.Clear();
            this.tileGroup2.Items.Clear();

            // Backslashes mark the dashes, space, slash and colon as literal characters, so the
            // editors show values in the form yyyy-MM-dd / HH:mm.
            this.timeEdit1.Properties.Mask.EditMask = "yyyy\\-MM\\-dd\\ / HH\\:mm";
            this.timeEdit2.Properties.Mask.EditMask = "yyyy\\-MM\\-dd\\ / HH\\:mm";

            // MinValue marks the period as unset; loadXML resets both again for every file.
            SimST = DateTime.MinValue;
            SimET = DateTime.MinValue;

            // Each tile's Name is the CHARTTYPE text, and its colour is drawn at alpha 90; for
            // example, the three STK tiles share PaleGreen.
            AddNewTile(CHARTTYPE.STK_UTIL.ToString(), "STK Utilization Rate", "", "", Color.FromArgb(90, Color.PaleGreen), false);
            AddNewTile(CHARTTYPE.STK_PRD.ToString(), "STK Average Inventory", "", "", Color.FromArgb(90, Color.PaleGreen), false);
            AddNewTile(CHARTTYPE.STK_LOAD.ToString(), "STK Inventory Rate", "", "", Color.FromArgb(90, Color.PaleGreen), false);
            AddNewTile(CHARTTYPE.LFT_UTIL.ToString(), "Lifter Utilization Rate", "", "", Color.FromArgb(90, Color.Gray), false);
            AddNewTile(CHARTTYPE.AGV_CMD.ToString(), "AGV Transfer Count by Bay", "", "", Color.FromArgb(90, Color.IndianRed), false);
            AddNewTile(CHARTTYPE.RECIPE_CMD.ToString(), "AGV Transfer Count by Recipe", "", "", Color.FromArgb(90, Color.MediumPurple), false);
            AddNewTile(CHARTTYPE.AGV_UTIL.ToString(), "AGV Utilization Rate", "", "", Color.FromArgb(90, Color.IndianRed), false);
            AddNewTile(CHARTTYPE.AGV_BAY_UTIL.ToString(), "AGV Utilization Rate by BAY", "", "", Color.FromArgb(90, Color.IndianRed), false);
            AddNewTile(CHARTTYPE.AGV_BAY_TRACKING.ToString(), "AGV Average Time by BAY", "", "", Color.FromArgb(90, Color.IndianRed), false);
            AddNewTile(CHARTTYPE.AGV_RECIPE_TRACKING.ToString(), "AGV Average Time by Recipe", "", "", Color.FromArgb(90, Color.IndianRed), false);
            AddNewTile(CHARTTYPE.AGV_LT.ToString(), "AGV CMD Ratio", "", "", Color.FromArgb(90, Color.IndianRed), false);
            AddNewTile(CHARTTYPE.OHT_CMD.ToString(), "OHT Transfer Count by Bay", "", "", Color.FromArgb(90, Color.CadetBlue), false);
            AddNewTile(CHARTTYPE.OHT_UTIL.ToString(), "OHT Utilization Rate", "", "", Color.FromArgb(90, Color.CadetBlue), false);
            AddNewTile(CHARTTYPE.OHT_SPD.ToString(), "OHT Average Speed", "", "", Color.FromArgb(90, Color.CadetBlue), false);
            AddNewTile(CHARTTYPE.EQP_IN.ToString(), "Equipment Input Product Count", "", "", Color.FromArgb(90, Color.GreenYellow), false);
            AddNewTile(CHARTTYPE.EQP_OUT.ToString(), "Equipment Output Product Count", "", "", Color.FromArgb(90, Color.GreenYellow), false);
            AddNewTile(CHARTTYPE.WIP.ToString(), "WIP", "", "", Color.FromArgb(90, Color.LightPink), false);
            AddNewTile(CHARTTYPE.EQP_PART.ToString(), "Execution Time by Equipment/Part", "", "", Color.FromArgb(90, Color.LightPink), false);
            AddNewTile(CHARTTYPE.TRS_PART.ToString(), "Traffic by Line", "", "", Color.FromArgb(90, Color.DarkSlateBlue), false);
            AddNewTile(CHARTTYPE.EQP_UTIL.ToString(), "Utilization by Equipment", "", "", Color.FromArgb(90, Color.BlueViolet), false);
        }
        #endregion INITIAL LOAD DATA

        #region LOAD MULTISIMRESULT
        /// <summary>
        /// Reads one LOGTYPE element into (title, option lines, runtime). The LOG_TYPE attribute
        /// must be present, because a null from GetAttribute would make Equals throw. For a
        /// SIMULA_OP log, every attribute except LOG_TYPE and REUNTIME becomes a "name,value" line,
        /// and the title gets the count of those attributes. Example: LOG_TYPE=SIMULA_OP,
        /// REUNTIME=r, A=1, B=2 give the title SIMULA_OP(2), the lines A,1 and B,2, and runtime r.
        /// For other log types, option stays empty.
        /// </summary>
        public Tuple<string, string, string> LoadLogTpe(XmlReader xmlReader)
        {
            string logtype = string.Empty;
            string option = string.Empty;
            string runtime = string.Empty;

            logtype = xmlReader.GetAttribute(SIM_LOGTYPE_COL.LOG_TYPE.ToString());
            runtime = xmlReader.GetAttribute(SIM_LOGTYPE_COL.REUNTIME.ToString());

            if (logtype.Equals(SIM_LOGTYPE_COL.SIMULA_OP.ToString()))
            {
                for (int i = 0; i < xmlReader.AttributeCount; i++)
                {
                    // MoveToAttribute leaves the reader on an attribute node; the caller's next
                    // Read moves on from there to the node after this element's start tag.
                    xmlReader.MoveToAttribute(i);
                    if (xmlReader.Name == SIM_LOGTYPE_COL.LOG_TYPE.ToString())
                        continue;
                    if (xmlReader.Name == SIM_LOGTYPE_COL.REUNTIME.ToString())
                        continue;

                    option += xmlReader.Name + "," + xmlReader.Value;

                    // The separator depends only on position, so when LOG_TYPE or REUNTIME is the
                    // last attribute, the option text ends with a newline.
                    if (i != xmlReader.AttributeCount - 1)
                        option += "\n";
                }

                // Subtracting 2 removes the two skipped attributes from the count, which counts
                // them as present on the element.
                logtype += "(" + (xmlReader.AttributeCount - 2).ToString() + ")";
            }

            return new Tuple<string, string, string>(logtype, option, runtime);
        }
        public void loadXML(List<string> filePath) // the constructor reads the files' sim times (Period) right after it
        {
            // A 1-based index that is passed to every loader and printed as the prefix of the
            // file's tile.
            int Fileindex = 1;
            var settings = new XmlReaderSettings();
            foreach (var path in filePath)
            {
                // These are reset per file, so the period on this file's tile is whatever SimST
                // and SimET hold after its read; a file without a LOGTYPE element gets a tile
                // titled only by its index, such as "2. ".
                SimST = DateTime.MinValue;
                SimET = DateTime.MinValue;
                var logTuple = new Tuple<string, string, string>("", "", "");
                LstAGVLines.Clear();
                //시뮬레이션에서 Xml형태로 변환하여 보내줌.
                using (var xmlReader = XmlReader.Create(path, settings))
                {
                    // Skips the XML declaration and other prolog nodes, so reading starts at the
                    // root element.
                    xmlReader.MoveToContent();

                    while (xmlReader.Read())
                    {
                        if (xmlReader.IsStartElement())
                        {
                            // Depth 0 is the root and depth 1 its children, which act as
                            // containers; only elements at depth 2 or deeper that carry attributes
                            // are treated as records. In root > group > record, only the record
                            // element reaches the switch.
                            if (xmlReader.Depth < 2 || xmlReader.AttributeCount == 0)
                                continue;

                            // Enum.Parse is case-sensitive and throws ArgumentException for any
                            // element name not defined in RESULT_TABLE_TYPE, which stops the whole
                            // load; names that are defined but have no case below are skipped.
                            switch ((RESULT_TABLE_TYPE)Enum.Parse(typeof(RESULT_TABLE_TYPE), xmlReader.Name))
                            {
                                case RESULT_TABLE_TYPE.LOGTYPE:
                                    logTuple = LoadLogTpe(xmlReader);
                                    break;

                                case RESULT_TABLE_TYPE.SIM_TIME:
                                    LoadSimTime(Fileindex, xmlReader);
                                    break;


                                // Utilization records are added straight to the lists from what
                                // LoadUtilData returns; where two labels share one case, both feed
                                // the same list.
                                case RESULT_TABLE_TYPE.STKUTIL:
                                    LstSTKUtil.AddRange(LoadUtilData(Fileindex, xmlReader));
                                    break;
                                case RESULT_TABLE_TYPE.AGVUTIL:
                                    LstAGVUtil.AddRange(LoadUtilData(Fileindex, xmlReader));
                                    break;
                                case RESULT_TABLE_TYPE.OHTUTIL:
                                case RESULT_TABLE_TYPE.OHT_UTIL: // Oht.SaveTrafficData
                                    LstOHTUtil.AddRange(LoadUtilData(Fileindex, xmlReader));
                                    break;
                                case RESULT_TABLE_TYPE.LFTUTIL:
                                    LstLFTUtil.AddRange(LoadUtilData(Fileindex, xmlReader));
                                    break;
                                case RESULT_TABLE_TYPE.EQPUTIL:
                                case RESULT_TABLE_TYPE.EQP_UTIL: // PortEquipment.SaveTrafficData
                                    LstEQPUtil.AddRange(LoadUtilData(Fileindex, xmlReader));
                                    break;
                                case RESULT_TABLE_TYPE.CRAUTIL:
                                    LstCraneUtil.AddRange(LoadUtilData(Fileindex, xmlReader));
                                    break;

                                case RESULT_TABLE_TYPE.PT_PART_TYPE:
                                case RESULT_TABLE_TYPE.EQP_PART: // PortEquipment.SaveTrafficData
                                    LstEQPPartPT.AddRange(LoadUtilPartData(Fileindex, xmlReader));
                                    break;

                                // STK_UTIL is handed to LoadSTKLoad rather than added to
                                // LstSTKUtil, which is filled only from STKUTIL above.
                                case RESULT_TABLE_TYPE.STK_UTIL:
                                    LoadSTKLoad(Fileindex, xmlReader);
                                    break;
                                case RESULT_TABLE_TYPE.STK_ZONE_UTIL:
                                    LoadSTKLoad_Zone(Fileindex, xmlReader);
                                    break;
                                case RESULT_TABLE_TYPE.AGVCMD: //입력 : bay[전체 Agv 횟수], path[이동수단] output : lstAGVCmd
                                    LoadAGVCMD(Fileindex, xmlReader);
                                    break;
                                case RESULT_TABLE_TYPE.OHTCMD:
                                    LoadOHTCMD(Fileindex, xmlReader);
                                    break;
                                case RESULT_TABLE_TYPE.SPEED:
                                case RESULT_TABLE_TYPE.OHT_SPD: // Oht.SaveTrafficData
                                    LstOHTSpeed.AddRange(LoadSpeedData(Fileindex, xmlReader));
                                    break;
                                case RESULT_TABLE_TYPE.DEADLOCK:
                                    LoadAGVDEADLOCK(Fileindex, xmlReader);
                                    break;
                                case RESULT_TABLE_TYPE.AGV_TRS_PART:
                                case RESULT_TABLE_TYPE.TRF_AGV: // AgvRailLine.SaveTrafficData
                                case RESULT_TABLE_TYPE.TRF_CON: // Conveyor.SaveTrafficData
                                    LoadTRSPart_AGV(Fileindex, xmlReader);
                                    break;
                                case RESULT_TABLE_TYPE.WIP:
                                    LoadWIP(Fileindex, xmlReader);
                                    break;

                                case RESULT_TABLE_TYPE.EQP_INOUT:
                                case RESULT_TABLE_TYPE.EQP: // PortEquipment, IROCV.SaveTrafficData
                                    LoadEQPInOutPartNum(Fileindex, xmlReader);
                                    break;


                                case RESULT_TABLE_TYPE.PTYPE_TRACKING:
                                    LoadPTypeTracking(Fileindex, xmlReader);
                                    break;

                                case RESULT_TABLE_TYPE.AGVNETWORK:
                                case RESULT_TABLE_TYPE.AGV_NETWORK: // AgvRailLine.SaveNetwork
                                    LoadAGVNetwork(Fileindex, xmlReader);
                                    break;

                                case RESULT_TABLE_TYPE.PTYPE_USE_RECIPE_WAIT_TIME:
                                    LoadPtypeWaitTime(Fileindex, xmlReader);
                                    break;

                                case RESULT_TABLE_TYPE.PTYPE_USE_RECIPE:
                                    LoadPtypeStayTime(Fileindex, xmlReader);
                                    break;
                            }
                        }
                    }

                    // One wide tile per file goes to tileGroup1: the index plus the log type as
                    // the title, the option lines as the subtitle, no condition text, and the
                    // runtime with the period formatted as yy.MM.dd HH plus the Korean hour
                    // suffix. A period left at MinValue prints as 01.01.01 00시.
                    AddNewTile(Fileindex.ToString() + ". " + logTuple.Item1, logTuple.Item2, null,
                                 "Runned : " + logTuple.Item3 + "\n(" + SimST.ToString("yy.MM.dd HH시") + "~" + SimET.ToString("yy.MM.dd HH시") + ")"
                              , Color.FromArgb(90, Color.PaleVioletRed), true);
                    // Incremented inside the using block, so each opened file gets the next number
                    // whatever its contents.
                    Fileindex++;
                }
            }
        }

        /// <summary>
        /// Turns a file name into a multi-line label. The name, without its extension, is split on
        /// commas. The first piece keeps the text after its first ')', the middle pieces each go on
        /// their own line, and the last piece drops its final five '_' segments. Example:
        /// "1)X,Y,Z_a_b_c_d_e.xml" gives X, Y and Z on three lines. The first piece needs a ')', or
        /// indexing [1] throws.
        /// </summary>
        private string GetMultiSimName(string multisimString)
        {
            string info = string.Empty;
            string[] names = Path.GetFileNameWithoutExtension(multisimString).Split(',');

            for (int i = 0; i < names.Length; i++)
            {
                if (i == 0)
                {
                    info += names[i].Split(')')[1];
                    info += "\n";
                }
                else if (i == names.Length - 1)
                {
                    string[] dates = names[i].Split('_');


                    // Keeps all but the last five segments, adding a '_' after each one, and the
                    // Remove below drops the final '_'. With five or fewer segments nothing is
                    // added, so the Remove instead deletes the newline left by the previous piece.
                    for (int j = 0; j < dates.Length - 5; j++)
                    {
                        info += dates[j] + "_";
                    }
                    info = info.Remove(info.Length - 1, 1);
                }
                else
                {
                    info += names[i];
                    info += "\n";
                }
            }

            return info;
        }

        /// <summary>
        /// Formats the last five '_' segments of a name, the same ones GetMultiSimName strips, as
        /// A/B C:D:E, cutting the last one at its first '.'. Example: "x_A_B_C_D_E.xml" gives "A/B
        /// C:D:E". With fewer than five segments an index goes negative and
        /// IndexOutOfRangeException is thrown.
        /// </summary>
        private string GetFileDatename(string multisimString)
        {
            string[] fileName = multisimString.Split('_');

            return fileName[fileName.Length - 5] + "/" + fileName[fileName.Length - 4] + " " + fileName[fileName.Length - 3] + ":" + fileName[fileName.Length - 2] + ":" + fileName[fileName.Length - 1].Split('.')[0];
        }


        /// <summary>
        /// Builds one tile with four text elements: a bold mainName at the top, subName at y 18,
        /// condType at y 36 and fileInfo at the bottom left. File tiles are wide and go to
        /// tileGroup1; chart-type tiles are medium and go to tileGroup2. The tile's Name is set to
        /// mainName.
        /// </summary>
        private void AddNewTile(string mainName, string subName, string condType, string fileInfo, Color color, bool isFileGroup, bool enabled = true)
        {
            TileItem item = new TileItem();
            item.Name = mainName;
            item.Enabled = enabled;
            if (isFileGroup)
                item.ItemSize = TileItemSize.Wide;
            else
                item.ItemSize = TileItemSize.Medium;

            TileItemElement itemElement1 = new TileItemElement();
            itemElement1.Text = mainName;
            itemElement1.Appearance.Normal.FontStyleDelta = System.Drawing.FontStyle.Bold;
            item.Elements.Add(itemElement1);

            TileItemElement itemElement2 = new TileItemElement();
            itemElement2.Text = subName;
            itemElement2.TextAlignment = TileItemContentAlignment.TopLeft;
            itemElement2.TextLocation = new Point(0, 18);
            item.Elements.Add(itemElement2);

            TileItemElement itemElement3 = new TileItemElement();
            itemElement3.Text = condType;
            itemElement3.TextAlignment = TileItemContentAlignment.TopLeft;
            itemElement3.TextLocation = new Point(0, 36);
            item.Elements.Add(itemElement3);

            TileItemElement itemElement4 = new TileItemElement();
            itemElement4.Text = fileInfo;
            itemElement4.TextAlignment = TileItemContentAlignment.BottomLeft;
            item.Elements.Add(itemElement4);

            // UseBackColor must be set for BackColor to take effect over the skin's own colour.
            item.AppearanceItem.Normal.BackColor = color;
            item.AppearanceItem.Normal.Options.UseBackColor = true;
            if (isFileGroup)
                this.tileGroup1.Items.Add(item);
            else
                this.tileGroup2.Items.Add(item);
        }
        #endregion
    }
}
