// Stand-in for Devart.Data.SQLite (Devart's dotConnect for SQLite, which is not served): the
// connection the licence tool opens, handing every call on to Mono.Data.Sqlite.
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace Devart.Data.SQLite
{
  public class SQLiteConnection : DbConnection
  {
    private readonly SqliteConnection connection;

    public SQLiteConnection(string connectionString)
    {
      connection = new SqliteConnection(connectionString);
    }

    public override string ConnectionString
    {
      get { return connection.ConnectionString; }
      set { connection.ConnectionString = value; }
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

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
    {
      return isolationLevel == IsolationLevel.Unspecified ? connection.BeginTransaction() : connection.BeginTransaction(isolationLevel);
    }

    protected override DbCommand CreateDbCommand()
    {
      return connection.CreateCommand();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        connection.Dispose();
      base.Dispose(disposing);
    }
  }
}
