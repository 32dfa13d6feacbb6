using System;
using System.IO;
using System.Text;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Util.Debug;
using Transport.Channels;
using TransferBuffers;

namespace SshReceivers
{
    /// <summary>
    /// The receiving end of a channel that runs scp on the server: what scp writes goes into the
    /// transfer buffer that the transfer reads; the end of its output closes the buffer.
    /// </summary>
    internal class ScpSession : IDataChannel
    {
        private static Logger log = Logger.GetLogger("SCPChannelReceiver");

        private SshConnectionReceiver connection;
        private TransferBuffer buffer;
        private bool open;
        private bool ended;
        private StringBuilder errors = new StringBuilder();

        /// <param name="connection">the receiver of the connection, told of errors</param>
        internal ScpSession(SshConnectionReceiver connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// The buffer that holds what scp sends until the transfer reads it.
        /// </summary>
        internal void OpenStream(TransferBuffer transferBuffer)
        {
            buffer = transferBuffer;
        }

        internal TransferBuffer GetTransferBuffer()
        {
            return buffer;
        }

        /// <summary>
        /// True once scp runs; throws when the server refused it or the channel ended first.
        /// </summary>
        internal bool IsOpen()
        {
            lock (this)
            {
                if (!open && ended)
                    throw new SFTPException("SCP could not be started" + (errors.Length > 0 ? ": " + errors : ""));
                return open;
            }
        }

        /// <summary>
        /// What scp wrote to its error output.
        /// </summary>
        internal string GetErrors()
        {
            lock (this)
                return errors.ToString().Trim();
        }

        public string Name()
        {
            return "SCP";
        }

        public void Write(byte[] data, int offset, int count)
        {
            buffer.Write2(data, offset, count);
        }

        public void OnExtendedData(int type, byte[] data)
        {
            string text = Encoding.UTF8.GetString(data);
            log.Debug("scp error output: " + text);
            lock (this)
                errors.Append(text);
        }

        /// <summary>
        /// scp's output ends: the buffer closes once it is read.
        /// </summary>
        public void Connect()
        {
            EndOutput();
        }

        /// <summary>
        /// The channel closed.
        /// </summary>
        public void Flush()
        {
            EndOutput();
        }

        private void EndOutput()
        {
            lock (this)
                ended = true;
            if (buffer != null)
                buffer.Close2();
        }

        /// <summary>
        /// The server runs scp.
        /// </summary>
        public void Disconnect()
        {
            lock (this)
                open = true;
        }

        public void RaiseFailure(Exception exception, string message)
        {
            log.Error("SCP channel error: " + message);
            EndOutput();
            if (connection != null)
                connection.OnError(exception, message);
        }

        public void WriteEncoded(byte type, byte[] data, int offset, int count)
        {
        }
    }

    /// <summary>
    /// One file copied by scp over its channel (the source side runs "scp -f", the sink side "scp
    /// -t"): the protocol's acknowledgements, the "C" line that gives mode, size and name, then the
    /// file's bytes.
    /// </summary>
    internal class ScpTransfer2
    {
        private static Logger log = Logger.GetLogger("SCPChannel");

        private SSHExecRequest channel;
        private ScpSession scp;

        internal TransferBuffer TransferBuffer;

        internal ScpTransfer2(SSHExecRequest channel, ScpSession scp)
        {
            this.channel = channel;
            this.scp = scp;
        }

        private void Send(string text)
        {
            try
            {
                channel.Write(Encoding.UTF8.GetBytes(text));
            }
            catch (SSHException e)
            {
                throw new IOException(e.Message, e);
            }
        }

        private void SendOK()
        {
            try
            {
                channel.Write(new byte[1]);
            }
            catch (SSHException e)
            {
                throw new IOException(e.Message, e);
            }
        }

        private int ReadByte()
        {
            byte[] one = new byte[1];
            return TransferBuffer.Read2(one, 0, 1) == 0 ? -1 : one[0];
        }

        /// <summary>
        /// A line from scp, without its LF; null at the end of its output.
        /// </summary>
        private string ReadLine()
        {
            MemoryStream line = new MemoryStream();
            int b;
            while ((b = ReadByte()) != '\n')
            {
                if (b < 0)
                    return line.Length == 0 ? null : Encoding.UTF8.GetString(line.ToArray());
                line.WriteByte((byte)b);
            }
            return Encoding.UTF8.GetString(line.ToArray());
        }

        /// <summary>
        /// Reads scp's answer: 0 is OK; 1 (warning) and 2 (error) come with a message.
        /// </summary>
        internal void RemoteOK()
        {
            int status = ReadByte();
            if (status == 0)
                return;
            if (status < 0)
                throw new SFTPException("SCP ended: " + Describe(null));
            throw new SFTPException(Describe(ReadLine()));
        }

        private string Describe(string message)
        {
            string errors = scp.GetErrors();
            if (message == null || message.Length == 0)
                return errors.Length > 0 ? errors : "no answer from scp";
            return message;
        }

        /// <summary>
        /// Starts a download: scp sends the file's "C" line (after any "T" line of its times);
        /// returns the size.
        /// </summary>
        internal long RemoteSize()
        {
            SendOK();
            while (true)
            {
                int first = ReadByte();
                if (first < 0)
                    throw new SFTPException(Describe(null));
                string line = ReadLine();
                if (first == 1 || first == 2)
                    throw new SFTPException(Describe(line));
                if (first == 'T')
                {
                    SendOK();
                    continue;
                }
                if (first != 'C')
                    throw new SFTPException("Unexpected SCP message: " + (char)first + line);
                string[] fields = line.Split(new char[] { ' ' }, 3);
                if (fields.Length < 3)
                    throw new SFTPException("Malformed SCP file line: C" + line);
                long size = long.Parse(fields[1]);
                log.Debug("Receiving {0} ({1} bytes)", fields[2], size);
                SendOK();
                return size;
            }
        }

        /// <summary>
        /// The file's next bytes; -1 when scp's output has ended.
        /// </summary>
        internal int ReadBuffer(byte[] buffer, int offset, int length)
        {
            int count = TransferBuffer.Read2(buffer, offset, length);
            return count == 0 ? -1 : count;
        }

        /// <summary>
        /// Ends a download: scp's status after the data, then the client's.
        /// </summary>
        internal void CompleteDownload()
        {
            RemoteOK();
            SendOK();
        }

        /// <summary>
        /// Starts an upload: the "C" line with the mode, size and name of the file.
        /// </summary>
        internal void SetRemoteFormat(string name, long length)
        {
            Send("C0644 " + length + " " + name + "\n");
            RemoteOK();
        }

        internal void WriteBuffer(byte[] buffer, int offset, int length)
        {
            try
            {
                channel.Write(buffer, offset, length);
            }
            catch (SSHException e)
            {
                throw new IOException(e.Message, e);
            }
        }

        /// <summary>
        /// Ends an upload: the client's status after the data, then scp's.
        /// </summary>
        internal void RemoteFileTransferred()
        {
            SendOK();
            RemoteOK();
        }

        /// <summary>
        /// Ends scp's input and closes the channel.
        /// </summary>
        internal void Close()
        {
            channel.SendEof();
            channel.Close();
        }
    }

    /// <summary>
    /// The receiving end of a channel that runs a command: its output, error output and exit
    /// status.
    /// </summary>
    internal class ChannelInputStream : SshConnectionReceiver, IDataChannel
    {
        private SSHExecRequest channel;
        private MemoryStream output = new MemoryStream();
        private MemoryStream errorOutput = new MemoryStream();
        private int exitCode = -1;
        private bool started;
        private bool complete;

        internal ChannelInputStream()
        {
        }

        /// <param name="channel">the channel the command runs in, when it is open already</param>
        internal ChannelInputStream(SSHExecRequest channel)
        {
            this.channel = channel;
        }

        internal void SetChannel(SSHExecRequest commandChannel)
        {
            channel = commandChannel;
        }

        /// <summary>
        /// True once the command runs (or it was refused, which completes it).
        /// </summary>
        internal bool IsOpen()
        {
            lock (this)
                return started || complete;
        }

        internal bool IsComplete()
        {
            lock (this)
                return complete || (channel != null && channel.IsClosed());
        }

        internal bool IsSuccess()
        {
            lock (this)
                return started && exitCode == 0;
        }

        /// <summary>
        /// The command's output; on failure its error output (or output) as well.
        /// </summary>
        internal string GetResponse()
        {
            lock (this)
            {
                string text = Encoding.UTF8.GetString(output.ToArray());
                string errors = Encoding.UTF8.GetString(errorOutput.ToArray());
                if (exitCode == 0 || errors.Length == 0)
                    return text;
                return text.Length == 0 ? errors : text + errors;
            }
        }

        public override void OnStatus(int code, string action)
        {
            base.OnStatus(code, action);
            lock (this)
            {
                exitCode = code;
                complete = true;
            }
        }

        public string Name()
        {
            return "Exec";
        }

        public void Write(byte[] data, int offset, int count)
        {
            lock (this)
                output.Write(data, offset, count);
        }

        public void OnExtendedData(int type, byte[] data)
        {
            lock (this)
                errorOutput.Write(data, 0, data.Length);
        }

        public void Connect()
        {
        }

        public void Flush()
        {
            lock (this)
                complete = true;
        }

        public void Disconnect()
        {
            lock (this)
                started = true;
        }

        public void RaiseFailure(Exception exception, string message)
        {
            byte[] text = Encoding.UTF8.GetBytes(message + "\n");
            lock (this)
            {
                errorOutput.Write(text, 0, text.Length);
                complete = true;
            }
        }

        public void WriteEncoded(byte type, byte[] data, int offset, int count)
        {
        }
    }
}
