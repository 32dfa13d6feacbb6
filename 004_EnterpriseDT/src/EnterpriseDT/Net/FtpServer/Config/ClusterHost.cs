using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using EnterpriseDT.Util.Debug;
using Mono.Data.Sqlite;

namespace EnterpriseDT.Net.FtpServer.Config
{
    /// <summary>
    /// The configuration store of a server (Server.ConfigStore): loads config.db into the
    /// ConfigDataSet through SQLite and writes the data set's changes back.
    /// </summary>
    internal partial class ClusterHost
    {
        private static Logger log = Logger.GetLogger("ClusterHost");

        private string configPath;
        private ConfigDataSet configDataSet;
        private DateTime lastModifiedTime;
        private readonly object saveLock = new object();

        /// <summary>
        /// A store for the database at configPath. When the file does not exist and a schema
        /// script is given, the database is created from that script.
        /// </summary>
        internal ClusterHost(string configPath, string schemaPath)
        {
            this.configPath = Path.GetFullPath(configPath);
            if (!File.Exists(this.configPath))
            {
                if (schemaPath == null)
                    throw new ConfigException("Cannot find config file {0}", this.configPath);
                log.Info("Creating configuration {0} from {1}", this.configPath, schemaPath);
                using (SqliteConnection connection = Open())
                using (SqliteCommand command = connection.CreateCommand())
                {
                    command.CommandText = File.ReadAllText(schemaPath);
                    command.ExecuteNonQuery();
                }
            }
        }

        internal string ConfigPath
        {
            get { return configPath; }
        }

        private SqliteConnection Open()
        {
            SqliteConnection connection = new SqliteConnection("Data Source=" + configPath);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Reads every table of the data set that the database holds, then sets the runtime
        /// values of this process (the server row it runs as).
        /// </summary>
        internal ConfigDataSet Load()
        {
            log.Info("Loading configuration from " + configPath);
            ConfigDataSet ds = new ConfigDataSet();
            ds.EnforceConstraints = false;
            using (SqliteConnection connection = Open())
            {
                foreach (DataTable table in ds.Tables)
                {
                    List<string> columns = GetColumns(connection, table);
                    if (columns.Count == 0)
                        continue;
                    using (SqliteCommand command = connection.CreateCommand())
                    {
                        command.CommandText = "SELECT [" + string.Join("],[", columns.ToArray()) + "] FROM [" + table.TableName + "]";
                        using (SqliteDataReader reader = command.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                DataRow row = table.NewRow();
                                for (int i = 0; i < columns.Count; i++)
                                {
                                    DataColumn column = table.Columns[columns[i]];
                                    object value = reader.IsDBNull(i) ? null : reader.GetValue(i);
                                    row[column] = value == null ? DBNull.Value : ToColumnValue(value, column.DataType);
                                }
                                table.Rows.Add(row);
                            }
                        }
                    }
                }
            }
            try
            {
                ds.EnforceConstraints = true;
            }
            catch (ConstraintException e)
            {
                throw new ConfigException(e, "Invalid configuration {0}: {1}{2}", configPath, e.Message, ds.GetErrors());
            }
            ds.AcceptChanges();

            ConfigDataSet.ServerRow serverRow = null;
            foreach (ConfigDataSet.ServerRow row in ds.Server)
            {
                if (serverRow == null || (!row.IsMachineNameNull() &&
                    string.Equals(row.MachineName, Environment.MachineName, StringComparison.OrdinalIgnoreCase)))
                    serverRow = row;
            }
            if (serverRow == null)
                throw new ConfigException("No server defined in configuration {0}", configPath);
            ds.SetRuntimeVariables(serverRow.ServerID, Environment.MachineName);
            ds.Initialize();
            ds.AcceptChanges();

            configDataSet = ds;
            lastModifiedTime = File.GetLastWriteTime(configPath);
            RecordMachine(ds, serverRow);
            return ds;
        }

        /// <summary>
        /// The loaded configuration (loaded on first use).
        /// </summary>
        internal ConfigDataSet GetConfigDataSet()
        {
            if (configDataSet == null)
                Load();
            return configDataSet;
        }

        /// <summary>
        /// The bytes of the configuration's database file (as the admin folder serves it).
        /// </summary>
        internal byte[] GetConfigFile()
        {
            return File.ReadAllBytes(configPath);
        }

        /// <summary>
        /// Time of the last load or save of the configuration.
        /// </summary>
        internal DateTime GetLastModifiedTime()
        {
            return lastModifiedTime;
        }

        /// <summary>
        /// Writes the changes of the data set to the database, parents before children for
        /// added and changed rows and children before parents for deleted rows, in one
        /// transaction, then accepts them. With acceptChanges false the changes stay pending
        /// in the data set.
        /// </summary>
        internal void Save(bool acceptChanges)
        {
            Save(acceptChanges, true);
            SynchronizeSecondaries();
        }

        /// <summary>
        /// With newChangeSet, changes that no change-set holds yet are put into a new one first.
        /// </summary>
        private void Save(bool acceptChanges, bool newChangeSet)
        {
            lock (saveLock)
            {
                ConfigDataSet ds = GetConfigDataSet();
                if (!ds.HasChanges())
                    return;
                if (newChangeSet && ds.HasUnstampedChanges())
                {
                    ds.NewChangeSet();
                    ds.UpdateChangeSet();
                }
                List<DataTable> tables = OrderTables(ds);
                using (SqliteConnection connection = Open())
                using (SqliteTransaction transaction = connection.BeginTransaction())
                {
                    for (int i = tables.Count - 1; i >= 0; i--)
                        WriteRows(connection, tables[i], DataRowState.Deleted);
                    foreach (DataTable table in tables)
                    {
                        WriteRows(connection, table, DataRowState.Modified);
                        WriteRows(connection, table, DataRowState.Added);
                    }
                    transaction.Commit();
                }
                if (acceptChanges)
                    ds.AcceptChanges();
                lastModifiedTime = DateTime.Now;
                log.Info("Configuration saved to " + configPath);
            }
        }

        /// <summary>
        /// Saves on a pool thread; failures are logged.
        /// </summary>
        internal void CommitAsync(bool acceptChanges)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    Save(acceptChanges);
                }
                catch (Exception e)
                {
                    log.Error("Failed to save configuration", e);
                }
            });
        }

        private void WriteRows(SqliteConnection connection, DataTable table, DataRowState state)
        {
            List<string> columns = null;
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState != state)
                    continue;
                if (columns == null)
                    columns = GetColumns(connection, table);
                if (columns.Count == 0)
                    return;
                using (SqliteCommand command = connection.CreateCommand())
                {
                    List<string> sets = new List<string>();
                    foreach (string column in columns)
                    {
                        sets.Add("[" + column + "]=@" + column);
                        if (state != DataRowState.Deleted)
                            command.Parameters.AddWithValue("@" + column, ToDatabaseValue(row[column]));
                    }
                    List<string> keys = new List<string>();
                    foreach (DataColumn key in table.PrimaryKey.Length > 0 ? table.PrimaryKey : KeyOf(table, columns))
                    {
                        keys.Add("[" + key.ColumnName + "]=@key" + key.ColumnName);
                        object original = row[key, state == DataRowState.Added ? DataRowVersion.Current : DataRowVersion.Original];
                        command.Parameters.AddWithValue("@key" + key.ColumnName, ToDatabaseValue(original));
                    }
                    string where = " WHERE " + string.Join(" AND ", keys.ToArray());
                    if (state == DataRowState.Added)
                        command.CommandText = "INSERT INTO [" + table.TableName + "] ([" + string.Join("],[", columns.ToArray()) +
                            "]) VALUES (@" + string.Join(",@", columns.ToArray()) + ")";
                    else if (state == DataRowState.Modified)
                        command.CommandText = "UPDATE [" + table.TableName + "] SET " + string.Join(",", sets.ToArray()) + where;
                    else
                        command.CommandText = "DELETE FROM [" + table.TableName + "]" + where;
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// A table without a primary key (such as RuntimeVariable) is matched on all its columns.
        /// </summary>
        private static DataColumn[] KeyOf(DataTable table, List<string> columns)
        {
            List<DataColumn> key = new List<DataColumn>();
            foreach (string column in columns)
                key.Add(table.Columns[column]);
            return key.ToArray();
        }

        /// <summary>
        /// The columns that both the database table and the data set table have.
        /// </summary>
        private static List<string> GetColumns(SqliteConnection connection, DataTable table)
        {
            List<string> columns = new List<string>();
            using (SqliteCommand command = connection.CreateCommand())
            {
                command.CommandText = "PRAGMA table_info([" + table.TableName + "])";
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string name = reader.GetString(1);
                        if (table.Columns.Contains(name))
                            columns.Add(table.Columns[name].ColumnName);
                    }
                }
            }
            return columns;
        }

        private static List<DataTable> OrderTables(DataSet ds)
        {
            List<DataTable> ordered = new List<DataTable>();
            List<DataTable> left = new List<DataTable>();
            foreach (DataTable t in ds.Tables)
                left.Add(t);
            while (left.Count > 0)
            {
                DataTable next = left[0];
                foreach (DataTable t in left)
                {
                    bool ready = true;
                    foreach (DataRelation r in t.ParentRelations)
                        if (r.ParentTable != t && left.Contains(r.ParentTable))
                            ready = false;
                    if (ready)
                    {
                        next = t;
                        break;
                    }
                }
                ordered.Add(next);
                left.Remove(next);
            }
            return ordered;
        }

        private static object ToColumnValue(object value, Type type)
        {
            if (type.IsInstanceOfType(value))
                return value;
            if (type == typeof(Guid))
                return value is byte[] ? new Guid((byte[])value) : new Guid(value.ToString());
            if (type == typeof(DateTime))
                return DateTime.Parse(value.ToString(), System.Globalization.CultureInfo.InvariantCulture);
            if (type == typeof(bool))
                return value is string ? (((string)value) == "1" || bool.Parse((string)value)) : Convert.ToInt64(value) != 0;
            if (type == typeof(byte[]))
                return System.Text.Encoding.UTF8.GetBytes(value.ToString());
            return Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static object ToDatabaseValue(object value)
        {
            if (value is Guid)
                return ((Guid)value).ToString();
            if (value is DateTime)
                return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
            if (value is bool)
                return (bool)value ? 1 : 0;
            return value;
        }
    }
}
