using System;
using System.Globalization;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Util.Debug;

namespace FtpConfiguration
{
    /// <summary>
    /// The settings of a site that every protocol shares, read from the site's row of the
    /// configuration (ServerSettings). Timeouts are in milliseconds; a missing value or one of
    /// zero or less means no limit.
    /// </summary>
    internal class SiteConfigBase
    {
        private static Logger log = Logger.GetLogger("SiteConfig");

        private ConfigDataSet.SiteRow siteRow;

        internal SiteConfigBase(ConfigDataSet.SiteRow siteRow)
        {
            this.siteRow = siteRow;
        }

        /// <summary>
        /// The site's row in the configuration.
        /// </summary>
        internal ConfigDataSet.SiteRow ServerSettings
        {
            get { return siteRow; }
        }

        public int TimeoutStalled
        {
            get { return siteRow.IsTimeoutStalledNull() ? -1 : siteRow.TimeoutStalled; }
        }

        public int TimeoutIdle
        {
            get { return siteRow.IsTimeoutIdleNull() ? -1 : siteRow.TimeoutIdle; }
        }

        public virtual int TimeoutLogin
        {
            get { return siteRow.IsTimeoutLoginNull() ? -1 : siteRow.TimeoutLogin; }
        }

        public int MaxLoginAttempts
        {
            get { return siteRow.IsMaxLoginAttemptsNull() ? -1 : siteRow.MaxLoginAttempts; }
        }

        public int MaxConnections
        {
            get { return siteRow.IsMaxConnectionsNull() ? -1 : siteRow.MaxConnections; }
        }

        public int MaxConnectionsPerUser
        {
            get { return siteRow.IsMaxConnectionsPerUserNull() ? -1 : siteRow.MaxConnectionsPerUser; }
        }

        /// <summary>
        /// Whether a file may be given this name: not empty, and free of the characters the
        /// platform refuses in file names.
        /// </summary>
        public bool IsFilenameAllowed(string name)
        {
            return !string.IsNullOrEmpty(name) && name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0;
        }

        /// <summary>
        /// Whether greetings leave out the product's name and version.
        /// </summary>
        public bool HideProductVersion
        {
            get { return siteRow.HideProductVersion; }
        }

        public string WelcomeMessage
        {
            get { return siteRow.IsWelcomeMessageNull() ? "" : siteRow.WelcomeMessage; }
        }

        /// <summary>
        /// The culture replies are given in until a client chooses another (LANG); the
        /// invariant culture when the site names none or an unknown one.
        /// </summary>
        public CultureInfo DefaultCulture
        {
            get
            {
                if (siteRow.IsDefaultCultureNull() || siteRow.DefaultCulture.Length == 0)
                    return CultureInfo.InvariantCulture;
                try
                {
                    return CultureInfo.GetCultureInfo(siteRow.DefaultCulture);
                }
                catch (CultureNotFoundException e)
                {
                    log.Warn("Unknown culture {0}", e, siteRow.DefaultCulture);
                    return CultureInfo.InvariantCulture;
                }
            }
        }

        /// <summary>
        /// Whether the site shares files: it serves the share web app, enabled.
        /// </summary>
        public bool IsSharingEnabled()
        {
            foreach (ConfigDataSet.SiteWebAppRow row in ServerSettings.GetSiteWebAppRows())
            {
                if (row.Enabled && row.WebAppRow.PlugInRow.ClassName == typeof(EnterpriseDT.Net.FtpServer.Extensions.Share.ShareWebApp).FullName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Whether a zip file in a folder can be entered as a folder (archive navigation).
        /// </summary>
        public bool IsArchiveNavEnabled()
        {
            return siteRow.ArchiveNavEnabled;
        }

        /// <summary>
        /// What follows ".zip" in a path that enters a zip file; empty when nothing does.
        /// </summary>
        public string ArchiveNavSuffix
        {
            get { return siteRow.IsArchiveNavSuffixNull() ? "" : siteRow.ArchiveNavSuffix; }
        }

        /// <summary>
        /// The ID of the site's anonymous user; Guid.Empty when the site has none.
        /// </summary>
        public Guid AnonymousUserID
        {
            get { return siteRow.IsAnonymousUserIDNull() ? Guid.Empty : siteRow.AnonymousUserID; }
        }
    }
}
