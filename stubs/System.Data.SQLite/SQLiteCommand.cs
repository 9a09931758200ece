// Stands in for System.Data.SQLite's SQLiteCommand: hands on to Mono.Data.Sqlite.
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    /// <summary>
    /// Holds a Mono.Data.Sqlite command in Inner and passes text, settings, execution and disposal
    /// on to it; a connection or transaction that is set passes on its own Inner. Each read of
    /// Parameters builds a new wrapper over the same collection, whereas System.Data.SQLite returns
    /// one stored collection.
    /// </summary>
    public class SQLiteCommand : DbCommand
    {
        internal readonly SqliteCommand Inner;
        private SQLiteConnection _connection;
        private SQLiteTransaction _transaction;

        public SQLiteCommand(string commandText, SQLiteConnection connection)
        {
            Inner = new SqliteCommand(commandText);
            DbConnection = connection;
        }

        public override string CommandText { get => Inner.CommandText; set => Inner.CommandText = value; }
        public override int CommandTimeout { get => Inner.CommandTimeout; set => Inner.CommandTimeout = value; }
        public override CommandType CommandType { get => Inner.CommandType; set => Inner.CommandType = value; }
        public override bool DesignTimeVisible { get => Inner.DesignTimeVisible; set => Inner.DesignTimeVisible = value; }
        public override UpdateRowSource UpdatedRowSource { get => Inner.UpdatedRowSource; set => Inner.UpdatedRowSource = value; }

        protected override DbConnection DbConnection
        {
            get => _connection;
            set
            {
                _connection = (SQLiteConnection)value;
                Inner.Connection = _connection?.Inner;
            }
        }

        protected override DbTransaction DbTransaction
        {
            get => _transaction;
            set
            {
                _transaction = (SQLiteTransaction)value;
                Inner.Transaction = _transaction?.Inner;
            }
        }

        public new SQLiteParameterCollection Parameters => new SQLiteParameterCollection(Inner.Parameters);
        protected override DbParameterCollection DbParameterCollection => Inner.Parameters;
        protected override DbParameter CreateDbParameter() => Inner.CreateParameter();

        public override void Cancel() => Inner.Cancel();
        public override void Prepare() => Inner.Prepare();
        public override int ExecuteNonQuery() => Inner.ExecuteNonQuery();
        public override object ExecuteScalar() => Inner.ExecuteScalar();
        public new SQLiteDataReader ExecuteReader() => new SQLiteDataReader(Inner.ExecuteReader());
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => new SQLiteDataReader(Inner.ExecuteReader(behavior));

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
