using System.Security.Cryptography;

namespace SymmetricCiphers
{
	/// <summary>
	/// AES (Rijndael with 16-byte blocks) in CBC mode; the chain carries on from one call to the
	/// next.
	/// </summary>
	internal class CipherEngine
	{
		private byte[] iv;
		private ICryptoTransform encryptor;
		private ICryptoTransform decryptor;

		public void SetIV(byte[] value)
		{
			iv = (byte[])value.Clone();
		}

		public void SetKey(byte[] key)
		{
			Aes aes = Aes.Create();
			aes.Mode = CipherMode.CBC;
			aes.Padding = PaddingMode.None;
			encryptor = aes.CreateEncryptor(key, iv);
			decryptor = aes.CreateDecryptor(key, iv);
		}

		public void Encrypt(byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
		{
			encryptor.TransformBlock(input, inputOffset, length, output, outputOffset);
		}

		public void Decrypt(byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
		{
			decryptor.TransformBlock(input, inputOffset, length, output, outputOffset);
		}

		public int GetBlockSize()
		{
			return 16;
		}
	}
}
