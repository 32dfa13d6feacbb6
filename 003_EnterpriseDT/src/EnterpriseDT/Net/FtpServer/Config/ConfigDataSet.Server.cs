namespace EnterpriseDT.Net.FtpServer.Config {
    using System;
    using System.Data;
    using System.Xml;
    using System.Runtime.Serialization;
    using System.Collections;
    
    
    public partial class ConfigDataSet : DataSet {
        public partial class ServerDataTable : DataTable, System.Collections.IEnumerable {
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public static System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(System.Xml.Schema.XmlSchemaSet xs) {
                System.Xml.Schema.XmlSchemaComplexType type = new System.Xml.Schema.XmlSchemaComplexType();
                System.Xml.Schema.XmlSchemaSequence sequence = new System.Xml.Schema.XmlSchemaSequence();
                ConfigDataSet ds = new ConfigDataSet();
                System.Xml.Schema.XmlSchemaAny any1 = new System.Xml.Schema.XmlSchemaAny();
                any1.Namespace = "http://www.w3.org/2001/XMLSchema";
                any1.MinOccurs = new decimal(0);
                any1.MaxOccurs = decimal.MaxValue;
                any1.ProcessContents = System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any1);
                System.Xml.Schema.XmlSchemaAny any2 = new System.Xml.Schema.XmlSchemaAny();
                any2.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
                any2.MinOccurs = new decimal(1);
                any2.ProcessContents = System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any2);
                System.Xml.Schema.XmlSchemaAttribute attribute1 = new System.Xml.Schema.XmlSchemaAttribute();
                attribute1.Name = "namespace";
                attribute1.FixedValue = ds.Namespace;
                type.Attributes.Add(attribute1);
                System.Xml.Schema.XmlSchemaAttribute attribute2 = new System.Xml.Schema.XmlSchemaAttribute();
                attribute2.Name = "tableTypeName";
                attribute2.FixedValue = "ServerDataTable";
                type.Attributes.Add(attribute2);
                type.Particle = sequence;
                System.Xml.Schema.XmlSchema dsSchema = ds.GetSchemaSerializable();
                if (xs.Contains(dsSchema.TargetNamespace)) {
                    System.IO.MemoryStream s1 = new System.IO.MemoryStream();
                    System.IO.MemoryStream s2 = new System.IO.MemoryStream();
                    try {
                        System.Xml.Schema.XmlSchema schema = null;
                        dsSchema.Write(s1);
                        for (System.Collections.IEnumerator schemas = xs.Schemas(dsSchema.TargetNamespace).GetEnumerator(); schemas.MoveNext(); ) {
                            schema = ((System.Xml.Schema.XmlSchema)(schemas.Current));
                            s2.SetLength(0);
                            schema.Write(s2);
                            if ((s1.Length == s2.Length)) {
                                s1.Position = 0;
                                s2.Position = 0;
                                for (; ((s1.Position != s1.Length) 
                                            && (s1.ReadByte() == s2.ReadByte())); ) {
                                    ;
                                }
                                if ((s1.Position == s1.Length)) {
                                    return type;
                                }
                            }
                        }
                    }
                    finally {
                        if ((s1 != null)) {
                            s1.Close();
                        }
                        if ((s2 != null)) {
                            s2.Close();
                        }
                    }
                }
                xs.Add(dsSchema);
                return type;
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class ServerRow : DataRow {
            
            private ServerDataTable serverTable;
            /// <summary>
            /// Value used to indicate that the machine name has not been set.
            /// </summary>
            public const string MACHINE_NOT_SET = "(not set)";
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ServerRow(System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.serverTable = ((ServerDataTable)(this.Table));
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public System.Guid ServerID {
                get {
                    return ((System.Guid)(this[this.serverTable.ServerIDColumn]));
                }
                set {
                    this[this.serverTable.ServerIDColumn] = value;
                }
            }

            internal ActivationKeys.ActivationKeyReader CreateLicenseValidator(string message) {
                if (this.IsActivationKeyNull()) {
                    // not activated.
                    return null;
                }
                else {
                    ActivationKeys.ActivationKeyReader license = new ActivationKeys.ActivationKeyReader(
                            "0011010001040097BEC4C3BF19A537AFFFA37FCB881A3AA6DF99F12A6068F87199463CBE7414BDA33E49266C485F613510AE63CF735295D9B2513AD29D3419FEF76D0BA7F97E97152218DA5A4050B780894F1BED760FE5327CC27A8A0EB55089D94FD8A9E3BA248FEBCB39218BBD5FCFD07425E4EF1B5DC169F1AFBDD831769C8E86D45F99B6E7",
                            this.ActivationKey,
                            message);
                    if (!license.IsDecrypted()) {
                        license = new ActivationKeys.ActivationKeyReader(
                            "0011010001040081FC3EFE8095FB65477D474EBF3B51C44D681E179104861ABD99A98947B8D1059681239E88E7BACB9A2F27F0CF1B179F18214674CCF734860303EA0904FA14CB6D0652EF1031BF25A8F2BBD59C0653E4CB7BD745B0AAFA5AC734CBAAC919263D9F5027C0206D184F6AEF5574A593DC0F0820C28B7F55FFEE76C3F47498311F17",
                            this.ActivationKey,
                            message);
                    }
                    return license;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Name {
                get {
                    return ((string)(this[this.serverTable.NameColumn]));
                }
                set {
                    this[this.serverTable.NameColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string MachineName {
                get {
                    try {
                        return ((string)(this[this.serverTable.MachineNameColumn]));
                    }
                    catch (System.InvalidCastException e) {
                        throw new System.Data.StrongTypingException("The value for column \'MachineName\' in table \'Server\' is DBNull.", e);
                    }
                }
                set {
                    this[this.serverTable.MachineNameColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public System.DateTime CreatedTime {
                get {
                    return ((System.DateTime)(this[this.serverTable.CreatedTimeColumn]));
                }
                set {
                    this[this.serverTable.CreatedTimeColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public System.DateTime ModifiedTime {
                get {
                    return ((System.DateTime)(this[this.serverTable.ModifiedTimeColumn]));
                }
                set {
                    this[this.serverTable.ModifiedTimeColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string ActivationKey {
                get {
                    try {
                        return ((string)(this[this.serverTable.ActivationKeyColumn]));
                    }
                    catch (System.InvalidCastException e) {
                        throw new System.Data.StrongTypingException("The value for column \'ActivationKey\' in table \'Server\' is DBNull.", e);
                    }
                }
                set {
                    this[this.serverTable.ActivationKeyColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string LogLevel {
                get {
                    return ((string)(this[this.serverTable.LogLevelColumn]));
                }
                set {
                    this[this.serverTable.LogLevelColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsMachineNameNull() {
                return this.IsNull(this.serverTable.MachineNameColumn);
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetMachineNameNull() {
                this[this.serverTable.MachineNameColumn] = System.Convert.DBNull;
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsActivationKeyNull() {
                return this.IsNull(this.serverTable.ActivationKeyColumn);
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetActivationKeyNull() {
                this[this.serverTable.ActivationKeyColumn] = System.Convert.DBNull;
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ServerSiteRow[] GetServerSiteRows() {
                if ((this.Table.ChildRelations["FK_Server_ServerSite"] == null)) {
                    return new ServerSiteRow[0];
                }
                else {
                    return ((ServerSiteRow[])(base.GetChildRows(this.Table.ChildRelations["FK_Server_ServerSite"])));
                }
            }
        }
        
        /// <summary>
        ///Row event argument class
        ///</summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class ServerRowChangeEvent : EventArgs {
            
            private ServerRow row;
            
            private DataRowAction action;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ServerRowChangeEvent(ServerRow row, DataRowAction action) {
                this.row = row;
                this.action = action;
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ServerRow Row {
                get {
                    return this.row;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public DataRowAction Action {
                get {
                    return this.action;
                }
            }
        }

        [Serializable()]
        [System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class ServerSiteDataTable : DataTable, System.Collections.IEnumerable {
            
            private DataColumn columnServerID;
            
            private DataColumn columnSiteID;
            
            private DataColumn columnCreatedTime;
            
            private DataColumn columnModifiedTime;
            
            private DataColumn columnFTPInterfaces;

            private DataColumn columnSFTPInterfaces;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ServerSiteDataTable() {
                this.TableName = "ServerSite";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ServerSiteDataTable(DataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected ServerSiteDataTable(SerializationInfo info, StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public DataColumn ServerIDColumn {
                get {
                    return this.columnServerID;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public DataColumn SiteIDColumn {
                get {
                    return this.columnSiteID;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public DataColumn CreatedTimeColumn {
                get {
                    return this.columnCreatedTime;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public DataColumn ModifiedTimeColumn {
                get {
                    return this.columnModifiedTime;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public DataColumn FTPInterfacesColumn {
                get {
                    return this.columnFTPInterfaces;
                }
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public DataColumn SFTPInterfacesColumn {
                get {
                    return this.columnSFTPInterfaces;
                }
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ServerSiteRow this[int index] {
                get {
                    return ((ServerSiteRow)(this.Rows[index]));
                }
            }
            
            public event ServerSiteRowChangeEventHandler ServerSiteRowChanging;
            
            public event ServerSiteRowChangeEventHandler ServerSiteRowChanged;
            
            public event ServerSiteRowChangeEventHandler ServerSiteRowDeleting;
            
            public event ServerSiteRowChangeEventHandler ServerSiteRowDeleted;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddServerSiteRow(ServerSiteRow row) {
                this.Rows.Add(row);
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ServerSiteRow AddServerSiteRow(ServerRow parentServerRowByFK_Server_ServerSite, SiteRow parentSiteRowByFK_Site_ServerSite, System.DateTime CreatedTime, System.DateTime ModifiedTime, string FTPInterfaces, string SFTPInterfaces) {
                ServerSiteRow rowServerSiteRow = ((ServerSiteRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        null,
                        null,
                        CreatedTime,
                        ModifiedTime,
                        FTPInterfaces,
                    SFTPInterfaces};
                if ((parentServerRowByFK_Server_ServerSite != null)) {
                    columnValuesArray[0] = parentServerRowByFK_Server_ServerSite[0];
                }
                if ((parentSiteRowByFK_Site_ServerSite != null)) {
                    columnValuesArray[1] = parentSiteRowByFK_Site_ServerSite[0];
                }
                rowServerSiteRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowServerSiteRow);
                return rowServerSiteRow;
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ServerSiteRow FindByServerIDSiteID(System.Guid ServerID, System.Guid SiteID) {
                return ((ServerSiteRow)(this.Rows.Find(new object[] {
                            ServerID,
                            SiteID})));
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override DataTable Clone() {
                ServerSiteDataTable cln = ((ServerSiteDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override DataTable CreateInstance() {
                return new ServerSiteDataTable();
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                this.columnServerID = base.Columns["ServerID"];
                this.columnSiteID = base.Columns["SiteID"];
                this.columnCreatedTime = base.Columns["CreatedTime"];
                this.columnModifiedTime = base.Columns[MODIFIED_TIME];
                this.columnFTPInterfaces = base.Columns["FTPInterfaces"];
                this.columnSFTPInterfaces = base.Columns["SFTPInterfaces"];
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                this.columnServerID = new DataColumn("ServerID", typeof(System.Guid), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnServerID);
                this.columnSiteID = new DataColumn("SiteID", typeof(System.Guid), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnSiteID);
                this.columnCreatedTime = new DataColumn("CreatedTime", typeof(System.DateTime), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreatedTime);
                this.columnModifiedTime = new DataColumn(MODIFIED_TIME, typeof(System.DateTime), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnModifiedTime);
                this.columnFTPInterfaces = new DataColumn("FTPInterfaces", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnFTPInterfaces);
                this.columnSFTPInterfaces = new DataColumn("SFTPInterfaces", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnSFTPInterfaces);
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] {
                                this.columnServerID,
                                this.columnSiteID}, true));
                this.columnServerID.AllowDBNull = false;
                this.columnSiteID.AllowDBNull = false;
                this.columnCreatedTime.AllowDBNull = false;
                this.columnModifiedTime.AllowDBNull = false;
                this.columnFTPInterfaces.MaxLength = 1024;
                this.columnSFTPInterfaces.MaxLength = 1024;
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ServerSiteRow NewServerSiteRow() {
                return ((ServerSiteRow)(this.NewRow()));
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new ServerSiteRow(builder);
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override System.Type GetRowType() {
                return typeof(ServerSiteRow);
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override void OnRowChanged(DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.ServerSiteRowChanged != null)) {
                    this.ServerSiteRowChanged(this, new ServerSiteRowChangeEvent(((ServerSiteRow)(e.Row)), e.Action));
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override void OnRowChanging(DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.ServerSiteRowChanging != null)) {
                    this.ServerSiteRowChanging(this, new ServerSiteRowChangeEvent(((ServerSiteRow)(e.Row)), e.Action));
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override void OnRowDeleted(DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.ServerSiteRowDeleted != null)) {
                    this.ServerSiteRowDeleted(this, new ServerSiteRowChangeEvent(((ServerSiteRow)(e.Row)), e.Action));
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override void OnRowDeleting(DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.ServerSiteRowDeleting != null)) {
                    this.ServerSiteRowDeleting(this, new ServerSiteRowChangeEvent(((ServerSiteRow)(e.Row)), e.Action));
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void RemoveServerSiteRow(ServerSiteRow row) {
                this.Rows.Remove(row);
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public static System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(System.Xml.Schema.XmlSchemaSet xs) {
                System.Xml.Schema.XmlSchemaComplexType type = new System.Xml.Schema.XmlSchemaComplexType();
                System.Xml.Schema.XmlSchemaSequence sequence = new System.Xml.Schema.XmlSchemaSequence();
                ConfigDataSet ds = new ConfigDataSet();
                System.Xml.Schema.XmlSchemaAny any1 = new System.Xml.Schema.XmlSchemaAny();
                any1.Namespace = "http://www.w3.org/2001/XMLSchema";
                any1.MinOccurs = new decimal(0);
                any1.MaxOccurs = decimal.MaxValue;
                any1.ProcessContents = System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any1);
                System.Xml.Schema.XmlSchemaAny any2 = new System.Xml.Schema.XmlSchemaAny();
                any2.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
                any2.MinOccurs = new decimal(1);
                any2.ProcessContents = System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any2);
                System.Xml.Schema.XmlSchemaAttribute attribute1 = new System.Xml.Schema.XmlSchemaAttribute();
                attribute1.Name = "namespace";
                attribute1.FixedValue = ds.Namespace;
                type.Attributes.Add(attribute1);
                System.Xml.Schema.XmlSchemaAttribute attribute2 = new System.Xml.Schema.XmlSchemaAttribute();
                attribute2.Name = "tableTypeName";
                attribute2.FixedValue = "ServerSiteDataTable";
                type.Attributes.Add(attribute2);
                type.Particle = sequence;
                System.Xml.Schema.XmlSchema dsSchema = ds.GetSchemaSerializable();
                if (xs.Contains(dsSchema.TargetNamespace)) {
                    System.IO.MemoryStream s1 = new System.IO.MemoryStream();
                    System.IO.MemoryStream s2 = new System.IO.MemoryStream();
                    try {
                        System.Xml.Schema.XmlSchema schema = null;
                        dsSchema.Write(s1);
                        for (System.Collections.IEnumerator schemas = xs.Schemas(dsSchema.TargetNamespace).GetEnumerator(); schemas.MoveNext(); ) {
                            schema = ((System.Xml.Schema.XmlSchema)(schemas.Current));
                            s2.SetLength(0);
                            schema.Write(s2);
                            if ((s1.Length == s2.Length)) {
                                s1.Position = 0;
                                s2.Position = 0;
                                for (; ((s1.Position != s1.Length) 
                                            && (s1.ReadByte() == s2.ReadByte())); ) {
                                    ;
                                }
                                if ((s1.Position == s1.Length)) {
                                    return type;
                                }
                            }
                        }
                    }
                    finally {
                        if ((s1 != null)) {
                            s1.Close();
                        }
                        if ((s2 != null)) {
                            s2.Close();
                        }
                    }
                }
                xs.Add(dsSchema);
                return type;
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class ServerSiteRow : DataRow {
            
            private ServerSiteDataTable serverSiteTable;
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ServerSiteRow(System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.serverSiteTable = ((ServerSiteDataTable)(this.Table));
            }
            
	public string[] GetFTPInterfaces() {
			if (this.IsFTPInterfacesNull()) return null;
			return SplitInterfaces(this.FTPInterfaces);
		}

		public void SetFTPInterfaces(string[] ftpInterfaces) {
			if(ftpInterfaces == null || ftpInterfaces.Length == 0) {
				this.SetFTPInterfacesNull();
				return;
			}
			this.FTPInterfaces = JoinInterfaces(ftpInterfaces);
		}

		public string[] GetSFTPInterfaces() {
			if (this.IsSFTPInterfacesNull()) return null;
			return SplitInterfaces(this.SFTPInterfaces);
		}

		public void SetSFTPInterfaces(string[] sftpInterfaces) {
			if(sftpInterfaces == null || sftpInterfaces.Length == 0) {
				this.SetSFTPInterfacesNull();
				return;
			}
			this.SFTPInterfaces = JoinInterfaces(sftpInterfaces);
		}

		private string[] SplitInterfaces(string addressesList) {
			addressesList = addressesList.Replace("\r", "");
			return addressesList.Split(new char[] {',', ' ', ';', '\t', '\n'}, StringSplitOptions.RemoveEmptyEntries);
		}

		private string JoinInterfaces(string[] values) {
			System.Text.StringBuilder buf = new System.Text.StringBuilder();
			foreach(string value in values) {
				if(buf.Length > 0) {
					buf.Append(",");
				}
				buf.Append(value);
			}
			return buf.ToString();
		}

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public System.Guid ServerID {
                get {
                    return ((System.Guid)(this[this.serverSiteTable.ServerIDColumn]));
                }
                set {
                    this[this.serverSiteTable.ServerIDColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public System.Guid SiteID {
                get {
                    return ((System.Guid)(this[this.serverSiteTable.SiteIDColumn]));
                }
                set {
                    this[this.serverSiteTable.SiteIDColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public System.DateTime CreatedTime {
                get {
                    return ((System.DateTime)(this[this.serverSiteTable.CreatedTimeColumn]));
                }
                set {
                    this[this.serverSiteTable.CreatedTimeColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public System.DateTime ModifiedTime {
                get {
                    return ((System.DateTime)(this[this.serverSiteTable.ModifiedTimeColumn]));
                }
                set {
                    this[this.serverSiteTable.ModifiedTimeColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string FTPInterfaces {
                get {
                    try {
                        return ((string)(this[this.serverSiteTable.FTPInterfacesColumn]));
                    }
                    catch (System.InvalidCastException e) {
                        throw new System.Data.StrongTypingException("The value for column \'FTPInterfaces\' in table \'ServerSite\' is DBNull.", e);
                    }
                }
                set {
                    this[this.serverSiteTable.FTPInterfacesColumn] = value;
                }
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string SFTPInterfaces {
                get {
                    try {
                        return ((string)(this[this.serverSiteTable.SFTPInterfacesColumn]));
                    }
                    catch (System.InvalidCastException e) {
                        throw new System.Data.StrongTypingException("The value for column \'SFTPInterfaces\' in table \'ServerSite\' is DBNull.", e);
                    }
                }
                set {
                    this[this.serverSiteTable.SFTPInterfacesColumn] = value;
                }
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public SiteRow SiteRow {
                get {
                    return ((SiteRow)(this.GetParentRow(this.Table.ParentRelations["FK_Site_ServerSite"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["FK_Site_ServerSite"]);
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ServerRow ServerRow {
                get {
                    return ((ServerRow)(this.GetParentRow(this.Table.ParentRelations["FK_Server_ServerSite"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["FK_Server_ServerSite"]);
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsFTPInterfacesNull() {
                return this.IsNull(this.serverSiteTable.FTPInterfacesColumn);
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetFTPInterfacesNull() {
                this[this.serverSiteTable.FTPInterfacesColumn] = System.Convert.DBNull;
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSFTPInterfacesNull() {
                return this.IsNull(this.serverSiteTable.SFTPInterfacesColumn);
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSFTPInterfacesNull() {
                this[this.serverSiteTable.SFTPInterfacesColumn] = System.Convert.DBNull;
            }
        }

        /// <summary>
        ///Row event argument class
        ///</summary>
        public partial class ServerSiteRowChangeEvent : EventArgs {
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ServerSiteRowChangeEvent(ServerSiteRow row, DataRowAction action) {
                this.changedRow = row;
                this.action = action;
            }
        }
    }
    
}
#pragma warning restore 1591
