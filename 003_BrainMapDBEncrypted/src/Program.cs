/*
 * Opens the SQLite file BrainMap.db, sets a new encryption password on it, then closes the
 * connection.
 */
using System.Data.SQLite;
namespace BrainMapDBEncrypted {
    class Program {
        static void Main(string[] args) {
            var conSqlite = "Data Source=BrainMap.db;";
            var sqliteCon = new SQLiteConnection(conSqlite);
            sqliteCon.Open();
            // ChangePassword needs an open connection, so it must run between Open and Close.
            sqliteCon.ChangePassword("<DATABASE_PASSWORD>");
            sqliteCon.Close();
        }
    }
}
