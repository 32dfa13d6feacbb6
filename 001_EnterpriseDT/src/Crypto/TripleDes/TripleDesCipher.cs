/*
 * Builds triple DES from three DesCipher instances keyed from consecutive 8-byte slices of one
 * key. Each 8-byte block runs through encrypt-decrypt-encrypt, and decryption runs the reverse.
 * After every block, all three instances get the same ciphertext block through UpdateFeedback, so
 * their chaining state stays in step in either direction.
 */
namespace Crypto.TripleDes {
    internal class TripleDesCipher : BlockCipher {
        private DesCipher first;
        private DesCipher second;
        private DesCipher third;
        public TripleDesCipher(byte[] key) {
            first = new DesCipher();
            second = new DesCipher();
            third = new DesCipher();
            // The key is read at offsets 0, 8 and 16, one slice per stage.
            first.SetKey(key, 0);
            second.SetKey(key, 8);
            third.SetKey(key, 16);
        }
        public TripleDesCipher(byte[] key, byte[] iv) {
            first = new DesCipher();
            first.SetIV(iv);
            second = new DesCipher();
            second.SetIV(iv);
            third = new DesCipher();
            third.SetIV(iv);
            first.SetKey(key, 0);
            second.SetKey(key, 8);
            third.SetKey(key, 16);
        }
        public void Encrypt(byte[] input, int inputOffset, int length, byte[] output, int outputOffset) {
            byte[] block = new byte[8];
            // Length is walked in steps of 8 and each step handles a full block, so length is
            // expected to be a multiple of 8.
            for (int i = 0; i < length; i += 8) {
                first.Encrypt(input, inputOffset + i, 8, output, outputOffset + i);
                // The middle stage writes to the scratch block so that its input and output in the
                // caller's buffer stay distinct while the third stage rewrites output.
                second.Decrypt(output, outputOffset + i, 8, block, 0);
                third.Encrypt(block, 0, 8, output, outputOffset + i);
                first.UpdateFeedback(output, outputOffset + i);
                second.UpdateFeedback(output, outputOffset + i);
                third.UpdateFeedback(output, outputOffset + i);
            }
        }
        public void Decrypt(byte[] input, int inputOffset, int length, byte[] output, int outputOffset) {
            byte[] block = new byte[8];
            for (int i = 0; i < length; i += 8) {
                third.Decrypt(input, inputOffset + i, 8, output, outputOffset + i);
                second.Encrypt(output, outputOffset + i, 8, block, 0);
                first.Decrypt(block, 0, 8, output, outputOffset + i);
                // Feedback here uses the input, which is the ciphertext, matching the ciphertext
                // that Encrypt feeds back.
                third.UpdateFeedback(input, inputOffset + i);
                second.UpdateFeedback(input, inputOffset + i);
                first.UpdateFeedback(input, inputOffset + i);
            }
        }
        public int BlockSize {
            get {
                return 8;
            }
        }
    }
}
