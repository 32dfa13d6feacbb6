/*
 * Builds an SFTP request packet that carries the AdminCommand string and a free-form argument
 * string. ToBytes encodes both as UTF-8 into a length-prefixed frame, and ToString appends the
 * arguments to the base text.
 */
using System;
using System.Text;

namespace SftpExtensions
{
    /// <summary>
    /// Extended request carrying an administrative command and its arguments.
    /// </summary>
    internal class ExtendedRequest : SftpPacket
    {
        internal static string DefaultUserName = "admin";
        private string args;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedRequest"/> class.
        /// </summary>
        /// <param name="requestId">the request id.</param>
        /// <param name="args">the command arguments.</param>
        public ExtendedRequest(int requestId, string args) : base(requestId, DefaultUserName + COMMAND)
        {
            this.args = args; 
        }

        internal string Arguments
        {
            get
            {
                return args;
            }
        }

        internal override byte[] ToBytes()
        {
            PacketWriter packetOutInner = new PacketWriter();

            // Lengths are UTF-8 byte counts, not character counts, so non-ASCII text makes the
            // frame longer than the string length.
            var visibleByte = Encoding.UTF8.GetBytes(AdminCommand);
            var argsByte = Encoding.UTF8.GetBytes(args);

            // The frame length leaves out its own 4 bytes. It counts 1 type byte, 4 id bytes, and
            // each string with a 4-byte length prefix, as the 9 and the 4 imply. For example, a
            // 5-byte command with 3-byte args gives 9+5+4+3 = 21.
            packetOutInner.PutInt(9 + visibleByte.Length + 4 + argsByte.Length);
            packetOutInner.PutByte(PacketType);
            packetOutInner.PutInt(Id);
            packetOutInner.PutByteArray(visibleByte);
            packetOutInner.PutByteArray(argsByte);

            return packetOutInner.ToByteArray();
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(base.ToString());
            builder.Append(Environment.NewLine).Append("args=").Append(args);

            return builder.ToString();
        }
    }
}
