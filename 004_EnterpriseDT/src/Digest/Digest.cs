using System.Security.Cryptography;
using System.Text;

namespace Digest
{
    /// <summary>
    /// The hash that authenticators keep of a password: the upper-case hex SHA-256 of the salt
    /// (none when null) followed by the password, both as UTF-8.
    /// </summary>
    internal static class Digest
    {
        internal static string HashPassword(string salt, string password)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes((salt ?? "") + password));
                StringBuilder hex = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash)
                    hex.Append(b.ToString("X2"));
                return hex.ToString();
            }
        }
    }
}
