using System;
using System.Data;

namespace EnterpriseDT.Net.FtpServer.Config
{
    /// <summary>
    /// The site's authenticators (each a plug-in, as AuthInitInfo reads its row): asked in order of
    /// Precedence for the users the site does not hold itself; the users they accept log in as the
    /// row's user, with its settings, and each reads its own Configuration.
    /// </summary>
    public partial class ConfigDataSet
    {
        private AuthenticatorDataTable tableAuthenticator;

        public AuthenticatorDataTable Authenticator
        {
            get { return tableAuthenticator; }
        }

        private void InitClassAuth()
        {
            tableAuthenticator = new AuthenticatorDataTable();
            base.Tables.Add(tableAuthenticator);
            Relations.Add(new DataRelation("Site_Authenticator", tableSite.SiteIDColumn, tableAuthenticator.Columns["SiteID"], false));
            Relations.Add(new DataRelation("PlugIn_Authenticator", tablePlugIn.PlugInIDColumn, tableAuthenticator.Columns["PlugInID"], false));
            Relations.Add(new DataRelation("User_Authenticator", tableUser.UserIDColumn, tableAuthenticator.Columns["UserID"], false));
        }

        private void InitVarsAuth()
        {
            tableAuthenticator = (AuthenticatorDataTable)base.Tables["Authenticator"];
        }

        public class AuthenticatorDataTable : HttpTable<AuthenticatorRow>
        {
            public AuthenticatorDataTable()
                : base("Authenticator", 2, "SiteID", typeof(Guid), true, "PlugInID", typeof(Guid), true,
                    "UserID", typeof(Guid), true, "Configuration", typeof(string), false,
                    "Enabled", typeof(bool), true, "Precedence", typeof(int), true)
            {
            }

            protected override DataTable CreateInstance()
            {
                return new AuthenticatorDataTable();
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new AuthenticatorRow(builder);
            }
        }

        public class AuthenticatorRow : DataRow
        {
            internal AuthenticatorRow(DataRowBuilder builder) : base(builder)
            {
            }

            public Guid SiteID
            {
                get { return (Guid)this["SiteID"]; }
                set { this["SiteID"] = value; }
            }

            public Guid PlugInID
            {
                get { return (Guid)this["PlugInID"]; }
                set { this["PlugInID"] = value; }
            }

            /// <summary>
            /// The user whose settings the authenticated users log in with.
            /// </summary>
            public Guid UserID
            {
                get { return (Guid)this["UserID"]; }
                set { this["UserID"] = value; }
            }

            public string Configuration
            {
                get { return (string)this["Configuration"]; }
                set { this["Configuration"] = value; }
            }

            public bool IsConfigurationNull()
            {
                return IsNull("Configuration");
            }

            public bool Enabled
            {
                get { return (bool)this["Enabled"]; }
                set { this["Enabled"] = value; }
            }

            /// <summary>
            /// Lower values are asked first.
            /// </summary>
            public int Precedence
            {
                get { return (int)this["Precedence"]; }
                set { this["Precedence"] = value; }
            }

            public SiteRow SiteRow
            {
                get { return (SiteRow)GetParentRow(Table.ParentRelations["Site_Authenticator"]); }
            }

            public PlugInRow PlugInRow
            {
                get { return (PlugInRow)GetParentRow(Table.ParentRelations["PlugIn_Authenticator"]); }
            }

            public UserRow UserRow
            {
                get { return (UserRow)GetParentRow(Table.ParentRelations["User_Authenticator"]); }
            }
        }

        public partial class SiteRow
        {
            /// <summary>
            /// The site's enabled authenticators, in the order they are asked.
            /// </summary>
            public AuthenticatorRow[] GetAuthenticatorRows()
            {
                return (AuthenticatorRow[])((ConfigDataSet)Table.DataSet).Authenticator.Select(
                    "SiteID = '" + SiteID + "' AND Enabled = true", "Precedence");
            }
        }
    }
}
