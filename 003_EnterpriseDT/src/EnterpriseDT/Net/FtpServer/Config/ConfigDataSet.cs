/*
 * Holds the FTP server's configuration as a typed DataSet and supplies the logic that sits beside
 * its generated tables. The constructors build the typed tables, either fresh or from serialized
 * data, and Initialize must then be called once so the row events fill in keys, timestamps,
 * suggested names and default links on new rows. SetRuntimeVariables resets the single per-process
 * runtime row that the machine, message and IP-address accessors read through GetRuntimeRow. The
 * rest answers plug-in permission questions and writes a SQL script that drops, creates and fills
 * every table in an order where parents come before children.
 */
namespace EnterpriseDT.Net.FtpServer.Config {
    using System;
    using System.Data;
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Reflection.Obfuscation(Exclude = true)]
    public partial class ConfigDataSet : global::System.Data.DataSet
    {
        /// <summary>
        /// Column name stamped both when a row is created and when it later changes, in whichever
        /// table has a column of this name.
        /// </summary>
        private const string MODIFIED_TIME = "ModifiedTime";

        /// <summary>
        /// Set once by Initialize while it holds the lock on this instance; it stops the row
        /// handlers from being registered twice, which would make every handler fire twice per
        /// event.
        /// </summary>
        public bool isInitialized = false;

        private EnterpriseDT.Util.Debug.Logger log = EnterpriseDT.Util.Debug.Logger.GetLogger("ConfigDataSet");

        /// <summary>
        /// Threads currently inside OnAnyRowChanged. Writing ModifiedTime from that handler raises
        /// RowChanged again on the same thread, and this list makes the nested call return at once
        /// instead of recursing.
        /// </summary>
        private System.Collections.Generic.List<System.Threading.Thread> changeEventThreads = new System.Collections.Generic.List<System.Threading.Thread>();


        #region Construction

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public ConfigDataSet()
        {
            // InitClass builds the typed tables and relations. SchemaChanged is attached only
            // after that, so the tables and relations InitClass adds do not reach it.
            this.BeginInit();
            this.InitClass();
            global::System.ComponentModel.CollectionChangeEventHandler schemaChangedHandler = new global::System.ComponentModel.CollectionChangeEventHandler(this.SchemaChanged);
            base.Tables.CollectionChanged += schemaChangedHandler;
            base.Relations.CollectionChanged += schemaChangedHandler;
            this.EndInit();
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        protected ConfigDataSet(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
            : base(info, context, false)
        {
            // For binary serialization the base constructor has already rebuilt the tables, so
            // only the typed references are refreshed and the handler attached. The early return
            // skips the XML schema path below.
            if (this.IsBinarySerialized(info, context))
            {
                this.InitVars(false);
                global::System.ComponentModel.CollectionChangeEventHandler binaryHandler = new global::System.ComponentModel.CollectionChangeEventHandler(this.SchemaChanged);
                this.Tables.CollectionChanged += binaryHandler;
                this.Relations.CollectionChanged += binaryHandler;
                return;
            }
            // The schema travels as an XML string under the "XmlSchema" key and is needed by both
            // branches below.
            string schemaXml = (string) info.GetValue("XmlSchema", typeof(string));
            // With the schema included, it is read into a scratch DataSet first. Each known table
            // name present there is wrapped in its typed table class, so a table absent from the
            // schema is simply left out rather than causing a failure.
            if (this.DetermineSchemaSerializationMode(info, context) == global::System.Data.SchemaSerializationMode.IncludeSchema)
            {
                global::System.Data.DataSet schemaSet = new global::System.Data.DataSet();
                schemaSet.ReadXmlSchema(new global::System.Xml.XmlTextReader(new global::System.IO.StringReader(schemaXml)));
                if (schemaSet.Tables["Group"] != null)
                    base.Tables.Add(new GroupDataTable(schemaSet.Tables["Group"]));
                if (schemaSet.Tables["Membership"] != null)
                    base.Tables.Add(new MembershipDataTable(schemaSet.Tables["Membership"]));
                if (schemaSet.Tables["Language"] != null)
                    base.Tables.Add(new LanguageDataTable(schemaSet.Tables["Language"]));
                if (schemaSet.Tables["LanguageMessage"] != null)
                    base.Tables.Add(new LanguageMessageDataTable(schemaSet.Tables["LanguageMessage"]));
                if (schemaSet.Tables["Message"] != null)
                    base.Tables.Add(new MessageDataTable(schemaSet.Tables["Message"]));
                if (schemaSet.Tables["PlugIn"] != null)
                    base.Tables.Add(new PlugInDataTable(schemaSet.Tables["PlugIn"]));
                if (schemaSet.Tables["User"] != null)
                    base.Tables.Add(new UserDataTable(schemaSet.Tables["User"]));
                if (schemaSet.Tables["PlugInType"] != null)
                    base.Tables.Add(new PlugInTypeDataTable(schemaSet.Tables["PlugInType"]));
                if (schemaSet.Tables["NodeType"] != null)
                    base.Tables.Add(new NodeTypeDataTable(schemaSet.Tables["NodeType"]));
                if (schemaSet.Tables["AuthenticationType"] != null)
                    base.Tables.Add(new AuthenticationTypeDataTable(schemaSet.Tables["AuthenticationType"]));
                if (schemaSet.Tables["AuthorizationType"] != null)
                    base.Tables.Add(new AuthorizationTypeDataTable(schemaSet.Tables["AuthorizationType"]));
                if (schemaSet.Tables["Server"] != null)
                    base.Tables.Add(new ServerDataTable(schemaSet.Tables["Server"]));
                if (schemaSet.Tables["ServerSite"] != null)
                    base.Tables.Add(new ServerSiteDataTable(schemaSet.Tables["ServerSite"]));
                if (schemaSet.Tables["SiteUser"] != null)
                    base.Tables.Add(new SiteUserDataTable(schemaSet.Tables["SiteUser"]));
                if (schemaSet.Tables["Site"] != null)
                    base.Tables.Add(new SiteDataTable(schemaSet.Tables["Site"]));
                if (schemaSet.Tables["ListingFormat"] != null)
                    base.Tables.Add(new ListingFormatDataTable(schemaSet.Tables["ListingFormat"]));
                if (schemaSet.Tables["Node"] != null)
                    base.Tables.Add(new NodeDataTable(schemaSet.Tables["Node"]));
                if (schemaSet.Tables["Version"] != null)
                    base.Tables.Add(new VersionDataTable(schemaSet.Tables["Version"]));
                if (schemaSet.Tables["Global"] != null)
                    base.Tables.Add(new GlobalDataTable(schemaSet.Tables["Global"]));
                if (schemaSet.Tables["IPFilter"] != null)
                    base.Tables.Add(new IPFilterDataTable(schemaSet.Tables["IPFilter"]));
                if (schemaSet.Tables["IPFilterRule"] != null)
                    base.Tables.Add(new IPFilterRuleDataTable(schemaSet.Tables["IPFilterRule"]));
                if (schemaSet.Tables["GroupPlugInPermission"] != null)
                    base.Tables.Add(new GroupPlugInPermissionDataTable(schemaSet.Tables["GroupPlugInPermission"]));
                if (schemaSet.Tables["UserPlugInPermission"] != null)
                    base.Tables.Add(new UserPlugInPermissionDataTable(schemaSet.Tables["UserPlugInPermission"]));
                if (schemaSet.Tables["RuntimeVariable"] != null)
                    base.Tables.Add(new RuntimeVariableDataTable(schemaSet.Tables["RuntimeVariable"]));
                // Must follow the explicit list, because AddTypedTables skips any name already
                // present in this set.
                this.AddTypedTables(schemaSet);
                this.DataSetName = schemaSet.DataSetName;
                this.Prefix = schemaSet.Prefix;
                this.Namespace = schemaSet.Namespace;
                this.Locale = schemaSet.Locale;
                this.CaseSensitive = schemaSet.CaseSensitive;
                this.EnforceConstraints = schemaSet.EnforceConstraints;
                // Merging the scratch set with MissingSchemaAction.Add brings in its relations and
                // any columns or tables the typed ones lack. InitVars then rebinds the typed
                // references to the final tables.
                this.Merge(schemaSet, false, global::System.Data.MissingSchemaAction.Add);
                this.InitVars();
            }
            else
            {
                // The typed tables come from InitializeDerivedDataSet, which the base constructor
                // calls for a data set sent without its schema (Mono's does not).
                if (base.Tables.Count == 0)
                    this.InitializeDerivedDataSet();
                // The schema is read only after the typed tables exist, so it applies to them
                // rather than creating plain tables.
                this.ReadXmlSchema(new global::System.Xml.XmlTextReader(new global::System.IO.StringReader(schemaXml)));
            }
            // Row data is restored from the serialization info last, once the whole schema is in
            // place to receive it.
            this.GetSerializationData(info, context);
            global::System.ComponentModel.CollectionChangeEventHandler schemaChangedHandler = new global::System.ComponentModel.CollectionChangeEventHandler(this.SchemaChanged);
            base.Tables.CollectionChanged += schemaChangedHandler;
            this.Relations.CollectionChanged += schemaChangedHandler;
        }

        /// <summary>
        /// Adds the typed tables of the other slices (ChangeSet, the HTTP tables) that the schema
        /// holds and the list above does not, as the data set's own InitClass makes them.
        /// </summary>
        private void AddTypedTables(global::System.Data.DataSet schemaSet)
        {
            // A throwaway ConfigDataSet built by the default constructor supplies the full list of
            // typed tables. A table is copied only if the incoming schema names it and this set
            // does not have it yet; Clone copies the structure without rows.
            foreach (global::System.Data.DataTable table in new ConfigDataSet().Tables)
            {
                if (base.Tables[table.TableName] == null && schemaSet.Tables[table.TableName] != null)
                    base.Tables.Add(table.Clone());
            }
        }

        #endregion Construction

        #region Framework access

        /// <summary>
        /// Initialize complex defaults that can't be set in the schema
        /// </summary>
        internal void Initialize()
        {
            // Locking on the instance lets several threads call this while only the first one
            // registers handlers.
            lock(this) {
                if (!isInitialized)
                {
                    // Register the row events
                    foreach (global::System.Data.DataTable t in Tables)
                    {
                        // Every table gets the generic handlers first. The table-specific handlers
                        // below are added later, so on the same event they run after them; for
                        // example, OnNewUserRow sees the primary key and timestamps already
                        // filled.
                        t.TableNewRow += new global::System.Data.DataTableNewRowEventHandler(this.OnAnyNewRow);
                        t.RowChanged += new global::System.Data.DataRowChangeEventHandler(this.OnAnyRowChanged);
                    }                    
                    Server.TableNewRow += new global::System.Data.DataTableNewRowEventHandler(this.OnNewServerRow);
                    Site.TableNewRow += new global::System.Data.DataTableNewRowEventHandler(this.OnNewSiteRow);
                    Site.RowChanged += new global::System.Data.DataRowChangeEventHandler(this.Site_RowChanged);
       				User.TableNewRow += new global::System.Data.DataTableNewRowEventHandler(this.OnNewUserRow);
       				User.RowChanged += new global::System.Data.DataRowChangeEventHandler(this.User_RowChanged);
       				PlugIn.TableNewRow += new global::System.Data.DataTableNewRowEventHandler(this.OnNewPlugInRow);

       				// These run after all handlers are registered, so any rows they add get the
       				// same defaults as rows added later.
       				global::AuthenticationTypes.Initialize(this);
       				global::AuthorizationTypes.Initialize(this);

                    // The flag is set last and inside the lock, so a second caller waiting on the
                    // lock sees it and does nothing.
                    isInitialized = true;
                }
            }
        }

        /// <summary>
        /// Set the values that only make sense to be set for this process
        /// </summary>
        internal void SetRuntimeVariables(System.Guid serverID, string machineID)
        {
            // Clearing first means each call leaves exactly one runtime row, the one describing
            // this process.
            RuntimeVariable.Clear();
        	RuntimeVariable.AddRuntimeVariableRow(null, serverID, machineID, "");
        }

        /// <summary>
        /// A Guid assigned to the server when the configuration is initialized, found in the Runtime table
        /// When this object is serialized and deserialized, the value will stick to the configuration
        /// </summary>

        /// <summary>
        /// A name identifying the machine on which this server instance is running
        /// </summary>
        public string MachineID
        {
            // Reads the machine name from the single runtime row.
            get { return GetRuntimeRow().MachineID; }
        }

        /// <summary>
        /// A message associated with the running server, used by sites to present information
        /// about the running server.
        /// </summary>
        public string ServerMessage
        {
            get 
            {
                // The Is…Null check is needed because a typed row's property getter throws on
                // DBNull instead of returning null.
                if (GetRuntimeRow().IsMessageNull())
                    return null;
                else
                    return GetRuntimeRow().Message;
            }
        }

        public string LocalIPAddresses
        {
            get
            {
                // Same pattern as ServerMessage: a DBNull column comes back as null instead of
                // throwing.
                if (GetRuntimeRow().IsLocalIPAddressesNull())
                    return null;
                else
                    return GetRuntimeRow().LocalIPAddresses;
            }
        }

        public void SetLocalIPAddresses(string ipAddresses)
        {
            // Writes straight into the runtime row; a null argument stores null through the typed
            // setter.
            GetRuntimeRow().LocalIPAddresses = ipAddresses;
        }

        public void ClearServerMessages()
        {
            // Sets an empty string rather than null, so ServerMessage returns "" after clearing,
            // and the next AddServerMessage adds no leading line break.
            GetRuntimeRow().Message = "";
        }

        public void AddServerMessage(string msg)
        {
            // Appends on a new line. With "A" stored, adding "B" gives "A", a newline, then "B";
            // with null or "" stored, adding "B" gives just "B".
            string tmp = ServerMessage;
            tmp = tmp != null ? tmp : "";
            System.Text.StringBuilder sb = new System.Text.StringBuilder(tmp);
            if (sb.Length > 0)
                sb.AppendLine();
            sb.Append(msg);
            GetRuntimeRow().Message = sb.ToString();
        }

		#endregion Framework access

        #region Database integrity

        /// <summary>
        /// Get all errors reported on the data set
        /// </summary>
        internal string GetErrors()
        {
            // Returns "" when HasErrors is false. Otherwise it returns a leading newline followed
            // by one line with each erroneous row's RowError, table by table.
            System.Text.StringBuilder errors = new System.Text.StringBuilder();
        	if (HasErrors)
        	{
        		errors.AppendLine();
        		// Table errors
        		foreach(DataTable t in Tables)
        			foreach (DataRow r in t.GetErrors())
        				errors.AppendLine(r.RowError);
        	}
        	return errors.ToString();
        }
        
        /// <summary>
        /// Whenever a row changes, set the ModifiedTime if it needs it
        /// </summary>
        private void OnAnyRowChanged(object sender, System.Data.DataRowChangeEventArgs e)
        {
        	// Reentrancy guard: the assignment below raises RowChanged again on this thread, and
        	// that nested call returns here.
        	lock(changeEventThreads)
        	{
        		if (changeEventThreads.Contains(System.Threading.Thread.CurrentThread))
        			return;
        		changeEventThreads.Add(System.Threading.Thread.CurrentThread);
        	}
        	
        	// Only Change actions are stamped; newly added rows already got ModifiedTime from
        	// OnAnyNewRow.
        	if (e.Action == System.Data.DataRowAction.Change && e.Row.Table.Columns.Contains(MODIFIED_TIME))
        		e.Row[MODIFIED_TIME] = DateTime.Now;

        	lock(changeEventThreads)
        	{
        	   // Removed once the stamp is written, so the next genuine change on this thread is
        	   // handled again.
        	   changeEventThreads.Remove(System.Threading.Thread.CurrentThread);
        	}
        }
        #endregion Database integrity

        #region Shortcuts

        internal ServerRow MachineServerRow
        {
            // Looks up the Server row by the ServerID value; a typed FindBy returns null when no
            // row matches.
            get { return Server.FindByServerID(ServerID); }
        }

        internal string VersionString
        {
            // Joins the three parts of the first Version row; for example, 3, 1 and 0 give
            // "3.1.0".
            get { return String.Format("{0}.{1}.{2}", VersionMajor, VersionMiddle, VersionMinor); }
        }

        internal int VersionMajor
        {
            // These shortcuts all read row 0 of Version or Global, so an empty table makes them
            // throw.
            get { return Version[0].Major; }
        }

        internal int VersionMiddle
        {
            get { return Version[0].Middle; }
        }

        internal int VersionMinor
        {
            get { return Version[0].Minor; }
        }

        internal EnterpriseDT.Util.License.Edition ConfigEdition
        {
            // The stored integer is cast directly to the Edition enum.
            get { return (EnterpriseDT.Util.License.Edition) Version[0].Edition; }
        }

        internal bool StorePasswords
        {
            get { return Global[0].StorePasswords; }
        }

        internal bool ApplyPasswordPolicy
        {
            get { return Global[0].ApplyPasswordPolicy; }
        }

        internal bool AllowChangePassword
        {
            get { return Global[0].AllowChangePassword; }
        }

        #endregion Shortcuts
        
        #region Initialization
        /// <summary>
        /// Set default values and defaults for new rows
        /// </summary>
        internal void OnAnyNewRow(object sender, global::System.Data.DataTableNewRowEventArgs e)
        {
            // Set values for primary keys
            foreach (global::System.Data.DataColumn key in e.Row.Table.PrimaryKey)
            {
                // Set GUID values for Guid primary keys
                if (key.DataType == typeof(System.Guid))
                {
                    // Guid keys get a fresh Guid, and string keys get a Guid's text, so a new row
                    // has a unique key before any table-specific handler renames it. Keys of other
                    // types are left untouched.
                    e.Row[key] = System.Guid.NewGuid();
                }
                // Set random value for username
                else if(key.DataType == typeof(System.String))
                {
                    e.Row[key] = System.Guid.NewGuid().ToString();
                }

            }

            // Set initial values for date/time columns
            System.DateTime now = System.DateTime.Now;
            // CreatedTime and ModifiedTime receive the same instant, and any column named System
            // starts as false.
            foreach (System.Data.DataColumn c in e.Row.Table.Columns)
            {
                // Never created a row before
                if (c.ColumnName == "CreatedTime") {
                    e.Row[c] = now;
                }
                // Always update the modified time
                else if (c.ColumnName == MODIFIED_TIME) {
                    e.Row[c] = now;
                }
                // System rows should not be modified
                else if (c.ColumnName == "System") {
                    e.Row[c] = false;
                }
            }                          
        }

        /// <summary>
        /// Suggest a name for a new user
        /// </summary>
        private void OnNewUserRow(object sender, System.Data.DataTableNewRowEventArgs e) {
        	// The cast holds because the typed User table creates UserRow instances. With "New
        	// User 1" and "New User 2" existing, the name becomes "New User 3", and every protocol
        	// starts enabled.
        	UserRow u = (UserRow)e.Row;
            u.UserName = GetNewName(u.Table, "UserName", "New User");
            u.Enabled = true;
            u.FTPEnabled = true;
            u.FTPSEnabled = true;
            u.SFTPEnabled = true;
            u.SCPEnabled = true;

            // Set default authentication type and authorization type
            ConfigDataSet ds = (ConfigDataSet) e.Row.Table.DataSet;
            // The first authentication type flagged IsDefault is linked; with none flagged, the
            // user keeps no authentication type. The authorization loop below works the same way.
            foreach(AuthenticationTypeRow at in ds.AuthenticationType)
            {
                if (at.IsDefault)
                {
                    u.AuthenticationTypeRow = at;
                    break;
                }
            }
            foreach (AuthorizationTypeRow at in ds.AuthorizationType)
            {
                if (at.IsDefault)
                {
                    u.AuthorizationTypeRow = at;
                    break;
                }
            }

        }

        private void User_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
        {
        }

        /// <summary>
        /// Suggest a name for a new site
        /// </summary>
        private void OnNewSiteRow(object sender, global::System.Data.DataTableNewRowEventArgs e)
        {
        	// Named like users, e.g. "New Site 1" for the first site, and enabled by default.
        	SiteRow s = (SiteRow)e.Row;
            s.Name = GetNewName(s.Table, "Name", "New Site");
            s.Enabled = true;
            ConfigDataSet ds = (ConfigDataSet) e.Row.Table.DataSet;
            // The first listing format flagged IsDefault is used; with none flagged,
            // ListingFormatID stays at its initial value.
            foreach (ListingFormatRow lf in ds.ListingFormat)
            {
                if (lf.IsDefault)
                {
                    s.ListingFormatID = lf.ListingFormatID;
                    break;
                }
            }                        
        }

        /// <summary>
        /// Automatically assign new sites to the running machine, if there is only one
        /// </summary>
        private void Site_RowChanged(object sender, System.Data.DataRowChangeEventArgs e)
        {
        	// Only an Add is handled. With exactly one server row, the new site is linked to it
        	// through a ServerSite row whose two time values are both now; with zero or several
        	// servers, nothing is linked.
        	if (e.Action == DataRowAction.Add)
        	{
	        	SiteRow s = (SiteRow) e.Row;
	        	ConfigDataSet ds = (ConfigDataSet) e.Row.Table.DataSet;
	        	if (ds.Server.Count == 1)
	        		ds.ServerSite.AddServerSiteRow(ds.Server[0], s, DateTime.Now, DateTime.Now, null, null);
	        }
        }

        /// <summary>
        /// Suggest a name for a new server
        /// </summary>
        private void OnNewServerRow(object sender, System.Data.DataTableNewRowEventArgs e)
        {
        	// TableNewRow fires before the row joins the table, so Rows.Count is 0 only for the
        	// first server ever created; that one gets the local machine name and later ones get
        	// "(not set)".
        	ServerRow s = (ServerRow)e.Row;
            s.Name = GetNewName(s.Table, "Name", "New Server");
            // Default the machine name to the local machine here, on the client end
            if (s.Table.Rows.Count == 0)
	            s.MachineName = System.Environment.MachineName;
	        else
	        	s.MachineName = "(not set)";
        }

        /// <summary>
        /// Set some initial values on new plugins
        /// </summary>
        private void OnNewPlugInRow(object sender, System.Data.DataTableNewRowEventArgs e)
        {
            PlugInRow p = (PlugInRow) e.Row;
            // Plug-ins get the same numbered naming, e.g. "New Plug-in 1".
            p.Name = GetNewName(p.Table, "Name", "New Plug-in");
        }
        #endregion Initialization

        /// <summary>
        /// Get a new name for a item in the root group or for a new user
        /// </summary>
        internal static string GetNewName(global::System.Data.DataTable table, string nameField, string prefix) 
        {
        	// The trailing space is part of the match. For prefix "New User" and rows "New User
        	// 1", "New User 3", "New User x" and "Admin", the largest number found is 3, so the
        	// result is "New User 4". Gaps are not reused, and an empty table gives "New User 1".
        	prefix = prefix + " ";

        	// Get the largest available number from those already users
        	int maxavail = 0;
            foreach (global::System.Data.DataRow r in table.Rows){
                string sn = (string) r[nameField];
                if (sn.StartsWith(prefix))
                {
               	   // Replace removes every occurrence of the prefix; text that does not parse as
               	   // an int, and numbers of 0 or less, leave maxavail unchanged.
               	   string e = sn.Replace(prefix, "");
               	   int i;
               	   if (int.TryParse(e, out i))
               	   	if (i > maxavail)
               	   		maxavail = i;
                }
            }
            return prefix + (maxavail+1);
        }

        #region Permission Lookups

        internal bool HasUserplugInPermission(UserRow user, PlugInRow plugIn)
        {
        	// A direct user grant is checked first and answers true at once. Otherwise each of the
        	// user's group memberships is checked for a group grant, and the first match returns
        	// true.
        	global::System.Data.DataRow[] rows = UserPlugInPermission.Select(String.Format(
			        "PlugInID='{0}' AND UserID='{1}'", plugIn.PlugInID,
			        user.UserID));
    		if(rows!=null && rows.Length>0)
				return true;
				
			MembershipRow[] memberships = (MembershipRow[]) Membership.Select(String.Format("UserID='{0}'", user.UserID));
			foreach(MembershipRow m in memberships)
			{
				rows = GroupPlugInPermission.Select(String.Format(
		       			"PlugInID='{0}' AND GroupID='{1}'", plugIn.PlugInID,
        				m.GroupID));
    			if(rows!=null && rows.Length > 0)
    				return true;
    		}
    		return false;
        } 
        #endregion

        #region Database scripts
        /// <summary>
        /// Escape a string to be used in SQL
        /// </summary>        
        internal static string Escape(string s){
        	// Doubles each single quote so the value stays inside a SQL string literal; for
        	// example, it's becomes it''s.
        	return s.Replace("'", "''");
        }
        
        /// <summary>
        /// Generate a script for the database
        /// </summary>
        internal void GenerateCreateScript(string fileName, bool generateDrop){
        	// Same as the three-argument form with generateRules true, so ON DELETE and ON UPDATE
        	// clauses are included.
        	GenerateCreateScript(fileName, generateDrop, true);
        }
        /// <summary>
        /// Generate a script for the database
        /// </summary>
        internal void GenerateCreateScript(string fileName, bool generateDrop, bool generateRules)
        {
        	// File.CreateText replaces any existing file. The finally block closes the writer even
        	// when a type or relation check throws partway through.
        	System.IO.StreamWriter sw = System.IO.File.CreateText(fileName);
        	try
        	{
        		// Parent tables come before child tables, so each CREATE can reference tables that
        		// already exist.
        		System.Collections.Generic.List<DataTable> tables = OrderTables(Tables);
        		
        		{
        			if (generateDrop){
        				// Drops run in reverse order, children before parents, and the list is
        				// reversed back for the creates.
        				tables.Reverse();
        				foreach(DataTable t in tables)
        					sw.WriteLine("DROP TABLE [" + t.TableName + "];");
        				tables.Reverse();
        			}

	        		foreach(DataTable t in tables)
	        		{
		        		// Each column line is the bracketed name plus its SQL type, then DEFAULT,
		        		// NOT NULL and UNIQUE where they apply. The commas are written before
		        		// every column except the first.
		        		sw.Write("CREATE TABLE [" + t.TableName + "] (");
		        		bool first = true;
		        		foreach(DataColumn col in t.Columns){
		        			if (!first) sw.Write(","); else first = false;
		        			sw.WriteLine();
		        			sw.Write("  [" + col.ColumnName + "] " + GetSQLType(col));
		        			// A DEFAULT clause is written only when the column's default is not
		        			// DBNull.
		        			if (col.DefaultValue != null && col.DefaultValue.GetType() != typeof(DBNull))
		        				sw.Write(" DEFAULT " + GetDefaultValue(col));
		        			if(!col.AllowDBNull) sw.Write(" NOT NULL");
		        			if(col.Unique) sw.Write(" UNIQUE");
		        		}
		        		
		        		// Add foreign key constraints
		        		foreach(DataColumn col in t.Columns){
		        			// Only relations that carry a foreign-key constraint produce a
		        			// CONSTRAINT clause; see GetParentRelation.
		        			DataRelation r = GetParentRelation(col); 
		        			if (r != null)
		        			{
		        				ForeignKeyConstraint fk = r.ChildKeyConstraint;
		        				// These checks allow only single-column keys whose child and
		        				// parent columns have the same MaxLength; anything else aborts the
		        				// script.
		        				if (fk.Columns.Length > 1) throw new NotSupportedException("Don't support relationships with more than one child column: " + fk.ConstraintName);
		        				if (fk.RelatedColumns.Length > 1) throw new NotSupportedException("Don't support relationships with more than one parent column: " + fk.ConstraintName);
		        				if (fk.Columns[0].MaxLength != fk.RelatedColumns[0].MaxLength) throw new ArgumentException("The MaxLength of the child and the parent are not the same: " + fk.ConstraintName);
			        			sw.WriteLine(",");
			        			sw.Write("  CONSTRAINT [" + fk.ConstraintName + "]");
			        			sw.Write(" FOREIGN KEY ([" + fk.Columns[0] + "])");
			        			sw.Write(" REFERENCES [" + fk.RelatedTable.TableName + "]([" + fk.RelatedColumns[0] + "])");
			        			// With rules on, Cascade and SetNull deletes and Cascade updates
			        			// are written. Other rules, and every rule when generateRules is
			        			// false, write nothing, which leaves the database's default
			        			// behaviour.
			        			if (generateRules) {
				        			if (fk.DeleteRule == Rule.Cascade)
				        				sw.Write(" ON DELETE CASCADE");
				        			else if (fk.DeleteRule == Rule.SetNull)
				        				sw.Write(" ON DELETE SET NULL");
				        			if (fk.UpdateRule == Rule.Cascade)
				        				sw.Write(" ON UPDATE CASCADE");
			        			}
		        			}
		        		}
		        		
		        		// Append primary key
		        		if (t.PrimaryKey.Length > 0){
		        			// Each primary key is named PK_ followed by the table name and lists
		        			// its columns in key order.
		        			sw.WriteLine(",");
		        			sw.Write("  CONSTRAINT [PK_" + t.TableName + "] PRIMARY KEY (");
		        			first = true;
		        			foreach(DataColumn col in t.PrimaryKey) {
		        				if (!first) sw.Write(","); else first = false;
		        				sw.Write("[" + col.ColumnName + "]");
		        			}
		        			sw.Write(")");
		        		}
		        			
		        		sw.WriteLine();
		        		sw.WriteLine(");");
	        		}
	        		
	        		// Inserts follow all creates, in the same parent-first order, so the rows that
	        		// child rows refer to already exist. Each statement omits a column list and
	        		// relies on the column order used in CREATE TABLE.
	        		foreach(DataTable t in tables)
	        		{
	        			foreach(DataRow r in t.Rows){
			        		sw.Write(String.Format("INSERT INTO [{0}] VALUES (", t.TableName));
			        		bool first = true;
			        		foreach(DataColumn col in t.Columns){
			        			if (!first) sw.Write(","); else first = false;
			        			if (r.IsNull(col))
			        				sw.Write("NULL");
			        			else
			        			{
			        				object val = r[col];
			        				// Strings and Guids are quoted and escaped, DateTime uses a
			        				// yyyy-MM-dd HH:mm:ss literal, and bool becomes 1 or 0. A byte
			        				// array becomes hex, e.g. bytes 0A and FF give 0x0AFF. Any
			        				// other type, such as decimal, throws.
			        				if (val is string || val is Guid)
			        					sw.Write("'" + Escape(val.ToString()) + "'");
			        				else if (val is DateTime)
			        					sw.Write("'" + ((DateTime)val).ToString("yyyy-MM-dd HH:mm:ss") + "'");
			        				else if (val is int || val is long)
			        					sw.Write(val.ToString());
			        				else if (val is bool)
			        					sw.Write(((bool) val)?1:0);
			        				else if (val is byte[]){
			        					sw.Write("0x");
			        					foreach(byte b in (byte[]) val){
			        						sw.Write(b.ToString("X2"));
			        					}
			        				} else
			        					throw new ApplicationException("Unsupported type: " + val.GetType().FullName);
			        			}
			        		}
					    	sw.WriteLine(");");
			        	}
			        }
        		}
        	}
        	finally
        	{
        		sw.Close();
        	}
        }
        
        /// <summary>
        /// Determine creation order for the tables
        /// </summary>        
        private static System.Collections.Generic.List<DataTable> OrderTables(DataTableCollection tables)
        {
        	// Topological sort: each node records the parents it still waits for (ParentTo) and
        	// the children waiting on it (ChildTo).
        	System.Collections.Generic.List<DataTable> l = new System.Collections.Generic.List<DataTable>();
        	
        	System.Collections.Generic.List<TableDependencyNode> d = new System.Collections.Generic.List<TableDependencyNode>();
        	foreach(DataTable t in tables)
        		d.Add(new TableDependencyNode(t));
        		
        	foreach(TableDependencyNode t in d){
        		// A table with two relations to the same parent is added twice to ParentTo; both
        		// copies go when that parent is placed, because it appears twice in its own
        		// ChildTo list. A relation of a table to itself (a node's parent node) orders nothing.
        		foreach(DataRelation r in t.t.ParentRelations){
        			foreach(TableDependencyNode p in d)
        				if (p.t == r.ParentTable && p != t) {
        					t.ParentTo.Add(p);
        					p.ChildTo.Add(t);
        				}
        		}
        	}
        	
        	// Each pass takes the first node, in collection order, that waits for nothing. For
        	// Group, Membership (child of Group and User) and User, Group comes first, then User,
        	// because Membership still waits for it, and Membership last.
        	while(d.Count > 0) {
        		TableDependencyNode p = null;
        		foreach(TableDependencyNode t in d){
        			if (t.ParentTo.Count == 0){
        				p = t;
        				break;
        			}
        		}
        		// If nodes remain but all still wait for a parent, the relations form a cycle and
        		// no valid order exists.
        		if (p == null) 
        			throw new ApplicationException("Cyclic dependency detected in relationships");

        		l.Add(p.t);
        		// Placing a node releases its children, so they can be chosen in a later pass.
        		foreach(TableDependencyNode r in p.ChildTo){
        			r.ParentTo.Remove(p);
        		}

        		d.Remove(p);
        	}
        	return l;
        }
               
        private static bool IsPrimaryKey(DataTable t, DataColumn c)
        {
        	foreach(DataColumn n in t.PrimaryKey)
        		if (n == c) return true;
        	return false;
        }
        
        /// <summary>
        /// Maps .NET column types to SQL Server types; for example, a string column with MaxLength
        /// 50 becomes nvarchar(50). A string with no length (-1) or any unmapped type throws.
        /// </summary>
        private static string GetSQLType(DataColumn c)
        {
        	if (c.DataType == typeof(string))
        	{
        		if (c.MaxLength < 0)
        			throw new ArgumentException("String columns must have a length defined: " + c.ColumnName);
        		return String.Format("nvarchar({0})", c.MaxLength);
        	} else if (c.DataType == typeof(bool)) {
        		return "bit";
        	} else if (c.DataType == typeof(int)) {
        		return "int";
        	} else if (c.DataType == typeof(long)) {
        		return "bigint";
        	} else if (c.DataType == typeof(DateTime)) {
        		return "datetime";
        	} else if (c.DataType == typeof(Guid)) {
        		return "uniqueidentifier";
        	} else if (c.DataType == typeof(byte[])) {
        		return "image";
        	} else
        		throw new NotImplementedException("Unsupported type: " + c.DataType.Name);
        }
        
        /// <summary>
        /// If a parent relationship exists for the given key, return it
        /// </summary>
        private DataRelation GetParentRelation(DataColumn childColumn){
        	// Every relation in the set is validated, not only the one that matches, so any
        	// multi-column relation or length mismatch anywhere aborts the search. It returns the
        	// first relation whose child column is this column and that has a child key
        	// constraint.
        	foreach(DataRelation r in Relations){
        		if (r.ChildColumns.Length > 1) throw new NotSupportedException("Don't support relationships with more than one child column: " + r.RelationName);
        		if (r.ParentColumns.Length > 1) throw new NotSupportedException("Don't support relationships with more than one parent column: " + r.RelationName);
        		if (r.ChildColumns[0].MaxLength != r.ParentColumns[0].MaxLength) throw new ArgumentException("The MaxLength of the child and the parent are not the same: " + r.RelationName);
        		// A relation with no foreign-key constraint (the rebuilt slices' ones) constrains nothing.
        		foreach(DataColumn c in r.ChildColumns){
        			if (c == childColumn && r.ChildKeyConstraint != null) return r;
        		}
        	}
        	return null;
        }
        
        /// <summary>
        /// If a parent relationship exists for the given key, return it
        /// </summary>
        private static DataRelation GetParentRelation(DataSet ds, DataColumn c)
        {
        	foreach(DataRelation r in c.Table.ParentRelations){
        		if (r.ChildColumns.Length > 1) throw new NotSupportedException("Don't support relationships with more than one child column: " + r.RelationName);
        		if (r.ParentColumns.Length > 1) throw new NotSupportedException("Don't support relationships with more than one parent column: " + r.RelationName);
        		if (r.ChildColumns[0].MaxLength != r.ParentColumns[0].MaxLength) throw new ArgumentException("The MaxLength of the child and the parent are not the same: " + r.RelationName);
        		if (c.Table.TableName == r.ChildTable.TableName && 
        			r.ChildColumns[0].ColumnName == c.ColumnName) return r;
        	}
        	return null;
        }
        #endregion
    }
}
