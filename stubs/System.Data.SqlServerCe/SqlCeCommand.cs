// Stand-in for System.Data.SqlServerCe's SqlCeCommand (SQL Server Compact, not served): each run
// hands the text and the parameters on to a Mono.Data.Sqlite command on the same connection. The
// SQL Server Compact forms SQLite lacks are written in SQLite's: an IDENTITY column, constraints
// added to a table (a primary key as a unique index, a cascading foreign key as a trigger) and
// @@IDENTITY.
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
  public class SqlCeCommand : DbCommand
  {
    private SqlCeConnection connection;
    private readonly SqlCeParameterCollection parameters = new SqlCeParameterCollection();

    internal SqlCeCommand(SqlCeConnection connection)
    {
      this.connection = connection;
      CommandType = CommandType.Text;
      UpdatedRowSource = UpdateRowSource.None;
    }

    public override string CommandText { get; set; }

    public override int CommandTimeout { get; set; }

    public override CommandType CommandType { get; set; }

    public override bool DesignTimeVisible { get; set; }

    public override UpdateRowSource UpdatedRowSource { get; set; }

    protected override DbConnection DbConnection
    {
      get { return connection; }
      set { connection = (SqlCeConnection)value; }
    }

    public new SqlCeParameterCollection Parameters
    {
      get { return parameters; }
    }

    protected override DbParameterCollection DbParameterCollection
    {
      get { return parameters; }
    }

    protected override DbTransaction DbTransaction { get; set; }

    public override void Cancel()
    {
    }

    public override void Prepare()
    {
    }

    protected override DbParameter CreateDbParameter()
    {
      return new SqlCeParameter();
    }

    /// <summary>
    /// The SQLite command for this command's text and parameters.
    /// </summary>
    private SqliteCommand CreateSqliteCommand()
    {
      SqliteCommand command = connection.Connection.CreateCommand();
      command.CommandText = ToSqlite(CommandText);
      foreach (DbParameter p in parameters)
      {
        var sqlite = new SqliteParameter(p.ParameterName, p.DbType);
        sqlite.Value = p.Value;
        command.Parameters.Add(sqlite);
      }
      return command;
    }

    /// <summary>
    /// The statement in SQLite's words.
    /// </summary>
    internal static string ToSqlite(string sql)
    {
      if (sql == null)
        return null;
      const string name = @"(\[?\w+\]?)";
      sql = Regex.Replace(sql, @"\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
      sql = Regex.Replace(sql, @"^\s*ALTER\s+TABLE\s+" + name + @"\s+ADD\s+CONSTRAINT\s+" + name + @"\s+PRIMARY\s+KEY\s*(\([^)]*\))\s*;?\s*$",
        "CREATE UNIQUE INDEX $2 ON $1 $3;", RegexOptions.IgnoreCase);
      sql = Regex.Replace(sql, @"^\s*ALTER\s+TABLE\s+" + name + @"\s+ADD\s+CONSTRAINT\s+" + name + @"\s+FOREIGN\s+KEY\s*\(\s*" + name +
        @"\s*\)\s*REFERENCES\s+" + name + @"\s*\(\s*" + name + @"\s*\)\s*ON\s+DELETE\s+CASCADE.*$",
        "CREATE TRIGGER $2 AFTER DELETE ON $4 BEGIN DELETE FROM $1 WHERE $3 = OLD.$5; END;", RegexOptions.IgnoreCase | RegexOptions.Singleline);
      return Regex.Replace(sql, @"SELECT\s+@@IDENTITY", "SELECT last_insert_rowid() AS [@@IDENTITY]", RegexOptions.IgnoreCase);
    }

    public override int ExecuteNonQuery()
    {
      using (SqliteCommand command = CreateSqliteCommand())
        return command.ExecuteNonQuery();
    }

    public new SqlCeDataReader ExecuteReader()
    {
      return ExecuteReader(CommandBehavior.Default);
    }

    public new SqlCeDataReader ExecuteReader(CommandBehavior behavior)
    {
      SqliteCommand command = CreateSqliteCommand();
      return new SqlCeDataReader(command, command.ExecuteReader(behavior));
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
    {
      return ExecuteReader(behavior);
    }

    public override object ExecuteScalar()
    {
      using (SqlCeDataReader reader = ExecuteReader())
        return reader.Read() ? reader.GetValue(0) : null;
    }
  }
}
