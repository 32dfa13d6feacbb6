/*
 * Turns a password and salt into a PBKDF2 key, returned as Base64; the static constructor sets the
 * iteration count and key length before any call.
 */
namespace App.Security
{
    internal class PasswordKeyDeriver
    {
        private static int iterations;

        private static int keyLength;

        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string DeriveKey(
                string password,
                string salt)
        {
            // A salt that encodes to fewer than eight UTF-8 bytes makes the Rfc2898DeriveBytes
            // constructor throw.
            var saltBytes = System.Text.Encoding.UTF8.GetBytes(salt);
            var keyBytes = new System.Security.Cryptography.Rfc2898DeriveBytes(
                password,
                saltBytes,
                iterations).GetBytes(keyLength);
            // Twenty bytes give a 28-character Base64 string.
            return System.Convert.ToBase64String(keyBytes);
        }

        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static PasswordKeyDeriver()
        {
            iterations = 1000;
            keyLength = 20;
        }
    }
}
