using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections;
namespace EnterpriseDT.Net.FtpServer.Config {
    public partial class ConfigDataSet : DataSet {

		#region Nested type: IPFilterRow
		[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
		public partial class IPFilterRow : DataRow {
			
			private IPFilterDataTable ipFilterTable;
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			internal IPFilterRow(DataRowBuilder rb) : 
					base(rb) {
				this.ipFilterTable = ((IPFilterDataTable)(this.Table));
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public Guid IPFilterID {
				get {
					return ((Guid)(this[this.ipFilterTable.IPFilterIDColumn]));
				}
				set {
					this[this.ipFilterTable.IPFilterIDColumn] = value;
				}
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public string Name {
				get {
					return ((string)(this[this.ipFilterTable.NameColumn]));
				}
				set {
					this[this.ipFilterTable.NameColumn] = value;
				}
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public bool IsDenyBeforeAllow {
				get {
					return ((bool)(this[this.ipFilterTable.IsDenyBeforeAllowColumn]));
				}
				set {
					this[this.ipFilterTable.IsDenyBeforeAllowColumn] = value;
				}
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public System.DateTime CreatedTime {
				get {
					return ((System.DateTime)(this[this.ipFilterTable.CreatedTimeColumn]));
				}
				set {
					this[this.ipFilterTable.CreatedTimeColumn] = value;
				}
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public System.DateTime ModifiedTime {
				get {
					try {
						return ((System.DateTime)(this[this.ipFilterTable.ModifiedTimeColumn]));
					}
					catch (InvalidCastException e) {
						throw new StrongTypingException("The value for column \'ModifiedTime\' in table \'IPFilter\' is DBNull.", e);
					}
				}
				set {
					this[this.ipFilterTable.ModifiedTimeColumn] = value;
				}
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public bool IsModifiedTimeNull() {
				return this.IsNull(this.ipFilterTable.ModifiedTimeColumn);
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public void SetModifiedTimeNull() {
				this[this.ipFilterTable.ModifiedTimeColumn] = System.Convert.DBNull;
			}

			#region ToString
			public override string ToString() 
			{
				IPFilterRuleRow[] children = this.GetIPFilterRuleRows();
				if(children == null || children.Length == 0) 
				{
                    return MacroConstants.MacroNames.AllowAllLabel;
				}
				
				if(children.Length == 1)
				{
					return children[0].ToString();
				}
				
                return MacroConstants.MacroNames.CustomLabel;
			}
			#endregion
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public SiteRow[] GetSiteRows() {
				if ((this.Table.ChildRelations["Site_IPFilter"] == null)) {
					return new SiteRow[0];
				}
				else {
					return ((SiteRow[])(base.GetChildRows(this.Table.ChildRelations["Site_IPFilter"])));
				}
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public IPFilterRuleRow[] GetIPFilterRuleRows() {
				if ((this.Table.ChildRelations["IPFilter_IPFilterRule"] == null)) {
					return new IPFilterRuleRow[0];
				}
				else {
					return ((IPFilterRuleRow[])(base.GetChildRows(this.Table.ChildRelations["IPFilter_IPFilterRule"])));
				}
			}
		}
		#endregion
		
		#region Nested type: GroupRowChangeEvent
		[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
		public partial class GroupRowChangeEvent : EventArgs {
			
			private GroupRow groupRow;
			
			private DataRowAction rowAction;
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public GroupRowChangeEvent(GroupRow row, DataRowAction action) {
				this.groupRow = row;
				this.rowAction = action;
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public GroupRow Row {
				get {
					return this.groupRow;
				}
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public DataRowAction Action {
				get {
					return this.rowAction;
				}
			}
		}
		#endregion
		
		#region Nested type: IPFilterRowChangeEvent
		[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
		public partial class IPFilterRowChangeEvent : EventArgs {
			
			private IPFilterRow ipFilterRow;
			
			private DataRowAction rowAction;
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public IPFilterRowChangeEvent(IPFilterRow row, DataRowAction action) {
				this.ipFilterRow = row;
				this.rowAction = action;
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public IPFilterRow Row {
				get {
					return this.ipFilterRow;
				}
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public DataRowAction Action {
				get {
					return this.rowAction;
				}
			}
		}
		#endregion
		
		#region Nested type: IPFilterDataTable
		[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
		[Serializable()]
		[XmlSchemaProvider("GetTypedTableSchema")]
		public partial class IPFilterDataTable : DataTable, System.Collections.IEnumerable {
			
			private DataColumn columnIPFilterID;
			
			private DataColumn columnName;
			
			private DataColumn columnIsDenyBeforeAllow;
			
			private DataColumn columnCreatedTime;
			
			private DataColumn columnModifiedTime;
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public IPFilterDataTable() {
				this.TableName = "IPFilter";
				this.BeginInit();
				this.InitClass();
				this.EndInit();
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			internal IPFilterDataTable(DataTable table) {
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
			protected IPFilterDataTable(SerializationInfo info, StreamingContext context) : 
					base(info, context) {
				this.InitVars();
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public DataColumn IPFilterIDColumn {
				get {
					return this.columnIPFilterID;
				}
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public DataColumn NameColumn {
				get {
					return this.columnName;
				}
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public DataColumn IsDenyBeforeAllowColumn {
				get {
					return this.columnIsDenyBeforeAllow;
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
			[Browsable(false)]
			public int Count {
				get {
					return this.Rows.Count;
				}
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public IPFilterRow this[int index] {
				get {
					return ((IPFilterRow)(this.Rows[index]));
				}
			}
			public event IPFilterRowChangeEventHandler IPFilterRowChanging;
			
			public event IPFilterRowChangeEventHandler IPFilterRowChanged;
			
			public event IPFilterRowChangeEventHandler IPFilterRowDeleting;
			
			public event IPFilterRowChangeEventHandler IPFilterRowDeleted;
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public void AddIPFilterRow(IPFilterRow row) {
				this.Rows.Add(row);
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public IPFilterRow AddIPFilterRow(System.Guid IPFilterID, string Name, bool IsDenyBeforeAllow, System.DateTime CreatedTime, System.DateTime ModifiedTime) {
				IPFilterRow rowIPFilterRow = ((IPFilterRow)(this.NewRow()));
				object[] columnValuesArray = new object[] {
						IPFilterID,
						Name,
						IsDenyBeforeAllow,
						CreatedTime,
						ModifiedTime};
				rowIPFilterRow.ItemArray = columnValuesArray;
				this.Rows.Add(rowIPFilterRow);
				return rowIPFilterRow;
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public IPFilterRow FindByIPFilterID(System.Guid IPFilterID) {
				return ((IPFilterRow)(this.Rows.Find(new object[] {
							IPFilterID})));
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public virtual IEnumerator GetEnumerator() {
				return this.Rows.GetEnumerator();
			}

			#region TypedTableBase
			[DebuggerNonUserCode()]
			public override DataTable Clone() 
			{
				IPFilterDataTable cln = ((IPFilterDataTable)(base.Clone()));
				cln.InitVars();
				return cln;
			}
		
			[DebuggerNonUserCode()]
			protected override DataTable CreateInstance() 
			{
				return new IPFilterDataTable();
			}
		
			[DebuggerNonUserCode()]
			internal void InitVars() 
			{
				this.columnIPFilterID = base.Columns["IPFilterID"];
				this.columnName = base.Columns["Name"];
				this.columnIsDenyBeforeAllow = base.Columns["IsDenyBeforeAllow"];
				this.columnCreatedTime = base.Columns["CreatedTime"];
				this.columnModifiedTime = base.Columns[MODIFIED_TIME];
			}
		
			[DebuggerNonUserCode()]
			private void InitClass() 
			{
				this.columnIPFilterID = new DataColumn("IPFilterID", typeof(System.Guid), null, MappingType.Element);
				base.Columns.Add(this.columnIPFilterID);
				this.columnName = new DataColumn("Name", typeof(string), null, MappingType.Element);
				base.Columns.Add(this.columnName);
				this.columnIsDenyBeforeAllow = new DataColumn("IsDenyBeforeAllow", typeof(bool), null, MappingType.Element);
				base.Columns.Add(this.columnIsDenyBeforeAllow);
				this.columnCreatedTime = new DataColumn("CreatedTime", typeof(System.DateTime), null, MappingType.Element);
				base.Columns.Add(this.columnCreatedTime);
				this.columnModifiedTime = new DataColumn(MODIFIED_TIME, typeof(System.DateTime), null, MappingType.Element);
				base.Columns.Add(this.columnModifiedTime);
				this.Constraints.Add(new UniqueConstraint("Constraint1", new DataColumn[] {
								this.columnName}, false));
				this.Constraints.Add(new UniqueConstraint("Constraint2", new DataColumn[] {
								this.columnIPFilterID}, true));
				this.columnIPFilterID.AllowDBNull = false;
				this.columnIPFilterID.Unique = true;
				this.columnName.AllowDBNull = false;
				this.columnName.Unique = true;
				this.columnName.MaxLength = 100;
				this.columnIsDenyBeforeAllow.AllowDBNull = false;
				this.columnCreatedTime.AllowDBNull = false;
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public IPFilterRow NewIPFilterRow() 
			{
				return ((IPFilterRow)(this.NewRow()));
			}
		
			[DebuggerNonUserCode()]
			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) 
			{
				return new IPFilterRow(builder);
			}
		
			[DebuggerNonUserCode()]
			protected override System.Type GetRowType() 
			{
				return typeof(IPFilterRow);
			}

			[DebuggerNonUserCode()]
			protected override void OnRowChanged(DataRowChangeEventArgs e) 
			{
				base.OnRowChanged(e);
				if ((this.IPFilterRowChanged != null)) 
				{
					this.IPFilterRowChanged(this, new IPFilterRowChangeEvent(((IPFilterRow)(e.Row)), e.Action));
				}
			}
		
			[DebuggerNonUserCode()]
			protected override void OnRowChanging(DataRowChangeEventArgs e) 
			{
				base.OnRowChanging(e);
				if ((this.IPFilterRowChanging != null)) 
				{
					this.IPFilterRowChanging(this, new IPFilterRowChangeEvent(((IPFilterRow)(e.Row)), e.Action));
				}
			}
		
			[DebuggerNonUserCode()]
			protected override void OnRowDeleted(DataRowChangeEventArgs e) 
			{
				base.OnRowDeleted(e);
				if ((this.IPFilterRowDeleted != null)) {
					this.IPFilterRowDeleted(this, new IPFilterRowChangeEvent(((IPFilterRow)(e.Row)), e.Action));
				}
			}
		
			[DebuggerNonUserCode()]
			protected override void OnRowDeleting(DataRowChangeEventArgs e) 
			{
				base.OnRowDeleting(e);
				if ((this.IPFilterRowDeleting != null)) 
				{
					this.IPFilterRowDeleting(this, new IPFilterRowChangeEvent(((IPFilterRow)(e.Row)), e.Action));
				}
			}
		
			[DebuggerNonUserCode()]
			public void RemoveIPFilterRow(IPFilterRow row) 
			{
				this.Rows.Remove(row);
			}
		
			[DebuggerNonUserCode()]
			public static XmlSchemaComplexType GetTypedTableSchema(XmlSchemaSet xs) 
			{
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
				attribute2.FixedValue = "IPFilterDataTable";
				type.Attributes.Add(attribute2);
				type.Particle = sequence;
				XmlSchema dsSchema = ds.GetSchemaSerializable();
				if (xs.Contains(dsSchema.TargetNamespace)) {
					MemoryStream s1 = new MemoryStream();
					MemoryStream s2 = new MemoryStream();
					try {
						XmlSchema schema = null;
						dsSchema.Write(s1);
						for (IEnumerator schemas = xs.Schemas(dsSchema.TargetNamespace).GetEnumerator(); schemas.MoveNext(); ) {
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
			#endregion
		}
		#endregion
		
		#region Nested type: IPFilterRuleDataTable
		[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
		[Serializable()]
		[XmlSchemaProvider("GetTypedTableSchema")]
		public partial class IPFilterRuleDataTable : DataTable, System.Collections.IEnumerable {
			
			private DataColumn columnIPFilterRuleID;
			
			private DataColumn columnIPFilterID;
			
			private DataColumn columnMask;
			
			private DataColumn columnIsDeny;
			
			private DataColumn columnCreatedTime;
			
			private DataColumn columnModifiedTime;
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public IPFilterRuleDataTable() {
				this.TableName = "IPFilterRule";
				this.BeginInit();
				this.InitClass();
				this.EndInit();
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			internal IPFilterRuleDataTable(DataTable table) {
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
			protected IPFilterRuleDataTable(SerializationInfo info, StreamingContext context) : 
					base(info, context) {
				this.InitVars();
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public DataColumn IPFilterRuleIDColumn {
				get {
					return this.columnIPFilterRuleID;
				}
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public DataColumn IPFilterIDColumn {
				get {
					return this.columnIPFilterID;
				}
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public DataColumn MaskColumn {
				get {
					return this.columnMask;
				}
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public DataColumn IsDenyColumn {
				get {
					return this.columnIsDeny;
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
			[Browsable(false)]
			public int Count {
				get {
					return this.Rows.Count;
				}
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public IPFilterRuleRow this[int index] {
				get {
					return ((IPFilterRuleRow)(this.Rows[index]));
				}
			}
			public event IPFilterRuleRowChangeEventHandler IPFilterRuleRowChanging;
			
			public event IPFilterRuleRowChangeEventHandler IPFilterRuleRowChanged;
			
			public event IPFilterRuleRowChangeEventHandler IPFilterRuleRowDeleting;
			
			public event IPFilterRuleRowChangeEventHandler IPFilterRuleRowDeleted;
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public void AddIPFilterRuleRow(IPFilterRuleRow row) {
				this.Rows.Add(row);
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public IPFilterRuleRow AddIPFilterRuleRow(System.Guid IPFilterRuleID, IPFilterRow parentIPFilterRowByIPFilter_IPFilterRule, string Mask, bool IsDeny, System.DateTime CreatedTime, System.DateTime ModifiedTime) {
				IPFilterRuleRow rowIPFilterRuleRow = ((IPFilterRuleRow)(this.NewRow()));
				object[] columnValuesArray = new object[] {
						IPFilterRuleID,
						null,
						Mask,
						IsDeny,
						CreatedTime,
						ModifiedTime};
				if ((parentIPFilterRowByIPFilter_IPFilterRule != null)) {
					columnValuesArray[1] = parentIPFilterRowByIPFilter_IPFilterRule[0];
				}
				rowIPFilterRuleRow.ItemArray = columnValuesArray;
				this.Rows.Add(rowIPFilterRuleRow);
				return rowIPFilterRuleRow;
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public IPFilterRuleRow FindByIPFilterRuleID(System.Guid IPFilterRuleID) {
				return ((IPFilterRuleRow)(this.Rows.Find(new object[] {
							IPFilterRuleID})));
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public virtual IEnumerator GetEnumerator() {
				return this.Rows.GetEnumerator();
			}
			
			#region TypedTableBase
			[DebuggerNonUserCode()]
			public override DataTable Clone() 
			{
				IPFilterRuleDataTable cln = ((IPFilterRuleDataTable)(base.Clone()));
				cln.InitVars();
				return cln;
			}
		
			[DebuggerNonUserCode()]
			protected override DataTable CreateInstance() 
			{
				return new IPFilterRuleDataTable();
			}
		
			[DebuggerNonUserCode()]
			internal void InitVars() 
			{
				this.columnIPFilterRuleID = base.Columns["IPFilterRuleID"];
				this.columnIPFilterID = base.Columns["IPFilterID"];
				this.columnMask = base.Columns["Mask"];
				this.columnIsDeny = base.Columns["IsDeny"];
				this.columnCreatedTime = base.Columns["CreatedTime"];
				this.columnModifiedTime = base.Columns[MODIFIED_TIME];
			}
		
			[DebuggerNonUserCode()]
			private void InitClass() 
			{
				this.columnIPFilterRuleID = new DataColumn("IPFilterRuleID", typeof(System.Guid), null, MappingType.Element);
				base.Columns.Add(this.columnIPFilterRuleID);
				this.columnIPFilterID = new DataColumn("IPFilterID", typeof(System.Guid), null, MappingType.Element);
				base.Columns.Add(this.columnIPFilterID);
				this.columnMask = new DataColumn("Mask", typeof(string), null, MappingType.Element);
				base.Columns.Add(this.columnMask);
				this.columnIsDeny = new DataColumn("IsDeny", typeof(bool), null, MappingType.Element);
				base.Columns.Add(this.columnIsDeny);
				this.columnCreatedTime = new DataColumn("CreatedTime", typeof(System.DateTime), null, MappingType.Element);
				base.Columns.Add(this.columnCreatedTime);
				this.columnModifiedTime = new DataColumn(MODIFIED_TIME, typeof(System.DateTime), null, MappingType.Element);
				base.Columns.Add(this.columnModifiedTime);
				this.Constraints.Add(new UniqueConstraint("Constraint2", new DataColumn[] {
								this.columnIPFilterRuleID}, true));
				this.columnIPFilterRuleID.AllowDBNull = false;
				this.columnIPFilterRuleID.Unique = true;
				this.columnIPFilterID.AllowDBNull = false;
				this.columnMask.AllowDBNull = false;
				this.columnMask.MaxLength = 30;
				this.columnIsDeny.AllowDBNull = false;
				this.columnCreatedTime.AllowDBNull = false;
			}
			
			[System.Diagnostics.DebuggerNonUserCodeAttribute()]
			public IPFilterRuleRow NewIPFilterRuleRow() 
			{
				return ((IPFilterRuleRow)(this.NewRow()));
			}
		
			[DebuggerNonUserCode()]
			protected override DataRow NewRowFromBuilder(DataRowBuilder builder) 
			{
				return new IPFilterRuleRow(builder);
			}
		
			[DebuggerNonUserCode()]
			protected override System.Type GetRowType() 
			{
				return typeof(IPFilterRuleRow);
			}
		
			[DebuggerNonUserCode()]
			protected override void OnRowChanged(DataRowChangeEventArgs e) 
			{
				base.OnRowChanged(e);
				if ((this.IPFilterRuleRowChanged != null)) 
				{
					this.IPFilterRuleRowChanged(this, new IPFilterRuleRowChangeEvent(((IPFilterRuleRow)(e.Row)), e.Action));
				}
			}
			#endregion
		}
		#endregion
	}
}
