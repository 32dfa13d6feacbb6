// Stand-in for System.Data.SqlServerCe's SqlCeTransaction (SQL Server Compact, not served): a
// transaction of the SQLite connection underneath, which its commands run in.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
  public class SqlCeTransaction : DbTransaction
  {
    private readonly SqlCeConnection connection;
    private readonly DbTransaction transaction;

    internal SqlCeTransaction(SqlCeConnection connection, DbTransaction transaction)
    {
      this.connection = connection;
      this.transaction = transaction;
    }

    public override IsolationLevel IsolationLevel
    {
      get { return transaction.IsolationLevel; }
    }

    protected override DbConnection DbConnection
    {
      get { return connection; }
    }

    public override void Commit()
    {
      transaction.Commit();
    }

    public override void Rollback()
    {
      transaction.Rollback();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        transaction.Dispose();
      base.Dispose(disposing);
    }
  }
}
