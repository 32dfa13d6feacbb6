using System.Security.Cryptography;

namespace Cryptography
{
	/// <summary>
	/// One DES stage of TripleBlockCipher: encrypts or decrypts a single 8-byte block chained
	/// with a feedback block (CBC), which the caller moves on with UpdateFeedback.
	/// </summary>
	internal class SingleBlockCipher
	{
		private ICryptoTransform encryptor;
		private ICryptoTransform decryptor;
		private byte[] feedback = new byte[8];
		private byte[] block = new byte[8];

		public void SetIV(byte[] iv)
		{
			System.Array.Copy(iv, 0, feedback, 0, 8);
		}

		public void SetKey(byte[] key, int offset)
		{
			byte[] single = new byte[8];
			System.Array.Copy(key, offset, single, 0, 8);
			DES des = DES.Create();
			des.Mode = CipherMode.ECB;
			des.Padding = PaddingMode.None;
			// The DES class refuses weak keys through its Key property; the transform it makes
			// from an explicit key does not.
			encryptor = des.CreateEncryptor(single, null);
			decryptor = des.CreateDecryptor(single, null);
		}

		public void Encrypt(byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
		{
			for (int i = 0; i < 8; i++)
				block[i] = (byte)(input[inputOffset + i] ^ feedback[i]);
			encryptor.TransformBlock(block, 0, 8, output, outputOffset);
		}

		public void Decrypt(byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
		{
			decryptor.TransformBlock(input, inputOffset, 8, block, 0);
			for (int i = 0; i < 8; i++)
				output[outputOffset + i] = (byte)(block[i] ^ feedback[i]);
		}

		public void UpdateFeedback(byte[] data, int offset)
		{
			System.Array.Copy(data, offset, feedback, 0, 8);
		}
	}
}
