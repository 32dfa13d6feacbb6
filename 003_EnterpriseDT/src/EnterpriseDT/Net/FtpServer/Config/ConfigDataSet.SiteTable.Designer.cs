#pragma warning disable 1591

namespace EnterpriseDT.Net.FtpServer.Config {
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    [global::System.Serializable()]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    [global::System.ComponentModel.ToolboxItem(true)]
    [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedDataSetSchema")]
    [global::System.Xml.Serialization.XmlRootAttribute("ConfigDataSet")]
    [global::System.ComponentModel.Design.HelpKeywordAttribute("vs.data.DataSet")]
    [global::System.Reflection.ObfuscationAttribute(Exclude=true)]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
    public partial class ConfigDataSet : global::System.Data.DataSet {
        /// <summary>
        ///Row event argument class
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class ServerSiteRowChangeEvent : global::System.EventArgs {
            private ConfigDataSet.ServerSiteRow changedRow;
            private global::System.Data.DataRowAction action;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ConfigDataSet.ServerSiteRow Row {
                get {
                    return this.changedRow;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataRowAction Action {
                get {
                    return this.action;
                }
            }
        }
        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        [global::System.Serializable()]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class SiteDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            private global::System.Data.DataColumn columnSiteID;
            private global::System.Data.DataColumn columnName;
            private global::System.Data.DataColumn columnEnabled;
            private global::System.Data.DataColumn columnPortFTP;
            private global::System.Data.DataColumn columnPortFTPSImplicit;
            private global::System.Data.DataColumn columnWelcomeMessage;
            private global::System.Data.DataColumn columnMaxConnections;
            private global::System.Data.DataColumn columnMaxLoginAttempts;
            private global::System.Data.DataColumn columnTimeoutStalled;
            private global::System.Data.DataColumn columnTimeoutIdle;
            private global::System.Data.DataColumn columnTimeoutLogin;
            private global::System.Data.DataColumn columnTimeoutPassiveWait;
            private global::System.Data.DataColumn columnFTPSVerifyClient;
            private global::System.Data.DataColumn columnAnonymousMaxConnections;
            private global::System.Data.DataColumn columnDefaultCulture;
            private global::System.Data.DataColumn columnFTPEnabled;
            private global::System.Data.DataColumn columnFTPSEnabled;
            private global::System.Data.DataColumn columnSFTPEnabled;
            private global::System.Data.DataColumn columnPortSFTP;
            private global::System.Data.DataColumn columnSSLCertificate;
            private global::System.Data.DataColumn columnSSLCertificatePassword;
            private global::System.Data.DataColumn columnAnonymousUserID;
            private global::System.Data.DataColumn columnFTPSImplicitEnabled;
            private global::System.Data.DataColumn columnAnonymousEnabled;
            private global::System.Data.DataColumn columnCreatedTime;
            private global::System.Data.DataColumn columnModifiedTime;
            private global::System.Data.DataColumn columnDefaultHomeDirID;
            private global::System.Data.DataColumn columnPASVPortMin;
            private global::System.Data.DataColumn columnPASVPortMax;
            private global::System.Data.DataColumn columnPASVIP;
            private global::System.Data.DataColumn columnSystem;
            private global::System.Data.DataColumn columnListingFormatID;
            private global::System.Data.DataColumn columnEncoding;
            private global::System.Data.DataColumn columnSSHKeyPairRSA;
            private global::System.Data.DataColumn columnSSHKeyPairDSA;
            private global::System.Data.DataColumn columnSSHCipher;
            private global::System.Data.DataColumn columnSSHCompression;
            private global::System.Data.DataColumn columnSSHMAC;
            private global::System.Data.DataColumn columnSSHKeyAlgorithm;
            private global::System.Data.DataColumn columnSSLCipherSuites;
            private global::System.Data.DataColumn columnSSHAuthTypes;
            private global::System.Data.DataColumn columnSSHKeyExchange;
            private global::System.Data.DataColumn columnIPFilterID;
            private global::System.Data.DataColumn columnSCPEnabled;
            private global::System.Data.DataColumn columnDefaultWindowsUserID;
            private global::System.Data.DataColumn columnDefaultWindowsUserEnabled;
            private global::System.Data.DataColumn columnDefaultWindowsUserGroups;
            private global::System.Data.DataColumn columnHomeDirIsRoot;
            private global::System.Data.DataColumn columnAutoBanTriggerCount;
            private global::System.Data.DataColumn columnAutoBanTriggerPeriod;
            private global::System.Data.DataColumn columnAutoBanDuration;
            private ConfigDataSet.SiteRowChangeEventHandler siteRowChangingHandler;
            private ConfigDataSet.SiteRowChangeEventHandler siteRowChangedHandler;
            private ConfigDataSet.SiteRowChangeEventHandler siteRowDeletingHandler;
            private ConfigDataSet.SiteRowChangeEventHandler siteRowDeletedHandler;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public SiteDataTable() {
                this.TableName = "Site";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal SiteDataTable(global::System.Data.DataTable table) {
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
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected SiteDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
                    base(info, context) {
                this.InitVars();
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SiteIDColumn {
                get {
                    return this.columnSiteID;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn NameColumn {
                get {
                    return this.columnName;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn EnabledColumn {
                get {
                    return this.columnEnabled;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn PortFTPColumn {
                get {
                    return this.columnPortFTP;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn PortFTPSImplicitColumn {
                get {
                    return this.columnPortFTPSImplicit;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn WelcomeMessageColumn {
                get {
                    return this.columnWelcomeMessage;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn MaxConnectionsColumn {
                get {
                    return this.columnMaxConnections;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn MaxLoginAttemptsColumn {
                get {
                    return this.columnMaxLoginAttempts;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TimeoutStalledColumn {
                get {
                    return this.columnTimeoutStalled;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TimeoutIdleColumn {
                get {
                    return this.columnTimeoutIdle;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TimeoutLoginColumn {
                get {
                    return this.columnTimeoutLogin;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn TimeoutPassiveWaitColumn {
                get {
                    return this.columnTimeoutPassiveWait;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn FTPSVerifyClientColumn {
                get {
                    return this.columnFTPSVerifyClient;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AnonymousMaxConnectionsColumn {
                get {
                    return this.columnAnonymousMaxConnections;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DefaultCultureColumn {
                get {
                    return this.columnDefaultCulture;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn FTPEnabledColumn {
                get {
                    return this.columnFTPEnabled;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn FTPSEnabledColumn {
                get {
                    return this.columnFTPSEnabled;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SFTPEnabledColumn {
                get {
                    return this.columnSFTPEnabled;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn PortSFTPColumn {
                get {
                    return this.columnPortSFTP;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SSLCertificateColumn {
                get {
                    return this.columnSSLCertificate;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SSLCertificatePasswordColumn {
                get {
                    return this.columnSSLCertificatePassword;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AnonymousUserIDColumn {
                get {
                    return this.columnAnonymousUserID;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn FTPSImplicitEnabledColumn {
                get {
                    return this.columnFTPSImplicitEnabled;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AnonymousEnabledColumn {
                get {
                    return this.columnAnonymousEnabled;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn CreatedTimeColumn {
                get {
                    return this.columnCreatedTime;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn ModifiedTimeColumn {
                get {
                    return this.columnModifiedTime;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DefaultHomeDirIDColumn {
                get {
                    return this.columnDefaultHomeDirID;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn PASVPortMinColumn {
                get {
                    return this.columnPASVPortMin;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn PASVPortMaxColumn {
                get {
                    return this.columnPASVPortMax;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn PASVIPColumn {
                get {
                    return this.columnPASVIP;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SystemColumn {
                get {
                    return this.columnSystem;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn ListingFormatIDColumn {
                get {
                    return this.columnListingFormatID;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn EncodingColumn {
                get {
                    return this.columnEncoding;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SSHKeyPairRSAColumn {
                get {
                    return this.columnSSHKeyPairRSA;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SSHKeyPairDSAColumn {
                get {
                    return this.columnSSHKeyPairDSA;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SSHCipherColumn {
                get {
                    return this.columnSSHCipher;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SSHCompressionColumn {
                get {
                    return this.columnSSHCompression;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SSHMACColumn {
                get {
                    return this.columnSSHMAC;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SSHKeyAlgorithmColumn {
                get {
                    return this.columnSSHKeyAlgorithm;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SSLCipherSuitesColumn {
                get {
                    return this.columnSSLCipherSuites;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SSHAuthTypesColumn {
                get {
                    return this.columnSSHAuthTypes;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SSHKeyExchangeColumn {
                get {
                    return this.columnSSHKeyExchange;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn IPFilterIDColumn {
                get {
                    return this.columnIPFilterID;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn SCPEnabledColumn {
                get {
                    return this.columnSCPEnabled;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DefaultWindowsUserIDColumn {
                get {
                    return this.columnDefaultWindowsUserID;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DefaultWindowsUserEnabledColumn {
                get {
                    return this.columnDefaultWindowsUserEnabled;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn DefaultWindowsUserGroupsColumn {
                get {
                    return this.columnDefaultWindowsUserGroups;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn HomeDirIsRootColumn {
                get {
                    return this.columnHomeDirIsRoot;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AutoBanTriggerCountColumn {
                get {
                    return this.columnAutoBanTriggerCount;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AutoBanTriggerPeriodColumn {
                get {
                    return this.columnAutoBanTriggerPeriod;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public global::System.Data.DataColumn AutoBanDurationColumn {
                get {
                    return this.columnAutoBanDuration;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            [global::System.ComponentModel.Browsable(false)]
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ConfigDataSet.SiteRow this[int index] {
                get {
                    return ((ConfigDataSet.SiteRow)(this.Rows[index]));
                }
            }
            public event SiteRowChangeEventHandler SiteRowChanging {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add {
                    this.siteRowChangingHandler += value;
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove {
                    this.siteRowChangingHandler -= value;
                }
            }
            public event SiteRowChangeEventHandler SiteRowChanged {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add {
                    this.siteRowChangedHandler += value;
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove {
                    this.siteRowChangedHandler -= value;
                }
            }
            public event SiteRowChangeEventHandler SiteRowDeleting {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add {
                    this.siteRowDeletingHandler += value;
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove {
                    this.siteRowDeletingHandler -= value;
                }
            }
            public event SiteRowChangeEventHandler SiteRowDeleted {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add {
                    this.siteRowDeletedHandler += value;
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove {
                    this.siteRowDeletedHandler -= value;
                }
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddSiteRow(ConfigDataSet.SiteRow row) {
                this.Rows.Add(row);
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ConfigDataSet.SiteRow AddSiteRow(System.Guid SiteID, string Name, bool Enabled, int PortFTP, int PortFTPSImplicit, string WelcomeMessage, int MaxConnections, int MaxLoginAttempts, int TimeoutStalled, int TimeoutIdle, int TimeoutLogin, int TimeoutPassiveWait, bool FTPSVerifyClient, int AnonymousMaxConnections, string DefaultCulture, bool FTPEnabled, bool FTPSEnabled, bool SFTPEnabled, int PortSFTP, byte[] SSLCertificate, string SSLCertificatePassword, ConfigDataSet.UserRow parentUserRowByFK_User_Site, bool FTPSImplicitEnabled, bool AnonymousEnabled, System.DateTime CreatedTime, System.DateTime ModifiedTime, System.Guid DefaultHomeDirID, int PASVPortMin, int PASVPortMax, string PASVIP, bool System, ConfigDataSet.ListingFormatRow parentListingFormatRowByFK_ListingFormat_Site, string Encoding, byte[] SSHKeyPairRSA, byte[] SSHKeyPairDSA, int SSHCipher, int SSHCompression, int SSHMAC, int SSHKeyAlgorithm, int SSLCipherSuites, int SSHAuthTypes, int SSHKeyExchange, ConfigDataSet.IPFilterRow parentIPFilterRowBySite_IPFilter, bool SCPEnabled, System.Guid DefaultWindowsUserID, bool DefaultWindowsUserEnabled, string DefaultWindowsUserGroups, bool HomeDirIsRoot, int AutoBanTriggerCount, int AutoBanTriggerPeriod, int AutoBanDuration) {
                ConfigDataSet.SiteRow rowSiteRow = ((ConfigDataSet.SiteRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        SiteID,
                        Name,
                        Enabled,
                        PortFTP,
                        PortFTPSImplicit,
                        WelcomeMessage,
                        MaxConnections,
                        MaxLoginAttempts,
                        TimeoutStalled,
                        TimeoutIdle,
                        TimeoutLogin,
                        TimeoutPassiveWait,
                        FTPSVerifyClient,
                        AnonymousMaxConnections,
                        DefaultCulture,
                        FTPEnabled,
                        FTPSEnabled,
                        SFTPEnabled,
                        PortSFTP,
                        SSLCertificate,
                        SSLCertificatePassword,
                        null,
                        FTPSImplicitEnabled,
                        AnonymousEnabled,
                        CreatedTime,
                        ModifiedTime,
                        DefaultHomeDirID,
                        PASVPortMin,
                        PASVPortMax,
                        PASVIP,
                        System,
                        null,
                        Encoding,
                        SSHKeyPairRSA,
                        SSHKeyPairDSA,
                        SSHCipher,
                        SSHCompression,
                        SSHMAC,
                        SSHKeyAlgorithm,
                        SSLCipherSuites,
                        SSHAuthTypes,
                        SSHKeyExchange,
                        null,
                        SCPEnabled,
                        DefaultWindowsUserID,
                        DefaultWindowsUserEnabled,
                        DefaultWindowsUserGroups,
                        HomeDirIsRoot,
                        AutoBanTriggerCount,
                        AutoBanTriggerPeriod,
                        AutoBanDuration};
                if ((parentUserRowByFK_User_Site != null)) {
                    columnValuesArray[21] = parentUserRowByFK_User_Site[0];
                }
                if ((parentListingFormatRowByFK_ListingFormat_Site != null)) {
                    columnValuesArray[31] = parentListingFormatRowByFK_ListingFormat_Site[0];
                }
                if ((parentIPFilterRowBySite_IPFilter != null)) {
                    columnValuesArray[42] = parentIPFilterRowBySite_IPFilter[0];
                }
                rowSiteRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowSiteRow);
                return rowSiteRow;
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ConfigDataSet.SiteRow FindBySiteID(System.Guid SiteID) {
                return ((ConfigDataSet.SiteRow)(this.Rows.Find(new object[] {
                            SiteID})));
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public virtual global::System.Collections.IEnumerator GetEnumerator() {
                return this.Rows.GetEnumerator();
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public override global::System.Data.DataTable Clone() {
                ConfigDataSet.SiteDataTable cln = ((ConfigDataSet.SiteDataTable)(base.Clone()));
                cln.InitVars();
                return cln;
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            protected override global::System.Data.DataTable CreateInstance() {
                return new ConfigDataSet.SiteDataTable();
            }
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal void InitVars() {
                this.columnSiteID = base.Columns["SiteID"];
                this.columnName = base.Columns["Name"];
                this.columnEnabled = base.Columns["Enabled"];
                this.columnPortFTP = base.Columns["PortFTP"];
                this.columnPortFTPSImplicit = base.Columns["PortFTPSImplicit"];
                this.columnWelcomeMessage = base.Columns["WelcomeMessage"];
                this.columnMaxConnections = base.Columns["MaxConnections"];
                this.columnMaxLoginAttempts = base.Columns["MaxLoginAttempts"];
                this.columnTimeoutStalled = base.Columns["TimeoutStalled"];
                this.columnTimeoutIdle = base.Columns["TimeoutIdle"];
                this.columnTimeoutLogin = base.Columns["TimeoutLogin"];
                this.columnTimeoutPassiveWait = base.Columns["TimeoutPassiveWait"];
                this.columnFTPSVerifyClient = base.Columns["FTPSVerifyClient"];
                this.columnAnonymousMaxConnections = base.Columns["AnonymousMaxConnections"];
                this.columnDefaultCulture = base.Columns["DefaultCulture"];
                this.columnFTPEnabled = base.Columns["FTPEnabled"];
                this.columnFTPSEnabled = base.Columns["FTPSEnabled"];
                this.columnSFTPEnabled = base.Columns["SFTPEnabled"];
                this.columnPortSFTP = base.Columns["PortSFTP"];
                this.columnSSLCertificate = base.Columns["SSLCertificate"];
                this.columnSSLCertificatePassword = base.Columns["SSLCertificatePassword"];
                this.columnAnonymousUserID = base.Columns["AnonymousUserID"];
                this.columnFTPSImplicitEnabled = base.Columns["FTPSImplicitEnabled"];
                this.columnAnonymousEnabled = base.Columns["AnonymousEnabled"];
                this.columnCreatedTime = base.Columns["CreatedTime"];
                this.columnModifiedTime = base.Columns[MODIFIED_TIME];
                this.columnDefaultHomeDirID = base.Columns["DefaultHomeDirID"];
                this.columnPASVPortMin = base.Columns["PASVPortMin"];
                this.columnPASVPortMax = base.Columns["PASVPortMax"];
                this.columnPASVIP = base.Columns["PASVIP"];
                this.columnSystem = base.Columns["System"];
                this.columnListingFormatID = base.Columns["ListingFormatID"];
                this.columnEncoding = base.Columns["Encoding"];
                this.columnSSHKeyPairRSA = base.Columns["SSHKeyPairRSA"];
                this.columnSSHKeyPairDSA = base.Columns["SSHKeyPairDSA"];
                this.columnSSHCipher = base.Columns["SSHCipher"];
                this.columnSSHCompression = base.Columns["SSHCompression"];
                this.columnSSHMAC = base.Columns["SSHMAC"];
                this.columnSSHKeyAlgorithm = base.Columns["SSHKeyAlgorithm"];
                this.columnSSLCipherSuites = base.Columns["SSLCipherSuites"];
                this.columnSSHAuthTypes = base.Columns["SSHAuthTypes"];
                this.columnSSHKeyExchange = base.Columns["SSHKeyExchange"];
                this.columnIPFilterID = base.Columns["IPFilterID"];
                this.columnSCPEnabled = base.Columns["SCPEnabled"];
                this.columnDefaultWindowsUserID = base.Columns["DefaultWindowsUserID"];
                this.columnDefaultWindowsUserEnabled = base.Columns["DefaultWindowsUserEnabled"];
                this.columnDefaultWindowsUserGroups = base.Columns["DefaultWindowsUserGroups"];
                this.columnHomeDirIsRoot = base.Columns["HomeDirIsRoot"];
                this.columnAutoBanTriggerCount = base.Columns["AutoBanTriggerCount"];
                this.columnAutoBanTriggerPeriod = base.Columns["AutoBanTriggerPeriod"];
                this.columnAutoBanDuration = base.Columns["AutoBanDuration"];
                this.InitVarsMain();
            }
        }
    }
}

#pragma warning restore 1591
