// Stand-in for System.Data.SqlServerCe's SqlCeParameter (SQL Server Compact, not served): a
// parameter of a SqlCeCommand, typed by SqlDbType or DbType.
using System.Data;
using System.Data.Common;

namespace System.Data.SqlServerCe
{
  public class SqlCeParameter : DbParameter
  {
    private DbType dbType = DbType.Object;
    private SqlDbType sqlDbType;

    public SqlCeParameter()
    {
      Direction = ParameterDirection.Input;
      SourceVersion = DataRowVersion.Current;
    }

    public SqlCeParameter(string parameterName, SqlDbType type) : this()
    {
      ParameterName = parameterName;
      SqlDbType = type;
    }

    public SqlCeParameter(string parameterName, SqlDbType type, int size) : this(parameterName, type)
    {
      Size = size;
    }

    /// <summary>
    /// The SQL Server type; sets DbType to the matching type.
    /// </summary>
    public SqlDbType SqlDbType
    {
      get { return sqlDbType; }
      set
      {
        sqlDbType = value;
        switch (value)
        {
          case SqlDbType.Image:
          case SqlDbType.VarBinary:
          case SqlDbType.Binary: dbType = DbType.Binary; break;
          case SqlDbType.UniqueIdentifier: dbType = DbType.Guid; break;
          case SqlDbType.Bit: dbType = DbType.Boolean; break;
          case SqlDbType.Int: dbType = DbType.Int32; break;
          case SqlDbType.BigInt: dbType = DbType.Int64; break;
          case SqlDbType.DateTime: dbType = DbType.DateTime; break;
          default: dbType = DbType.String; break;
        }
      }
    }

    public override DbType DbType
    {
      get { return dbType; }
      set { dbType = value; }
    }

    public override ParameterDirection Direction { get; set; }

    public override bool IsNullable { get; set; }

    public override string ParameterName { get; set; }

    public override int Size { get; set; }

    public override string SourceColumn { get; set; }

    public override bool SourceColumnNullMapping { get; set; }

    public override DataRowVersion SourceVersion { get; set; }

    public override object Value { get; set; }

    public override void ResetDbType()
    {
      dbType = DbType.Object;
    }
  }
}
