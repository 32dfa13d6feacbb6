using EnterpriseDT.Net.Ftp.Ssh;

namespace Transport.Channels
{
    /// <summary>
    /// The end of an SFTP channel that decodes each whole SFTP packet and acts on it.
    /// </summary>
    internal interface IChannelEventSink
    {
        SFTPMessage ParseMessage(byte[] payload);

        SFTPMessage ParseMessage(byte[] buffer, int start, int length);

        void DispatchMessage(SFTPMessage message);
    }
}
