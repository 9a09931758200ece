// Stands in for System.Data.SQLite's SQLiteConnection (its native part loads on neither Mono/Linux x86 nor Arm):
// hands on to Mono.Data.Sqlite, so the files are real SQLite files.
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    public class SQLiteConnection : DbConnection
    {
        internal readonly SqliteConnection Inner;

        public SQLiteConnection(string connectionString)
        {
            Inner = new SqliteConnection(connectionString);
        }

        public static void CreateFile(string databaseFileName) => SqliteConnection.CreateFile(databaseFileName);

        public override string ConnectionString { get => Inner.ConnectionString; set => Inner.ConnectionString = value; }
        public override string Database => Inner.Database;
        public override string DataSource => Inner.DataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;

        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        /// <summary>
        /// Open and Close act on Inner only, so handlers added to this object's StateChange event
        /// never run, whereas System.Data.SQLite's connection raises StateChange on both.
        /// </summary>
        public override void Open() => Inner.Open();
        public override void Close() => Inner.Close();

        public new SQLiteTransaction BeginTransaction() => new SQLiteTransaction(this, Inner.BeginTransaction());
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => new SQLiteTransaction(this, Inner.BeginTransaction(isolationLevel));
        protected override DbCommand CreateDbCommand() => new SQLiteCommand(null, this);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
