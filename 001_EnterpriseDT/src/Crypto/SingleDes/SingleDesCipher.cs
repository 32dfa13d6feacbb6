/*
 * Adapts a SingleDesEngine to the BlockCipher interface with a fixed 8-byte block. Encrypt and
 * Decrypt pass their arguments straight to the engine, and the constructor that takes an IV gives
 * it to the engine before the key.
 */
namespace Crypto.SingleDes {
    internal class SingleDesCipher : BlockCipher {
        private SingleDesEngine engine;
        public SingleDesCipher(byte[] key) {
            engine = new SingleDesEngine();
            engine.F30qeNZmP(key);
        }
        public SingleDesCipher(byte[] key, byte[] iv) {
            engine = new SingleDesEngine();
            engine.akb(iv);
            engine.F30qeNZmP(key);
        }
        public void Encrypt(byte[] input, int inputOffset, int length, byte[] output, int outputOffset) {
            engine.bBBa2TcnE(input, inputOffset, length, output, outputOffset);
        }
        public void Decrypt(byte[] input, int inputOffset, int length, byte[] output, int outputOffset) {
            engine.ieTuVP1l3(input, inputOffset, length, output, outputOffset);
        }
        public int BlockSize {
            get {
                return 8;
            }
        }
    }
}
