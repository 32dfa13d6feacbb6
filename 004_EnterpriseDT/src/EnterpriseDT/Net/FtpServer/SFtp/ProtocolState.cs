namespace EnterpriseDT.Net.FtpServer.SFtp
{
    /// <summary>
    /// The stages of an SSH connection on the server: version exchange, key exchange, the
    /// transport before and during user authentication, and the authenticated connection.
    /// </summary>
    internal enum ProtocolState
    {
        NegotiatingProtocol,
        PerformingKeyExchange,
        Connected,
        Authenticating,
        Authenticated,
        Disconnected
    }
}
