// Members of the typed ConfigDataSet that the other slices (ConfigDataSet.cs, its named pieces and the
// Designer files) name or that the server's code calls, in the same generated style: the tables,
// columns, rows, relations and events that no other slice holds.
namespace EnterpriseDT.Net.FtpServer.Config {
    public partial class ConfigDataSet {
        public delegate void GroupRowChangeEventHandler(object sender, GroupRowChangeEvent e);

        public partial class GroupDataTable {
            private global::System.Data.DataColumn columnDescription;
            public event GroupRowChangeEventHandler GroupRowChanged {
                add { this.groupRowChanged += value; }
                remove { this.groupRowChanged -= value; }
            }
            public event GroupRowChangeEventHandler GroupRowDeleting {
                add { this.groupRowDeleting += value; }
                remove { this.groupRowDeleting -= value; }
            }
            public event GroupRowChangeEventHandler GroupRowDeleted {
                add { this.groupRowDeleted += value; }
                remove { this.groupRowDeleted -= value; }
            }
            public global::System.Data.DataColumn DescriptionColumn {
                get {
                    return this.columnDescription;
                }
            }
            public void AddGroupRow(GroupRow row) {
                this.Rows.Add(row);
            }
            public GroupRow AddGroupRow(System.Guid GroupID, string Name, System.DateTime CreatedTime, System.DateTime ModifiedTime, bool System, string Description) {
                GroupRow rowGroupRow = ((GroupRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {GroupID, Name, CreatedTime, ModifiedTime, System, Description};
                rowGroupRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowGroupRow);
                return rowGroupRow;
            }
            public GroupRow FindByGroupID(System.Guid GroupID) {
                return ((GroupRow)(this.Rows.Find(new object[] {GroupID})));
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                GroupDataTable cln = ((GroupDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new GroupDataTable();
            }
            internal void InitVars() {
                this.columnGroupID = base.Columns["GroupID"];
                this.columnName = base.Columns["Name"];
                this.columnCreatedTime = base.Columns["CreatedTime"];
                this.columnModifiedTime = base.Columns["ModifiedTime"];
                this.columnSystem = base.Columns["System"];
                this.columnDescription = base.Columns["Description"];
            }
            private void InitClass() {
                this.columnGroupID = new global::System.Data.DataColumn("GroupID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroupID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnCreatedTime = new global::System.Data.DataColumn("CreatedTime", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreatedTime);
                this.columnModifiedTime = new global::System.Data.DataColumn("ModifiedTime", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnModifiedTime);
                this.columnSystem = new global::System.Data.DataColumn("System", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSystem);
                this.columnDescription = new global::System.Data.DataColumn("Description", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDescription);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnGroupID}, true));
                this.columnGroupID.AllowDBNull = false;
                this.columnSystem.AllowDBNull = false;
                this.columnSystem.DefaultValue = ((bool)(false));
                this.columnGroupID.Unique = true;
            }
            public GroupRow NewGroupRow() {
                return ((GroupRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new GroupRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(GroupRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.groupRowChanging != null)) {
                    this.groupRowChanging(this, new GroupRowChangeEvent(((GroupRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.groupRowChanged != null)) {
                    this.groupRowChanged(this, new GroupRowChangeEvent(((GroupRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.groupRowDeleting != null)) {
                    this.groupRowDeleting(this, new GroupRowChangeEvent(((GroupRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.groupRowDeleted != null)) {
                    this.groupRowDeleted(this, new GroupRowChangeEvent(((GroupRow)(e.Row)), e.Action));
                }
            }
            public void RemoveGroupRow(GroupRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class GroupRow : global::System.Data.DataRow {
            private GroupDataTable groupTable;
            internal GroupRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.groupTable = ((GroupDataTable)(this.Table));
            }
            public System.Guid GroupID {
                get {
                    try {
                        return ((System.Guid)(this[this.groupTable.GroupIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'GroupID\' in table \'Group\' is DBNull.", e);
                    }
                }
                set {
                    this[this.groupTable.GroupIDColumn] = value;
                }
            }
            public string Name {
                get {
                    try {
                        return ((string)(this[this.groupTable.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'Group\' is DBNull.", e);
                    }
                }
                set {
                    this[this.groupTable.NameColumn] = value;
                }
            }
            public System.DateTime CreatedTime {
                get {
                    try {
                        return ((System.DateTime)(this[this.groupTable.CreatedTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CreatedTime\' in table \'Group\' is DBNull.", e);
                    }
                }
                set {
                    this[this.groupTable.CreatedTimeColumn] = value;
                }
            }
            public System.DateTime ModifiedTime {
                get {
                    try {
                        return ((System.DateTime)(this[this.groupTable.ModifiedTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ModifiedTime\' in table \'Group\' is DBNull.", e);
                    }
                }
                set {
                    this[this.groupTable.ModifiedTimeColumn] = value;
                }
            }
            public bool System {
                get {
                    try {
                        return ((bool)(this[this.groupTable.SystemColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'System\' in table \'Group\' is DBNull.", e);
                    }
                }
                set {
                    this[this.groupTable.SystemColumn] = value;
                }
            }
            public string Description {
                get {
                    try {
                        return ((string)(this[this.groupTable.DescriptionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Description\' in table \'Group\' is DBNull.", e);
                    }
                }
                set {
                    this[this.groupTable.DescriptionColumn] = value;
                }
            }
            public bool IsNameNull() {
                return this.IsNull(this.groupTable.NameColumn);
            }
            public void SetNameNull() {
                this[this.groupTable.NameColumn] = global::System.Convert.DBNull;
            }
            public bool IsCreatedTimeNull() {
                return this.IsNull(this.groupTable.CreatedTimeColumn);
            }
            public void SetCreatedTimeNull() {
                this[this.groupTable.CreatedTimeColumn] = global::System.Convert.DBNull;
            }
            public bool IsModifiedTimeNull() {
                return this.IsNull(this.groupTable.ModifiedTimeColumn);
            }
            public void SetModifiedTimeNull() {
                this[this.groupTable.ModifiedTimeColumn] = global::System.Convert.DBNull;
            }
            public bool IsDescriptionNull() {
                return this.IsNull(this.groupTable.DescriptionColumn);
            }
            public void SetDescriptionNull() {
                this[this.groupTable.DescriptionColumn] = global::System.Convert.DBNull;
            }
            public MembershipRow[] GetMembershipRows() {
                if ((this.Table.ChildRelations["FK_Group_Membership"] == null)) {
                    return new MembershipRow[0];
                }
                else {
                    return ((MembershipRow[])(base.GetChildRows(this.Table.ChildRelations["FK_Group_Membership"])));
                }
            }
            public NodeRow[] GetNodeRows() {
                if ((this.Table.ChildRelations["Node_Group"] == null)) {
                    return new NodeRow[0];
                }
                else {
                    return ((NodeRow[])(base.GetChildRows(this.Table.ChildRelations["Node_Group"])));
                }
            }
            public GroupPlugInPermissionRow[] GetGroupPlugInPermissionRows() {
                if ((this.Table.ChildRelations["FK_Group_GroupPlugInPermission"] == null)) {
                    return new GroupPlugInPermissionRow[0];
                }
                else {
                    return ((GroupPlugInPermissionRow[])(base.GetChildRows(this.Table.ChildRelations["FK_Group_GroupPlugInPermission"])));
                }
            }
        }

        public partial class GroupRowChangeEvent {
            private GroupRow eventRow;
            private global::System.Data.DataRowAction eventAction;
        }

        public delegate void MembershipRowChangeEventHandler(object sender, MembershipRowChangeEvent e);

        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class MembershipDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            private global::System.Data.DataColumn columnUserID;
            private global::System.Data.DataColumn columnGroupID;
            private global::System.Data.DataColumn columnCreatedTime;
            private global::System.Data.DataColumn columnModifiedTime;
            private global::System.Data.DataColumn columnLastChangeID;
            public event MembershipRowChangeEventHandler MembershipRowChanging;
            public event MembershipRowChangeEventHandler MembershipRowChanged;
            public event MembershipRowChangeEventHandler MembershipRowDeleting;
            public event MembershipRowChangeEventHandler MembershipRowDeleted;
            public MembershipDataTable() {
                this.TableName = "Membership";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal MembershipDataTable(global::System.Data.DataTable table) {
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
            protected MembershipDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            public global::System.Data.DataColumn UserIDColumn {
                get {
                    return this.columnUserID;
                }
            }
            public global::System.Data.DataColumn GroupIDColumn {
                get {
                    return this.columnGroupID;
                }
            }
            public global::System.Data.DataColumn CreatedTimeColumn {
                get {
                    return this.columnCreatedTime;
                }
            }
            public global::System.Data.DataColumn ModifiedTimeColumn {
                get {
                    return this.columnModifiedTime;
                }
            }
            public global::System.Data.DataColumn LastChangeIDColumn {
                get {
                    return this.columnLastChangeID;
                }
            }
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            public MembershipRow this[int index] {
                get {
                    return ((MembershipRow)(this.Rows[index]));
                }
            }
            public void AddMembershipRow(MembershipRow row) {
                this.Rows.Add(row);
            }
            public MembershipRow AddMembershipRow(UserRow parentUserRowByFK_User_Membership, GroupRow parentGroupRowByFK_Group_Membership, System.DateTime CreatedTime, System.DateTime ModifiedTime, ChangeSetRow parentChangeSetRowByChangeSet_Membership) {
                MembershipRow rowMembershipRow = ((MembershipRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {null, null, CreatedTime, ModifiedTime, null};
                if ((parentUserRowByFK_User_Membership != null)) {
                    columnValuesArray[0] = parentUserRowByFK_User_Membership[0];
                }
                if ((parentGroupRowByFK_Group_Membership != null)) {
                    columnValuesArray[1] = parentGroupRowByFK_Group_Membership[0];
                }
                if ((parentChangeSetRowByChangeSet_Membership != null)) {
                    columnValuesArray[4] = parentChangeSetRowByChangeSet_Membership[0];
                }
                rowMembershipRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowMembershipRow);
                return rowMembershipRow;
            }
            public MembershipRow FindByUserIDGroupID(System.Guid UserID, System.Guid GroupID) {
                return ((MembershipRow)(this.Rows.Find(new object[] {UserID, GroupID})));
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                MembershipDataTable cln = ((MembershipDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new MembershipDataTable();
            }
            internal void InitVars() {
                this.columnUserID = base.Columns["UserID"];
                this.columnGroupID = base.Columns["GroupID"];
                this.columnCreatedTime = base.Columns["CreatedTime"];
                this.columnModifiedTime = base.Columns["ModifiedTime"];
                this.columnLastChangeID = base.Columns["LastChangeID"];
            }
            private void InitClass() {
                this.columnUserID = new global::System.Data.DataColumn("UserID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserID);
                this.columnGroupID = new global::System.Data.DataColumn("GroupID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroupID);
                this.columnCreatedTime = new global::System.Data.DataColumn("CreatedTime", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreatedTime);
                this.columnModifiedTime = new global::System.Data.DataColumn("ModifiedTime", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnModifiedTime);
                this.columnLastChangeID = new global::System.Data.DataColumn("LastChangeID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastChangeID);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnUserID, this.columnGroupID}, true));
                this.columnUserID.AllowDBNull = false;
                this.columnGroupID.AllowDBNull = false;
            }
            public MembershipRow NewMembershipRow() {
                return ((MembershipRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new MembershipRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(MembershipRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.MembershipRowChanging != null)) {
                    this.MembershipRowChanging(this, new MembershipRowChangeEvent(((MembershipRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.MembershipRowChanged != null)) {
                    this.MembershipRowChanged(this, new MembershipRowChangeEvent(((MembershipRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.MembershipRowDeleting != null)) {
                    this.MembershipRowDeleting(this, new MembershipRowChangeEvent(((MembershipRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.MembershipRowDeleted != null)) {
                    this.MembershipRowDeleted(this, new MembershipRowChangeEvent(((MembershipRow)(e.Row)), e.Action));
                }
            }
            public void RemoveMembershipRow(MembershipRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class MembershipRow : global::System.Data.DataRow {
            private MembershipDataTable membershipTable;
            internal MembershipRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.membershipTable = ((MembershipDataTable)(this.Table));
            }
            public System.Guid UserID {
                get {
                    try {
                        return ((System.Guid)(this[this.membershipTable.UserIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'UserID\' in table \'Membership\' is DBNull.", e);
                    }
                }
                set {
                    this[this.membershipTable.UserIDColumn] = value;
                }
            }
            public System.Guid GroupID {
                get {
                    try {
                        return ((System.Guid)(this[this.membershipTable.GroupIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'GroupID\' in table \'Membership\' is DBNull.", e);
                    }
                }
                set {
                    this[this.membershipTable.GroupIDColumn] = value;
                }
            }
            public System.DateTime CreatedTime {
                get {
                    try {
                        return ((System.DateTime)(this[this.membershipTable.CreatedTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CreatedTime\' in table \'Membership\' is DBNull.", e);
                    }
                }
                set {
                    this[this.membershipTable.CreatedTimeColumn] = value;
                }
            }
            public System.DateTime ModifiedTime {
                get {
                    try {
                        return ((System.DateTime)(this[this.membershipTable.ModifiedTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ModifiedTime\' in table \'Membership\' is DBNull.", e);
                    }
                }
                set {
                    this[this.membershipTable.ModifiedTimeColumn] = value;
                }
            }
            public System.Guid LastChangeID {
                get {
                    try {
                        return ((System.Guid)(this[this.membershipTable.LastChangeIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LastChangeID\' in table \'Membership\' is DBNull.", e);
                    }
                }
                set {
                    this[this.membershipTable.LastChangeIDColumn] = value;
                }
            }
            public GroupRow GroupRow {
                get {
                    return ((GroupRow)(this.GetParentRow(this.Table.ParentRelations["FK_Group_Membership"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["FK_Group_Membership"]);
                }
            }
            public UserRow UserRow {
                get {
                    return ((UserRow)(this.GetParentRow(this.Table.ParentRelations["FK_User_Membership"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["FK_User_Membership"]);
                }
            }
            public ChangeSetRow ChangeSetRow {
                get {
                    return ((ChangeSetRow)(this.GetParentRow(this.Table.ParentRelations["ChangeSet_Membership"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["ChangeSet_Membership"]);
                }
            }
            public bool IsCreatedTimeNull() {
                return this.IsNull(this.membershipTable.CreatedTimeColumn);
            }
            public void SetCreatedTimeNull() {
                this[this.membershipTable.CreatedTimeColumn] = global::System.Convert.DBNull;
            }
            public bool IsModifiedTimeNull() {
                return this.IsNull(this.membershipTable.ModifiedTimeColumn);
            }
            public void SetModifiedTimeNull() {
                this[this.membershipTable.ModifiedTimeColumn] = global::System.Convert.DBNull;
            }
            public bool IsLastChangeIDNull() {
                return this.IsNull(this.membershipTable.LastChangeIDColumn);
            }
            public void SetLastChangeIDNull() {
                this[this.membershipTable.LastChangeIDColumn] = global::System.Convert.DBNull;
            }
        }

        public partial class MembershipRowChangeEvent : global::System.EventArgs {
            private MembershipRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            public MembershipRowChangeEvent(MembershipRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            public MembershipRow Row {
                get {
                    return this.eventRow;
                }
            }
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }

        public delegate void LanguageRowChangeEventHandler(object sender, LanguageRowChangeEvent e);

        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class LanguageDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            private global::System.Data.DataColumn columnLanguageID;
            private global::System.Data.DataColumn columnName;
            public event LanguageRowChangeEventHandler LanguageRowChanging;
            public event LanguageRowChangeEventHandler LanguageRowChanged;
            public event LanguageRowChangeEventHandler LanguageRowDeleting;
            public event LanguageRowChangeEventHandler LanguageRowDeleted;
            public LanguageDataTable() {
                this.TableName = "Language";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal LanguageDataTable(global::System.Data.DataTable table) {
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
            protected LanguageDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            public global::System.Data.DataColumn LanguageIDColumn {
                get {
                    return this.columnLanguageID;
                }
            }
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            public LanguageRow this[int index] {
                get {
                    return ((LanguageRow)(this.Rows[index]));
                }
            }
            public void AddLanguageRow(LanguageRow row) {
                this.Rows.Add(row);
            }
            public LanguageRow AddLanguageRow(string LanguageID, string Name) {
                LanguageRow rowLanguageRow = ((LanguageRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {LanguageID, Name};
                rowLanguageRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowLanguageRow);
                return rowLanguageRow;
            }
            public LanguageRow FindByLanguageID(string LanguageID) {
                return ((LanguageRow)(this.Rows.Find(new object[] {LanguageID})));
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                LanguageDataTable cln = ((LanguageDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new LanguageDataTable();
            }
            internal void InitVars() {
                this.columnLanguageID = base.Columns["LanguageID"];
                this.columnName = base.Columns["Name"];
            }
            private void InitClass() {
                this.columnLanguageID = new global::System.Data.DataColumn("LanguageID", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLanguageID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnLanguageID}, true));
                this.columnLanguageID.AllowDBNull = false;
                this.columnLanguageID.Unique = true;
            }
            public LanguageRow NewLanguageRow() {
                return ((LanguageRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new LanguageRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(LanguageRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.LanguageRowChanging != null)) {
                    this.LanguageRowChanging(this, new LanguageRowChangeEvent(((LanguageRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.LanguageRowChanged != null)) {
                    this.LanguageRowChanged(this, new LanguageRowChangeEvent(((LanguageRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.LanguageRowDeleting != null)) {
                    this.LanguageRowDeleting(this, new LanguageRowChangeEvent(((LanguageRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.LanguageRowDeleted != null)) {
                    this.LanguageRowDeleted(this, new LanguageRowChangeEvent(((LanguageRow)(e.Row)), e.Action));
                }
            }
            public void RemoveLanguageRow(LanguageRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class LanguageRow : global::System.Data.DataRow {
            private LanguageDataTable languageTable;
            internal LanguageRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.languageTable = ((LanguageDataTable)(this.Table));
            }
            public string LanguageID {
                get {
                    try {
                        return ((string)(this[this.languageTable.LanguageIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LanguageID\' in table \'Language\' is DBNull.", e);
                    }
                }
                set {
                    this[this.languageTable.LanguageIDColumn] = value;
                }
            }
            public string Name {
                get {
                    try {
                        return ((string)(this[this.languageTable.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'Language\' is DBNull.", e);
                    }
                }
                set {
                    this[this.languageTable.NameColumn] = value;
                }
            }
            public bool IsNameNull() {
                return this.IsNull(this.languageTable.NameColumn);
            }
            public void SetNameNull() {
                this[this.languageTable.NameColumn] = global::System.Convert.DBNull;
            }
            public LanguageMessageRow[] GetLanguageMessageRows() {
                if ((this.Table.ChildRelations["Language_LanguageMessage"] == null)) {
                    return new LanguageMessageRow[0];
                }
                else {
                    return ((LanguageMessageRow[])(base.GetChildRows(this.Table.ChildRelations["Language_LanguageMessage"])));
                }
            }
            public UserRow[] GetUserRows() {
                if ((this.Table.ChildRelations["Language_User"] == null)) {
                    return new UserRow[0];
                }
                else {
                    return ((UserRow[])(base.GetChildRows(this.Table.ChildRelations["Language_User"])));
                }
            }
        }

        public partial class LanguageRowChangeEvent : global::System.EventArgs {
            private LanguageRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            public LanguageRowChangeEvent(LanguageRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            public LanguageRow Row {
                get {
                    return this.eventRow;
                }
            }
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }

        public delegate void LanguageMessageRowChangeEventHandler(object sender, LanguageMessageRowChangeEvent e);

        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class LanguageMessageDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            private global::System.Data.DataColumn columnMessageID;
            private global::System.Data.DataColumn columnLanguageID;
            private global::System.Data.DataColumn columnText;
            public event LanguageMessageRowChangeEventHandler LanguageMessageRowChanging;
            public event LanguageMessageRowChangeEventHandler LanguageMessageRowChanged;
            public event LanguageMessageRowChangeEventHandler LanguageMessageRowDeleting;
            public event LanguageMessageRowChangeEventHandler LanguageMessageRowDeleted;
            public LanguageMessageDataTable() {
                this.TableName = "LanguageMessage";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal LanguageMessageDataTable(global::System.Data.DataTable table) {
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
            protected LanguageMessageDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            public global::System.Data.DataColumn MessageIDColumn {
                get {
                    return this.columnMessageID;
                }
            }
            public global::System.Data.DataColumn LanguageIDColumn {
                get {
                    return this.columnLanguageID;
                }
            }
            public global::System.Data.DataColumn TextColumn {
                get {
                    return this.columnText;
                }
            }
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            public LanguageMessageRow this[int index] {
                get {
                    return ((LanguageMessageRow)(this.Rows[index]));
                }
            }
            public void AddLanguageMessageRow(LanguageMessageRow row) {
                this.Rows.Add(row);
            }
            public LanguageMessageRow AddLanguageMessageRow(MessageRow parentMessageRowByMessage_LanguageMessage, LanguageRow parentLanguageRowByLanguage_LanguageMessage, string Text) {
                LanguageMessageRow rowLanguageMessageRow = ((LanguageMessageRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {null, null, Text};
                if ((parentMessageRowByMessage_LanguageMessage != null)) {
                    columnValuesArray[0] = parentMessageRowByMessage_LanguageMessage[0];
                }
                if ((parentLanguageRowByLanguage_LanguageMessage != null)) {
                    columnValuesArray[1] = parentLanguageRowByLanguage_LanguageMessage[0];
                }
                rowLanguageMessageRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowLanguageMessageRow);
                return rowLanguageMessageRow;
            }
            public LanguageMessageRow FindByMessageIDLanguageID(string MessageID, string LanguageID) {
                return ((LanguageMessageRow)(this.Rows.Find(new object[] {MessageID, LanguageID})));
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                LanguageMessageDataTable cln = ((LanguageMessageDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new LanguageMessageDataTable();
            }
            internal void InitVars() {
                this.columnMessageID = base.Columns["MessageID"];
                this.columnLanguageID = base.Columns["LanguageID"];
                this.columnText = base.Columns["Text"];
            }
            private void InitClass() {
                this.columnMessageID = new global::System.Data.DataColumn("MessageID", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMessageID);
                this.columnLanguageID = new global::System.Data.DataColumn("LanguageID", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLanguageID);
                this.columnText = new global::System.Data.DataColumn("Text", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnText);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnMessageID, this.columnLanguageID}, true));
                this.columnMessageID.AllowDBNull = false;
                this.columnLanguageID.AllowDBNull = false;
            }
            public LanguageMessageRow NewLanguageMessageRow() {
                return ((LanguageMessageRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new LanguageMessageRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(LanguageMessageRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.LanguageMessageRowChanging != null)) {
                    this.LanguageMessageRowChanging(this, new LanguageMessageRowChangeEvent(((LanguageMessageRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.LanguageMessageRowChanged != null)) {
                    this.LanguageMessageRowChanged(this, new LanguageMessageRowChangeEvent(((LanguageMessageRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.LanguageMessageRowDeleting != null)) {
                    this.LanguageMessageRowDeleting(this, new LanguageMessageRowChangeEvent(((LanguageMessageRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.LanguageMessageRowDeleted != null)) {
                    this.LanguageMessageRowDeleted(this, new LanguageMessageRowChangeEvent(((LanguageMessageRow)(e.Row)), e.Action));
                }
            }
            public void RemoveLanguageMessageRow(LanguageMessageRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class LanguageMessageRow : global::System.Data.DataRow {
            private LanguageMessageDataTable languageMessageTable;
            internal LanguageMessageRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.languageMessageTable = ((LanguageMessageDataTable)(this.Table));
            }
            public string MessageID {
                get {
                    try {
                        return ((string)(this[this.languageMessageTable.MessageIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'MessageID\' in table \'LanguageMessage\' is DBNull.", e);
                    }
                }
                set {
                    this[this.languageMessageTable.MessageIDColumn] = value;
                }
            }
            public string LanguageID {
                get {
                    try {
                        return ((string)(this[this.languageMessageTable.LanguageIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LanguageID\' in table \'LanguageMessage\' is DBNull.", e);
                    }
                }
                set {
                    this[this.languageMessageTable.LanguageIDColumn] = value;
                }
            }
            public string Text {
                get {
                    try {
                        return ((string)(this[this.languageMessageTable.TextColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Text\' in table \'LanguageMessage\' is DBNull.", e);
                    }
                }
                set {
                    this[this.languageMessageTable.TextColumn] = value;
                }
            }
            public LanguageRow LanguageRow {
                get {
                    return ((LanguageRow)(this.GetParentRow(this.Table.ParentRelations["Language_LanguageMessage"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["Language_LanguageMessage"]);
                }
            }
            public MessageRow MessageRow {
                get {
                    return ((MessageRow)(this.GetParentRow(this.Table.ParentRelations["Message_LanguageMessage"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["Message_LanguageMessage"]);
                }
            }
            public bool IsTextNull() {
                return this.IsNull(this.languageMessageTable.TextColumn);
            }
            public void SetTextNull() {
                this[this.languageMessageTable.TextColumn] = global::System.Convert.DBNull;
            }
        }

        public partial class LanguageMessageRowChangeEvent : global::System.EventArgs {
            private LanguageMessageRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            public LanguageMessageRowChangeEvent(LanguageMessageRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            public LanguageMessageRow Row {
                get {
                    return this.eventRow;
                }
            }
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }

        public delegate void MessageRowChangeEventHandler(object sender, MessageRowChangeEvent e);

        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class MessageDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            private global::System.Data.DataColumn columnMessageID;
            private global::System.Data.DataColumn columnDescription;
            public event MessageRowChangeEventHandler MessageRowChanging;
            public event MessageRowChangeEventHandler MessageRowChanged;
            public event MessageRowChangeEventHandler MessageRowDeleting;
            public event MessageRowChangeEventHandler MessageRowDeleted;
            public MessageDataTable() {
                this.TableName = "Message";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal MessageDataTable(global::System.Data.DataTable table) {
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
            protected MessageDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            public global::System.Data.DataColumn MessageIDColumn {
                get {
                    return this.columnMessageID;
                }
            }
            public global::System.Data.DataColumn DescriptionColumn {
                get {
                    return this.columnDescription;
                }
            }
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            public MessageRow this[int index] {
                get {
                    return ((MessageRow)(this.Rows[index]));
                }
            }
            public void AddMessageRow(MessageRow row) {
                this.Rows.Add(row);
            }
            public MessageRow AddMessageRow(string MessageID, string Description) {
                MessageRow rowMessageRow = ((MessageRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {MessageID, Description};
                rowMessageRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowMessageRow);
                return rowMessageRow;
            }
            public MessageRow FindByMessageID(string MessageID) {
                return ((MessageRow)(this.Rows.Find(new object[] {MessageID})));
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                MessageDataTable cln = ((MessageDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new MessageDataTable();
            }
            internal void InitVars() {
                this.columnMessageID = base.Columns["MessageID"];
                this.columnDescription = base.Columns["Description"];
            }
            private void InitClass() {
                this.columnMessageID = new global::System.Data.DataColumn("MessageID", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMessageID);
                this.columnDescription = new global::System.Data.DataColumn("Description", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDescription);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnMessageID}, true));
                this.columnMessageID.AllowDBNull = false;
                this.columnMessageID.Unique = true;
            }
            public MessageRow NewMessageRow() {
                return ((MessageRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new MessageRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(MessageRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.MessageRowChanging != null)) {
                    this.MessageRowChanging(this, new MessageRowChangeEvent(((MessageRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.MessageRowChanged != null)) {
                    this.MessageRowChanged(this, new MessageRowChangeEvent(((MessageRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.MessageRowDeleting != null)) {
                    this.MessageRowDeleting(this, new MessageRowChangeEvent(((MessageRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.MessageRowDeleted != null)) {
                    this.MessageRowDeleted(this, new MessageRowChangeEvent(((MessageRow)(e.Row)), e.Action));
                }
            }
            public void RemoveMessageRow(MessageRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class MessageRow : global::System.Data.DataRow {
            private MessageDataTable messageTable;
            internal MessageRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.messageTable = ((MessageDataTable)(this.Table));
            }
            public string MessageID {
                get {
                    try {
                        return ((string)(this[this.messageTable.MessageIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'MessageID\' in table \'Message\' is DBNull.", e);
                    }
                }
                set {
                    this[this.messageTable.MessageIDColumn] = value;
                }
            }
            public string Description {
                get {
                    try {
                        return ((string)(this[this.messageTable.DescriptionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Description\' in table \'Message\' is DBNull.", e);
                    }
                }
                set {
                    this[this.messageTable.DescriptionColumn] = value;
                }
            }
            public bool IsDescriptionNull() {
                return this.IsNull(this.messageTable.DescriptionColumn);
            }
            public void SetDescriptionNull() {
                this[this.messageTable.DescriptionColumn] = global::System.Convert.DBNull;
            }
            public LanguageMessageRow[] GetLanguageMessageRows() {
                if ((this.Table.ChildRelations["Message_LanguageMessage"] == null)) {
                    return new LanguageMessageRow[0];
                }
                else {
                    return ((LanguageMessageRow[])(base.GetChildRows(this.Table.ChildRelations["Message_LanguageMessage"])));
                }
            }
        }

        public partial class MessageRowChangeEvent : global::System.EventArgs {
            private MessageRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            public MessageRowChangeEvent(MessageRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            public MessageRow Row {
                get {
                    return this.eventRow;
                }
            }
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }

        public delegate void PlugInTypeRowChangeEventHandler(object sender, PlugInTypeRowChangeEvent e);

        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class PlugInTypeDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            private global::System.Data.DataColumn columnPlugInTypeID;
            private global::System.Data.DataColumn columnName;
            public event PlugInTypeRowChangeEventHandler PlugInTypeRowChanging;
            public event PlugInTypeRowChangeEventHandler PlugInTypeRowChanged;
            public event PlugInTypeRowChangeEventHandler PlugInTypeRowDeleting;
            public event PlugInTypeRowChangeEventHandler PlugInTypeRowDeleted;
            public PlugInTypeDataTable() {
                this.TableName = "PlugInType";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal PlugInTypeDataTable(global::System.Data.DataTable table) {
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
            protected PlugInTypeDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            public global::System.Data.DataColumn PlugInTypeIDColumn {
                get {
                    return this.columnPlugInTypeID;
                }
            }
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            public PlugInTypeRow this[int index] {
                get {
                    return ((PlugInTypeRow)(this.Rows[index]));
                }
            }
            public void AddPlugInTypeRow(PlugInTypeRow row) {
                this.Rows.Add(row);
            }
            public PlugInTypeRow AddPlugInTypeRow(string PlugInTypeID, string Name) {
                PlugInTypeRow rowPlugInTypeRow = ((PlugInTypeRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {PlugInTypeID, Name};
                rowPlugInTypeRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowPlugInTypeRow);
                return rowPlugInTypeRow;
            }
            public PlugInTypeRow FindByPlugInTypeID(string PlugInTypeID) {
                return ((PlugInTypeRow)(this.Rows.Find(new object[] {PlugInTypeID})));
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                PlugInTypeDataTable cln = ((PlugInTypeDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new PlugInTypeDataTable();
            }
            internal void InitVars() {
                this.columnPlugInTypeID = base.Columns["PlugInTypeID"];
                this.columnName = base.Columns["Name"];
            }
            private void InitClass() {
                this.columnPlugInTypeID = new global::System.Data.DataColumn("PlugInTypeID", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPlugInTypeID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnPlugInTypeID}, true));
                this.columnPlugInTypeID.AllowDBNull = false;
                this.columnPlugInTypeID.Unique = true;
            }
            public PlugInTypeRow NewPlugInTypeRow() {
                return ((PlugInTypeRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new PlugInTypeRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(PlugInTypeRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.PlugInTypeRowChanging != null)) {
                    this.PlugInTypeRowChanging(this, new PlugInTypeRowChangeEvent(((PlugInTypeRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.PlugInTypeRowChanged != null)) {
                    this.PlugInTypeRowChanged(this, new PlugInTypeRowChangeEvent(((PlugInTypeRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.PlugInTypeRowDeleting != null)) {
                    this.PlugInTypeRowDeleting(this, new PlugInTypeRowChangeEvent(((PlugInTypeRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.PlugInTypeRowDeleted != null)) {
                    this.PlugInTypeRowDeleted(this, new PlugInTypeRowChangeEvent(((PlugInTypeRow)(e.Row)), e.Action));
                }
            }
            public void RemovePlugInTypeRow(PlugInTypeRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class PlugInTypeRow : global::System.Data.DataRow {
            private PlugInTypeDataTable plugInTypeTable;
            internal PlugInTypeRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.plugInTypeTable = ((PlugInTypeDataTable)(this.Table));
            }
            public string PlugInTypeID {
                get {
                    try {
                        return ((string)(this[this.plugInTypeTable.PlugInTypeIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PlugInTypeID\' in table \'PlugInType\' is DBNull.", e);
                    }
                }
                set {
                    this[this.plugInTypeTable.PlugInTypeIDColumn] = value;
                }
            }
            public string Name {
                get {
                    try {
                        return ((string)(this[this.plugInTypeTable.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'PlugInType\' is DBNull.", e);
                    }
                }
                set {
                    this[this.plugInTypeTable.NameColumn] = value;
                }
            }
            public bool IsNameNull() {
                return this.IsNull(this.plugInTypeTable.NameColumn);
            }
            public void SetNameNull() {
                this[this.plugInTypeTable.NameColumn] = global::System.Convert.DBNull;
            }
            public PlugInRow[] GetPlugInRows() {
                if ((this.Table.ChildRelations["PlugInType_PlugIn"] == null)) {
                    return new PlugInRow[0];
                }
                else {
                    return ((PlugInRow[])(base.GetChildRows(this.Table.ChildRelations["PlugInType_PlugIn"])));
                }
            }
        }

        public partial class PlugInTypeRowChangeEvent : global::System.EventArgs {
            private PlugInTypeRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            public PlugInTypeRowChangeEvent(PlugInTypeRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            public PlugInTypeRow Row {
                get {
                    return this.eventRow;
                }
            }
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }

        public delegate void PlugInRowChangeEventHandler(object sender, PlugInRowChangeEvent e);

        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class PlugInDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            private global::System.Data.DataColumn columnPlugInID;
            private global::System.Data.DataColumn columnPlugInTypeID;
            private global::System.Data.DataColumn columnName;
            private global::System.Data.DataColumn columnClassName;
            private global::System.Data.DataColumn columnConfiguration;
            private global::System.Data.DataColumn columnEditorClassName;
            private global::System.Data.DataColumn columnSystem;
            private global::System.Data.DataColumn columnCreatedTime;
            private global::System.Data.DataColumn columnModifiedTime;
            public event PlugInRowChangeEventHandler PlugInRowChanging;
            public event PlugInRowChangeEventHandler PlugInRowChanged;
            public event PlugInRowChangeEventHandler PlugInRowDeleting;
            public event PlugInRowChangeEventHandler PlugInRowDeleted;
            public PlugInDataTable() {
                this.TableName = "PlugIn";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal PlugInDataTable(global::System.Data.DataTable table) {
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
            protected PlugInDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            public global::System.Data.DataColumn PlugInIDColumn {
                get {
                    return this.columnPlugInID;
                }
            }
            public global::System.Data.DataColumn PlugInTypeIDColumn {
                get {
                    return this.columnPlugInTypeID;
                }
            }
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }
            public global::System.Data.DataColumn ClassNameColumn {
                get {
                    return this.columnClassName;
                }
            }
            public global::System.Data.DataColumn ConfigurationColumn {
                get {
                    return this.columnConfiguration;
                }
            }
            public global::System.Data.DataColumn EditorClassNameColumn {
                get {
                    return this.columnEditorClassName;
                }
            }
            public global::System.Data.DataColumn SystemColumn {
                get {
                    return this.columnSystem;
                }
            }
            public global::System.Data.DataColumn CreatedTimeColumn {
                get {
                    return this.columnCreatedTime;
                }
            }
            public global::System.Data.DataColumn ModifiedTimeColumn {
                get {
                    return this.columnModifiedTime;
                }
            }
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            public PlugInRow this[int index] {
                get {
                    return ((PlugInRow)(this.Rows[index]));
                }
            }
            public void AddPlugInRow(PlugInRow row) {
                this.Rows.Add(row);
            }
            public PlugInRow AddPlugInRow(System.Guid PlugInID, PlugInTypeRow parentPlugInTypeRowByPlugInType_PlugIn, string Name, string ClassName, string Configuration, bool System, System.DateTime CreatedTime, System.DateTime ModifiedTime) {
                PlugInRow rowPlugInRow = ((PlugInRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {PlugInID, null, Name, ClassName, Configuration, System, CreatedTime, ModifiedTime};
                if ((parentPlugInTypeRowByPlugInType_PlugIn != null)) {
                    columnValuesArray[1] = parentPlugInTypeRowByPlugInType_PlugIn[0];
                }
                rowPlugInRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowPlugInRow);
                return rowPlugInRow;
            }
            public PlugInRow FindByPlugInID(System.Guid PlugInID) {
                return ((PlugInRow)(this.Rows.Find(new object[] {PlugInID})));
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                PlugInDataTable cln = ((PlugInDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new PlugInDataTable();
            }
            internal void InitVars() {
                this.columnPlugInID = base.Columns["PlugInID"];
                this.columnPlugInTypeID = base.Columns["PlugInTypeID"];
                this.columnName = base.Columns["Name"];
                this.columnClassName = base.Columns["ClassName"];
                this.columnConfiguration = base.Columns["Configuration"];
                this.columnEditorClassName = base.Columns["EditorClassName"];
                this.columnSystem = base.Columns["System"];
                this.columnCreatedTime = base.Columns["CreatedTime"];
                this.columnModifiedTime = base.Columns["ModifiedTime"];
            }
            private void InitClass() {
                this.columnPlugInID = new global::System.Data.DataColumn("PlugInID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPlugInID);
                this.columnPlugInTypeID = new global::System.Data.DataColumn("PlugInTypeID", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPlugInTypeID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnClassName = new global::System.Data.DataColumn("ClassName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnClassName);
                this.columnConfiguration = new global::System.Data.DataColumn("Configuration", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnConfiguration);
                this.columnEditorClassName = new global::System.Data.DataColumn("EditorClassName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEditorClassName);
                this.columnSystem = new global::System.Data.DataColumn("System", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSystem);
                this.columnCreatedTime = new global::System.Data.DataColumn("CreatedTime", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreatedTime);
                this.columnModifiedTime = new global::System.Data.DataColumn("ModifiedTime", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnModifiedTime);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnPlugInID}, true));
                this.columnPlugInID.AllowDBNull = false;
                this.columnSystem.AllowDBNull = false;
                this.columnSystem.DefaultValue = ((bool)(false));
                this.columnPlugInID.Unique = true;
            }
            public PlugInRow NewPlugInRow() {
                return ((PlugInRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new PlugInRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(PlugInRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.PlugInRowChanging != null)) {
                    this.PlugInRowChanging(this, new PlugInRowChangeEvent(((PlugInRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.PlugInRowChanged != null)) {
                    this.PlugInRowChanged(this, new PlugInRowChangeEvent(((PlugInRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.PlugInRowDeleting != null)) {
                    this.PlugInRowDeleting(this, new PlugInRowChangeEvent(((PlugInRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.PlugInRowDeleted != null)) {
                    this.PlugInRowDeleted(this, new PlugInRowChangeEvent(((PlugInRow)(e.Row)), e.Action));
                }
            }
            public void RemovePlugInRow(PlugInRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class PlugInRow : global::System.Data.DataRow {
            private PlugInDataTable plugInTable;
            internal PlugInRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.plugInTable = ((PlugInDataTable)(this.Table));
            }
            public System.Guid PlugInID {
                get {
                    try {
                        return ((System.Guid)(this[this.plugInTable.PlugInIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PlugInID\' in table \'PlugIn\' is DBNull.", e);
                    }
                }
                set {
                    this[this.plugInTable.PlugInIDColumn] = value;
                }
            }
            public string PlugInTypeID {
                get {
                    try {
                        return ((string)(this[this.plugInTable.PlugInTypeIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PlugInTypeID\' in table \'PlugIn\' is DBNull.", e);
                    }
                }
                set {
                    this[this.plugInTable.PlugInTypeIDColumn] = value;
                }
            }
            public string Name {
                get {
                    try {
                        return ((string)(this[this.plugInTable.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'PlugIn\' is DBNull.", e);
                    }
                }
                set {
                    this[this.plugInTable.NameColumn] = value;
                }
            }
            public string ClassName {
                get {
                    try {
                        return ((string)(this[this.plugInTable.ClassNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ClassName\' in table \'PlugIn\' is DBNull.", e);
                    }
                }
                set {
                    this[this.plugInTable.ClassNameColumn] = value;
                }
            }
            public string EditorClassName {
                get {
                    try {
                        return ((string)(this[this.plugInTable.EditorClassNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'EditorClassName\' in table \'PlugIn\' is DBNull.", e);
                    }
                }
                set {
                    this[this.plugInTable.EditorClassNameColumn] = value;
                }
            }
            public string Configuration {
                get {
                    try {
                        return ((string)(this[this.plugInTable.ConfigurationColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Configuration\' in table \'PlugIn\' is DBNull.", e);
                    }
                }
                set {
                    this[this.plugInTable.ConfigurationColumn] = value;
                }
            }
            public bool System {
                get {
                    try {
                        return ((bool)(this[this.plugInTable.SystemColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'System\' in table \'PlugIn\' is DBNull.", e);
                    }
                }
                set {
                    this[this.plugInTable.SystemColumn] = value;
                }
            }
            public System.DateTime CreatedTime {
                get {
                    try {
                        return ((System.DateTime)(this[this.plugInTable.CreatedTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CreatedTime\' in table \'PlugIn\' is DBNull.", e);
                    }
                }
                set {
                    this[this.plugInTable.CreatedTimeColumn] = value;
                }
            }
            public System.DateTime ModifiedTime {
                get {
                    try {
                        return ((System.DateTime)(this[this.plugInTable.ModifiedTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ModifiedTime\' in table \'PlugIn\' is DBNull.", e);
                    }
                }
                set {
                    this[this.plugInTable.ModifiedTimeColumn] = value;
                }
            }
            public PlugInTypeRow PlugInTypeRow {
                get {
                    return ((PlugInTypeRow)(this.GetParentRow(this.Table.ParentRelations["PlugInType_PlugIn"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["PlugInType_PlugIn"]);
                }
            }
            public bool IsPlugInTypeIDNull() {
                return this.IsNull(this.plugInTable.PlugInTypeIDColumn);
            }
            public void SetPlugInTypeIDNull() {
                this[this.plugInTable.PlugInTypeIDColumn] = global::System.Convert.DBNull;
            }
            public bool IsNameNull() {
                return this.IsNull(this.plugInTable.NameColumn);
            }
            public void SetNameNull() {
                this[this.plugInTable.NameColumn] = global::System.Convert.DBNull;
            }
            public bool IsClassNameNull() {
                return this.IsNull(this.plugInTable.ClassNameColumn);
            }
            public void SetClassNameNull() {
                this[this.plugInTable.ClassNameColumn] = global::System.Convert.DBNull;
            }
            public bool IsConfigurationNull() {
                return this.IsNull(this.plugInTable.ConfigurationColumn);
            }
            public void SetConfigurationNull() {
                this[this.plugInTable.ConfigurationColumn] = global::System.Convert.DBNull;
            }
            public bool IsCreatedTimeNull() {
                return this.IsNull(this.plugInTable.CreatedTimeColumn);
            }
            public void SetCreatedTimeNull() {
                this[this.plugInTable.CreatedTimeColumn] = global::System.Convert.DBNull;
            }
            public bool IsModifiedTimeNull() {
                return this.IsNull(this.plugInTable.ModifiedTimeColumn);
            }
            public void SetModifiedTimeNull() {
                this[this.plugInTable.ModifiedTimeColumn] = global::System.Convert.DBNull;
            }
            public NodeTypeRow[] GetNodeTypeRows() {
                if ((this.Table.ChildRelations["FK_PlugIn_NodeType"] == null)) {
                    return new NodeTypeRow[0];
                }
                else {
                    return ((NodeTypeRow[])(base.GetChildRows(this.Table.ChildRelations["FK_PlugIn_NodeType"])));
                }
            }
            public GroupPlugInPermissionRow[] GetGroupPlugInPermissionRows() {
                if ((this.Table.ChildRelations["FK_PlugIn_GroupPlugInPermission"] == null)) {
                    return new GroupPlugInPermissionRow[0];
                }
                else {
                    return ((GroupPlugInPermissionRow[])(base.GetChildRows(this.Table.ChildRelations["FK_PlugIn_GroupPlugInPermission"])));
                }
            }
            public UserPlugInPermissionRow[] GetUserPlugInPermissionRows() {
                if ((this.Table.ChildRelations["FK_PlugIn_UserPlugInPermission"] == null)) {
                    return new UserPlugInPermissionRow[0];
                }
                else {
                    return ((UserPlugInPermissionRow[])(base.GetChildRows(this.Table.ChildRelations["FK_PlugIn_UserPlugInPermission"])));
                }
            }
        }

        public partial class PlugInRowChangeEvent : global::System.EventArgs {
            private PlugInRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            public PlugInRowChangeEvent(PlugInRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            public PlugInRow Row {
                get {
                    return this.eventRow;
                }
            }
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }

        public delegate void UserRowChangeEventHandler(object sender, UserRowChangeEvent e);

        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class UserDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            private global::System.Data.DataColumn columnUserID;
            private global::System.Data.DataColumn columnUserName;
            private global::System.Data.DataColumn columnFullName;
            private global::System.Data.DataColumn columnEmail;
            private global::System.Data.DataColumn columnDescription;
            private global::System.Data.DataColumn columnAuthenticationTypeID;
            private global::System.Data.DataColumn columnAuthorizationTypeID;
            private global::System.Data.DataColumn columnLanguageID;
            private global::System.Data.DataColumn columnEnabled;
            private global::System.Data.DataColumn columnSystem;
            private global::System.Data.DataColumn columnExpiryDate;
            private global::System.Data.DataColumn columnPasswordHash;
            private global::System.Data.DataColumn columnPasswordEncrypted;
            private global::System.Data.DataColumn columnFTPEnabled;
            private global::System.Data.DataColumn columnFTPSEnabled;
            private global::System.Data.DataColumn columnHTTPEnabled;
            private global::System.Data.DataColumn columnHTTPSEnabled;
            private global::System.Data.DataColumn columnSFTPEnabled;
            private global::System.Data.DataColumn columnSCPEnabled;
            private global::System.Data.DataColumn columnSSHTerminalEnabled;
            private global::System.Data.DataColumn columnSSHTerminalShell;
            private global::System.Data.DataColumn columnSSHForwardingEnabled;
            private global::System.Data.DataColumn columnJSSEnabled;
            private global::System.Data.DataColumn columnSharingEnabled;
            private global::System.Data.DataColumn columnSSHPublicKeyDSA;
            private global::System.Data.DataColumn columnSSHPublicKeyRSA;
            private global::System.Data.DataColumn columnSSHAuthTypes;
            private global::System.Data.DataColumn columnQuotaStorage;
            private global::System.Data.DataColumn columnQuotaSpeedUpload;
            private global::System.Data.DataColumn columnQuotaSpeedDownload;
            private global::System.Data.DataColumn columnPermissions;
            private global::System.Data.DataColumn columnCreatedTime;
            private global::System.Data.DataColumn columnModifiedTime;
            public event UserRowChangeEventHandler UserRowChanging;
            public event UserRowChangeEventHandler UserRowChanged;
            public event UserRowChangeEventHandler UserRowDeleting;
            public event UserRowChangeEventHandler UserRowDeleted;
            public UserDataTable() {
                this.TableName = "User";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal UserDataTable(global::System.Data.DataTable table) {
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
            protected UserDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            public global::System.Data.DataColumn UserIDColumn {
                get {
                    return this.columnUserID;
                }
            }
            public global::System.Data.DataColumn UserNameColumn {
                get {
                    return this.columnUserName;
                }
            }
            public global::System.Data.DataColumn FullNameColumn {
                get {
                    return this.columnFullName;
                }
            }
            public global::System.Data.DataColumn EmailColumn {
                get {
                    return this.columnEmail;
                }
            }
            public global::System.Data.DataColumn DescriptionColumn {
                get {
                    return this.columnDescription;
                }
            }
            public global::System.Data.DataColumn AuthenticationTypeIDColumn {
                get {
                    return this.columnAuthenticationTypeID;
                }
            }
            public global::System.Data.DataColumn AuthorizationTypeIDColumn {
                get {
                    return this.columnAuthorizationTypeID;
                }
            }
            public global::System.Data.DataColumn LanguageIDColumn {
                get {
                    return this.columnLanguageID;
                }
            }
            public global::System.Data.DataColumn EnabledColumn {
                get {
                    return this.columnEnabled;
                }
            }
            public global::System.Data.DataColumn SystemColumn {
                get {
                    return this.columnSystem;
                }
            }
            public global::System.Data.DataColumn ExpiryDateColumn {
                get {
                    return this.columnExpiryDate;
                }
            }
            public global::System.Data.DataColumn PasswordHashColumn {
                get {
                    return this.columnPasswordHash;
                }
            }
            public global::System.Data.DataColumn PasswordEncryptedColumn {
                get {
                    return this.columnPasswordEncrypted;
                }
            }
            public global::System.Data.DataColumn FTPEnabledColumn {
                get {
                    return this.columnFTPEnabled;
                }
            }
            public global::System.Data.DataColumn FTPSEnabledColumn {
                get {
                    return this.columnFTPSEnabled;
                }
            }
            public global::System.Data.DataColumn HTTPEnabledColumn {
                get {
                    return this.columnHTTPEnabled;
                }
            }
            public global::System.Data.DataColumn HTTPSEnabledColumn {
                get {
                    return this.columnHTTPSEnabled;
                }
            }
            public global::System.Data.DataColumn SFTPEnabledColumn {
                get {
                    return this.columnSFTPEnabled;
                }
            }
            public global::System.Data.DataColumn SCPEnabledColumn {
                get {
                    return this.columnSCPEnabled;
                }
            }
            public global::System.Data.DataColumn SSHTerminalEnabledColumn {
                get {
                    return this.columnSSHTerminalEnabled;
                }
            }
            public global::System.Data.DataColumn SSHTerminalShellColumn {
                get {
                    return this.columnSSHTerminalShell;
                }
            }
            public global::System.Data.DataColumn SSHForwardingEnabledColumn {
                get {
                    return this.columnSSHForwardingEnabled;
                }
            }
            public global::System.Data.DataColumn JSSEnabledColumn {
                get {
                    return this.columnJSSEnabled;
                }
            }
            public global::System.Data.DataColumn SharingEnabledColumn {
                get {
                    return this.columnSharingEnabled;
                }
            }
            public global::System.Data.DataColumn SSHPublicKeyDSAColumn {
                get {
                    return this.columnSSHPublicKeyDSA;
                }
            }
            public global::System.Data.DataColumn SSHPublicKeyRSAColumn {
                get {
                    return this.columnSSHPublicKeyRSA;
                }
            }
            public global::System.Data.DataColumn SSHAuthTypesColumn {
                get {
                    return this.columnSSHAuthTypes;
                }
            }
            public global::System.Data.DataColumn QuotaStorageColumn {
                get {
                    return this.columnQuotaStorage;
                }
            }
            public global::System.Data.DataColumn QuotaSpeedUploadColumn {
                get {
                    return this.columnQuotaSpeedUpload;
                }
            }
            public global::System.Data.DataColumn QuotaSpeedDownloadColumn {
                get {
                    return this.columnQuotaSpeedDownload;
                }
            }
            public global::System.Data.DataColumn PermissionsColumn {
                get {
                    return this.columnPermissions;
                }
            }
            public global::System.Data.DataColumn CreatedTimeColumn {
                get {
                    return this.columnCreatedTime;
                }
            }
            public global::System.Data.DataColumn ModifiedTimeColumn {
                get {
                    return this.columnModifiedTime;
                }
            }
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            public UserRow this[int index] {
                get {
                    return ((UserRow)(this.Rows[index]));
                }
            }
            public void AddUserRow(UserRow row) {
                this.Rows.Add(row);
            }
            public UserRow AddUserRow(System.Guid UserID, string UserName, string FullName, string Email, string Description, AuthenticationTypeRow parentAuthenticationTypeRowByUserType_User, AuthorizationTypeRow parentAuthorizationTypeRowByAuthorizationType_User, LanguageRow parentLanguageRowByLanguage_User, bool Enabled, bool System, System.DateTime ExpiryDate, string PasswordHash, byte[] PasswordEncrypted, bool FTPEnabled, bool FTPSEnabled, bool HTTPEnabled, bool HTTPSEnabled, bool SFTPEnabled, bool SCPEnabled, bool SSHTerminalEnabled, string SSHTerminalShell, bool SSHForwardingEnabled, bool JSSEnabled, bool SharingEnabled, string SSHPublicKeyDSA, string SSHPublicKeyRSA, int SSHAuthTypes, long QuotaStorage, long QuotaSpeedUpload, long QuotaSpeedDownload, string Permissions, System.DateTime CreatedTime, System.DateTime ModifiedTime) {
                UserRow rowUserRow = ((UserRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {UserID, UserName, FullName, Email, Description, null, null, null, Enabled, System, ExpiryDate, PasswordHash, PasswordEncrypted, FTPEnabled, FTPSEnabled, HTTPEnabled, HTTPSEnabled, SFTPEnabled, SCPEnabled, SSHTerminalEnabled, SSHTerminalShell, SSHForwardingEnabled, JSSEnabled, SharingEnabled, SSHPublicKeyDSA, SSHPublicKeyRSA, SSHAuthTypes, QuotaStorage, QuotaSpeedUpload, QuotaSpeedDownload, Permissions, CreatedTime, ModifiedTime};
                if ((parentAuthenticationTypeRowByUserType_User != null)) {
                    columnValuesArray[5] = parentAuthenticationTypeRowByUserType_User[0];
                }
                if ((parentAuthorizationTypeRowByAuthorizationType_User != null)) {
                    columnValuesArray[6] = parentAuthorizationTypeRowByAuthorizationType_User[0];
                }
                if ((parentLanguageRowByLanguage_User != null)) {
                    columnValuesArray[7] = parentLanguageRowByLanguage_User[0];
                }
                rowUserRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowUserRow);
                return rowUserRow;
            }
            public UserRow FindByUserID(System.Guid UserID) {
                return ((UserRow)(this.Rows.Find(new object[] {UserID})));
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                UserDataTable cln = ((UserDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new UserDataTable();
            }
            internal void InitVars() {
                this.columnUserID = base.Columns["UserID"];
                this.columnUserName = base.Columns["UserName"];
                this.columnFullName = base.Columns["FullName"];
                this.columnEmail = base.Columns["Email"];
                this.columnDescription = base.Columns["Description"];
                this.columnAuthenticationTypeID = base.Columns["AuthenticationTypeID"];
                this.columnAuthorizationTypeID = base.Columns["AuthorizationTypeID"];
                this.columnLanguageID = base.Columns["LanguageID"];
                this.columnEnabled = base.Columns["Enabled"];
                this.columnSystem = base.Columns["System"];
                this.columnExpiryDate = base.Columns["ExpiryDate"];
                this.columnPasswordHash = base.Columns["PasswordHash"];
                this.columnPasswordEncrypted = base.Columns["PasswordEncrypted"];
                this.columnFTPEnabled = base.Columns["FTPEnabled"];
                this.columnFTPSEnabled = base.Columns["FTPSEnabled"];
                this.columnHTTPEnabled = base.Columns["HTTPEnabled"];
                this.columnHTTPSEnabled = base.Columns["HTTPSEnabled"];
                this.columnSFTPEnabled = base.Columns["SFTPEnabled"];
                this.columnSCPEnabled = base.Columns["SCPEnabled"];
                this.columnSSHTerminalEnabled = base.Columns["SSHTerminalEnabled"];
                this.columnSSHTerminalShell = base.Columns["SSHTerminalShell"];
                this.columnSSHForwardingEnabled = base.Columns["SSHForwardingEnabled"];
                this.columnJSSEnabled = base.Columns["JSSEnabled"];
                this.columnSharingEnabled = base.Columns["SharingEnabled"];
                this.columnSSHPublicKeyDSA = base.Columns["SSHPublicKeyDSA"];
                this.columnSSHPublicKeyRSA = base.Columns["SSHPublicKeyRSA"];
                this.columnSSHAuthTypes = base.Columns["SSHAuthTypes"];
                this.columnQuotaStorage = base.Columns["QuotaStorage"];
                this.columnQuotaSpeedUpload = base.Columns["QuotaSpeedUpload"];
                this.columnQuotaSpeedDownload = base.Columns["QuotaSpeedDownload"];
                this.columnPermissions = base.Columns["Permissions"];
                this.columnCreatedTime = base.Columns["CreatedTime"];
                this.columnModifiedTime = base.Columns["ModifiedTime"];
            }
            private void InitClass() {
                this.columnUserID = new global::System.Data.DataColumn("UserID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserID);
                this.columnUserName = new global::System.Data.DataColumn("UserName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserName);
                this.columnFullName = new global::System.Data.DataColumn("FullName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFullName);
                this.columnEmail = new global::System.Data.DataColumn("Email", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEmail);
                this.columnDescription = new global::System.Data.DataColumn("Description", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDescription);
                this.columnAuthenticationTypeID = new global::System.Data.DataColumn("AuthenticationTypeID", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAuthenticationTypeID);
                this.columnAuthorizationTypeID = new global::System.Data.DataColumn("AuthorizationTypeID", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAuthorizationTypeID);
                this.columnLanguageID = new global::System.Data.DataColumn("LanguageID", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLanguageID);
                this.columnEnabled = new global::System.Data.DataColumn("Enabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEnabled);
                this.columnSystem = new global::System.Data.DataColumn("System", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSystem);
                this.columnExpiryDate = new global::System.Data.DataColumn("ExpiryDate", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnExpiryDate);
                this.columnPasswordHash = new global::System.Data.DataColumn("PasswordHash", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPasswordHash);
                this.columnPasswordEncrypted = new global::System.Data.DataColumn("PasswordEncrypted", typeof(byte[]), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPasswordEncrypted);
                this.columnFTPEnabled = new global::System.Data.DataColumn("FTPEnabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFTPEnabled);
                this.columnFTPSEnabled = new global::System.Data.DataColumn("FTPSEnabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnFTPSEnabled);
                this.columnHTTPEnabled = new global::System.Data.DataColumn("HTTPEnabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHTTPEnabled);
                this.columnHTTPSEnabled = new global::System.Data.DataColumn("HTTPSEnabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHTTPSEnabled);
                this.columnSFTPEnabled = new global::System.Data.DataColumn("SFTPEnabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSFTPEnabled);
                this.columnSCPEnabled = new global::System.Data.DataColumn("SCPEnabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSCPEnabled);
                this.columnSSHTerminalEnabled = new global::System.Data.DataColumn("SSHTerminalEnabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSHTerminalEnabled);
                this.columnSSHTerminalShell = new global::System.Data.DataColumn("SSHTerminalShell", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSHTerminalShell);
                this.columnSSHForwardingEnabled = new global::System.Data.DataColumn("SSHForwardingEnabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSHForwardingEnabled);
                this.columnJSSEnabled = new global::System.Data.DataColumn("JSSEnabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnJSSEnabled);
                this.columnSharingEnabled = new global::System.Data.DataColumn("SharingEnabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSharingEnabled);
                this.columnSSHPublicKeyDSA = new global::System.Data.DataColumn("SSHPublicKeyDSA", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSHPublicKeyDSA);
                this.columnSSHPublicKeyRSA = new global::System.Data.DataColumn("SSHPublicKeyRSA", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSHPublicKeyRSA);
                this.columnSSHAuthTypes = new global::System.Data.DataColumn("SSHAuthTypes", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSHAuthTypes);
                this.columnQuotaStorage = new global::System.Data.DataColumn("QuotaStorage", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnQuotaStorage);
                this.columnQuotaSpeedUpload = new global::System.Data.DataColumn("QuotaSpeedUpload", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnQuotaSpeedUpload);
                this.columnQuotaSpeedDownload = new global::System.Data.DataColumn("QuotaSpeedDownload", typeof(long), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnQuotaSpeedDownload);
                this.columnPermissions = new global::System.Data.DataColumn("Permissions", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPermissions);
                this.columnCreatedTime = new global::System.Data.DataColumn("CreatedTime", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreatedTime);
                this.columnModifiedTime = new global::System.Data.DataColumn("ModifiedTime", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnModifiedTime);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnUserID}, true));
                this.columnUserID.AllowDBNull = false;
                this.columnAuthorizationTypeID.MaxLength = 40;
                this.columnEnabled.AllowDBNull = false;
                this.columnEnabled.DefaultValue = ((bool)(true));
                this.columnSystem.AllowDBNull = false;
                this.columnSystem.DefaultValue = ((bool)(false));
                this.columnFTPEnabled.AllowDBNull = false;
                this.columnFTPEnabled.DefaultValue = ((bool)(true));
                this.columnFTPSEnabled.AllowDBNull = false;
                this.columnFTPSEnabled.DefaultValue = ((bool)(true));
                this.columnHTTPEnabled.AllowDBNull = false;
                this.columnHTTPEnabled.DefaultValue = ((bool)(true));
                this.columnHTTPSEnabled.AllowDBNull = false;
                this.columnHTTPSEnabled.DefaultValue = ((bool)(true));
                this.columnSFTPEnabled.AllowDBNull = false;
                this.columnSFTPEnabled.DefaultValue = ((bool)(true));
                this.columnSCPEnabled.AllowDBNull = false;
                this.columnSCPEnabled.DefaultValue = ((bool)(true));
                this.columnSSHTerminalEnabled.AllowDBNull = false;
                this.columnSSHTerminalEnabled.DefaultValue = ((bool)(true));
                this.columnSSHForwardingEnabled.AllowDBNull = false;
                this.columnSSHForwardingEnabled.DefaultValue = ((bool)(false));
                this.columnJSSEnabled.AllowDBNull = false;
                this.columnJSSEnabled.DefaultValue = ((bool)(false));
                this.columnSharingEnabled.AllowDBNull = false;
                this.columnSharingEnabled.DefaultValue = ((bool)(false));
                this.columnUserID.Unique = true;
            }
            public UserRow NewUserRow() {
                return ((UserRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new UserRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(UserRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.UserRowChanging != null)) {
                    this.UserRowChanging(this, new UserRowChangeEvent(((UserRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.UserRowChanged != null)) {
                    this.UserRowChanged(this, new UserRowChangeEvent(((UserRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.UserRowDeleting != null)) {
                    this.UserRowDeleting(this, new UserRowChangeEvent(((UserRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.UserRowDeleted != null)) {
                    this.UserRowDeleted(this, new UserRowChangeEvent(((UserRow)(e.Row)), e.Action));
                }
            }
            public void RemoveUserRow(UserRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class UserRow : global::System.Data.DataRow {
            private UserDataTable userTable;
            internal UserRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.userTable = ((UserDataTable)(this.Table));
            }
            public System.Guid UserID {
                get {
                    try {
                        return ((System.Guid)(this[this.userTable.UserIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'UserID\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.UserIDColumn] = value;
                }
            }
            public string UserName {
                get {
                    try {
                        return ((string)(this[this.userTable.UserNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'UserName\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.UserNameColumn] = value;
                }
            }
            public string FullName {
                get {
                    try {
                        return ((string)(this[this.userTable.FullNameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'FullName\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.FullNameColumn] = value;
                }
            }
            public string Email {
                get {
                    try {
                        return ((string)(this[this.userTable.EmailColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Email\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.EmailColumn] = value;
                }
            }
            public string Description {
                get {
                    try {
                        return ((string)(this[this.userTable.DescriptionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Description\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.DescriptionColumn] = value;
                }
            }
            public string AuthenticationTypeID {
                get {
                    try {
                        return ((string)(this[this.userTable.AuthenticationTypeIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AuthenticationTypeID\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.AuthenticationTypeIDColumn] = value;
                }
            }
            public string AuthorizationTypeID {
                get {
                    try {
                        return ((string)(this[this.userTable.AuthorizationTypeIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AuthorizationTypeID\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.AuthorizationTypeIDColumn] = value;
                }
            }
            public string LanguageID {
                get {
                    try {
                        return ((string)(this[this.userTable.LanguageIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LanguageID\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.LanguageIDColumn] = value;
                }
            }
            public bool Enabled {
                get {
                    try {
                        return ((bool)(this[this.userTable.EnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Enabled\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.EnabledColumn] = value;
                }
            }
            public bool System {
                get {
                    try {
                        return ((bool)(this[this.userTable.SystemColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'System\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.SystemColumn] = value;
                }
            }
            public System.DateTime ExpiryDate {
                get {
                    try {
                        return ((System.DateTime)(this[this.userTable.ExpiryDateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ExpiryDate\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.ExpiryDateColumn] = value;
                }
            }
            public string PasswordHash {
                get {
                    try {
                        return ((string)(this[this.userTable.PasswordHashColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PasswordHash\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.PasswordHashColumn] = value;
                }
            }
            public byte[] PasswordEncrypted {
                get {
                    try {
                        return ((byte[])(this[this.userTable.PasswordEncryptedColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PasswordEncrypted\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.PasswordEncryptedColumn] = value;
                }
            }
            public bool FTPEnabled {
                get {
                    try {
                        return ((bool)(this[this.userTable.FTPEnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'FTPEnabled\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.FTPEnabledColumn] = value;
                }
            }
            public bool FTPSEnabled {
                get {
                    try {
                        return ((bool)(this[this.userTable.FTPSEnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'FTPSEnabled\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.FTPSEnabledColumn] = value;
                }
            }
            public bool HTTPEnabled {
                get {
                    try {
                        return ((bool)(this[this.userTable.HTTPEnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'HTTPEnabled\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.HTTPEnabledColumn] = value;
                }
            }
            public bool HTTPSEnabled {
                get {
                    try {
                        return ((bool)(this[this.userTable.HTTPSEnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'HTTPSEnabled\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.HTTPSEnabledColumn] = value;
                }
            }
            public bool SFTPEnabled {
                get {
                    try {
                        return ((bool)(this[this.userTable.SFTPEnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SFTPEnabled\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.SFTPEnabledColumn] = value;
                }
            }
            public bool SCPEnabled {
                get {
                    try {
                        return ((bool)(this[this.userTable.SCPEnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SCPEnabled\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.SCPEnabledColumn] = value;
                }
            }
            public bool SSHTerminalEnabled {
                get {
                    try {
                        return ((bool)(this[this.userTable.SSHTerminalEnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SSHTerminalEnabled\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.SSHTerminalEnabledColumn] = value;
                }
            }
            public string SSHTerminalShell {
                get {
                    try {
                        return ((string)(this[this.userTable.SSHTerminalShellColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SSHTerminalShell\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.SSHTerminalShellColumn] = value;
                }
            }
            public bool SSHForwardingEnabled {
                get {
                    try {
                        return ((bool)(this[this.userTable.SSHForwardingEnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SSHForwardingEnabled\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.SSHForwardingEnabledColumn] = value;
                }
            }
            public bool JSSEnabled {
                get {
                    try {
                        return ((bool)(this[this.userTable.JSSEnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'JSSEnabled\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.JSSEnabledColumn] = value;
                }
            }
            public bool SharingEnabled {
                get {
                    try {
                        return ((bool)(this[this.userTable.SharingEnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SharingEnabled\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.SharingEnabledColumn] = value;
                }
            }
            public string SSHPublicKeyDSA {
                get {
                    try {
                        return ((string)(this[this.userTable.SSHPublicKeyDSAColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SSHPublicKeyDSA\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.SSHPublicKeyDSAColumn] = value;
                }
            }
            public string SSHPublicKeyRSA {
                get {
                    try {
                        return ((string)(this[this.userTable.SSHPublicKeyRSAColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SSHPublicKeyRSA\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.SSHPublicKeyRSAColumn] = value;
                }
            }
            public int SSHAuthTypes {
                get {
                    try {
                        return ((int)(this[this.userTable.SSHAuthTypesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SSHAuthTypes\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.SSHAuthTypesColumn] = value;
                }
            }
            public long QuotaStorage {
                get {
                    try {
                        return ((long)(this[this.userTable.QuotaStorageColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'QuotaStorage\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.QuotaStorageColumn] = value;
                }
            }
            public long QuotaSpeedUpload {
                get {
                    try {
                        return ((long)(this[this.userTable.QuotaSpeedUploadColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'QuotaSpeedUpload\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.QuotaSpeedUploadColumn] = value;
                }
            }
            public long QuotaSpeedDownload {
                get {
                    try {
                        return ((long)(this[this.userTable.QuotaSpeedDownloadColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'QuotaSpeedDownload\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.QuotaSpeedDownloadColumn] = value;
                }
            }
            public string Permissions {
                get {
                    try {
                        return ((string)(this[this.userTable.PermissionsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Permissions\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.PermissionsColumn] = value;
                }
            }
            public System.DateTime CreatedTime {
                get {
                    try {
                        return ((System.DateTime)(this[this.userTable.CreatedTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CreatedTime\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.CreatedTimeColumn] = value;
                }
            }
            public System.DateTime ModifiedTime {
                get {
                    try {
                        return ((System.DateTime)(this[this.userTable.ModifiedTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ModifiedTime\' in table \'User\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userTable.ModifiedTimeColumn] = value;
                }
            }
            public AuthorizationTypeRow AuthorizationTypeRow {
                get {
                    return ((AuthorizationTypeRow)(this.GetParentRow(this.Table.ParentRelations["AuthorizationType_User"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["AuthorizationType_User"]);
                }
            }
            public AuthenticationTypeRow AuthenticationTypeRow {
                get {
                    return ((AuthenticationTypeRow)(this.GetParentRow(this.Table.ParentRelations["UserType_User"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["UserType_User"]);
                }
            }
            public LanguageRow LanguageRow {
                get {
                    return ((LanguageRow)(this.GetParentRow(this.Table.ParentRelations["Language_User"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["Language_User"]);
                }
            }
            public bool IsUserNameNull() {
                return this.IsNull(this.userTable.UserNameColumn);
            }
            public void SetUserNameNull() {
                this[this.userTable.UserNameColumn] = global::System.Convert.DBNull;
            }
            public bool IsFullNameNull() {
                return this.IsNull(this.userTable.FullNameColumn);
            }
            public void SetFullNameNull() {
                this[this.userTable.FullNameColumn] = global::System.Convert.DBNull;
            }
            public bool IsEmailNull() {
                return this.IsNull(this.userTable.EmailColumn);
            }
            public void SetEmailNull() {
                this[this.userTable.EmailColumn] = global::System.Convert.DBNull;
            }
            public bool IsDescriptionNull() {
                return this.IsNull(this.userTable.DescriptionColumn);
            }
            public void SetDescriptionNull() {
                this[this.userTable.DescriptionColumn] = global::System.Convert.DBNull;
            }
            public bool IsAuthenticationTypeIDNull() {
                return this.IsNull(this.userTable.AuthenticationTypeIDColumn);
            }
            public void SetAuthenticationTypeIDNull() {
                this[this.userTable.AuthenticationTypeIDColumn] = global::System.Convert.DBNull;
            }
            public bool IsAuthorizationTypeIDNull() {
                return this.IsNull(this.userTable.AuthorizationTypeIDColumn);
            }
            public void SetAuthorizationTypeIDNull() {
                this[this.userTable.AuthorizationTypeIDColumn] = global::System.Convert.DBNull;
            }
            public bool IsLanguageIDNull() {
                return this.IsNull(this.userTable.LanguageIDColumn);
            }
            public void SetLanguageIDNull() {
                this[this.userTable.LanguageIDColumn] = global::System.Convert.DBNull;
            }
            public bool IsExpiryDateNull() {
                return this.IsNull(this.userTable.ExpiryDateColumn);
            }
            public void SetExpiryDateNull() {
                this[this.userTable.ExpiryDateColumn] = global::System.Convert.DBNull;
            }
            public bool IsPasswordHashNull() {
                return this.IsNull(this.userTable.PasswordHashColumn);
            }
            public void SetPasswordHashNull() {
                this[this.userTable.PasswordHashColumn] = global::System.Convert.DBNull;
            }
            public bool IsPasswordEncryptedNull() {
                return this.IsNull(this.userTable.PasswordEncryptedColumn);
            }
            public void SetPasswordEncryptedNull() {
                this[this.userTable.PasswordEncryptedColumn] = global::System.Convert.DBNull;
            }
            public bool IsSSHTerminalShellNull() {
                return this.IsNull(this.userTable.SSHTerminalShellColumn);
            }
            public void SetSSHTerminalShellNull() {
                this[this.userTable.SSHTerminalShellColumn] = global::System.Convert.DBNull;
            }
            public bool IsSSHPublicKeyDSANull() {
                return this.IsNull(this.userTable.SSHPublicKeyDSAColumn);
            }
            public void SetSSHPublicKeyDSANull() {
                this[this.userTable.SSHPublicKeyDSAColumn] = global::System.Convert.DBNull;
            }
            public bool IsSSHPublicKeyRSANull() {
                return this.IsNull(this.userTable.SSHPublicKeyRSAColumn);
            }
            public void SetSSHPublicKeyRSANull() {
                this[this.userTable.SSHPublicKeyRSAColumn] = global::System.Convert.DBNull;
            }
            public bool IsSSHAuthTypesNull() {
                return this.IsNull(this.userTable.SSHAuthTypesColumn);
            }
            public void SetSSHAuthTypesNull() {
                this[this.userTable.SSHAuthTypesColumn] = global::System.Convert.DBNull;
            }
            public bool IsQuotaStorageNull() {
                return this.IsNull(this.userTable.QuotaStorageColumn);
            }
            public void SetQuotaStorageNull() {
                this[this.userTable.QuotaStorageColumn] = global::System.Convert.DBNull;
            }
            public bool IsQuotaSpeedUploadNull() {
                return this.IsNull(this.userTable.QuotaSpeedUploadColumn);
            }
            public void SetQuotaSpeedUploadNull() {
                this[this.userTable.QuotaSpeedUploadColumn] = global::System.Convert.DBNull;
            }
            public bool IsQuotaSpeedDownloadNull() {
                return this.IsNull(this.userTable.QuotaSpeedDownloadColumn);
            }
            public void SetQuotaSpeedDownloadNull() {
                this[this.userTable.QuotaSpeedDownloadColumn] = global::System.Convert.DBNull;
            }
            public bool IsPermissionsNull() {
                return this.IsNull(this.userTable.PermissionsColumn);
            }
            public void SetPermissionsNull() {
                this[this.userTable.PermissionsColumn] = global::System.Convert.DBNull;
            }
            public bool IsCreatedTimeNull() {
                return this.IsNull(this.userTable.CreatedTimeColumn);
            }
            public void SetCreatedTimeNull() {
                this[this.userTable.CreatedTimeColumn] = global::System.Convert.DBNull;
            }
            public bool IsModifiedTimeNull() {
                return this.IsNull(this.userTable.ModifiedTimeColumn);
            }
            public void SetModifiedTimeNull() {
                this[this.userTable.ModifiedTimeColumn] = global::System.Convert.DBNull;
            }
            public MembershipRow[] GetMembershipRows() {
                if ((this.Table.ChildRelations["FK_User_Membership"] == null)) {
                    return new MembershipRow[0];
                }
                else {
                    return ((MembershipRow[])(base.GetChildRows(this.Table.ChildRelations["FK_User_Membership"])));
                }
            }
            public SiteUserRow[] GetSiteUserRows() {
                if ((this.Table.ChildRelations["FK_User_SiteUser"] == null)) {
                    return new SiteUserRow[0];
                }
                else {
                    return ((SiteUserRow[])(base.GetChildRows(this.Table.ChildRelations["FK_User_SiteUser"])));
                }
            }
            public SiteRow[] GetSiteRows() {
                if ((this.Table.ChildRelations["FK_User_Site"] == null)) {
                    return new SiteRow[0];
                }
                else {
                    return ((SiteRow[])(base.GetChildRows(this.Table.ChildRelations["FK_User_Site"])));
                }
            }
            public NodeRow[] GetNodeRows() {
                if ((this.Table.ChildRelations["Node_User"] == null)) {
                    return new NodeRow[0];
                }
                else {
                    return ((NodeRow[])(base.GetChildRows(this.Table.ChildRelations["Node_User"])));
                }
            }
            public UserPlugInPermissionRow[] GetUserPlugInPermissionRows() {
                if ((this.Table.ChildRelations["FK_User_UserPlugInPermission"] == null)) {
                    return new UserPlugInPermissionRow[0];
                }
                else {
                    return ((UserPlugInPermissionRow[])(base.GetChildRows(this.Table.ChildRelations["FK_User_UserPlugInPermission"])));
                }
            }
        }

        public partial class UserRowChangeEvent : global::System.EventArgs {
            private UserRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            public UserRowChangeEvent(UserRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            public UserRow Row {
                get {
                    return this.eventRow;
                }
            }
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }

        public delegate void NodeTypeRowChangeEventHandler(object sender, NodeTypeRowChangeEvent e);

        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class NodeTypeDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            private global::System.Data.DataColumn columnNodeTypeID;
            private global::System.Data.DataColumn columnPlugInID;
            private global::System.Data.DataColumn columnName;
            private global::System.Data.DataColumn columnDescription;
            private global::System.Data.DataColumn columnCanHaveChildren;
            public event NodeTypeRowChangeEventHandler NodeTypeRowChanging;
            public event NodeTypeRowChangeEventHandler NodeTypeRowChanged;
            public event NodeTypeRowChangeEventHandler NodeTypeRowDeleting;
            public event NodeTypeRowChangeEventHandler NodeTypeRowDeleted;
            public NodeTypeDataTable() {
                this.TableName = "NodeType";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal NodeTypeDataTable(global::System.Data.DataTable table) {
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
            protected NodeTypeDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            public global::System.Data.DataColumn NodeTypeIDColumn {
                get {
                    return this.columnNodeTypeID;
                }
            }
            public global::System.Data.DataColumn PlugInIDColumn {
                get {
                    return this.columnPlugInID;
                }
            }
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }
            public global::System.Data.DataColumn DescriptionColumn {
                get {
                    return this.columnDescription;
                }
            }
            public global::System.Data.DataColumn CanHaveChildrenColumn {
                get {
                    return this.columnCanHaveChildren;
                }
            }
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            public NodeTypeRow this[int index] {
                get {
                    return ((NodeTypeRow)(this.Rows[index]));
                }
            }
            public void AddNodeTypeRow(NodeTypeRow row) {
                this.Rows.Add(row);
            }
            public NodeTypeRow AddNodeTypeRow(System.Guid NodeTypeID, PlugInRow parentPlugInRowByFK_PlugIn_NodeType, string Name, string Description) {
                NodeTypeRow rowNodeTypeRow = ((NodeTypeRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {NodeTypeID, null, Name, Description};
                if ((parentPlugInRowByFK_PlugIn_NodeType != null)) {
                    columnValuesArray[1] = parentPlugInRowByFK_PlugIn_NodeType[0];
                }
                rowNodeTypeRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowNodeTypeRow);
                return rowNodeTypeRow;
            }
            public NodeTypeRow FindByNodeTypeID(System.Guid NodeTypeID) {
                return ((NodeTypeRow)(this.Rows.Find(new object[] {NodeTypeID})));
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                NodeTypeDataTable cln = ((NodeTypeDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new NodeTypeDataTable();
            }
            internal void InitVars() {
                this.columnNodeTypeID = base.Columns["NodeTypeID"];
                this.columnPlugInID = base.Columns["PlugInID"];
                this.columnName = base.Columns["Name"];
                this.columnDescription = base.Columns["Description"];
                this.columnCanHaveChildren = base.Columns["CanHaveChildren"];
            }
            private void InitClass() {
                this.columnNodeTypeID = new global::System.Data.DataColumn("NodeTypeID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNodeTypeID);
                this.columnPlugInID = new global::System.Data.DataColumn("PlugInID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPlugInID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnDescription = new global::System.Data.DataColumn("Description", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDescription);
                this.columnCanHaveChildren = new global::System.Data.DataColumn("CanHaveChildren", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCanHaveChildren);
                this.columnCanHaveChildren.AllowDBNull = false;
                this.columnCanHaveChildren.DefaultValue = ((bool)(true));
                // Whether the manager offers the type for new folders (its file-system screen
                // lists the visible types).
                global::System.Data.DataColumn columnVisible = new global::System.Data.DataColumn("Visible", typeof(bool), null, global::System.Data.MappingType.Element);
                columnVisible.AllowDBNull = false;
                columnVisible.DefaultValue = ((bool)(true));
                base.Columns.Add(columnVisible);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnNodeTypeID}, true));
                this.columnNodeTypeID.AllowDBNull = false;
                this.columnNodeTypeID.Unique = true;
            }
            public NodeTypeRow NewNodeTypeRow() {
                return ((NodeTypeRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new NodeTypeRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(NodeTypeRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.NodeTypeRowChanging != null)) {
                    this.NodeTypeRowChanging(this, new NodeTypeRowChangeEvent(((NodeTypeRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.NodeTypeRowChanged != null)) {
                    this.NodeTypeRowChanged(this, new NodeTypeRowChangeEvent(((NodeTypeRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.NodeTypeRowDeleting != null)) {
                    this.NodeTypeRowDeleting(this, new NodeTypeRowChangeEvent(((NodeTypeRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.NodeTypeRowDeleted != null)) {
                    this.NodeTypeRowDeleted(this, new NodeTypeRowChangeEvent(((NodeTypeRow)(e.Row)), e.Action));
                }
            }
            public void RemoveNodeTypeRow(NodeTypeRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class NodeTypeRow : global::System.Data.DataRow {
            private NodeTypeDataTable nodeTypeTable;
            internal NodeTypeRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.nodeTypeTable = ((NodeTypeDataTable)(this.Table));
            }
            public System.Guid NodeTypeID {
                get {
                    try {
                        return ((System.Guid)(this[this.nodeTypeTable.NodeTypeIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'NodeTypeID\' in table \'NodeType\' is DBNull.", e);
                    }
                }
                set {
                    this[this.nodeTypeTable.NodeTypeIDColumn] = value;
                }
            }
            public System.Guid PlugInID {
                get {
                    try {
                        return ((System.Guid)(this[this.nodeTypeTable.PlugInIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PlugInID\' in table \'NodeType\' is DBNull.", e);
                    }
                }
                set {
                    this[this.nodeTypeTable.PlugInIDColumn] = value;
                }
            }
            public string Name {
                get {
                    try {
                        return ((string)(this[this.nodeTypeTable.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'NodeType\' is DBNull.", e);
                    }
                }
                set {
                    this[this.nodeTypeTable.NameColumn] = value;
                }
            }
            public string Description {
                get {
                    try {
                        return ((string)(this[this.nodeTypeTable.DescriptionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Description\' in table \'NodeType\' is DBNull.", e);
                    }
                }
                set {
                    this[this.nodeTypeTable.DescriptionColumn] = value;
                }
            }
            public bool CanHaveChildren {
                get {
                    return ((bool)(this[this.nodeTypeTable.CanHaveChildrenColumn]));
                }
                set {
                    this[this.nodeTypeTable.CanHaveChildrenColumn] = value;
                }
            }
            public PlugInRow PlugInRow {
                get {
                    return ((PlugInRow)(this.GetParentRow(this.Table.ParentRelations["FK_PlugIn_NodeType"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["FK_PlugIn_NodeType"]);
                }
            }
            public bool IsPlugInIDNull() {
                return this.IsNull(this.nodeTypeTable.PlugInIDColumn);
            }
            public void SetPlugInIDNull() {
                this[this.nodeTypeTable.PlugInIDColumn] = global::System.Convert.DBNull;
            }
            public bool IsNameNull() {
                return this.IsNull(this.nodeTypeTable.NameColumn);
            }
            public void SetNameNull() {
                this[this.nodeTypeTable.NameColumn] = global::System.Convert.DBNull;
            }
            public bool IsDescriptionNull() {
                return this.IsNull(this.nodeTypeTable.DescriptionColumn);
            }
            public void SetDescriptionNull() {
                this[this.nodeTypeTable.DescriptionColumn] = global::System.Convert.DBNull;
            }
            public NodeRow[] GetNodeRows() {
                if ((this.Table.ChildRelations["NodeType_Node"] == null)) {
                    return new NodeRow[0];
                }
                else {
                    return ((NodeRow[])(base.GetChildRows(this.Table.ChildRelations["NodeType_Node"])));
                }
            }
        }

        public partial class NodeTypeRowChangeEvent : global::System.EventArgs {
            private NodeTypeRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            public NodeTypeRowChangeEvent(NodeTypeRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            public NodeTypeRow Row {
                get {
                    return this.eventRow;
                }
            }
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }

        public delegate void AuthenticationTypeRowChangeEventHandler(object sender, AuthenticationTypeRowChangeEvent e);

        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class AuthenticationTypeDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            private global::System.Data.DataColumn columnAuthenticationTypeID;
            private global::System.Data.DataColumn columnName;
            private global::System.Data.DataColumn columnCreatedTime;
            private global::System.Data.DataColumn columnModifiedTime;
            private global::System.Data.DataColumn columnIsDefault;
            public event AuthenticationTypeRowChangeEventHandler AuthenticationTypeRowChanging;
            public event AuthenticationTypeRowChangeEventHandler AuthenticationTypeRowChanged;
            public event AuthenticationTypeRowChangeEventHandler AuthenticationTypeRowDeleting;
            public event AuthenticationTypeRowChangeEventHandler AuthenticationTypeRowDeleted;
            public AuthenticationTypeDataTable() {
                this.TableName = "AuthenticationType";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal AuthenticationTypeDataTable(global::System.Data.DataTable table) {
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
            protected AuthenticationTypeDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            public global::System.Data.DataColumn AuthenticationTypeIDColumn {
                get {
                    return this.columnAuthenticationTypeID;
                }
            }
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }
            public global::System.Data.DataColumn CreatedTimeColumn {
                get {
                    return this.columnCreatedTime;
                }
            }
            public global::System.Data.DataColumn ModifiedTimeColumn {
                get {
                    return this.columnModifiedTime;
                }
            }
            public global::System.Data.DataColumn IsDefaultColumn {
                get {
                    return this.columnIsDefault;
                }
            }
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            public AuthenticationTypeRow this[int index] {
                get {
                    return ((AuthenticationTypeRow)(this.Rows[index]));
                }
            }
            public void AddAuthenticationTypeRow(AuthenticationTypeRow row) {
                this.Rows.Add(row);
            }
            public AuthenticationTypeRow AddAuthenticationTypeRow(string AuthenticationTypeID, string Name, System.DateTime CreatedTime, System.DateTime ModifiedTime, bool IsDefault) {
                AuthenticationTypeRow rowAuthenticationTypeRow = ((AuthenticationTypeRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {AuthenticationTypeID, Name, CreatedTime, ModifiedTime, IsDefault};
                rowAuthenticationTypeRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowAuthenticationTypeRow);
                return rowAuthenticationTypeRow;
            }
            public AuthenticationTypeRow FindByAuthenticationTypeID(string AuthenticationTypeID) {
                return ((AuthenticationTypeRow)(this.Rows.Find(new object[] {AuthenticationTypeID})));
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                AuthenticationTypeDataTable cln = ((AuthenticationTypeDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new AuthenticationTypeDataTable();
            }
            internal void InitVars() {
                this.columnAuthenticationTypeID = base.Columns["AuthenticationTypeID"];
                this.columnName = base.Columns["Name"];
                this.columnCreatedTime = base.Columns["CreatedTime"];
                this.columnModifiedTime = base.Columns["ModifiedTime"];
                this.columnIsDefault = base.Columns["IsDefault"];
            }
            private void InitClass() {
                this.columnAuthenticationTypeID = new global::System.Data.DataColumn("AuthenticationTypeID", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAuthenticationTypeID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnCreatedTime = new global::System.Data.DataColumn("CreatedTime", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreatedTime);
                this.columnModifiedTime = new global::System.Data.DataColumn("ModifiedTime", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnModifiedTime);
                this.columnIsDefault = new global::System.Data.DataColumn("IsDefault", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsDefault);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnAuthenticationTypeID}, true));
                this.columnAuthenticationTypeID.AllowDBNull = false;
                this.columnAuthenticationTypeID.Unique = true;
            }
            public AuthenticationTypeRow NewAuthenticationTypeRow() {
                return ((AuthenticationTypeRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new AuthenticationTypeRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(AuthenticationTypeRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.AuthenticationTypeRowChanging != null)) {
                    this.AuthenticationTypeRowChanging(this, new AuthenticationTypeRowChangeEvent(((AuthenticationTypeRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.AuthenticationTypeRowChanged != null)) {
                    this.AuthenticationTypeRowChanged(this, new AuthenticationTypeRowChangeEvent(((AuthenticationTypeRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.AuthenticationTypeRowDeleting != null)) {
                    this.AuthenticationTypeRowDeleting(this, new AuthenticationTypeRowChangeEvent(((AuthenticationTypeRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.AuthenticationTypeRowDeleted != null)) {
                    this.AuthenticationTypeRowDeleted(this, new AuthenticationTypeRowChangeEvent(((AuthenticationTypeRow)(e.Row)), e.Action));
                }
            }
            public void RemoveAuthenticationTypeRow(AuthenticationTypeRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class AuthenticationTypeRow : global::System.Data.DataRow {
            private AuthenticationTypeDataTable authenticationTypeTable;
            internal AuthenticationTypeRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.authenticationTypeTable = ((AuthenticationTypeDataTable)(this.Table));
            }
            public string AuthenticationTypeID {
                get {
                    try {
                        return ((string)(this[this.authenticationTypeTable.AuthenticationTypeIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AuthenticationTypeID\' in table \'AuthenticationType\' is DBNull.", e);
                    }
                }
                set {
                    this[this.authenticationTypeTable.AuthenticationTypeIDColumn] = value;
                }
            }
            public string Name {
                get {
                    try {
                        return ((string)(this[this.authenticationTypeTable.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'AuthenticationType\' is DBNull.", e);
                    }
                }
                set {
                    this[this.authenticationTypeTable.NameColumn] = value;
                }
            }
            public System.DateTime CreatedTime {
                get {
                    try {
                        return ((System.DateTime)(this[this.authenticationTypeTable.CreatedTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CreatedTime\' in table \'AuthenticationType\' is DBNull.", e);
                    }
                }
                set {
                    this[this.authenticationTypeTable.CreatedTimeColumn] = value;
                }
            }
            public System.DateTime ModifiedTime {
                get {
                    try {
                        return ((System.DateTime)(this[this.authenticationTypeTable.ModifiedTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ModifiedTime\' in table \'AuthenticationType\' is DBNull.", e);
                    }
                }
                set {
                    this[this.authenticationTypeTable.ModifiedTimeColumn] = value;
                }
            }
            public bool IsDefault {
                get {
                    try {
                        return ((bool)(this[this.authenticationTypeTable.IsDefaultColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'IsDefault\' in table \'AuthenticationType\' is DBNull.", e);
                    }
                }
                set {
                    this[this.authenticationTypeTable.IsDefaultColumn] = value;
                }
            }
            public bool IsNameNull() {
                return this.IsNull(this.authenticationTypeTable.NameColumn);
            }
            public void SetNameNull() {
                this[this.authenticationTypeTable.NameColumn] = global::System.Convert.DBNull;
            }
            public bool IsCreatedTimeNull() {
                return this.IsNull(this.authenticationTypeTable.CreatedTimeColumn);
            }
            public void SetCreatedTimeNull() {
                this[this.authenticationTypeTable.CreatedTimeColumn] = global::System.Convert.DBNull;
            }
            public bool IsModifiedTimeNull() {
                return this.IsNull(this.authenticationTypeTable.ModifiedTimeColumn);
            }
            public void SetModifiedTimeNull() {
                this[this.authenticationTypeTable.ModifiedTimeColumn] = global::System.Convert.DBNull;
            }
            public bool IsIsDefaultNull() {
                return this.IsNull(this.authenticationTypeTable.IsDefaultColumn);
            }
            public void SetIsDefaultNull() {
                this[this.authenticationTypeTable.IsDefaultColumn] = global::System.Convert.DBNull;
            }
            public UserRow[] GetUserRows() {
                if ((this.Table.ChildRelations["UserType_User"] == null)) {
                    return new UserRow[0];
                }
                else {
                    return ((UserRow[])(base.GetChildRows(this.Table.ChildRelations["UserType_User"])));
                }
            }
        }

        public partial class AuthenticationTypeRowChangeEvent : global::System.EventArgs {
            private AuthenticationTypeRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            public AuthenticationTypeRowChangeEvent(AuthenticationTypeRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            public AuthenticationTypeRow Row {
                get {
                    return this.eventRow;
                }
            }
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }

        public delegate void AuthorizationTypeRowChangeEventHandler(object sender, AuthorizationTypeRowChangeEvent e);

        public partial class AuthorizationTypeDataTable {
            private global::System.Data.DataColumn columnAuthorizationTypeID;
            private global::System.Data.DataColumn columnName;
            private global::System.Data.DataColumn columnCreatedTime;
            private global::System.Data.DataColumn columnModifiedTime;
            private global::System.Data.DataColumn columnIsDefault;
            private AuthorizationTypeRowChangeEventHandler authorizationTypeRowChanging;
            public event AuthorizationTypeRowChangeEventHandler AuthorizationTypeRowChanging {
                add { this.authorizationTypeRowChanging += value; }
                remove { this.authorizationTypeRowChanging -= value; }
            }
            private AuthorizationTypeRowChangeEventHandler authorizationTypeRowChanged;
            public event AuthorizationTypeRowChangeEventHandler AuthorizationTypeRowChanged {
                add { this.authorizationTypeRowChanged += value; }
                remove { this.authorizationTypeRowChanged -= value; }
            }
            private AuthorizationTypeRowChangeEventHandler authorizationTypeRowDeleting;
            public event AuthorizationTypeRowChangeEventHandler AuthorizationTypeRowDeleting {
                add { this.authorizationTypeRowDeleting += value; }
                remove { this.authorizationTypeRowDeleting -= value; }
            }
            private AuthorizationTypeRowChangeEventHandler authorizationTypeRowDeleted;
            public event AuthorizationTypeRowChangeEventHandler AuthorizationTypeRowDeleted {
                add { this.authorizationTypeRowDeleted += value; }
                remove { this.authorizationTypeRowDeleted -= value; }
            }
            public AuthorizationTypeDataTable() {
                this.TableName = "AuthorizationType";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal AuthorizationTypeDataTable(global::System.Data.DataTable table) {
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
            protected AuthorizationTypeDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            public global::System.Data.DataColumn AuthorizationTypeIDColumn {
                get {
                    return this.columnAuthorizationTypeID;
                }
            }
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }
            public global::System.Data.DataColumn CreatedTimeColumn {
                get {
                    return this.columnCreatedTime;
                }
            }
            public global::System.Data.DataColumn ModifiedTimeColumn {
                get {
                    return this.columnModifiedTime;
                }
            }
            public global::System.Data.DataColumn IsDefaultColumn {
                get {
                    return this.columnIsDefault;
                }
            }
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            public AuthorizationTypeRow this[int index] {
                get {
                    return ((AuthorizationTypeRow)(this.Rows[index]));
                }
            }
            public void AddAuthorizationTypeRow(AuthorizationTypeRow row) {
                this.Rows.Add(row);
            }
            public AuthorizationTypeRow AddAuthorizationTypeRow(string AuthorizationTypeID, string Name, System.DateTime CreatedTime, System.DateTime ModifiedTime, bool IsDefault) {
                AuthorizationTypeRow rowAuthorizationTypeRow = ((AuthorizationTypeRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {AuthorizationTypeID, Name, CreatedTime, ModifiedTime, IsDefault};
                rowAuthorizationTypeRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowAuthorizationTypeRow);
                return rowAuthorizationTypeRow;
            }
            public AuthorizationTypeRow FindByAuthorizationTypeID(string AuthorizationTypeID) {
                return ((AuthorizationTypeRow)(this.Rows.Find(new object[] {AuthorizationTypeID})));
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                AuthorizationTypeDataTable cln = ((AuthorizationTypeDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new AuthorizationTypeDataTable();
            }
            internal void InitVars() {
                this.columnAuthorizationTypeID = base.Columns["AuthorizationTypeID"];
                this.columnName = base.Columns["Name"];
                this.columnCreatedTime = base.Columns["CreatedTime"];
                this.columnModifiedTime = base.Columns["ModifiedTime"];
                this.columnIsDefault = base.Columns["IsDefault"];
            }
        }

        public partial class AuthorizationTypeRow {
        }

        public partial class AuthorizationTypeRowChangeEvent {
            private AuthorizationTypeRow eventRow;
        }

        public delegate void ChangeSetRowChangeEventHandler(object sender, ChangeSetRowChangeEvent e);

        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class ChangeSetDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            private global::System.Data.DataColumn columnChangeSetID;
            private global::System.Data.DataColumn columnCreatedTime;
            private global::System.Data.DataColumn columnServerID;
            private global::System.Data.DataColumn columnDescription;
            public event ChangeSetRowChangeEventHandler ChangeSetRowChanging;
            public event ChangeSetRowChangeEventHandler ChangeSetRowChanged;
            public event ChangeSetRowChangeEventHandler ChangeSetRowDeleting;
            public event ChangeSetRowChangeEventHandler ChangeSetRowDeleted;
            public ChangeSetDataTable() {
                this.TableName = "ChangeSet";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal ChangeSetDataTable(global::System.Data.DataTable table) {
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
            protected ChangeSetDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            public global::System.Data.DataColumn ChangeSetIDColumn {
                get {
                    return this.columnChangeSetID;
                }
            }
            public global::System.Data.DataColumn CreatedTimeColumn {
                get {
                    return this.columnCreatedTime;
                }
            }
            public global::System.Data.DataColumn ServerIDColumn {
                get {
                    return this.columnServerID;
                }
            }
            public global::System.Data.DataColumn DescriptionColumn {
                get {
                    return this.columnDescription;
                }
            }
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            public ChangeSetRow this[int index] {
                get {
                    return ((ChangeSetRow)(this.Rows[index]));
                }
            }
            public void AddChangeSetRow(ChangeSetRow row) {
                this.Rows.Add(row);
            }
            public ChangeSetRow AddChangeSetRow(System.Guid ChangeSetID, System.DateTime CreatedTime, System.Guid ServerID, string Description) {
                ChangeSetRow rowChangeSetRow = ((ChangeSetRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {ChangeSetID, CreatedTime, ServerID, Description};
                rowChangeSetRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowChangeSetRow);
                return rowChangeSetRow;
            }
            public ChangeSetRow FindByChangeSetID(System.Guid ChangeSetID) {
                return ((ChangeSetRow)(this.Rows.Find(new object[] {ChangeSetID})));
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                ChangeSetDataTable cln = ((ChangeSetDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new ChangeSetDataTable();
            }
            internal void InitVars() {
                this.columnChangeSetID = base.Columns["ChangeSetID"];
                this.columnCreatedTime = base.Columns["CreatedTime"];
                this.columnServerID = base.Columns["ServerID"];
                this.columnDescription = base.Columns["Description"];
            }
            private void InitClass() {
                this.columnChangeSetID = new global::System.Data.DataColumn("ChangeSetID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnChangeSetID);
                this.columnCreatedTime = new global::System.Data.DataColumn("CreatedTime", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreatedTime);
                this.columnServerID = new global::System.Data.DataColumn("ServerID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnServerID);
                this.columnDescription = new global::System.Data.DataColumn("Description", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnDescription);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnChangeSetID}, true));
                this.columnChangeSetID.AllowDBNull = false;
                this.columnChangeSetID.Unique = true;
            }
            public ChangeSetRow NewChangeSetRow() {
                return ((ChangeSetRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ChangeSetRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(ChangeSetRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.ChangeSetRowChanging != null)) {
                    this.ChangeSetRowChanging(this, new ChangeSetRowChangeEvent(((ChangeSetRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.ChangeSetRowChanged != null)) {
                    this.ChangeSetRowChanged(this, new ChangeSetRowChangeEvent(((ChangeSetRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.ChangeSetRowDeleting != null)) {
                    this.ChangeSetRowDeleting(this, new ChangeSetRowChangeEvent(((ChangeSetRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.ChangeSetRowDeleted != null)) {
                    this.ChangeSetRowDeleted(this, new ChangeSetRowChangeEvent(((ChangeSetRow)(e.Row)), e.Action));
                }
            }
            public void RemoveChangeSetRow(ChangeSetRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class ChangeSetRow : global::System.Data.DataRow {
            private ChangeSetDataTable changeSetTable;
            internal ChangeSetRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.changeSetTable = ((ChangeSetDataTable)(this.Table));
            }
            public System.Guid ChangeSetID {
                get {
                    try {
                        return ((System.Guid)(this[this.changeSetTable.ChangeSetIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ChangeSetID\' in table \'ChangeSet\' is DBNull.", e);
                    }
                }
                set {
                    this[this.changeSetTable.ChangeSetIDColumn] = value;
                }
            }
            public System.DateTime CreatedTime {
                get {
                    try {
                        return ((System.DateTime)(this[this.changeSetTable.CreatedTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CreatedTime\' in table \'ChangeSet\' is DBNull.", e);
                    }
                }
                set {
                    this[this.changeSetTable.CreatedTimeColumn] = value;
                }
            }
            public System.Guid ServerID {
                get {
                    try {
                        return ((System.Guid)(this[this.changeSetTable.ServerIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ServerID\' in table \'ChangeSet\' is DBNull.", e);
                    }
                }
                set {
                    this[this.changeSetTable.ServerIDColumn] = value;
                }
            }
            public string Description {
                get {
                    try {
                        return ((string)(this[this.changeSetTable.DescriptionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Description\' in table \'ChangeSet\' is DBNull.", e);
                    }
                }
                set {
                    this[this.changeSetTable.DescriptionColumn] = value;
                }
            }
            public bool IsCreatedTimeNull() {
                return this.IsNull(this.changeSetTable.CreatedTimeColumn);
            }
            public void SetCreatedTimeNull() {
                this[this.changeSetTable.CreatedTimeColumn] = global::System.Convert.DBNull;
            }
            public bool IsServerIDNull() {
                return this.IsNull(this.changeSetTable.ServerIDColumn);
            }
            public void SetServerIDNull() {
                this[this.changeSetTable.ServerIDColumn] = global::System.Convert.DBNull;
            }
            public bool IsDescriptionNull() {
                return this.IsNull(this.changeSetTable.DescriptionColumn);
            }
            public void SetDescriptionNull() {
                this[this.changeSetTable.DescriptionColumn] = global::System.Convert.DBNull;
            }
            public SiteUserRow[] GetSiteUserRows() {
                if ((this.Table.ChildRelations["ChangeSet_SiteUser"] == null)) {
                    return new SiteUserRow[0];
                }
                else {
                    return ((SiteUserRow[])(base.GetChildRows(this.Table.ChildRelations["ChangeSet_SiteUser"])));
                }
            }
            public MembershipRow[] GetMembershipRows() {
                if ((this.Table.ChildRelations["ChangeSet_Membership"] == null)) {
                    return new MembershipRow[0];
                }
                else {
                    return ((MembershipRow[])(base.GetChildRows(this.Table.ChildRelations["ChangeSet_Membership"])));
                }
            }
        }

        public partial class ChangeSetRowChangeEvent : global::System.EventArgs {
            private ChangeSetRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            public ChangeSetRowChangeEvent(ChangeSetRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            public ChangeSetRow Row {
                get {
                    return this.eventRow;
                }
            }
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }

        public delegate void ServerRowChangeEventHandler(object sender, ServerRowChangeEvent e);

        public partial class ServerDataTable {
            private global::System.Data.DataColumn columnServerID;
            private global::System.Data.DataColumn columnName;
            private global::System.Data.DataColumn columnMachineName;
            private global::System.Data.DataColumn columnCreatedTime;
            private global::System.Data.DataColumn columnModifiedTime;
            private global::System.Data.DataColumn columnActivationKey;
            private global::System.Data.DataColumn columnLogLevel;
            public event ServerRowChangeEventHandler ServerRowChanging;
            public event ServerRowChangeEventHandler ServerRowChanged;
            public event ServerRowChangeEventHandler ServerRowDeleting;
            public event ServerRowChangeEventHandler ServerRowDeleted;
            public ServerDataTable() {
                this.TableName = "Server";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal ServerDataTable(global::System.Data.DataTable table) {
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
            protected ServerDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            public global::System.Data.DataColumn ServerIDColumn {
                get {
                    return this.columnServerID;
                }
            }
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }
            public global::System.Data.DataColumn MachineNameColumn {
                get {
                    return this.columnMachineName;
                }
            }
            public global::System.Data.DataColumn CreatedTimeColumn {
                get {
                    return this.columnCreatedTime;
                }
            }
            public global::System.Data.DataColumn ModifiedTimeColumn {
                get {
                    return this.columnModifiedTime;
                }
            }
            public global::System.Data.DataColumn ActivationKeyColumn {
                get {
                    return this.columnActivationKey;
                }
            }
            public global::System.Data.DataColumn LogLevelColumn {
                get {
                    return this.columnLogLevel;
                }
            }
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            public ServerRow this[int index] {
                get {
                    return ((ServerRow)(this.Rows[index]));
                }
            }
            public void AddServerRow(ServerRow row) {
                this.Rows.Add(row);
            }
            public ServerRow AddServerRow(System.Guid ServerID, string Name, string MachineName, System.DateTime CreatedTime, System.DateTime ModifiedTime, string ActivationKey, string LogLevel) {
                ServerRow rowServerRow = ((ServerRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {ServerID, Name, MachineName, CreatedTime, ModifiedTime, ActivationKey, LogLevel};
                rowServerRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowServerRow);
                return rowServerRow;
            }
            public ServerRow FindByServerID(System.Guid ServerID) {
                return ((ServerRow)(this.Rows.Find(new object[] {ServerID})));
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                ServerDataTable cln = ((ServerDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new ServerDataTable();
            }
            internal void InitVars() {
                this.columnServerID = base.Columns["ServerID"];
                this.columnName = base.Columns["Name"];
                this.columnMachineName = base.Columns["MachineName"];
                this.columnCreatedTime = base.Columns["CreatedTime"];
                this.columnModifiedTime = base.Columns["ModifiedTime"];
                this.columnActivationKey = base.Columns["ActivationKey"];
                this.columnLogLevel = base.Columns["LogLevel"];
            }
            private void InitClass() {
                this.columnServerID = new global::System.Data.DataColumn("ServerID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnServerID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnMachineName = new global::System.Data.DataColumn("MachineName", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMachineName);
                this.columnCreatedTime = new global::System.Data.DataColumn("CreatedTime", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreatedTime);
                this.columnModifiedTime = new global::System.Data.DataColumn("ModifiedTime", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnModifiedTime);
                this.columnActivationKey = new global::System.Data.DataColumn("ActivationKey", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnActivationKey);
                this.columnLogLevel = new global::System.Data.DataColumn("LogLevel", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLogLevel);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnServerID}, true));
                this.columnServerID.AllowDBNull = false;
                this.columnServerID.Unique = true;
            }
            public ServerRow NewServerRow() {
                return ((ServerRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ServerRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(ServerRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.ServerRowChanging != null)) {
                    this.ServerRowChanging(this, new ServerRowChangeEvent(((ServerRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.ServerRowChanged != null)) {
                    this.ServerRowChanged(this, new ServerRowChangeEvent(((ServerRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.ServerRowDeleting != null)) {
                    this.ServerRowDeleting(this, new ServerRowChangeEvent(((ServerRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.ServerRowDeleted != null)) {
                    this.ServerRowDeleted(this, new ServerRowChangeEvent(((ServerRow)(e.Row)), e.Action));
                }
            }
            public void RemoveServerRow(ServerRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class ServerRow {
            public bool IsNameNull() {
                return this.IsNull(this.serverTable.NameColumn);
            }
            public void SetNameNull() {
                this[this.serverTable.NameColumn] = global::System.Convert.DBNull;
            }
            public bool IsCreatedTimeNull() {
                return this.IsNull(this.serverTable.CreatedTimeColumn);
            }
            public void SetCreatedTimeNull() {
                this[this.serverTable.CreatedTimeColumn] = global::System.Convert.DBNull;
            }
            public bool IsModifiedTimeNull() {
                return this.IsNull(this.serverTable.ModifiedTimeColumn);
            }
            public void SetModifiedTimeNull() {
                this[this.serverTable.ModifiedTimeColumn] = global::System.Convert.DBNull;
            }
            public bool IsLogLevelNull() {
                return this.IsNull(this.serverTable.LogLevelColumn);
            }
            public void SetLogLevelNull() {
                this[this.serverTable.LogLevelColumn] = global::System.Convert.DBNull;
            }
        }

        public partial class ServerRowChangeEvent {
            private ServerRow eventRow;
        }

        public delegate void ServerSiteRowChangeEventHandler(object sender, ServerSiteRowChangeEvent e);

        public partial class ServerSiteDataTable {
        }

        public partial class ServerSiteRow {
        }

        public partial class ServerSiteRowChangeEvent {
        }

        public delegate void SiteUserRowChangeEventHandler(object sender, SiteUserRowChangeEvent e);

        public partial class SiteUserDataTable {
            private global::System.Data.DataColumn columnEnabled;
            private global::System.Data.DataColumn columnLastChangeID;
            public global::System.Data.DataColumn EnabledColumn {
                get {
                    return this.columnEnabled;
                }
            }
            public global::System.Data.DataColumn LastChangeIDColumn {
                get {
                    return this.columnLastChangeID;
                }
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                SiteUserDataTable cln = ((SiteUserDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new SiteUserDataTable();
            }
            internal void InitVars() {
                this.columnSiteID = base.Columns["SiteID"];
                this.columnUserID = base.Columns["UserID"];
                this.columnCreatedTime = base.Columns["CreatedTime"];
                this.columnModifiedTime = base.Columns["ModifiedTime"];
                this.columnNodeID = base.Columns["NodeID"];
                this.columnEnabled = base.Columns["Enabled"];
                this.columnLastChangeID = base.Columns["LastChangeID"];
            }
            private void InitClass() {
                this.columnSiteID = new global::System.Data.DataColumn("SiteID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSiteID);
                this.columnUserID = new global::System.Data.DataColumn("UserID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserID);
                this.columnCreatedTime = new global::System.Data.DataColumn("CreatedTime", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreatedTime);
                this.columnModifiedTime = new global::System.Data.DataColumn("ModifiedTime", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnModifiedTime);
                this.columnNodeID = new global::System.Data.DataColumn("NodeID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNodeID);
                this.columnEnabled = new global::System.Data.DataColumn("Enabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEnabled);
                this.columnLastChangeID = new global::System.Data.DataColumn("LastChangeID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLastChangeID);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnSiteID, this.columnUserID}, true));
                this.columnSiteID.AllowDBNull = false;
                this.columnUserID.AllowDBNull = false;
                this.columnEnabled.AllowDBNull = false;
                this.columnEnabled.DefaultValue = ((bool)(true));
            }
            public SiteUserRow NewSiteUserRow() {
                return ((SiteUserRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new SiteUserRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(SiteUserRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.siteUserRowChangingHandler != null)) {
                    this.siteUserRowChangingHandler(this, new SiteUserRowChangeEvent(((SiteUserRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.siteUserRowChangedHandler != null)) {
                    this.siteUserRowChangedHandler(this, new SiteUserRowChangeEvent(((SiteUserRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.siteUserRowDeletingHandler != null)) {
                    this.siteUserRowDeletingHandler(this, new SiteUserRowChangeEvent(((SiteUserRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.siteUserRowDeletedHandler != null)) {
                    this.siteUserRowDeletedHandler(this, new SiteUserRowChangeEvent(((SiteUserRow)(e.Row)), e.Action));
                }
            }
            public void RemoveSiteUserRow(SiteUserRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class SiteUserRow : global::System.Data.DataRow {
            private SiteUserDataTable siteUserTable;
            internal SiteUserRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.siteUserTable = ((SiteUserDataTable)(this.Table));
            }
            public System.Guid SiteID {
                get {
                    try {
                        return ((System.Guid)(this[this.siteUserTable.SiteIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SiteID\' in table \'SiteUser\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteUserTable.SiteIDColumn] = value;
                }
            }
            public System.Guid UserID {
                get {
                    try {
                        return ((System.Guid)(this[this.siteUserTable.UserIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'UserID\' in table \'SiteUser\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteUserTable.UserIDColumn] = value;
                }
            }
            public System.DateTime CreatedTime {
                get {
                    try {
                        return ((System.DateTime)(this[this.siteUserTable.CreatedTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CreatedTime\' in table \'SiteUser\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteUserTable.CreatedTimeColumn] = value;
                }
            }
            public System.DateTime ModifiedTime {
                get {
                    try {
                        return ((System.DateTime)(this[this.siteUserTable.ModifiedTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ModifiedTime\' in table \'SiteUser\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteUserTable.ModifiedTimeColumn] = value;
                }
            }
            public System.Guid NodeID {
                get {
                    try {
                        return ((System.Guid)(this[this.siteUserTable.NodeIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'NodeID\' in table \'SiteUser\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteUserTable.NodeIDColumn] = value;
                }
            }
            public bool Enabled {
                get {
                    try {
                        return ((bool)(this[this.siteUserTable.EnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Enabled\' in table \'SiteUser\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteUserTable.EnabledColumn] = value;
                }
            }
            public System.Guid LastChangeID {
                get {
                    try {
                        return ((System.Guid)(this[this.siteUserTable.LastChangeIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LastChangeID\' in table \'SiteUser\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteUserTable.LastChangeIDColumn] = value;
                }
            }
            public UserRow UserRow {
                get {
                    return ((UserRow)(this.GetParentRow(this.Table.ParentRelations["FK_User_SiteUser"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["FK_User_SiteUser"]);
                }
            }
            public SiteRow SiteRow {
                get {
                    return ((SiteRow)(this.GetParentRow(this.Table.ParentRelations["FK_Site_SiteUser"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["FK_Site_SiteUser"]);
                }
            }
            public NodeRow NodeRow {
                get {
                    return ((NodeRow)(this.GetParentRow(this.Table.ParentRelations["SiteUser_Node"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["SiteUser_Node"]);
                }
            }
            public ChangeSetRow ChangeSetRow {
                get {
                    return ((ChangeSetRow)(this.GetParentRow(this.Table.ParentRelations["ChangeSet_SiteUser"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["ChangeSet_SiteUser"]);
                }
            }
            public bool IsCreatedTimeNull() {
                return this.IsNull(this.siteUserTable.CreatedTimeColumn);
            }
            public void SetCreatedTimeNull() {
                this[this.siteUserTable.CreatedTimeColumn] = global::System.Convert.DBNull;
            }
            public bool IsModifiedTimeNull() {
                return this.IsNull(this.siteUserTable.ModifiedTimeColumn);
            }
            public void SetModifiedTimeNull() {
                this[this.siteUserTable.ModifiedTimeColumn] = global::System.Convert.DBNull;
            }
            public bool IsNodeIDNull() {
                return this.IsNull(this.siteUserTable.NodeIDColumn);
            }
            public void SetNodeIDNull() {
                this[this.siteUserTable.NodeIDColumn] = global::System.Convert.DBNull;
            }
            public bool IsLastChangeIDNull() {
                return this.IsNull(this.siteUserTable.LastChangeIDColumn);
            }
            public void SetLastChangeIDNull() {
                this[this.siteUserTable.LastChangeIDColumn] = global::System.Convert.DBNull;
            }
        }

        public partial class SiteUserRowChangeEvent : global::System.EventArgs {
            private SiteUserRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            public SiteUserRowChangeEvent(SiteUserRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            public SiteUserRow Row {
                get {
                    return this.eventRow;
                }
            }
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }

        public delegate void ListingFormatRowChangeEventHandler(object sender, ListingFormatRowChangeEvent e);

        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class ListingFormatDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            private global::System.Data.DataColumn columnListingFormatID;
            private global::System.Data.DataColumn columnName;
            private global::System.Data.DataColumn columnIsDefault;
            public event ListingFormatRowChangeEventHandler ListingFormatRowChanging;
            public event ListingFormatRowChangeEventHandler ListingFormatRowChanged;
            public event ListingFormatRowChangeEventHandler ListingFormatRowDeleting;
            public event ListingFormatRowChangeEventHandler ListingFormatRowDeleted;
            public ListingFormatDataTable() {
                this.TableName = "ListingFormat";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal ListingFormatDataTable(global::System.Data.DataTable table) {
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
            protected ListingFormatDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            public global::System.Data.DataColumn ListingFormatIDColumn {
                get {
                    return this.columnListingFormatID;
                }
            }
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }
            public global::System.Data.DataColumn IsDefaultColumn {
                get {
                    return this.columnIsDefault;
                }
            }
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            public ListingFormatRow this[int index] {
                get {
                    return ((ListingFormatRow)(this.Rows[index]));
                }
            }
            public void AddListingFormatRow(ListingFormatRow row) {
                this.Rows.Add(row);
            }
            public ListingFormatRow AddListingFormatRow(string ListingFormatID, string Name, bool IsDefault) {
                ListingFormatRow rowListingFormatRow = ((ListingFormatRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {ListingFormatID, Name, IsDefault};
                rowListingFormatRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowListingFormatRow);
                return rowListingFormatRow;
            }
            public ListingFormatRow FindByListingFormatID(string ListingFormatID) {
                return ((ListingFormatRow)(this.Rows.Find(new object[] {ListingFormatID})));
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                ListingFormatDataTable cln = ((ListingFormatDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new ListingFormatDataTable();
            }
            internal void InitVars() {
                this.columnListingFormatID = base.Columns["ListingFormatID"];
                this.columnName = base.Columns["Name"];
                this.columnIsDefault = base.Columns["IsDefault"];
            }
            private void InitClass() {
                this.columnListingFormatID = new global::System.Data.DataColumn("ListingFormatID", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnListingFormatID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnIsDefault = new global::System.Data.DataColumn("IsDefault", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnIsDefault);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnListingFormatID}, true));
                this.columnListingFormatID.AllowDBNull = false;
                this.columnListingFormatID.MaxLength = 40;
                this.columnIsDefault.AllowDBNull = false;
                this.columnIsDefault.DefaultValue = ((bool)(false));
                this.columnListingFormatID.Unique = true;
            }
            public ListingFormatRow NewListingFormatRow() {
                return ((ListingFormatRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new ListingFormatRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(ListingFormatRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.ListingFormatRowChanging != null)) {
                    this.ListingFormatRowChanging(this, new ListingFormatRowChangeEvent(((ListingFormatRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.ListingFormatRowChanged != null)) {
                    this.ListingFormatRowChanged(this, new ListingFormatRowChangeEvent(((ListingFormatRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.ListingFormatRowDeleting != null)) {
                    this.ListingFormatRowDeleting(this, new ListingFormatRowChangeEvent(((ListingFormatRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.ListingFormatRowDeleted != null)) {
                    this.ListingFormatRowDeleted(this, new ListingFormatRowChangeEvent(((ListingFormatRow)(e.Row)), e.Action));
                }
            }
            public void RemoveListingFormatRow(ListingFormatRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class ListingFormatRow : global::System.Data.DataRow {
            private ListingFormatDataTable listingFormatTable;
            internal ListingFormatRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.listingFormatTable = ((ListingFormatDataTable)(this.Table));
            }
            public string ListingFormatID {
                get {
                    try {
                        return ((string)(this[this.listingFormatTable.ListingFormatIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ListingFormatID\' in table \'ListingFormat\' is DBNull.", e);
                    }
                }
                set {
                    this[this.listingFormatTable.ListingFormatIDColumn] = value;
                }
            }
            public string Name {
                get {
                    try {
                        return ((string)(this[this.listingFormatTable.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'ListingFormat\' is DBNull.", e);
                    }
                }
                set {
                    this[this.listingFormatTable.NameColumn] = value;
                }
            }
            public bool IsDefault {
                get {
                    try {
                        return ((bool)(this[this.listingFormatTable.IsDefaultColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'IsDefault\' in table \'ListingFormat\' is DBNull.", e);
                    }
                }
                set {
                    this[this.listingFormatTable.IsDefaultColumn] = value;
                }
            }
            public bool IsNameNull() {
                return this.IsNull(this.listingFormatTable.NameColumn);
            }
            public void SetNameNull() {
                this[this.listingFormatTable.NameColumn] = global::System.Convert.DBNull;
            }
            public SiteRow[] GetSiteRows() {
                if ((this.Table.ChildRelations["FK_ListingFormat_Site"] == null)) {
                    return new SiteRow[0];
                }
                else {
                    return ((SiteRow[])(base.GetChildRows(this.Table.ChildRelations["FK_ListingFormat_Site"])));
                }
            }
        }

        public partial class ListingFormatRowChangeEvent : global::System.EventArgs {
            private ListingFormatRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            public ListingFormatRowChangeEvent(ListingFormatRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            public ListingFormatRow Row {
                get {
                    return this.eventRow;
                }
            }
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }

        public delegate void NodeRowChangeEventHandler(object sender, NodeRowChangeEvent e);

        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class NodeDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            private global::System.Data.DataColumn columnNodeID;
            private global::System.Data.DataColumn columnParentNodeID;
            private global::System.Data.DataColumn columnName;
            private global::System.Data.DataColumn columnNodeTypeID;
            private global::System.Data.DataColumn columnOwnerID;
            private global::System.Data.DataColumn columnGroupID;
            private global::System.Data.DataColumn columnPermissions;
            private global::System.Data.DataColumn columnConfiguration;
            private global::System.Data.DataColumn columnHidden;
            private global::System.Data.DataColumn columnSystem;
            private global::System.Data.DataColumn columnCreatedTime;
            private global::System.Data.DataColumn columnModifiedTime;
            public event NodeRowChangeEventHandler NodeRowChanging;
            public event NodeRowChangeEventHandler NodeRowChanged;
            public event NodeRowChangeEventHandler NodeRowDeleting;
            public event NodeRowChangeEventHandler NodeRowDeleted;
            public NodeDataTable() {
                this.TableName = "Node";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal NodeDataTable(global::System.Data.DataTable table) {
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
            protected NodeDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            public global::System.Data.DataColumn NodeIDColumn {
                get {
                    return this.columnNodeID;
                }
            }
            public global::System.Data.DataColumn ParentNodeIDColumn {
                get {
                    return this.columnParentNodeID;
                }
            }
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }
            public global::System.Data.DataColumn NodeTypeIDColumn {
                get {
                    return this.columnNodeTypeID;
                }
            }
            public global::System.Data.DataColumn OwnerIDColumn {
                get {
                    return this.columnOwnerID;
                }
            }
            public global::System.Data.DataColumn GroupIDColumn {
                get {
                    return this.columnGroupID;
                }
            }
            public global::System.Data.DataColumn PermissionsColumn {
                get {
                    return this.columnPermissions;
                }
            }
            public global::System.Data.DataColumn ConfigurationColumn {
                get {
                    return this.columnConfiguration;
                }
            }
            public global::System.Data.DataColumn HiddenColumn {
                get {
                    return this.columnHidden;
                }
            }
            public global::System.Data.DataColumn SystemColumn {
                get {
                    return this.columnSystem;
                }
            }
            public global::System.Data.DataColumn CreatedTimeColumn {
                get {
                    return this.columnCreatedTime;
                }
            }
            public global::System.Data.DataColumn ModifiedTimeColumn {
                get {
                    return this.columnModifiedTime;
                }
            }
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            public NodeRow this[int index] {
                get {
                    return ((NodeRow)(this.Rows[index]));
                }
            }
            public void AddNodeRow(NodeRow row) {
                this.Rows.Add(row);
            }
            public NodeRow AddNodeRow(System.Guid NodeID, NodeRow parentNodeRowByNode_Node, string Name, NodeTypeRow parentNodeTypeRowByNodeType_Node, UserRow parentUserRowByNode_User, GroupRow parentGroupRowByNode_Group, string Permissions, string Configuration, bool Hidden, bool System, System.DateTime CreatedTime, System.DateTime ModifiedTime) {
                NodeRow rowNodeRow = ((NodeRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {NodeID, null, Name, null, null, null, Permissions, Configuration, Hidden, System, CreatedTime, ModifiedTime};
                if ((parentNodeRowByNode_Node != null)) {
                    columnValuesArray[1] = parentNodeRowByNode_Node[0];
                }
                if ((parentNodeTypeRowByNodeType_Node != null)) {
                    columnValuesArray[3] = parentNodeTypeRowByNodeType_Node[0];
                }
                if ((parentUserRowByNode_User != null)) {
                    columnValuesArray[4] = parentUserRowByNode_User[0];
                }
                if ((parentGroupRowByNode_Group != null)) {
                    columnValuesArray[5] = parentGroupRowByNode_Group[0];
                }
                rowNodeRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowNodeRow);
                return rowNodeRow;
            }
            public NodeRow FindByNodeID(System.Guid NodeID) {
                return ((NodeRow)(this.Rows.Find(new object[] {NodeID})));
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                NodeDataTable cln = ((NodeDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new NodeDataTable();
            }
            internal void InitVars() {
                this.columnNodeID = base.Columns["NodeID"];
                this.columnParentNodeID = base.Columns["ParentNodeID"];
                this.columnName = base.Columns["Name"];
                this.columnNodeTypeID = base.Columns["NodeTypeID"];
                this.columnOwnerID = base.Columns["OwnerID"];
                this.columnGroupID = base.Columns["GroupID"];
                this.columnPermissions = base.Columns["Permissions"];
                this.columnConfiguration = base.Columns["Configuration"];
                this.columnHidden = base.Columns["Hidden"];
                this.columnSystem = base.Columns["System"];
                this.columnCreatedTime = base.Columns["CreatedTime"];
                this.columnModifiedTime = base.Columns["ModifiedTime"];
            }
            private void InitClass() {
                this.columnNodeID = new global::System.Data.DataColumn("NodeID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNodeID);
                this.columnParentNodeID = new global::System.Data.DataColumn("ParentNodeID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnParentNodeID);
                this.columnName = new global::System.Data.DataColumn("Name", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnNodeTypeID = new global::System.Data.DataColumn("NodeTypeID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnNodeTypeID);
                this.columnOwnerID = new global::System.Data.DataColumn("OwnerID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnOwnerID);
                this.columnGroupID = new global::System.Data.DataColumn("GroupID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroupID);
                this.columnPermissions = new global::System.Data.DataColumn("Permissions", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPermissions);
                this.columnConfiguration = new global::System.Data.DataColumn("Configuration", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnConfiguration);
                this.columnHidden = new global::System.Data.DataColumn("Hidden", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHidden);
                this.columnSystem = new global::System.Data.DataColumn("System", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSystem);
                this.columnCreatedTime = new global::System.Data.DataColumn("CreatedTime", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreatedTime);
                this.columnModifiedTime = new global::System.Data.DataColumn("ModifiedTime", typeof(System.DateTime), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnModifiedTime);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnNodeID}, true));
                this.columnNodeID.AllowDBNull = false;
                this.columnHidden.AllowDBNull = false;
                this.columnHidden.DefaultValue = ((bool)(false));
                this.columnSystem.AllowDBNull = false;
                this.columnSystem.DefaultValue = ((bool)(false));
                this.columnNodeID.Unique = true;
            }
            public NodeRow NewNodeRow() {
                return ((NodeRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new NodeRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(NodeRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.NodeRowChanging != null)) {
                    this.NodeRowChanging(this, new NodeRowChangeEvent(((NodeRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.NodeRowChanged != null)) {
                    this.NodeRowChanged(this, new NodeRowChangeEvent(((NodeRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.NodeRowDeleting != null)) {
                    this.NodeRowDeleting(this, new NodeRowChangeEvent(((NodeRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.NodeRowDeleted != null)) {
                    this.NodeRowDeleted(this, new NodeRowChangeEvent(((NodeRow)(e.Row)), e.Action));
                }
            }
            public void RemoveNodeRow(NodeRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class NodeRow : global::System.Data.DataRow {
            private NodeDataTable nodeTable;
            internal NodeRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.nodeTable = ((NodeDataTable)(this.Table));
            }
            public System.Guid NodeID {
                get {
                    try {
                        return ((System.Guid)(this[this.nodeTable.NodeIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'NodeID\' in table \'Node\' is DBNull.", e);
                    }
                }
                set {
                    this[this.nodeTable.NodeIDColumn] = value;
                }
            }
            public System.Guid ParentNodeID {
                get {
                    try {
                        return ((System.Guid)(this[this.nodeTable.ParentNodeIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ParentNodeID\' in table \'Node\' is DBNull.", e);
                    }
                }
                set {
                    this[this.nodeTable.ParentNodeIDColumn] = value;
                }
            }
            public string Name {
                get {
                    try {
                        return ((string)(this[this.nodeTable.NameColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Name\' in table \'Node\' is DBNull.", e);
                    }
                }
                set {
                    this[this.nodeTable.NameColumn] = value;
                }
            }
            public System.Guid NodeTypeID {
                get {
                    try {
                        return ((System.Guid)(this[this.nodeTable.NodeTypeIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'NodeTypeID\' in table \'Node\' is DBNull.", e);
                    }
                }
                set {
                    this[this.nodeTable.NodeTypeIDColumn] = value;
                }
            }
            public System.Guid OwnerID {
                get {
                    try {
                        return ((System.Guid)(this[this.nodeTable.OwnerIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'OwnerID\' in table \'Node\' is DBNull.", e);
                    }
                }
                set {
                    this[this.nodeTable.OwnerIDColumn] = value;
                }
            }
            public System.Guid GroupID {
                get {
                    try {
                        return ((System.Guid)(this[this.nodeTable.GroupIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'GroupID\' in table \'Node\' is DBNull.", e);
                    }
                }
                set {
                    this[this.nodeTable.GroupIDColumn] = value;
                }
            }
            public string Permissions {
                get {
                    try {
                        return ((string)(this[this.nodeTable.PermissionsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Permissions\' in table \'Node\' is DBNull.", e);
                    }
                }
                set {
                    this[this.nodeTable.PermissionsColumn] = value;
                }
            }
            public string Configuration {
                get {
                    try {
                        return ((string)(this[this.nodeTable.ConfigurationColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Configuration\' in table \'Node\' is DBNull.", e);
                    }
                }
                set {
                    this[this.nodeTable.ConfigurationColumn] = value;
                }
            }
            public bool Hidden {
                get {
                    try {
                        return ((bool)(this[this.nodeTable.HiddenColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Hidden\' in table \'Node\' is DBNull.", e);
                    }
                }
                set {
                    this[this.nodeTable.HiddenColumn] = value;
                }
            }
            public bool System {
                get {
                    try {
                        return ((bool)(this[this.nodeTable.SystemColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'System\' in table \'Node\' is DBNull.", e);
                    }
                }
                set {
                    this[this.nodeTable.SystemColumn] = value;
                }
            }
            public System.DateTime CreatedTime {
                get {
                    try {
                        return ((System.DateTime)(this[this.nodeTable.CreatedTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CreatedTime\' in table \'Node\' is DBNull.", e);
                    }
                }
                set {
                    this[this.nodeTable.CreatedTimeColumn] = value;
                }
            }
            public System.DateTime ModifiedTime {
                get {
                    try {
                        return ((System.DateTime)(this[this.nodeTable.ModifiedTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ModifiedTime\' in table \'Node\' is DBNull.", e);
                    }
                }
                set {
                    this[this.nodeTable.ModifiedTimeColumn] = value;
                }
            }
            public UserRow UserRow {
                get {
                    return ((UserRow)(this.GetParentRow(this.Table.ParentRelations["Node_User"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["Node_User"]);
                }
            }
            public NodeTypeRow NodeTypeRow {
                get {
                    return ((NodeTypeRow)(this.GetParentRow(this.Table.ParentRelations["NodeType_Node"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["NodeType_Node"]);
                }
            }
            public GroupRow GroupRow {
                get {
                    return ((GroupRow)(this.GetParentRow(this.Table.ParentRelations["Node_Group"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["Node_Group"]);
                }
            }
            public NodeRow ParentNodeRow {
                get {
                    return ((NodeRow)(this.GetParentRow(this.Table.ParentRelations["Node_Node"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["Node_Node"]);
                }
            }
            public bool IsParentNodeIDNull() {
                return this.IsNull(this.nodeTable.ParentNodeIDColumn);
            }
            public void SetParentNodeIDNull() {
                this[this.nodeTable.ParentNodeIDColumn] = global::System.Convert.DBNull;
            }
            public bool IsNameNull() {
                return this.IsNull(this.nodeTable.NameColumn);
            }
            public void SetNameNull() {
                this[this.nodeTable.NameColumn] = global::System.Convert.DBNull;
            }
            public bool IsNodeTypeIDNull() {
                return this.IsNull(this.nodeTable.NodeTypeIDColumn);
            }
            public void SetNodeTypeIDNull() {
                this[this.nodeTable.NodeTypeIDColumn] = global::System.Convert.DBNull;
            }
            public bool IsOwnerIDNull() {
                return this.IsNull(this.nodeTable.OwnerIDColumn);
            }
            public void SetOwnerIDNull() {
                this[this.nodeTable.OwnerIDColumn] = global::System.Convert.DBNull;
            }
            public bool IsGroupIDNull() {
                return this.IsNull(this.nodeTable.GroupIDColumn);
            }
            public void SetGroupIDNull() {
                this[this.nodeTable.GroupIDColumn] = global::System.Convert.DBNull;
            }
            public bool IsPermissionsNull() {
                return this.IsNull(this.nodeTable.PermissionsColumn);
            }
            public void SetPermissionsNull() {
                this[this.nodeTable.PermissionsColumn] = global::System.Convert.DBNull;
            }
            public bool IsConfigurationNull() {
                return this.IsNull(this.nodeTable.ConfigurationColumn);
            }
            public void SetConfigurationNull() {
                this[this.nodeTable.ConfigurationColumn] = global::System.Convert.DBNull;
            }
            public bool IsCreatedTimeNull() {
                return this.IsNull(this.nodeTable.CreatedTimeColumn);
            }
            public void SetCreatedTimeNull() {
                this[this.nodeTable.CreatedTimeColumn] = global::System.Convert.DBNull;
            }
            public bool IsModifiedTimeNull() {
                return this.IsNull(this.nodeTable.ModifiedTimeColumn);
            }
            public void SetModifiedTimeNull() {
                this[this.nodeTable.ModifiedTimeColumn] = global::System.Convert.DBNull;
            }
            public SiteUserRow[] GetSiteUserRows() {
                if ((this.Table.ChildRelations["SiteUser_Node"] == null)) {
                    return new SiteUserRow[0];
                }
                else {
                    return ((SiteUserRow[])(base.GetChildRows(this.Table.ChildRelations["SiteUser_Node"])));
                }
            }
            public NodeRow[] GetChildNodeRows() {
                if ((this.Table.ChildRelations["Node_Node"] == null)) {
                    return new NodeRow[0];
                }
                else {
                    return ((NodeRow[])(base.GetChildRows(this.Table.ChildRelations["Node_Node"])));
                }
            }
            public SiteRow[] GetSiteRows() {
                if ((this.Table.ChildRelations["Site_DefaultHomeDir"] == null)) {
                    return new SiteRow[0];
                }
                else {
                    return ((SiteRow[])(base.GetChildRows(this.Table.ChildRelations["Site_DefaultHomeDir"])));
                }
            }
        }

        public partial class NodeRowChangeEvent : global::System.EventArgs {
            private NodeRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            public NodeRowChangeEvent(NodeRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            public NodeRow Row {
                get {
                    return this.eventRow;
                }
            }
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }

        public delegate void VersionRowChangeEventHandler(object sender, VersionRowChangeEvent e);

        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class VersionDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            private global::System.Data.DataColumn columnMajor;
            private global::System.Data.DataColumn columnMiddle;
            private global::System.Data.DataColumn columnMinor;
            private global::System.Data.DataColumn columnEdition;
            public event VersionRowChangeEventHandler VersionRowChanging;
            public event VersionRowChangeEventHandler VersionRowChanged;
            public event VersionRowChangeEventHandler VersionRowDeleting;
            public event VersionRowChangeEventHandler VersionRowDeleted;
            public VersionDataTable() {
                this.TableName = "Version";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal VersionDataTable(global::System.Data.DataTable table) {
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
            protected VersionDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            public global::System.Data.DataColumn MajorColumn {
                get {
                    return this.columnMajor;
                }
            }
            public global::System.Data.DataColumn MiddleColumn {
                get {
                    return this.columnMiddle;
                }
            }
            public global::System.Data.DataColumn MinorColumn {
                get {
                    return this.columnMinor;
                }
            }
            public global::System.Data.DataColumn EditionColumn {
                get {
                    return this.columnEdition;
                }
            }
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            public VersionRow this[int index] {
                get {
                    return ((VersionRow)(this.Rows[index]));
                }
            }
            public void AddVersionRow(VersionRow row) {
                this.Rows.Add(row);
            }
            public VersionRow AddVersionRow(int Major, int Middle, int Minor, int Edition) {
                VersionRow rowVersionRow = ((VersionRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {Major, Middle, Minor, Edition};
                rowVersionRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowVersionRow);
                return rowVersionRow;
            }
            public VersionRow FindByMajorMiddleMinor(int Major, int Middle, int Minor) {
                return ((VersionRow)(this.Rows.Find(new object[] {Major, Middle, Minor})));
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                VersionDataTable cln = ((VersionDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new VersionDataTable();
            }
            internal void InitVars() {
                this.columnMajor = base.Columns["Major"];
                this.columnMiddle = base.Columns["Middle"];
                this.columnMinor = base.Columns["Minor"];
                this.columnEdition = base.Columns["Edition"];
            }
            private void InitClass() {
                this.columnMajor = new global::System.Data.DataColumn("Major", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMajor);
                this.columnMiddle = new global::System.Data.DataColumn("Middle", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMiddle);
                this.columnMinor = new global::System.Data.DataColumn("Minor", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMinor);
                this.columnEdition = new global::System.Data.DataColumn("Edition", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnEdition);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnMajor, this.columnMiddle, this.columnMinor}, true));
                this.columnMajor.AllowDBNull = false;
                this.columnMiddle.AllowDBNull = false;
                this.columnMinor.AllowDBNull = false;
                this.columnEdition.AllowDBNull = false;
                this.columnEdition.DefaultValue = ((int)(0));
            }
            public VersionRow NewVersionRow() {
                return ((VersionRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new VersionRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(VersionRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.VersionRowChanging != null)) {
                    this.VersionRowChanging(this, new VersionRowChangeEvent(((VersionRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.VersionRowChanged != null)) {
                    this.VersionRowChanged(this, new VersionRowChangeEvent(((VersionRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.VersionRowDeleting != null)) {
                    this.VersionRowDeleting(this, new VersionRowChangeEvent(((VersionRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.VersionRowDeleted != null)) {
                    this.VersionRowDeleted(this, new VersionRowChangeEvent(((VersionRow)(e.Row)), e.Action));
                }
            }
            public void RemoveVersionRow(VersionRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class VersionRow : global::System.Data.DataRow {
            private VersionDataTable versionTable;
            internal VersionRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.versionTable = ((VersionDataTable)(this.Table));
            }
            public int Major {
                get {
                    try {
                        return ((int)(this[this.versionTable.MajorColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Major\' in table \'Version\' is DBNull.", e);
                    }
                }
                set {
                    this[this.versionTable.MajorColumn] = value;
                }
            }
            public int Middle {
                get {
                    try {
                        return ((int)(this[this.versionTable.MiddleColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Middle\' in table \'Version\' is DBNull.", e);
                    }
                }
                set {
                    this[this.versionTable.MiddleColumn] = value;
                }
            }
            public int Minor {
                get {
                    try {
                        return ((int)(this[this.versionTable.MinorColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Minor\' in table \'Version\' is DBNull.", e);
                    }
                }
                set {
                    this[this.versionTable.MinorColumn] = value;
                }
            }
            public int Edition {
                get {
                    try {
                        return ((int)(this[this.versionTable.EditionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Edition\' in table \'Version\' is DBNull.", e);
                    }
                }
                set {
                    this[this.versionTable.EditionColumn] = value;
                }
            }
        }

        public partial class VersionRowChangeEvent : global::System.EventArgs {
            private VersionRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            public VersionRowChangeEvent(VersionRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            public VersionRow Row {
                get {
                    return this.eventRow;
                }
            }
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }

        public delegate void GroupPlugInPermissionRowChangeEventHandler(object sender, GroupPlugInPermissionRowChangeEvent e);

        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class GroupPlugInPermissionDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            private global::System.Data.DataColumn columnGroupID;
            private global::System.Data.DataColumn columnPlugInID;
            public event GroupPlugInPermissionRowChangeEventHandler GroupPlugInPermissionRowChanging;
            public event GroupPlugInPermissionRowChangeEventHandler GroupPlugInPermissionRowChanged;
            public event GroupPlugInPermissionRowChangeEventHandler GroupPlugInPermissionRowDeleting;
            public event GroupPlugInPermissionRowChangeEventHandler GroupPlugInPermissionRowDeleted;
            public GroupPlugInPermissionDataTable() {
                this.TableName = "GroupPlugInPermission";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal GroupPlugInPermissionDataTable(global::System.Data.DataTable table) {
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
            protected GroupPlugInPermissionDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            public global::System.Data.DataColumn GroupIDColumn {
                get {
                    return this.columnGroupID;
                }
            }
            public global::System.Data.DataColumn PlugInIDColumn {
                get {
                    return this.columnPlugInID;
                }
            }
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            public GroupPlugInPermissionRow this[int index] {
                get {
                    return ((GroupPlugInPermissionRow)(this.Rows[index]));
                }
            }
            public void AddGroupPlugInPermissionRow(GroupPlugInPermissionRow row) {
                this.Rows.Add(row);
            }
            public GroupPlugInPermissionRow AddGroupPlugInPermissionRow(GroupRow parentGroupRowByFK_Group_GroupPlugInPermission, PlugInRow parentPlugInRowByFK_PlugIn_GroupPlugInPermission) {
                GroupPlugInPermissionRow rowGroupPlugInPermissionRow = ((GroupPlugInPermissionRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {null, null};
                if ((parentGroupRowByFK_Group_GroupPlugInPermission != null)) {
                    columnValuesArray[0] = parentGroupRowByFK_Group_GroupPlugInPermission[0];
                }
                if ((parentPlugInRowByFK_PlugIn_GroupPlugInPermission != null)) {
                    columnValuesArray[1] = parentPlugInRowByFK_PlugIn_GroupPlugInPermission[0];
                }
                rowGroupPlugInPermissionRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowGroupPlugInPermissionRow);
                return rowGroupPlugInPermissionRow;
            }
            public GroupPlugInPermissionRow FindByGroupIDPlugInID(System.Guid GroupID, System.Guid PlugInID) {
                return ((GroupPlugInPermissionRow)(this.Rows.Find(new object[] {GroupID, PlugInID})));
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                GroupPlugInPermissionDataTable cln = ((GroupPlugInPermissionDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new GroupPlugInPermissionDataTable();
            }
            internal void InitVars() {
                this.columnGroupID = base.Columns["GroupID"];
                this.columnPlugInID = base.Columns["PlugInID"];
            }
            private void InitClass() {
                this.columnGroupID = new global::System.Data.DataColumn("GroupID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnGroupID);
                this.columnPlugInID = new global::System.Data.DataColumn("PlugInID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPlugInID);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnGroupID, this.columnPlugInID}, true));
                this.columnGroupID.AllowDBNull = false;
                this.columnPlugInID.AllowDBNull = false;
            }
            public GroupPlugInPermissionRow NewGroupPlugInPermissionRow() {
                return ((GroupPlugInPermissionRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new GroupPlugInPermissionRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(GroupPlugInPermissionRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.GroupPlugInPermissionRowChanging != null)) {
                    this.GroupPlugInPermissionRowChanging(this, new GroupPlugInPermissionRowChangeEvent(((GroupPlugInPermissionRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.GroupPlugInPermissionRowChanged != null)) {
                    this.GroupPlugInPermissionRowChanged(this, new GroupPlugInPermissionRowChangeEvent(((GroupPlugInPermissionRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.GroupPlugInPermissionRowDeleting != null)) {
                    this.GroupPlugInPermissionRowDeleting(this, new GroupPlugInPermissionRowChangeEvent(((GroupPlugInPermissionRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.GroupPlugInPermissionRowDeleted != null)) {
                    this.GroupPlugInPermissionRowDeleted(this, new GroupPlugInPermissionRowChangeEvent(((GroupPlugInPermissionRow)(e.Row)), e.Action));
                }
            }
            public void RemoveGroupPlugInPermissionRow(GroupPlugInPermissionRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class GroupPlugInPermissionRow : global::System.Data.DataRow {
            private GroupPlugInPermissionDataTable groupPlugInPermissionTable;
            internal GroupPlugInPermissionRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.groupPlugInPermissionTable = ((GroupPlugInPermissionDataTable)(this.Table));
            }
            public System.Guid GroupID {
                get {
                    try {
                        return ((System.Guid)(this[this.groupPlugInPermissionTable.GroupIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'GroupID\' in table \'GroupPlugInPermission\' is DBNull.", e);
                    }
                }
                set {
                    this[this.groupPlugInPermissionTable.GroupIDColumn] = value;
                }
            }
            public System.Guid PlugInID {
                get {
                    try {
                        return ((System.Guid)(this[this.groupPlugInPermissionTable.PlugInIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PlugInID\' in table \'GroupPlugInPermission\' is DBNull.", e);
                    }
                }
                set {
                    this[this.groupPlugInPermissionTable.PlugInIDColumn] = value;
                }
            }
            public GroupRow GroupRow {
                get {
                    return ((GroupRow)(this.GetParentRow(this.Table.ParentRelations["FK_Group_GroupPlugInPermission"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["FK_Group_GroupPlugInPermission"]);
                }
            }
            public PlugInRow PlugInRow {
                get {
                    return ((PlugInRow)(this.GetParentRow(this.Table.ParentRelations["FK_PlugIn_GroupPlugInPermission"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["FK_PlugIn_GroupPlugInPermission"]);
                }
            }
        }

        public partial class GroupPlugInPermissionRowChangeEvent : global::System.EventArgs {
            private GroupPlugInPermissionRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            public GroupPlugInPermissionRowChangeEvent(GroupPlugInPermissionRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            public GroupPlugInPermissionRow Row {
                get {
                    return this.eventRow;
                }
            }
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }

        public delegate void UserPlugInPermissionRowChangeEventHandler(object sender, UserPlugInPermissionRowChangeEvent e);

        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class UserPlugInPermissionDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            private global::System.Data.DataColumn columnUserID;
            private global::System.Data.DataColumn columnPlugInID;
            public event UserPlugInPermissionRowChangeEventHandler UserPlugInPermissionRowChanging;
            public event UserPlugInPermissionRowChangeEventHandler UserPlugInPermissionRowChanged;
            public event UserPlugInPermissionRowChangeEventHandler UserPlugInPermissionRowDeleting;
            public event UserPlugInPermissionRowChangeEventHandler UserPlugInPermissionRowDeleted;
            public UserPlugInPermissionDataTable() {
                this.TableName = "UserPlugInPermission";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal UserPlugInPermissionDataTable(global::System.Data.DataTable table) {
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
            protected UserPlugInPermissionDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            public global::System.Data.DataColumn UserIDColumn {
                get {
                    return this.columnUserID;
                }
            }
            public global::System.Data.DataColumn PlugInIDColumn {
                get {
                    return this.columnPlugInID;
                }
            }
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            public UserPlugInPermissionRow this[int index] {
                get {
                    return ((UserPlugInPermissionRow)(this.Rows[index]));
                }
            }
            public void AddUserPlugInPermissionRow(UserPlugInPermissionRow row) {
                this.Rows.Add(row);
            }
            public UserPlugInPermissionRow AddUserPlugInPermissionRow(UserRow parentUserRowByFK_User_UserPlugInPermission, PlugInRow parentPlugInRowByFK_PlugIn_UserPlugInPermission) {
                UserPlugInPermissionRow rowUserPlugInPermissionRow = ((UserPlugInPermissionRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {null, null};
                if ((parentUserRowByFK_User_UserPlugInPermission != null)) {
                    columnValuesArray[0] = parentUserRowByFK_User_UserPlugInPermission[0];
                }
                if ((parentPlugInRowByFK_PlugIn_UserPlugInPermission != null)) {
                    columnValuesArray[1] = parentPlugInRowByFK_PlugIn_UserPlugInPermission[0];
                }
                rowUserPlugInPermissionRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowUserPlugInPermissionRow);
                return rowUserPlugInPermissionRow;
            }
            public UserPlugInPermissionRow FindByUserIDPlugInID(System.Guid UserID, System.Guid PlugInID) {
                return ((UserPlugInPermissionRow)(this.Rows.Find(new object[] {UserID, PlugInID})));
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                UserPlugInPermissionDataTable cln = ((UserPlugInPermissionDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new UserPlugInPermissionDataTable();
            }
            internal void InitVars() {
                this.columnUserID = base.Columns["UserID"];
                this.columnPlugInID = base.Columns["PlugInID"];
            }
            private void InitClass() {
                this.columnUserID = new global::System.Data.DataColumn("UserID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnUserID);
                this.columnPlugInID = new global::System.Data.DataColumn("PlugInID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPlugInID);
                this.Constraints.Add(new global::System.Data.UniqueConstraint("Constraint1", new global::System.Data.DataColumn[] {this.columnUserID, this.columnPlugInID}, true));
                this.columnUserID.AllowDBNull = false;
                this.columnPlugInID.AllowDBNull = false;
            }
            public UserPlugInPermissionRow NewUserPlugInPermissionRow() {
                return ((UserPlugInPermissionRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new UserPlugInPermissionRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(UserPlugInPermissionRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.UserPlugInPermissionRowChanging != null)) {
                    this.UserPlugInPermissionRowChanging(this, new UserPlugInPermissionRowChangeEvent(((UserPlugInPermissionRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.UserPlugInPermissionRowChanged != null)) {
                    this.UserPlugInPermissionRowChanged(this, new UserPlugInPermissionRowChangeEvent(((UserPlugInPermissionRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.UserPlugInPermissionRowDeleting != null)) {
                    this.UserPlugInPermissionRowDeleting(this, new UserPlugInPermissionRowChangeEvent(((UserPlugInPermissionRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.UserPlugInPermissionRowDeleted != null)) {
                    this.UserPlugInPermissionRowDeleted(this, new UserPlugInPermissionRowChangeEvent(((UserPlugInPermissionRow)(e.Row)), e.Action));
                }
            }
            public void RemoveUserPlugInPermissionRow(UserPlugInPermissionRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class UserPlugInPermissionRow : global::System.Data.DataRow {
            private UserPlugInPermissionDataTable userPlugInPermissionTable;
            internal UserPlugInPermissionRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.userPlugInPermissionTable = ((UserPlugInPermissionDataTable)(this.Table));
            }
            public System.Guid UserID {
                get {
                    try {
                        return ((System.Guid)(this[this.userPlugInPermissionTable.UserIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'UserID\' in table \'UserPlugInPermission\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userPlugInPermissionTable.UserIDColumn] = value;
                }
            }
            public System.Guid PlugInID {
                get {
                    try {
                        return ((System.Guid)(this[this.userPlugInPermissionTable.PlugInIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PlugInID\' in table \'UserPlugInPermission\' is DBNull.", e);
                    }
                }
                set {
                    this[this.userPlugInPermissionTable.PlugInIDColumn] = value;
                }
            }
            public PlugInRow PlugInRow {
                get {
                    return ((PlugInRow)(this.GetParentRow(this.Table.ParentRelations["FK_PlugIn_UserPlugInPermission"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["FK_PlugIn_UserPlugInPermission"]);
                }
            }
            public UserRow UserRow {
                get {
                    return ((UserRow)(this.GetParentRow(this.Table.ParentRelations["FK_User_UserPlugInPermission"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["FK_User_UserPlugInPermission"]);
                }
            }
        }

        public partial class UserPlugInPermissionRowChangeEvent : global::System.EventArgs {
            private UserPlugInPermissionRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            public UserPlugInPermissionRowChangeEvent(UserPlugInPermissionRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            public UserPlugInPermissionRow Row {
                get {
                    return this.eventRow;
                }
            }
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }

        public delegate void RuntimeVariableRowChangeEventHandler(object sender, RuntimeVariableRowChangeEvent e);

        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class RuntimeVariableDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            private global::System.Data.DataColumn columnLocalIPAddresses;
            private global::System.Data.DataColumn columnServerID;
            private global::System.Data.DataColumn columnMachineID;
            private global::System.Data.DataColumn columnMessage;
            public event RuntimeVariableRowChangeEventHandler RuntimeVariableRowChanging;
            public event RuntimeVariableRowChangeEventHandler RuntimeVariableRowChanged;
            public event RuntimeVariableRowChangeEventHandler RuntimeVariableRowDeleting;
            public event RuntimeVariableRowChangeEventHandler RuntimeVariableRowDeleted;
            public RuntimeVariableDataTable() {
                this.TableName = "RuntimeVariable";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            internal RuntimeVariableDataTable(global::System.Data.DataTable table) {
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
            protected RuntimeVariableDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            public global::System.Data.DataColumn LocalIPAddressesColumn {
                get {
                    return this.columnLocalIPAddresses;
                }
            }
            public global::System.Data.DataColumn ServerIDColumn {
                get {
                    return this.columnServerID;
                }
            }
            public global::System.Data.DataColumn MachineIDColumn {
                get {
                    return this.columnMachineID;
                }
            }
            public global::System.Data.DataColumn MessageColumn {
                get {
                    return this.columnMessage;
                }
            }
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            public RuntimeVariableRow this[int index] {
                get {
                    return ((RuntimeVariableRow)(this.Rows[index]));
                }
            }
            public void AddRuntimeVariableRow(RuntimeVariableRow row) {
                this.Rows.Add(row);
            }
            public RuntimeVariableRow AddRuntimeVariableRow(string LocalIPAddresses, System.Guid ServerID, string MachineID, string Message) {
                RuntimeVariableRow rowRuntimeVariableRow = ((RuntimeVariableRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {LocalIPAddresses, ServerID, MachineID, Message};
                rowRuntimeVariableRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowRuntimeVariableRow);
                return rowRuntimeVariableRow;
            }
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            public override global::System.Data.DataTable Clone() {
                RuntimeVariableDataTable cln = ((RuntimeVariableDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            protected override global::System.Data.DataTable CreateInstance() {
                return new RuntimeVariableDataTable();
            }
            internal void InitVars() {
                this.columnLocalIPAddresses = base.Columns["LocalIPAddresses"];
                this.columnServerID = base.Columns["ServerID"];
                this.columnMachineID = base.Columns["MachineID"];
                this.columnMessage = base.Columns["Message"];
            }
            private void InitClass() {
                this.columnLocalIPAddresses = new global::System.Data.DataColumn("LocalIPAddresses", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnLocalIPAddresses);
                this.columnServerID = new global::System.Data.DataColumn("ServerID", typeof(System.Guid), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnServerID);
                this.columnMachineID = new global::System.Data.DataColumn("MachineID", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMachineID);
                this.columnMessage = new global::System.Data.DataColumn("Message", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMessage);
            }
            public RuntimeVariableRow NewRuntimeVariableRow() {
                return ((RuntimeVariableRow)(this.NewRow()));
            }
            protected override global::System.Data.DataRow NewRowFromBuilder(global::System.Data.DataRowBuilder builder) {
                return new RuntimeVariableRow(builder);
            }
            protected override global::System.Type GetRowType() {
                return typeof(RuntimeVariableRow);
            }
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.RuntimeVariableRowChanging != null)) {
                    this.RuntimeVariableRowChanging(this, new RuntimeVariableRowChangeEvent(((RuntimeVariableRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowChanged(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.RuntimeVariableRowChanged != null)) {
                    this.RuntimeVariableRowChanged(this, new RuntimeVariableRowChangeEvent(((RuntimeVariableRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.RuntimeVariableRowDeleting != null)) {
                    this.RuntimeVariableRowDeleting(this, new RuntimeVariableRowChangeEvent(((RuntimeVariableRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.RuntimeVariableRowDeleted != null)) {
                    this.RuntimeVariableRowDeleted(this, new RuntimeVariableRowChangeEvent(((RuntimeVariableRow)(e.Row)), e.Action));
                }
            }
            public void RemoveRuntimeVariableRow(RuntimeVariableRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class RuntimeVariableRow : global::System.Data.DataRow {
            private RuntimeVariableDataTable runtimeVariableTable;
            internal RuntimeVariableRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.runtimeVariableTable = ((RuntimeVariableDataTable)(this.Table));
            }
            public string LocalIPAddresses {
                get {
                    try {
                        return ((string)(this[this.runtimeVariableTable.LocalIPAddressesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'LocalIPAddresses\' in table \'RuntimeVariable\' is DBNull.", e);
                    }
                }
                set {
                    this[this.runtimeVariableTable.LocalIPAddressesColumn] = value;
                }
            }
            public System.Guid ServerID {
                get {
                    try {
                        return ((System.Guid)(this[this.runtimeVariableTable.ServerIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ServerID\' in table \'RuntimeVariable\' is DBNull.", e);
                    }
                }
                set {
                    this[this.runtimeVariableTable.ServerIDColumn] = value;
                }
            }
            public string MachineID {
                get {
                    try {
                        return ((string)(this[this.runtimeVariableTable.MachineIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'MachineID\' in table \'RuntimeVariable\' is DBNull.", e);
                    }
                }
                set {
                    this[this.runtimeVariableTable.MachineIDColumn] = value;
                }
            }
            public string Message {
                get {
                    try {
                        return ((string)(this[this.runtimeVariableTable.MessageColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Message\' in table \'RuntimeVariable\' is DBNull.", e);
                    }
                }
                set {
                    this[this.runtimeVariableTable.MessageColumn] = value;
                }
            }
            public bool IsLocalIPAddressesNull() {
                return this.IsNull(this.runtimeVariableTable.LocalIPAddressesColumn);
            }
            public void SetLocalIPAddressesNull() {
                this[this.runtimeVariableTable.LocalIPAddressesColumn] = global::System.Convert.DBNull;
            }
            public bool IsServerIDNull() {
                return this.IsNull(this.runtimeVariableTable.ServerIDColumn);
            }
            public void SetServerIDNull() {
                this[this.runtimeVariableTable.ServerIDColumn] = global::System.Convert.DBNull;
            }
            public bool IsMachineIDNull() {
                return this.IsNull(this.runtimeVariableTable.MachineIDColumn);
            }
            public void SetMachineIDNull() {
                this[this.runtimeVariableTable.MachineIDColumn] = global::System.Convert.DBNull;
            }
            public bool IsMessageNull() {
                return this.IsNull(this.runtimeVariableTable.MessageColumn);
            }
            public void SetMessageNull() {
                this[this.runtimeVariableTable.MessageColumn] = global::System.Convert.DBNull;
            }
        }

        public partial class RuntimeVariableRowChangeEvent : global::System.EventArgs {
            private RuntimeVariableRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            public RuntimeVariableRowChangeEvent(RuntimeVariableRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            public RuntimeVariableRow Row {
                get {
                    return this.eventRow;
                }
            }
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }

        public delegate void SiteRowChangeEventHandler(object sender, SiteRowChangeEvent e);

        public partial class SiteDataTable {
            private global::System.Data.DataColumn columnMaxConnectionsPerUser;
            private global::System.Data.DataColumn columnPortHTTP;
            private global::System.Data.DataColumn columnPortHTTPS;
            private global::System.Data.DataColumn columnHTTPEnabled;
            private global::System.Data.DataColumn columnHTTPSEnabled;
            private global::System.Data.DataColumn columnHideProductVersion;
            private global::System.Data.DataColumn columnAllowRemoteAdmin;
            private global::System.Data.DataColumn columnActiveModeDisabled;
            private global::System.Data.DataColumn columnRedirectPassiveIPSecureOnly;
            private global::System.Data.DataColumn columnArchiveNavEnabled;
            private global::System.Data.DataColumn columnArchiveNavSuffix;
            public global::System.Data.DataColumn MaxConnectionsPerUserColumn {
                get {
                    return this.columnMaxConnectionsPerUser;
                }
            }
            public global::System.Data.DataColumn PortHTTPColumn {
                get {
                    return this.columnPortHTTP;
                }
            }
            public global::System.Data.DataColumn PortHTTPSColumn {
                get {
                    return this.columnPortHTTPS;
                }
            }
            public global::System.Data.DataColumn HTTPEnabledColumn {
                get {
                    return this.columnHTTPEnabled;
                }
            }
            public global::System.Data.DataColumn HTTPSEnabledColumn {
                get {
                    return this.columnHTTPSEnabled;
                }
            }
            public global::System.Data.DataColumn HideProductVersionColumn {
                get {
                    return this.columnHideProductVersion;
                }
            }
            public global::System.Data.DataColumn AllowRemoteAdminColumn {
                get {
                    return this.columnAllowRemoteAdmin;
                }
            }
            public global::System.Data.DataColumn ActiveModeDisabledColumn {
                get {
                    return this.columnActiveModeDisabled;
                }
            }
            public global::System.Data.DataColumn RedirectPassiveIPSecureOnlyColumn {
                get {
                    return this.columnRedirectPassiveIPSecureOnly;
                }
            }
            public global::System.Data.DataColumn ArchiveNavEnabledColumn {
                get {
                    return this.columnArchiveNavEnabled;
                }
            }
            public global::System.Data.DataColumn ArchiveNavSuffixColumn {
                get {
                    return this.columnArchiveNavSuffix;
                }
            }
            internal void InitVarsMain() {
                this.columnMaxConnectionsPerUser = base.Columns["MaxConnectionsPerUser"];
                this.columnPortHTTP = base.Columns["PortHTTP"];
                this.columnPortHTTPS = base.Columns["PortHTTPS"];
                this.columnHTTPEnabled = base.Columns["HTTPEnabled"];
                this.columnHTTPSEnabled = base.Columns["HTTPSEnabled"];
                this.columnHideProductVersion = base.Columns["HideProductVersion"];
                this.columnAllowRemoteAdmin = base.Columns["AllowRemoteAdmin"];
                this.columnActiveModeDisabled = base.Columns["ActiveModeDisabled"];
                this.columnRedirectPassiveIPSecureOnly = base.Columns["RedirectPassiveIPSecureOnly"];
                this.columnArchiveNavEnabled = base.Columns["ArchiveNavEnabled"];
                this.columnArchiveNavSuffix = base.Columns["ArchiveNavSuffix"];
                InitVarsSsh();
            }
            private void InitClassMain() {
                this.columnMaxConnectionsPerUser = new global::System.Data.DataColumn("MaxConnectionsPerUser", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnMaxConnectionsPerUser);
                this.columnPortHTTP = new global::System.Data.DataColumn("PortHTTP", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPortHTTP);
                this.columnPortHTTPS = new global::System.Data.DataColumn("PortHTTPS", typeof(int), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnPortHTTPS);
                this.columnHTTPEnabled = new global::System.Data.DataColumn("HTTPEnabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHTTPEnabled);
                this.columnHTTPSEnabled = new global::System.Data.DataColumn("HTTPSEnabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHTTPSEnabled);
                this.columnHideProductVersion = new global::System.Data.DataColumn("HideProductVersion", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnHideProductVersion);
                this.columnAllowRemoteAdmin = new global::System.Data.DataColumn("AllowRemoteAdmin", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnAllowRemoteAdmin);
                this.columnArchiveNavEnabled = new global::System.Data.DataColumn("ArchiveNavEnabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnArchiveNavEnabled);
                this.columnArchiveNavSuffix = new global::System.Data.DataColumn("ArchiveNavSuffix", typeof(string), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnArchiveNavSuffix);
                this.columnHTTPEnabled.AllowDBNull = false;
                this.columnHTTPEnabled.DefaultValue = ((bool)(false));
                this.columnHTTPSEnabled.AllowDBNull = false;
                this.columnHTTPSEnabled.DefaultValue = ((bool)(false));
                this.columnHideProductVersion.AllowDBNull = false;
                this.columnHideProductVersion.DefaultValue = ((bool)(false));
                this.columnAllowRemoteAdmin.AllowDBNull = false;
                this.columnAllowRemoteAdmin.DefaultValue = ((bool)(false));
                this.columnActiveModeDisabled = new global::System.Data.DataColumn("ActiveModeDisabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnActiveModeDisabled);
                this.columnActiveModeDisabled.AllowDBNull = false;
                this.columnActiveModeDisabled.DefaultValue = ((bool)(false));
                this.columnRedirectPassiveIPSecureOnly = new global::System.Data.DataColumn("RedirectPassiveIPSecureOnly", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnRedirectPassiveIPSecureOnly);
                this.columnRedirectPassiveIPSecureOnly.AllowDBNull = false;
                this.columnRedirectPassiveIPSecureOnly.DefaultValue = ((bool)(false));
                this.columnArchiveNavEnabled.AllowDBNull = false;
                this.columnArchiveNavEnabled.DefaultValue = ((bool)(false));
                this.InitClassHttp();
                InitClassSsh();
            }
        }

        public partial class SiteRow {
            public int MaxConnectionsPerUser {
                get {
                    try {
                        return ((int)(this[this.siteTable.MaxConnectionsPerUserColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'MaxConnectionsPerUser\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.MaxConnectionsPerUserColumn] = value;
                }
            }
            public int PortHTTP {
                get {
                    try {
                        return ((int)(this[this.siteTable.PortHTTPColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PortHTTP\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.PortHTTPColumn] = value;
                }
            }
            public int PortHTTPS {
                get {
                    try {
                        return ((int)(this[this.siteTable.PortHTTPSColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PortHTTPS\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.PortHTTPSColumn] = value;
                }
            }
            public bool HTTPEnabled {
                get {
                    try {
                        return ((bool)(this[this.siteTable.HTTPEnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'HTTPEnabled\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.HTTPEnabledColumn] = value;
                }
            }
            public bool HTTPSEnabled {
                get {
                    try {
                        return ((bool)(this[this.siteTable.HTTPSEnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'HTTPSEnabled\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.HTTPSEnabledColumn] = value;
                }
            }
            public bool HideProductVersion {
                get {
                    try {
                        return ((bool)(this[this.siteTable.HideProductVersionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'HideProductVersion\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.HideProductVersionColumn] = value;
                }
            }
            public bool AllowRemoteAdmin {
                get {
                    try {
                        return ((bool)(this[this.siteTable.AllowRemoteAdminColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AllowRemoteAdmin\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.AllowRemoteAdminColumn] = value;
                }
            }
            public bool ActiveModeDisabled {
                get {
                    try {
                        return ((bool)(this[this.siteTable.ActiveModeDisabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ActiveModeDisabled\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.ActiveModeDisabledColumn] = value;
                }
            }
            public bool RedirectPassiveIPSecureOnly {
                get {
                    try {
                        return ((bool)(this[this.siteTable.RedirectPassiveIPSecureOnlyColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'RedirectPassiveIPSecureOnly\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.RedirectPassiveIPSecureOnlyColumn] = value;
                }
            }
            public bool ArchiveNavEnabled {
                get {
                    return ((bool)(this[this.siteTable.ArchiveNavEnabledColumn]));
                }
                set {
                    this[this.siteTable.ArchiveNavEnabledColumn] = value;
                }
            }
            public string ArchiveNavSuffix {
                get {
                    try {
                        return ((string)(this[this.siteTable.ArchiveNavSuffixColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ArchiveNavSuffix\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.ArchiveNavSuffixColumn] = value;
                }
            }
            public bool IsArchiveNavSuffixNull() {
                return this.IsNull(this.siteTable.ArchiveNavSuffixColumn);
            }
            public NodeRow DefaultHomeDirRow {
                get {
                    return ((NodeRow)(this.GetParentRow(this.Table.ParentRelations["Site_DefaultHomeDir"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["Site_DefaultHomeDir"]);
                }
            }
            public bool IsMaxConnectionsPerUserNull() {
                return this.IsNull(this.siteTable.MaxConnectionsPerUserColumn);
            }
            public void SetMaxConnectionsPerUserNull() {
                this[this.siteTable.MaxConnectionsPerUserColumn] = global::System.Convert.DBNull;
            }
            public bool IsPortHTTPNull() {
                return this.IsNull(this.siteTable.PortHTTPColumn);
            }
            public void SetPortHTTPNull() {
                this[this.siteTable.PortHTTPColumn] = global::System.Convert.DBNull;
            }
            public bool IsPortHTTPSNull() {
                return this.IsNull(this.siteTable.PortHTTPSColumn);
            }
            public void SetPortHTTPSNull() {
                this[this.siteTable.PortHTTPSColumn] = global::System.Convert.DBNull;
            }
        }

        public partial class SiteRowChangeEvent {
            private SiteRow eventRow;
        }

        public delegate void GlobalRowChangeEventHandler(object sender, GlobalRowChangeEvent e);

        public partial class GlobalDataTable {
        }

        public partial class GlobalRow {
        }

        public partial class GlobalRowChangeEvent {
            private GlobalRow eventRow;
        }

        public delegate void IPFilterRowChangeEventHandler(object sender, IPFilterRowChangeEvent e);

        public partial class IPFilterDataTable {
        }

        public partial class IPFilterRow {
            private IPFilterDataTable iPFilterTable;
        }

        public partial class IPFilterRowChangeEvent {
            private IPFilterRow eventRow;
            private global::System.Data.DataRowAction eventAction;
        }

        public delegate void IPFilterRuleRowChangeEventHandler(object sender, IPFilterRuleRowChangeEvent e);

        public partial class IPFilterRuleDataTable {
            protected override void OnRowChanging(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.IPFilterRuleRowChanging != null)) {
                    this.IPFilterRuleRowChanging(this, new IPFilterRuleRowChangeEvent(((IPFilterRuleRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleting(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.IPFilterRuleRowDeleting != null)) {
                    this.IPFilterRuleRowDeleting(this, new IPFilterRuleRowChangeEvent(((IPFilterRuleRow)(e.Row)), e.Action));
                }
            }
            protected override void OnRowDeleted(global::System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.IPFilterRuleRowDeleted != null)) {
                    this.IPFilterRuleRowDeleted(this, new IPFilterRuleRowChangeEvent(((IPFilterRuleRow)(e.Row)), e.Action));
                }
            }
            public void RemoveIPFilterRuleRow(IPFilterRuleRow row) {
                this.Rows.Remove(row);
            }
        }

        public partial class IPFilterRuleRow : global::System.Data.DataRow {
            private IPFilterRuleDataTable iPFilterRuleTable;
            internal IPFilterRuleRow(global::System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.iPFilterRuleTable = ((IPFilterRuleDataTable)(this.Table));
            }
            public System.Guid IPFilterRuleID {
                get {
                    try {
                        return ((System.Guid)(this[this.iPFilterRuleTable.IPFilterRuleIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'IPFilterRuleID\' in table \'IPFilterRule\' is DBNull.", e);
                    }
                }
                set {
                    this[this.iPFilterRuleTable.IPFilterRuleIDColumn] = value;
                }
            }
            public System.Guid IPFilterID {
                get {
                    try {
                        return ((System.Guid)(this[this.iPFilterRuleTable.IPFilterIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'IPFilterID\' in table \'IPFilterRule\' is DBNull.", e);
                    }
                }
                set {
                    this[this.iPFilterRuleTable.IPFilterIDColumn] = value;
                }
            }
            public string Mask {
                get {
                    try {
                        return ((string)(this[this.iPFilterRuleTable.MaskColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Mask\' in table \'IPFilterRule\' is DBNull.", e);
                    }
                }
                set {
                    this[this.iPFilterRuleTable.MaskColumn] = value;
                }
            }
            public bool IsDeny {
                get {
                    try {
                        return ((bool)(this[this.iPFilterRuleTable.IsDenyColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'IsDeny\' in table \'IPFilterRule\' is DBNull.", e);
                    }
                }
                set {
                    this[this.iPFilterRuleTable.IsDenyColumn] = value;
                }
            }
            public System.DateTime CreatedTime {
                get {
                    try {
                        return ((System.DateTime)(this[this.iPFilterRuleTable.CreatedTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'CreatedTime\' in table \'IPFilterRule\' is DBNull.", e);
                    }
                }
                set {
                    this[this.iPFilterRuleTable.CreatedTimeColumn] = value;
                }
            }
            public System.DateTime ModifiedTime {
                get {
                    try {
                        return ((System.DateTime)(this[this.iPFilterRuleTable.ModifiedTimeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'ModifiedTime\' in table \'IPFilterRule\' is DBNull.", e);
                    }
                }
                set {
                    this[this.iPFilterRuleTable.ModifiedTimeColumn] = value;
                }
            }
            public IPFilterRow IPFilterRow {
                get {
                    return ((IPFilterRow)(this.GetParentRow(this.Table.ParentRelations["IPFilter_IPFilterRule"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["IPFilter_IPFilterRule"]);
                }
            }
            public bool IsModifiedTimeNull() {
                return this.IsNull(this.iPFilterRuleTable.ModifiedTimeColumn);
            }
            public void SetModifiedTimeNull() {
                this[this.iPFilterRuleTable.ModifiedTimeColumn] = global::System.Convert.DBNull;
            }
        }

        public partial class IPFilterRuleRowChangeEvent : global::System.EventArgs {
            private IPFilterRuleRow eventRow;
            private global::System.Data.DataRowAction eventAction;
            public IPFilterRuleRowChangeEvent(IPFilterRuleRow row, global::System.Data.DataRowAction action) {
                this.eventRow = row;
                this.eventAction = action;
            }
            public IPFilterRuleRow Row {
                get {
                    return this.eventRow;
                }
            }
            public global::System.Data.DataRowAction Action {
                get {
                    return this.eventAction;
                }
            }
        }

        private void InitClassMain() {
            this.tableChangeSet = new ChangeSetDataTable();
            base.Tables.Add(this.tableChangeSet);
            this.relationChangeSet_SiteUser = new global::System.Data.DataRelation("ChangeSet_SiteUser", new global::System.Data.DataColumn[] {this.tableChangeSet.ChangeSetIDColumn}, new global::System.Data.DataColumn[] {this.tableSiteUser.LastChangeIDColumn}, false);
            this.Relations.Add(this.relationChangeSet_SiteUser);
            this.relationChangeSet_Membership = new global::System.Data.DataRelation("ChangeSet_Membership", new global::System.Data.DataColumn[] {this.tableChangeSet.ChangeSetIDColumn}, new global::System.Data.DataColumn[] {this.tableMembership.LastChangeIDColumn}, false);
            this.Relations.Add(this.relationChangeSet_Membership);
            this.relationNode_Node = new global::System.Data.DataRelation("Node_Node", new global::System.Data.DataColumn[] {this.tableNode.NodeIDColumn}, new global::System.Data.DataColumn[] {this.tableNode.ParentNodeIDColumn}, false);
            this.Relations.Add(this.relationNode_Node);
            this.relationSite_DefaultHomeDir = new global::System.Data.DataRelation("Site_DefaultHomeDir", new global::System.Data.DataColumn[] {this.tableNode.NodeIDColumn}, new global::System.Data.DataColumn[] {this.tableSite.DefaultHomeDirIDColumn}, false);
            this.Relations.Add(this.relationSite_DefaultHomeDir);
            this.InitClassHttp();
            this.InitClassAuth();
            this.InitClassCluster();
            // A text column with no length of its own is unbounded (TEXT in config/schema.sql), as a
            // generated data set gives an nvarchar(max) column.
            foreach (global::System.Data.DataTable table in base.Tables)
                foreach (global::System.Data.DataColumn column in table.Columns)
                    if (column.DataType == typeof(string) && column.MaxLength < 0)
                        column.MaxLength = int.MaxValue;
        }
        internal void InitVarsMain(bool initTable) {
            this.tableChangeSet = ((ChangeSetDataTable)(base.Tables["ChangeSet"]));
            if (initTable && this.tableChangeSet != null) {
                this.tableChangeSet.InitVars();
            }
            this.relationChangeSet_SiteUser = this.Relations["ChangeSet_SiteUser"];
            this.relationChangeSet_Membership = this.Relations["ChangeSet_Membership"];
            this.relationNode_Node = this.Relations["Node_Node"];
            this.relationSite_DefaultHomeDir = this.Relations["Site_DefaultHomeDir"];
            this.InitVarsHttp();
            this.InitVarsAuth();
        }
        private ChangeSetDataTable tableChangeSet;
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
        public ChangeSetDataTable ChangeSet {
            get {
                return this.tableChangeSet;
            }
        }
        private global::System.Data.DataRelation relationChangeSet_SiteUser;
        private global::System.Data.DataRelation relationChangeSet_Membership;
        private global::System.Data.DataRelation relationNode_Node;
        private global::System.Data.DataRelation relationSite_DefaultHomeDir;
    }
}
