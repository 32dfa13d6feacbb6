// Stand-in for System.Data.SqlServerCe's SqlCeEngine (SQL Server Compact, not served): creates
// the database file, an empty SQLite database.
using System.IO;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
  public class SqlCeEngine : IDisposable
  {
    private string connectionString;

    public SqlCeEngine()
    {
    }

    public SqlCeEngine(string connectionString)
    {
      this.connectionString = connectionString;
    }

    public string LocalConnectionString
    {
      get { return connectionString; }
      set { connectionString = value; }
    }

    /// <summary>
    /// Creates the database named by the Data Source; like SQL Server Compact, fails when the
    /// file exists.
    /// </summary>
    public void CreateDatabase()
    {
      string path = SqlCeConnection.GetDataSource(connectionString);
      if (File.Exists(path))
        throw new IOException("The database file already exists: " + path);
      using (var connection = new SqliteConnection(SqlCeConnection.ToSqlite(connectionString)))
        connection.Open();
    }

    public void Dispose()
    {
    }
  }
}
