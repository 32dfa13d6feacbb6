using System;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// Checks a password against the SHA-256 hash an authenticator loaded (Digest.HashPassword).
    /// </summary>
    internal static class Sha256Utils
    {
        internal static bool IsCorrectPassword(string passwordHash, string passwordSalt, string password)
        {
            return passwordHash != null && password != null &&
                string.Equals(passwordHash, Digest.Digest.HashPassword(passwordSalt, password), StringComparison.OrdinalIgnoreCase);
        }
    }
}
