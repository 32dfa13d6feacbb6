using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace App.Scripting
{
    internal partial class FtpJavascriptBridge
    {
        /// <summary>
        /// A value as plain data for JSON: strings, numbers, booleans and dates stay as they
        /// are, a Guid becomes its text, a dictionary an object and a collection an array of
        /// converted values; a data set becomes an object of its tables' rows and a row an object
        /// of its columns (a null column is null); any other object becomes an object of its
        /// public properties.
        /// </summary>
        internal static object ToSimpleType(object value)
        {
            if (value == null || value is string || value is DateTime || value.GetType().IsPrimitive || value is decimal)
                return value;
            if (value is Guid || value.GetType().IsEnum)
                return value.ToString();
            if (value is DataSet)
            {
                Dictionary<string, object> tables = new Dictionary<string, object>();
                foreach (DataTable table in ((DataSet)value).Tables)
                    tables[table.TableName] = ToSimpleType(table.Rows);
                return tables;
            }
            DataRow row = value as DataRow;
            if (row != null)
            {
                Dictionary<string, object> columns = new Dictionary<string, object>();
                foreach (DataColumn column in row.Table.Columns)
                    columns[column.ColumnName] = row.IsNull(column) ? null : ToSimpleType(row[column]);
                return columns;
            }
            if (value is IDictionary)
            {
                Dictionary<string, object> map = new Dictionary<string, object>();
                foreach (DictionaryEntry entry in (IDictionary)value)
                    map[entry.Key.ToString()] = ToSimpleType(entry.Value);
                return map;
            }
            if (value is IEnumerable)
            {
                List<object> list = new List<object>();
                foreach (object item in (IEnumerable)value)
                    list.Add(ToSimpleType(item));
                return list;
            }
            Dictionary<string, object> properties = new Dictionary<string, object>();
            foreach (PropertyInfo property in value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.GetIndexParameters().Length == 0)
                    properties[property.Name] = ToSimpleType(property.GetValue(value, null));
            }
            return properties;
        }
    }
}
