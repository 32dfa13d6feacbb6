/*
 * Event sink for a transport. It receives incoming data with a completion flag, typed frames,
 * outgoing data, status codes and errors. It negotiates session info from remote and local host
 * and port, attaches a data channel together with authentication arguments, and maps an array of
 * names to another array.
 */
namespace Transport.Events
{
    using System;
    using Ssh.Packets;

    internal interface IChannelEvents
    {
        void OnReceive(bool complete, byte[] data);
        SessionInfo Negotiate(string remoteHost, int remotePort, string localHost, int localPort);
        void AttachChannel(Transport.Channels.IDataChannel channel, AuthenticationEventArgs args);
        void OnError(Exception exception, string message);
        void OnStatus(int code, string message);
        string[] TransformNames(string[] names);
        void OnFrame(byte type, byte[] data);
        void OnSend(byte[] data);
    }
}
