using System;
using System.IO;
using CompleteFtp.Setup;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Util.License;
using log4net;

namespace ProductInfo
{
    /// <summary>
    /// Facts about the product's configuration database: the versions its configuration scripts
    /// run between, and the licensed edition of an existing database.
    /// </summary>
    internal static class Config
    {
        private static readonly ILog log = LogManager.GetLogger("ProductInfo");

        /// <summary>
        /// Version of a new, empty database: the first configuration script starts here
        /// </summary>
        public static readonly DatabaseVersion BaseVersion = new DatabaseVersion(0, 0, 0);

        /// <summary>
        /// Version of the configuration this product uses (the one config/config.sql writes):
        /// the last configuration script ends here
        /// </summary>
        public static readonly DatabaseVersion CurrentVersion = new DatabaseVersion(1, 0, 0);

        /// <summary>
        /// If the configuration database at the path holds a production (not trial) activation
        /// key that is valid for this machine, answers true and sets the key's edition.
        /// </summary>
        public static bool TryGetLicensedEdition(string databasePath, ref Edition edition)
        {
            if (!File.Exists(databasePath))
            {
                return false;
            }
            try
            {
                var ds = new ClusterHost(databasePath, null).GetConfigDataSet();
                var license = ds.MachineServerRow.CreateLicenseValidator(null);
                if (license != null && license.IsDecrypted() && license.IsMachineValid()
                    && !license.IsTrial())
                {
                    edition = license.EditionLevel();
                    return true;
                }
            }
            catch (Exception e)
            {
                log.Error("Cannot read the licence of " + databasePath, e);
            }
            return false;
        }
    }
}
