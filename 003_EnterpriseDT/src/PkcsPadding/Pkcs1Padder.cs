/*
 * Adds and removes PKCS #1 v1.5 style block padding on messages held as big integers. Both
 * creators lay the block out as 00, type byte, padding, 00, message, filling exactly blockLength
 * bytes. Type 2 pads with random nonzero bytes and type 1 with 0xFF bytes. RemovePadding checks
 * the type byte and the padding, then returns what follows the separator.
 */
namespace PkcsPadding
{
    internal class Pkcs1Padder
    {
        public Pkcs1Padder()
        {
        }

        /// <summary>
        /// Counting bytes from the low end: blockLength 16 with a 5-byte message gives 16-5-3 = 8
        /// padding bytes. The padding is shifted up 6 bytes, so byte 5 stays zero as the separator,
        /// 02 lands at byte 14, and byte 15 stays zero, giving 1+1+8+1+5 = 16. A message longer
        /// than blockLength-3 bytes makes the array size negative, which throws.
        /// </summary>
        internal static EnterpriseDT.Util.BigInteger CreateType2Padding(EnterpriseDT.Util.BigInteger message, int blockLength, System.Random random)
        {
            // The message length in whole bytes, rounded up from its bit count.
            int messageLength = (message.bitCount() + 7) / 8;
            byte[] padding = new byte[blockLength - messageLength - 3];
            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                for (int i = 0; i < padding.Length; i++)
                {
                    byte[] randomByte = new byte[1];
                    rng.GetBytes(randomByte);
                    // Zero bytes are drawn again, because a zero inside the padding would be taken
                    // for the separator when the padding is removed.
                    while (randomByte[0] == 0)
                    {
                        rng.GetBytes(randomByte);
                    }
                    padding[i] = randomByte[0];
                }
            }
            EnterpriseDT.Util.BigInteger paddingValue = new EnterpriseDT.Util.BigInteger(padding);
            paddingValue <<= (messageLength + 1) * 8;
            EnterpriseDT.Util.BigInteger result = new EnterpriseDT.Util.BigInteger(2L);
            result <<= (blockLength - 2) * 8;
            result |= paddingValue;
            result |= message;
            return result;
        }

        /// <summary>
        /// Uses the same layout as type 2, but with 01 as the type byte and every padding byte
        /// 0xFF, so the result depends only on the message.
        /// </summary>
        internal static EnterpriseDT.Util.BigInteger CreateType1Padding(EnterpriseDT.Util.BigInteger message, int blockLength)
        {
            int messageLength = (message.bitCount() + 7) / 8;
            byte[] padding = new byte[blockLength - messageLength - 3];

            for (int i = 0; i < padding.Length; i++)
            {
                padding[i] = 255;
            }

            EnterpriseDT.Util.BigInteger paddingValue = new EnterpriseDT.Util.BigInteger(padding);
            paddingValue <<= (messageLength + 1) * 8;
            EnterpriseDT.Util.BigInteger result = new EnterpriseDT.Util.BigInteger(1L);
            result <<= (blockLength - 2) * 8;
            result |= paddingValue;
            result |= message;
            return result;
        }

        internal static EnterpriseDT.Util.BigInteger RemovePadding(EnterpriseDT.Util.BigInteger padded, int blockType)
        {
            byte[] bytes = padded.getBytes();
            // The block's leading zero byte adds nothing to the value, so the type byte is
            // expected first.
            if (bytes[0] != blockType)
            {
                throw new System.Exception(string.Format("Invalid PKCS1 padding {0}", blockType));
            }
            int i;
            // Scans to the first zero, which is the separator; for type 1 every byte before it
            // must be 0xFF.
            for (i = 1; i < bytes.Length; i++)
            {
                if (bytes[i] == 0)
                {
                    break;
                }
                if (blockType == 1 && bytes[i] != 255)
                {
                    throw new System.Exception("Invalid PKCS1 padding, corrupt data");
                }
            }
            if (i == bytes.Length)
            {
                throw new System.Exception("Invalid PKCS1 padding, corrupt data");
            }
            // The copy starts at the separator itself, a leading zero byte that leaves the numeric
            // value unchanged.
            byte[] message = new byte[bytes.Length - i];
            System.Array.Copy(bytes, i, message, 0, message.Length);
            return new EnterpriseDT.Util.BigInteger(message);
        }
    }
}
