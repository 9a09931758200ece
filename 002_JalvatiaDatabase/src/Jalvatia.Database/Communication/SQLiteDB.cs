/*
 * Keeps one shared SQLite connection, Conn, for a model or result file, and runs table creation,
 * inserts and reads on it. SetDBPath or CreateSQLiteDBFile comes first and sets the original path
 * and its _SnapShot sibling. ConnectDB or ConnectDB4Snapshot then opens Conn on one of them, and
 * the other methods use Conn, except the Insert overload that takes its own connection.
 * RunSQLQuery logs failures and returns false, while Insert and the readers let exceptions
 * through.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Logger;

namespace Jalvatia.Database
{
    /// <summary>
    /// 모델 / 결과 SQLite 파일 접속 (Singleton)
    /// </summary>
    public class SQLiteDB
    {
        private static SQLiteDB _instance;
        public static SQLiteDB Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new SQLiteDB();
                return _instance;
            }
        }

        private readonly object _lock = new object();

        public SQLiteConnection Conn { get; private set; }
        public string OriginDBPath { get; private set; }
        public string SnapShotDBPath { get; private set; }

        public void SetDBPath(string path)
        {
            OriginDBPath = path;
            // The snapshot sits beside the original with _SnapShot before the extension: model.db
            // becomes model_SnapShot.db in the same folder. The folder comes from the full path,
            // so a relative path resolves against the current directory.
            SnapShotDBPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), Path.GetFileNameWithoutExtension(path) + "_SnapShot" + Path.GetExtension(path));
        }

        public bool CreateSQLiteDBFile(string path)
        {
            try
            {
                SQLiteConnection.CreateFile(path);
                // Paths are set only after the file is created, so on failure the previous paths
                // stay.
                SetDBPath(path);
                return true;
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
                return false;
            }
        }

        public bool ConnectDB()
        {
            return ConnectDB(OriginDBPath);
        }

        public bool ConnectDB4Snapshot()
        {
            return ConnectDB(SnapShotDBPath);
        }

        private bool ConnectDB(string dbPath)
        {
            SQLiteConnection conn = null;
            string connString = null;
            bool result = ConnectDB(ref connString, ref dbPath, ref conn);
            // conn starts null, so a new connection is always opened. Conn becomes null when the
            // file does not exist; if Open throws, it holds the unopened connection.
            Conn = conn;
            return result;
        }

        /// <summary>
        /// dbPath 파일에 conn 을 연다 (이미 열려 있으면 그대로 쓴다)
        /// </summary>
        public bool ConnectDB(ref string connString, ref string dbPath, ref SQLiteConnection conn)
        {
            try
            {
                // An already open conn is returned as is, whatever dbPath is.
                if (conn != null && conn.State == ConnectionState.Open)
                    return true;
                // A missing file gives false before any connection object is made.
                if (!File.Exists(dbPath))
                    return false;

                connString = "Data Source=" + dbPath + ";Version=3;";
                conn = new SQLiteConnection(connString);
                conn.Open();
                return true;
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
                return false;
            }
        }

        public void DisconnectDB()
        {
            if (Conn != null)
            {
                Conn.Close();
                Conn.Dispose();
                Conn = null;
            }
        }

        /// <summary>
        /// 기록 시작: 현재 파일에 접속되어 있지 않으면 접속한다
        /// </summary>
        public void StartRecord()
        {
            // Reconnects to OriginDBPath, never the snapshot, when Conn is absent or not open.
            if (Conn == null || Conn.State != ConnectionState.Open)
                ConnectDB();
        }

        public bool RunSQLQuery(string query)
        {
            try
            {
                // Shares _lock with Insert so the two never run statements at the same time;
                // GetTableNames and SelectDataTable do not take it.
                lock (_lock)
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(query, Conn))
                        cmd.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception ex)
            {
                ErrorLogger.SaveLog(ex);
                return false;
            }
        }

        public bool IsExistDataTable(string tableName)
        {
            // Exact, case-sensitive match against the table names in sqlite_master.
            return GetTableNames().Contains(tableName);
        }

        public List<string> GetTableNames()
        {
            List<string> result = new List<string>();
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name", Conn))
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                    result.Add(reader.GetString(0));
            }
            return result;
        }

        public void CreateTableColumns(TABLE_TYPE tableType)
        {
            Type columns;
            // Only five TABLE_TYPE values have column enums; the other table types reach default
            // and throw ArgumentException.
            switch (tableType)
            {
                case TABLE_TYPE.PRODUCT_DATA: columns = typeof(PRODUCT_DATA_COL); break;
                case TABLE_TYPE.PRODUCTION_SCHEDULE: columns = typeof(PRODUCTION_SCHEDULE_COL); break;
                case TABLE_TYPE.STEP_DATA: columns = typeof(STEP_DATA_COL); break;
                case TABLE_TYPE.ZONE: columns = typeof(ZONE_TABLE_COLUMN); break;
                case TABLE_TYPE.ZONE_NETWORK: columns = typeof(ZONE_NETWORK_TABLE_COLUMN); break;
                default: throw new ArgumentException("No columns for " + tableType);
            }
            // Columns are the enum's names in declaration order, with no declared types. For
            // example, ZONE gives CREATE TABLE IF NOT EXISTS [ZONE] ([NAME], [SUBCS],
            // [ZONE_TYPE]). An existing table is left as is.
            RunSQLQuery("CREATE TABLE IF NOT EXISTS [" + tableType + "] (" + string.Join(", ", Enum.GetNames(columns).Select(c => "[" + c + "]")) + ")");
        }

        public void Insert(TABLE_TYPE tableType, List<object> values)
        {
            Insert(tableType.ToString(), values);
        }

        /// <summary>
        /// values 를 열 순서대로 한 행으로 넣는다
        /// </summary>
        public void Insert(string tableName, List<object> values)
        {
            Insert(Conn, tableName, values);
        }

        /// <summary>
        /// conn 이 연 파일에 (이 파일 말고 따로 연결을 가진 파일 : AI 데이터)
        /// </summary>
        public void Insert(SQLiteConnection conn, string tableName, List<object> values)
        {
            lock (_lock)
            {
                // Values go in by position with no column list, so values needs one item per
                // column in table order; three values give VALUES (@p0, @p1, @p2).
                string query = "INSERT INTO [" + tableName + "] VALUES (" + string.Join(", ", values.Select((v, i) => "@p" + i)) + ")";
                using (SQLiteCommand cmd = new SQLiteCommand(query, conn))
                {
                    for (int i = 0; i < values.Count; i++)
                        cmd.Parameters.AddWithValue("@p" + i, values[i] is Enum ? values[i].ToString() : values[i]);
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public DataTable SelectDataTable(TABLE_TYPE tableType)
        {
            return SelectDataTable(tableType.ToString());
        }

        public DataTable SelectDataTable(string tableName)
        {
            DataTable result = new DataTable(tableName);
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM [" + tableName + "]", Conn))
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                // Columns are typed object, so each cell keeps the type the reader returned; a
                // table with no rows still gets its columns.
                for (int i = 0; i < reader.FieldCount; i++)
                    result.Columns.Add(reader.GetName(i), typeof(object));
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];
                    reader.GetValues(row);
                    result.Rows.Add(row);
                }
            }
            return result;
        }
    }
}
