namespace EnterpriseDT.Net.FtpServer.FileSystem
{
        /// <summary>
        /// Signals that a quota has been exceeded.
        /// </summary>
        public class QuotaException : VirtualFileSystemException
        {
                /// <summary>
                /// A quota exceeded by the given number of bytes.
                /// </summary>
                public QuotaException(string message, long quotaExcess)
                        : base(message)
                {
                        m_quotaExcess = quotaExcess;
                }

                /// <summary>
                /// Get the number of bytes by which the quota was exceeded.
                /// </summary>
                public long QuotaExcess
                {
                        get
                        {
                                return m_quotaExcess;
                        }
                }

                /// <summary>
                /// Held as a long so that an excess larger than the roughly 2 GB range of an int
                /// still fits.
                /// </summary>
                long m_quotaExcess;
        }
}
