using System;
using EnterpriseDT.Util.License;
using EnterpriseDT.Net.FtpServer.Config;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// Summary description for AuthenticatorInitInfo.
    /// </summary>
    public class AuthInitInfo : IAuthInitInfo
    {

        private Edition configEdition;
        private ConfigDataSet.AuthenticatorRow authenticatorRow;
        private string userName;

        /// <summary>
        /// Initializes an instance of AuthenticatorInitInfo.
        /// </summary>
        /// <param name="configEdition"></param>
        /// <param name="authenticatorRow"></param>
        public AuthInitInfo(Edition configEdition, ConfigDataSet.AuthenticatorRow authenticatorRow)
        {
            this.configEdition = configEdition;
            this.authenticatorRow = authenticatorRow;
            // The name is copied once at construction time, so a later change to the user row is
            // not picked up here.
            userName = authenticatorRow.UserRow.UserName;
        }

        internal Edition GetEdition() { return configEdition; }

        /// <summary>
        /// The site id.
        /// </summary>
        public Guid SiteID { get { return authenticatorRow.SiteID; } }

        /// <summary>
        /// The site name.
        /// </summary>
        public string SiteName { get { return authenticatorRow.SiteRow.Name; } }

        /// <summary>
        /// The user id of the owner of the authenticator.
        /// </summary>
        public Guid LogInAsUserID { get { return authenticatorRow.UserID; } }

        /// <summary>
        /// The username of the user to log into authenticator as.
        /// </summary>
        public string LogInAsUserName
        {
            get { return userName; }
            // Setting this only replaces the copied name; LogInAsUserID is still read from the row
            // and does not change.
            set { userName = value; }
        }

        /// <summary>
        /// The configuration used to initialize the authenticator.
        /// </summary>
        public string Configuration
        {
            get
            {
                // Reading a typed DataSet column that holds DBNull throws, so a missing
                // configuration is checked for first and given back as null.
                if (authenticatorRow.IsConfigurationNull())
                    return null;

                return authenticatorRow.Configuration;
            }
        }
    }
}
