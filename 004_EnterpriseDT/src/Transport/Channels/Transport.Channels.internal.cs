/*
 * Channel contract covering connecting, disconnecting and flushing. It writes a buffer slice given
 * by offset and count, either raw or tagged with a type byte. It also takes typed extended data
 * and reports failures with an exception and message.
 */
namespace Transport.Channels
{
    using System;

    internal interface IDataChannel
    {
        void OnExtendedData(int type, byte[] data);
        void Flush();
        [System.Runtime.CompilerServices.SpecialName]
        string Name();
        void Connect();
        void RaiseFailure(Exception exception, string message);
        void Write(byte[] buffer, int offset, int count);
        void Disconnect();
        void WriteEncoded(byte type, byte[] buffer, int offset, int count);
    }
}
