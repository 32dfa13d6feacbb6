namespace EnterpriseDT.Net.FtpServer.Config {
    using System;
    
    public partial class ConfigDataSet : System.Data.DataSet {
        public partial class SiteDataTable : System.Data.DataTable, System.Collections.IEnumerable {
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            private void InitClass() {
                this.columnSiteID = new System.Data.DataColumn("SiteID", typeof(global::System.Guid), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnSiteID);
                this.columnName = new System.Data.DataColumn("Name", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnName);
                this.columnEnabled = new System.Data.DataColumn("Enabled", typeof(bool), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnEnabled);
                this.columnPortFTP = new System.Data.DataColumn("PortFTP", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnPortFTP);
                this.columnPortFTPSImplicit = new System.Data.DataColumn("PortFTPSImplicit", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnPortFTPSImplicit);
                this.columnWelcomeMessage = new System.Data.DataColumn("WelcomeMessage", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnWelcomeMessage);
                this.columnMaxConnections = new System.Data.DataColumn("MaxConnections", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnMaxConnections);
                this.columnMaxLoginAttempts = new System.Data.DataColumn("MaxLoginAttempts", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnMaxLoginAttempts);
                this.columnTimeoutStalled = new System.Data.DataColumn("TimeoutStalled", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnTimeoutStalled);
                this.columnTimeoutIdle = new System.Data.DataColumn("TimeoutIdle", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnTimeoutIdle);
                this.columnTimeoutLogin = new System.Data.DataColumn("TimeoutLogin", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnTimeoutLogin);
                this.columnTimeoutPassiveWait = new System.Data.DataColumn("TimeoutPassiveWait", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnTimeoutPassiveWait);
                this.columnFTPSVerifyClient = new System.Data.DataColumn("FTPSVerifyClient", typeof(bool), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnFTPSVerifyClient);
                this.columnAnonymousMaxConnections = new System.Data.DataColumn("AnonymousMaxConnections", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnAnonymousMaxConnections);
                this.columnDefaultCulture = new System.Data.DataColumn("DefaultCulture", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnDefaultCulture);
                this.columnFTPEnabled = new System.Data.DataColumn("FTPEnabled", typeof(bool), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnFTPEnabled);
                this.columnFTPSEnabled = new System.Data.DataColumn("FTPSEnabled", typeof(bool), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnFTPSEnabled);
                this.columnSFTPEnabled = new System.Data.DataColumn("SFTPEnabled", typeof(bool), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnSFTPEnabled);
                this.columnPortSFTP = new System.Data.DataColumn("PortSFTP", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnPortSFTP);
                this.columnSSLCertificate = new System.Data.DataColumn("SSLCertificate", typeof(byte[]), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSLCertificate);
                this.columnSSLCertificatePassword = new System.Data.DataColumn("SSLCertificatePassword", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSLCertificatePassword);
                this.columnAnonymousUserID = new System.Data.DataColumn("AnonymousUserID", typeof(global::System.Guid), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnAnonymousUserID);
                this.columnFTPSImplicitEnabled = new System.Data.DataColumn("FTPSImplicitEnabled", typeof(bool), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnFTPSImplicitEnabled);
                this.columnAnonymousEnabled = new System.Data.DataColumn("AnonymousEnabled", typeof(bool), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnAnonymousEnabled);
                this.columnCreatedTime = new System.Data.DataColumn("CreatedTime", typeof(global::System.DateTime), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnCreatedTime);
                this.columnModifiedTime = new System.Data.DataColumn(MODIFIED_TIME, typeof(global::System.DateTime), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnModifiedTime);
                this.columnDefaultHomeDirID = new System.Data.DataColumn("DefaultHomeDirID", typeof(global::System.Guid), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnDefaultHomeDirID);
                this.columnPASVPortMin = new System.Data.DataColumn("PASVPortMin", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnPASVPortMin);
                this.columnPASVPortMax = new System.Data.DataColumn("PASVPortMax", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnPASVPortMax);
                this.columnPASVIP = new System.Data.DataColumn("PASVIP", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnPASVIP);
                this.columnSystem = new System.Data.DataColumn("System", typeof(bool), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnSystem);
                this.columnListingFormatID = new System.Data.DataColumn("ListingFormatID", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnListingFormatID);
                this.columnEncoding = new System.Data.DataColumn("Encoding", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnEncoding);
                this.columnSSHKeyPairRSA = new System.Data.DataColumn("SSHKeyPairRSA", typeof(byte[]), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSHKeyPairRSA);
                this.columnSSHKeyPairDSA = new System.Data.DataColumn("SSHKeyPairDSA", typeof(byte[]), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSHKeyPairDSA);
                this.columnSSHCipher = new System.Data.DataColumn("SSHCipher", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSHCipher);
                this.columnSSHCompression = new System.Data.DataColumn("SSHCompression", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSHCompression);
                this.columnSSHMAC = new System.Data.DataColumn("SSHMAC", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSHMAC);
                this.columnSSHKeyAlgorithm = new System.Data.DataColumn("SSHKeyAlgorithm", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSHKeyAlgorithm);
                this.columnSSLCipherSuites = new System.Data.DataColumn("SSLCipherSuites", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSLCipherSuites);
                this.columnSSHAuthTypes = new System.Data.DataColumn("SSHAuthTypes", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSHAuthTypes);
                this.columnSSHKeyExchange = new System.Data.DataColumn("SSHKeyExchange", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSHKeyExchange);
                this.columnIPFilterID = new System.Data.DataColumn("IPFilterID", typeof(global::System.Guid), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnIPFilterID);
                this.columnSCPEnabled = new System.Data.DataColumn("SCPEnabled", typeof(bool), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnSCPEnabled);
                this.columnDefaultWindowsUserID = new System.Data.DataColumn("DefaultWindowsUserID", typeof(global::System.Guid), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnDefaultWindowsUserID);
                this.columnDefaultWindowsUserEnabled = new System.Data.DataColumn("DefaultWindowsUserEnabled", typeof(bool), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnDefaultWindowsUserEnabled);
                this.columnDefaultWindowsUserGroups = new System.Data.DataColumn("DefaultWindowsUserGroups", typeof(string), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnDefaultWindowsUserGroups);
                this.columnHomeDirIsRoot = new System.Data.DataColumn("HomeDirIsRoot", typeof(bool), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnHomeDirIsRoot);
                this.columnAutoBanTriggerCount = new System.Data.DataColumn("AutoBanTriggerCount", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnAutoBanTriggerCount);
                this.columnAutoBanTriggerPeriod = new System.Data.DataColumn("AutoBanTriggerPeriod", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnAutoBanTriggerPeriod);
                this.columnAutoBanDuration = new System.Data.DataColumn("AutoBanDuration", typeof(int), null, System.Data.MappingType.Element);
                base.Columns.Add(this.columnAutoBanDuration);
                this.Constraints.Add(new System.Data.UniqueConstraint("Constraint1", new System.Data.DataColumn[] {
                                this.columnName}, false));
                this.Constraints.Add(new System.Data.UniqueConstraint("Constraint2", new System.Data.DataColumn[] {
                                this.columnSiteID}, true));
                this.columnSiteID.AllowDBNull = false;
                this.columnSiteID.Unique = true;
                this.columnName.AllowDBNull = false;
                this.columnName.Unique = true;
                this.columnName.MaxLength = 100;
                this.columnEnabled.AllowDBNull = false;
                this.columnPortFTP.AllowDBNull = false;
                this.columnPortFTPSImplicit.AllowDBNull = false;
                this.columnWelcomeMessage.MaxLength = 2000;
                this.columnFTPSVerifyClient.AllowDBNull = false;
                this.columnDefaultCulture.MaxLength = 100;
                this.columnFTPEnabled.AllowDBNull = false;
                this.columnFTPSEnabled.AllowDBNull = false;
                this.columnSFTPEnabled.AllowDBNull = false;
                this.columnPortSFTP.AllowDBNull = false;
                this.columnSSLCertificatePassword.MaxLength = 100;
                this.columnFTPSImplicitEnabled.AllowDBNull = false;
                this.columnCreatedTime.AllowDBNull = false;
                this.columnModifiedTime.AllowDBNull = false;
                this.columnPASVIP.MaxLength = 100;
                this.columnSystem.AllowDBNull = false;
                this.columnListingFormatID.AllowDBNull = false;
                this.columnListingFormatID.MaxLength = 40;
                this.columnEncoding.MaxLength = 40;
                this.columnSCPEnabled.AllowDBNull = false;
                this.columnDefaultWindowsUserEnabled.AllowDBNull = false;
                this.columnDefaultWindowsUserGroups.MaxLength = 1000;
                this.columnHomeDirIsRoot.AllowDBNull = false;
                this.columnAutoBanTriggerCount.AllowDBNull = false;
                this.columnAutoBanTriggerPeriod.AllowDBNull = false;
                this.columnAutoBanDuration.AllowDBNull = false;
                this.InitClassMain();
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public SiteRow NewSiteRow() {
                return ((SiteRow)(this.NewRow()));
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override System.Data.DataRow NewRowFromBuilder(System.Data.DataRowBuilder builder) {
                return new SiteRow(builder);
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override System.Type GetRowType() {
                return typeof(SiteRow);
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override void OnRowChanged(System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanged(e);
                if ((this.siteRowChangedHandler != null)) {
                    this.siteRowChangedHandler(this, new SiteRowChangeEvent(((SiteRow)(e.Row)), e.Action));
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override void OnRowChanging(System.Data.DataRowChangeEventArgs e) {
                base.OnRowChanging(e);
                if ((this.siteRowChangingHandler != null)) {
                    this.siteRowChangingHandler(this, new SiteRowChangeEvent(((SiteRow)(e.Row)), e.Action));
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override void OnRowDeleted(System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleted(e);
                if ((this.siteRowDeletedHandler != null)) {
                    this.siteRowDeletedHandler(this, new SiteRowChangeEvent(((SiteRow)(e.Row)), e.Action));
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override void OnRowDeleting(System.Data.DataRowChangeEventArgs e) {
                base.OnRowDeleting(e);
                if ((this.siteRowDeletingHandler != null)) {
                    this.siteRowDeletingHandler(this, new SiteRowChangeEvent(((SiteRow)(e.Row)), e.Action));
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void RemoveSiteRow(SiteRow row) {
                this.Rows.Remove(row);
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public static System.Xml.Schema.XmlSchemaComplexType GetTypedTableSchema(System.Xml.Schema.XmlSchemaSet xs) {
                System.Xml.Schema.XmlSchemaComplexType type = new System.Xml.Schema.XmlSchemaComplexType();
                System.Xml.Schema.XmlSchemaSequence sequence = new System.Xml.Schema.XmlSchemaSequence();
                ConfigDataSet ds = new ConfigDataSet();
                System.Xml.Schema.XmlSchemaAny anyElement = new System.Xml.Schema.XmlSchemaAny();
                anyElement.Namespace = "http://www.w3.org/2001/XMLSchema";
                anyElement.MinOccurs = new decimal(0);
                anyElement.MaxOccurs = decimal.MaxValue;
                anyElement.ProcessContents = System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(anyElement);
                System.Xml.Schema.XmlSchemaAny diffgramElement = new System.Xml.Schema.XmlSchemaAny();
                diffgramElement.Namespace = "urn:schemas-microsoft-com:xml-diffgram-v1";
                diffgramElement.MinOccurs = new decimal(1);
                diffgramElement.ProcessContents = System.Xml.Schema.XmlSchemaContentProcessing.Lax;
                sequence.Items.Add(diffgramElement);
                System.Xml.Schema.XmlSchemaAttribute namespaceAttribute = new System.Xml.Schema.XmlSchemaAttribute();
                namespaceAttribute.Name = "namespace";
                namespaceAttribute.FixedValue = ds.Namespace;
                type.Attributes.Add(namespaceAttribute);
                System.Xml.Schema.XmlSchemaAttribute tableTypeAttribute = new System.Xml.Schema.XmlSchemaAttribute();
                tableTypeAttribute.Name = "tableTypeName";
                tableTypeAttribute.FixedValue = "SiteDataTable";
                type.Attributes.Add(tableTypeAttribute);
                type.Particle = sequence;
                System.Xml.Schema.XmlSchema dsSchema = ds.GetSchemaSerializable();
                if (xs.Contains(dsSchema.TargetNamespace)) {
                    System.IO.MemoryStream stream1 = new System.IO.MemoryStream();
                    System.IO.MemoryStream stream2 = new System.IO.MemoryStream();
                    try {
                        System.Xml.Schema.XmlSchema schema = null;
                        dsSchema.Write(stream1);
                        for (System.Collections.IEnumerator schemas = xs.Schemas(dsSchema.TargetNamespace).GetEnumerator(); schemas.MoveNext(); ) {
                            schema = ((System.Xml.Schema.XmlSchema)(schemas.Current));
                            stream2.SetLength(0);
                            schema.Write(stream2);
                            if ((stream1.Length == stream2.Length)) {
                                stream1.Position = 0;
                                stream2.Position = 0;
                                for (; ((stream1.Position != stream1.Length) 
                                            && (stream1.ReadByte() == stream2.ReadByte())); ) {
                                    ;
                                }
                                if ((stream1.Position == stream1.Length)) {
                                    return type;
                                }
                            }
                        }
                    }
                    finally {
                        if ((stream1 != null)) {
                            stream1.Close();
                        }
                        if ((stream2 != null)) {
                            stream2.Close();
                        }
                    }
                }
                xs.Add(dsSchema);
                return type;
            }
        }
        
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class SiteRow : System.Data.DataRow {
            
            private SiteDataTable siteTable;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal SiteRow(System.Data.DataRowBuilder rb) : 
                    base(rb) {
                this.siteTable = ((SiteDataTable)(this.Table));
            }

            public string[] FTPInterfaces 
            {
                get 
                {
                    foreach(ServerSiteRow row in ((ConfigDataSet)this.Table.DataSet).MachineServerRow.GetServerSiteRows())
                    {
                        if(row.SiteID == this.SiteID)
                        {
                            return row.GetFTPInterfaces();
                        }
                    }
                    throw new ConfigException("Could not find server-site row for this server");
                }
                set 
                {
                    foreach(ServerSiteRow row in ((ConfigDataSet)this.Table.DataSet).MachineServerRow.GetServerSiteRows())
                    {
                        if(row.SiteID == this.SiteID)
                        {
                            row.SetFTPInterfaces(value);
                            return;
                        }
                    }
                    throw new ConfigException("Could not find server-site row for this server");
                }
            }               
    
            public string[] SFTPInterfaces 
            {
                get 
                {
                    foreach(ServerSiteRow row in ((ConfigDataSet)this.Table.DataSet).MachineServerRow.GetServerSiteRows())
                    {
                        if(row.SiteID == this.SiteID)
                        {
                            return row.GetSFTPInterfaces();
                        }
                    }
                    throw new ConfigException("Could not find server-site row for this server");
                }
                set 
                {
                    foreach(ServerSiteRow row in ((ConfigDataSet)this.Table.DataSet).MachineServerRow.GetServerSiteRows())
                    {
                        if(row.SiteID == this.SiteID)
                        {
                            row.SetSFTPInterfaces(value);
                            return;
                        }
                    }
                    throw new ConfigException("Could not find server-site row for this server");
                }
            }               
    
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Guid SiteID {
                get {
                    return ((global::System.Guid)(this[this.siteTable.SiteIDColumn]));
                }
                set {
                    this[this.siteTable.SiteIDColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Name {
                get {
                    return ((string)(this[this.siteTable.NameColumn]));
                }
                set {
                    this[this.siteTable.NameColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool Enabled {
                get {
                    return ((bool)(this[this.siteTable.EnabledColumn]));
                }
                set {
                    this[this.siteTable.EnabledColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int PortFTP {
                get {
                    return ((int)(this[this.siteTable.PortFTPColumn]));
                }
                set {
                    this[this.siteTable.PortFTPColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int PortFTPSImplicit {
                get {
                    return ((int)(this[this.siteTable.PortFTPSImplicitColumn]));
                }
                set {
                    this[this.siteTable.PortFTPSImplicitColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string WelcomeMessage {
                get {
                    try {
                        return ((string)(this[this.siteTable.WelcomeMessageColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'WelcomeMessage\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.WelcomeMessageColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int MaxConnections {
                get {
                    try {
                        return ((int)(this[this.siteTable.MaxConnectionsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'MaxConnections\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.MaxConnectionsColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int MaxLoginAttempts {
                get {
                    try {
                        return ((int)(this[this.siteTable.MaxLoginAttemptsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'MaxLoginAttempts\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.MaxLoginAttemptsColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int TimeoutStalled {
                get {
                    try {
                        return ((int)(this[this.siteTable.TimeoutStalledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'TimeoutStalled\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.TimeoutStalledColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int TimeoutIdle {
                get {
                    try {
                        return ((int)(this[this.siteTable.TimeoutIdleColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'TimeoutIdle\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.TimeoutIdleColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int TimeoutLogin {
                get {
                    try {
                        return ((int)(this[this.siteTable.TimeoutLoginColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'TimeoutLogin\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.TimeoutLoginColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int TimeoutPassiveWait {
                get {
                    try {
                        return ((int)(this[this.siteTable.TimeoutPassiveWaitColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'TimeoutPassiveWait\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.TimeoutPassiveWaitColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool FTPSVerifyClient {
                get {
                    return ((bool)(this[this.siteTable.FTPSVerifyClientColumn]));
                }
                set {
                    this[this.siteTable.FTPSVerifyClientColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int AnonymousMaxConnections {
                get {
                    try {
                        return ((int)(this[this.siteTable.AnonymousMaxConnectionsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AnonymousMaxConnections\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.AnonymousMaxConnectionsColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string DefaultCulture {
                get {
                    try {
                        return ((string)(this[this.siteTable.DefaultCultureColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DefaultCulture\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.DefaultCultureColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool FTPEnabled {
                get {
                    return ((bool)(this[this.siteTable.FTPEnabledColumn]));
                }
                set {
                    this[this.siteTable.FTPEnabledColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool FTPSEnabled {
                get {
                    return ((bool)(this[this.siteTable.FTPSEnabledColumn]));
                }
                set {
                    this[this.siteTable.FTPSEnabledColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool SFTPEnabled {
                get {
                    return ((bool)(this[this.siteTable.SFTPEnabledColumn]));
                }
                set {
                    this[this.siteTable.SFTPEnabledColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int PortSFTP {
                get {
                    return ((int)(this[this.siteTable.PortSFTPColumn]));
                }
                set {
                    this[this.siteTable.PortSFTPColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public byte[] SSLCertificate {
                get {
                    try {
                        return ((byte[])(this[this.siteTable.SSLCertificateColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SSLCertificate\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.SSLCertificateColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string SSLCertificatePassword {
                get {
                    try {
                        return ((string)(this[this.siteTable.SSLCertificatePasswordColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SSLCertificatePassword\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.SSLCertificatePasswordColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Guid AnonymousUserID {
                get {
                    try {
                        return ((global::System.Guid)(this[this.siteTable.AnonymousUserIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AnonymousUserID\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.AnonymousUserIDColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool FTPSImplicitEnabled {
                get {
                    return ((bool)(this[this.siteTable.FTPSImplicitEnabledColumn]));
                }
                set {
                    this[this.siteTable.FTPSImplicitEnabledColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool AnonymousEnabled {
                get {
                    try {
                        return ((bool)(this[this.siteTable.AnonymousEnabledColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'AnonymousEnabled\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.AnonymousEnabledColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime CreatedTime {
                get {
                    return ((global::System.DateTime)(this[this.siteTable.CreatedTimeColumn]));
                }
                set {
                    this[this.siteTable.CreatedTimeColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.DateTime ModifiedTime {
                get {
                    return ((global::System.DateTime)(this[this.siteTable.ModifiedTimeColumn]));
                }
                set {
                    this[this.siteTable.ModifiedTimeColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Guid DefaultHomeDirID {
                get {
                    try {
                        return ((global::System.Guid)(this[this.siteTable.DefaultHomeDirIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DefaultHomeDirID\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.DefaultHomeDirIDColumn] = value;
                }
            }
            
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int PASVPortMin {
                get {
                    try {
                        return ((int)(this[this.siteTable.PASVPortMinColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PASVPortMin\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.PASVPortMinColumn] = value;
                }
            }
        }
    }
}
