namespace EnterpriseDT.Net.FtpServer.Ftp
{
    /// <summary>
    /// What the connection does with TLS once a reply has been sent.
    /// </summary>
    internal enum SecurityAction
    {
        DoNothing,
        MakeConnectionSecure,
        MakeConnectionInsecure,
        Deny
    }

    /// <summary>
    /// The data channel protection level set by PROT (C, S, E, P).
    /// </summary>
    internal enum ProtectionLevel
    {
        Undefined,
        Clear,
        Safe,
        Confidential,
        Private
    }
}
