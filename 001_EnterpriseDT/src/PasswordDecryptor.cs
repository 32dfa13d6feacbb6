using System;
using System.Text;

/// <summary>
/// The reversible form in which a password is handed to the manager on its command line and kept
/// in its settings: the UTF-8 bytes XORed with a fixed mask, in Base64. It keeps the password
/// from being read at a glance; it is not encryption.
/// </summary>
internal static class PasswordDecryptor
{
    private static readonly byte[] Mask = Encoding.ASCII.GetBytes("EnterpriseDT.PasswordDecryptor");

    public static string Encode(string password)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(password);
        for (int i = 0; i < bytes.Length; i++)
        {
            bytes[i] ^= Mask[i % Mask.Length];
        }
        return Convert.ToBase64String(bytes);
    }
}
