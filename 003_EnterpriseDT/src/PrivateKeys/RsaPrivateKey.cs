using EnterpriseDT.Util;

namespace PrivateKeys
{
	/// <summary>
	/// RSA key loaded from base64 encoded DER data
	/// </summary>
	internal class RsaPrivateKey : PublicKeyBase
	{
		public RsaPrivateKey(string privateKey)
		{
			// The key text is expected to be base64. The integers are then read in a fixed order
			// from the DER data.
			byte[] keyData = Base64Codec.Decode(privateKey);
			DerReader reader = new DerReader(keyData);
			publicExponent = reader.ReadBigInteger();
			BigInteger first = reader.ReadBigInteger();
			BigInteger second = reader.ReadBigInteger();
			// The fourth integer is read only to move past it; its value is not kept.
			reader.ReadBigInteger();
			privateExponent = first * second;
		}
	}
}
