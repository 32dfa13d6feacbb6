// Stand-in for System.Data.SQLite's SQLiteConnection: a connection to a database file, handed on
// to Mono.Data.Sqlite's connection by the Devart stand-in's connection, which does the same work.
namespace System.Data.SQLite
{
    public class SQLiteConnection : Devart.Data.SQLite.SQLiteConnection
    {
        public SQLiteConnection(string connectionString) : base(connectionString)
        {
        }
    }
}
