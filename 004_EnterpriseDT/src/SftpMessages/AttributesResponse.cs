/*
 * Models the SFTP attributes reply (type code 105, named SSH_FXP_ATTRS), which pairs a request id
 * with a file-attributes block. One constructor parses the reply from a reader whose length and
 * type have already been consumed. The other builds a reply from values so that ToByteArray can
 * write it back in the same field order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using Ssh.Packets;

namespace SftpMessages
{
    internal class AttributesResponse : SFTPMessage
    {
        internal override string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "SSH_FXP_ATTRS";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Sftp.Attributes.SftpFileAttributes GetAttributes()
        {
            return this.attributes;
        }

        /// <summary>
        /// Fields are read in wire order: the 32-bit request id first, then the attributes block,
        /// which the SftpFileAttributes constructor reads from the same reader.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AttributesResponse(SSHDataReader reader, int length) : base(105, length)
        {
            this.SetRequestId(reader.ReadInt32());
            this.attributes = new Sftp.Attributes.SftpFileAttributes(reader);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AttributesResponse(int requestId, Sftp.Attributes.SftpFileAttributes attributes) : base(105)
        {
            this.SetRequestId(requestId);
            this.attributes = attributes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override byte[] ToByteArray()
        {
            byte[] array = this.attributes.ToBytes();
            SshPacketBuilder builder = new SshPacketBuilder();
            // The length field counts the type byte (1), the request id (4) and the attribute
            // bytes, but not itself. For example, 12 attribute bytes give a length of 17 and a
            // packet of 21 bytes.
            builder.WriteInt32(5 + array.Length);
            builder.WriteByte(105);
            builder.WriteInt32(this.GetRequestId());
            builder.Write(array);
            return builder.ToByteArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            StringBuilder stringBuilder = new StringBuilder(base.ToString());
            stringBuilder.Append(Environment.NewLine).Append("attributes=").Append(this.attributes.ToString());
            return stringBuilder.ToString();
        }

        private Sftp.Attributes.SftpFileAttributes attributes;
    }
}
