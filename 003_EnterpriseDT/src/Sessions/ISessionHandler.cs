/*
 * Session contract that sends secure, raw and framed byte data, reports errors and int status
 * codes with descriptions, resolves file name arrays, looks up a server by address, port, user and
 * timeout, and attaches an IStreamWriter with a LookupRequest.
 */
using kglEL4NfSyJ5AjGlwuL;
using System;

namespace Sessions
{
    internal interface ISessionHandler
    {
        void SendSecure(bool mode, byte[] flags);
        void SendData(byte[] mode);
        void SendFrame(byte flags, byte[] mode);
        void OnError(Exception e, string description);
        void ReportStatus(int status, string description);
        string[] Resolve(string[] files);
        uIFJa1NUbgaG01Fk9LF.LookupResult Lookup(string serverAddress, int serverPort, string user, int timeout);
        void Attach(Streams.IStreamWriter cpu, LookupRequest lln);
    }
}
