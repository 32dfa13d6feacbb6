/*
 * Implements triple DES on 8-byte blocks with three single-DES instances keyed from consecutive
 * 8-byte slices of one key. Encryption runs encrypt, decrypt, encrypt with the first, second and
 * third keys, and decryption undoes this in reverse order.
 */
using System.Security.Cryptography;

namespace TripleDesCipherSupport {
	internal class TripleDesCipher: GwqL5CxOomU7L2EeGIq.BlockCipher {
		#region Data

		private Fr76W0aZXxLcU78uhoZ.DesCipher des1;
		private Fr76W0aZXxLcU78uhoZ.DesCipher des2;
		private Fr76W0aZXxLcU78uhoZ.DesCipher des3;

		#endregion Data

		public int BlockSize {
			get { return 8; }
		}

		/// <summary>
		/// The key needs at least 24 bytes, because the third instance reads from offset 16.
		/// </summary>
		public TripleDesCipher(byte[] key) {
			des1 = new Fr76W0aZXxLcU78uhoZ.DesCipher();
			des2 = new Fr76W0aZXxLcU78uhoZ.DesCipher();
			des3 = new Fr76W0aZXxLcU78uhoZ.DesCipher();
			des1.SetKey(key, 0);	// First 8 bytes of the key
			des2.SetKey(key, 8);	// Second 8 bytes
			des3.SetKey(key, 16);	// Third 8 bytes
		}

		/// <summary>
		/// The middle stage writes into a scratch buffer, so the last stage reads from the buffer
		/// and writes back over output.
		/// </summary>
		public void Encrypt(byte[] input, int inputOffset, int length, byte[] output, int outputOffset) {
			byte[] buffer = new byte[length];
			des1.Encrypt(input, inputOffset, length, output, outputOffset);
			des2.Decrypt(output, outputOffset, buffer.Length, buffer, 0);
			des3.Encrypt(buffer, 0, buffer.Length, output, outputOffset);
		}

		/// <summary>
		/// Stages run in the opposite order to Encrypt: decrypt with the third key, encrypt with
		/// the second, then decrypt with the first.
		/// </summary>
		public void Decrypt(byte[] input, int inputOffset, int length, byte[] output, int outputOffset) {

			byte[] buffer = new byte[length];
			des3.Decrypt(input, inputOffset, length, output, outputOffset);
			des2.Encrypt(output, outputOffset, buffer.Length, buffer, 0);
			des1.Decrypt(buffer, 0, buffer.Length, output, outputOffset);
		}
	}
}
