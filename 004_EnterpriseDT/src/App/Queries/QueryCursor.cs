/*
 * Holds either a query id with a position, or a table of rows read from a data reader, and exposes
 * each through getters. Which values are filled depends on the constructor used; the others keep
 * their defaults.
 */
namespace App.Queries
{
    using App.Converters;
    using App.Results;
    using Jint.Native;
    using System.Data;
    using System.Runtime.CompilerServices;

    [AllowJintInvocation]
    internal class QueryCursor
    {
        private ResultTable table;
        private int queryId;
        private long position;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetPosition()
        {
            return this.position;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public QueryCursor(int queryId, long position)
        {
            // Position starts at -1 and is then replaced by the given value. This constructor
            // leaves the table null.
            this.position = -1L;
            this.queryId = queryId;
            this.position = position;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public QueryCursor(IDataReader reader, ScriptEngineHost converter)
        {
            // A cursor built from a reader keeps position -1 and query id 0, and reads all rows
            // into the table at once.
            this.position = -1L;
            this.table = new ResultTable(reader, converter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public long GetQueryId()
        {
            return (long)this.queryId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ResultTable GetTable()
        {
            return this.table;
        }
    }
}
