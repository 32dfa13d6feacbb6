namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// A login that was refused: an unknown user or a wrong password or key.
    /// </summary>
    public class AuthenticationException : ServerException
    {
        public AuthenticationException(string message)
            : base("{0}", message)
        {
        }
    }
}
