/*
 * Loads a simulation result XML file into one DataTable per record element name, shows one table
 * at a time in a grid, filters it by a time window, and exports tables to Excel workbooks. The
 * constructor starts an asynchronous read that walks the file with an XmlReader. Each record
 * element's name is parsed as a RESULT_TABLE_TYPE and routed to a handler, which appends rows to
 * the CopyDataSet table of that name and creates the table with a fixed column set the first time
 * it is seen. Times in the file are second offsets that the handlers add to SimST, so the SimTime
 * record that sets SimST has to appear earlier in the file; otherwise the offsets are added to
 * DateTime.MinValue. When the read ends, the table names, start and end are pushed to the combo
 * box and time editors on the UI thread, and from then on the combo box, the Refresh button and
 * both save buttons work from CopyDataSet.
 */
using DevExpress.XtraEditors;
using OfficeOpenXml;
using Jalvatia.Model.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.Metrics;
using System.Windows.Forms;
using System.Globalization;
using Jalvatia.Simulation.UI.controlUI;
using DevExpress.XtraSplashScreen;
using System.Xml;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors.Repository;
using System.Linq;
using Jalvatia.Simulation;
using System.Threading.Tasks;
using DevExpress.XtraVerticalGrid;
using System.IO;

namespace Jalvatia.Simulation.UI.AnalysisUI
{
    public partial class XmlViewForm : DevExpress.XtraEditors.XtraForm
    {
        public DataSet XmlDataSet { get; set; }
        /// <summary>
        /// Holds one DataTable per record element name, filled by the load handlers; the grid
        /// binding, the time filter and both exports read from it. A name reaches the combo box
        /// only if a handler created its table here.
        /// </summary>
        public DataSet CopyDataSet { get; set; }
        /// <summary>
        /// Simulation start, set by SetSimTime and starting at DateTime.MinValue. Every
        /// time-bearing handler adds the file's second offsets to it, so it must already be set
        /// when those elements are read.
        /// </summary>
        public DateTime SimST { get; set; }
        /// <summary>
        /// Simulation end, taken from any SimTime record whose NAME is not one of the start names;
        /// it becomes timeEdit2's value and so the default upper bound of the filter.
        /// </summary>
        public DateTime SimET { get; set; }
        public Dictionary<string, Tuple<DateTime, DateTime>> LstSimTimes { get; set; }

        /// <summary>
        /// The order of steps matters: InitializeReportForm resets the dataset and the start and
        /// end values that the loader writes, and the window handle has to exist before LoadRawXml
        /// reaches BeginInvoke, which needs one. LoadXml is not awaited, so the constructor returns
        /// while the file is still being read.
        /// </summary>
        public XmlViewForm(string filePaths, MainFrame mainFrame)
        {
            // Setting Owner before the controls are built makes this window owned by the main
            // frame, so it stays above that frame and is minimized and closed along with it.
            Owner = mainFrame;
            InitializeComponent();
            InitializeReportForm();
            InitializecomboBoxEdits();
            CreateHandle(); // 읽기가 끝나면 BeginInvoke 로 이 창의 (UI) 스레드에서 표를 보임
            // The argument is a single path that goes straight to XmlReader.Create.
            LoadXml(filePaths);
        }
        /// <summary>
        /// Fire-and-forget wrapper. Because it is async void, the caller cannot await it, and an
        /// exception from the read does not come back to the constructor. The await here has no
        /// ConfigureAwait, so the splash screen is closed on the context captured when the
        /// constructor called it.
        /// </summary>
        public async void LoadXml(string filePaths)
        {
            await LoadRawXml(filePaths);
            SplashScreenManager.CloseForm(false, true);
        }

        #region INITIAL
        /// <summary>
        /// Sets the display masks of both time editors and resets the state the loader fills. SimST
        /// and SimET stay at DateTime.MinValue until a SimTime record is read.
        /// </summary>
        private void InitializeReportForm()
        {
            // The backslashes escape the literal dash, space, slash and colon, so a value shows as
            // a four-digit year, month and day, then " / ", then the 24-hour hour and minute.
            timeEdit1.Properties.Mask.EditMask = @"yyyy\-MM\-dd\ / HH\:mm";
            timeEdit2.Properties.Mask.EditMask = @"yyyy\-MM\-dd\ / HH\:mm";
            SimST = DateTime.MinValue;
            SimET = DateTime.MinValue;
            CopyDataSet = new DataSet();
            LstSimTimes = new Dictionary<string, Tuple<DateTime, DateTime>>();
        }

        private void InitializecomboBoxEdits()
        {
            // Leaves the list empty so that only the names added after loading appear in it.
            comboBoxEdit1.Properties.Items.Clear();
        }
        #endregion

        #region LOAD
        /// <summary>
        /// Streams the whole file once. Each handler reads its own element's attributes; handlers
        /// for tables with Data children also consume those children up to the element's end tag.
        /// When control returns, the outer loop resumes after that table.
        /// </summary>
        private async Task LoadRawXml(string path)
        {
            // A fresh DataSet is created on each call; the handlers below write into CopyDataSet.
            XmlDataSet = new DataSet();
            List<string> tableNames = new List<string>();
            // First progress message to the splash screen. A further message follows for each
            // record element, and a Complete command is sent at the end.
            SplashScreenManager.Default.SendCommand(SplashScreenForm.SplashScreenCommand.XmlLoad, new SplashCommandArgs(50, " Load..."));
            // Async must be enabled for ReadAsync to be allowed on this reader. The handlers below
            // advance the same reader with the synchronous Read.
            XmlReaderSettings readerSettings = new XmlReaderSettings() { Async = true };

            // The using block disposes the reader and closes the file, even when a handler throws
            // part way through.
            using (XmlReader xr = XmlReader.Create(path, readerSettings))
            {
                // Positions the reader on the root element, skipping the declaration and any
                // leading whitespace.
                xr.MoveToContent();
                while (await xr.ReadAsync().ConfigureAwait(false)) // 읽기는 스레드 풀에서 이어질 수 있어 컨트롤은 끝에 BeginInvoke 로
                {
                    // IsStartElement calls MoveToContent first, so whitespace nodes are skipped
                    // before the test. Only start elements at least two levels below the root that
                    // carry attributes count as records. Elements without attributes fail this
                    // test and are read only when a handler consumes them.
                    if (xr.IsStartElement() && xr.Depth >= 2 && xr.AttributeCount > 0)
                    {
                        // Enum.Parse is case-sensitive and throws ArgumentException for any
                        // element name that is not a RESULT_TABLE_TYPE member, which ends the
                        // whole load. That is why SimTime and SIM_TIME appear as two separate
                        // members below.
                        SimResultDBManager.RESULT_TABLE_TYPE tableName = (SimResultDBManager.RESULT_TABLE_TYPE)Enum.Parse(typeof(SimResultDBManager.RESULT_TABLE_TYPE), xr.Name);
                        SplashScreenManager.Default.SendCommand(SplashScreenForm.SplashScreenCommand.XmlLoad, new SplashCommandArgs(0, tableName.ToString() + " Load..."));
                        // The same record type can occur many times. Each handler looks up or
                        // creates its table by element name, so repeated elements append rows to
                        // one table.
                        switch (tableName)
                        {
                            case SimResultDBManager.RESULT_TABLE_TYPE.LogType:
                                LoadLogTpe(xr);
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.SimTime:
                            case SimResultDBManager.RESULT_TABLE_TYPE.SIM_TIME: // SimResultDBManager.SaveResultXml
                                SetSimTime(xr);
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.Vehicle:
                            case SimResultDBManager.RESULT_TABLE_TYPE.EQP_UTIL: // PortEquipment : 상태^시작^끝
                            case SimResultDBManager.RESULT_TABLE_TYPE.EQP_PART: // PortEquipment : Part^시작^끝
                            case SimResultDBManager.RESULT_TABLE_TYPE.OHT_UTIL: // Oht : 상태^시작^끝
                            case SimResultDBManager.RESULT_TABLE_TYPE.OHT_SPD: // Oht : 평균속도^시작^끝
                                SetUtil(xr);
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.TB:
                                SetUtil(xr);
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.LIFTER:
                                SetUtil(xr);
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.SF:
                                SetUtil(xr);
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.CMP:
                                SetUtil(xr);
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.GEN_LOAD:
                                SetSTKLoad(xr);
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.GEN_LOAD_ZONE:
                                SetSTKLoad_Zone(xr);
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.COMMAND_LOG:
                                LoadAGVCMD(xr);
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.DEADLOCK_LOG:
                                SetAGVDeadLock(xr);
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.ETC_STOCKER:
                            case SimResultDBManager.RESULT_TABLE_TYPE.TRF_CON: // Conveyor : 시각
                            case SimResultDBManager.RESULT_TABLE_TYPE.TRF_AGV: // AgvRailLine : 시각
                                SetTRSPart(xr);
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.WIP:
                                SetWIP(xr);
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.EQP_INOUTNUM:
                            case SimResultDBManager.RESULT_TABLE_TYPE.EQP: // PortEquipment, IROCV : 투입수^배출수^시각
                                SetEQPInOutPartNum(xr);
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.PART_LOG:
                                SetPartTypeTracking(xr);
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.VH_NETWORK:
                                LoadAGVNetwork(xr);
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.AGV_NETWORK:
                            case SimResultDBManager.RESULT_TABLE_TYPE.OHT_NETWORK:
                                SetLineNetwork(xr);
                                break;
                            // ACC, D_ZONE, DI and LB records get no table, so they never appear in
                            // the combo box. Any children they have are walked by the outer loop
                            // itself.
                            case SimResultDBManager.RESULT_TABLE_TYPE.ACC:
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.D_ZONE:
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.DI:
                                break;
                            case SimResultDBManager.RESULT_TABLE_TYPE.LB:
                                break;
                        }

                        // Adds the name once, and only if a handler produced a table for it, so
                        // the combo box lists each loaded table in first-seen order without
                        // duplicates.
                        if (!tableNames.Contains(xr.Name) && CopyDataSet.Tables.Contains(xr.Name))
                        {
                            tableNames.Add(xr.Name);
                        }
                    }
                }
            }
            // Complete command to the splash screen once the whole file has been read.
            SplashScreenManager.Default.SendCommand(SplashScreenForm.SplashScreenCommand.Complete, 100);
            // BeginInvoke only queues the delegate. LoadRawXml, and then the splash close in
            // LoadXml, can therefore finish before the combo box and editors are filled.
            BeginInvoke((Action)(() =>
            {
                tableNames.ForEach(x => comboBoxEdit1.Properties.Items.Add(x));
                // The start and end read by SetSimTime become the default filter window. If no
                // SimTime record was read, both editors receive DateTime.MinValue.
                timeEdit1.EditValue = SimST;
                timeEdit2.EditValue = SimET;
                // Setting the index raises SelectedIndexChanged, which binds the second listed
                // table to the grid.
                comboBoxEdit1.SelectedIndex = 1;
            }));
        }


        /// <summary>
        /// Attribute-only record: one LogType and LogName pair becomes one row, and the reader is
        /// left on the start element. A missing attribute makes GetAttribute return null for that
        /// cell.
        /// </summary>
        private void LoadLogTpe(XmlReader xr)
        {
            string tableName = xr.Name;
            DataTable table;

            if (CopyDataSet.Tables.Contains(tableName))
            {
                table = CopyDataSet.Tables[tableName];
            }
            else
            {
                table = new DataTable();
                table.TableName = tableName;
                table.Columns.Add(SimResultDBManager.SIM_LOGTYPE_COL.LogType.ToString());
                table.Columns.Add(SimResultDBManager.SIM_LOGTYPE_COL.LogName.ToString());
                CopyDataSet.Tables.Add(table);
            }

            string logType = xr.GetAttribute(SimResultDBManager.SIM_LOGTYPE_COL.LogType.ToString());
            string logName = xr.GetAttribute(SimResultDBManager.SIM_LOGTYPE_COL.LogName.ToString());

            table.Rows.Add(logType, logName);

        }

        /// <summary>
        /// Reads one COMMAND_LOG element and copies its TYPE attribute onto every row. Each Data
        /// child holds eleven '^'-separated fields: command id, vehicle, from, to, the create, end,
        /// assign and delete times in seconds, create count, used vehicle and part ids.
        /// </summary>
        private void LoadAGVCMD(XmlReader xr)
        {
            string tableName = xr.Name;
            DataTable table;

            if (CopyDataSet.Tables.Contains(tableName))
            {
                table = CopyDataSet.Tables[tableName];
            }
            else
            {
                table = new DataTable();
                table.TableName = tableName;
                table.Columns.Add(SimResultDBManager.COMMAND_LOG_COL.COMMAND_ID.ToString());
                table.Columns.Add(SimResultDBManager.COMMAND_LOG_COL.TYPE.ToString());
                table.Columns.Add(SimResultDBManager.COMMAND_LOG_COL.VH_NO.ToString());
                table.Columns.Add(SimResultDBManager.COMMAND_LOG_COL.FROM.ToString());
                table.Columns.Add(SimResultDBManager.COMMAND_LOG_COL.TO.ToString());
                table.Columns.Add(SimResultDBManager.COMMAND_LOG_COL.CREATE_TIME.ToString());
                table.Columns.Add(SimResultDBManager.COMMAND_LOG_COL.END_TIME.ToString());
                table.Columns.Add(SimResultDBManager.COMMAND_LOG_COL.ASSIGN_TIME.ToString());
                table.Columns.Add(SimResultDBManager.COMMAND_LOG_COL.DELETE_TIME.ToString());
                table.Columns.Add(SimResultDBManager.COMMAND_LOG_COL.CREATE_COUNT.ToString());
                table.Columns.Add(SimResultDBManager.COMMAND_LOG_COL.USE_VH.ToString());
                table.Columns.Add(SimResultDBManager.COMMAND_LOG_COL.PART_IDS.ToString());
                CopyDataSet.Tables.Add(table);
            }
            string type = xr.GetAttribute(SimResultDBManager.COMMAND_LOG_COL.TYPE.ToString());

            // Reads node by node until the end tag of this element. A Data element's text is
            // reached by the extra Read inside the branch, and all other nodes are passed over.
            while (xr.Read())
            {
                if (xr.NodeType == XmlNodeType.Element && xr.Name == "Data")
                {
                    xr.Read();
                    // A Data text with fewer than eleven fields makes the indexing below throw
                    // IndexOutOfRangeException, which stops the load.
                    string[] values = xr.Value.Split('^');
                    int commandID = Convert.ToInt32(values[0]);
                    string vehicleID = values[1];
                    // A single space in the file stands for an empty field. It is mapped to
                    // string.Empty so the check below can drop the row.
                    string from = values[2] == " " ? string.Empty : values[2];
                    string to = values[3] == " " ? string.Empty : values[3];
                    double createTime = Convert.ToDouble(values[4]);
                    double endTime = Convert.ToDouble(values[5]);
                    double assignTime = Convert.ToDouble(values[6]);
                    double DeleteTime = Convert.ToDouble(values[7]);
                    int createCount = Convert.ToInt32(values[8]);
                    string useVh = values[9] == " " ? string.Empty : values[9];
                    string partIds = values[10] == " " ? string.Empty : values[10];

                    // Second offsets become absolute times counted from SimST. For example, an
                    // offset of 3661.25 gives SimST plus 1 hour, 1 minute and 1.25 seconds.
                    DateTime createdTime = SimST.AddSeconds(createTime);
                    DateTime assignedTime = SimST.AddSeconds(assignTime);
                    DateTime deletedTime = SimST.AddSeconds(DeleteTime);
                    DateTime endedTime = SimST.AddSeconds(endTime);
                    // A delete offset of exactly zero is stored as DateTime.MinValue rather than
                    // as SimST itself.
                    if (DeleteTime == 0)
                        deletedTime = DateTime.MinValue;

                    // Commands lacking a from or to location are not added. Their numbers are
                    // still parsed above, so a malformed value throws even for a row that would be
                    // skipped.
                    if (!string.IsNullOrEmpty(from) && !string.IsNullOrEmpty(to))
                        table.Rows.Add(commandID, type, vehicleID, from, to, createdTime, endedTime, assignedTime, deletedTime, createCount, useVh, partIds);

                }
                else if (xr.NodeType == XmlNodeType.EndElement && xr.Name == tableName)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Attribute-only record. The vehicle number is parsed as uint and the coordinates as
        /// double, so a missing or non-numeric attribute throws during the load; double.Parse uses
        /// the current culture. The reader stays on the start element.
        /// </summary>
        public void LoadAGVNetwork(XmlReader xr)
        {
            string tableName = xr.Name;
            DataTable table;
            if (CopyDataSet.Tables.Contains(tableName))
            {
                table = CopyDataSet.Tables[tableName];
            }
            else
            {
                table = new DataTable();
                table.TableName = tableName.ToString();
                table.Columns.Add(SimResultDBManager.AGV_NETWORK_COL.VH_NO.ToString());
                table.Columns.Add(SimResultDBManager.AGV_NETWORK_COL.TYPE.ToString());
                table.Columns.Add(SimResultDBManager.AGV_NETWORK_COL.X.ToString());
                table.Columns.Add(SimResultDBManager.AGV_NETWORK_COL.Y.ToString());
                table.Columns.Add(SimResultDBManager.AGV_NETWORK_COL.Z.ToString());
                table.Columns.Add(SimResultDBManager.AGV_NETWORK_COL.SX.ToString());
                table.Columns.Add(SimResultDBManager.AGV_NETWORK_COL.SY.ToString());
                table.Columns.Add(SimResultDBManager.AGV_NETWORK_COL.SZ.ToString());
                CopyDataSet.Tables.Add(table);
            }

            uint LogType = uint.Parse(xr.GetAttribute(SimResultDBManager.AGV_NETWORK_COL.VH_NO.ToString()));
            string type = xr.GetAttribute(SimResultDBManager.AGV_NETWORK_COL.TYPE.ToString());
            double x = double.Parse(xr.GetAttribute(SimResultDBManager.AGV_NETWORK_COL.X.ToString()));
            double y = double.Parse(xr.GetAttribute(SimResultDBManager.AGV_NETWORK_COL.Y.ToString()));
            double z = double.Parse(xr.GetAttribute(SimResultDBManager.AGV_NETWORK_COL.Z.ToString()));
            double sx = double.Parse(xr.GetAttribute(SimResultDBManager.AGV_NETWORK_COL.SX.ToString()));
            double sy = double.Parse(xr.GetAttribute(SimResultDBManager.AGV_NETWORK_COL.SY.ToString()));
            double sz = double.Parse(xr.GetAttribute(SimResultDBManager.AGV_NETWORK_COL.SZ.ToString()));
            table.Rows.Add(LogType, type, x, y, z, sx, sy, sz);

        }

        /// <summary>
        /// AgvRailLine, OhtRailLine.SaveNetwork : 라인 하나가 속성만 있는 요소 하나 (ID, NAME, 시작·끝 좌표)
        /// </summary>
        private void SetLineNetwork(XmlReader xr)
        {
            string tableName = xr.Name;
            DataTable table;
            if (CopyDataSet.Tables.Contains(tableName))
            {
                table = CopyDataSet.Tables[tableName];
            }
            else
            {
                table = new DataTable();
                table.TableName = tableName;
                table.Columns.Add(SimResultDBManager.AGV_NETWORK_COL.ID.ToString());
                // AGV_NETWORK and OHT_NETWORK tables share this column set: ID followed by every
                // OHT_NETWORK_COL name, in declaration order.
                foreach (string col in Enum.GetNames(typeof(SimResultDBManager.OHT_NETWORK_COL)))
                    table.Columns.Add(col);
                CopyDataSet.Tables.Add(table);
            }

            // Each cell is filled from the attribute with the same name as its column, so the
            // column list alone decides what is read. An absent attribute yields null for its
            // cell. The reader stays on the start element.
            table.Rows.Add(table.Columns.Cast<DataColumn>().Select(c => (object)xr.GetAttribute(c.ColumnName)).ToArray());
        }
        /// <summary>
        /// Handles the utilization and speed tables plus TB, LIFTER, SF and CMP. The element's
        /// HEADER attribute, or NAME when HEADER is absent, names the object, and each Data child
        /// is value^start^end with both times as second offsets.
        /// </summary>
        private void SetUtil(XmlReader xr)
        {
            string tableName = xr.Name;
            DataTable table;

            if (CopyDataSet.Tables.Contains(tableName))
            {
                table = CopyDataSet.Tables[tableName];
            }
            else
            {
                table = new DataTable();
                table.TableName = tableName.ToString();
                table.Columns.Add(SimResultDBManager.UTIL_LOG_COL.HEADER.ToString());
                table.Columns.Add(SimResultDBManager.UTIL_LOG_COL.VALUE.ToString());
                table.Columns.Add(SimResultDBManager.UTIL_LOG_COL.STARTTIME.ToString());
                table.Columns.Add(SimResultDBManager.UTIL_LOG_COL.ENDTIME.ToString());
                // TB and ACC tables get a fifth LINE_IDX column. The row adds below use the same
                // test, so the number of values always matches the number of columns.
                if (tableName == SimResultDBManager.RESULT_TABLE_TYPE.TB.ToString() ||
                    tableName == SimResultDBManager.RESULT_TABLE_TYPE.ACC.ToString()) 
                {
                    table.Columns.Add(SimResultDBManager.UTIL_LOG_COL.LINE_IDX.ToString());
                }
                CopyDataSet.Tables.Add(table);
            }

            // The ?? falls back to NAME only when HEADER is absent altogether; an empty HEADER
            // value is kept as it is.
            string vehicleID = xr.GetAttribute(SimResultDBManager.UTIL_LOG_COL.HEADER.ToString()) ?? xr.GetAttribute(SimResultDBManager.TRAFFIC_LOG_COL.NAME.ToString());
            int lineIdx = 0;
            // Only TB reads LINE_IDX. Convert.ToInt32 returns 0 when the attribute is missing, and
            // every other table keeps 0.
            if (tableName == SimResultDBManager.RESULT_TABLE_TYPE.TB.ToString())
            {
                lineIdx = Convert.ToInt32(xr.GetAttribute(SimResultDBManager.UTIL_LOG_COL.LINE_IDX.ToString()));
            }
            while (xr.Read())
            {
                if (xr.NodeType == XmlNodeType.Element && xr.Name == "Data")
                {
                    xr.Read();
                    string[] values = xr.Value.Split('^');
                    string value = values[0];
                    double startTimeSeconds = Convert.ToDouble(values[1]);
                    // Formatting with the "fff" pattern and parsing the text back keeps whole
                    // milliseconds only, so every stored time has millisecond precision.
                    string startTimeString = SimST.AddSeconds(startTimeSeconds).ToString("yyyy-MM-dd HH:mm:ss.fff");
                    double endTimeSeconds = Convert.ToDouble(values[2]);
                    string endTimeString = SimST.AddSeconds(endTimeSeconds).ToString("yyyy-MM-dd HH:mm:ss.fff");

                    DateTime startTime = DateTime.ParseExact(startTimeString, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                    DateTime endTime = DateTime.ParseExact(endTimeString, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

                    if (tableName == SimResultDBManager.RESULT_TABLE_TYPE.TB.ToString() ||
                        tableName == SimResultDBManager.RESULT_TABLE_TYPE.ACC.ToString())
                    {
                        table.Rows.Add(vehicleID, value, startTime, endTime, lineIdx);
                    }
                    else
                    {
                        table.Rows.Add(vehicleID, value, startTime, endTime);
                    }
                }
                else if (xr.NodeType == XmlNodeType.EndElement && xr.Name == tableName)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// GEN_LOAD element: the ID and MAX_VALUE attributes are read once and repeated on every
        /// row, and each Data child is time^current value. int.Parse throws if MAX_VALUE is missing
        /// or not an integer.
        /// </summary>
        private void SetSTKLoad(XmlReader xr)
        {
            string tableName = xr.Name;
            DataTable table;

            if (CopyDataSet.Tables.Contains(tableName))
            {
                table = CopyDataSet.Tables[tableName];
            }
            else
            {
                table = new DataTable();
                table.TableName = tableName;
                table.Columns.Add(SimResultDBManager.STK_LOAD_LOG_COL.ID.ToString());
                table.Columns.Add(SimResultDBManager.STK_LOAD_LOG_COL.CUR_TIME.ToString());
                table.Columns.Add(SimResultDBManager.STK_LOAD_LOG_COL.CUR_VALUE.ToString());
                table.Columns.Add(SimResultDBManager.STK_LOAD_LOG_COL.MAX_VALUE.ToString());
                CopyDataSet.Tables.Add(table);
            }
            string vehicleID = xr.GetAttribute(SimResultDBManager.STK_LOAD_LOG_COL.ID.ToString());
            int maxValue = int.Parse(xr.GetAttribute(SimResultDBManager.STK_LOAD_LOG_COL.MAX_VALUE.ToString()));

            while (xr.Read())
            {
                if (xr.NodeType == XmlNodeType.Element && xr.Name == "Data")
                {
                    xr.Read();
                    string[] values = xr.Value.Split('^');
                    double currentTimeSeconds = Convert.ToDouble(values[0]);
                    string currentTimeString = SimST.AddSeconds(currentTimeSeconds).ToString("yyyy-MM-dd HH:mm:ss.fff");
                    DateTime currentTime = DateTime.ParseExact(currentTimeString, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

                    // The current value has to be an integer; a decimal such as 3.5 makes
                    // int.Parse throw FormatException.
                    int currentValue = int.Parse(values[1]);
                    table.Rows.Add(vehicleID, currentTime, currentValue, maxValue);
                }
                else if (xr.NodeType == XmlNodeType.EndElement && xr.Name == tableName)
                {
                    break;
                }
            }


        }

        /// <summary>
        /// DEADLOCK_LOG element. Its CUR_TIME and TOTAL_COUNT attributes are copied to every row.
        /// Only the first '^' field of each Data child is used, as a second offset that fills the
        /// END_TIME column, which is also the column the time filter reads.
        /// </summary>
        private void SetAGVDeadLock(XmlReader xr)
        {
            string tableName = xr.Name;
            DataTable table;

            if (CopyDataSet.Tables.Contains(tableName))
            {
                table = CopyDataSet.Tables[tableName];
            }
            else
            {
                table = new DataTable();
                table.TableName = tableName;
                table.Columns.Add(SimResultDBManager.AGV_DEADLOCK_LOG_COL.CUR_TIME.ToString());
                table.Columns.Add(SimResultDBManager.AGV_DEADLOCK_LOG_COL.TOTAL_COUNT.ToString());
                table.Columns.Add(SimResultDBManager.AGV_DEADLOCK_LOG_COL.END_TIME.ToString());
                CopyDataSet.Tables.Add(table);
            }
            string id = xr.GetAttribute(SimResultDBManager.AGV_DEADLOCK_LOG_COL.CUR_TIME.ToString());
            int totalCount = int.Parse(xr.GetAttribute(SimResultDBManager.AGV_DEADLOCK_LOG_COL.TOTAL_COUNT.ToString()));

            while (xr.Read())
            {
                if (xr.NodeType == XmlNodeType.Element && xr.Name == "Data")
                {
                    xr.Read();
                    double currentTimeSeconds = Convert.ToDouble(xr.Value.Split('^')[0]);
                    string currentTimeString = SimST.AddSeconds(currentTimeSeconds).ToString("yyyy-MM-dd HH:mm:ss.fff");
                    DateTime currentTime = DateTime.ParseExact(currentTimeString, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);


                    table.Rows.Add(id, totalCount, currentTime);
                }
                else if (xr.NodeType == XmlNodeType.EndElement && xr.Name == tableName)
                {
                    break;
                }
            }

        }

        /// <summary>
        /// WIP element: ID, or NAME when ID is absent, names the object. Each Data child is
        /// count^time, and the count is stored in the PARTTYPE column.
        /// </summary>
        private void SetWIP(XmlReader xr)
        {
            string tableName = xr.Name;
            DataTable table;

            if (CopyDataSet.Tables.Contains(tableName))
            {
                table = CopyDataSet.Tables[tableName];
            }
            else
            {
                table = new DataTable();
                table.TableName = tableName;
                table.Columns.Add(SimResultDBManager.TRAFFIC_LOG_COL.ID.ToString());
                table.Columns.Add(SimResultDBManager.TRAFFIC_LOG_COL.PARTTYPE.ToString());
                table.Columns.Add(SimResultDBManager.TRAFFIC_LOG_COL.CUR_TIME.ToString());
                CopyDataSet.Tables.Add(table);
            }

            string id = xr.GetAttribute(SimResultDBManager.TRAFFIC_LOG_COL.ID.ToString()) ?? xr.GetAttribute(SimResultDBManager.TRAFFIC_LOG_COL.NAME.ToString());

            while (xr.Read())
            {

                if (xr.NodeType == XmlNodeType.Element && xr.Name == "Data")
                {
                    xr.Read();
                    string[] values = xr.Value.Split('^');
                    double currentTimeSeconds = Convert.ToDouble(values[1]);
                    int nWip = Convert.ToInt32(values[0]);

                    string currentTimeString = SimST.AddSeconds(currentTimeSeconds).ToString("yyyy-MM-dd HH:mm:ss.fff");
                    DateTime currentTime = DateTime.ParseExact(currentTimeString, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);


                    table.Rows.Add(id, nWip, currentTime);
                }
                else if (xr.NodeType == XmlNodeType.EndElement && xr.Name == tableName)
                {
                    break;
                }


            }

        }

        /// <summary>
        /// Used for ETC_STOCKER, TRF_CON and TRF_AGV records. Each Data child contributes only its
        /// first field, a second offset converted to a time, and any further fields are ignored.
        /// </summary>
        private void SetTRSPart(XmlReader xr)
        {
            string tableName = xr.Name;
            DataTable table;

            if (CopyDataSet.Tables.Contains(tableName))
            {
                table = CopyDataSet.Tables[tableName];
            }
            else
            {
                table = new DataTable();
                table.TableName = tableName;
                table.Columns.Add(SimResultDBManager.TRAFFIC_LOG_COL.ID.ToString());
                table.Columns.Add(SimResultDBManager.TRAFFIC_LOG_COL.SMEMA_STATE.ToString());
                table.Columns.Add(SimResultDBManager.TRAFFIC_LOG_COL.CUR_TIME.ToString());
                table.Columns.Add(SimResultDBManager.TRAFFIC_LOG_COL.PARTTYPE.ToString());
                CopyDataSet.Tables.Add(table);
            }



            string id = xr.GetAttribute(SimResultDBManager.TRAFFIC_LOG_COL.ID.ToString());
            int trsID = Convert.ToInt32(xr.GetAttribute(SimResultDBManager.TRAFFIC_LOG_COL.SMEMA_STATE.ToString())); // 라인(TRF_*)의 표에는 없음 : 0


            while (xr.Read())
            {
                if (xr.NodeType == XmlNodeType.Element && xr.Name == "Data")
                {
                    xr.Read();

                    string[] values = xr.Value.Split('^');
                    double currentTimeSeconds = Convert.ToDouble(values[0]);


                    string currentTimeString = SimST.AddSeconds(currentTimeSeconds).ToString("yyyy-MM-dd HH:mm:ss.fff");
                    DateTime currentTime = DateTime.ParseExact(currentTimeString, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                    // Every row gets the constant 1 in its PARTTYPE column.
                    int partNo = 1;

                    table.Rows.Add(id, trsID, currentTime, partNo);
                }
                else if (xr.NodeType == XmlNodeType.EndElement && xr.Name == tableName)
                {
                    break;
                }

            }

        }

        /// <summary>
        /// Same layout as SetSTKLoad, with a ZONE attribute added and copied to every row.
        /// </summary>
        private void SetSTKLoad_Zone(XmlReader xr)
        {
            string tableName = xr.Name;
            DataTable table;

            if (CopyDataSet.Tables.Contains(tableName))
            {
                table = CopyDataSet.Tables[tableName];
            }
            else
            {
                table = new DataTable();
                table.TableName = tableName;
                table.Columns.Add(SimResultDBManager.STK_LOAD_LOG_COL.ID.ToString());
                table.Columns.Add(SimResultDBManager.STK_LOAD_LOG_COL.CUR_TIME.ToString());
                table.Columns.Add(SimResultDBManager.STK_LOAD_LOG_COL.CUR_VALUE.ToString());
                table.Columns.Add(SimResultDBManager.STK_LOAD_LOG_COL.MAX_VALUE.ToString());
                table.Columns.Add(SimResultDBManager.STK_LOAD_LOG_COL.ZONE.ToString());
                CopyDataSet.Tables.Add(table);

            }
            string id = xr.GetAttribute(SimResultDBManager.STK_LOAD_LOG_COL.ID.ToString());
            string zone = xr.GetAttribute(SimResultDBManager.STK_LOAD_LOG_COL.ZONE.ToString());

            // Trim is applied before int.Parse, so spaces around MAX_VALUE are accepted; a missing
            // attribute throws NullReferenceException at the Trim call.
            int maxValue = int.Parse(xr.GetAttribute(SimResultDBManager.STK_LOAD_LOG_COL.MAX_VALUE.ToString()).Trim());

            while (xr.Read())
            {
                if (xr.NodeType == XmlNodeType.Element && xr.Name == "Data")
                {
                    xr.Read();
                    string[] values = xr.Value.Split('^');
                    double currentTimeSeconds = Convert.ToDouble(values[0]);
                    string currentTimeString = SimST.AddSeconds(currentTimeSeconds).ToString("yyyy-MM-dd HH:mm:ss.fff");
                    DateTime currentTime =
                        DateTime.ParseExact(currentTimeString, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

                    int currentValue = int.Parse(values[1]);
                    table.Rows.Add(id, currentTime, currentValue, maxValue, zone);
                }
                else if (xr.NodeType == XmlNodeType.EndElement && xr.Name == tableName)
                {
                    break;
                }


            }
        }

        /// <summary>
        /// EQP_INOUTNUM and EQP elements: ID, or NAME when ID is absent, names the object, and each
        /// Data child is in-count^out-count^time. int.Parse rejects decimal counts.
        /// </summary>
        private void SetEQPInOutPartNum(XmlReader xr)
        {
            string tableName = xr.Name;
            DataTable table;

            if (CopyDataSet.Tables.Contains(tableName))
            {
                table = CopyDataSet.Tables[tableName];
            }
            else
            {
                table = new DataTable();
                table.TableName = tableName;
                table.Columns.Add(SimResultDBManager.TRAFFIC_LOG_COL.ID.ToString());
                table.Columns.Add(SimResultDBManager.TRAFFIC_LOG_COL.IN_VALUE.ToString());
                table.Columns.Add(SimResultDBManager.TRAFFIC_LOG_COL.OUT_VALUE.ToString());
                table.Columns.Add(SimResultDBManager.TRAFFIC_LOG_COL.CUR_TIME.ToString());
                CopyDataSet.Tables.Add(table);
            }

            string id = xr.GetAttribute(SimResultDBManager.TRAFFIC_LOG_COL.ID.ToString()) ?? xr.GetAttribute(SimResultDBManager.TRAFFIC_LOG_COL.NAME.ToString());

            while (xr.Read())
            {
                if (xr.NodeType == XmlNodeType.Element && xr.Name == "Data")
                {
                    xr.Read();

                    string[] values = xr.Value.Split('^');
                    int inNo = int.Parse(values[0]);
                    int outNo = int.Parse(values[1]);
                    double currentTimeSeconds = Convert.ToDouble(values[2]);

                    string currentTimeString = SimST.AddSeconds(currentTimeSeconds).ToString("yyyy-MM-dd HH:mm:ss.fff");
                    DateTime currentTime = DateTime.ParseExact(currentTimeString, "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

                    table.Rows.Add(id, inNo, outNo, currentTime);
                }
                else if (xr.NodeType == XmlNodeType.EndElement && xr.Name == tableName)
                {
                    break;
                }
            }
        }


        /// <summary>
        /// PART_LOG element: the ID attribute is read once into type, and each Data child holds
        /// eight fields, id^step^time^x^y^z^angle^scale. Unlike the other handlers, the time stays
        /// in raw seconds and is not added to SimST. No time column is mapped for this table, so
        /// Refresh reports that it cannot filter it.
        /// </summary>
        private void SetPartTypeTracking(XmlReader xr)
        {
            string tableName = xr.Name;
            DataTable table;

            if (CopyDataSet.Tables.Contains(tableName))
            {
                table = CopyDataSet.Tables[tableName];
            }
            else
            {
                table = new DataTable();
                table.TableName = tableName;
                table.Columns.Add(SimResultDBManager.PART_LOG_COL.ID.ToString());
                table.Columns.Add(SimResultDBManager.PART_LOG_COL.TYPE.ToString());
                table.Columns.Add(SimResultDBManager.PART_LOG_COL.STEP_NO.ToString());
                table.Columns.Add(SimResultDBManager.PART_LOG_COL.X.ToString());
                table.Columns.Add(SimResultDBManager.PART_LOG_COL.Y.ToString());
                table.Columns.Add(SimResultDBManager.PART_LOG_COL.Z.ToString());
                table.Columns.Add(SimResultDBManager.PART_LOG_COL.STATE.ToString());
                table.Columns.Add(SimResultDBManager.PART_LOG_COL.ANGLE.ToString());
                table.Columns.Add(SimResultDBManager.PART_LOG_COL.SCALE.ToString());
                CopyDataSet.Tables.Add(table);

            }

            string type = xr.GetAttribute(SimResultDBManager.PART_LOG_COL.ID.ToString());

            while (xr.Read())
            {
                if (xr.NodeType == XmlNodeType.Element && xr.Name == "Data")
                {
                    xr.Read();

                    string[] values = xr.Value.Split('^');
                    string id = values[0];
                    double currentTimeSeconds = Convert.ToDouble(values[2]);
                    double x = Convert.ToDouble(values[3]);
                    double y = Convert.ToDouble(values[4]);
                    double z = Convert.ToDouble(values[5]);
                    double stepNo = Convert.ToDouble(values[1]);
                    double angle = Convert.ToDouble(values[6]);
                    double scale = Convert.ToDouble(values[7]);

                    table.Rows.Add(type, id, stepNo, currentTimeSeconds, x, y, z, angle, scale);
                }
                else if (xr.NodeType == XmlNodeType.EndElement && xr.Name == tableName)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Attribute-only record that gives one named instant. NAME lowTime or
        /// SIMULATION_START_TIME sets SimST, and any other name sets SimET, so when several records
        /// are present the last of each kind wins. VALUE must match yyyy-MM-dd HH:mm:ss.fff exactly
        /// or ParseExact throws FormatException.
        /// </summary>
        private void SetSimTime(XmlReader xr)
        {
            string tableName = xr.Name;
            DataTable table;

            if (CopyDataSet.Tables.Contains(tableName))
            {
                table = CopyDataSet.Tables[tableName];
            }
            else
            {
                table = new DataTable();
                table.TableName = tableName;
                table.Columns.Add("NAME");
                table.Columns.Add(SimResultDBManager.RESULT_TIME_COL.VALUE.ToString());

                CopyDataSet.Tables.Add(table);
            }

            string logType = xr.GetAttribute("NAME");
            DateTime result = DateTime.ParseExact(xr.GetAttribute(SimResultDBManager.RESULT_TIME_COL.VALUE.ToString()), "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

            if (logType == SimResultDBManager.RESULT_TIME_LOW.lowTime.ToString() || logType == SimResultDBManager.RESULT_TIME_LOW.SIMULATION_START_TIME.ToString())
            {
                SimST = result;
            }


            else
            {
                SimET = result;
            }

            // The row stores the parsed DateTime, not the raw attribute text.
            table.Rows.Add(logType, result);


        }
        #endregion

        #region Event
        /// <summary>
        /// Binds the full table for the chosen name and replaces any filtered view. Filtering
        /// happens only in RefreshSelectedTable.
        /// </summary>
        private void comboBoxEdit1_SelectedIndexChanged(object sender, EventArgs e)
        {
            Dgrid_Raw.DataSource = CopyDataSet.Tables[comboBoxEdit1.SelectedItem.ToString()];
        }

        #endregion

        #region 버튼 Event


        private void simpleButton1_Click(object sender, EventArgs e)
        {
            RefreshSelectedTable();
        }

        /// <summary>
        /// Copies the rows whose time column falls strictly between the two editor values into a
        /// clone of the selected table, then shows the clone. The table in CopyDataSet is not
        /// changed, so choosing it again in the combo box brings back every row.
        /// </summary>
        private void RefreshSelectedTable()
        {
            DataTable selectedTable = CopyDataSet.Tables[comboBoxEdit1.SelectedItem.ToString()];
            string timeColumnName = GetTimeColumnName(selectedTable);

            // Tables with no mapped time column, such as LogType, SimTime or LIFTER, stop here
            // with a message, and the grid is left as it was.
            if (string.IsNullOrEmpty(timeColumnName))
            {
                XtraMessageBox.Show("This table has no time column for sorting.");
                return;
            }

            // Clone copies the columns and the table name but no rows, so a later export of the
            // shown table keeps the original sheet name.
            DataTable filteredTable = selectedTable.Clone();
            DateTime beforeSimTime = (DateTime)timeEdit1.EditValue;
            DateTime afterSimTime = (DateTime)timeEdit2.EditValue;

            foreach (DataRow row in selectedTable.Rows)
            {
                // Columns created by name alone are string columns, so the time is read back as
                // text and reparsed with the current culture. Rows whose text does not parse are
                // dropped without notice.
                if (DateTime.TryParse(row[timeColumnName].ToString(), out DateTime rowTime))
                {
                    // Both bounds are exclusive. With the editors at 08:00 and 09:00 on the same
                    // day, rows stamped exactly 08:00:00.000 or 09:00:00.000 are left out, and if
                    // timeEdit1 is later than timeEdit2, no row passes.
                    if (rowTime > beforeSimTime && rowTime < afterSimTime)
                    {
                        filteredTable.ImportRow(row);
                    }
                }
            }
            Dgrid_Raw.DataSource = filteredTable;
        }


        /// <summary>
        /// Maps a table's name back to its RESULT_TABLE_TYPE and returns the column the filter
        /// compares. For utilization-style tables this is ENDTIME, so a span is kept when it ends
        /// inside the window even if it started before it. Types with no case, or an empty case,
        /// return string.Empty.
        /// </summary>
        private string GetTimeColumnName(DataTable table)
        {
            string TableName = table.TableName;
            // Every name in CopyDataSet came from an element name that already passed Enum.Parse
            // in LoadRawXml, so this parse succeeds for those tables.
            SimResultDBManager.RESULT_TABLE_TYPE tableType =
                (SimResultDBManager.RESULT_TABLE_TYPE)Enum.Parse(typeof(SimResultDBManager.RESULT_TABLE_TYPE), TableName);

            string columnName = string.Empty;

            switch (tableType)
            {
                case SimResultDBManager.RESULT_TABLE_TYPE.Vehicle:
                case SimResultDBManager.RESULT_TABLE_TYPE.EQP_UTIL:
                case SimResultDBManager.RESULT_TABLE_TYPE.EQP_PART:
                case SimResultDBManager.RESULT_TABLE_TYPE.OHT_UTIL:
                case SimResultDBManager.RESULT_TABLE_TYPE.OHT_SPD:
                    columnName = SimResultDBManager.UTIL_LOG_COL.ENDTIME.ToString();
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.TB:
                    columnName = SimResultDBManager.UTIL_LOG_COL.ENDTIME.ToString();
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.SF:
                    columnName = SimResultDBManager.UTIL_LOG_COL.ENDTIME.ToString();
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.CMP:
                    columnName = SimResultDBManager.UTIL_LOG_COL.ENDTIME.ToString();
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.ACC:
                    columnName = SimResultDBManager.UTIL_LOG_COL.ENDTIME.ToString();
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.GEN_LOAD:
                    columnName = SimResultDBManager.STK_LOAD_LOG_COL.CUR_TIME.ToString();
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.GEN_LOAD_ZONE:
                    columnName = SimResultDBManager.STK_LOAD_LOG_COL.CUR_TIME.ToString();
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.COMMAND_LOG:
                    columnName = SimResultDBManager.COMMAND_LOG_COL.END_TIME.ToString();
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.ETC_STOCKER:
                case SimResultDBManager.RESULT_TABLE_TYPE.TRF_CON:
                case SimResultDBManager.RESULT_TABLE_TYPE.TRF_AGV:
                    columnName = SimResultDBManager.TRAFFIC_LOG_COL.CUR_TIME.ToString();
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.TRS:
                    columnName = SimResultDBManager.TRAFFIC_LOG_COL.CUR_TIME.ToString();
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.TSP:
                    columnName = SimResultDBManager.TRAFFIC_LOG_COL.CUR_TIME.ToString();
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.EQP_INOUTNUM:
                case SimResultDBManager.RESULT_TABLE_TYPE.EQP:
                    columnName = SimResultDBManager.TRAFFIC_LOG_COL.CUR_TIME.ToString();
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.WIP:
                    columnName = SimResultDBManager.TRAFFIC_LOG_COL.CUR_TIME.ToString();
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.DEADLOCK_LOG:
                    columnName = SimResultDBManager.AGV_DEADLOCK_LOG_COL.END_TIME.ToString();
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.D_ZONE:
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.DI:
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.LB:
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.TE:
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.STK:
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.BAY:
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.STG:
                    break;
                case SimResultDBManager.RESULT_TABLE_TYPE.PORT:
                    break;
            }

            return columnName;
        }

        /// <summary>
        /// Exports every table listed in the combo box, with all its rows and no time window, to
        /// one workbook with one sheet per table. Nothing is written if the dialog is cancelled.
        /// </summary>
        private void simpleButton2_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "Enter file name and path to save";
            saveFileDialog.Filter = "Excel File (*.xlsx)|*.xlsx|All files (*.*)|*.*";

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                SaveAllXML(saveFileDialog.FileName);
                XtraMessageBox.Show("All raw files saved successfully. (Time filtering excluded)");
            }
        }


        /// <summary>
        /// Exports whatever the grid currently shows: the filtered clone after Refresh, otherwise
        /// the full table. The message quotes the editor range in both cases.
        /// </summary>
        private void simpleButton3_Click(object sender, EventArgs e)
        {
            // This form only ever sets the grid's DataSource to a DataTable, so the cast matches
            // whatever the combo box or Refresh last bound.
            DataTable dt = (DataTable)Dgrid_Raw.DataSource;
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "Enter file name and path to save";
            saveFileDialog.Filter = "Excel File (*.xlsx)|*.xlsx|All files (*.*)|*.*";

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                SaveSingleXML(saveFileDialog.FileName, dt);
                DateTime beforeSimTime = (DateTime)timeEdit1.EditValue;
                DateTime afterSimTime = (DateTime)timeEdit2.EditValue;
                XtraMessageBox.Show($"Table {dt.TableName} saved successfully. \n {beforeSimTime.ToString()} ~ {afterSimTime.ToString()}");
            }
        }
        #endregion

        #region Save

        /// <summary>
        /// Writes one table to a new workbook: column names in row 1, then each data row from row 2
        /// on. Every cell is written as the value's string form, so numbers and times are stored as
        /// text. EPPlus cells are 1-based, which gives the +1 and +2 offsets; for example, data row
        /// 0, column 0 lands in cell (2, 1).
        /// </summary>
        private void SaveSingleXML(string path, DataTable table)
        {
            if (CopyDataSet == null) return;
            using (ExcelPackage excelPackage = new ExcelPackage())
            {
                List<string> TableName = new List<string>();

                foreach (var item in comboBoxEdit1.Properties.Items)
                {
                    TableName.Add(item.ToString());
                }

                ExcelWorksheet ws = excelPackage.Workbook.Worksheets.Add(table.TableName);
                // 열 이름 설정
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    ws.Cells[1, j + 1].Value = table.Columns[j].ColumnName;
                }

                // 행 데이터 설정
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    for (int j = 0; j < table.Columns.Count; j++)
                    {
                        ws.Cells[i + 2, j + 1].Value = table.Rows[i][j].ToString();  // 두 번째 행부터 실제 데이터 입력
                    }
                }

                FileInfo excelFile = new FileInfo(path);
                excelPackage.SaveAs(excelFile);
            }
        }
        /// <summary>
        /// Builds one worksheet per combo box entry, in listed order. The entries are unique, which
        /// matters because Worksheets.Add throws when a sheet name is repeated.
        /// </summary>
        private void SaveAllXML(string path)
        {
            if (CopyDataSet == null) return;
            using (ExcelPackage excelPackage = new ExcelPackage())
            {
                List<string> TableName = new List<string>();

                foreach (var item in comboBoxEdit1.Properties.Items)
                {
                    TableName.Add(item.ToString());
                }



                foreach (var name in TableName)
                {
                    // Reads from CopyDataSet rather than from the grid, so no time filtering
                    // applies to this export.
                    DataTable table = CopyDataSet.Tables[name];
                    ExcelWorksheet ws = excelPackage.Workbook.Worksheets.Add(table.TableName);
                    // 열 이름 설정
                    for (int j = 0; j < table.Columns.Count; j++)
                    {
                        ws.Cells[1, j + 1].Value = table.Columns[j].ColumnName;
                    }

                    // 행 데이터 설정
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        for (int j = 0; j < table.Columns.Count; j++)
                        {
                            ws.Cells[i + 2, j + 1].Value = table.Rows[i][j].ToString();  // 두 번째 행부터 실제 데이터 입력
                        }
                    }
                }



                // The workbook is written only after every sheet has been filled, so an exception
                // while building sheets leaves no file behind.
                FileInfo excelFile = new FileInfo(path);
                excelPackage.SaveAs(excelFile);
            }
        }
        #endregion
    }
}
