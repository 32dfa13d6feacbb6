using System;

namespace ScpTransfer
{
    /// <summary>
    /// An error the SCP client reported, which ends the transfer.
    /// </summary>
    internal class ClientErrorException : Exception
    {
        internal ClientErrorException(string message) : base(message)
        {
        }
    }
}
