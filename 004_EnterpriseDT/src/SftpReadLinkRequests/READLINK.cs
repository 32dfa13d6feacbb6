using System;
using System.Text;
using EnterpriseDT.Net.Ftp.Ssh;

namespace SftpReadLinkRequests
{
    /// <summary>
    /// Summary description for READLINK
    /// </summary>
    internal class READLINK : SftpRequestBase
    {
        /// <summary>
        /// Packet type written as the first byte after the length field.
        /// </summary>
        private const byte SSH_FXP_READLINK = 19;

        private string path;

        /// <summary>
        /// Initializes a new instance of the <see cref="READLINK"/> class.
        /// </summary>
        /// <param name="requestId">the request id.</param>
        /// <param name="path">the link path</param>
        public READLINK(int requestId, string path)
            : base(SSH_FXP_READLINK)
        {
            this.Id = requestId;
            // path must not be null, because ToBytes encodes it and the encoder throws on null.
            this.path = path;
        }

        internal override string Name
        {
            get
            {
                return "SSH_FXP_READLINK";
            }
        }

        internal override byte[] ToBytes()
        {
            PacketWriter messageBO = new PacketWriter();
            // The length must use the UTF-8 byte count, not path.Length, because non-ASCII
            // characters take several bytes. For example, "/tmp/l" gives 6 bytes and a length
            // field of 9 + 6 = 15.
            byte[] locationByte = System.Text.Encoding.UTF8.GetBytes(this.path);

            // packet length is 1(type) + 4(id) + 4(location bytes' length) + length of location bytes
            messageBO.PutInt(9 + locationByte.Length);

            messageBO.PutByte(PacketType);
            messageBO.PutInt(this.Id);
            messageBO.PutByteArray(locationByte);

            return messageBO.ToByteArray();
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(base.ToString());
            builder.Append(Environment.NewLine).Append("path=").Append(path);

            return builder.ToString();
        }
    }
}
