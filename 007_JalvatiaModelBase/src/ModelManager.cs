/*
 * Creates SQLite files in a "Simulation Results" folder under the current directory and defines
 * their tables. Initialize turns on KPI saving, names a result file from ModelName and the clock,
 * and builds the KPI and command-log tables through the shared SQLiteDB connection. InitAIRecord
 * does the same for an AI data file holding one AMHS_AI table, then opens a second connection kept
 * in this class. Both paths disconnect SQLiteDB first and reassign DBPath, so the path that ran
 * last decides which file SQLiteDB.Instance and DBPath refer to.
 */
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.IO;
using Jalvatia.Database;

namespace Jalvatia.Model.Base
{
    #region 정의
    public class SimDBManager
    {
        /// <summary>
        /// Set lazily by Instance on first read; being public, the field can also be read or
        /// replaced directly.
        /// </summary>
        public static SimDBManager _instance;

        #region 변수
        private SQLiteConnection _conn;
        private string _connString;
        private string _DBPath;
        #endregion

        #region 생성자
        /// <summary>
        /// Private, so instances come only from Instance.
        /// </summary>
        private SimDBManager() { }

        public static SimDBManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SimDBManager();
                }
                return _instance;
            }
        }
        #endregion

        #region Property
        public string ConnString { get { return _connString; } }
        public SQLiteConnection Conn { get { return _conn; } } // AI 데이터 파일의 연결 (SQLiteDB 의 연결은 실행 시작에 결과 DB 로 감)
        public string DBPath { get { return _DBPath; } set { _DBPath = value; } }
        public DateTime SimulationStartTime { get; set; }
        public DateTime SimulationEndTime { get; set; }
        public string ModelName { get; set; }
        #endregion

        #region Method
        public void Initialize()
        {
            // Set before the file exists, so the flag stays true even if file creation or
            // connection fails later.
            ModelManager.Instance.IsSaveKPI = true;

            // Resolved against the process working directory, so the folder's location follows how
            // the program was launched.
            string currentFolder = Directory.GetCurrentDirectory() + "/Simulation Results";
            DirectoryInfo dir = new DirectoryInfo(currentFolder);
            // An existing folder is left as it is; Create also makes any missing parent folders.
            if (!dir.Exists)
            {
                dir.Create();
            }

            // Parts are not zero-padded and include no year: ModelName "A" at hour 14, minute 7,
            // second 9 yields a name ending in "_14_7_9.db" after "SimResult_[A]_" and the month
            // and day. A null ModelName leaves the brackets empty.
            string resultFile = currentFolder + "/" + "SimResult_" + "[" + ModelName + "]_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Day.ToString() + "_" + DateTime.Now.Hour.ToString() + "_" + DateTime.Now.Minute.ToString() + "_" + DateTime.Now.Second.ToString() + ".db";
            CreateSimResultFile(resultFile);
        }

        /// <summary>
        /// 강화학습 데이터 조회를 위한 DB 초기화
        /// </summary>
        public void InitAIRecord()
        {
            string currentFolder = Directory.GetCurrentDirectory() + "/Simulation Results";
            DirectoryInfo dir = new DirectoryInfo(currentFolder);
            if (!dir.Exists)
            {
                dir.Create();
            }

            // The stamp stops at minutes, so two calls within one minute produce the same path;
            // since the table uses IF NOT EXISTS, a reused file keeps its existing table.
            string resultFile = currentFolder + "/" + "AI_DATA_" + DateTime.Now.Month.ToString() + "_" + DateTime.Now.Day.ToString() + "_" + DateTime.Now.Hour.ToString() + "_" + DateTime.Now.Minute.ToString() + ".db";
            CreateAIDataFile(resultFile);
        }

        private void CreateAIDataFile(string path)
        {
            // Recorded before any step that can fail, so DBPath names this file even when creation
            // or connection returned false.
            _DBPath = path;

            // Drops whatever SQLiteDB was connected to, such as an earlier result file, before the
            // new file is made.
            SQLiteDB.Instance.DisconnectDB();
            // A false from either step ends the call silently: no table is made and _conn keeps
            // its earlier value.
            if (!SQLiteDB.Instance.CreateSQLiteDBFile(path))
            {
                return;
            }

            if (!SQLiteDB.Instance.ConnectDB())
            {
                return;
            }

            // The table goes through SQLiteDB.Instance.Conn, the shared connection just opened,
            // not through _conn.
            CreateAIDataTables();

            // Disposes the connection from any earlier call before ConnectDB receives all three
            // fields by ref to assign them again.
            _conn?.Dispose();
            _conn = null;
            // From here both SQLiteDB.Instance and this class hold connections; the Conn property
            // exposes this class's one.
            SQLiteDB.Instance.ConnectDB(ref _connString, ref _DBPath, ref _conn);
        }

        private void CreateAIDataTables()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("CREATE TABLE IF NOT EXISTS ");
            sb.Append("AMHS_AI").Append(" (");
            sb.Append(AMHS_AI_COL.ID).Append(" INTEGER, ");
            sb.Append(AMHS_AI_COL.PreDrive_Time).Append(" Double, ");
            sb.Append(AMHS_AI_COL.MainDrive_Time).Append(" Double, ");
            sb.Append(AMHS_AI_COL.Total_Time).Append(" Double, ");
            sb.Append(AMHS_AI_COL.From_Node).Append(" INTEGER, ");
            sb.Append(AMHS_AI_COL.To_Node).Append(" INTEGER, ");
            sb.Append(AMHS_AI_COL.From_Bay).Append(" TEXT, ");
            sb.Append(AMHS_AI_COL.To_Bay).Append(" TEXT, ");
            sb.Append(AMHS_AI_COL.Transfer_Count).Append(" INTEGER, ");
            sb.Append(AMHS_AI_COL.STB_Vector).Append(" TEXT, ");
            sb.Append(AMHS_AI_COL.TG_Vector).Append(" TEXT, ");
            sb.Append(AMHS_AI_COL.BT_Matrix).Append(" TEXT ");
            sb.Append(");");

            // No catch here, so an SQL error propagates out to the InitAIRecord caller.
            DbCommand cmd = new SQLiteCommand(sb.ToString(), SQLiteDB.Instance.Conn);
            cmd.ExecuteNonQuery();
        }


        private void CreateSimResultFile(string path)
        {
            // Unlike CreateAIDataFile, no connection of this class is opened; the result tables
            // are built on SQLiteDB.Instance, which stays connected afterwards.
            _DBPath = path;

            SQLiteDB.Instance.DisconnectDB();
            if (!SQLiteDB.Instance.CreateSQLiteDBFile(path))
            {
                return;
            }

            if (!SQLiteDB.Instance.ConnectDB())
            {
                return;
            }

            CreateSimResultTables();
        }

        /// <summary>
        /// Nine tables, one call each; adding a table needs both a call here and a matching case in
        /// CreateSimResultTableColumns.
        /// </summary>
        private void CreateSimResultTables()
        {
            CreateSimResultTableColumns(KPI_TABLE_NAME.OHTRAIL_UTIL);
            CreateSimResultTableColumns(KPI_TABLE_NAME.OHTRAIL_TRAFFIC);
            CreateSimResultTableColumns(KPI_TABLE_NAME.EQP_PROCESS);
            CreateSimResultTableColumns(KPI_TABLE_NAME.EQP_TRAFFIC);
            CreateSimResultTableColumns(KPI_TABLE_NAME.EQP_UTIL);
            CreateSimResultTableColumns(KPI_TABLE_NAME.SOURCEPIN_TRAFFIC);
            CreateSimResultTableColumns(KPI_TABLE_NAME.ZCU_UTIL);
            CreateSimResultTableColumns(KPI_TABLE_NAME.OHT_UTIL);
            CreateSimResultTableColumns(LOG_TABLE_NAME.COMMAND_LOG);
        }


        /// <summary>
        /// Takes Enum so KPI_TABLE_NAME and LOG_TABLE_NAME values share one method; the type test
        /// picks the switch, and the enum value's name becomes the table name.
        /// </summary>
        private void CreateSimResultTableColumns(Enum tableType)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("CREATE TABLE IF NOT EXISTS ");
            // Only values with a case append a table definition; each value passed by
            // CreateSimResultTables has one.
            if (tableType is KPI_TABLE_NAME)
            {
                switch ((KPI_TABLE_NAME)tableType)
                {
                    case KPI_TABLE_NAME.OHTRAIL_UTIL:
                        sb.Append(tableType.ToString()).Append(" (");
                        // SQLite accepts any declared type and assigns affinity by name: Double
                        // gets REAL, DATETIME gets NUMERIC, so there is no real date type and
                        // written values are stored as given, or as numbers when they look
                        // numeric.
                        sb.Append(OHTRAIL_UTIL_COL.SIMTIME).Append(" Double, ");
                        sb.Append(OHTRAIL_UTIL_COL.OHTRAIL_ID).Append(" INTEGER, ");
                        sb.Append(OHTRAIL_UTIL_COL.START_TIME).Append(" Double, ");
                        sb.Append(OHTRAIL_UTIL_COL.END_TIME).Append(" DATETIME");
                        sb.Append(");");
                        break;
                    case KPI_TABLE_NAME.OHTRAIL_TRAFFIC:
                        sb.Append(tableType.ToString()).Append(" (");
                        sb.Append(OHTRAIL_TRAFFIC_COL.SIMTIME).Append(" Double, ");
                        sb.Append(OHTRAIL_TRAFFIC_COL.OHTRAIL_ID).Append(" INTEGER, ");
                        sb.Append(OHTRAIL_TRAFFIC_COL.CURRENT_TIME).Append(" DATETIME, ");
                        sb.Append(OHTRAIL_TRAFFIC_COL.IN_COUNT).Append(" INTEGER ");
                        sb.Append(");");
                        break;
                    case KPI_TABLE_NAME.EQP_PROCESS:
                        sb.Append(tableType.ToString()).Append(" (");
                        sb.Append(EQP_PROCESS_COL.SIMTIME).Append(" Double, ");
                        sb.Append(EQP_PROCESS_COL.EQP_ID).Append(" INTEGER, ");
                        sb.Append(EQP_PROCESS_COL.PART_NAME).Append(" TEXT, ");
                        sb.Append(EQP_PROCESS_COL.START_TIME).Append(" DATETIME, ");
                        sb.Append(EQP_PROCESS_COL.END_TIME).Append(" DATETIME ");
                        sb.Append(");");
                        break;
                    case KPI_TABLE_NAME.EQP_TRAFFIC:
                        sb.Append(tableType.ToString()).Append(" (");
                        sb.Append(EQP_TRAFFIC_COL.SIMTIME).Append(" Double, ");
                        sb.Append(EQP_TRAFFIC_COL.EQP_ID).Append(" INTEGER, ");
                        sb.Append(EQP_TRAFFIC_COL.INPUT).Append(" INTEGER, ");
                        sb.Append(EQP_TRAFFIC_COL.OUTPUT).Append(" INTEGER, ");
                        sb.Append(EQP_TRAFFIC_COL.TIME).Append(" DATETIME ");
                        sb.Append(");");
                        break;
                    case KPI_TABLE_NAME.EQP_UTIL:
                        sb.Append(tableType.ToString()).Append(" (");
                        sb.Append(EQP_UTIL_COL.SIMTIME).Append(" Double, ");
                        sb.Append(EQP_UTIL_COL.EQP_ID).Append(" INTEGER, ");
                        sb.Append(EQP_UTIL_COL.EQP_TYPE).Append(" TEXT, ");
                        sb.Append(EQP_UTIL_COL.START_TIME).Append(" DATETIME, ");
                        sb.Append(EQP_UTIL_COL.END_TIME).Append(" DATETIME ");
                        sb.Append(");");
                        break;
                    case KPI_TABLE_NAME.SOURCEPIN_TRAFFIC:
                        sb.Append(tableType.ToString()).Append(" (");
                        sb.Append(SOURCEPIN_TRAFFIC_COL.SIMTIME).Append(" Double, ");
                        sb.Append(SOURCEPIN_TRAFFIC_COL.SOURCE_ID).Append(" INTEGER, ");
                        sb.Append(SOURCEPIN_TRAFFIC_COL.COUNT).Append(" INTEGER, ");
                        sb.Append(SOURCEPIN_TRAFFIC_COL.TIME).Append(" DATETIME ");
                        sb.Append(");");
                        break;
                    case KPI_TABLE_NAME.ZCU_UTIL:
                        sb.Append(tableType.ToString()).Append(" (");
                        sb.Append(ZCU_UTIL_COL.SIMTIME).Append(" Double, ");
                        sb.Append(ZCU_UTIL_COL.ZCU_ID).Append(" INTEGER, ");
                        sb.Append(ZCU_UTIL_COL.START_TIME).Append(" DATETIME, ");
                        sb.Append(ZCU_UTIL_COL.END_TIME).Append(" DATETIME ");
                        sb.Append(");");
                        break;
                    case KPI_TABLE_NAME.OHT_UTIL:
                        sb.Append(tableType.ToString()).Append(" (");
                        sb.Append(OHT_UTIL_COL.SIMTIME).Append(" Double, ");
                        sb.Append(OHT_UTIL_COL.OHT_ID).Append(" INTEGER, ");
                        sb.Append(OHT_UTIL_COL.START_TIME).Append(" DATETIME, ");
                        sb.Append(OHT_UTIL_COL.END_TIME).Append(" DATETIME, ");
                        sb.Append(OHT_UTIL_COL.OHT_TYPE).Append(" TEXT, ");
                        sb.Append(OHT_UTIL_COL.PART_TYPE).Append(" TEXT, ");
                        sb.Append(OHT_UTIL_COL.RECIPE).Append(" TEXT ");
                        sb.Append(");");
                        break;
                }
            }
            else if (tableType is LOG_TABLE_NAME)
            {
                switch ((LOG_TABLE_NAME)tableType)
                {
                    case LOG_TABLE_NAME.COMMAND_LOG:
                        sb.Append(tableType.ToString()).Append(" (");
                        sb.Append(COMMAND_LOG_COL.COMMAND_ID).Append(" INTEGER, ");
                        sb.Append(COMMAND_LOG_COL.START_ASSIGN).Append(" DATETIME, ");
                        sb.Append(COMMAND_LOG_COL.END_ASSIGN).Append(" DATETIME, ");
                        // nvarchar(100) resolves to TEXT affinity, and SQLite does not enforce the
                        // 100-character length.
                        sb.Append(COMMAND_LOG_COL.I).Append(" nvarchar(100), ");
                        sb.Append(COMMAND_LOG_COL.J).Append(" nvarchar(100), ");
                        // LONGTEXT also resolves to TEXT affinity.
                        sb.Append(COMMAND_LOG_COL.STB_VECTOR).Append(" LONGTEXT, ");
                        sb.Append(COMMAND_LOG_COL.TG_VECTOR).Append(" LONGTEXT, ");
                        sb.Append(COMMAND_LOG_COL.START_LOADING).Append(" DATETIME, ");
                        sb.Append(COMMAND_LOG_COL.END_LOADING).Append(" DATETIME, ");
                        sb.Append(COMMAND_LOG_COL.ROUTE).Append(" LONGTEXT, ");
                        sb.Append(COMMAND_LOG_COL.START_UNLOADING).Append(" DATETIME, ");
                        sb.Append(COMMAND_LOG_COL.END_UNLOADING).Append(" DATETIME, ");
                        sb.Append(COMMAND_LOG_COL.QUEUED_TIME).Append(" DOUBLE, ");
                        sb.Append(COMMAND_LOG_COL.WAITING_TIME).Append(" DOUBLE, ");
                        sb.Append(COMMAND_LOG_COL.TRANSFERRING_TIME).Append(" DOUBLE ");
                        sb.Append(");");
                        break;
                }
            }

            // Runs on the shared SQLiteDB connection, one table per call; with IF NOT EXISTS an
            // existing table of that name is kept unchanged even when its columns differ.
            DbCommand cmd = new SQLiteCommand(sb.ToString(), SQLiteDB.Instance.Conn);
            cmd.ExecuteNonQuery();
        }
        #endregion
    }
    #endregion
}
