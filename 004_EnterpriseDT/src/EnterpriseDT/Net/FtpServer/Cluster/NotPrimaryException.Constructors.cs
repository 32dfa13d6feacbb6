using System;
using System.Runtime.Serialization;

namespace EnterpriseDT.Net.FtpServer.Cluster
{
    /// <summary>
    /// The server asked is not the cluster's primary; ConnectionInfo tells how the primary is
    /// reached (as the configuration stores it).
    /// </summary>
    public partial class NotPrimaryException
    {
        private NotPrimaryException()
            : base("This server is not the primary of its cluster.  Configuration changes must be made on the primary.")
        {
        }

        /// <summary>
        /// Reads what GetObjectData writes.
        /// </summary>
        protected NotPrimaryException(SerializationInfo info, StreamingContext context)
            : base(info.GetString("Message"))
        {
            this.connectionInfo = info.GetString("ConnectionInfo");
        }
    }
}
