/*
 * Callbacks reporting a closed connection, or an error with its exception and a description.
 */
using System;

namespace Callbacks
{
    internal interface IConnectionCallbacks
    {
        void OnClosed();
        void OnError(Exception exc, string description);
    }
}
