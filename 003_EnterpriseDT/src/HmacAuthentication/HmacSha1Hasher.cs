/*
 * Computes HMAC-SHA1 digests with a key fixed at construction, and resets the HMAC before each
 * call so every 20-byte result covers only the given data.
 */
namespace HmacAuthentication {
	using EnterpriseDT.Net.Ssh.Tallelio.PKI;
	using System.Security.Cryptography;
	internal class HmacSha1Hasher : Crypto.HashAlgorithmBase {
		internal const int DigestSize = 20; // 160 bits.
		private HMACSHA1 hmac;
		public HmacSha1Hasher(byte[] key) {
			hmac = new HMACSHA1(key);
		}
		public byte[] ComputeHash(byte[] data) {
			hmac.Initialize();
			return hmac.ComputeHash(data);
		}

		public int Size {
			get {
				return DigestSize;
			}
		}
	}
}
