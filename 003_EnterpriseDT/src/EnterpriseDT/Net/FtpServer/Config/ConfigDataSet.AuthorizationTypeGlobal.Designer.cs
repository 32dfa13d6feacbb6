namespace EnterpriseDT.Net.FtpServer.Config {
    using System;
    
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Data;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class ConfigDataSet : DataSet {
        public partial class AuthorizationTypeDataTable : DataTable, System.Collections.IEnumerable {
            [DebuggerNonUserCode()]
            private void InitClass() {
                this.columnAuthorizationTypeID = new DataColumn("AuthorizationTypeID", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnAuthorizationTypeID);
                this.columnName = new DataColumn("Name", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnCreatedTime = new DataColumn("CreatedTime", typeof(System.DateTime), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreatedTime);
                this.columnModifiedTime = new DataColumn(MODIFIED_TIME, typeof(System.DateTime), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnModifiedTime);
                this.columnIsDefault = new DataColumn("IsDefault", typeof(bool), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsDefault);
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] {
                                this.columnAuthorizationTypeID}, true));
                this.columnAuthorizationTypeID.AllowDBNull = false;
                this.columnAuthorizationTypeID.Unique = true;
                this.columnAuthorizationTypeID.MaxLength = 40;
                this.columnName.AllowDBNull = false;
                this.columnName.MaxLength = 100;
                this.columnCreatedTime.AllowDBNull = false;
                this.columnModifiedTime.AllowDBNull = false;
            }
            
            [DebuggerNonUserCode()]
            public AuthorizationTypeRow NewAuthorizationTypeRow() {
                return ((AuthorizationTypeRow)(this.NewRow()));
            }
            
            [DebuggerNonUserCode()]
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new AuthorizationTypeRow(builder);
            }
            
            [DebuggerNonUserCode()]
            protected override Type GetRowType() {
                return typeof(AuthorizationTypeRow);
            }
            
            [DebuggerNonUserCode()]
            protected override void OnRowChanged(DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.authorizationTypeRowChanged != null)) {
                    this.authorizationTypeRowChanged(this, new AuthorizationTypeRowChangeEvent(((AuthorizationTypeRow)(e.Row)), e.Action));
                }
            }
            
            [DebuggerNonUserCode()]
            protected override void OnRowChanging(DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.authorizationTypeRowChanging != null)) {
                    this.authorizationTypeRowChanging(this, new AuthorizationTypeRowChangeEvent(((AuthorizationTypeRow)(e.Row)), e.Action));
                }
            }
            
            [DebuggerNonUserCode()]
            protected override void OnRowDeleted(DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.authorizationTypeRowDeleted != null)) {
                    this.authorizationTypeRowDeleted(this, new AuthorizationTypeRowChangeEvent(((AuthorizationTypeRow)(e.Row)), e.Action));
                }
            }
            
            [DebuggerNonUserCode()]
            protected override void OnRowDeleting(DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.authorizationTypeRowDeleting != null)) {
                    this.authorizationTypeRowDeleting(this, new AuthorizationTypeRowChangeEvent(((AuthorizationTypeRow)(e.Row)), e.Action));
                }
            }
            
            [DebuggerNonUserCode()]
            public void RemoveAuthorizationTypeRow(AuthorizationTypeRow row) {
                this.Rows.Remove(row);
            }
            
            [DebuggerNonUserCode()]
            public static XmlSchemaComplexType GetTypedTableSchema(XmlSchemaSet xs) {
                XmlSchemaComplexType type = new XmlSchemaComplexType();
                XmlSchemaSequence sequence = new XmlSchemaSequence();
                ConfigDataSet ds = new ConfigDataSet();
                XmlSchemaAny any1 = new XmlSchemaAny();
                any1.Namespace = "http://www.w3.org/2001/XMLSchema";
                any1.MinOccurs = new decimal(0);
                any1.MaxOccurs = decimal.MaxValue;
                any1.ProcessContents = XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any1);
                XmlSchemaAny any2 = new XmlSchemaAny();
                any2.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
                any2.MinOccurs = new decimal(1);
                any2.ProcessContents = XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any2);
                XmlSchemaAttribute attribute1 = new XmlSchemaAttribute();
                attribute1.Name = "namespace";
                attribute1.FixedValue = ds.Namespace;
                type.Attributes.Add(attribute1);
                XmlSchemaAttribute attribute2 = new XmlSchemaAttribute();
                attribute2.Name = "tableTypeName";
                attribute2.FixedValue = "AuthorizationTypeDataTable";
                type.Attributes.Add(attribute2);
                type.Particle = sequence;
                XmlSchema dsSchema = ds.GetSchemaSerializable();
                if (xs.Contains(dsSchema.TargetNamespace)) {
                    System.IO.MemoryStream s1 = new System.IO.MemoryStream();
                    System.IO.MemoryStream s2 = new System.IO.MemoryStream();
                    try {
                        XmlSchema schema = null;
                        dsSchema.Write(s1);
                        for (System.Collections.IEnumerator schemas = xs.Schemas(dsSchema.TargetNamespace).GetEnumerator(); schemas.MoveNext(); ) {
                            schema = ((XmlSchema)(schemas.Current));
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
        
        [GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class AuthorizationTypeRow : DataRow {
            
            private AuthorizationTypeDataTable authorizationTypeTable;
            
            [DebuggerNonUserCode()]
            internal AuthorizationTypeRow(DataRowBuilder rb) : 
                    base(rb) {
                this.authorizationTypeTable = ((AuthorizationTypeDataTable)(this.Table));
            }
            [DebuggerNonUserCode()]
            public string AuthorizationTypeID {
                get {
                    return ((string)(this[this.authorizationTypeTable.AuthorizationTypeIDColumn]));
                }
                set {
                    this[this.authorizationTypeTable.AuthorizationTypeIDColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public string Name {
                get {
                    return ((string)(this[this.authorizationTypeTable.NameColumn]));
                }
                set {
                    this[this.authorizationTypeTable.NameColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public System.DateTime CreatedTime {
                get {
                    return ((System.DateTime)(this[this.authorizationTypeTable.CreatedTimeColumn]));
                }
                set {
                    this[this.authorizationTypeTable.CreatedTimeColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public System.DateTime ModifiedTime {
                get {
                    return ((System.DateTime)(this[this.authorizationTypeTable.ModifiedTimeColumn]));
                }
                set {
                    this[this.authorizationTypeTable.ModifiedTimeColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public bool IsDefault {
                get {
                    try {
                        return ((bool)(this[this.authorizationTypeTable.IsDefaultColumn]));
                    }
                    catch (InvalidCastException e) {
                        throw new StrongTypingException("The value for column \'IsDefault\' in table \'AuthorizationType\' is DBNull.", e);
                    }
                }
                set {
                    this[this.authorizationTypeTable.IsDefaultColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public bool IsIsDefaultNull() {
                return this.IsNull(this.authorizationTypeTable.IsDefaultColumn);
            }
            
            [DebuggerNonUserCode()]
            public void SetIsDefaultNull() {
                this[this.authorizationTypeTable.IsDefaultColumn] = System.Convert.DBNull;
            }
            
            [DebuggerNonUserCode()]
            public UserRow[] GetUserRows() {
                if ((this.Table.ChildRelations["AuthorizationType_User"] == null)) {
                    return new UserRow[0];
                }
                else {
                    return ((UserRow[])(base.GetChildRows(this.Table.ChildRelations["AuthorizationType_User"])));
                }
            }
        }
        
        [GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class AuthorizationTypeRowChangeEvent : EventArgs {
            
            private AuthorizationTypeRow row;

            private DataRowAction action;
            [DebuggerNonUserCode()]
            public AuthorizationTypeRowChangeEvent(AuthorizationTypeRow row, DataRowAction action) {
                this.row = row;
                this.action = action;
            }
            
            [DebuggerNonUserCode()]
            public AuthorizationTypeRow Row {
                get {
                    return this.row;
                }
            }
            
            [DebuggerNonUserCode()]
            public DataRowAction Action {
                get {
                    return this.action;
                }
            }
        }
        
        [SerializableAttribute]
        [XmlSchemaProviderAttribute("GetTypedTableSchema")]
        [GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class GlobalDataTable : DataTable, System.Collections.IEnumerable {
            private DataColumn columnGlobalID;
            private DataColumn columnStorePasswords;
            private DataColumn columnApplyPasswordPolicy;
            private DataColumn columnAllowChangePassword;
            private GlobalRowChangeEventHandler globalRowChanging;
            private GlobalRowChangeEventHandler globalRowChanged;
            private GlobalRowChangeEventHandler globalRowDeleting;
            private GlobalRowChangeEventHandler globalRowDeleted;
            [DebuggerNonUserCode()]
            public GlobalDataTable() {
                this.TableName = "Global";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            [DebuggerNonUserCode()]
            internal GlobalDataTable(DataTable table) {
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
            [DebuggerNonUserCode()]
            protected GlobalDataTable(SerializationInfo info, StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            
            [DebuggerNonUserCode()]
            public DataColumn GlobalIDColumn {
                get {
                    return this.columnGlobalID;
                }
            }
            
            [DebuggerNonUserCode()]
            public DataColumn StorePasswordsColumn {
                get {
                    return this.columnStorePasswords;
                }
            }
            
            [DebuggerNonUserCode()]
            public DataColumn ApplyPasswordPolicyColumn {
                get {
                    return this.columnApplyPasswordPolicy;
                }
            }
            
            [DebuggerNonUserCode()]
            public DataColumn AllowChangePasswordColumn {
                get {
                    return this.columnAllowChangePassword;
                }
            }
            
            [DebuggerNonUserCode()]
            [Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            [DebuggerNonUserCode()]
            public GlobalRow this[int index] {
                get {
                    return ((GlobalRow)(this.Rows[index]));
                }
            }
            
            public event GlobalRowChangeEventHandler GlobalRowChanging {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add {
                    this.globalRowChanging += value;
                }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove {
                    this.globalRowChanging -= value;
                }
            }
            
            public event GlobalRowChangeEventHandler GlobalRowChanged {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add {
                    this.globalRowChanged += value;
                }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove {
                    this.globalRowChanged -= value;
                }
            }
            
            public event GlobalRowChangeEventHandler GlobalRowDeleting {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add {
                    this.globalRowDeleting += value;
                }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove {
                    this.globalRowDeleting -= value;
                }
            }
            
            public event GlobalRowChangeEventHandler GlobalRowDeleted {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add {
                    this.globalRowDeleted += value;
                }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove {
                    this.globalRowDeleted -= value;
                }
            }
            
            [DebuggerNonUserCode()]
            public void AddGlobalRow(GlobalRow row) {
                this.Rows.Add(row);
            }
            
            [DebuggerNonUserCode()]
            public GlobalRow AddGlobalRow(int GlobalID, bool StorePasswords, bool ApplyPasswordPolicy, bool AllowChangePassword) {
                GlobalRow rowGlobalRow = ((GlobalRow)(this.NewRow()));
                rowGlobalRow.ItemArray = new object[] {
                        GlobalID,
                        StorePasswords,
                        ApplyPasswordPolicy,
                        AllowChangePassword};
                this.Rows.Add(rowGlobalRow);
                return rowGlobalRow;
            }
            
            [DebuggerNonUserCode()]
            public GlobalRow FindByGlobalID(int GlobalID) {
                return ((GlobalRow)(this.Rows.Find(new object[] {
                            GlobalID})));
            }
            
            [DebuggerNonUserCode()]
            public virtual System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            
            [DebuggerNonUserCode()]
            public override DataTable Clone() {
                GlobalDataTable cln = ((GlobalDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            
            [DebuggerNonUserCode()]
            protected override DataTable CreateInstance() {
                return new GlobalDataTable();
            }
            
            [DebuggerNonUserCode()]
            internal void InitVars() {
                this.columnGlobalID = base.Columns["GlobalID"];
                this.columnStorePasswords = base.Columns["StorePasswords"];
                this.columnApplyPasswordPolicy = base.Columns["ApplyPasswordPolicy"];
                this.columnAllowChangePassword = base.Columns["AllowChangePassword"];
            }
            [DebuggerNonUserCode()]
            private void InitClass() {
                this.columnGlobalID = new DataColumn("GlobalID", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnGlobalID);
                this.columnStorePasswords = new DataColumn("StorePasswords", typeof(bool), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnStorePasswords);
                this.columnApplyPasswordPolicy = new DataColumn("ApplyPasswordPolicy", typeof(bool), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnApplyPasswordPolicy);
                this.columnAllowChangePassword = new DataColumn("AllowChangePassword", typeof(bool), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnAllowChangePassword);
                this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] {
                                this.columnGlobalID}, true));
                this.columnGlobalID.AllowDBNull = false;
                this.columnGlobalID.Unique = true;
                this.columnStorePasswords.AllowDBNull = false;
                this.columnApplyPasswordPolicy.AllowDBNull = false;
                this.columnAllowChangePassword.AllowDBNull = false;
            }
            
            [DebuggerNonUserCode()]
            public GlobalRow NewGlobalRow() {
                return ((GlobalRow)(this.NewRow()));
            }
            
            [DebuggerNonUserCode()]
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return new GlobalRow(builder);
            }
            
            [DebuggerNonUserCode()]
            protected override Type GetRowType() {
                return typeof(GlobalRow);
            }
            
            [DebuggerNonUserCode()]
            protected override void OnRowChanged(DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.globalRowChanged != null)) {
                    this.globalRowChanged(this, new GlobalRowChangeEvent(((GlobalRow)(e.Row)), e.Action));
                }
            }
            
            [DebuggerNonUserCode()]
            protected override void OnRowChanging(DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.globalRowChanging != null)) {
                    this.globalRowChanging(this, new GlobalRowChangeEvent(((GlobalRow)(e.Row)), e.Action));
                }
            }
            
            [DebuggerNonUserCode()]
            protected override void OnRowDeleted(DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.globalRowDeleted != null)) {
                    this.globalRowDeleted(this, new GlobalRowChangeEvent(((GlobalRow)(e.Row)), e.Action));
                }
            }
            
            [DebuggerNonUserCode()]
            protected override void OnRowDeleting(DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.globalRowDeleting != null)) {
                    this.globalRowDeleting(this, new GlobalRowChangeEvent(((GlobalRow)(e.Row)), e.Action));
                }
            }
            
            [DebuggerNonUserCode()]
            public void RemoveGlobalRow(GlobalRow row) {
                this.Rows.Remove(row);
            }
            
            [DebuggerNonUserCode()]
            public static XmlSchemaComplexType GetTypedTableSchema(XmlSchemaSet xs) {
                XmlSchemaComplexType type = new XmlSchemaComplexType();
                XmlSchemaSequence sequence = new XmlSchemaSequence();
                ConfigDataSet ds = new ConfigDataSet();
                XmlSchemaAny any1 = new XmlSchemaAny();
                any1.Namespace = "http://www.w3.org/2001/XMLSchema";
                any1.MinOccurs = new decimal(0);
                any1.MaxOccurs = decimal.MaxValue;
                any1.ProcessContents = XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any1);
                XmlSchemaAny any2 = new XmlSchemaAny();
                any2.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
                any2.MinOccurs = new decimal(1);
                any2.ProcessContents = XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(any2);
                XmlSchemaAttribute attribute1 = new XmlSchemaAttribute();
                attribute1.Name = "namespace";
                attribute1.FixedValue = ds.Namespace;
                type.Attributes.Add(attribute1);
                XmlSchemaAttribute attribute2 = new XmlSchemaAttribute();
                attribute2.Name = "tableTypeName";
                attribute2.FixedValue = "GlobalDataTable";
                type.Attributes.Add(attribute2);
                type.Particle = sequence;
                XmlSchema dsSchema = ds.GetSchemaSerializable();
                if (xs.Contains(dsSchema.TargetNamespace)) {
                    System.IO.MemoryStream s1 = new System.IO.MemoryStream();
                    System.IO.MemoryStream s2 = new System.IO.MemoryStream();
                    try {
                        XmlSchema schema = null;
                        dsSchema.Write(s1);
                        for (System.Collections.IEnumerator schemas = xs.Schemas(dsSchema.TargetNamespace).GetEnumerator(); schemas.MoveNext(); ) {
                            schema = ((XmlSchema)(schemas.Current));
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
        
        [GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class GlobalRow : DataRow {
            
            private GlobalDataTable globalTable;
            
            [DebuggerNonUserCode()]
            internal GlobalRow(DataRowBuilder rb) : 
                    base(rb) {
                this.globalTable = ((GlobalDataTable)(this.Table));
            }
            
            [DebuggerNonUserCode()]
            public int GlobalID {
                get {
                    return ((int)(this[this.globalTable.GlobalIDColumn]));
                }
                set {
                    this[this.globalTable.GlobalIDColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public bool StorePasswords {
                get {
                    return ((bool)(this[this.globalTable.StorePasswordsColumn]));
                }
                set {
                    this[this.globalTable.StorePasswordsColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public bool ApplyPasswordPolicy {
                get {
                    return ((bool)(this[this.globalTable.ApplyPasswordPolicyColumn]));
                }
                set {
                    this[this.globalTable.ApplyPasswordPolicyColumn] = value;
                }
            }
            
            [DebuggerNonUserCode()]
            public bool AllowChangePassword {
                get {
                    return ((bool)(this[this.globalTable.AllowChangePasswordColumn]));
                }
                set {
                    this[this.globalTable.AllowChangePasswordColumn] = value;
                }
            }
        }
        
        [GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class GlobalRowChangeEvent : EventArgs {
            
            private GlobalRow row;

            private DataRowAction action;
            [DebuggerNonUserCode()]
            public GlobalRowChangeEvent(GlobalRow row, DataRowAction action) {
                this.row = row;
                this.action = action;
            }
            
            [DebuggerNonUserCode()]
            public GlobalRow Row {
                get {
                    return this.row;
                }
            }
            
            [DebuggerNonUserCode()]
            public DataRowAction Action {
                get {
                    return this.action;
                }
            }
        }
        
        [SerializableAttribute()]
        [XmlSchemaProviderAttribute("GetTypedTableSchema")]
        [GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class GroupDataTable : DataTable, System.Collections.IEnumerable {
            private DataColumn columnGroupID;
            private DataColumn columnName;
            private DataColumn columnCreatedTime;
            private DataColumn columnModifiedTime;
            private DataColumn columnSystem;
            private GroupRowChangeEventHandler groupRowChanging;
            private GroupRowChangeEventHandler groupRowChanged;
            private GroupRowChangeEventHandler groupRowDeleting;
            private GroupRowChangeEventHandler groupRowDeleted;
            [DebuggerNonUserCode()]
            public GroupDataTable() {
                this.TableName = "Group";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            [DebuggerNonUserCode()]
            internal GroupDataTable(DataTable table) {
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
            [DebuggerNonUserCode()]
            protected GroupDataTable(SerializationInfo info, StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            
            [DebuggerNonUserCode()]
            public DataColumn GroupIDColumn {
                get {
                    return this.columnGroupID;
                }
            }
            
            [DebuggerNonUserCode()]
            public DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }
            
            [DebuggerNonUserCode()]
            public DataColumn CreatedTimeColumn {
                get {
                    return this.columnCreatedTime;
                }
            }
            
            [DebuggerNonUserCode()]
            public DataColumn ModifiedTimeColumn {
                get {
                    return this.columnModifiedTime;
                }
            }
            
            [DebuggerNonUserCode()]
            public DataColumn SystemColumn {
                get {
                    return this.columnSystem;
                }
            }
            
            [DebuggerNonUserCode()]
            [Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            [DebuggerNonUserCode()]
            public GroupRow this[int index] {
                get {
                    return ((GroupRow)(this.Rows[index]));
                }
            }
            
            public event GroupRowChangeEventHandler GroupRowChanging {
                [MethodImpl(MethodImplOptions.Synchronized)]
                add {
                    this.groupRowChanging += value;
                }
                [MethodImpl(MethodImplOptions.Synchronized)]
                remove {
                    this.groupRowChanging -= value;
                }
            }
        }
    }
}
#pragma warning restore 1591
