using System;
using System.Security.Cryptography;
using System.Text;

namespace EnterpriseDT.Net.FtpServer.Auth
{
    /// <summary>
    /// The password hashes of the configuration's users: the MD5 digest of the salt (the user's
    /// ID) followed by the password, as upper-case hex.
    /// </summary>
    internal static class SaltedMd5PasswordCreator
    {
        internal static string CreateHash(string salt, string password)
        {
            return Md5Hex(salt + password);
        }

        /// <summary>
        /// Whether the password gives the stored hash. A hash of the password alone, as the setup
        /// wizard stores the administrator's, is accepted too.
        /// </summary>
        internal static bool VerifyHash(string hash, string salt, string password)
        {
            if (hash == null || password == null)
                return false;
            return string.Equals(hash, CreateHash(salt, password), StringComparison.OrdinalIgnoreCase)
                || string.Equals(hash, Md5Hex(password), StringComparison.OrdinalIgnoreCase);
        }

        private static string Md5Hex(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] digest = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder hex = new StringBuilder(digest.Length * 2);
                foreach (byte b in digest)
                    hex.Append(b.ToString("X2"));
                return hex.ToString();
            }
        }
    }
}
