/*
 * Parses four length-prefixed integers from hex text into the modulus and exponent fields.
 */
using ByteStreams;
using EnterpriseDT.Util;
using EnterpriseDT.Util.HexDump.Encoding;
using KeyBasics;

namespace PrivateKeys
{
	internal class CrtPrivateKey : KeyBase
	{
		public CrtPrivateKey(string rawPublicKey)
		{
			byte[] buf = HexDumpEncoding.DecodeToBytes(rawPublicKey);
			ByteReader dis = new ByteReader(buf);

			this.modulus = dis.ReadBigInteger();
            BigInteger e = dis.ReadBigInteger();
            BigInteger p = dis.ReadBigInteger();
            // Read only to consume the fourth integer.
            dis.ReadBigInteger();

			this.exponent = e * p;
		}
	}
}
