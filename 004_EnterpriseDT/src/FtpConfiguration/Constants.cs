using System.Text;

namespace FtpConfiguration
{
    /// <summary>
    /// Defaults of the FTP settings.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// Commands and replies are UTF-8 unless the site names another encoding.
        /// </summary>
        internal static readonly Encoding Default_Encoding = new UTF8Encoding(false);
    }
}
