// Stand-in for System.Data.SqlServerCe's SqlCeDataReader (SQL Server Compact, not served): reads
// the rows of a Mono.Data.Sqlite reader. A column declared INTEGER or INT is SQL Server's int and
// reads as Int32, as SQL Server Compact gives it; other values are SQLite's.
using System.Collections;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
  public class SqlCeDataReader : DbDataReader
  {
    private readonly SqliteCommand command;
    private readonly SqliteDataReader reader;

    internal SqlCeDataReader(SqliteCommand command, SqliteDataReader reader)
    {
      this.command = command;
      this.reader = reader;
    }

    private bool IsInt(int i)
    {
      string type = reader.GetDataTypeName(i);
      return string.Equals(type, "INTEGER", StringComparison.OrdinalIgnoreCase) ||
        string.Equals(type, "INT", StringComparison.OrdinalIgnoreCase);
    }

    public override object this[int i]
    {
      get { return GetValue(i); }
    }

    public override object this[string name]
    {
      get { return GetValue(GetOrdinal(name)); }
    }

    public override int Depth
    {
      get { return reader.Depth; }
    }

    public override int FieldCount
    {
      get { return reader.FieldCount; }
    }

    public override bool HasRows
    {
      get { return reader.HasRows; }
    }

    public override bool IsClosed
    {
      get { return reader.IsClosed; }
    }

    public override int RecordsAffected
    {
      get { return reader.RecordsAffected; }
    }

    public override bool Read()
    {
      return reader.Read();
    }

    public override bool NextResult()
    {
      return reader.NextResult();
    }

    public override void Close()
    {
      reader.Close();
      command.Dispose();
    }

    public override string GetName(int i)
    {
      return reader.GetName(i);
    }

    public override int GetOrdinal(string name)
    {
      return reader.GetOrdinal(name);
    }

    public override string GetDataTypeName(int i)
    {
      return reader.GetDataTypeName(i);
    }

    public override Type GetFieldType(int i)
    {
      return IsInt(i) ? typeof(int) : reader.GetFieldType(i);
    }

    /// <summary>
    /// As SQL Server Compact types them: an int column and COUNT give Int32, @@IDENTITY a decimal.
    /// </summary>
    public override object GetValue(int i)
    {
      object value = reader.GetValue(i);
      if (value is long && reader.GetName(i) == "@@IDENTITY")
        return (decimal)(long)value;
      bool count = reader.GetName(i).StartsWith("COUNT(", StringComparison.OrdinalIgnoreCase);
      return value is long && (IsInt(i) || count) ? (object)checked((int)(long)value) : value;
    }

    public override int GetValues(object[] values)
    {
      int n = Math.Min(values.Length, FieldCount);
      for (int i = 0; i < n; i++)
        values[i] = GetValue(i);
      return n;
    }

    public override bool IsDBNull(int i)
    {
      return reader.IsDBNull(i);
    }

    public override bool GetBoolean(int i)
    {
      return reader.GetBoolean(i);
    }

    public override byte GetByte(int i)
    {
      return reader.GetByte(i);
    }

    public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length)
    {
      return reader.GetBytes(i, fieldOffset, buffer, bufferOffset, length);
    }

    public override char GetChar(int i)
    {
      return reader.GetChar(i);
    }

    public override long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length)
    {
      return reader.GetChars(i, fieldOffset, buffer, bufferOffset, length);
    }

    public override DateTime GetDateTime(int i)
    {
      return reader.GetDateTime(i);
    }

    public override decimal GetDecimal(int i)
    {
      return reader.GetDecimal(i);
    }

    public override double GetDouble(int i)
    {
      return reader.GetDouble(i);
    }

    public override float GetFloat(int i)
    {
      return reader.GetFloat(i);
    }

    public override Guid GetGuid(int i)
    {
      return reader.GetGuid(i);
    }

    public override short GetInt16(int i)
    {
      return reader.GetInt16(i);
    }

    public override int GetInt32(int i)
    {
      return reader.GetInt32(i);
    }

    public override long GetInt64(int i)
    {
      return reader.GetInt64(i);
    }

    public override string GetString(int i)
    {
      return reader.GetString(i);
    }

    public override IEnumerator GetEnumerator()
    {
      return new DbEnumerator(this);
    }

    public override DataTable GetSchemaTable()
    {
      return reader.GetSchemaTable();
    }
  }
}
