using BlockCiphers;

namespace Cryptography
{
	/// <summary>
	/// Block cipher made of three single-block ciphers applied in
	/// encrypt-decrypt-encrypt order, each keyed with its own 8 bytes
	/// of the key
	/// </summary>
	internal class TripleBlockCipher : BlockTransformBase
	{
		/// <summary>
		/// First stage cipher
		/// </summary>
		private SingleBlockCipher cipher1;

		/// <summary>
		/// Second stage cipher
		/// </summary>
		private SingleBlockCipher cipher2;

		/// <summary>
		/// Third stage cipher
		/// </summary>
		private SingleBlockCipher cipher3;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="key">24 byte key</param>
		public TripleBlockCipher(byte[] key)
		{
			// The key is split into three consecutive 8-byte subkeys at offsets 0, 8 and 16, so
			// the key must be at least 24 bytes long.
			cipher1 = new SingleBlockCipher();
			cipher2 = new SingleBlockCipher();
			cipher3 = new SingleBlockCipher();
			cipher1.SetKey(key, 0);
			cipher2.SetKey(key, 8);
			cipher3.SetKey(key, 16);
		}

		/// <summary>
		/// Constructor with initialisation vector
		/// </summary>
		/// <param name="key">24 byte key</param>
		/// <param name="iv">initialisation vector</param>
		public TripleBlockCipher(byte[] key, byte[] iv)
		{
			cipher1 = new SingleBlockCipher();
			// All three stages get the same IV so their feedback starts from the same state.
			cipher1.SetIV(iv);
			cipher2 = new SingleBlockCipher();
			cipher2.SetIV(iv);
			cipher3 = new SingleBlockCipher();
			cipher3.SetIV(iv);
			cipher1.SetKey(key, 0);
			cipher2.SetKey(key, 8);
			cipher3.SetKey(key, 16);
		}

		/// <summary>
		/// Encrypts the given bytes, 8 at a time
		/// </summary>
		public void EncryptBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
		{
			byte[] block = new byte[8];
			// Data is processed in steps of 8 bytes. Each block goes through encrypt with key 1,
			// decrypt with key 2, then encrypt with key 3. The scratch block keeps the middle
			// result from overwriting output before the third stage reads it.
			for (int pos = 0; pos < length; pos += 8)
			{
				int outPos = outputOffset + pos;
				cipher1.Encrypt(input, inputOffset + pos, 8, output, outPos);
				cipher2.Decrypt(output, outPos, 8, block, 0);
				cipher3.Encrypt(block, 0, 8, output, outPos);

				// chain on the resulting ciphertext
				cipher1.UpdateFeedback(output, outPos);
				cipher2.UpdateFeedback(output, outPos);
				cipher3.UpdateFeedback(output, outPos);
			}
		}

		/// <summary>
		/// Decrypts the given bytes, 8 at a time
		/// </summary>
		public void DecryptBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
		{
			byte[] block = new byte[8];
			for (int pos = 0; pos < length; pos += 8)
			{
				int inPos = inputOffset + pos;
				// The stages run in reverse order with the inverse operations: decrypt with key 3,
				// encrypt with key 2, decrypt with key 1.
				cipher3.Decrypt(input, inPos, 8, output, outputOffset + pos);
				cipher2.Encrypt(output, outputOffset + pos, 8, block, 0);
				cipher1.Decrypt(block, 0, 8, output, outputOffset + pos);

				// chain on the incoming ciphertext
				cipher3.UpdateFeedback(input, inPos);
				cipher2.UpdateFeedback(input, inPos);
				cipher1.UpdateFeedback(input, inPos);
			}
		}

		/// <summary>
		/// Size of a block in bytes
		/// </summary>
		public int BlockSize
		{
			get { return 8; }
		}
	}
}
