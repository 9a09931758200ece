/*
 * Records a simulation run's results in a SQLite file and an XML file, and reads them back as
 * objects and as filter lists for trend views. CreateSimResults points the shared SQLiteDB
 * connection at a new file, creates the result tables and writes the start and end rows. The
 * Upload methods then append one row per finished command, MR, part step, equipment step or
 * factory in/out event, and skip everything during warm-up. The Select methods use isLoad to
 * choose the live or the loaded database, build a WHERE clause with the matching Get...Query
 * method and rebuild objects, while the combo methods fill the name lists those filters are picked
 * from.
 */
using Newtonsoft.Json;
using Jalvatia.Database;
using Jalvatia.Geometry;
using Jalvatia.Model.Base.Structure;
using Simulation.Engine;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Jalvatia.Model.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public partial class SimResultDBManager
    {
        #region [동적변수]
        /// <summary>
        /// Common variable
        /// </summary>
        [JsonIgnore] private SQLiteConnection _conn;
        /// <summary>
        /// Model name placed inside the square brackets of the result file names built by
        /// InitResultFile and SaveResultXml; it starts empty, which gives "SimResult_[]_...".
        /// </summary>
        private string _modelfileName;
        /// <summary>
        /// Path of the current run's result database. CreateSimResults sets it before it tries to
        /// create the file, so it keeps the new path even when creation or connection then fails.
        /// </summary>
        private string _DBPath;
        /// <summary>
        /// Connection string for the current-run database. A copy is handed by reference to
        /// SQLiteDB.ConnectDB, together with _DBPath and _conn, whenever a Select method runs with
        /// isLoad false.
        /// </summary>
        private string _connString;

        /// <summary>
        /// ModelName and DBPath read and write the fields directly with no checks; setting DBPath
        /// opens or reconnects nothing by itself.
        /// </summary>
        public string ModelName { get { return _modelfileName; } set { _modelfileName = value; } }
        public string DBPath { get { return _DBPath; } set { _DBPath = value; } }

        /// <summary>
        /// Load variable
        /// </summary>
        [JsonIgnore] private SQLiteConnection _Load_conn;
        /// <summary>
        /// _LoadDBPath, _Load_connString and _Load_conn form the second connection set, which every
        /// Select method uses when isLoad is true, so a loaded result file can be queried while the
        /// current run's settings stay as they are.
        /// </summary>
        private string _LoadDBPath;
        private string _Load_connString;
        public string LoadDBPath { get { return _LoadDBPath; } set { _LoadDBPath = value; } }

        /// <summary>
        /// Common & Load Variable
        /// </summary>
        public string connString { get { return _connString; } }
        
        /// <summary>
        /// Common & Load Variable
        /// </summary>
        public DateTime SimulationStartTime { get; set; }
        /// <summary>
        /// The current database's start and end times, set from its RESULT_TIME rows by
        /// SelectResultMain(false); a failed connection leaves both as they were, and a missing row
        /// sets its value to DateTime.MinValue.
        /// </summary>
        public DateTime SimulationEndTime { get; set; }

        /// <summary>
        /// Load Variable
        /// </summary>
        public DateTime LoadedSimulationStartTime { get; set; }
        /// <summary>
        /// Same pair for the loaded database, filled by SelectResultMain(true), so views over a
        /// loaded file and over the live run keep separate time ranges.
        /// </summary>
        public DateTime LoadedSimulationEndTime { get; set; }

        /// <summary>
        /// Combo List
        /// </summary>
        private List<string> _csTypes = new List<string>();
        /// <summary>
        /// CSTypes and SubCSNames are both filled from the distinct CS_NAME values of COMMAND_LOG,
        /// by SelectCSType and SelectSubCSName respectively.
        /// </summary>
        public List<string> CSTypes { get { return _csTypes; } set { _csTypes = value; } }
        private List<string> _mrTargets = new List<string>();
        public List<string> MRTargets { get { return _mrTargets; } set { _mrTargets = value; } }
        private List<string> _subCSNames = new List<string>();
        public List<string> SubCSNames { get { return _subCSNames; } set { _subCSNames = value; } }

        /// <summary>
        /// EQP Step Log List
        /// </summary>
        private List<string> _eqpNames = new List<string>();
        /// <summary>
        /// EqpNames, EqpStepNames and ProductNames hold the distinct EQP_NAME, STEP_NAME and
        /// PRODUCT_NAME values of PART_STEP_LOG, which are the three columns GetPartStepLogQuery
        /// can filter on.
        /// </summary>
        public List<string> EqpNames { get { return _eqpNames; } set { _eqpNames = value; } }
        private List<string> _eqpStepNames = new List<string>();
        public List<string> EqpStepNames { get => _eqpStepNames; set => _eqpStepNames = value; }
        private List<string> _nodeInoutNames = new List<string>();
        /// <summary>
        /// Distinct NODE_NAME values of FACTORY_INOUT_LOG, refilled by SelectNodeNameInout and
        /// matched by GetFactoryInoutLogQuery when isNode is true.
        /// </summary>
        public List<string> NodeInoutNames { get => _nodeInoutNames; set => _nodeInoutNames = value; }
        private List<string> _productNames = new List<string>();
        public List<string> ProductNames { get => _productNames; set => _productNames = value; }
        private List<string> _eqpGroupNames = new List<string>();
        /// <summary>
        /// EqpGroupNames and StepGroupNames hold the distinct EQP_GROUP and STEP_GROUP values of
        /// EQP_STEP_LOG, the two columns GetEqpStepLogQuery chooses between with isEqpGroup.
        /// </summary>
        public List<string> EqpGroupNames { get => _eqpGroupNames; set => _eqpGroupNames = value; }
        private List<string> _stepGroupNames = new List<string>();
        public List<string> StepGroupNames { get => _stepGroupNames; set => _stepGroupNames = value; }

        /// <summary>
        /// MR Log List
        /// </summary>
        public List<string> _startMRNames = new List<string>();
        /// <summary>
        /// StartMRNames and EndMRNames hold distinct FROM_NODE_NAME and TO_NODE_NAME values of
        /// MR_LOG; SelectMRLog with isEndBtn true also rebuilds EndMRNames from the end nodes of
        /// the rows it returns.
        /// </summary>
        public List<string> StartMRNames { get => _startMRNames; set => _startMRNames = value; }
        public List<string> _endMRNames = new List<string>();
        public List<string> EndMRNames { get => _endMRNames; set => _endMRNames = value; }
        public List<string> _checkMRNames = new List<string>();
        /// <summary>
        /// CheckMRNames holds the names from the side opposite the one SelectMRCheckTarget is told
        /// about: end node names when isStart is true, start node names otherwise.
        /// </summary>
        public List<string> CheckMRNames { get => _checkMRNames; set => _checkMRNames = value; }

        /// <summary>
        /// Sim Query를 위한 Queue
        /// </summary>
        [JsonIgnore] public List<Command> CompletedCMDList = new List<Command>();
        [JsonIgnore] public List<MR> CompletedMRList = new List<MR>();
        [JsonIgnore] public List<PartStep> CompletedPartStepList = new List<PartStep>();
        [JsonIgnore] public List<EqpStep> CompletedEqpStepList = new List<EqpStep>();

        #endregion

        /// <summary>
        /// Leaves every path and connection string empty and every name list new and empty; the two
        /// connection fields stay null until something assigns them.
        /// </summary>
        public SimResultDBManager()
        {
            _modelfileName = string.Empty;
            _DBPath = string.Empty;
            _connString = string.Empty;
            _LoadDBPath = string.Empty;
            _Load_connString = string.Empty;

            _csTypes = new List<string>();
            _mrTargets = new List<string>();
            _subCSNames = new List<string>();
            _eqpNames = new List<string>();
            _eqpStepNames = new List<string>();
            _eqpGroupNames = new List<string>();
            _stepGroupNames = new List<string>();
            _nodeInoutNames = new List<string>();
            _productNames = new List<string>();
            _startMRNames = new List<string>();
            _endMRNames = new List<string>();
            _checkMRNames = new List<string>();
        }

        #region [enum]

        /// <summary>
        /// Each member name is used as a table name or an XML element name.
        /// CreateSimResultTableColumns has a CREATE statement only for the first seven members; the
        /// rest matter to SaveResultXml, which exports only RECORD elements whose local name equals
        /// one of these names exactly, case included.
        /// </summary>
        public enum RESULT_TABLE_TYPE
        {
            COMMAND_LOG,
            MR_LOG,
            EQP_STEP_LOG,
            PART_STEP_LOG,
            FACTORY_INFO,
            RESULT_TIME,
            FACTORY_INOUT_LOG,
            ACC, AGVCMD, AGVNETWORK, AGVUTIL, AGV_NETWORK, AGV_TRS_PART, BAY, CMP, CRAUTIL, DEADLOCK, DEADLOCK_LOG, DI, D_ZONE, EQP, EQPUTIL, EQP_INOUT, EQP_INOUTNUM, EQP_PART, EQP_UTIL, ETC_STOCKER, GEN_LOAD, GEN_LOAD_ZONE, LB, LFTUTIL, LIFTER, LOGTYPE, LogType, OHTCMD, OHTUTIL, OHT_NETWORK, OHT_SPD, OHT_UTIL, PART_LOG, PORT, PTYPE_TRACKING, PTYPE_USE_RECIPE, PTYPE_USE_RECIPE_WAIT_TIME, PT_PART_TYPE, SF, SIM_TIME, SPEED, STG, STK, STKUTIL, STK_UTIL, STK_ZONE_UTIL, SimTime, TB, TE, TRF_AGV, TRF_CON, TRS, TSP, VH_NETWORK, Vehicle, WIP
        }

        /// <summary>
        /// These member names are the NAME values of RESULT_TIME rows and SIM_TIME XML nodes;
        /// SelectResultMain compares the NAME column against the first two.
        /// </summary>
        public enum RESULT_TIME_LOW
        {
            SIMULATION_START_TIME,
            SIMULATION_END_TIME,
            lowTime
        }

        /// <summary>
        /// NAME and SIM_TIME are the two columns of the SQLite RESULT_TIME table, whereas
        /// SaveResultXml writes NAME and VALUE attributes to its XML nodes.
        /// </summary>
        public enum RESULT_TIME_COL
        {
            NAME,
            SIM_TIME,
            VALUE
        }

        /// <summary>
        /// Only some of these names become COMMAND_LOG columns, and the column order is set by the
        /// CREATE string, not by member order here; the readers look columns up by name.
        /// </summary>
        public enum COMMAND_LOG_COL
        {
            ID, COMMAND_NAME, FACTORY_NAME, ACTIVATED_TIME, COMPLETED_TIME,
            FROM_STATION, FROM_STATION_TYPE, TO_STATION, TO_STATION_TYPE,
            PART_ID, PART_NAME, ASSIGNED_TIME, LOADED_TIME, WAITING_DISTANCE, TRANSFERRING_DISTANCE,
            VEHICLE_NAME, SCHEDULE_COST,

            ACQUIRE_ROUTE_ID_LIST, ACTUAL_ROUTE_ID_LIST,
            LOADING_START_TIME, UNLOADING_START_TIME, TOTAL_TIME, WAITING_TIME, TRANSFERRING_TIME, QUEUED_TIME, LOADING_TIME, UNLOADING_TIME,
            CS_NAME, MR_ID, CS_TYPE, VEHICLE_ID,
            TYPE, END_TIME, COMMAND_ID, VH_NO, FROM, TO, CREATE_TIME, ASSIGN_TIME, DELETE_TIME, CREATE_COUNT, USE_VH, PART_IDS
        }

        /// <summary>
        /// Member order here matches both the MR_LOG CREATE statement and the value order in
        /// UploadCompletedMRTrendLog.
        /// </summary>
        public enum MR_LOG_COL
        {
            ID, FROM_NODE_NAME, TO_NODE_NAME, PART_ID, PART_NAME, ACTIVATED_TIME, COMPLETED_TIME, TOTAL_TIME, COMMAND_COUNT, WAY_POINT_COUNT, ROUTE_ID_LIST
        }

        /// <summary>
        /// Same order as the EQP_STEP_LOG CREATE statement and the values added by
        /// UploadCompletedEqpStepTrendLog.
        /// </summary>
        public enum EQP_STEP_LOG_COL
        {
            STEP_ID, STEP_NAME, STEP_GROUP, STEP_TYPE, EQP_ID, EQP_NAME, EQP_GROUP, PROCESSING_UNIT, INPUT_PART_IDS, INPUT_PART_NAMES,
            OUTPUT_PART_IDS, OUTPUT_PART_NAMES, ACTIVATED_TIME, ASSIGNED_TIME, STEP_START_TIME, STEP_END_TIME
        }

        /// <summary>
        /// QUEUE_START_TIME receives PartStep.WipStartDateTime and is the column
        /// GetPartStepLogQuery applies its time window to.
        /// </summary>
        public enum PART_STEP_LOG_COL
        {
            STEP_ID, STEP_NAME, STEP_TYPE, EQP_ID, EQP_NAME, PART_ID, PART_NAME, PRODUCT_ID, PRODUCT_NAME,
            QUEUE_START_TIME, ASSIGNED_TIME, TRACK_IN_TIME, STEP_START_TIME, STEP_END_TIME, TRACK_OUT_TIME
        }

        /// <summary>
        /// PART_ID is declared nvarchar in this table, unlike the DOUBLE PART_ID of the other logs,
        /// and SelectFactoryInoutLog reads it back as a string.
        /// </summary>
        public enum FACTORY_INOUT_COL
        {
            INOUT_TIME, NODE_ID, NODE_NAME, PART_ID, PART_NAME, PRODUCT_ID, PRODUCT_NAME, STATE
        }

        /// <summary>
        /// The single column of FACTORY_INFO.
        /// </summary>
        public enum FACTORY_INFO_COL
        {
            FACTORY_NAME
        }

        #endregion


        #region [Common]

        /// <summary>
        /// Builds a result path in a "Simulation Results" folder under the working directory,
        /// creating the folder if needed, and passes it to CreateSimResults. Time parts are written
        /// without zero padding, so a time of 9:07:02 contributes _9_7_2, and file names therefore
        /// do not sort as text in time order.
        /// </summary>
        public void InitResultFile()
        {
            string resultPath = Directory.GetCurrentDirectory() + "/Simulation Results";
            DirectoryInfo di = new DirectoryInfo(resultPath);
            if (!di.Exists)
            {
                di.Create();
            }

            // The model name sits in square brackets, followed by month, day, hour, minute and
            // second joined with underscores.
            string fiullPath = resultPath + "/SimResult_[" + ModelName + "]_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Day.ToString() + "_" + DateTime.Now.Hour.ToString() + "_" + DateTime.Now.Minute.ToString() + "_" + DateTime.Now.Second.ToString() + ".db";
            CreateSimResults(fiullPath);
        }
        /// <summary>
        /// Each step depends on the previous one: the shared SQLiteDB connection is dropped so the
        /// new file can become the current database, and the tables must exist before
        /// UploadResultTimeTable inserts into RESULT_TIME. A failure to create or connect returns
        /// silently, with no tables created.
        /// </summary>
        public void CreateSimResults(string dbPath)
        {
            //1. DB파일 생성
            _DBPath = dbPath;

            SQLiteDB.Instance.DisconnectDB();
            bool createFile = SQLiteDB.Instance.CreateSQLiteDBFile(dbPath);
            // The false result is the only sign of failure, and since this method returns nothing,
            // callers cannot tell that the file was not created.
            if (!createFile)
            {
                return;
            }
            //2. DB접속
            bool result = SQLiteDB.Instance.ConnectDB();
            if (!result)
            {
                return;
            }
            //3. DB 테이블 생성
            CreateSimResultTables();
            //4. DB 로그 Uploading
            UploadResultTimeTable();
        }

        /// <summary>
        /// 결과 XML (KPI Report, RawData View) : SIM_TIME (읽는 쪽은 시각을 그 시작부터 셈) + 노드의 SaveTrafficData 가 XmlDB RECORD 에 쓴 표를
        /// InitResultFile 과 같은 이름의 .xml 로 저장 (불러온 모델 XML 의 노드와 공장 자료는 빼고 RECORD 의 결과 표만)
        /// </summary>
        public void SaveResultXml()
        {
            // Adds one SIM_TIME node for each bound, formatted with milliseconds and invariant
            // culture, which is finer than the whole-second text stored in the SQLite RESULT_TIME
            // table.
            foreach (var time in new[] { (RESULT_TIME_LOW.SIMULATION_START_TIME, SimEngine.Instance.StartDateTime), (RESULT_TIME_LOW.SIMULATION_END_TIME, SimEngine.Instance.EndDateTime) })
                XmlDB.Instance.InsertNodeAttribute(RESULT_TABLE_TYPE.SIM_TIME.ToString(), new List<Tuple<string, string>>() { Tuple.Create(RESULT_TIME_COL.NAME.ToString(), time.Item1.ToString()), Tuple.Create(RESULT_TIME_COL.VALUE.ToString(), time.Item2.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)) });
            // Every TXNode in the model writes its own result tables into XmlDB before they are
            // collected below; OfType passes over nodes of any other type.
            foreach (TXNode node in ModelManager.Instance.SimNodes.Values.OfType<TXNode>())
                node.SaveTrafficData();

            string resultPath = Directory.GetCurrentDirectory() + "/Simulation Results";
            // CreateDirectory does nothing when the folder already exists, so no existence check
            // is needed here.
            Directory.CreateDirectory(resultPath);
            // ToList fixes the set of matching elements before any are removed at the end, so
            // removal does not disturb enumeration of RECORD's children; elements whose name is
            // not a RESULT_TABLE_TYPE member stay in XmlDB untouched.
            var results = XmlDB.Instance.SimClassNames[XML_ELEMENT.RECORD.ToString()].Elements().Where(x => Enum.IsDefined(typeof(RESULT_TABLE_TYPE), x.Name.LocalName)).ToList();
            // The matched elements still have RECORD as their parent, so LINQ to XML adds copies
            // to the new document; the name uses the unpadded M_d_H_m_s pattern, the same scheme
            // InitResultFile uses for the .db file.
            new System.Xml.Linq.XElement("XmlDB", new System.Xml.Linq.XElement(XML_ELEMENT.RECORD.ToString(), results)).Save(resultPath + "/SimResult_[" + ModelName + "]_" + DateTime.Now.ToString("M_d_H_m_s") + ".xml");
            results.ForEach(x => x.Remove()); // 다음 저장(다음 실행)은 그때 쓴 결과만
        }

        #endregion 

        #region [Upload]

        /// <summary>
        /// Creates the seven tables that the upload methods write to, and a subclass can override
        /// it to create others. The statements have no IF NOT EXISTS, so running it on a file that
        /// already holds these tables makes SQLite report an existing table and the exception
        /// propagates.
        /// </summary>
        protected virtual void CreateSimResultTables()
        {
            CreateSimResultTableColumns(RESULT_TABLE_TYPE.COMMAND_LOG);
            CreateSimResultTableColumns(RESULT_TABLE_TYPE.MR_LOG);
            CreateSimResultTableColumns(RESULT_TABLE_TYPE.PART_STEP_LOG);
            CreateSimResultTableColumns(RESULT_TABLE_TYPE.EQP_STEP_LOG);
            CreateSimResultTableColumns(RESULT_TABLE_TYPE.FACTORY_INFO);
            CreateSimResultTableColumns(RESULT_TABLE_TYPE.RESULT_TIME);
            CreateSimResultTableColumns(RESULT_TABLE_TYPE.FACTORY_INOUT_LOG);
        }

        /// <summary>
        /// Builds one CREATE TABLE statement from the column enums and runs it on
        /// SQLiteDB.Instance.Conn. The declared types follow SQLite affinity rules: nvarchar and
        /// LONGTEXT give TEXT, DOUBLE gives REAL, and DATETIME gives NUMERIC, under which the
        /// non-numeric date text written by the uploads is kept as text. It always returns true,
        /// because a failing statement throws instead.
        /// </summary>
        private bool CreateSimResultTableColumns(RESULT_TABLE_TYPE tableType)
        {
            #region [Create Table]
            string query = "CREATE TABLE ";
            switch (tableType)
            {
                case RESULT_TABLE_TYPE.COMMAND_LOG:
                    // This column order is the order the positional value list in
                    // UploadCompletedCommandTrendLog must follow, so a column added here needs a
                    // value added at the same position there.
                    query +=
                       tableType.ToString() + "(" + COMMAND_LOG_COL.ID.ToString() + " DOUBLE, " + COMMAND_LOG_COL.COMMAND_NAME.ToString() + " nvarchar(100), " + COMMAND_LOG_COL.ACTIVATED_TIME.ToString() + " DATETIME, " +
                   COMMAND_LOG_COL.COMPLETED_TIME.ToString() + " DATETIME , "
                   + COMMAND_LOG_COL.CS_NAME.ToString() + " nvarchar(100), " + COMMAND_LOG_COL.MR_ID.ToString() + " DOUBLE, "
                   + COMMAND_LOG_COL.VEHICLE_ID.ToString() + " DOUBLE, " + COMMAND_LOG_COL.FROM_STATION.ToString() + " nvarchar(100), " + COMMAND_LOG_COL.TO_STATION.ToString() + " nvarchar(100), " +
                   COMMAND_LOG_COL.PART_ID.ToString() + " DOUBLE, " + COMMAND_LOG_COL.PART_NAME.ToString() + " nvarchar(100), " + COMMAND_LOG_COL.ASSIGNED_TIME.ToString() + " DATETIME , " +
                   COMMAND_LOG_COL.LOADED_TIME.ToString() + " DATETIME , " + COMMAND_LOG_COL.WAITING_DISTANCE.ToString() + " DOUBLE, " + COMMAND_LOG_COL.TRANSFERRING_DISTANCE.ToString() + " DOUBLE, " +
                   COMMAND_LOG_COL.SCHEDULE_COST.ToString() + " DOUBLE, " + COMMAND_LOG_COL.ACQUIRE_ROUTE_ID_LIST.ToString() + " LONGTEXT, " + COMMAND_LOG_COL.ACTUAL_ROUTE_ID_LIST.ToString() + " LONGTEXT, " +
                   COMMAND_LOG_COL.LOADING_START_TIME.ToString() + " DATETIME , " + COMMAND_LOG_COL.UNLOADING_START_TIME.ToString() + " DATETIME , " + COMMAND_LOG_COL.TOTAL_TIME.ToString() + " DOUBLE, " +
                   COMMAND_LOG_COL.WAITING_TIME.ToString() + " DOUBLE, " + COMMAND_LOG_COL.TRANSFERRING_TIME.ToString() + " DOUBLE, " + COMMAND_LOG_COL.QUEUED_TIME.ToString() + " DOUBLE, " +
                   COMMAND_LOG_COL.LOADING_TIME.ToString() + " DOUBLE, " + COMMAND_LOG_COL.UNLOADING_TIME.ToString() + " DOUBLE );";
                    break;

                case RESULT_TABLE_TYPE.MR_LOG:
                    // Column order must stay in step with the values added by
                    // UploadCompletedMRTrendLog; ROUTE_ID_LIST holds the '/'-separated node IDs
                    // that SelectMRLog splits.
                    query +=
                       tableType.ToString() + "(" + MR_LOG_COL.ID.ToString() + " DOUBLE, " + MR_LOG_COL.FROM_NODE_NAME.ToString() + " nvarchar(100), " + MR_LOG_COL.TO_NODE_NAME.ToString() + " nvarchar(100), " +
                   MR_LOG_COL.PART_ID.ToString() + " DOUBLE, " + MR_LOG_COL.PART_NAME.ToString() + " nvarchar(100), " + MR_LOG_COL.ACTIVATED_TIME.ToString() + " DATETIME , " +
                   MR_LOG_COL.COMPLETED_TIME.ToString() + " DATETIME , " + MR_LOG_COL.TOTAL_TIME.ToString() + " DOUBLE, " + MR_LOG_COL.COMMAND_COUNT.ToString() + " DOUBLE, " +
                   MR_LOG_COL.WAY_POINT_COUNT.ToString() + " DOUBLE, " + MR_LOG_COL.ROUTE_ID_LIST.ToString() + " LONGTEXT );";
                    break;

                case RESULT_TABLE_TYPE.PART_STEP_LOG:
                    // Column order must stay in step with UploadCompletedPartStepTrendLog, where
                    // QUEUE_START_TIME receives the step's WipStartDateTime.
                    query +=
                       tableType.ToString() + "(" + PART_STEP_LOG_COL.STEP_ID.ToString() + " DOUBLE, " + PART_STEP_LOG_COL.STEP_NAME.ToString() + " nvarchar(100), " + PART_STEP_LOG_COL.STEP_TYPE.ToString() + " nvarchar(100), " +
                       PART_STEP_LOG_COL.EQP_ID.ToString() + " DOUBLE, " + PART_STEP_LOG_COL.EQP_NAME.ToString() + " nvarchar(100), " + PART_STEP_LOG_COL.PART_ID.ToString() + " DOUBLE, " + PART_STEP_LOG_COL.PART_NAME.ToString() + " nvarchar(100), " +
                       PART_STEP_LOG_COL.PRODUCT_ID.ToString() + " DOUBLE, " + PART_STEP_LOG_COL.PRODUCT_NAME.ToString() + " nvarchar(100), " +
                   PART_STEP_LOG_COL.QUEUE_START_TIME.ToString() + " DATETIME , "
                   + PART_STEP_LOG_COL.ASSIGNED_TIME.ToString() + " DATETIME , " + PART_STEP_LOG_COL.TRACK_IN_TIME.ToString() + " DATETIME , " + PART_STEP_LOG_COL.STEP_START_TIME.ToString() + " DATETIME , " +
                   PART_STEP_LOG_COL.STEP_END_TIME.ToString() + " DATETIME , " + PART_STEP_LOG_COL.TRACK_OUT_TIME.ToString() + " DATETIME  );";
                    break;

                case RESULT_TABLE_TYPE.EQP_STEP_LOG:
                    // Column order must stay in step with UploadCompletedEqpStepTrendLog; the part
                    // ID and name columns hold the strings produced by the EqpStep Get... methods.
                    query +=
                       tableType.ToString() + "(" + EQP_STEP_LOG_COL.STEP_ID.ToString() + " DOUBLE, " + EQP_STEP_LOG_COL.STEP_NAME.ToString() + " nvarchar(100), " + EQP_STEP_LOG_COL.STEP_GROUP.ToString() + " nvarchar(100), " +
                       EQP_STEP_LOG_COL.STEP_TYPE.ToString() + " nvarchar(100), " + EQP_STEP_LOG_COL.EQP_ID.ToString() + " DOUBLE, " + EQP_STEP_LOG_COL.EQP_NAME.ToString() + " nvarchar(100), " + EQP_STEP_LOG_COL.EQP_GROUP.ToString() + " nvarchar(100), " +
                       EQP_STEP_LOG_COL.PROCESSING_UNIT.ToString() + " nvarchar(100), " + EQP_STEP_LOG_COL.INPUT_PART_IDS.ToString() + " nvarchar(100), " + EQP_STEP_LOG_COL.INPUT_PART_NAMES.ToString() + " nvarchar(200), " +
                       EQP_STEP_LOG_COL.OUTPUT_PART_IDS.ToString() + " nvarchar(100), " + EQP_STEP_LOG_COL.OUTPUT_PART_NAMES.ToString() + " nvarchar(200), " +
                   EQP_STEP_LOG_COL.ACTIVATED_TIME.ToString() + " DATETIME , " + EQP_STEP_LOG_COL.ASSIGNED_TIME.ToString() + " DATETIME , " + EQP_STEP_LOG_COL.STEP_START_TIME.ToString() + " DATETIME , " + EQP_STEP_LOG_COL.STEP_END_TIME.ToString() + " DATETIME  );";
                    break;

                case RESULT_TABLE_TYPE.FACTORY_INFO:
                    query +=
                        tableType.ToString() + "(" + FACTORY_INFO_COL.FACTORY_NAME.ToString() + " nvarchar(100) );";
                    break;

                case RESULT_TABLE_TYPE.RESULT_TIME:
                    // Holds the name and time pairs written by UploadResultTimeTable and read back
                    // by SelectResultMain.
                    query +=
                        tableType.ToString() + "(" + RESULT_TIME_COL.NAME.ToString() + " nvarchar(100), " + RESULT_TIME_COL.SIM_TIME.ToString() + " DATETIME  );";
                    break;

                case RESULT_TABLE_TYPE.FACTORY_INOUT_LOG:
                    // Column order must stay in step with UploadFactoryInoutLog, which adds State
                    // last.
                    query +=
                        tableType.ToString() + "(" + FACTORY_INOUT_COL.INOUT_TIME.ToString() + " DATETIME , " + FACTORY_INOUT_COL.NODE_ID.ToString() + " DOUBLE, " + FACTORY_INOUT_COL.NODE_NAME.ToString() + " nvarchar(100), " +
                   FACTORY_INOUT_COL.PART_ID.ToString() + " nvarchar(100), " + FACTORY_INOUT_COL.PART_NAME.ToString() + " nvarchar(100), " + FACTORY_INOUT_COL.PRODUCT_ID.ToString() + " DOUBLE, " + FACTORY_INOUT_COL.PRODUCT_NAME.ToString() + " nvarchar(100), " +  FACTORY_INOUT_COL.STATE.ToString() + " nvarchar(100) );";
                    break;
                // Any other table type leaves the bare "CREATE TABLE " prefix, so only the seven
                // types listed above are passed in by CreateSimResultTables.
                default:
                    break;
            }
            #endregion
            SQLiteCommand createCMD = new SQLiteCommand(query, SQLiteDB.Instance.Conn);
            createCMD.ExecuteNonQuery();

            return true;
        }

        /// <summary>
        /// Turns one finished Command into a COMMAND_LOG row and writes nothing while the warm-up
        /// node reports IsWarmUp. Dates are written as invariant "yyyy-MM-dd HH:mm:ss" text, which
        /// drops milliseconds and sorts as text in time order; the quoted time bounds of the
        /// Get...Query methods rely on that ordering. Vehicle, StartStation and EndStation must be
        /// non-null, because their IDs are read without checks.
        /// </summary>
        public void UploadCompletedCommandTrendLog(Command command)
        {
            if (ModelManager.Instance.EngineWarmUpNode.IsWarmUp == true)
            {
                return;
            }

            // The list carries no column names, only positions, so this order and the COMMAND_LOG
            // CREATE string must change together.
            List<object> _valuelist = new List<object>() { };
            _valuelist.Add(command.Id);
            _valuelist.Add(command.Name);
            _valuelist.Add(command.ActivatedDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            _valuelist.Add(command.CompletedDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            _valuelist.Add(command.CSName);
            _valuelist.Add(command.MRID);
            _valuelist.Add(command.Vehicle.ID);
            _valuelist.Add(command.StartStation.ID);
            _valuelist.Add(command.EndStation.ID);
            // For these commands PART_ID gets 0 and PART_NAME the fixed text "MHSPart", which
            // SelectCommandLog later reads back into Command.PartName.
            if (FactoryManager.Instance.SIMULATION_TYPE == ENUM.ModelType.MHS || command.Part == null) // 부품 없는 명령 : 대기(READY), 충전 ...
            {
                _valuelist.Add(0);
                _valuelist.Add("MHSPart");
            }
            else
            {
                _valuelist.Add(command.Part.ID);
                _valuelist.Add(command.Part.Name);
            }
            _valuelist.Add(command.AssignedDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            _valuelist.Add(command.LoadedDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            _valuelist.Add(command.WaitingDistance);
            _valuelist.Add(command.TransferringDistance);
            _valuelist.Add(command.ScheduleCost);
            // SelectCommandLog splits both route strings on '/' and resolves each piece to a model
            // node.
            _valuelist.Add(command.AcquireRouteIDString);
            _valuelist.Add(command.ActualRouteIDString);
            _valuelist.Add(command.LoadingStartDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            _valuelist.Add(command.UnloadingStartDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            _valuelist.Add(command.TotalTime);
            _valuelist.Add(command.WaitingTime);
            _valuelist.Add(command.TransferringTime);
            _valuelist.Add(command.QueuedTime);
            _valuelist.Add(command.LoadingTime);
            _valuelist.Add(command.UnloadingTime);

            SQLiteDB.Instance.Insert(RESULT_TABLE_TYPE.COMMAND_LOG.ToString(), _valuelist);
        }

        /// <summary>
        /// Flushes the four pending lists of ModelManager.Instance.SimResultDBManager in one
        /// transaction on the shared connection: commands, then MRs, part steps and equipment
        /// steps. The lists are cleared only after Commit, so a failure rolls back every row of
        /// this flush and keeps all items for the next call. Items skipped by the warm-up check are
        /// cleared with the rest and are never written later; factory in/out events bypass this
        /// batch.
        /// </summary>
        public void UploadLogWithTransaction()
        {
            using (SQLiteTransaction trans = SQLiteDB.Instance.Conn.BeginTransaction())
            {
                try
                {
                    // This uses the instance held by ModelManager rather than this object, so if
                    // they differ, this object's own lists are neither written nor cleared.
                    foreach (Command cmd in ModelManager.Instance.SimResultDBManager.CompletedCMDList)
                    {
                        ModelManager.Instance.SimResultDBManager.UploadCompletedCommandTrendLog(cmd);
                    }

                    foreach (MR mr in ModelManager.Instance.SimResultDBManager.CompletedMRList)
                    {
                        ModelManager.Instance.SimResultDBManager.UploadCompletedMRTrendLog(mr);
                    }

                    foreach (PartStep step in ModelManager.Instance.SimResultDBManager.CompletedPartStepList)
                    {
                        ModelManager.Instance.SimResultDBManager.UploadCompletedPartStepTrendLog(step);
                    }

                    foreach (EqpStep eq in ModelManager.Instance.SimResultDBManager.CompletedEqpStepList)
                    {
                        ModelManager.Instance.SimResultDBManager.UploadCompletedEqpStepTrendLog(eq);
                    }

                    trans.Commit();

                    //트랜잭션이 완료된 결과 리스트는 제거.
                    ModelManager.Instance.SimResultDBManager.CompletedCMDList.Clear();
                    ModelManager.Instance.SimResultDBManager.CompletedMRList.Clear();
                    ModelManager.Instance.SimResultDBManager.CompletedEqpStepList.Clear();
                    ModelManager.Instance.SimResultDBManager.CompletedPartStepList.Clear();

                }
                catch (Exception)
                {
                    // Every exception, including one thrown part way through a list, ends here and
                    // is swallowed after Rollback, so callers see no error.
                    trans.Rollback();
                }
            }
        }

        /// <summary>
        /// Writes one MR_LOG row unless warm-up is active. A missing start or end node becomes an
        /// empty name instead of an exception, but Part must be non-null because its ID is read
        /// directly; PART_NAME comes from MR.PartName, not from Part.Name.
        /// </summary>
        public void UploadCompletedMRTrendLog(MR mr)
        {

            if (ModelManager.Instance.EngineWarmUpNode.IsWarmUp == true)
            {
                return;
            }

            List<object> _valuelist = new List<object>() { };
            _valuelist.Add(mr.Id);
            if (mr.StartNode != null)
            {
                _valuelist.Add(mr.StartNode.Name);
            }
            else
            {
                _valuelist.Add(string.Empty);
            }

            if (mr.EndNode != null)
            {
                _valuelist.Add(mr.EndNode.Name);
            }
            else
            {
                _valuelist.Add(string.Empty);
            }


            _valuelist.Add(mr.Part.ID);
            _valuelist.Add(mr.PartName);
            _valuelist.Add(mr.ActivatedDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            _valuelist.Add(mr.CompletedDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            _valuelist.Add(mr.TotalTime);
            _valuelist.Add(mr.CommandCount);
            _valuelist.Add(mr.WayPointCount);
            // SelectMRLog splits this string on '/' and resolves each piece to a TXNode when
            // rebuilding the route.
            _valuelist.Add(mr.RouteIDString);

            SQLiteDB.Instance.Insert(RESULT_TABLE_TYPE.MR_LOG.ToString(), _valuelist);
        }

        /// <summary>
        /// Writes one PART_STEP_LOG row unless warm-up is active. WipStartDateTime goes into
        /// QUEUE_START_TIME, the column GetPartStepLogQuery filters on, so the moment a part
        /// started waiting decides which time window returns the step.
        /// </summary>
        public void UploadCompletedPartStepTrendLog(PartStep partStep)
        {
            if (ModelManager.Instance.EngineWarmUpNode.IsWarmUp == true)
            {
                return;
            }

            List<object> _valuelist = new List<object>() { };
            _valuelist.Add(partStep.StepID);
            _valuelist.Add(partStep.StepName);
            _valuelist.Add(partStep.StepType);
            _valuelist.Add(partStep.EqpID);
            _valuelist.Add(partStep.EqpName);
            _valuelist.Add(partStep.PartID);
            _valuelist.Add(partStep.PartName);
            _valuelist.Add(partStep.ProductID);
            _valuelist.Add(partStep.ProductName);
            _valuelist.Add(partStep.WipStartDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            _valuelist.Add(partStep.AssignedDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            _valuelist.Add(partStep.TrackInDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            _valuelist.Add(partStep.StepStartDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            _valuelist.Add(partStep.StepEndDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            _valuelist.Add(partStep.TrackOutDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));


            SQLiteDB.Instance.Insert(RESULT_TABLE_TYPE.PART_STEP_LOG.ToString(), _valuelist);
        }

        /// <summary>
        /// Writes one EQP_STEP_LOG row unless warm-up is active. Before adding them, it refreshes
        /// the four String... part properties on the EqpStep from their Get... methods, so the
        /// upload also changes the object and leaves it holding the same strings that were stored.
        /// </summary>
        public void UploadCompletedEqpStepTrendLog(EqpStep eqpStep)
        {

            if (ModelManager.Instance.EngineWarmUpNode.IsWarmUp == true)
            {
                return;
            }

            List<object> _valuelist = new List<object>() { };
            _valuelist.Add(eqpStep.StepID);
            _valuelist.Add(eqpStep.StepName);
            _valuelist.Add(eqpStep.StepGroup);
            _valuelist.Add(eqpStep.StepType);

            _valuelist.Add(eqpStep.EqpID);
            _valuelist.Add(eqpStep.EqpName);
            _valuelist.Add(eqpStep.EqpGroup);
            _valuelist.Add(eqpStep.ProcessingUnit);

            eqpStep.StringInputPartIDs = eqpStep.GetStringInputPartIDs();
            eqpStep.StringInputPartNames = eqpStep.GetStringInputPartNames();
            _valuelist.Add(eqpStep.StringInputPartIDs);
            _valuelist.Add(eqpStep.StringInputPartNames);

            eqpStep.StringOutputPartIDs = eqpStep.GetStringOutputPartIDs();
            eqpStep.StringOutputPartNames = eqpStep.GetStringOutputPartNames();
            _valuelist.Add(eqpStep.StringOutputPartIDs);
            _valuelist.Add(eqpStep.StringOutputPartNames);

            // Only these four times are stored for an equipment step, each cut to whole seconds by
            // the format.
            _valuelist.Add(eqpStep.ActivatedDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            _valuelist.Add(eqpStep.AssignedDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            _valuelist.Add(eqpStep.StepStartDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            _valuelist.Add(eqpStep.StepEndDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));

            SQLiteDB.Instance.Insert(RESULT_TABLE_TYPE.EQP_STEP_LOG.ToString(), _valuelist);
        }

        /// <summary>
        /// Writes one FACTORY_INOUT_LOG row at once, outside the transaction batch, unless warm-up
        /// is active; State becomes the value SelectFactoryInoutLog returns for each entry.
        /// </summary>
        public void UploadFactoryInoutLog(FactoryInout factoryInout)
        {
            if (ModelManager.Instance.EngineWarmUpNode.IsWarmUp == true)
            {
                return;
            }

            List<object> _valuelist = new List<object>() { };
            
            _valuelist.Add(factoryInout.InoutTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            _valuelist.Add(factoryInout.NodeID);
            _valuelist.Add(factoryInout.NodeName);
            _valuelist.Add(factoryInout.PartID);
            _valuelist.Add(factoryInout.PartName);
            _valuelist.Add(factoryInout.ProductID);
            _valuelist.Add(factoryInout.ProductName);
            _valuelist.Add(factoryInout.State);

            SQLiteDB.Instance.Insert(RESULT_TABLE_TYPE.FACTORY_INOUT_LOG.ToString(), _valuelist);
        }
        /// <summary>
        /// Writes two RESULT_TIME rows from SimEngine's StartDateTime and EndDateTime as they stand
        /// when it runs; CreateSimResults calls it right after the tables are created, and
        /// SelectResultMain reads these rows back by name.
        /// </summary>
        public void UploadResultTimeTable()
        {
            List<object> _valuelist = new List<object>() { };

            _valuelist.Add(RESULT_TIME_LOW.SIMULATION_START_TIME.ToString());
            _valuelist.Add(SimEngine.Instance.StartDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            SQLiteDB.Instance.Insert(RESULT_TABLE_TYPE.RESULT_TIME.ToString(), _valuelist);
            // Clear lets the same list be reused, so the end-time insert carries two values, not
            // four.
            _valuelist.Clear();

            _valuelist.Add(RESULT_TIME_LOW.SIMULATION_END_TIME.ToString());
            _valuelist.Add(SimEngine.Instance.EndDateTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            SQLiteDB.Instance.Insert(RESULT_TABLE_TYPE.RESULT_TIME.ToString(), _valuelist);
        }

        #endregion

        #region [Select]

        /// <summary>
        /// Reads COMMAND_LOG rows whose ACTIVATED_TIME lies in [fromTime, toTime) and that match
        /// the CS filters, and rebuilds a Command for each. isLoad picks a connection set, but only
        /// local copies are passed to ConnectDB by reference, so the fields are not changed and the
        /// query runs on whatever the local conn holds afterwards. If ConnectDB returns false, an
        /// empty dictionary comes back. Stored vehicle, station and route IDs are resolved through
        /// ModelManager, so the current model must contain them.
        /// </summary>
        public Dictionary<Command,string> SelectCommandLog(DateTime fromTime, DateTime toTime, string selectedCSName, List<string> selectedSubCSName, bool isLoad)
        {
            Dictionary<Command, string> commandLogList = new Dictionary<Command, string>();

            string connString;
            string dbPath;
            SQLiteConnection conn;

            if (isLoad)
            {
                connString = _Load_connString;
                dbPath = _LoadDBPath;
                conn = _Load_conn;
            }
            else
            {
                connString = _connString;
                dbPath = _DBPath;
                conn = _conn;
            }


            if (SQLiteDB.Instance.ConnectDB(ref connString, ref dbPath, ref conn))
            {
                string query = string.Empty;

                SQLiteCommand selCMD = new SQLiteCommand(GetCommandLogQuery(fromTime, toTime, selectedCSName, selectedSubCSName, RESULT_TABLE_TYPE.COMMAND_LOG.ToString()), conn);
                selCMD.ExecuteNonQuery();
                SQLiteDataReader rdr = selCMD.ExecuteReader();
                while (rdr.Read())
                {
                    // Each value is read as text and then converted; a NULL column gives an empty
                    // string, on which the numeric and date conversions throw FormatException.
                    double id = Convert.ToDouble(rdr[COMMAND_LOG_COL.ID.ToString()].ToString());
                    string name = rdr[COMMAND_LOG_COL.COMMAND_NAME.ToString()].ToString();
                    DateTime activeTime = Convert.ToDateTime(rdr[COMMAND_LOG_COL.ACTIVATED_TIME.ToString()].ToString());
                    DateTime compltedTime = Convert.ToDateTime(rdr[COMMAND_LOG_COL.COMPLETED_TIME.ToString()].ToString());
                    string _csName = rdr[COMMAND_LOG_COL.CS_NAME.ToString()].ToString();
                    double _mrID = Convert.ToDouble(rdr[COMMAND_LOG_COL.MR_ID.ToString()].ToString());
                    uint _csVehicleID = Convert.ToUInt16(rdr[COMMAND_LOG_COL.VEHICLE_ID.ToString()].ToString());
                    uint from = Convert.ToUInt16(rdr[COMMAND_LOG_COL.FROM_STATION.ToString()].ToString());
                    uint to = Convert.ToUInt16(rdr[COMMAND_LOG_COL.TO_STATION.ToString()].ToString());
                    DateTime _assignedTime = Convert.ToDateTime(rdr[COMMAND_LOG_COL.ASSIGNED_TIME.ToString()].ToString());
                    DateTime _loadTime = Convert.ToDateTime(rdr[COMMAND_LOG_COL.LOADED_TIME.ToString()].ToString());
                    double _waiting = Convert.ToDouble(rdr[COMMAND_LOG_COL.WAITING_DISTANCE.ToString()].ToString());
                    double _transfer = Convert.ToDouble(rdr[COMMAND_LOG_COL.TRANSFERRING_DISTANCE.ToString()].ToString());
                    double _scheduleCost = Convert.ToDouble(rdr[COMMAND_LOG_COL.SCHEDULE_COST.ToString()].ToString());
                    string _aRouteIDList = rdr[COMMAND_LOG_COL.ACQUIRE_ROUTE_ID_LIST.ToString()].ToString();
                    string _arouteIDList = rdr[COMMAND_LOG_COL.ACTUAL_ROUTE_ID_LIST.ToString()].ToString();
                    DateTime _loadingStartTime = Convert.ToDateTime(rdr[COMMAND_LOG_COL.LOADING_START_TIME.ToString()].ToString());
                    DateTime _unloadingStartTime = Convert.ToDateTime(rdr[COMMAND_LOG_COL.UNLOADING_START_TIME.ToString()].ToString());
                    double _total = Convert.ToDouble(rdr[COMMAND_LOG_COL.TOTAL_TIME.ToString()].ToString());
                    double _waitingsTime = Convert.ToDouble(rdr[COMMAND_LOG_COL.WAITING_TIME.ToString()].ToString());
                    double _transferTime = Convert.ToDouble(rdr[COMMAND_LOG_COL.TRANSFERRING_TIME.ToString()].ToString());
                    double _queuedTime = Convert.ToDouble(rdr[COMMAND_LOG_COL.QUEUED_TIME.ToString()].ToString());
                    double _loadingTime = Convert.ToDouble(rdr[COMMAND_LOG_COL.LOADING_TIME.ToString()].ToString());
                    double _unloadingTime = Convert.ToDouble(rdr[COMMAND_LOG_COL.UNLOADING_TIME.ToString()].ToString());
                    string partName = rdr[COMMAND_LOG_COL.PART_NAME.ToString()].ToString();

                    // IDs were stored in DOUBLE columns and come back through a double;
                    // Convert.ToUInt32 rounds any fraction to the nearest integer and throws for
                    // negative values.
                    Command cmd = new Command(Convert.ToUInt32(id));
                    cmd.Name = name;
                    cmd.MRID = Convert.ToUInt32(_mrID);
                    cmd.CSName = _csName;
                    cmd.ActivatedDateTime = activeTime;
                    cmd.CompletedDateTime = compltedTime;
                    cmd.AssignedDateTime = _assignedTime;
                    cmd.LoadedDateTime = _loadTime;
                    // PART_ID is not read back, only the part name, which is "MHSPart" for rows
                    // written without a part.
                    cmd.PartName = partName;

                    // Pieces are separated by '/' and empty pieces are skipped, so "12/15/" yields
                    // nodes 12 and 15. Each piece must parse as uint, and the direct cast throws
                    // InvalidCastException if the node is not a TransportLine; AcquireRoute stays
                    // null when the string holds no IDs.
                    string[] acquires = _aRouteIDList.Split('/');
                    foreach (string acq in acquires)
                    {
                        if (acq == "") continue;
                        TransportLine tl = (TransportLine)ModelManager.Instance.GetSimNodebyID(Convert.ToUInt32(acq));
                        if (cmd.AcquireRoute == null)
                            cmd.AcquireRoute = new List<TransportLine>();
                        cmd.AcquireRoute.Add(tl);
                    }

                    string[] routes = _arouteIDList.Split('/');
                    foreach (string route in routes)
                    {
                        if (route == "") continue;
                        // Here 'as' gives null for a node that is not a TransportLine, and that
                        // null is added to ActualRoute instead of throwing.
                        TransportLine tl = ModelManager.Instance.GetSimNodebyID(Convert.ToUInt32(route)) as TransportLine;
                        if (cmd.ActualRoute == null)
                            cmd.ActualRoute = new List<TransportLine>();
                        cmd.ActualRoute.Add(tl);
                    }

                    cmd.LoadingStartDateTime = _loadingStartTime;
                    cmd.UnloadingStartDateTime = _unloadingStartTime;
                    cmd.WaitingDistance = _waiting;
                    cmd.TransferringDistance = _transfer;
                    cmd.ScheduleCost = _scheduleCost;
                    // The SimNodes indexer throws KeyNotFoundException for an ID missing from the
                    // loaded model, and each cast throws if the node has another type.
                    cmd.Vehicle = (Vehicle)ModelManager.Instance.SimNodes[_csVehicleID];
                    cmd.StartStation = (Station)ModelManager.Instance.SimNodes[from];
                    cmd.EndStation = (Station)ModelManager.Instance.SimNodes[to];


                    // Add throws ArgumentException if an equal key is already present; the value
                    // stored with each command is its name.
                    commandLogList.Add(cmd, name);
                }
                rdr.Close();
                selCMD.Dispose();
            }

            return commandLogList;
        }

        /// <summary>
        /// Reads MR_LOG rows activated in [fromTime, toTime) that match the start node filter and,
        /// unless isEndBtn is true, the end node filter, and rebuilds an MR for each, keyed to its
        /// numeric ID. With isEndBtn true the end filter is left out, and _endMRNames is cleared
        /// and refilled with the distinct end nodes of the returned rows, so the end list offers
        /// only destinations reached from the chosen starts.
        /// </summary>
        public Dictionary<MR, double> SelectMRLog(DateTime fromTime, DateTime toTime,
                List<string> selectedStartMRName, List<string> selectedEndMRName,
                bool isLoad, bool isEndBtn)
        {
            Dictionary<MR, double> mrLogList = new Dictionary<MR, double>();

            string connString;
            string dbPath;
            SQLiteConnection conn;

            if (isLoad)
            {
                connString = _Load_connString;
                dbPath = _LoadDBPath;
                conn = _Load_conn;
            }
            else
            {
                connString = _connString;
                dbPath = _DBPath;
                conn = _conn;
            }


            if (SQLiteDB.Instance.ConnectDB(ref connString, ref dbPath, ref conn))
            {
                double id = 0;
                DateTime activeTime;
                DateTime compltedTime;
                uint _commandConunt;
                uint _waypointCount = 0;

                string _fromNodeName = string.Empty;
                string _toNodeName = string.Empty;
                string _partName = string.Empty;
                string _routeIDList = string.Empty;

                string queryString = string.Empty;

                // Both branches build the same query string, since GetMRLogQuery itself reacts to
                // isEndBtn; the branches differ only in clearing _endMRNames.
                if (isEndBtn == true)
                {
                    queryString = GetMRLogQuery(fromTime, toTime,
                        selectedStartMRName, selectedEndMRName, RESULT_TABLE_TYPE.MR_LOG.ToString(), isEndBtn);
                    // The list is cleared before the rows are read, so afterwards it holds only
                    // end nodes found in this result.
                    _endMRNames.Clear();
                }
                else
                {
                    queryString = GetMRLogQuery(fromTime, toTime,
                        selectedStartMRName, selectedEndMRName, RESULT_TABLE_TYPE.MR_LOG.ToString(), isEndBtn);
                }

                SQLiteCommand selCMD = new SQLiteCommand(queryString, conn);
                selCMD.ExecuteNonQuery();
                SQLiteDataReader rdr = selCMD.ExecuteReader();
                while (rdr.Read())
                {
                    id = Convert.ToDouble(rdr[MR_LOG_COL.ID.ToString()].ToString());
                    activeTime = Convert.ToDateTime(rdr[MR_LOG_COL.ACTIVATED_TIME.ToString()].ToString());
                    compltedTime = Convert.ToDateTime(rdr[MR_LOG_COL.COMPLETED_TIME.ToString()].ToString());
                    _commandConunt = Convert.ToUInt32(rdr[MR_LOG_COL.COMMAND_COUNT.ToString()].ToString());
                    _fromNodeName = rdr[MR_LOG_COL.FROM_NODE_NAME.ToString()].ToString();
                    _toNodeName = rdr[MR_LOG_COL.TO_NODE_NAME.ToString()].ToString();
                    // PART_ID must parse as an unsigned number or this row throws.
                    uint _partID = Convert.ToUInt32(rdr[MR_LOG_COL.PART_ID.ToString()].ToString());
                    _partName = rdr[MR_LOG_COL.PART_NAME.ToString()].ToString();
                    _waypointCount = Convert.ToUInt32(rdr[MR_LOG_COL.WAY_POINT_COUNT.ToString()].ToString());
                    string _routeID = rdr[MR_LOG_COL.ROUTE_ID_LIST.ToString()].ToString();

                    MR mr = new MR(Convert.ToUInt32(id));
                    mr.ActivatedDateTime = activeTime;
                    mr.CompletedDateTime = compltedTime;
                    mr.CommandCount = _commandConunt;
                    mr.StartNodeName = _fromNodeName;
                    mr.EndNodeName = _toNodeName;
                    mr.PartName = _partName;
                    mr.WayPointCount = _waypointCount;
                    // Contains keeps each end node name once, in the order the rows first reveal
                    // it.
                    if (isEndBtn == true && _endMRNames.Contains(mr.EndNodeName) == false)
                    {
                        _endMRNames.Add(mr.EndNodeName);
                    }

                    // Route pieces are '/'-separated with empties skipped; each piece must resolve
                    // to a TXNode, because the cast throws for any other node type.
                    string[] routes = _routeID.Split('/');
                    foreach (string route in routes)
                    {
                        if (route == "") continue;

                        TXNode node = (TXNode)ModelManager.Instance.GetSimNodebyID(Convert.ToUInt32(route));
                        mr.Route.Add(node);
                    }

                    // The value repeats the ID from the key; Add throws for a key that is already
                    // present.
                    mrLogList.Add(mr, id);
                }
                rdr.Close();
                selCMD.Dispose();
            }

            return mrLogList;
        }

        /// <summary>
        /// Reads PART_STEP_LOG rows whose QUEUE_START_TIME lies in [fromTime, toTime), optionally
        /// filtered on step, product or equipment names as chosen by isStep and isProduct, and
        /// rebuilds a PartStep for each. Each entry's value is a label: part P with ID 7 at step S1
        /// gives "P-7-S1-" followed by the queue start time in yyyy-MM-dd HH:mm:ss.
        /// </summary>
        public Dictionary<PartStep, string> SelectPartStepLog(DateTime fromTime, DateTime toTime, List<string> selectedEqpName, bool isLoad, bool isStep = false, bool isProduct = false)
        {
            Dictionary<PartStep, string> partStepLogList = new Dictionary<PartStep, string>();

            string connString;
            string dbPath;
            SQLiteConnection conn;

            if (isLoad)
            {
                connString = _Load_connString;
                dbPath = _LoadDBPath;
                conn = _Load_conn;
            }
            else
            {
                connString = _connString;
                dbPath = _DBPath;
                conn = _conn;
            }

            if (SQLiteDB.Instance.ConnectDB(ref connString, ref dbPath, ref conn))
            {
                string query = string.Empty;
                string stepName = string.Empty;
                STEP_TYPE stepType;
                uint eqpID;
                string eqpName = string.Empty;
                uint partID;
                string partName = string.Empty;
                uint productID;
                string productName = string.Empty;
                DateTime wipStartTime;
                DateTime assignedTime;
                DateTime trackInTime;
                DateTime stepStartTime;
                DateTime stepEndTime;
                DateTime trackOutTime;

                // The query filters on QUEUE_START_TIME, which holds WipStartDateTime, so steps
                // are windowed by when they began waiting, not by when processing started.
                SQLiteCommand selCMD = new SQLiteCommand(GetPartStepLogQuery(fromTime, toTime, selectedEqpName, RESULT_TABLE_TYPE.PART_STEP_LOG.ToString(), isStep, isProduct), conn);
                selCMD.ExecuteNonQuery();
                SQLiteDataReader rdr = selCMD.ExecuteReader();

                while (rdr.Read())
                {
                    uint stepID = Convert.ToUInt32(rdr[PART_STEP_LOG_COL.STEP_ID.ToString()].ToString());
                    stepName = rdr[PART_STEP_LOG_COL.STEP_NAME.ToString()].ToString();
                    // Enum.Parse throws ArgumentException when the stored text is neither a
                    // STEP_TYPE name nor a number.
                    stepType = (STEP_TYPE)Enum.Parse(typeof(STEP_TYPE), rdr[PART_STEP_LOG_COL.STEP_TYPE.ToString()].ToString());
                    eqpID = Convert.ToUInt32(rdr[PART_STEP_LOG_COL.EQP_ID.ToString()].ToString());
                    eqpName = rdr[PART_STEP_LOG_COL.EQP_NAME.ToString()].ToString();
                    partID = Convert.ToUInt32(rdr[PART_STEP_LOG_COL.PART_ID.ToString()].ToString());
                    partName = rdr[PART_STEP_LOG_COL.PART_NAME.ToString()].ToString();
                    productID = Convert.ToUInt32(rdr[PART_STEP_LOG_COL.PRODUCT_ID.ToString()].ToString());
                    productName = rdr[PART_STEP_LOG_COL.PRODUCT_NAME.ToString()].ToString();
                    wipStartTime = Convert.ToDateTime(rdr[PART_STEP_LOG_COL.QUEUE_START_TIME.ToString()].ToString());
                    assignedTime = Convert.ToDateTime(rdr[PART_STEP_LOG_COL.ASSIGNED_TIME.ToString()].ToString());
                    trackInTime = Convert.ToDateTime(rdr[PART_STEP_LOG_COL.TRACK_IN_TIME.ToString()].ToString());
                    stepStartTime = Convert.ToDateTime(rdr[PART_STEP_LOG_COL.STEP_START_TIME.ToString()].ToString());
                    stepEndTime = Convert.ToDateTime(rdr[PART_STEP_LOG_COL.STEP_END_TIME.ToString()].ToString());
                    trackOutTime = Convert.ToDateTime(rdr[PART_STEP_LOG_COL.TRACK_OUT_TIME.ToString()].ToString());

                    PartStep step = new PartStep
                        (stepID, stepName, stepType,
                        eqpID, eqpName, partID, partName, productID, productName);
                    step.WipStartDateTime = wipStartTime;
                    step.AssignedDateTime = assignedTime;
                    step.TrackInDateTime = trackInTime;
                    step.StepStartDateTime = stepStartTime;
                    step.StepEndDateTime = stepEndTime;
                    step.TrackOutDateTime = trackOutTime;

                    partStepLogList.Add(step, partName + "-" + partID.ToString() + "-" + stepName + "-" + wipStartTime.ToString("yyyy-MM-dd HH:mm:ss"));
                }
                rdr.Close();
                selCMD.Dispose();
            }

            return partStepLogList;
        }

        /// <summary>
        /// Reads EQP_STEP_LOG rows activated in [fromTime, toTime). selectedGroupByName filters on
        /// EQP_GROUP or STEP_GROUP depending on isEqpGroup, and selectedGroupName adds an EQP_NAME
        /// filter only when isCheckGroup is true. The stored part ID and name strings go unchanged
        /// into the EqpStep constructor, and each value is a label of equipment name, equipment ID,
        /// step name and activation time joined by '-'.
        /// </summary>
        public Dictionary<EqpStep, string> SelectEqpStepLog(DateTime fromTime, DateTime toTime, List<string> selectedGroupByName, List<string> selectedGroupName, bool isLoad, bool isEqpGroup = false, bool isCheckGroup = false)
        {
            Dictionary<EqpStep, string> eqpStepLogList = new Dictionary<EqpStep, string>();

            string connString;
            string dbPath;
            SQLiteConnection conn;

            if (isLoad)
            {
                connString = _Load_connString;
                dbPath = _LoadDBPath;
                conn = _Load_conn;
            }
            else
            {
                connString = _connString;
                dbPath = _DBPath;
                conn = _conn;
            }

            if (SQLiteDB.Instance.ConnectDB(ref connString, ref dbPath, ref conn))
            {
                string query = string.Empty;
                string stepName;
                string stepGroup;
                STEP_TYPE stepType;
                uint eqpID;
                string eqpName;
                string eqpGroup;
                string processingUnit;
                string inputPartIDs;
                string inputPartNames;
                string outputPartIDs;
                string outputPartNames;
                DateTime activatedTime;
                DateTime assignedTime;
                DateTime stepStartTime;
                DateTime stepEndTime;

                SQLiteCommand selCMD = new SQLiteCommand(GetEqpStepLogQuery(fromTime, toTime, selectedGroupByName, selectedGroupName, RESULT_TABLE_TYPE.EQP_STEP_LOG.ToString(), isEqpGroup, isCheckGroup), conn);
                selCMD.ExecuteNonQuery();
                SQLiteDataReader rdr = selCMD.ExecuteReader();

                while (rdr.Read())
                {
                    uint stepID = Convert.ToUInt32(rdr[EQP_STEP_LOG_COL.STEP_ID.ToString()].ToString());
                    stepName = rdr[EQP_STEP_LOG_COL.STEP_NAME.ToString()].ToString();
                    stepGroup = rdr[EQP_STEP_LOG_COL.STEP_GROUP.ToString()].ToString();
                    // Enum.Parse throws ArgumentException when STEP_TYPE text is neither a member
                    // name nor a number.
                    stepType = (STEP_TYPE)Enum.Parse(typeof(STEP_TYPE), rdr[EQP_STEP_LOG_COL.STEP_TYPE.ToString()].ToString());
                    eqpID = Convert.ToUInt32(rdr[EQP_STEP_LOG_COL.EQP_ID.ToString()].ToString());
                    eqpName = rdr[EQP_STEP_LOG_COL.EQP_NAME.ToString()].ToString();
                    eqpGroup = rdr[EQP_STEP_LOG_COL.EQP_GROUP.ToString()].ToString();
                    processingUnit = rdr[EQP_STEP_LOG_COL.PROCESSING_UNIT.ToString()].ToString();
                    inputPartIDs = rdr[EQP_STEP_LOG_COL.INPUT_PART_IDS.ToString()].ToString();
                    inputPartNames = rdr[EQP_STEP_LOG_COL.INPUT_PART_NAMES.ToString()].ToString();
                    outputPartIDs = rdr[EQP_STEP_LOG_COL.OUTPUT_PART_IDS.ToString()].ToString();
                    outputPartNames = rdr[EQP_STEP_LOG_COL.OUTPUT_PART_NAMES.ToString()].ToString();
                    activatedTime = Convert.ToDateTime(rdr[EQP_STEP_LOG_COL.ACTIVATED_TIME.ToString()].ToString());
                    assignedTime = Convert.ToDateTime(rdr[EQP_STEP_LOG_COL.ASSIGNED_TIME.ToString()].ToString());
                    stepStartTime = Convert.ToDateTime(rdr[EQP_STEP_LOG_COL.STEP_START_TIME.ToString()].ToString());
                    stepEndTime = Convert.ToDateTime(rdr[EQP_STEP_LOG_COL.STEP_END_TIME.ToString()].ToString());

                    EqpStep eqp = new EqpStep
                        (stepID, stepName, stepGroup, stepType,
                        eqpID, eqpName, eqpGroup, processingUnit,
                        inputPartIDs, inputPartNames, outputPartIDs, outputPartNames);
                    eqp.ActivatedDateTime = activatedTime;
                    eqp.AssignedDateTime = assignedTime;
                    eqp.StepStartDateTime = stepStartTime;
                    eqp.StepEndDateTime = stepEndTime;

                    eqpStepLogList.Add(eqp, eqpName + "-" + eqpID.ToString() + "-" + stepName + "-" + activatedTime.ToString("yyyy-MM-dd HH:mm:ss"));
                }
                rdr.Close();
                selCMD.Dispose();
            }

            return eqpStepLogList;
        }

        /// <summary>
        /// Reads FACTORY_INOUT_LOG rows whose INOUT_TIME lies in [fromTime, toTime), filtered on
        /// NODE_NAME when isNode is true and on PRODUCT_NAME otherwise, and returns each
        /// FactoryInout with its State text as the value.
        /// </summary>
        public Dictionary<FactoryInout, string> SelectFactoryInoutLog(DateTime fromTime, DateTime toTime, List<string> SelectedNodeInoutNames, bool isLoad, bool isNode = false)
        {
            Dictionary<FactoryInout, string> factoryInoutLogList = new Dictionary<FactoryInout, string>();
            List<Object> _valueList = new List<object>();

            string connString;
            string dbPath;
            SQLiteConnection conn;

            if (isLoad)
            {
                connString = _Load_connString;
                dbPath = _LoadDBPath;
                conn = _Load_conn;
            }
            else
            {
                connString = _connString;
                dbPath = _DBPath;
                conn = _conn;
            }

            if (SQLiteDB.Instance.ConnectDB(ref connString, ref dbPath, ref conn))
            {
                string query = string.Empty;
                DateTime inoutTime;
                uint nodeID;
                string nodeName;
                string partID;
                string partName;
                string state;
                uint productID;
                string productName;

                SQLiteCommand selCMD = new SQLiteCommand(GetFactoryInoutLogQuery(fromTime, toTime, SelectedNodeInoutNames, RESULT_TABLE_TYPE.FACTORY_INOUT_LOG.ToString(), isNode), conn);
                selCMD.ExecuteNonQuery();
                SQLiteDataReader rdr = selCMD.ExecuteReader();

                while (rdr.Read())
                {
                    inoutTime = Convert.ToDateTime(rdr[FACTORY_INOUT_COL.INOUT_TIME.ToString()].ToString());
                    // NODE_ID and PRODUCT_ID must parse as uint, while PART_ID stays text to match
                    // its nvarchar column.
                    nodeID = Convert.ToUInt32(rdr[FACTORY_INOUT_COL.NODE_ID.ToString()].ToString());
                    nodeName = rdr[FACTORY_INOUT_COL.NODE_NAME.ToString()].ToString();
                    partID = rdr[FACTORY_INOUT_COL.PART_ID.ToString()].ToString();
                    partName = rdr[FACTORY_INOUT_COL.PART_NAME.ToString()].ToString();
                    state = rdr[FACTORY_INOUT_COL.STATE.ToString()].ToString();
                    productID = Convert.ToUInt32(rdr[FACTORY_INOUT_COL.PRODUCT_ID.ToString()].ToString());
                    productName = rdr[FACTORY_INOUT_COL.PRODUCT_NAME.ToString()].ToString();

                    FactoryInout factoryInout = new FactoryInout
                        (inoutTime, nodeID, nodeName,
                        partID, partName, state, productID, productName);

                    factoryInoutLogList.Add(factoryInout, state);
                    object[] factoryInouts = new object[] {inoutTime, nodeID, nodeName, partID, partName, state, productID, productName };
                    _valueList.Add(factoryInouts);
                }

                rdr.Close();
                selCMD.Dispose();
            }

            return factoryInoutLogList;
        }

        #endregion

        #region [Get Commnad Row]

        /// <summary>
        /// Wraps a value in double quotes and doubles every double quote inside it, so ab"c becomes
        /// "ab""c" and null becomes "". Every name filter in the query builders goes through it.
        /// </summary>
        private static string QuoteValue(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Builds a SELECT over a half-open ACTIVATED_TIME window: with fromTime 10:00:00 and
        /// toTime 11:00:00, a row stamped 10:00:00 is included and one stamped 11:00:00 is not. The
        /// bounds use the same yyyy-MM-dd HH:mm:ss shape as the stored text, so comparing text
        /// follows time order. csName and selectedCSNames each add an independent condition, and
        /// both must hold.
        /// </summary>
        public string GetCommandLogQuery(DateTime fromTime, DateTime toTime, string csName, List<string> selectedCSNames, string tableName)
        {
            string queryString =
                "SELECT * FROM " + tableName + " WHERE " + COMMAND_LOG_COL.ACTIVATED_TIME.ToString() + " >= '" + fromTime.ToString("yyyy-MM-dd HH:mm:ss") + "'" +
                " AND " + COMMAND_LOG_COL.ACTIVATED_TIME.ToString() + " < '" + toTime.ToString("yyyy-MM-dd HH:mm:ss") + "'";

            // A null csName passes both tests, and QuoteValue turns it into an empty quoted value.
            if (csName != string.Empty && csName != "ALL")
            {
                queryString += " AND " + COMMAND_LOG_COL.CS_NAME.ToString() + " = " + QuoteValue(csName);
            }

            // Unlike the other builders, this one does not skip "ALL": each entry becomes an
            // equality. For example, ["A","B"] appends AND ( CS_NAME = "A" OR CS_NAME = "B") .
            if (selectedCSNames.Count > 1) // ALL 오직 1개 뿐일 경우 selectedCSNames.Count == 1
            {
                queryString += " AND ( ";
                foreach (string subcs in selectedCSNames)
                {
                    queryString += COMMAND_LOG_COL.CS_NAME.ToString() + " = " + QuoteValue(subcs);
                    if (subcs != selectedCSNames.Last())
                    {
                        queryString += " OR ";
                    }
                }

                queryString += ") ";
            }

            return queryString;
        }

        /// <summary>
        /// Uses the same half-open ACTIVATED_TIME window as the command query, plus an OR group on
        /// FROM_NODE_NAME and, when isEndbtn is false and the start list is non-empty, one on
        /// TO_NODE_NAME. Any entry whose text contains "ALL" anywhere is skipped, and a group is
        /// written only if at least one other entry remains.
        /// </summary>
        public string GetMRLogQuery(DateTime fromTime, DateTime toTime,
            List<string> selectedStartMRName, List<string> selectedEndMRName, string tableName, bool isEndbtn)
        {

            string queryString =
                "SELECT * FROM " + tableName + " WHERE " + MR_LOG_COL.ACTIVATED_TIME.ToString() + " >= '" + fromTime.ToString("yyyy-MM-dd HH:mm:ss") + "'" +
                " AND " + MR_LOG_COL.ACTIVATED_TIME.ToString() + " < '" + toTime.ToString("yyyy-MM-dd HH:mm:ss") + "'";

            // Start names ["ALL","A","B"] give AND ( FROM_NODE_NAME = "A" OR FROM_NODE_NAME = "B")
            // , while ["ALL"] alone adds no start filter.
            if (selectedStartMRName.Any(name => !name.Contains("ALL")))
            {
                queryString += " AND ( ";
                foreach (string selectedMRName in selectedStartMRName)
                {
                    if (selectedMRName.Contains("ALL") == true)
                    {
                        continue;
                    }
                    queryString += MR_LOG_COL.FROM_NODE_NAME.ToString() + " = " + QuoteValue(selectedMRName);
                    // The separator test compares against the last entry that does not contain
                    // "ALL", so a trailing "ALL" entry leaves no dangling OR.
                    if (selectedMRName != selectedStartMRName.Last(name => !name.Contains("ALL")))
                    {
                        queryString += " OR ";
                    }
                }
                queryString += ") ";
            }
            // With isEndbtn true the end group is left out, because SelectMRLog then rebuilds the
            // end list from every end reached by the chosen starts.
            if (selectedEndMRName.Any(name => !name.Contains("ALL")) && isEndbtn == false && selectedStartMRName.Count > 0)
            {
                queryString += " AND ( ";
                foreach (string selectedMRName in selectedEndMRName)
                {
                    if (selectedMRName.Contains("ALL") == true)
                    {
                        continue;
                    }

                    queryString += MR_LOG_COL.TO_NODE_NAME.ToString() + " = " + QuoteValue(selectedMRName);
                    if (selectedMRName != selectedEndMRName.Last(name => !name.Contains("ALL")))
                    {
                        queryString += " OR ";
                    }
                }
                queryString += ") ";
            }
            return queryString;
        }

        /// <summary>
        /// Filters QUEUE_START_TIME to [fromTime, toTime) and, when any entry lacks "ALL", adds an
        /// IN list over one column: STEP_NAME when only isStep is set, PRODUCT_NAME when only
        /// isProduct is set, and EQP_NAME when neither or both are set.
        /// </summary>
        public string GetPartStepLogQuery(DateTime fromTime, DateTime toTime, List<string> selectedEqpNames, string tableName, bool isStep, bool isProduct)
        {
            string queryString =
                "SELECT * FROM " + tableName + " WHERE " + PART_STEP_LOG_COL.QUEUE_START_TIME.ToString() + " >= '" + fromTime.ToString("yyyy-MM-dd HH:mm:ss") + "'" +
                " AND " + PART_STEP_LOG_COL.QUEUE_START_TIME.ToString() + " < '" + toTime.ToString("yyyy-MM-dd HH:mm:ss") + "'";

            // An empty list, or one whose entries all contain "ALL", adds no name filter, so every
            // name in the window is returned.
            if (selectedEqpNames.Count > 0)
            {
                var SelectedList = selectedEqpNames.Where(eqpName => !eqpName.Contains("ALL")).ToList();

                if (SelectedList.Count > 0)
                {
                    PART_STEP_LOG_COL tmpLol = PART_STEP_LOG_COL.STEP_NAME;
                    if (isStep == true && isProduct == false)
                    {
                        tmpLol = PART_STEP_LOG_COL.STEP_NAME;
                    }
                    else if (isProduct == true && isStep == false)
                    {
                        tmpLol = PART_STEP_LOG_COL.PRODUCT_NAME;
                    }
                    else
                    {
                        tmpLol = PART_STEP_LOG_COL.EQP_NAME;
                    }
                    queryString += " AND " + tmpLol.ToString() + " IN (";
                    // For example, ["ALL","X","Y"] with isProduct set appends AND PRODUCT_NAME IN
                    // ("X", "Y").
                    queryString += string.Join(", ", SelectedList.Select(eqpName => QuoteValue(eqpName))) + ")";
                }
            }

            return queryString;
        }

        /// <summary>
        /// Filters ACTIVATED_TIME to [fromTime, toTime). The first list matches EQP_GROUP when
        /// isEqpGroup is true and STEP_GROUP otherwise; the second adds an EQP_NAME group only when
        /// isCheckGroup is true. Entries containing "ALL" are skipped in both lists, and a list
        /// holding only such entries adds nothing.
        /// </summary>
        public string GetEqpStepLogQuery(DateTime fromTime, DateTime toTime, List<string> selectedGroupByNames, List<string> selectedGroupNames, string tableName, bool isEqpGroup, bool isCheckGroup)
        {
            string queryString =
                "SELECT * FROM " + tableName + " WHERE " + EQP_STEP_LOG_COL.ACTIVATED_TIME.ToString() + " >= '" + fromTime.ToString("yyyy-MM-dd HH:mm:ss") + "'" +
                " AND " + EQP_STEP_LOG_COL.ACTIVATED_TIME.ToString() + " < '" + toTime.ToString("yyyy-MM-dd HH:mm:ss") + "'";

            if (selectedGroupByNames.Any(name => !name.Contains("ALL")))
            {
                queryString += " AND ( ";
                foreach (string selectedEqpName in selectedGroupByNames)
                {
                    if (selectedEqpName.Contains("ALL") == true)
                    {
                        continue;
                    }

                    if (isEqpGroup == true)
                        queryString += EQP_STEP_LOG_COL.EQP_GROUP.ToString() + " = " + QuoteValue(selectedEqpName);
                    else
                        queryString += EQP_STEP_LOG_COL.STEP_GROUP.ToString() + " = " + QuoteValue(selectedEqpName);

                    if (selectedEqpName != selectedGroupByNames.Last(name => !name.Contains("ALL")))
                    {
                        queryString += " OR ";
                    }
                }
                queryString += ") ";
            }

            // With isCheckGroup true, ["E1","E2"] appends AND ( EQP_NAME = "E1" OR EQP_NAME =
            // "E2") after the group condition, so a row must satisfy both.
            if (isCheckGroup == true && selectedGroupNames.Any(name => !name.Contains("ALL")))
            {
                queryString += " AND ( ";

                foreach (string selectedEqpName in selectedGroupNames)
                {
                    if (selectedEqpName.Contains("ALL") == true)
                    {
                        continue;
                    }
                    queryString += EQP_STEP_LOG_COL.EQP_NAME.ToString() + " = " + QuoteValue(selectedEqpName);

                    if (selectedEqpName != selectedGroupNames.Last(name => !name.Contains("ALL")))
                    {
                        queryString += " OR ";
                    }
                }
                queryString += ") ";
            }

            return queryString;
        }

        /// <summary>
        /// Filters INOUT_TIME to [fromTime, toTime) and matches the selected names against
        /// NODE_NAME when isNode is true and against PRODUCT_NAME otherwise; entries containing
        /// "ALL" are skipped, and a list of only those adds no filter.
        /// </summary>
        public string GetFactoryInoutLogQuery(DateTime fromTime, DateTime toTime, List<string> SelectedNodeInoutNames, string tableName, bool isNode)
        {
            string queryString =
                "SELECT * FROM " + tableName + " WHERE " + FACTORY_INOUT_COL.INOUT_TIME.ToString() + " >= '" + fromTime.ToString("yyyy-MM-dd HH:mm:ss") + "'" +
                " AND " + FACTORY_INOUT_COL.INOUT_TIME.ToString() + " < '" + toTime.ToString("yyyy-MM-dd HH:mm:ss") + "'";

            if (SelectedNodeInoutNames.Any(name => !name.Contains("ALL")))
            {
                queryString += " AND ( ";
                foreach (string NodeName in SelectedNodeInoutNames)
                {
                    if (NodeName.Contains("ALL") == true)
                    {
                        continue;
                    }

                    if (isNode == true)
                        queryString += FACTORY_INOUT_COL.NODE_NAME.ToString() + " = " + QuoteValue(NodeName);
                    else
                        queryString += FACTORY_INOUT_COL.PRODUCT_NAME.ToString() + " = " + QuoteValue(NodeName);

                    if (NodeName != SelectedNodeInoutNames.Last(name => !name.Contains("ALL")))
                    {
                        queryString += " OR ";
                    }
                }
                queryString += ") ";
            }

            return queryString;
        }

        #endregion

        #region [Select Comboitem Function]

        /// <summary>
        /// Refreshes what a command trend view offers: SelectResultMain first sets the time range
        /// of the chosen database, then the CS and MR name lists are reloaded from it. Each call
        /// connects on its own using the same isLoad choice.
        /// </summary>
        public void Select4CommandTrend(bool isLoad)
        {
            SelectResultMain(isLoad);
            SelectCSType(isLoad);
            SelectMRTarget(isLoad);
            SelectSubCSName(isLoad);
        }

        /// <summary>
        /// Performs the same four refreshes, in the same order, as Select4CommandTrend.
        /// </summary>
        public void Select4MRTrend(bool isLoad)
        {
            SelectResultMain(isLoad);
            SelectCSType(isLoad);
            SelectMRTarget(isLoad);
            SelectSubCSName(isLoad);
        }

        /// <summary>
        /// Reads the RESULT_TIME rows and stores the SIMULATION_START_TIME and SIMULATION_END_TIME
        /// values in the Loaded... pair when isLoad is true, or in the Simulation... pair
        /// otherwise. A missing row leaves its value at DateTime.MinValue, a failed connection
        /// leaves both pairs unchanged, and if a name appears twice, the last row read wins.
        /// </summary>
        public void SelectResultMain(bool isLoad)
        {
            string connString;
            string dbPath;
            SQLiteConnection conn;
            DateTime _start = DateTime.MinValue;
            DateTime _end = DateTime.MinValue;

            if (isLoad)
            {
                connString = _Load_connString;
                dbPath = _LoadDBPath;
                conn = _Load_conn;
            }
            else
            {
                connString = _connString;
                dbPath = _DBPath;
                conn = _conn;
            }

            if (SQLiteDB.Instance.ConnectDB(ref connString, ref dbPath, ref conn))
            {
                string query = string.Empty;

                SQLiteCommand selCMD = new SQLiteCommand("SELECT * FROM " + RESULT_TABLE_TYPE.RESULT_TIME.ToString(), conn);
                selCMD.ExecuteNonQuery();
                SQLiteDataReader rdr = selCMD.ExecuteReader();

                while (rdr.Read())
                {
                    if (rdr[RESULT_TIME_COL.NAME.ToString()].ToString() == RESULT_TIME_LOW.SIMULATION_START_TIME.ToString())
                    {
                        // SIM_TIME is converted straight from the reader value, not through
                        // ToString as in the log readers.
                        _start = Convert.ToDateTime(rdr[RESULT_TIME_COL.SIM_TIME.ToString()]);
                    }
                    if (rdr[RESULT_TIME_COL.NAME.ToString()].ToString() == RESULT_TIME_LOW.SIMULATION_END_TIME.ToString())
                    {
                        _end = Convert.ToDateTime(rdr[RESULT_TIME_COL.SIM_TIME.ToString()]);
                    }

                }

                if (isLoad)
                {
                    LoadedSimulationStartTime = _start;
                    LoadedSimulationEndTime = _end;
                }
                else
                {
                    SimulationStartTime = _start;
                    SimulationEndTime = _end;
                }
            }
        }

        /// <summary>
        /// Fills CSTypes with each distinct CS_NAME of COMMAND_LOG, in reader order. Every
        /// exception is swallowed: a missing table fails before Clear and leaves the list as it
        /// was, while a failure during reading leaves it partly filled.
        /// </summary>
        public void SelectCSType(bool isLoad)
        {
            try
            {
                string connString;
                string dbPath;
                SQLiteConnection conn;

                if (isLoad)
                {
                    connString = _Load_connString;
                    dbPath = _LoadDBPath;
                    conn = _Load_conn;
                }
                else
                {
                    connString = _connString;
                    dbPath = _DBPath;
                    conn = _conn;
                }

                if (SQLiteDB.Instance.ConnectDB(ref connString, ref dbPath, ref conn))
                {
                    string query = string.Empty;

                    SQLiteCommand selCMD = new SQLiteCommand("SELECT DISTINCT(CS_NAME) FROM " + RESULT_TABLE_TYPE.COMMAND_LOG.ToString(), conn);
                    selCMD.ExecuteNonQuery();
                    SQLiteDataReader rdr = selCMD.ExecuteReader();
                    _csTypes.Clear();

                    while (rdr.Read())
                    {
                        string checkCSType = rdr[COMMAND_LOG_COL.CS_NAME.ToString()].ToString();
                        // DISTINCT already returns each name once, and the Contains check keeps
                        // the list unique as well.
                        if (!_csTypes.Contains(checkCSType))
                        {
                            _csTypes.Add(checkCSType);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Refills StartMRNames and EndMRNames from the distinct FROM_NODE_NAME and TO_NODE_NAME
        /// values of MR_LOG. Each list is cleared only after its own query has run, so an exception
        /// from a query leaves that list as it was.
        /// </summary>
        public void SelectMRTarget(bool isLoad)
        {
            string connString;
            string dbPath;
            SQLiteConnection conn;

            if (isLoad)
            {
                connString = _Load_connString;
                dbPath = _LoadDBPath;
                conn = _Load_conn;
            }
            else
            {
                connString = _connString;
                dbPath = _DBPath;
                conn = _conn;
            }

            if (SQLiteDB.Instance.ConnectDB(ref connString, ref dbPath, ref conn))
            {
                string query = string.Empty;

                SQLiteCommand selCMD = new SQLiteCommand("SELECT DISTINCT(FROM_NODE_NAME) FROM " + RESULT_TABLE_TYPE.MR_LOG.ToString(), conn);
                selCMD.ExecuteNonQuery();
                SQLiteDataReader rdr = selCMD.ExecuteReader();
                _startMRNames.Clear();
                while (rdr.Read())
                {
                    string checkStartMRType = rdr[MR_LOG_COL.FROM_NODE_NAME.ToString()].ToString();
                    if (!_startMRNames.Contains(checkStartMRType))
                    {
                        _startMRNames.Add(checkStartMRType);
                    }
                }

                SQLiteCommand selEndCMD = new SQLiteCommand("SELECT DISTINCT(TO_NODE_NAME) FROM " + RESULT_TABLE_TYPE.MR_LOG.ToString(), conn);
                selEndCMD.ExecuteNonQuery();
                rdr = selEndCMD.ExecuteReader();
                _endMRNames.Clear();
                while (rdr.Read())
                {
                    string checkEndMRType = rdr[MR_LOG_COL.TO_NODE_NAME.ToString()].ToString();
                    if (!_endMRNames.Contains(checkEndMRType))
                    {
                        _endMRNames.Add(checkEndMRType);
                    }
                }
            }
        }

        /// <summary>
        /// Fills CheckMRNames from the side opposite the chosen one: end node names when isStart is
        /// true, start node names when it is false. The column read in the loop always matches the
        /// column the query selected.
        /// </summary>
        public void SelectMRCheckTarget(bool isLoad, bool isStart)
        {
            string connString;
            string dbPath;
            SQLiteConnection conn;

            if (isLoad)
            {
                connString = _Load_connString;
                dbPath = _LoadDBPath;
                conn = _Load_conn;
            }
            else
            {
                connString = _connString;
                dbPath = _DBPath;
                conn = _conn;
            }

            if (SQLiteDB.Instance.ConnectDB(ref connString, ref dbPath, ref conn))
            {
                string query = string.Empty;

                if (isStart)
                {
                    query = "SELECT DISTINCT(TO_NODE_NAME) FROM " + RESULT_TABLE_TYPE.MR_LOG.ToString();
                }
                else
                {
                    query = "SELECT DISTINCT(FROM_NODE_NAME) FROM " + RESULT_TABLE_TYPE.MR_LOG.ToString();
                }
                SQLiteCommand selCMD = new SQLiteCommand(query, conn);
                selCMD.ExecuteNonQuery();
                SQLiteDataReader rdr = selCMD.ExecuteReader();
                _checkMRNames.Clear();

                while (rdr.Read())
                {
                    string checkMRType;
                    if (isStart)
                    {
                        checkMRType = rdr[MR_LOG_COL.TO_NODE_NAME.ToString()].ToString();
                        if (!_checkMRNames.Contains(checkMRType))
                        {
                            _checkMRNames.Add(checkMRType);
                        }
                    }
                    else
                    {

                        checkMRType = rdr[MR_LOG_COL.FROM_NODE_NAME.ToString()].ToString();
                        if (!_checkMRNames.Contains(checkMRType))
                        {
                            _checkMRNames.Add(checkMRType);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the same DISTINCT CS_NAME query as SelectCSType but fills SubCSNames, and without a
        /// catch, so errors reach the caller.
        /// </summary>
        public void SelectSubCSName(bool isLoad)
        {
            string connString;
            string dbPath;
            SQLiteConnection conn;

            if (isLoad)
            {
                connString = _Load_connString;
                dbPath = _LoadDBPath;
                conn = _Load_conn;
            }
            else
            {
                connString = _connString;
                dbPath = _DBPath;
                conn = _conn;
            }

            if (SQLiteDB.Instance.ConnectDB(ref connString, ref dbPath, ref conn))
            {
                string query = string.Empty;

                SQLiteCommand selCMD = new SQLiteCommand("SELECT DISTINCT(CS_NAME) FROM " + RESULT_TABLE_TYPE.COMMAND_LOG.ToString(), conn);
                selCMD.ExecuteNonQuery();
                SQLiteDataReader rdr = selCMD.ExecuteReader();
                _subCSNames.Clear();

                while (rdr.Read())
                {
                    string checkSubCSType = rdr[COMMAND_LOG_COL.CS_NAME.ToString()].ToString();
                    if (!_subCSNames.Contains(checkSubCSType))
                    {
                        _subCSNames.Add(checkSubCSType);
                    }
                }
            }
        }

        #endregion

        #region [Select 4 Eqp Step Trend Log]

        /// <summary>
        /// Reads PART_STEP_LOG and refills EqpNames, EqpStepNames and ProductNames in turn from its
        /// distinct EQP_NAME, STEP_NAME and PRODUCT_NAME values, the three columns
        /// GetPartStepLogQuery can filter on. Each list is cleared just after its own query runs,
        /// so a failure partway through leaves later lists unchanged.
        /// </summary>
        public void SelectEqpNameInEqpPlans(bool isLoad)
        {
            string connString;
            string dbPath;
            SQLiteConnection conn;

            if (isLoad)
            {
                connString = _Load_connString;
                dbPath = _LoadDBPath;
                conn = _Load_conn;
            }
            else
            {
                connString = _connString;
                dbPath = _DBPath;
                conn = _conn;
            }

            if (SQLiteDB.Instance.ConnectDB(ref connString, ref dbPath, ref conn))
            {
                string query = string.Empty;

                SQLiteCommand selCMD = new SQLiteCommand("SELECT DISTINCT(EQP_NAME) FROM " + RESULT_TABLE_TYPE.PART_STEP_LOG.ToString(), conn);
                selCMD.ExecuteNonQuery();
                SQLiteDataReader rdr = selCMD.ExecuteReader();
                _eqpNames.Clear();

                while (rdr.Read())
                {
                    string checkCSType = rdr[PART_STEP_LOG_COL.EQP_NAME.ToString()].ToString();
                    if (!_eqpNames.Contains(checkCSType))
                    {
                        _eqpNames.Add(checkCSType);
                    }
                }

                SQLiteCommand selSubCMD = new SQLiteCommand("SELECT DISTINCT(STEP_NAME) FROM " + RESULT_TABLE_TYPE.PART_STEP_LOG.ToString(), conn);
                selSubCMD.ExecuteNonQuery();
                rdr = selSubCMD.ExecuteReader();
                _eqpStepNames.Clear();

                while (rdr.Read())
                {
                    string checkCSType = rdr[PART_STEP_LOG_COL.STEP_NAME.ToString()].ToString();
                    if (!_eqpStepNames.Contains(checkCSType))
                    {
                        _eqpStepNames.Add(checkCSType);
                    }
                }

                SQLiteCommand selproductCMD = new SQLiteCommand("SELECT DISTINCT(PRODUCT_NAME) FROM " + RESULT_TABLE_TYPE.PART_STEP_LOG.ToString(), conn);
                selproductCMD.ExecuteNonQuery();
                rdr = selproductCMD.ExecuteReader();
                _productNames.Clear();

                while (rdr.Read())
                {
                    string checkProductName = rdr[PART_STEP_LOG_COL.PRODUCT_NAME.ToString()].ToString();
                    if (!_productNames.Contains(checkProductName))
                    {
                        _productNames.Add(checkProductName);
                    }
                }
            }
        }

        /// <summary>
        /// Refills StepGroupNames and then EqpGroupNames from the distinct STEP_GROUP and EQP_GROUP
        /// values of EQP_STEP_LOG, the two columns GetEqpStepLogQuery switches between with
        /// isEqpGroup.
        /// </summary>
        public void SelectGroupNameInEqpPlans(bool isLoad)
        {
            string connString;
            string dbPath;
            SQLiteConnection conn;

            if (isLoad)
            {
                connString = _Load_connString;
                dbPath = _LoadDBPath;
                conn = _Load_conn;
            }
            else
            {
                connString = _connString;
                dbPath = _DBPath;
                conn = _conn;
            }

            if (SQLiteDB.Instance.ConnectDB(ref connString, ref dbPath, ref conn))
            {
                string query = string.Empty;

                SQLiteCommand selCMD = new SQLiteCommand("SELECT DISTINCT(STEP_GROUP) FROM " + RESULT_TABLE_TYPE.EQP_STEP_LOG.ToString(), conn);
                selCMD.ExecuteNonQuery();
                SQLiteDataReader rdr = selCMD.ExecuteReader();
                _stepGroupNames.Clear();

                while (rdr.Read())
                {
                    string checkCSType = rdr[EQP_STEP_LOG_COL.STEP_GROUP.ToString()].ToString();
                    if (!_stepGroupNames.Contains(checkCSType))
                    {
                        _stepGroupNames.Add(checkCSType);
                    }
                }

                SQLiteCommand selEqpGroupCMD = new SQLiteCommand("SELECT DISTINCT(EQP_GROUP) FROM " + RESULT_TABLE_TYPE.EQP_STEP_LOG.ToString(), conn);
                selEqpGroupCMD.ExecuteNonQuery();
                rdr = selEqpGroupCMD.ExecuteReader();
                _eqpGroupNames.Clear();

                while (rdr.Read())
                {
                    string checkEqpGroupName = rdr[EQP_STEP_LOG_COL.EQP_GROUP.ToString()].ToString();
                    if (!_eqpGroupNames.Contains(checkEqpGroupName))
                    {
                        _eqpGroupNames.Add(checkEqpGroupName);
                    }
                }
            }
        }

        #endregion

        #region [Select 4 Factory Inout Trend Log]

        /// <summary>
        /// Refills NodeInoutNames from the distinct NODE_NAME values of FACTORY_INOUT_LOG, the
        /// names GetFactoryInoutLogQuery matches when isNode is true; a failed connection leaves
        /// the list unchanged.
        /// </summary>
        public void SelectNodeNameInout(bool isLoad)
        {
            string connString;
            string dbPath;
            SQLiteConnection conn;

            if (isLoad)
            {
                connString = _Load_connString;
                dbPath = _LoadDBPath;
                conn = _Load_conn;
            }
            else
            {
                connString = _connString;
                dbPath = _DBPath;
                conn = _conn;
            }

            if (SQLiteDB.Instance.ConnectDB(ref connString, ref dbPath, ref conn))
            {
                string query = string.Empty;

                SQLiteCommand selCMD = new SQLiteCommand("SELECT DISTINCT(NODE_NAME) FROM " + RESULT_TABLE_TYPE.FACTORY_INOUT_LOG.ToString(), conn);
                selCMD.ExecuteNonQuery();
                SQLiteDataReader rdr = selCMD.ExecuteReader();
                _nodeInoutNames.Clear();

                while (rdr.Read())
                {
                    string checkNodeName = rdr[FACTORY_INOUT_COL.NODE_NAME.ToString()].ToString();
                    if (!_nodeInoutNames.Contains(checkNodeName))
                    {
                        _nodeInoutNames.Add(checkNodeName);
                    }
                }
            }
        }

        #endregion
    }
}
