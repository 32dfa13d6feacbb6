namespace EnterpriseDT.Net.FtpServer.Config {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Net;
    using EnterpriseDT.Util.Debug;

    /// <summary>
    /// The cluster's part of the configuration: the servers' cluster columns and change-sets.
    /// Every saved change is stamped (LastChangeID) with the change-set that made it, and a
    /// deleted row leaves its key in ChangeSetDeletion, so the changes made after a change-set
    /// can be sent to another server of the cluster and applied there.
    /// </summary>
    public partial class ConfigDataSet {
        internal const string LastChangeIDColumn = "LastChangeID";
        internal const string ChangeSetDeletionTable = "ChangeSetDeletion";

        // the change-set made by NewChangeSet (change-sets made in the same second sort alike)
        private ChangeSetRow latestChangeSetRow;

        private void InitClassCluster() {
            Server.Columns.Add("IPAddresses", typeof(string));
            Server.Columns.Add("LatestMachineID", typeof(string));
            Server.Columns.Add("ConnectionInfo", typeof(string));
            Server.Columns.Add(NewColumn("SyncEnabled", typeof(bool), false));
            Server.Columns.Add(NewColumn("SyncPeriod", typeof(int), 60000));
            // a server is its own primary until it joins a cluster
            Server.Columns.Add(NewColumn("IsPrimary", typeof(bool), true));
            Server.Columns.Add("SyncChangeSetID", typeof(Guid));
            ServerSite.Columns.Add("HTTPInterfaces", typeof(string));
            ServerSite.Columns.Add(NewColumn("Enabled", typeof(bool), true));
            DataTable deletion = new DataTable(ChangeSetDeletionTable);
            deletion.Columns.Add("ChangeSetID", typeof(Guid));
            deletion.Columns.Add("TableName", typeof(string));
            deletion.Columns.Add("RowKey", typeof(string));
            deletion.PrimaryKey = new DataColumn[] { deletion.Columns[0], deletion.Columns[1], deletion.Columns[2] };
            Tables.Add(deletion);
            foreach (DataTable table in Tables) {
                if (IsStamped(table) && !table.Columns.Contains(LastChangeIDColumn))
                    table.Columns.Add(LastChangeIDColumn, typeof(Guid));
            }
        }

        private static DataColumn NewColumn(string name, Type type, object defaultValue) {
            DataColumn column = new DataColumn(name, type);
            column.AllowDBNull = false;
            column.DefaultValue = defaultValue;
            return column;
        }

        /// <summary>
        /// The tables whose rows go to the other servers of a cluster: all but the change-sets
        /// themselves and the values of the running process.
        /// </summary>
        private bool IsStamped(DataTable table) {
            return table != ChangeSet && table != RuntimeVariable && table.TableName != ChangeSetDeletionTable &&
                table.PrimaryKey.Length > 0;
        }

        /// <summary>
        /// The change-set made last: the one NewChangeSet made, else the latest by creation time.
        /// </summary>
        internal ChangeSetRow LatestChangeSetRow {
            get {
                if (latestChangeSetRow != null && latestChangeSetRow.RowState != DataRowState.Detached &&
                    latestChangeSetRow.RowState != DataRowState.Deleted)
                    return latestChangeSetRow;
                ChangeSetRow latest = null;
                foreach (ChangeSetRow row in ChangeSet) {
                    if (row.RowState != DataRowState.Deleted && (latest == null || CreatedTime(row) > CreatedTime(latest)))
                        latest = row;
                }
                return latest;
            }
        }

        internal Guid LatestChangeSetID {
            get {
                ChangeSetRow latest = LatestChangeSetRow;
                return latest == null ? Guid.Empty : latest.ChangeSetID;
            }
        }

        private static DateTime CreatedTime(ChangeSetRow row) {
            return row.IsNull(row.Table.Columns["CreatedTime"]) ? DateTime.MinValue : row.CreatedTime;
        }

        /// <summary>
        /// Starts a change-set of this server; UpdateChangeSet stamps the changes with it.
        /// </summary>
        internal void NewChangeSet() {
            latestChangeSetRow = ChangeSet.AddChangeSetRow(Guid.NewGuid(), DateTime.Now, ServerID, null);
        }

        /// <summary>
        /// Stamps the added and changed rows with the latest change-set (starting one when there is
        /// none) and records the keys of the deleted rows in it.
        /// </summary>
        internal void UpdateChangeSet() {
            if (LatestChangeSetRow == null)
                NewChangeSet();
            Guid changeSetID = LatestChangeSetID;
            DataTable deletions = Tables[ChangeSetDeletionTable];
            foreach (DataTable table in Tables) {
                if (!IsStamped(table))
                    continue;
                foreach (DataRow row in table.Select(null, null, DataViewRowState.Added | DataViewRowState.ModifiedCurrent | DataViewRowState.Deleted)) {
                    if (row.RowState == DataRowState.Deleted) {
                        string key = KeyText(GetPrimaryKey(row));
                        if (deletions.Rows.Find(new object[] { changeSetID, table.TableName, key }) == null)
                            deletions.Rows.Add(changeSetID, table.TableName, key);
                    }
                    else if (!changeSetID.Equals(row[LastChangeIDColumn]) && IsChanged(row))
                        row[LastChangeIDColumn] = changeSetID;
                }
            }
        }

        /// <summary>
        /// Whether the data set has changes that no change-set holds yet.
        /// </summary>
        internal bool HasUnstampedChanges() {
            Guid changeSetID = LatestChangeSetID;
            foreach (DataTable table in Tables) {
                if (!IsStamped(table))
                    continue;
                foreach (DataRow row in table.Select(null, null, DataViewRowState.Added | DataViewRowState.ModifiedCurrent | DataViewRowState.Deleted)) {
                    if (row.RowState == DataRowState.Deleted || (!changeSetID.Equals(row[LastChangeIDColumn]) && IsChanged(row)))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Whether an added or modified row holds a value other than it had (a merge marks rows
        /// modified that it gave the same values).
        /// </summary>
        private static bool IsChanged(DataRow row) {
            if (row.RowState != DataRowState.Modified)
                return true;
            foreach (DataColumn column in row.Table.Columns) {
                if (column.ColumnName != "ModifiedTime" && !Equals(row[column, DataRowVersion.Original], row[column]) &&
                    !(row[column] is byte[] && ByteArrays.ByteArrayComparer.AreEqual((byte[])row[column, DataRowVersion.Original], (byte[])row[column])))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The changes made after the change-set changeSetID (those of change-sets made at the same
        /// time or later): the rows they stamped, marked modified, with the change-sets and their
        /// deletions; null when there are none. Throws when the change-set is unknown.
        /// </summary>
        internal ConfigDataSet GetChangesSince(Guid changeSetID) {
            return GetChangesSince(changeSetID, Guid.Empty);
        }

        /// <summary>
        /// The changes after changeSetID that the server serverID made (all servers' when it is
        /// empty).
        /// </summary>
        internal ConfigDataSet GetChangesSince(Guid changeSetID, Guid serverID) {
            ChangeSetRow since = ChangeSet.FindByChangeSetID(changeSetID);
            if (since == null)
                throw new ConfigException("Unknown change-set {0}", changeSetID);
            List<Guid> later = new List<Guid>();
            foreach (ChangeSetRow row in ChangeSet) {
                if (row.RowState != DataRowState.Deleted && row != since && CreatedTime(row) >= CreatedTime(since) &&
                    (serverID == Guid.Empty || (!row.IsNull(ChangeSet.Columns["ServerID"]) && row.ServerID == serverID)))
                    later.Add(row.ChangeSetID);
            }
            if (later.Count == 0)
                return null;
            ConfigDataSet changes = (ConfigDataSet)Clone();
            changes.EnforceConstraints = false;
            foreach (DataTable table in Tables) {
                DataTable target = changes.Tables[table.TableName];
                string column = table == ChangeSet || table.TableName == ChangeSetDeletionTable ? "ChangeSetID" :
                    IsStamped(table) ? LastChangeIDColumn : null;
                if (column == null)
                    continue;
                foreach (DataRow row in table.Rows) {
                    if (row.RowState != DataRowState.Deleted && !row.IsNull(column) && later.Contains((Guid)row[column])) {
                        target.ImportRow(row);
                        DataRow copy = target.Rows[target.Rows.Count - 1];
                        if (copy.RowState == DataRowState.Unchanged)
                            copy.SetModified();
                    }
                }
            }
            return changes;
        }

        /// <summary>
        /// Applies changes from another server (GetChangesSince or GetDifferences): adds or updates
        /// the rows they hold and deletes the rows they delete. Constraints are checked at the end.
        /// </summary>
        internal void ApplyChanges(ConfigDataSet changes) {
            EnforceConstraints = false;
            try {
                foreach (DataTable source in changes.Tables) {
                    DataTable table = Tables[source.TableName];
                    if (table == null || table == RuntimeVariable || table.PrimaryKey.Length == 0)
                        continue;
                    foreach (DataRow row in source.Rows) {
                        if (row.RowState == DataRowState.Deleted) {
                            DataRow local = FindRowInTable(table, GetPrimaryKey(row));
                            if (local != null)
                                local.Delete();
                        }
                        else if (row.RowState != DataRowState.Detached) {
                            object[] values = new object[table.Columns.Count];
                            for (int i = 0; i < values.Length; i++) {
                                DataColumn column = table.Columns[i];
                                values[i] = source.Columns.Contains(column.ColumnName) ? row[column.ColumnName] : column.DefaultValue;
                            }
                            table.LoadDataRow(values, false);
                        }
                    }
                }
                DataTable deletions = changes.Tables[ChangeSetDeletionTable];
                foreach (DataRow deletion in deletions.Rows) {
                    DataTable table = Tables[(string)deletion["TableName"]];
                    DataRow local = table == null ? null : FindRowInTable(table, ParseKey(table, (string)deletion["RowKey"]));
                    if (local != null)
                        local.Delete();
                }
            }
            finally {
                EnforceConstraints = true;
            }
        }

        /// <summary>
        /// The changes that turn this configuration into the other one: the other's rows that this
        /// lacks (added), those that differ (modified, with the other's values) and this one's rows
        /// that the other lacks (deleted); null when they hold the same. The values of the running
        /// process are left out.
        /// </summary>
        internal ConfigDataSet GetDifferences(ConfigDataSet other) {
            ConfigDataSet changes = (ConfigDataSet)Clone();
            changes.EnforceConstraints = false;
            foreach (DataTable table in Tables) {
                DataTable otherTable = other.Tables[table.TableName];
                DataTable target = changes.Tables[table.TableName];
                if (otherTable == null || table == RuntimeVariable || table.PrimaryKey.Length == 0)
                    continue;
                foreach (DataRow row in table.Rows) {
                    if (row.RowState == DataRowState.Deleted)
                        continue;
                    DataRow otherRow = FindRowInTable(otherTable, GetPrimaryKey(row));
                    if (otherRow == null) {
                        target.ImportRow(row);
                        target.Rows[target.Rows.Count - 1].Delete();
                    }
                    else if (Differs(row, otherRow)) {
                        target.ImportRow(row);
                        DataRow copy = target.Rows[target.Rows.Count - 1];
                        foreach (DataColumn column in target.Columns) {
                            if (otherTable.Columns.Contains(column.ColumnName))
                                copy[column] = otherRow[column.ColumnName];
                        }
                    }
                }
                foreach (DataRow otherRow in otherTable.Rows) {
                    if (otherRow.RowState != DataRowState.Deleted && FindRowInTable(table, GetPrimaryKey(otherRow)) == null) {
                        target.ImportRow(otherRow);
                        DataRow copy = target.Rows[target.Rows.Count - 1];
                        if (copy.RowState == DataRowState.Unchanged)
                            copy.SetAdded();
                    }
                }
            }
            return changes.HasChanges() ? changes : null;
        }

        private static bool Differs(DataRow row, DataRow otherRow) {
            foreach (DataColumn column in row.Table.Columns) {
                if (!otherRow.Table.Columns.Contains(column.ColumnName))
                    continue;
                object value = row[column], otherValue = otherRow[column.ColumnName];
                if (value is byte[] && otherValue is byte[] ?
                    !ByteArrays.ByteArrayComparer.AreEqual((byte[])value, (byte[])otherValue) : !value.Equals(otherValue))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Merges the changes of the administered server into this copy and removes (trashes)
        /// the rows that the merge left without their parent rows; returns the removed rows.
        /// latestChangeSetID is the change-set this copy was at before the merge.
        /// </summary>
        internal List<DataRow> MergeAndTrash(ConfigDataSet changes, Guid latestChangeSetID) {
            log.Debug("Merging changes made after change-set {0}", latestChangeSetID);
            ApplyChanges(changes);
            List<DataRow> trashed = new List<DataRow>();
            foreach (DataRelation relation in Relations) {
                foreach (DataRow row in relation.ChildTable.Rows) {
                    if (row.RowState == DataRowState.Deleted || row.GetParentRow(relation) != null)
                        continue;
                    bool hasKey = false;
                    foreach (DataColumn column in relation.ChildColumns)
                        hasKey |= !row.IsNull(column);
                    if (hasKey && relation.ParentTable != ChangeSet)
                        trashed.Add(row);
                }
            }
            foreach (DataRow row in trashed) {
                if (row.RowState != DataRowState.Deleted)
                    row.Delete();
            }
            return trashed;
        }

        /// <summary>
        /// Records that the server has all changes up to the latest change-set.
        /// </summary>
        internal void UpdateSyncChangeSetID(ServerRow serverRow) {
            serverRow.SyncChangeSetID = LatestChangeSetID;
        }

        /// <summary>
        /// Logs each changed row with its changes.
        /// </summary>
        internal void LogChanges(Level level) {
            if (!log.IsEnabledFor(level))
                return;
            foreach (DataTable table in Tables) {
                foreach (DataRow row in table.Rows) {
                    if (row.RowState != DataRowState.Unchanged)
                        log.Log(level, "{0} {1}: {2}", row.RowState, table.TableName, GetRowChanges(row));
                }
            }
        }

        /// <summary>
        /// The changed values of a row ("column: old -> new"), all values of an added row, the key
        /// of a deleted one.
        /// </summary>
        internal static string GetRowChanges(DataRow row) {
            if (row.RowState == DataRowState.Deleted)
                return KeyText(GetPrimaryKey(row));
            List<string> changes = new List<string>();
            foreach (DataColumn column in row.Table.Columns) {
                if (row.RowState == DataRowState.Added || !row.HasVersion(DataRowVersion.Original))
                    changes.Add(column.ColumnName + ": " + row[column]);
                else if (!row[column, DataRowVersion.Original].Equals(row[column]))
                    changes.Add(column.ColumnName + ": " + row[column, DataRowVersion.Original] + " -> " + row[column]);
            }
            return string.Join(", ", changes.ToArray());
        }

        /// <summary>
        /// The row of the table with the key, or null.
        /// </summary>
        internal static DataRow FindRowInTable(DataTable table, object[] key) {
            if (table == null || table.PrimaryKey.Length == 0)
                return null;
            return table.Rows.Find(key);
        }

        /// <summary>
        /// The values of the row's primary key (as they were, for a deleted row).
        /// </summary>
        internal static object[] GetPrimaryKey(DataRow row) {
            DataRowVersion version = row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current;
            DataColumn[] columns = row.Table.PrimaryKey;
            object[] key = new object[columns.Length];
            for (int i = 0; i < columns.Length; i++)
                key[i] = row[columns[i], version];
            return key;
        }

        private static string KeyText(object[] key) {
            string[] parts = new string[key.Length];
            for (int i = 0; i < key.Length; i++)
                parts[i] = Convert.ToString(key[i], CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("|", "\\|");
            return string.Join("|", parts);
        }

        private static object[] ParseKey(DataTable table, string text) {
            List<string> parts = new List<string>();
            System.Text.StringBuilder part = new System.Text.StringBuilder();
            for (int i = 0; i < text.Length; i++) {
                if (text[i] == '\\' && i + 1 < text.Length)
                    part.Append(text[++i]);
                else if (text[i] == '|') {
                    parts.Add(part.ToString());
                    part.Length = 0;
                }
                else
                    part.Append(text[i]);
            }
            parts.Add(part.ToString());
            object[] key = new object[table.PrimaryKey.Length];
            for (int i = 0; i < key.Length && i < parts.Count; i++) {
                Type type = table.PrimaryKey[i].DataType;
                key[i] = type == typeof(Guid) ? (object)new Guid(parts[i]) : Convert.ChangeType(parts[i], type, CultureInfo.InvariantCulture);
            }
            return key;
        }

        /// <summary>
        /// Whether this server runs on a trial licence.
        /// </summary>
        internal bool IsTrial {
            get {
                ActivationKeys.ActivationKeyReader license = MachineServerRow == null ? null : MachineServerRow.CreateLicenseValidator(null);
                return license != null && license.IsDecrypted() && license.IsTrial();
            }
        }

        /// <summary>
        /// The addresses of the machine this server runs on (LocalIPAddresses, as the store set
        /// them when it loaded the configuration).
        /// </summary>
        internal IPAddress[] MachineIPAddresses {
            get {
                List<IPAddress> addresses = new List<IPAddress>();
                if (LocalIPAddresses != null) {
                    foreach (string address in LocalIPAddresses.Split(','))
                        addresses.Add(IPAddress.Parse(address.Trim()));
                }
                return addresses.ToArray();
            }
        }

        /// <summary>
        /// The server of the cluster that is primary, or null.
        /// </summary>
        internal ServerRow PrimaryServerRow {
            get {
                foreach (ServerRow row in Server) {
                    if (row.RowState != DataRowState.Deleted && row.IsPrimary)
                        return row;
                }
                return null;
            }
        }

        public partial class ServerDataTable {
            public DataColumn IsPrimaryColumn {
                get { return Columns["IsPrimary"]; }
            }

            public ServerRow AddServerRow(Guid ServerID, string Name, string MachineName, DateTime CreatedTime, DateTime ModifiedTime,
                string ActivationKey, string LogLevel, string IPAddresses, string LatestMachineID, string ConnectionInfo,
                ChangeSetRow parentChangeSetRow, bool SyncEnabled, int SyncPeriod, bool IsPrimary) {
                ServerRow row = NewServerRow();
                row.ItemArray = new object[] { ServerID, Name, MachineName, CreatedTime, ModifiedTime, ActivationKey, LogLevel };
                row["IPAddresses"] = IPAddresses;
                row["LatestMachineID"] = LatestMachineID;
                row["ConnectionInfo"] = ConnectionInfo;
                row[LastChangeIDColumn] = parentChangeSetRow == null ? (object)DBNull.Value : parentChangeSetRow.ChangeSetID;
                row.SyncEnabled = SyncEnabled;
                row.SyncPeriod = SyncPeriod;
                row.IsPrimary = IsPrimary;
                Rows.Add(row);
                return row;
            }
        }

        public partial class ServerRow {
            public string IPAddresses {
                get { return IsNull("IPAddresses") ? null : (string)this["IPAddresses"]; }
                set { this["IPAddresses"] = (object)value ?? DBNull.Value; }
            }

            public string LatestMachineID {
                get { return IsNull("LatestMachineID") ? null : (string)this["LatestMachineID"]; }
                set { this["LatestMachineID"] = (object)value ?? DBNull.Value; }
            }

            public bool IsConnectionInfoNull() {
                return IsNull("ConnectionInfo");
            }

            public string ConnectionInfo {
                get { return (string)this["ConnectionInfo"]; }
                set { this["ConnectionInfo"] = (object)value ?? DBNull.Value; }
            }

            public bool SyncEnabled {
                get { return (bool)this["SyncEnabled"]; }
                set { this["SyncEnabled"] = value; }
            }

            /// <summary>
            /// Milliseconds between synchronizations of this secondary.
            /// </summary>
            public int SyncPeriod {
                get { return (int)this["SyncPeriod"]; }
                set { this["SyncPeriod"] = value; }
            }

            public bool IsPrimary {
                get { return (bool)this["IsPrimary"]; }
                set { this["IsPrimary"] = value; }
            }

            /// <summary>
            /// The latest change-set of the primary that this server has (Guid.Empty for none).
            /// </summary>
            public Guid SyncChangeSetID {
                get { return IsNull("SyncChangeSetID") ? Guid.Empty : (Guid)this["SyncChangeSetID"]; }
                set { this["SyncChangeSetID"] = value; }
            }
        }

        public partial class ServerSiteDataTable {
            public ServerSiteRow AddServerSiteRow(ServerRow parentServerRow, SiteRow parentSiteRow, DateTime CreatedTime, DateTime ModifiedTime,
                string FTPInterfaces, string SFTPInterfaces, string HTTPInterfaces, ChangeSetRow parentChangeSetRow, bool Enabled) {
                ServerSiteRow row = NewServerSiteRow();
                row.ItemArray = new object[] { parentServerRow[0], parentSiteRow[0], CreatedTime, ModifiedTime, FTPInterfaces, SFTPInterfaces };
                row["HTTPInterfaces"] = (object)HTTPInterfaces ?? DBNull.Value;
                row[LastChangeIDColumn] = parentChangeSetRow == null ? (object)DBNull.Value : parentChangeSetRow.ChangeSetID;
                row["Enabled"] = Enabled;
                Rows.Add(row);
                return row;
            }
        }

        public partial class ServerSiteRow {
            public bool IsHTTPInterfacesNull() {
                return IsNull("HTTPInterfaces");
            }

            public string HTTPInterfaces {
                get { return (string)this["HTTPInterfaces"]; }
                set { this["HTTPInterfaces"] = (object)value ?? DBNull.Value; }
            }

            public string[] GetHTTPInterfaces() {
                return IsHTTPInterfacesNull() ? null : SplitInterfaces(HTTPInterfaces);
            }
        }

        public partial class IPFilterRuleDataTable {
            /// <summary>
            /// A rule of the action (an IPFilterAction) for the mask; forceToTop puts it before the
            /// filter's other rules. The user who made it is not kept.
            /// </summary>
            public IPFilterRuleRow AddIPFilterRuleRow(Guid IPFilterRuleID, IPFilterRow parentIPFilterRow, string Mask, DateTime CreatedTime,
                DateTime ModifiedTime, ChangeSetRow parentChangeSetRow, int action, string createUser, bool forceToTop) {
                IPFilterRuleRow row = NewIPFilterRuleRow();
                row.IPFilterRuleID = IPFilterRuleID;
                if (parentIPFilterRow != null)
                    row.IPFilterRow = parentIPFilterRow;
                row.Mask = Mask;
                row.IsDeny = action == (int)IPFilterAction.Deny;
                row.CreatedTime = CreatedTime;
                row.ModifiedTime = ModifiedTime;
                row[LastChangeIDColumn] = parentChangeSetRow == null ? (object)DBNull.Value : parentChangeSetRow.ChangeSetID;
                if (forceToTop)
                    Rows.InsertAt(row, 0);
                else
                    Rows.Add(row);
                return row;
            }
        }
    }
}
