/*
 * Runs the SQLiteDB singleton against a temporary database file named per test class instance;
 * xUnit makes a new instance for each test, and Dispose disconnects and deletes that file
 * afterwards. One test writes a PRODUCT_DATA row, disconnects, reconnects through SetDBPath and
 * reads the row back. Another shows that inserts made through SQLiteDB after BeginTransaction on
 * its Conn follow that transaction's rollback or commit. The last opens a second connection with
 * the ref overload of ConnectDB, queries with a named parameter, and checks that a missing file is
 * refused.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using Jalvatia.Database;
using Xunit;

namespace Jalvatia.Tests.Database
{
    public class SQLiteDBTests : IDisposable
    {
        private readonly string _path = Path.Combine(Path.GetTempPath(), "jv_sqlitedb_" + Guid.NewGuid().ToString("N") + ".db");

        public void Dispose()
        {
            SQLiteDB.Instance.DisconnectDB();
            File.Delete(_path);
        }

        private static List<object> Product(uint id, string name)
        {
            // Values are given in column order: the tests read the first as PRODUCT_ID, the second
            // as PRODUCT_NAME, the fifth (100.5) as XDIMENSION and the last as ZDIMENSION; the
            // columns between are never checked.
            return new List<object> { id, name, "Ref" + name, "1,2", 100.5, 200, 300 };
        }

        [Fact]
        public void FactoryTable_SavedAndReadBackFromTheFile()
        {
            // ConnectDB takes no path here, so it opens the file just created; the row read back
            // after SetDBPath shows the insert reached that file.
            Assert.True(SQLiteDB.Instance.CreateSQLiteDBFile(_path));
            Assert.True(SQLiteDB.Instance.ConnectDB());
            SQLiteDB.Instance.CreateTableColumns(TABLE_TYPE.PRODUCT_DATA);
            SQLiteDB.Instance.Insert(TABLE_TYPE.PRODUCT_DATA, Product(7, "Wafer"));
            SQLiteDB.Instance.DisconnectDB();

            // After DisconnectDB, SetDBPath points the singleton at the same file again, so the
            // row checked below has to come from the file rather than from the first connection.
            SQLiteDB.Instance.SetDBPath(_path);
            Assert.True(SQLiteDB.Instance.ConnectDB());
            Assert.True(SQLiteDB.Instance.IsExistDataTable(TABLE_TYPE.PRODUCT_DATA.ToString()));
            DataTable dt = SQLiteDB.Instance.SelectDataTable(TABLE_TYPE.PRODUCT_DATA);

            Assert.Single(dt.Rows);
            DataRow row = dt.Rows[0];
            Assert.Equal("7", row[PRODUCT_DATA_COL.PRODUCT_ID.ToString()].ToString());
            Assert.Equal("Wafer", row[PRODUCT_DATA_COL.PRODUCT_NAME.ToString()].ToString());
            Assert.Equal(100.5, Convert.ToDouble(row[PRODUCT_DATA_COL.XDIMENSION.ToString()]));
            Assert.Equal("300", row[PRODUCT_DATA_COL.ZDIMENSION.ToString()].ToString());
        }

        [Fact]
        public void Transaction_RollbackDropsAndCommitKeepsInserts()
        {
            SQLiteDB.Instance.CreateSQLiteDBFile(_path);
            SQLiteDB.Instance.ConnectDB();
            SQLiteDB.Instance.CreateTableColumns(TABLE_TYPE.PRODUCT_DATA);

            // Insert is not given the transaction but runs on the same Conn, so it takes part in
            // the one begun here; the rollback leaves no row with ID 1, while the commit below
            // keeps ID 2.
            using (SQLiteTransaction transaction = SQLiteDB.Instance.Conn.BeginTransaction())
            {
                SQLiteDB.Instance.Insert(TABLE_TYPE.PRODUCT_DATA, Product(1, "A"));
                transaction.Rollback();
            }
            using (var transaction = SQLiteDB.Instance.Conn.BeginTransaction())
            {
                SQLiteDB.Instance.Insert(TABLE_TYPE.PRODUCT_DATA, Product(2, "B"));
                transaction.Commit();
            }

            DataTable dt = SQLiteDB.Instance.SelectDataTable(TABLE_TYPE.PRODUCT_DATA);
            Assert.Single(dt.Rows);
            Assert.Equal("B", dt.Rows[0][PRODUCT_DATA_COL.PRODUCT_NAME.ToString()].ToString());
        }

        [Fact]
        public void SecondConnection_ReadsWithParametersAndMissingFileIsRefused()
        {
            SQLiteDB.Instance.CreateSQLiteDBFile(_path);
            SQLiteDB.Instance.ConnectDB();
            // RunSQLQuery reports a failed statement as false instead of throwing: creating
            // RESULT_TIME a second time fails because the table already exists.
            Assert.True(SQLiteDB.Instance.RunSQLQuery("CREATE TABLE RESULT_TIME (NAME nvarchar(100), SIM_TIME DATETIME)"));
            Assert.False(SQLiteDB.Instance.RunSQLQuery("CREATE TABLE RESULT_TIME (NAME nvarchar(100))"));
            // This Insert overload takes the table name as a string; the time is stored as text in
            // the DATETIME column and read back with Convert.ToDateTime below.
            SQLiteDB.Instance.Insert("RESULT_TIME", new List<object> { "START", "2024-01-02 03:04:05" });

            // SimResultDBManager.Select*: its own connection on the result file
            string connString = null;
            string dbPath = _path;
            SQLiteConnection conn = null;
            // The ref overload opens a separate connection on dbPath and hands it back through
            // conn, which this test then owns and disposes; connString starts null.
            Assert.True(SQLiteDB.Instance.ConnectDB(ref connString, ref dbPath, ref conn));
            using (conn)
            using (SQLiteCommand cmd = new SQLiteCommand("SELECT SIM_TIME FROM RESULT_TIME WHERE NAME = @name", conn))
            {
                cmd.Parameters.AddWithValue("@name", "START");
                // The reader is closed before the using blocks dispose the command and the
                // connection.
                SQLiteDataReader rdr = cmd.ExecuteReader();
                Assert.True(rdr.Read());
                Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5), Convert.ToDateTime(rdr["SIM_TIME"].ToString()));
                rdr.Close();
            }

            string missing = _path + ".missing";
            SQLiteConnection none = null;
            // For a path with no file the overload returns false, and the next assert also
            // requires that no file was created there.
            Assert.False(SQLiteDB.Instance.ConnectDB(ref connString, ref missing, ref none));
            Assert.False(File.Exists(missing));
        }
    }
}
