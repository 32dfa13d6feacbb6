namespace EnterpriseDT.Net.FtpServer.Config {
    using System;
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class ConfigDataSet : System.Data.DataSet {
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class SiteRow : global::System.Data.DataRow {
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int PASVPortMax {
                get {
                    try {
                        return ((int)(this[this.siteTable.PASVPortMaxColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PASVPortMax\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.PASVPortMaxColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string PASVIP {
                get {
                    try {
                        return ((string)(this[this.siteTable.PASVIPColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'PASVIP\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.PASVIPColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool System {
                get {
                    return ((bool)(this[this.siteTable.SystemColumn]));
                }
                set {
                    this[this.siteTable.SystemColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string ListingFormatID {
                get {
                    return ((string)(this[this.siteTable.ListingFormatIDColumn]));
                }
                set {
                    this[this.siteTable.ListingFormatIDColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string Encoding {
                get {
                    try {
                        return ((string)(this[this.siteTable.EncodingColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'Encoding\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.EncodingColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public byte[] SSHKeyPairRSA {
                get {
                    try {
                        return ((byte[])(this[this.siteTable.SSHKeyPairRSAColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SSHKeyPairRSA\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.SSHKeyPairRSAColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public byte[] SSHKeyPairDSA {
                get {
                    try {
                        return ((byte[])(this[this.siteTable.SSHKeyPairDSAColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SSHKeyPairDSA\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.SSHKeyPairDSAColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int SSHCipher {
                get {
                    try {
                        return ((int)(this[this.siteTable.SSHCipherColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SSHCipher\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.SSHCipherColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int SSHCompression {
                get {
                    try {
                        return ((int)(this[this.siteTable.SSHCompressionColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SSHCompression\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.SSHCompressionColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int SSHMAC {
                get {
                    try {
                        return ((int)(this[this.siteTable.SSHMACColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SSHMAC\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.SSHMACColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int SSHKeyAlgorithm {
                get {
                    try {
                        return ((int)(this[this.siteTable.SSHKeyAlgorithmColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SSHKeyAlgorithm\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.SSHKeyAlgorithmColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int SSLCipherSuites {
                get {
                    try {
                        return ((int)(this[this.siteTable.SSLCipherSuitesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SSLCipherSuites\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.SSLCipherSuitesColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int SSHAuthTypes {
                get {
                    try {
                        return ((int)(this[this.siteTable.SSHAuthTypesColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SSHAuthTypes\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.SSHAuthTypesColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int SSHKeyExchange {
                get {
                    try {
                        return ((int)(this[this.siteTable.SSHKeyExchangeColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'SSHKeyExchange\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.SSHKeyExchangeColumn] = value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public System.Guid IPFilterID {
                get {
                    try {
                        return ((System.Guid)(this[this.siteTable.IPFilterIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'IPFilterID\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.IPFilterIDColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool SCPEnabled {
                get {
                    return ((bool)(this[this.siteTable.SCPEnabledColumn]));
                }
                set {
                    this[this.siteTable.SCPEnabledColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public System.Guid DefaultWindowsUserID {
                get {
                    try {
                        return ((System.Guid)(this[this.siteTable.DefaultWindowsUserIDColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DefaultWindowsUserID\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.DefaultWindowsUserIDColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool DefaultWindowsUserEnabled {
                get {
                    return ((bool)(this[this.siteTable.DefaultWindowsUserEnabledColumn]));
                }
                set {
                    this[this.siteTable.DefaultWindowsUserEnabledColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public string DefaultWindowsUserGroups {
                get {
                    try {
                        return ((string)(this[this.siteTable.DefaultWindowsUserGroupsColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException("The value for column \'DefaultWindowsUserGroups\' in table \'Site\' is DBNull.", e);
                    }
                }
                set {
                    this[this.siteTable.DefaultWindowsUserGroupsColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool HomeDirIsRoot {
                get {
                    return ((bool)(this[this.siteTable.HomeDirIsRootColumn]));
                }
                set {
                    this[this.siteTable.HomeDirIsRootColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int AutoBanTriggerCount {
                get {
                    return ((int)(this[this.siteTable.AutoBanTriggerCountColumn]));
                }
                set {
                    this[this.siteTable.AutoBanTriggerCountColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int AutoBanTriggerPeriod {
                get {
                    return ((int)(this[this.siteTable.AutoBanTriggerPeriodColumn]));
                }
                set {
                    this[this.siteTable.AutoBanTriggerPeriodColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int AutoBanDuration {
                get {
                    return ((int)(this[this.siteTable.AutoBanDurationColumn]));
                }
                set {
                    this[this.siteTable.AutoBanDurationColumn] = value;
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public UserRow UserRow {
                get {
                    return ((UserRow)(this.GetParentRow(this.Table.ParentRelations["FK_User_Site"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["FK_User_Site"]);
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ListingFormatRow ListingFormatRow {
                get {
                    return ((ListingFormatRow)(this.GetParentRow(this.Table.ParentRelations["FK_ListingFormat_Site"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["FK_ListingFormat_Site"]);
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public IPFilterRow IPFilterRow {
                get {
                    return ((IPFilterRow)(this.GetParentRow(this.Table.ParentRelations["Site_IPFilter"])));
                }
                set {
                    this.SetParentRow(value, this.Table.ParentRelations["Site_IPFilter"]);
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsWelcomeMessageNull() {
                return this.IsNull(this.siteTable.WelcomeMessageColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetWelcomeMessageNull() {
                this[this.siteTable.WelcomeMessageColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsMaxConnectionsNull() {
                return this.IsNull(this.siteTable.MaxConnectionsColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetMaxConnectionsNull() {
                this[this.siteTable.MaxConnectionsColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsMaxLoginAttemptsNull() {
                return this.IsNull(this.siteTable.MaxLoginAttemptsColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetMaxLoginAttemptsNull() {
                this[this.siteTable.MaxLoginAttemptsColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTimeoutStalledNull() {
                return this.IsNull(this.siteTable.TimeoutStalledColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTimeoutStalledNull() {
                this[this.siteTable.TimeoutStalledColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTimeoutIdleNull() {
                return this.IsNull(this.siteTable.TimeoutIdleColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTimeoutIdleNull() {
                this[this.siteTable.TimeoutIdleColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTimeoutLoginNull() {
                return this.IsNull(this.siteTable.TimeoutLoginColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTimeoutLoginNull() {
                this[this.siteTable.TimeoutLoginColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsTimeoutPassiveWaitNull() {
                return this.IsNull(this.siteTable.TimeoutPassiveWaitColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetTimeoutPassiveWaitNull() {
                this[this.siteTable.TimeoutPassiveWaitColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAnonymousMaxConnectionsNull() {
                return this.IsNull(this.siteTable.AnonymousMaxConnectionsColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAnonymousMaxConnectionsNull() {
                this[this.siteTable.AnonymousMaxConnectionsColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDefaultCultureNull() {
                return this.IsNull(this.siteTable.DefaultCultureColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDefaultCultureNull() {
                this[this.siteTable.DefaultCultureColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSSLCertificateNull() {
                return this.IsNull(this.siteTable.SSLCertificateColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSSLCertificateNull() {
                this[this.siteTable.SSLCertificateColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSSLCertificatePasswordNull() {
                return this.IsNull(this.siteTable.SSLCertificatePasswordColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSSLCertificatePasswordNull() {
                this[this.siteTable.SSLCertificatePasswordColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAnonymousUserIDNull() {
                return this.IsNull(this.siteTable.AnonymousUserIDColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAnonymousUserIDNull() {
                this[this.siteTable.AnonymousUserIDColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsAnonymousEnabledNull() {
                return this.IsNull(this.siteTable.AnonymousEnabledColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetAnonymousEnabledNull() {
                this[this.siteTable.AnonymousEnabledColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDefaultHomeDirIDNull() {
                return this.IsNull(this.siteTable.DefaultHomeDirIDColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDefaultHomeDirIDNull() {
                this[this.siteTable.DefaultHomeDirIDColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsPASVPortMinNull() {
                return this.IsNull(this.siteTable.PASVPortMinColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetPASVPortMinNull() {
                this[this.siteTable.PASVPortMinColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsPASVPortMaxNull() {
                return this.IsNull(this.siteTable.PASVPortMaxColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetPASVPortMaxNull() {
                this[this.siteTable.PASVPortMaxColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsPASVIPNull() {
                return this.IsNull(this.siteTable.PASVIPColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetPASVIPNull() {
                this[this.siteTable.PASVIPColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsEncodingNull() {
                return this.IsNull(this.siteTable.EncodingColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetEncodingNull() {
                this[this.siteTable.EncodingColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSSHKeyPairRSANull() {
                return this.IsNull(this.siteTable.SSHKeyPairRSAColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSSHKeyPairRSANull() {
                this[this.siteTable.SSHKeyPairRSAColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSSHKeyPairDSANull() {
                return this.IsNull(this.siteTable.SSHKeyPairDSAColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSSHKeyPairDSANull() {
                this[this.siteTable.SSHKeyPairDSAColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSSHCipherNull() {
                return this.IsNull(this.siteTable.SSHCipherColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSSHCipherNull() {
                this[this.siteTable.SSHCipherColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSSHCompressionNull() {
                return this.IsNull(this.siteTable.SSHCompressionColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSSHCompressionNull() {
                this[this.siteTable.SSHCompressionColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSSHMACNull() {
                return this.IsNull(this.siteTable.SSHMACColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSSHMACNull() {
                this[this.siteTable.SSHMACColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSSHKeyAlgorithmNull() {
                return this.IsNull(this.siteTable.SSHKeyAlgorithmColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSSHKeyAlgorithmNull() {
                this[this.siteTable.SSHKeyAlgorithmColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSSLCipherSuitesNull() {
                return this.IsNull(this.siteTable.SSLCipherSuitesColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSSLCipherSuitesNull() {
                this[this.siteTable.SSLCipherSuitesColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSSHAuthTypesNull() {
                return this.IsNull(this.siteTable.SSHAuthTypesColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSSHAuthTypesNull() {
                this[this.siteTable.SSHAuthTypesColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsSSHKeyExchangeNull() {
                return this.IsNull(this.siteTable.SSHKeyExchangeColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetSSHKeyExchangeNull() {
                this[this.siteTable.SSHKeyExchangeColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsIPFilterIDNull() {
                return this.IsNull(this.siteTable.IPFilterIDColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetIPFilterIDNull() {
                this[this.siteTable.IPFilterIDColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDefaultWindowsUserIDNull() {
                return this.IsNull(this.siteTable.DefaultWindowsUserIDColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDefaultWindowsUserIDNull() {
                this[this.siteTable.DefaultWindowsUserIDColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsDefaultWindowsUserGroupsNull() {
                return this.IsNull(this.siteTable.DefaultWindowsUserGroupsColumn);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetDefaultWindowsUserGroupsNull() {
                this[this.siteTable.DefaultWindowsUserGroupsColumn] = global::System.Convert.DBNull;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public SiteUserRow[] GetSiteUserRows() {
                if ((this.Table.ChildRelations["FK_Site_SiteUser"] == null)) {
                    return new SiteUserRow[0];
                }
                else {
                    return ((SiteUserRow[])(base.GetChildRows(this.Table.ChildRelations["FK_Site_SiteUser"])));
                }
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public ServerSiteRow[] GetServerSiteRows() {
                if ((this.Table.ChildRelations["FK_Site_ServerSite"] == null)) {
                    return new ServerSiteRow[0];
                }
                else {
                    return ((ServerSiteRow[])(base.GetChildRows(this.Table.ChildRelations["FK_Site_ServerSite"])));
                }
            }
        }
        
        /// <summary>
        ///Row event argument class
        ///</summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        public partial class SiteRowChangeEvent : global::System.EventArgs {
            
            private SiteRow row;
            
            private global::System.Data.DataRowAction action;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public SiteRowChangeEvent(SiteRow row, global::System.Data.DataRowAction action) {
                this.row = row;
                this.action = action;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public SiteRow Row {
                get {
                    return this.row;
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
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "2.0.0.0")]
        [global::System.Xml.Serialization.XmlSchemaProviderAttribute("GetTypedTableSchema")]
        public partial class SiteUserDataTable : global::System.Data.DataTable, global::System.Collections.IEnumerable {
            
            private global::System.Data.DataColumn columnSiteID;
            
            private global::System.Data.DataColumn columnUserID;
            
            private global::System.Data.DataColumn columnCreatedTime;
            
            private global::System.Data.DataColumn columnModifiedTime;
            
            private global::System.Data.DataColumn columnNodeID;
            
            private SiteUserRowChangeEventHandler siteUserRowChangingHandler;
            
            private SiteUserRowChangeEventHandler siteUserRowChangedHandler;
            
            private SiteUserRowChangeEventHandler siteUserRowDeletingHandler;
            
            private SiteUserRowChangeEventHandler siteUserRowDeletedHandler;
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public SiteUserDataTable() {
                this.TableName = "SiteUser";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal SiteUserDataTable(global::System.Data.DataTable table) {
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
            protected SiteUserDataTable(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : 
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
            public global::System.Data.DataColumn UserIDColumn {
                get {
                    return this.columnUserID;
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
            public global::System.Data.DataColumn NodeIDColumn {
                get {
                    return this.columnNodeID;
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
            public SiteUserRow this[int index] {
                get {
                    return ((SiteUserRow)(this.Rows[index]));
                }
            }
            
            public event SiteUserRowChangeEventHandler SiteUserRowChanging {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add {
                    this.siteUserRowChangingHandler += value;
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove {
                    this.siteUserRowChangingHandler -= value;
                }
            }
            
            public event SiteUserRowChangeEventHandler SiteUserRowChanged {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add {
                    this.siteUserRowChangedHandler += value;
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove {
                    this.siteUserRowChangedHandler -= value;
                }
            }
            
            public event SiteUserRowChangeEventHandler SiteUserRowDeleting {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add {
                    this.siteUserRowDeletingHandler += value;
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove {
                    this.siteUserRowDeletingHandler -= value;
                }
            }
            
            public event SiteUserRowChangeEventHandler SiteUserRowDeleted {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                add {
                    this.siteUserRowDeletedHandler += value;
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove {
                    this.siteUserRowDeletedHandler -= value;
                }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void AddSiteUserRow(SiteUserRow row) {
                this.Rows.Add(row);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public SiteUserRow AddSiteUserRow(SiteRow parentSiteRowByFK_Site_SiteUser, UserRow parentUserRowByFK_User_SiteUser, System.DateTime CreatedTime, System.DateTime ModifiedTime, NodeRow parentNodeRowBySiteUser_Node) {
                SiteUserRow rowSiteUserRow = ((SiteUserRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        null,
                        null,
                        CreatedTime,
                        ModifiedTime,
                        null};
                if ((parentSiteRowByFK_Site_SiteUser != null)) {
                    columnValuesArray[0] = parentSiteRowByFK_Site_SiteUser[0];
                }
                if ((parentUserRowByFK_User_SiteUser != null)) {
                    columnValuesArray[1] = parentUserRowByFK_User_SiteUser[0];
                }
                if ((parentNodeRowBySiteUser_Node != null)) {
                    columnValuesArray[4] = parentNodeRowBySiteUser_Node[0];
                }
                rowSiteUserRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowSiteUserRow);
                return rowSiteUserRow;
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public SiteUserRow FindBySiteIDUserID(System.Guid SiteID, System.Guid UserID) {
                return ((SiteUserRow)(this.Rows.Find(new object[] {
                            SiteID,
                            UserID})));
            }
        }
    }
}
