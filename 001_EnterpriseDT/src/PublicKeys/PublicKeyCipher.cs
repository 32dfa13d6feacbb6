using System.Security.Cryptography;

namespace PublicKeys
{
    /// <summary>
    /// Public key read from a hex-encoded string holding two big integers.
    /// </summary>
    internal class PublicKeyCipher : KeyMaterial.BigIntegerPair
    {
        public PublicKeyCipher(string publicKey)
        {
            // The hex text is decoded and two integers are read in order: the prime first, then
            // the modulus.
            byte[] encodedPublicKey = HexEncoder.Decode(publicKey);
            
            KeyEncoding.KeyDataReader encoding = new KeyEncoding.KeyDataReader(encodedPublicKey);
            
            PrimeValue = encoding.ReadBigInteger();
            ModulusValue = encoding.ReadBigInteger();
        }
    }
}
