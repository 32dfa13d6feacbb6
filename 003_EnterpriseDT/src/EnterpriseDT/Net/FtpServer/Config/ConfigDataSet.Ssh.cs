namespace EnterpriseDT.Net.FtpServer.Config
{
    /// <summary>
    /// The Site columns of the SSH services beside SFTP and SCP: the shell and TCP forwarding.
    /// </summary>
    public partial class ConfigDataSet
    {
        public partial class SiteDataTable
        {
            private global::System.Data.DataColumn columnSSHTerminalEnabled;
            private global::System.Data.DataColumn columnSSHForwardingEnabled;

            public global::System.Data.DataColumn SSHTerminalEnabledColumn
            {
                get { return this.columnSSHTerminalEnabled; }
            }

            public global::System.Data.DataColumn SSHForwardingEnabledColumn
            {
                get { return this.columnSSHForwardingEnabled; }
            }

            private void InitVarsSsh()
            {
                this.columnSSHTerminalEnabled = base.Columns["SSHTerminalEnabled"];
                this.columnSSHForwardingEnabled = base.Columns["SSHForwardingEnabled"];
            }

            private void InitClassSsh()
            {
                this.columnSSHTerminalEnabled = new global::System.Data.DataColumn("SSHTerminalEnabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSHTerminalEnabled);
                this.columnSSHTerminalEnabled.AllowDBNull = false;
                this.columnSSHTerminalEnabled.DefaultValue = ((bool)(true));
                this.columnSSHForwardingEnabled = new global::System.Data.DataColumn("SSHForwardingEnabled", typeof(bool), null, global::System.Data.MappingType.Element);
                base.Columns.Add(this.columnSSHForwardingEnabled);
                this.columnSSHForwardingEnabled.AllowDBNull = false;
                this.columnSSHForwardingEnabled.DefaultValue = ((bool)(true));
            }
        }

        public partial class SiteRow
        {
            public bool SSHTerminalEnabled
            {
                get { return ((bool)(this[this.siteTable.SSHTerminalEnabledColumn])); }
                set { this[this.siteTable.SSHTerminalEnabledColumn] = value; }
            }

            public bool SSHForwardingEnabled
            {
                get { return ((bool)(this[this.siteTable.SSHForwardingEnabledColumn])); }
                set { this[this.siteTable.SSHForwardingEnabledColumn] = value; }
            }
        }
    }
}
