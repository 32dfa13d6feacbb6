/*
 * Declares the callbacks a connection owner receives when the connection closes or fails with an
 * exception and message.
 */
namespace Core.Callbacks
{
    using System;

    internal interface IConnectionCallbacks
    {
        void OnClosed();
        void OnError(Exception exception, string message);
    }
}
