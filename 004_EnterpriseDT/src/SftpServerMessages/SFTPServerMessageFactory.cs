/*
 * Turns a raw SFTP packet into a typed request object. Create reads the first byte as the packet
 * type and hands the same reader, now past that byte, to the request class for that type, which
 * reads the rest of the body. Type 200 goes to CreateExtended, which reads the request id and
 * extension name and picks a request class from the name. Any type not listed becomes an
 * UnknownRequest, so every path returns a message object. A shared static logger records each
 * packet and each unrecognised extension.
 */
using System.Text;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.Ftp.Ssh;
using SftpReadRequests;
using SftpWriteRequests;
using SftpCloseRequests;
using SftpSetStatRequests;
using SftpFSetStatRequests;

namespace SftpServerMessages
{
    using System;
    using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
    using EnterpriseDT.Net.Ssh.Tallelio.SSHCV2;

    /// <summary>
    /// Factory class used to deserialize incoming SFTP messages on a Server socket.
    /// </summary>
    internal class SftpServerMessageFactory
    {
        /// <summary>
        /// Packet type codes matched against the first byte; type 2 is absent, so a packet starting
        /// with 2 becomes an UnknownRequest.
        /// </summary>
        private const byte SSH_FXP_INIT = 1;
        private const byte SSH_FXP_OPEN = 3;
        private const byte SSH_FXP_CLOSE = 4;
        private const byte SSH_FXP_READ = 5;
        private const byte SSH_FXP_WRITE = 6;
        private const byte SSH_FXP_LSTAT = 7;
        private const byte SSH_FXP_FSTAT = 8;
        private const byte SSH_FXP_SETSTAT = 9;
        private const byte SSH_FXP_FSETSTAT = 10;
        private const byte SSH_FXP_OPENDIR = 11;
        private const byte SSH_FXP_READDIR = 12;
        private const byte SSH_FXP_REMOVE = 13;
        private const byte SSH_FXP_MKDIR = 14;
        private const byte SSH_FXP_RMDIR = 15;
        private const byte SSH_FXP_REALPATH = 16;
        private const byte SSH_FXP_STAT = 17;
        private const byte SSH_FXP_RENAME = 18;
        /// <summary>
        /// Extended requests carry a name in their body, so this type gets a second dispatch step
        /// in CreateExtended.
        /// </summary>
        private const byte SSH_FXP_EXTENDED = 200;

        private static Logger log = Logger.GetLogger("SFTPServerMessageFactory");

        /// <summary>
        /// Factory method to create a specific Message instance,
        /// from the entire byte array.
        /// </summary>	
        /// <param name="message"></param>
        /// <returns>SFTPMessage</returns>
        internal static SFTPMessage Create(byte[] message)
        {
            // Treats the whole array as one packet, starting at index 0.
            return Create(message, 0, message.Length);
        }

        /// <summary>
        /// Factory method to create a specific Message instance,
        /// from the specified byte array.
        /// </summary>	
        /// <param name="message"></param>
        /// <param name="start">starting index into <code>message</code></param>
        /// <param name="length">length in bytes, starting with <code>start</code>, of the message</param>
        /// <returns>SFTPMessage</returns>	
        internal static SFTPMessage Create(byte[] message, int start, int length)
        {
            SFTPMessage msg = null;
            // The reader sees only the bytes from start to start plus length.
            SSHDataReader reader = new SSH2DataReader(message, start, length);
            // Taken from the whole array, not from the length argument, so with a slice both the
            // log and every request constructor get the array's full length.
            int msg_length = message.Length;
            // Consumes the type byte, so each constructor below starts reading at the first byte
            // of the body.
            byte type = reader.ReadByte();
            // Skips building the log arguments when debug logging is off.
            if (log.IsEnabledFor(Level.DEBUG))
            {
                log.Debug("Received message (type={0},len={1})", type, msg_length);
            }

            switch (type)
            {
                case SSH_FXP_READ:
                    msg = new ReadRequest(reader, msg_length);
                    break;
                case SSH_FXP_WRITE:
                    msg = new WriteRequest(reader, msg_length);
                    break;
                case SSH_FXP_INIT:
                    msg = new InitRequest(reader, msg_length);
                    break;
                case SSH_FXP_REALPATH:
                    msg = new RealPathRequest(reader, msg_length);
                    break;
                case SSH_FXP_STAT:
                    msg = new StatRequest(reader, msg_length);
                    break;
                case SSH_FXP_OPENDIR:
                    msg = new OpenDirRequest(reader, msg_length);
                    break;
                case SSH_FXP_READDIR:
                    msg = new ReadDirRequest(reader, msg_length);
                    break;
                case SSH_FXP_CLOSE:
                    msg = new CloseRequest(reader, msg_length);
                    break;
                case SSH_FXP_OPEN:
                    msg = new OpenFileRequest(reader, msg_length);
                    break;
                case SSH_FXP_REMOVE:
                    msg = new RemoveRequest(reader, msg_length);
                    break;
                case SSH_FXP_RENAME:
                    msg = new RenameRequest(reader, msg_length);
                    break;
                case SSH_FXP_MKDIR:
                    msg = new MakeDirRequest(reader, msg_length);
                    break;
                case SSH_FXP_RMDIR:
                    msg = new RemoveDirRequest(reader, msg_length);
                    break;
                case SSH_FXP_FSTAT:
                    msg = new FStatRequest(reader, msg_length);
                    break;
                case SSH_FXP_LSTAT:
                    msg = new LStatRequest(reader, msg_length);
                    break;
                case SSH_FXP_SETSTAT:
                    msg = new SetStatRequest(reader, msg_length);
                    break;
                case SSH_FXP_FSETSTAT:
                    msg = new FSetStatRequest(reader, msg_length);
                    break;
                case SSH_FXP_EXTENDED:
                    msg = CreateExtended(reader, msg_length);
                    break;
                // Keeps the unmatched type byte with the message, so the caller gets an object for
                // any input byte.
                default:
                    msg = new UnknownRequest(type, reader, msg_length);
                    break;
            }

            return msg;
        }

        /// <summary>
        /// Deserializes SSH_FXP_EXTENDED requests.
        /// </summary>
        internal static SFTPMessage CreateExtended(SSHDataReader reader, int msg_length)
        {
            // The id comes before the name in the body, so it must be read first; reading them in
            // the other order would misparse both.
            int id = reader.ReadInt32();
            // Decoded as UTF-8 and trimmed, so surrounding whitespace does not break the suffix
            // match below.
            string ext_name = Encoding.UTF8.GetString(reader.ReadString()).Trim();

            if (ext_name.EndsWith(ExtendedRequest.EXTENDED_MESSAGE_NAME))
            {
                // Replace removes every occurrence of the suffix, not only the one at the end; a
                // name of prefix P followed by the suffix leaves P.
                string ext_type = ext_name.Replace(ExtendedRequest.EXTENDED_MESSAGE_NAME, "");

                if (ext_type == ExecCommandRequest.TYPE)
                {
                    // Reads one more string from the body as the command text, also decoded as
                    // UTF-8.
                    return new ExecCommandRequest(id,
                        Encoding.UTF8.GetString(reader.ReadString()));
                }
                else
                {
                    log.Warn("Unrecognized SSH_FXP_EXTENDED extension: {0}", null, ext_name);
                    // Known suffix but unknown prefix still yields a request carrying the id and
                    // the full name.
                    return new ExtendedRequest(id, ext_name);
                }
            }
            else
            {
                log.Warn("Unrecognized SSH_FXP_EXTENDED extension: {0}", null, ext_name);
                // Names without the suffix get the same generic request as unknown prefixes,
                // keeping the id and full name.
                return new ExtendedRequest(id, ext_name);
            }

        }
    }
}
