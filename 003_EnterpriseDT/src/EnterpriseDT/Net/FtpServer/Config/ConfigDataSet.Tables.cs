/*
 * Holds the FTP server's configuration as a typed DataSet of named tables (groups, users, sites,
 * nodes, plug-ins, IP filters, messages and more) and the relations between them. InitVars binds
 * each typed table field and relation field to the entry of the same name in Tables and Relations.
 * It must run again whenever those collections are rebuilt, as Clone and ReadXmlSerializable do.
 * Helper members read the server ID from the first RuntimeVariable row, look up message text by
 * message and language ID, check passwords against a length rule and a whitespace rule, and
 * encrypt or decrypt strings with the administrative password stored by SetAdminPassword.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Xml.Serialization;
using EnterpriseDT.Net.Ftp;

namespace EnterpriseDT.Net.FtpServer.Config {
	
	/// <summary>
	///Represents a strongly typed in-memory cache of data.
	///</summary>
	public partial class ConfigDataSet : System.Data.DataSet {

		/// <summary>
		/// Password handed to PasswordCipher by Encrypt and Decrypt. It is assigned by
		/// SetAdminPassword and holds null until that runs.
		/// </summary>
		private string adminPassword;

		/// <summary>
		/// Typed table references, filled by InitVars from Tables by name. Each stays null when the
		/// dataset holds no table of that name, so callers of the matching property must allow for
		/// null.
		/// </summary>
		private GroupDataTable tableGroup;
		
		private MembershipDataTable tableMembership;
		
		private LanguageDataTable tableLanguage;
		
		private LanguageMessageDataTable tableLanguageMessage;
		
		private MessageDataTable tableMessage;
		
		private PlugInDataTable tablePlugIn;
		
		private UserDataTable tableUser;
		
		private PlugInTypeDataTable tablePlugInType;
		
		private NodeTypeDataTable tableNodeType;
		
		private AuthenticationTypeDataTable tableAuthenticationType;
		
		private AuthorizationTypeDataTable tableAuthorizationType;
		
		private ServerDataTable tableServer;
		
		private ServerSiteDataTable tableServerSite;
		
		private SiteUserDataTable tableSiteUser;
		
		private SiteDataTable tableSite;
		
		private ListingFormatDataTable tableListingFormat;
		
		private NodeDataTable tableNode;
		
		private VersionDataTable tableVersion;

        private GlobalDataTable tableGlobal;
		
		private IPFilterDataTable tableIPFilter;
		
		private IPFilterRuleDataTable tableIPFilterRule;
		
		private GroupPlugInPermissionDataTable tableGroupPlugInPermission;
		
		private UserPlugInPermissionDataTable tableUserPlugInPermission;
		
		private RuntimeVariableDataTable tableRuntimeVariable;
		
		/// <summary>
		/// Relation references, filled by InitVars from Relations by name. Each is null when no
		/// relation with that name exists.
		/// </summary>
		private DataRelation relationFK_Group_Membership;

		private DataRelation relationFK_User_Membership;
		
		private DataRelation relationLanguage_LanguageMessage;
		
		private DataRelation relationMessage_LanguageMessage;
		
		private DataRelation relationPlugInType_PlugIn;
		
		private DataRelation relationAuthorizationType_User;
		
		private DataRelation relationUserType_User;
		
		private DataRelation relationLanguage_User;
		
		private DataRelation relationFK_PlugIn_NodeType;
		
		private DataRelation relationFK_Site_ServerSite;
		
		private DataRelation relationFK_Server_ServerSite;
		
		private DataRelation relationFK_User_SiteUser;
		
		private DataRelation relationFK_Site_SiteUser;
		
		private DataRelation relationSiteUser_Node;
		
		private DataRelation relationFK_User_Site;
		
		private DataRelation relationFK_ListingFormat_Site;
		
		private DataRelation relationNode_User;
		
		private DataRelation relationNodeType_Node;
		
		private DataRelation relationNode_Group;
		
		private DataRelation relationFK_Group_GroupPlugInPermission;
		
		private DataRelation relationFK_PlugIn_GroupPlugInPermission;
		
		private DataRelation relationFK_PlugIn_UserPlugInPermission;
		
		private DataRelation relationFK_User_UserPlugInPermission;

        private DataRelation relationSite_IPFilter;
		
		private DataRelation relationIPFilter_IPFilterRule;
		/// <summary>
		/// Starts as IncludeSchema. Clone copies it to the new instance, and the property exposes
		/// it to the designer.
		/// </summary>
		private global::System.Data.SchemaSerializationMode _schemaSerializationMode = global::System.Data.SchemaSerializationMode.IncludeSchema;

        /// <summary>
        /// The unique ID of this FTP server
        /// </summary>
        public Guid ServerID { 
            get { 
                // Casts the ServerID of the first runtime row to Guid. When the RuntimeVariable
                // table is missing or empty, GetRuntimeRow throws ConfigException, so this getter
                // fails until a runtime row has been loaded.
                return ((Guid)(GetRuntimeRow().ServerID)); 
            } 
        }


        /// <summary>
        /// Renders a column's default value as text, and returns null when the column has no
        /// default (null or DBNull). A string default is wrapped in one backslash on each side, so
        /// abc gives \abc\. Booleans become 0 or 1, and ints use ToString, so 42 gives 42. DateTime
        /// and Guid columns, and any other type, throw NotImplementedException naming the column or
        /// type instead of returning text.
        /// </summary>
        private static string GetDefaultValue(DataColumn c) {
			if (c.DefaultValue == null || c.DefaultValue == DBNull.Value) {
				return null;
			}
			
			if (c.DataType == typeof(string)) {
				return "\\" + c.DefaultValue + "\\";
			}
			
			if (c.DataType == typeof(bool)) {
				bool booleanValue = ((bool)(c.DefaultValue));
				if (booleanValue == false) {
					return "0";
				}
				else {
					return "1";
				}
			}
			
			if (c.DataType == typeof(int)) {
				return c.DefaultValue.ToString();
			}
			
			// These throws come after the no-default check, so a DateTime or Guid column throws
			// only when it actually has a default value.
			if (c.DataType == typeof(DateTime)) {
				throw new NotImplementedException("Default values for datetime not implemented: " + c.ColumnName);
			}
			
			if (c.DataType == typeof(Guid)) {
				throw new NotImplementedException("Default values for uniqueidentifier not implemented: " + c.ColumnName);
			}

			// Reached for any type not handled above, such as long or decimal, and reports the CLR
			// type name rather than the column name.
			throw new NotImplementedException("Unsupported type: " + c.DataType.Name);
		}

		/// <summary>
		/// Retrieve the text for the given message ID,
		/// or null if not found.
		/// </summary>
		public string GetMessage(string languageID, string messageID) {
			// Only messageID is checked. A null languageID goes to the lookup unchanged. This
			// ArgumentNullException is built without a parameter name.
			if (messageID == null) {
				throw new ArgumentNullException();
			}

			// Finds the LanguageMessage row keyed on the pair of IDs. The lookup takes the message
			// ID first, the reverse of this method's own parameter order, so take care when
			// editing either call.
			ConfigDataSet.LanguageMessageRow languageMessageRow = 
				LanguageMessage.FindByMessageIDLanguageID(messageID, languageID);
			// A missing pair gives null rather than falling back to another language, so callers
			// must be ready for null text.
			if (languageMessageRow == null) {
				return null;
			}
			else {
				return languageMessageRow.Text;
			}
		}

		/// <summary>
		/// Replaces the password used by Encrypt and Decrypt. Both read the field at the moment
		/// they run, so whatever was set last is what they use.
		/// </summary>
		internal void SetAdminPassword(string password) {
			adminPassword = password;
		}

		/// <summary>
		/// Encrypt a string using the current administrative password
		/// </summary>
		internal byte[] Encrypt(string plainText) {
			// Passes the text and the current adminPassword to PasswordCipher and returns its
			// bytes unchanged. Decrypt is the matching call and reads the same field.
			return PasswordCipher.Encrypt(plainText, adminPassword);
		}

		/// <summary>
		/// Decrypt a byte[] using the current administrative password
		/// </summary>
		internal string Decrypt(byte[] encryptedBytes) {
			// Passes the bytes and the current adminPassword to PasswordCipher and returns its
			// string unchanged.
			return PasswordCipher.Decrypt(encryptedBytes, adminPassword);
		}

		/// <summary>
		/// Check that the password is valid.
		/// Return an error message, or null if the password is valid.
		/// </summary>
		internal string ValidatePassword(string password) {
			// ApplyPasswordPolicy gates only the minimum-length rule; the whitespace rule below
			// applies either way. Length is measured after trimming. With the policy on, "abc  "
			// trims to length 3 and fails here before the whitespace check is reached.
			if (ApplyPasswordPolicy) {
				if (password.Trim().Length < 6) {
					// The limit 6 is written twice, once in the test and once in the message, so
					// both must be changed together.
					return "The password must be at least " + 6 + " characters.";
				}
			}

			// Rejects leading or trailing whitespace; inner spaces are allowed. For example, "
			// abcdef" trims to length 6 and passes the length rule, but differs from its trimmed
			// form and fails here. A null password throws NullReferenceException from Trim instead
			// of returning a message.
			if (password.Trim() != password) {
				return "Password cannot have spaces at the end or the beginning.";
			}

			// Null means valid; any non-null result is the reason text shown for rejection.
			return null;
		}

		/// <summary>
		/// Always returns row 0; any later rows in RuntimeVariable are ignored. The null test
		/// covers a dataset that has no RuntimeVariable table, because InitVars leaves the field
		/// null in that case. The count test covers a table that exists but holds no rows.
		/// </summary>
		private RuntimeVariableRow GetRuntimeRow() {
			if (RuntimeVariable == null || RuntimeVariable.Count == 0) {
				throw new ConfigException("Runtime variable not set: ServerID");
			}
			return RuntimeVariable[0];
		}

		/// <summary>
		/// Each typed table property returns the field cached by InitVars, not a fresh lookup in
		/// Tables. If Tables changes without InitVars running again, these properties go stale or
		/// stay null. Browsable(false) keeps them out of property grids. Content visibility tells
		/// the designer to serialize the table's contents rather than the reference.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public GroupDataTable Group {
			get {
				return this.tableGroup;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public MembershipDataTable Membership {
			get {
				return this.tableMembership;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public LanguageDataTable Language {
			get {
				return this.tableLanguage;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public LanguageMessageDataTable LanguageMessage {
			get {
				return this.tableLanguageMessage;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public MessageDataTable Message {
			get {
				return this.tableMessage;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public PlugInDataTable PlugIn {
			get {
				return this.tablePlugIn;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public UserDataTable User {
			get {
				return this.tableUser;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public PlugInTypeDataTable PlugInType {
			get {
				return this.tablePlugInType;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public NodeTypeDataTable NodeType {
			get {
				return this.tableNodeType;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public AuthenticationTypeDataTable AuthenticationType {
			get {
				return this.tableAuthenticationType;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public AuthorizationTypeDataTable AuthorizationType {
			get {
				return this.tableAuthorizationType;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public ServerDataTable Server {
			get {
				return this.tableServer;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public ServerSiteDataTable ServerSite {
			get {
				return this.tableServerSite;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public SiteUserDataTable SiteUser {
			get {
				return this.tableSiteUser;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public SiteDataTable Site {
			get {
				return this.tableSite;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public ListingFormatDataTable ListingFormat {
			get {
				return this.tableListingFormat;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public NodeDataTable Node {
			get {
				return this.tableNode;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public VersionDataTable Version {
			get {
				return this.tableVersion;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public GlobalDataTable Global {
			get {
				return this.tableGlobal;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public IPFilterDataTable IPFilter {
			get {
				return this.tableIPFilter;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public IPFilterRuleDataTable IPFilterRule {
			get {
				return this.tableIPFilterRule;
			}
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public GroupPlugInPermissionDataTable GroupPlugInPermission {
			get {
				return this.tableGroupPlugInPermission;
			}
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public UserPlugInPermissionDataTable UserPlugInPermission {
			get {
				return this.tableUserPlugInPermission;
			}
		}
		
		/// <summary>
		/// Backs GetRuntimeRow and so ServerID; it is null until InitVars finds a table named
		/// RuntimeVariable.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(false)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Content)]
		public RuntimeVariableDataTable RuntimeVariable {
			get {
				return this.tableRuntimeVariable;
			}
		}
		
		/// <summary>
		/// Visible and browsable so the mode can be set at design time. ReadXmlSerializable chooses
		/// its branch from the mode found in the reader, not from this value.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.Browsable(true)]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public override global::System.Data.SchemaSerializationMode SchemaSerializationMode {
			get {
				return this._schemaSerializationMode;
			}
			set {
				this._schemaSerializationMode = value;
			}
		}
		
		/// <summary>
		/// Re-exposes the base collection with Hidden visibility, so the designer does not
		/// serialize the raw collection alongside the typed properties.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public new DataTableCollection Tables {
			get {
				return base.Tables;
			}
		}
		
		/// <summary>
		/// Same as Tables: the base collection, hidden from designer serialization.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public new DataRelationCollection Relations {
			get {
				return base.Relations;
			}
		}

		/// <summary>
		/// Runs InitClass between BeginInit and EndInit, so the schema is set up as one
		/// initialization of the dataset.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		protected override void InitializeDerivedDataSet() {
			this.BeginInit();
			this.InitClass();
			this.EndInit();
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		public override DataSet Clone() {
			// The base Clone copies the schema into a new ConfigDataSet, but the new object's
			// typed table and relation fields are not yet bound to its own copies.
			ConfigDataSet cln = ((ConfigDataSet)(base.Clone()));
			// Without this call, the clone's typed properties would be null or unset even though
			// its Tables hold the copied schema.
			cln.InitVars();
			// The mode lives in a plain field, so it is copied by hand.
			cln.SchemaSerializationMode = this.SchemaSerializationMode;
			return cln;
		}
		
		/// <summary>
		/// Returning false here and in ShouldSerializeRelations keeps the designer from serializing
		/// the raw collections; the typed table properties carry the content instead.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		protected override bool ShouldSerializeTables() {
			return false;
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		protected override bool ShouldSerializeRelations() {
			return false;
		}
		
		/// <summary>
		/// Rebuilds the dataset from XML serialization. When the payload carries its schema, the
		/// dataset is cleared, the XML is read into a plain DataSet, and each known table found
		/// there is wrapped in its typed class and added before the data is merged in. Otherwise
		/// the XML is read straight into the existing schema. Both paths end in InitVars so the
		/// typed fields point at the resulting tables.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		protected override void ReadXmlSerializable(System.Xml.XmlReader reader) {
			if ((this.DetermineSchemaSerializationMode(reader) == global::System.Data.SchemaSerializationMode.IncludeSchema)) {
				// Drops the current tables and relations so the schema read from the payload
				// replaces the existing one rather than adding to it.
				this.Reset();
				DataSet ds = new DataSet();
				// Reading into an untyped DataSet first lets the code inspect which tables the
				// payload contains before choosing typed classes.
				ds.ReadXml(reader);
				// Each table is added only when the payload has one of that exact name. An absent
				// table leaves its typed field null after InitVars. Any table with another name is
				// not added here, but the Merge below adds it as a plain DataTable.
				if ((ds.Tables["Group"] != null)) {
					base.Tables.Add(new GroupDataTable(ds.Tables["Group"]));
				}
				if ((ds.Tables["Membership"] != null)) {
					base.Tables.Add(new MembershipDataTable(ds.Tables["Membership"]));
				}
				if ((ds.Tables["Language"] != null)) {
					base.Tables.Add(new LanguageDataTable(ds.Tables["Language"]));
				}
				if ((ds.Tables["LanguageMessage"] != null)) {
					base.Tables.Add(new LanguageMessageDataTable(ds.Tables["LanguageMessage"]));
				}
				if ((ds.Tables["Message"] != null)) {
					base.Tables.Add(new MessageDataTable(ds.Tables["Message"]));
				}
				if ((ds.Tables["PlugIn"] != null)) {
					base.Tables.Add(new PlugInDataTable(ds.Tables["PlugIn"]));
				}
				if ((ds.Tables["User"] != null)) {
					base.Tables.Add(new UserDataTable(ds.Tables["User"]));
				}
				if ((ds.Tables["PlugInType"] != null)) {
					base.Tables.Add(new PlugInTypeDataTable(ds.Tables["PlugInType"]));
				}
				if ((ds.Tables["NodeType"] != null)) {
					base.Tables.Add(new NodeTypeDataTable(ds.Tables["NodeType"]));
				}
				if ((ds.Tables["AuthenticationType"] != null)) {
					base.Tables.Add(new AuthenticationTypeDataTable(ds.Tables["AuthenticationType"]));
				}
				if ((ds.Tables["AuthorizationType"] != null)) {
					base.Tables.Add(new AuthorizationTypeDataTable(ds.Tables["AuthorizationType"]));
				}
				if ((ds.Tables["Server"] != null)) {
					base.Tables.Add(new ServerDataTable(ds.Tables["Server"]));
				}
				if ((ds.Tables["ServerSite"] != null)) {
					base.Tables.Add(new ServerSiteDataTable(ds.Tables["ServerSite"]));
				}
				if ((ds.Tables["SiteUser"] != null)) {
					base.Tables.Add(new SiteUserDataTable(ds.Tables["SiteUser"]));
				}
				if ((ds.Tables["Site"] != null)) {
					base.Tables.Add(new SiteDataTable(ds.Tables["Site"]));
				}
				if ((ds.Tables["ListingFormat"] != null)) {
					base.Tables.Add(new ListingFormatDataTable(ds.Tables["ListingFormat"]));
				}
				if ((ds.Tables["Node"] != null)) {
					base.Tables.Add(new NodeDataTable(ds.Tables["Node"]));
				}
				if ((ds.Tables["Version"] != null)) {
					base.Tables.Add(new VersionDataTable(ds.Tables["Version"]));
				}
				if ((ds.Tables["Global"] != null)) {
					base.Tables.Add(new GlobalDataTable(ds.Tables["Global"]));
				}
				if ((ds.Tables["IPFilter"] != null)) {
					base.Tables.Add(new IPFilterDataTable(ds.Tables["IPFilter"]));
				}
				if ((ds.Tables["IPFilterRule"] != null)) {
					base.Tables.Add(new IPFilterRuleDataTable(ds.Tables["IPFilterRule"]));
				}
				if ((ds.Tables["GroupPlugInPermission"] != null)) {
					base.Tables.Add(new GroupPlugInPermissionDataTable(ds.Tables["GroupPlugInPermission"]));
				}
				if ((ds.Tables["UserPlugInPermission"] != null)) {
					base.Tables.Add(new UserPlugInPermissionDataTable(ds.Tables["UserPlugInPermission"]));
				}
				if ((ds.Tables["RuntimeVariable"] != null)) {
					base.Tables.Add(new RuntimeVariableDataTable(ds.Tables["RuntimeVariable"]));
				}
				// Dataset-level settings are copied before the merge, so EnforceConstraints from
				// the payload is already in force while rows are merged.
				this.DataSetName = ds.DataSetName;
				this.Prefix = ds.Prefix;
				this.Namespace = ds.Namespace;
				this.Locale = ds.Locale;
				this.CaseSensitive = ds.CaseSensitive;
				this.EnforceConstraints = ds.EnforceConstraints;
				// The typed tables already exist, so Merge fills them with rows instead of
				// creating untyped ones. preserveChanges false lets the incoming values win.
				// MissingSchemaAction.Add brings in any columns or tables the typed classes lack.
				this.Merge(ds, false, System.Data.MissingSchemaAction.Add);
				// Binds the typed table and relation fields to what the rebuild produced.
				this.InitVars();
			}
			else {
				// With no schema in the payload, the existing schema must already match the
				// incoming data, since ReadXml fills the current tables.
				this.ReadXml(reader);
				this.InitVars();
			}
		}

		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		protected override System.Xml.Schema.XmlSchema GetSchemaSerializable() {
			// Writes this dataset's schema into memory and parses it back, so the caller gets an
			// XmlSchema object describing the current tables and relations.
			System.IO.MemoryStream stream = new System.IO.MemoryStream();
			// A null encoding means the writer uses its default UTF-8 output.
			this.WriteXmlSchema(new global::System.Xml.XmlTextWriter(stream, null));
			// Rewinds the stream; without this the reader would start at the end of the written
			// schema and find nothing.
			stream.Position = 0;
			return global::System.Xml.Schema.XmlSchema.Read(new global::System.Xml.XmlTextReader(stream), null);
		}
		
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		internal void InitVars() {
			// Shorthand that always asks each table to bind its own column fields as well.
			this.InitVars(true);
		}
		
		/// <summary>
		/// Refreshes every cached table and relation field from the current Tables and Relations by
		/// name. With initTable true it also calls each found table's InitVars; with false, only
		/// the references are refreshed. Call this after anything that replaces or adds tables, as
		/// Clone and ReadXmlSerializable do.
		/// </summary>
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		internal void InitVars(bool initTable) {
			// A table with this name must be a GroupDataTable, or the cast throws
			// InvalidCastException. The same rule holds for every cast below. A missing name
			// yields null, and the null check then skips that table's InitVars.
			this.tableGroup = ((GroupDataTable)(base.Tables["Group"]));
			if ((initTable == true)) {
				if ((this.tableGroup != null)) {
					this.tableGroup.InitVars();
				}
			}
			this.tableMembership = ((MembershipDataTable)(base.Tables["Membership"]));
			if ((initTable == true)) {
				if ((this.tableMembership != null)) {
					this.tableMembership.InitVars();
				}
			}
			this.tableLanguage = ((LanguageDataTable)(base.Tables["Language"]));
			if ((initTable == true)) {
				if ((this.tableLanguage != null)) {
					this.tableLanguage.InitVars();
				}
			}
			this.tableLanguageMessage = ((LanguageMessageDataTable)(base.Tables["LanguageMessage"]));
			if ((initTable == true)) {
				if ((this.tableLanguageMessage != null)) {
					this.tableLanguageMessage.InitVars();
				}
			}
			this.tableMessage = ((MessageDataTable)(base.Tables["Message"]));
			if ((initTable == true)) {
				if ((this.tableMessage != null)) {
					this.tableMessage.InitVars();
				}
			}
			this.tablePlugIn = ((PlugInDataTable)(base.Tables["PlugIn"]));
			if ((initTable == true)) {
				if ((this.tablePlugIn != null)) {
					this.tablePlugIn.InitVars();
				}
			}
			this.tableUser = ((UserDataTable)(base.Tables["User"]));
			if ((initTable == true)) {
				if ((this.tableUser != null)) {
					this.tableUser.InitVars();
				}
			}
			this.tablePlugInType = ((PlugInTypeDataTable)(base.Tables["PlugInType"]));
			if ((initTable == true)) {
				if ((this.tablePlugInType != null)) {
					this.tablePlugInType.InitVars();
				}
			}
			this.tableNodeType = ((NodeTypeDataTable)(base.Tables["NodeType"]));
			if ((initTable == true)) {
				if ((this.tableNodeType != null)) {
					this.tableNodeType.InitVars();
				}
			}
			this.tableAuthenticationType = ((AuthenticationTypeDataTable)(base.Tables["AuthenticationType"]));
			if ((initTable == true)) {
				if ((this.tableAuthenticationType != null)) {
					this.tableAuthenticationType.InitVars();
				}
			}
			this.tableAuthorizationType = ((AuthorizationTypeDataTable)(base.Tables["AuthorizationType"]));
			if ((initTable == true)) {
				if ((this.tableAuthorizationType != null)) {
					this.tableAuthorizationType.InitVars();
				}
			}
			this.tableServer = ((ServerDataTable)(base.Tables["Server"]));
			if ((initTable == true)) {
				if ((this.tableServer != null)) {
					this.tableServer.InitVars();
				}
			}
			this.tableServerSite = ((ServerSiteDataTable)(base.Tables["ServerSite"]));
			if ((initTable == true)) {
				if ((this.tableServerSite != null)) {
					this.tableServerSite.InitVars();
				}
			}
			this.tableSiteUser = ((SiteUserDataTable)(base.Tables["SiteUser"]));
			if ((initTable == true)) {
				if ((this.tableSiteUser != null)) {
					this.tableSiteUser.InitVars();
				}
			}
			this.tableSite = ((SiteDataTable)(base.Tables["Site"]));
			if ((initTable == true)) {
				if ((this.tableSite != null)) {
					this.tableSite.InitVars();
				}
			}
			this.tableListingFormat = ((ListingFormatDataTable)(base.Tables["ListingFormat"]));
			if ((initTable == true)) {
				if ((this.tableListingFormat != null)) {
					this.tableListingFormat.InitVars();
				}
			}
			this.tableNode = ((NodeDataTable)(base.Tables["Node"]));
			if ((initTable == true)) {
				if ((this.tableNode != null)) {
					this.tableNode.InitVars();
				}
			}
			this.tableVersion = ((VersionDataTable)(base.Tables["Version"]));
			if ((initTable == true)) {
				if ((this.tableVersion != null)) {
					this.tableVersion.InitVars();
				}
			}
			this.tableGlobal = ((GlobalDataTable)(base.Tables["Global"]));
			if ((initTable == true)) {
				if ((this.tableGlobal != null)) {
					this.tableGlobal.InitVars();
				}
			}
			this.tableIPFilter = ((IPFilterDataTable)(base.Tables["IPFilter"]));
			if ((initTable == true)) {
				if ((this.tableIPFilter != null)) {
					this.tableIPFilter.InitVars();
				}
			}
			this.tableIPFilterRule = ((IPFilterRuleDataTable)(base.Tables["IPFilterRule"]));
			if ((initTable == true)) {
				if ((this.tableIPFilterRule != null)) {
					this.tableIPFilterRule.InitVars();
				}
			}
			this.tableGroupPlugInPermission = ((GroupPlugInPermissionDataTable)(base.Tables["GroupPlugInPermission"]));
			if ((initTable == true)) {
				if ((this.tableGroupPlugInPermission != null)) {
					this.tableGroupPlugInPermission.InitVars();
				}
			}
			this.tableUserPlugInPermission = ((UserPlugInPermissionDataTable)(base.Tables["UserPlugInPermission"]));
			if ((initTable == true)) {
				if ((this.tableUserPlugInPermission != null)) {
					this.tableUserPlugInPermission.InitVars();
				}
			}
			this.tableRuntimeVariable = ((RuntimeVariableDataTable)(base.Tables["RuntimeVariable"]));
			if ((initTable == true)) {
				if ((this.tableRuntimeVariable != null)) {
					this.tableRuntimeVariable.InitVars();
				}
			}
			// The relation indexer returns null for an unknown name, so a missing relation leaves
			// its field null without an error. The name strings must match the relation names in
			// the schema exactly.
			this.relationFK_Group_Membership = this.Relations["FK_Group_Membership"];
			this.relationFK_User_Membership = this.Relations["FK_User_Membership"];
			this.relationLanguage_LanguageMessage = this.Relations["Language_LanguageMessage"];
			this.relationMessage_LanguageMessage = this.Relations["Message_LanguageMessage"];
			this.relationPlugInType_PlugIn = this.Relations["PlugInType_PlugIn"];
			this.relationAuthorizationType_User = this.Relations["AuthorizationType_User"];
			this.relationUserType_User = this.Relations["UserType_User"];
			this.relationLanguage_User = this.Relations["Language_User"];
			this.relationFK_PlugIn_NodeType = this.Relations["FK_PlugIn_NodeType"];
			this.relationFK_Site_ServerSite = this.Relations["FK_Site_ServerSite"];
			this.relationFK_Server_ServerSite = this.Relations["FK_Server_ServerSite"];
			this.relationFK_User_SiteUser = this.Relations["FK_User_SiteUser"];
			this.relationFK_Site_SiteUser = this.Relations["FK_Site_SiteUser"];
			this.relationSiteUser_Node = this.Relations["SiteUser_Node"];
			this.relationFK_User_Site = this.Relations["FK_User_Site"];
			this.relationFK_ListingFormat_Site = this.Relations["FK_ListingFormat_Site"];
			this.relationNode_User = this.Relations["Node_User"];
			this.relationNodeType_Node = this.Relations["NodeType_Node"];
			this.relationNode_Group = this.Relations["Node_Group"];
			this.relationFK_Group_GroupPlugInPermission = this.Relations["FK_Group_GroupPlugInPermission"];
			this.relationFK_PlugIn_GroupPlugInPermission = this.Relations["FK_PlugIn_GroupPlugInPermission"];
			this.relationFK_PlugIn_UserPlugInPermission = this.Relations["FK_PlugIn_UserPlugInPermission"];
			this.relationFK_User_UserPlugInPermission = this.Relations["FK_User_UserPlugInPermission"];
			this.relationSite_IPFilter = this.Relations["Site_IPFilter"];
			this.relationIPFilter_IPFilterRule = this.Relations["IPFilter_IPFilterRule"];
			// Passes the same flag on to InitVarsMain as the last step, after every table and
			// relation field above has been refreshed.
			this.InitVarsMain(initTable);
		}
	}
}
