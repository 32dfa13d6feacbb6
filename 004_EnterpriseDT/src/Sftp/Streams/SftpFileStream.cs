using System;
using System.Collections.Generic;
using System.IO;
using EnterpriseDT.Net.Ftp.Ssh;
using SftpClient;
using SftpFiles;

namespace Sftp.Streams
{
    /// <summary>
    /// Reads an open remote file from its position, with several READ requests under way so that
    /// the data keeps coming; Seek moves the position (a resumed download starts there). Closing
    /// the stream closes the file.
    /// </summary>
    internal class SftpFileStream : Stream
    {
        private const int ReadAhead = 8;

        private RemoteFileEntry file;
        private SftpSession sftp;
        private long length;
        private long position;
        // the offset the next request asks for
        private long requested;
        private Queue<long[]> pending = new Queue<long[]>();
        private byte[] current;
        private int currentOffset;
        private bool eof;

        /// <param name="length">the size of the file, up to which reads are asked for ahead</param>
        internal SftpFileStream(RemoteFileEntry file, long length)
        {
            if (file.GetContents() == null)
                throw new IOException("The file does not have a valid handle!");
            this.file = file;
            this.sftp = file.GetSftpConnection();
            this.length = length;
        }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return true; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { return length; } }

        public override long Position
        {
            get { return position; }
            set { Seek(value, SeekOrigin.Begin); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            while (current == null || currentOffset >= current.Length)
            {
                if (eof)
                    return 0;
                RequestAhead();
                long[] next = pending.Dequeue();
                current = sftp.ReadReply((int)next[0]);
                currentOffset = 0;
                if (current == null)
                {
                    eof = true;
                    DiscardPending();
                    return 0;
                }
                if (current.Length < next[2])
                {
                    // a short read: what was asked for after it starts at the wrong place
                    DiscardPending();
                    requested = next[1] + current.Length;
                }
            }
            int n = Math.Min(count, current.Length - currentOffset);
            Buffer.BlockCopy(current, currentOffset, buffer, offset, n);
            currentOffset += n;
            position += n;
            return n;
        }

        /// <summary>
        /// Keeps requests under way up to the known size (and one at least, which finds the end).
        /// </summary>
        private void RequestAhead()
        {
            byte[] handle = file.GetContents();
            while (pending.Count < ReadAhead && (pending.Count == 0 || requested < length))
            {
                int id = sftp.PostRead(handle, requested, SftpSession.MaxTransferLength);
                pending.Enqueue(new long[] { id, requested, SftpSession.MaxTransferLength });
                requested += SftpSession.MaxTransferLength;
            }
        }

        private void DiscardPending()
        {
            while (pending.Count > 0)
            {
                try
                {
                    sftp.ReadReply((int)pending.Dequeue()[0]);
                }
                catch (SFTPException)
                {
                }
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            long target = origin == SeekOrigin.Begin ? offset : origin == SeekOrigin.Current ? position + offset : length + offset;
            DiscardPending();
            position = requested = target;
            current = null;
            eof = false;
            return position;
        }

        public override void Close()
        {
            try
            {
                if (file.GetContents() != null && !sftp.IsClosed())
                {
                    DiscardPending();
                    file.Close();
                }
            }
            finally
            {
                base.Close();
            }
        }

        public override void Flush()
        {
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException("SetLength not supported");
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("The stream is read-only");
        }
    }
}
