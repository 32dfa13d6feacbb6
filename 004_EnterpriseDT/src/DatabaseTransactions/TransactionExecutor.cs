/*
 * Runs SQL statements for a script inside one open transaction, binding script array values as
 * positional parameters. In query mode it reads results through a data reader into a QueryCursor.
 * Otherwise it returns the affected row count and, for statements containing "insert", the new row
 * id. Any failure surfaces as a SQLException carrying the SQL text.
 */
using System;
using System.Data;
using Jint.Native;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Http.Javascript;
using App.Converters;
using App.Queries;
using DatabaseConnections;

namespace DatabaseTransactions
{
    [AllowJintInvocation()]
    class TransactionExecutor
    {
        Logger logger = Logger.GetLogger("SQLTransactionSync");
        DatabaseConnection conn;
        ScriptEngineHost engine;
        IDbTransaction transaction;
        bool isSync;

        public TransactionExecutor(DatabaseConnection conn, IDbTransaction transaction, bool isSync, ScriptEngineHost engine)
        {
            this.conn = conn;
            this.transaction = transaction;
            this.isSync = isSync;
            this.engine = engine;
        }


        public QueryCursor Execute(string sqlQuery)
        {
            return ExecuteWithArguments(sqlQuery, null);
        }

        public QueryCursor ExecuteWithParameter(string sqlQuery, object param1)
        {
            // The single value is wrapped into a one-element script array so it goes through the
            // same binding as ExecuteWithArguments.
            JsArray args = engine.Global.ArrayClass.New();
            args.put(0, engine.Global.WrapClr(param1));
            return ExecuteWithArguments(sqlQuery, args);
        }

        public QueryCursor ExecuteWithArguments(string sqlQuery, JsArray args)
        {
            try
            {
                IDbCommand cmd = transaction.Connection.CreateCommand();
                cmd.CommandText = sqlQuery;
                // The command is attached to the transaction, since providers such as SqlClient
                // refuse to run a command without it while a transaction is pending.
                cmd.Transaction = transaction;

                if (args != null)
                {
                    for (int i = 0; i < args.Length; i++)
                    {
                        // Parameters are added unnamed in array order, so they bind by position.
                        IDbDataParameter param = cmd.CreateParameter();
                        object value = args.get(i).Value;
                        // A null value becomes DBNull, the ADO.NET form of SQL NULL.
                        if (value == null) value = DBNull.Value;
                        if (value is DateTime)
                        {
                            // The DateTime's ticks are read as UTC and turned into local time. In
                            // a zone at UTC+2, a value of 10:00 is sent as 12:00.
                            value = new DateTime(((DateTime)value).Ticks, DateTimeKind.Utc).ToLocalTime();
                        }
                        param.Value = value;
                        cmd.Parameters.Add(param);
                    }
                }

                if (isSync)
                {
                    // The reader is disposed as soon as the QueryCursor constructor returns, so
                    // the cursor must take its rows during construction.
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        return new QueryCursor(reader, engine);
                    }
                }
                else
                {
                    int rows = cmd.ExecuteNonQuery();
                    long id = -1;
                    // The check is a substring match on the lowercased text, so "INSERT" anywhere
                    // in the statement triggers the id lookup. Otherwise id stays -1.
                    if (cmd.CommandText.ToLower().Contains("insert"))
                        id = GetInsertID(cmd);
                    return new QueryCursor(rows, id);
                }
            }
            catch (Exception exc)
            {
                // Every failure, including parameter binding, is rethrown as the original message
                // with the SQL appended after a newline.
                throw new SQLException(1, exc.Message + "\nSQL: " + sqlQuery);
            }
        }
        private long GetInsertID(IDbCommand cmd)
        {
            try
            {
                // The first insert on a connection tries SQL Server's "SELECT @@IDENTITY" unless a
                // script has set another query. The same command is reused, so the lookup runs in
                // the same transaction.
                if (conn.GetLastRowIdQuery() == null)
                    conn.SetLastRowIdQuery("SELECT @@IDENTITY");
                cmd.CommandText = conn.GetLastRowIdQuery();
                string id = cmd.ExecuteScalar().ToString();
                // An empty result, as when no identity value was produced, gives -1.
                if (id == "")
                    return -1;
                return long.Parse(id);
            }
            catch
            {
                // On any failure the SQLite query is stored on the connection, so later inserts go
                // straight to it. If that query fails too, the script has to set lastRowIdQuery
                // itself.
                conn.SetLastRowIdQuery("SELECT last_insert_rowid()");
                try
                {
                    cmd.CommandText = conn.GetLastRowIdQuery();
                    return long.Parse(cmd.ExecuteScalar().ToString());
                }
                catch
                {
                    throw new SQLException(1, "Could not retrieve insert-ID: please set lastRowIdQuery for the database");
                }
            }
        }
    }
}
