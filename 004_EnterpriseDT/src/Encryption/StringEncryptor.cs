/*
 * Encrypts and decrypts strings in two ways. The first is TripleDES with a fixed key and IV,
 * decoded once in the static constructor and exchanged as Base64 text. The second is Rijndael with
 * a key and IV derived from a caller-supplied password, exchanged as raw bytes. Both convert text
 * with UTF-16 (Encoding.Unicode), so each decrypt method must be paired with its matching encrypt
 * method.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
namespace Encryption
{
    class StringEncryptor
    {
        static byte[] key;
        static byte[] iv;
        static StringEncryptor()
        {
            string keyText = "TRIPLE_DES_KEY_PLACEHOLDER";
            // Swaps the two halves of the key text before decoding; for a 10-character text,
            // characters 5–9 come first and then 0–4. For an odd length the second half is the
            // longer one, and it moves to the front.
            keyText = keyText.Substring(keyText.Length / 2) + keyText.Substring(0, keyText.Length / 2);
            key = Convert.FromBase64String(keyText);
            iv = Convert.FromBase64String("TRIPLE_DES_IV_PLACEHOLDER");
        }
        internal static string EncryptString(string text)
        {
            return Convert.ToBase64String(TripleDesEncrypt(Encoding.Unicode.GetBytes(text)));
        }
        internal static byte[] TripleDesEncrypt(byte[] data)
        {
            using (MemoryStream output = new MemoryStream())
            {
                TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider();
                CryptoStream cryptoStream = new CryptoStream(output, provider.CreateEncryptor(key, iv), CryptoStreamMode.Write);
                cryptoStream.Write(data, 0, data.Length);
                // Closing the CryptoStream writes the final padded block into output. ToArray
                // still returns the bytes after the MemoryStream is closed.
                cryptoStream.Close();
                output.Close();
                return output.ToArray();
            }
        }
        internal static string DecryptString(string text)
        {
            return Encoding.Unicode.GetString(TripleDesDecrypt(Convert.FromBase64String(text)));
        }
        internal static byte[] TripleDesDecrypt(byte[] data)
        {
            using (MemoryStream output = new MemoryStream())
            {
                TripleDESCryptoServiceProvider provider = new TripleDESCryptoServiceProvider();
                CryptoStream cryptoStream = new CryptoStream(output, provider.CreateDecryptor(key, iv), CryptoStreamMode.Write);
                cryptoStream.Write(data, 0, data.Length);
                // Close processes the last block and removes padding before the plaintext is
                // copied out of output.
                cryptoStream.Close();
                output.Close();
                return output.ToArray();
            }
        }
        internal static byte[] EncryptWithPassword(string text, string password)
        {
            return RijndaelEncrypt(Encoding.Unicode.GetBytes(text), password);
        }
        internal static byte[] RijndaelEncrypt(byte[] data, string password)
        {
            // The salt is the ASCII digits of the password length; for example, a 6-character
            // password gives the single byte for '6'. A null password throws here on Length.
            byte[] salt = Encoding.ASCII.GetBytes(password.Length.ToString());
            var derivedBytes = new PasswordDeriveBytes(password, salt);
            // Key and IV come from one derived byte stream, 32 bytes and then the next 16.
            // RijndaelDecrypt requests them in the same order, which is why both sides get the
            // same values.
            ICryptoTransform transform = new RijndaelManaged().CreateEncryptor(derivedBytes.GetBytes(32), derivedBytes.GetBytes(16));
            using (MemoryStream output = new MemoryStream())
            {
                CryptoStream cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);
                cryptoStream.Write(data, 0, data.Length);
                // FlushFinalBlock pads and writes the last block before the buffer is copied out.
                cryptoStream.FlushFinalBlock();
                output.Close();
                cryptoStream.Close();
                byte[] result = output.ToArray();
                return result;
            }
        }
        internal static string DecryptWithPassword(byte[] data, string password)
        {
            byte[] decrypted = RijndaelDecrypt(data, password);
            return Encoding.Unicode.GetString(decrypted, 0, decrypted.Length);
        }
        internal static byte[] RijndaelDecrypt(byte[] data, string password)
        {
            byte[] salt = Encoding.ASCII.GetBytes(password.Length.ToString());
            var derivedBytes = new PasswordDeriveBytes(password, salt);
            ICryptoTransform transform = new RijndaelManaged().CreateDecryptor(derivedBytes.GetBytes(32), derivedBytes.GetBytes(16));
            CryptoStream cryptoStream = new CryptoStream(new MemoryStream(data), transform, CryptoStreamMode.Read);
            MemoryStream output = new MemoryStream();
            // Reads decrypted bytes one at a time until ReadByte returns -1 at the end of the
            // stream.
            int value = cryptoStream.ReadByte();
            while (value >= 0)
            {
                output.WriteByte((byte)value);
                value = cryptoStream.ReadByte();
            }
            cryptoStream.Close();
            output.Close();
            return output.ToArray();
        }
    }
}
