namespace ba
{
	using System;
	using System.Text;

	/// <summary>
	/// The manager's stored passwords: the admin password it keeps in its settings and is preset
	/// with (UTF-8, XOR with the setup wizard's mask, Base64, as PasswordDecryptor.Encode writes
	/// it), and the SMTP password of the e-mail trigger (as the server's StringEncryptor reads it).
	/// </summary>
	internal static class PasswordCipher
	{
		private static readonly byte[] Mask = Encoding.ASCII.GetBytes("EnterpriseDT.PasswordDecryptor");

		/// <summary>
		/// Encodes a password for the settings file.
		/// </summary>
		internal static string XorString(string password)
		{
			return password == null ? null : PasswordDecryptor.Encode(password);
		}

		/// <summary>
		/// Decodes a password that XorString (or the setup wizard) encoded.
		/// </summary>
		internal static string Decode(string encoded)
		{
			byte[] bytes = Convert.FromBase64String(encoded);
			for (int i = 0; i < bytes.Length; i++)
			{
				bytes[i] ^= Mask[i % Mask.Length];
			}
			return Encoding.UTF8.GetString(bytes);
		}

		/// <summary>
		/// Encrypts the SMTP password for the trigger configuration.
		/// </summary>
		internal static string Encrypt(string password)
		{
			return Encryption.StringEncryptor.EncryptString(password);
		}

		/// <summary>
		/// Decrypts the SMTP password of the trigger configuration.
		/// </summary>
		internal static string Decrypt(string encrypted)
		{
			return Encryption.StringEncryptor.DecryptString(encrypted);
		}
	}
}
