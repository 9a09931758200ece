// Stands in for System.Data.SQLite's SQLiteParameterCollection (the members the code calls):
// hands on to Mono.Data.Sqlite.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    public class SQLiteParameterCollection
    {
        private readonly SqliteParameterCollection _inner;

        internal SQLiteParameterCollection(SqliteParameterCollection inner)
        {
            _inner = inner;
        }

        public DbParameter AddWithValue(string parameterName, object value) => _inner.AddWithValue(parameterName, value);
    }
}
