using System;
using System.IO;
using EnterpriseDT.Net.Ftp.Ssh;

namespace Transport.Channels
{
    /// <summary>
    /// Cuts the data of an SFTP channel, which arrives in pieces of any size, into SFTP packets
    /// (a 4-byte length, then the packet) and hands each whole packet to its sink in order.
    /// </summary>
    internal class ChannelWindow
    {
        private IChannelEventSink sink;
        private MemoryStream pending = new MemoryStream();

        internal ChannelWindow(IChannelEventSink sink)
        {
            this.sink = sink;
        }

        internal void OnData(byte[] data, int offset, int count)
        {
            pending.Seek(0, SeekOrigin.End);
            pending.Write(data, offset, count);
            byte[] buffer = pending.GetBuffer();
            int available = (int)pending.Length;
            int used = 0;
            while (available - used >= 4)
            {
                int length = buffer[used] << 24 | buffer[used + 1] << 16 | buffer[used + 2] << 8 | buffer[used + 3];
                if (length < 1)
                    throw new SFTPException("Invalid SFTP packet length " + length);
                if (available - used - 4 < length)
                    break;
                byte[] packet = new byte[length];
                Buffer.BlockCopy(buffer, used + 4, packet, 0, length);
                used += 4 + length;
                sink.DispatchMessage(sink.ParseMessage(packet));
            }
            byte[] rest = new byte[available - used];
            Buffer.BlockCopy(buffer, used, rest, 0, rest.Length);
            pending.SetLength(0);
            pending.Write(rest, 0, rest.Length);
        }
    }
}
