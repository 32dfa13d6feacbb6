// Stand-in for System.Data.SQLite's provider factory: what DbProviderFactories hands out for the
// invariant name "System.Data.SQLite" (registered in the programs' App.config). Every object it
// makes is Mono.Data.Sqlite's.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SQLite
{
    public sealed class SQLiteFactory : DbProviderFactory
    {
        public static readonly SQLiteFactory Instance = new SQLiteFactory();

        public override DbConnection CreateConnection()
        {
            return new SqliteConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new SqliteCommand();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new SqliteDataAdapter();
        }

        public override DbParameter CreateParameter()
        {
            return new SqliteParameter();
        }

        public override DbCommandBuilder CreateCommandBuilder()
        {
            return new SqliteCommandBuilder();
        }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new SqliteConnectionStringBuilder();
        }
    }
}
