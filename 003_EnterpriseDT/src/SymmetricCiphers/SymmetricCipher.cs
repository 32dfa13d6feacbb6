using BlockCiphers;

namespace SymmetricCiphers
{
    /// <summary>
    /// One engine per instance. Both directions use the key and IV given at construction.
    /// </summary>
    internal class SymmetricCipher : BlockTransformBase
    {
        private CipherEngine engine;

        public SymmetricCipher(byte[] key, byte[] iv)
        {
            engine = new CipherEngine();
            engine.SetIV(iv);
            engine.SetKey(key);
        }

        public void EncryptBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
        {
            engine.Encrypt(input, inputOffset, length, output, outputOffset);
        }

        public void DecryptBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset)
        {
            engine.Decrypt(input, inputOffset, length, output, outputOffset);
        }

        /// <summary>
        /// Block size comes from the engine and is not fixed here.
        /// </summary>
        public int BlockSize
        {
            get { return engine.GetBlockSize(); }
        }
    }
}
