using System;

namespace EnterpriseDT.Net.FtpServer.Utility
{
    /// <summary>
    /// The flags of a Windows account (its UserFlags directory property).
    /// </summary>
    [Flags]
    public enum UserFlag
    {
        NormalAccount = 0x200
    }
}
