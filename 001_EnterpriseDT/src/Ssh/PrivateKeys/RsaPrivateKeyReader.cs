/*
 * Turns the key string into bytes and reads four big integers from them in order.
 */
using System.Net.Sockets;
using System.Security.Cryptography;
using EnterpriseDT.Util;

namespace Ssh.PrivateKeys {
	internal class RsaPrivateKeyReader : KeyMaterial.BigIntegerPair {
		
		public RsaPrivateKeyReader(string privateKey) {
			byte[] keyblob = jJykRQsS6RlHydr3UYB.HexEncoder.qZqTwOt54(privateKey);
			mwcrE5suNh1F5oL5jg4.Dp0elwsjN86M6qEm7Ha blob = new mwcrE5suNh1F5oL5jg4.Dp0elwsjN86M6qEm7Ha(keyblob);

			PrimeValue = blob.RsBq2paY7();
			BigInteger p = blob.RsBq2paY7();
			BigInteger q = blob.RsBq2paY7();
			blob.RsBq2paY7();
			
			// Second times third, e.g. 61 × 53 = 3233; the fourth value was read and dropped.
			RisuKa4md = p * q;
		}

	}
}
