/*
 * Reads every row of a data reader up front into a list of script objects, with one property per
 * column keyed by the column name. The rows are then served through a numeric indexer and a row
 * count.
 */
namespace App.Results
{
    using App.Converters;
    using Jint.Native;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Runtime.CompilerServices;

    [AllowJintInvocation]
    internal class ResultTable
    {
        private List<JsObject> rows;

        public JsObject this[double index]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The double index is truncated toward zero, so 1.9 reads row 1. Any value outside
                // 0 to Count-1 throws from the list.
                return this.rows[(int)index];
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ResultTable(IDataReader reader, ScriptEngineHost converter)
        {
            this.rows = new List<JsObject>();
            // The reader is consumed to its end here and is not closed.
            while (reader.Read())
            {
                JsObject row = new JsObject();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    object value = reader[i];
                    if (value is DateTime)
                    {
                        // Keeps the same ticks and only marks the kind Local, so a UTC 12:00
                        // becomes a local 12:00 without shifting the clock.
                        value = new DateTime(((DateTime)value).Ticks, DateTimeKind.Local);
                    }
                    // Columns sharing a name write to the same property, so the last one wins.
                    row[reader.GetName(i)] = (JsInstance)converter.ToJsValue<object>(value);
                }
                this.rows.Add(row);
            }
        }

        public long Length
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get =>
                this.rows.Count;
        }
    }
}
