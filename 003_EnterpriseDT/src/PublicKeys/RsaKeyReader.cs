namespace PublicKeys
{
    internal class RsaKeyReader : PublicKeyBase
    {
        public RsaKeyReader
            (
                string publicKey
            )
        {
            // Base64 text holding DER data. The modulus must come before the exponent.
            byte[] key = Base64Codec.Decode ( publicKey ) ;
            
            DerReader reader = new DerReader ( key ) ;
            
            Modulus = reader.ReadBigInteger ( ) ;
            
            Exponent = reader.ReadBigInteger ( ) ;
        }
    }
}
