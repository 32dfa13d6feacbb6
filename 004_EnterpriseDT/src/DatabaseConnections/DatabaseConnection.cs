/*
 * Wraps one ADO.NET connection for scripts and runs each script callback inside its own
 * transaction. The connection is opened before the callback and closed after it, so it stays
 * closed between calls. The class also stores the query that TransactionExecutor uses to fetch the
 * last inserted row id.
 */
using System;
using System.Data;
using Jint.Native;
using App.Converters;
using DatabaseTransactions;
using Transactions.Callbacks;

namespace DatabaseConnections
{
    [AllowJintInvocation()]
    class DatabaseConnection
    {
        ScriptEngineHost engine;
        IDbConnection _conn;
        /// <summary>
        /// Null until set. TransactionExecutor stores the first query that works here, so later
        /// inserts reuse it.
        /// </summary>
        string lastRowIdQuery;
        public DatabaseConnection(IDbConnection conn, ScriptEngineHost engine)
        {
            this._conn = conn;
            this.engine = engine;
        }

        public string GetLastRowIdQuery()
        {
            return lastRowIdQuery;
        }

        public void SetLastRowIdQuery(string value)
        {
            lastRowIdQuery = value;
        }

        /// <summary>
        /// Passing false selects the non-query path in TransactionExecutor, which returns affected
        /// rows and an insert id.
        /// </summary>
        public void ExecuteInTransaction(Invoke2 callback)
        {
            TCallback(callback, false);
        }

        /// <summary>
        /// Passing true makes TransactionExecutor run statements through a data reader and return
        /// rows.
        /// </summary>
        public void QueryInTransaction(Invoke2 callback)
        {
            TCallback(callback, true);
        }
        private void TCallback(Invoke2 callback, bool isSync)
        {
            if (callback == null) throw new ArgumentNullException("callback");

            try
            {
                // Each call opens the connection itself, and the finally below closes it even when
                // the callback throws.
                _conn.Open();

                IDbTransaction transaction = null;
                try
                {
                    transaction = _conn.BeginTransaction();

                    // The callback runs to completion first, and commit happens only if it returns
                    // without throwing.
                    callback(new TransactionExecutor(this, transaction, isSync, engine));

                    transaction.Commit();
                }
                catch
                {
                    // transaction is still null when BeginTransaction itself failed, so there is
                    // nothing to roll back. The original exception is rethrown unchanged.
                    if (transaction != null)
                        transaction.Rollback();

                    throw;
                }
            }
            finally
            {
                _conn.Close();
            }
        }

        public void Close()
        {
            _conn.Dispose();
        }
    }
}
