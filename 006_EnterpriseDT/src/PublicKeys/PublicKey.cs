/*
 * Decodes hex text into two length-prefixed integers, modulus first, then exponent.
 */
using ByteStreams;
using EnterpriseDT.Util.HexDump.Encoding;
using KeyBasics;

namespace PublicKeys
{
	internal class PublicKey : KeyBase
	{
		public PublicKey(string rawPublicKey)
		{
			byte[] buf = HexDumpEncoding.DecodeToBytes(rawPublicKey);
			ByteReader dis = new ByteReader(buf);

			this.modulus = dis.ReadBigInteger();
			this.exponent = dis.ReadBigInteger();
		}
	}
}
