namespace HmacAuthentication {
	/// <summary>
	/// hmac-md5 of the SSH transport.
	/// </summary>
	internal class HmacMd5Hasher : Crypto.HashAlgorithmBase {
		private EnterpriseDT.Net.Ssh.Tallelio.Crypto.HMACMD5 hmac;
		public HmacMd5Hasher(byte[] key) {
			hmac = new EnterpriseDT.Net.Ssh.Tallelio.Crypto.HMACMD5(key);
		}
		public byte[] ComputeHash(byte[] data) {
			hmac.Initialize();
			return hmac.ComputeHash(data);
		}
		public int Size {
			get { return 16; }
		}
	}
}
