// Stand-in for System.Data.SqlServerCe (SQL Server Compact, which is not served): a connection to
// a database file, handed on to Mono.Data.Sqlite. Unique identifiers are stored as text, the form
// in which the configuration's other writers store them.
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
  public class SqlCeConnection : DbConnection
  {
    private readonly SqliteConnection connection;

    public SqlCeConnection(string connectionString)
    {
      connection = new SqliteConnection(ToSqlite(connectionString));
    }

    /// <summary>
    /// The SQLite connection string for a SQL Server Compact one, whose Data Source may be
    /// quoted.
    /// </summary>
    internal static string ToSqlite(string connectionString)
    {
      var builder = new SqliteConnectionStringBuilder();
      builder.DataSource = GetDataSource(connectionString);
      builder.BinaryGUID = false;
      return builder.ToString();
    }

    internal static string GetDataSource(string connectionString)
    {
      var builder = new DbConnectionStringBuilder();
      builder.ConnectionString = connectionString;
      return (string)builder["Data Source"];
    }

    internal SqliteConnection Connection
    {
      get { return connection; }
    }

    public override string ConnectionString
    {
      get { return connection.ConnectionString; }
      set { connection.ConnectionString = ToSqlite(value); }
    }

    public override string Database
    {
      get { return connection.Database; }
    }

    public override string DataSource
    {
      get { return connection.DataSource; }
    }

    public override string ServerVersion
    {
      get { return connection.ServerVersion; }
    }

    public override ConnectionState State
    {
      get { return connection.State; }
    }

    public override void ChangeDatabase(string databaseName)
    {
      connection.ChangeDatabase(databaseName);
    }

    public override void Open()
    {
      connection.Open();
    }

    public override void Close()
    {
      connection.Close();
    }

    public new SqlCeCommand CreateCommand()
    {
      return new SqlCeCommand(this);
    }

    public new SqlCeTransaction BeginTransaction()
    {
      return new SqlCeTransaction(this, connection.BeginTransaction());
    }

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
    {
      return new SqlCeTransaction(this, connection.BeginTransaction(isolationLevel));
    }

    protected override DbCommand CreateDbCommand()
    {
      return CreateCommand();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        connection.Dispose();
      base.Dispose(disposing);
    }
  }
}
