/*
 * Opens database connections for scripts from one prefixed string. The prefix or file extension
 * picks one of these: SQL Server Compact or SQLite files inside the user's virtual file system,
 * SQL Server, ODBC, OLE DB, a registered ADO.NET provider, or a driver DLL loaded from the Drivers
 * folder. File databases are resolved against the session's home or working directory and must sit
 * on a Windows adapter with read and write permission. Provider and driver connections are opened
 * once as a test and then closed. Each connection is wrapped in a DatabaseConnection and kept in a
 * list, so Dispose can close them.
 */
using Jint.Native;
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.IO;
using EnterpriseDT.Net.FtpServer.FileSystem.Windows;
using EnterpriseDT.Util.Debug;
using System.Data.SQLite;
using System.Text.RegularExpressions;
using EnterpriseDT.Util;
using EnterpriseDT.Net.FtpServer.Http.Javascript;
using EnterpriseDT.Net.FtpServer.FileSystem;
using App.Converters;
using ClientSessions;
using DatabaseConnections;
using VirtualFiles;
using PlugInHosts;

namespace DatabaseAccess
{
    [AllowJintInvocation()]
    class DatabaseConnectionManager : IDisposable
    {
        static Logger logger = Logger.GetLogger("WorkerUtilsDatabase");

        IClientSession worker;
        GetWorkDirDelegate GetWorkDir;
        ScriptEngineHost engine;

        /// <summary>
        /// Holds every connection handed out by OpenConnection. Nothing removes entries, so Dispose
        /// closes each one when the manager ends.
        /// </summary>
        List<DatabaseConnection> connections = new List<DatabaseConnection>();
        internal DatabaseConnectionManager(IClientSession worker, GetWorkDirDelegate GetWorkDir, ScriptEngineHost engine)
        {
            this.worker = worker;
            this.GetWorkDir = GetWorkDir;
            this.engine = engine;
        }
        public DatabaseConnection OpenConnection(string connectionString, string providerName)
        {
            IDbConnection conn;

            // Prefixes are matched case-insensitively in this order, so "sqlserverce:" is tested
            // before "sqlserver:". A bare path ending in ".sdf" is treated as Compact, and an
            // extension starting with ".sqlite" (such as ".sqlite3") as SQLite.
            if (connectionString.ToLower().StartsWith("sqlserverce:") || PathUtil.GetExtension(connectionString).ToLower() == ".sdf")
                conn = GetSqlServerDBConnection("sqlserverce:", connectionString);
            else if (connectionString.ToLower().StartsWith("sqlite:") || PathUtil.GetExtension(connectionString).StartsWith(".sqlite"))
                conn = GetSqlServerDBConnection("sqlite:", connectionString);
            else if (connectionString.ToLower().StartsWith("sqlserver:"))
                conn = GetSqlServerConnection(connectionString);
            else if (connectionString.ToLower().StartsWith("odbc:"))
                conn = GetODBCConnection(connectionString.Substring("odbc:".Length));
            else if (connectionString.ToLower().StartsWith("oledb:"))
                conn = GetOLEDBConnection(connectionString.Substring("oledb:".Length));
            else
            {
                // Any other "name:rest" string goes to a registered provider: "mysql:server=x"
                // gives driver "mysql" and connection string "server=x". The name may hold
                // letters, digits, hyphens and dots. Strings with no such prefix fall through to
                // the tab-separated driver DLL form.
                Match driverMatch = Regex.Match(connectionString, @"^([a-zA-Z0-9\-\.]+):(.*)");
                if (driverMatch.Success)
                {
                    string driverName = driverMatch.Groups[1].Value;
                    string connString = driverMatch.Groups[2].Value;
                    conn = GetAppDataConnection(driverName, connString);
                }
                else
                    conn = GetNetConnection(connectionString);
            }
            // SQL Server, ODBC, OLE DB and file connections come back unopened; DatabaseConnection
            // opens and closes them around each transaction.
            var dbConn = new DatabaseConnection(conn, engine);
            connections.Add(dbConn);
            return dbConn;
        }
        private IDbConnection GetSqlServerConnection(string databaseName)
        {
            if (databaseName.ToLower().StartsWith("sqlserver:"))
                databaseName = databaseName.Substring("sqlserver:".Length);
            return new System.Data.SqlClient.SqlConnection(databaseName);
        }
        private IDbConnection GetOLEDBConnection(string databaseName)
        {
            return new System.Data.OleDb.OleDbConnection(databaseName);
        }
        private IDbConnection GetODBCConnection(string databaseName)
        {
            return new System.Data.Odbc.OdbcConnection(databaseName);
        }
        private IDbConnection GetSqlServerDBConnection(string databaseType, string databaseName)
        {
            // The prefix is optional here because a bare ".sdf" or ".sqlite" path also reaches
            // this method.
            if (databaseName.ToLower().StartsWith(databaseType))
                databaseName = databaseName.Substring(databaseType.Length);

            IDbConnection conn;

            IUserSession session = worker.UserSession;

            // "~/" maps to the user's home path with a trailing separator. Replace swaps every
            // "~/" in the string, not only the leading one.
            if (databaseName.StartsWith("~/"))
                databaseName = databaseName.Replace("~/", PathUtil.EnsureTrailingSeparator(session.FullHomePath));

            // Relative paths are taken from the script's working directory, read through the
            // GetWorkDir delegate at call time.
            if (PathUtil.IsRelative(databaseName))
                databaseName = PathUtil.Combine(GetWorkDir(), databaseName);

            VirtualFile file = worker.UserSession.Site.FileSystem.GetFile(session, databaseName);

            // The database must map to a real disc file, so any adapter other than WindowsAdapter
            // is refused, for SQLite as well as Compact.
            if (!(file.Node.NodeType.GetFileSystemAdapter(session) is WindowsAdapter))
                throw new IncompatibleAdapterException("SQL Server Compact databases must be in Windows folders.");

            // Permissions are checked for the session user, who needs both read and write.
            EffectivePermissions permissions = session.GetFilePermissions(file);
            if (!permissions[PermissionBits.FileRead] || !permissions[PermissionBits.FileWrite])
                throw new VirtualFilePermissionException("The user doesn't have read and write permissions on {0}.", 
                    file.GetFullPath());

            // The virtual path is turned into the real disc path that the provider will open.
            string discDBName = file.GetRealPath(session);

            string fullString = "Data Source = " + discDBName;

            // Only the two type strings passed by OpenConnection are handled; any other value ends
            // in a SQLException.
            if (databaseType == "sqlserverce:")
            {
                // A missing Compact database is first created empty at that path; for SQLite no
                // file is created here.
                if (!file.Exists(session))
                {
                    using (SqlCeEngine engine = new SqlCeEngine())
                    {
                        engine.LocalConnectionString = fullString;
                        engine.CreateDatabase();
                    }
                }

                conn = new SqlCeConnection(fullString);
            }
            else if (databaseType == "sqlite:")
            {
                conn = new SQLiteConnection(fullString);
            }
            else
                throw new SQLException(1, "Unknown database type: " + databaseType);
            return conn;
        }

        private IDbConnection GetNetConnection(string connectionType)
        {
            // Expects exactly three tab-separated parts: the driver DLL file name, the connection
            // class's full name, and the connection string. Any other count is refused.
            string[] items = connectionType.Split(new[] { '\t' });
            if (items == null || items.Length != 3) throw new SQLException(1, @"Database name must be '(driver-dll-name);{connection-class};{connection-string}");

            string driverID = items[0];
            string connectionClassName = items[1];
            string connectionString = items[2];

            string exeFileName = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // Driver DLLs are looked up only in a "Drivers" folder beside the running assembly.
            string actualDllFileName = Path.Combine(Path.Combine(exeFileName, "Drivers"), driverID);
            if (!File.Exists(actualDllFileName)) throw new SQLException(1, "Could not find database driver " + actualDllFileName);

            Assembly asm;
            try
            {
                asm = Assembly.LoadFile(actualDllFileName);
            }
            catch (Exception exc)
            {
                logger.Error("Could not load DB driver {0}", exc, actualDllFileName);
                throw new SQLException(1, "Could not load DB driver: " + exc.Message);
            }

            IDbConnection conn;
            try
            {
                // GetType returns null for an unknown class name, which makes CreateInstance throw
                // and lands in the catch below. A class that does not implement IDbConnection
                // fails the cast there too.
                Type connType = asm.GetType(connectionClassName);
                conn = (IDbConnection)Activator.CreateInstance(connType);
            }
            catch (Exception exc)
            {
                while (exc.InnerException != null) exc = exc.InnerException;
                // The innermost exception is logged and reported, because reflection wraps
                // constructor failures in outer exceptions.
                logger.Error("Could not instantiate connection class {0}", exc, connectionClassName);
                throw new SQLException(1, "Could not instantiate connection class: " + exc.Message);
            }
            conn.ConnectionString = connectionString;

            try
            {
                // The connection is opened once only to prove that the driver and the string work.
                // The finally closes it again and ignores close errors, so the caller gets a
                // closed connection.
                conn.Open();
            }
            catch (Exception exc)
            {
                logger.Error("Could not open database connection using {0}", exc, connectionClassName);
                throw new SQLException(1, "Could not open database connection: " + exc.Message);
            }
            finally
            {
                try
                {
                    conn.Close();
                }
                catch { }
            }
            return conn;
        }
        private IDbConnection GetAppDataConnection(string providerName, string connectionString)
        {
            DataRow factoryRow = null;
            providerName = providerName.ToLower();
            // Scans the provider table registered with DbProviderFactories, where column 2 is the
            // invariant name and column 0 the display name. The first row whose name contains the
            // given text wins, so "sqlclient" matches "System.Data.SqlClient".
            foreach (DataRow dr in DbProviderFactories.GetFactoryClasses().Rows)
            {
                var name1 = dr[2].ToString().ToLower();
                var name2 = dr[0].ToString().ToLower();

                if (name1.Contains(providerName) || name2.Contains(providerName))
                {
                    factoryRow = dr;
                    break;
                }
            }
            if (factoryRow == null) throw new SQLException(1, "Could not find provider that matches the given name: " + providerName);

            DbProviderFactory factory = DbProviderFactories.GetFactory(factoryRow);
            DbConnection conn = factory.CreateConnection();
            conn.ConnectionString = connectionString;

            try
            {
                conn.Open();
            }
            catch (Exception exc)
            {
                // The message thrown to the script includes the connection string, while the
                // logged message names only the provider.
                string msg = string.Format("Could not open database connection {0} using provider {1}", connectionString, factoryRow[2]);
                logger.Error(string.Format("Could not open database connection using provider {0}", factoryRow[2]), exc);
                throw new SQLException(1, msg);
            }
            finally
            {
                try
                {
                    conn.Close();
                }
                catch { }
            }
            return conn;
        }

        public void Dispose()
        {
            // Each DatabaseConnection.Close disposes its underlying connection; the list itself is
            // not cleared.
            foreach (var conn in connections)
            {
                conn.Close();
            }
        }
    }
}
