/*
 * Holds a DSA key pair: the public parameters wrapped in a DsaPublicKey, plus the private value x.
 * It can sign data and generate new keys. Generate makes a 160-bit q, searches for a prime p that
 * is one more than a multiple of 2q using a small-prime sieve, derives a generator from (p-1)/q,
 * then draws x with CreateNonce and sets y = g^x mod p. EncodeBytes draws a fresh nonce for each
 * signature and packs r and s into a fixed-width array.
 */
namespace Signatures {
    internal class DsaPrivateKey : Keys.Base.PublicKeyInfo, Codecs.ICodec, Encoders.IEncoder {
        public const int BufferSize = 1024;
        private sAwCtM3XoOWcv33jgox.DsaPublicKey publicKey;
        private EnterpriseDT.Util.BigInteger privateValue;
        /// <summary>
        /// The argument order is p, g, q, y, x; the first four are passed to DsaPublicKey in the
        /// same order, and Generate calls this constructor in that order.
        /// </summary>
        internal DsaPrivateKey(EnterpriseDT.Util.BigInteger p, EnterpriseDT.Util.BigInteger g, EnterpriseDT.Util.BigInteger q, EnterpriseDT.Util.BigInteger y, EnterpriseDT.Util.BigInteger x) {
            publicKey = new sAwCtM3XoOWcv33jgox.DsaPublicKey(p, g, q, y);
            privateValue = x;
        }
        static DsaPrivateKey() {
        }
        internal override EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm Algorithm {
            get {
                return EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm.DSA;
            }
        }
        internal override EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey PublicKey {
            get {
                return publicKey;
            }
        }
        internal EnterpriseDT.Util.BigInteger GetPrivateValue() {
            return privateValue;
        }
        /// <summary>
        /// Treats data as one big integer. r is lynEg0gYh raised to the nonce mod q1TycOutr, then
        /// reduced mod bhj. s is the nonce's inverse mod bhj times (data + privateValue * r), all
        /// mod bhj.
        /// </summary>
        public byte[] EncodeBytes(byte[] data) {
            EnterpriseDT.Util.BigInteger nonce = CreateNonce(publicKey.bhj);
            EnterpriseDT.Util.BigInteger r = publicKey.lynEg0gYh.modPow(nonce, publicKey.q1TycOutr) % publicKey.bhj;
            EnterpriseDT.Util.BigInteger s = nonce.modInverse(publicKey.bhj) * (new EnterpriseDT.Util.BigInteger(data) + privateValue * r) % publicKey.bhj;
            // The result is two fields of data.Length bytes each, r first and s second, each
            // right-aligned so shorter values keep leading zero bytes. For example, 20-byte data
            // gives 40 bytes, with r ending at index 19 and s ending at index 39.
            byte[] signature = new byte[data.Length * 2];
            byte[] rBytes = r.getBytes();
            byte[] sBytes = s.getBytes();
            System.Array.Copy(rBytes, 0, signature, data.Length - rBytes.Length, rBytes.Length);
            System.Array.Copy(sBytes, 0, signature, data.Length * 2 - sBytes.Length, sBytes.Length);
            return signature;
        }
        /// <summary>
        /// Returns a value from 1 to q-1 using the system cryptographic generator. The byte array
        /// has 8 more random bytes than q needs, plus one byte that is zeroed, so reducing mod q
        /// gives a nearly even spread. A zero result is drawn again.
        /// </summary>
        private static EnterpriseDT.Util.BigInteger CreateNonce(EnterpriseDT.Util.BigInteger q) {
            EnterpriseDT.Util.BigInteger zero = new EnterpriseDT.Util.BigInteger(0L);
            byte[] bytes = new byte[(q.bitCount() + 7) / 8 + 9];
            EnterpriseDT.Util.BigInteger nonce;
            using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create()) {
                do {
                    rng.GetBytes(bytes);
                    bytes[0] = 0;
                    nonce = new EnterpriseDT.Util.BigInteger(bytes) % q;
                } while (nonce == zero);
            }
            return nonce;
        }
        public void Encode(byte[] data, byte[] signature) {
            publicKey.d6j1iXVwjk(data, signature);
        }
        /// <summary>
        /// The bits argument sets p's size, while q is fixed at 160 bits. FindGenerator's check
        /// that q divides p-1 holds by construction, since GeneratePrimes returns p one more than a
        /// multiple of 2q.
        /// </summary>
        internal static DsaPrivateKey Generate(int bits, System.Random random) {
            EnterpriseDT.Util.BigInteger one = new EnterpriseDT.Util.BigInteger(1L);
            EnterpriseDT.Util.BigInteger[] primes = GeneratePrimes((uint)bits, 160, random);
            EnterpriseDT.Util.BigInteger p = primes[0];
            EnterpriseDT.Util.BigInteger q = primes[1];
            EnterpriseDT.Util.BigInteger g = FindGenerator(q, p, random);
            EnterpriseDT.Util.BigInteger x;
            do {
                x = CreateNonce(q);
            } while (x < one || x > q);
            EnterpriseDT.Util.BigInteger y = g.modPow(x, p);
            return new DsaPrivateKey(p, g, q, y, x);
        }
        private static EnterpriseDT.Util.BigInteger[] GeneratePrimes(uint bits, int qBits, System.Random random) {
            EnterpriseDT.Util.BigInteger one = new EnterpriseDT.Util.BigInteger(1L);
            EnterpriseDT.Util.BigInteger candidate, step, remainder;
            long[] increments, residues, smallPrimes;
            YVEwdM3xCbdGCu0sLkO.dOrbdd3oucfy5Uqk1oP sieve = new YVEwdM3xCbdGCu0sLkO.dOrbdd3oucfy5Uqk1oP(16000);
            uint primeCount = sieve.iDOb8Y8Ql() - 1u;
            int i, j;
            bool passes;
            EnterpriseDT.Util.BigInteger p = null;
            EnterpriseDT.Util.BigInteger q = null;
            // q comes first and fixes the step 2q for the whole p search; 20 is passed as the
            // primality test count.
            q = EnterpriseDT.Util.BigInteger.genPseudoPrime(qBits, 20, random);
            smallPrimes = new long[primeCount];
            increments = new long[primeCount];
            residues = new long[primeCount];
            i = 0;
            // smallPrimes is filled starting from 2, each entry giving the next through the
            // sieve's LnrnKfTW9, until that returns 0.
            int prime = 2;
            while (prime != 0) {
                smallPrimes[i] = prime;
                prime = sieve.LnrnKfTW9(prime);
                i++;
            }
            i = 0;
            for (; i < primeCount; i++) {
                // increments[i] is (2q) mod smallPrimes[i], the change in a trial value's residue
                // when it grows by 2q. For example, q mod 3 = 2 gives 4 mod 3 = 1.
                increments[i] = (q % new EnterpriseDT.Util.BigInteger(smallPrimes[i])).LongValue() * 2L % smallPrimes[i];
            }
            long smallPrime, residue;
            while (true) {
                candidate = new EnterpriseDT.Util.BigInteger();
                // A random value with its top bit forced is lowered to one more than a multiple of
                // 2q. For example, with 2q = 10, a draw of 97 becomes 97 - 7 + 1 = 91.
                candidate.genRandomBits((int)bits, random);
                candidate.setBit(bits - 1u);
                step = q << 1;
                remainder = candidate % step;
                candidate -= remainder;
                candidate += one;
                // If the downward adjustment leaves bitCount at bits-1 or less, the candidate is
                // dropped and redrawn.
                if (candidate.bitCount() > bits - 1u) {
                    j = 0;
                    for (; j < primeCount; j++) {
                        residues[j] = (candidate % new EnterpriseDT.Util.BigInteger(smallPrimes[j])).LongValue();
                    }
                    remainder = q << 1;
                    i = 0;
                    // Tries candidate + i*2q for i below 2^24. Every trial stays one more than a
                    // multiple of 2q, so q divides p-1.
                    for (; i < 16777216; i++) {
                        passes = true;
                        // j starts at 1 to skip the prime 2, because every trial value is odd.
                        j = 1;
                        for (; j < primeCount; j++) {
                            smallPrime = smallPrimes[j];
                            residue = residues[j];
                            // A residue is below its prime plus an increment that is also below
                            // it, so one subtraction fully reduces it. Worked example with prime
                            // 3, increment 1 and starting residue 1: i=0 gives 1, i=1 gives 2, and
                            // i=2 gives 3, reduced to 0, so candidate + 4q is rejected.
                            if (residue >= smallPrime) {
                                residue -= smallPrime;
                            }
                            if (residue == 0L) {
                                passes = false;
                            }
                            // Residues advance even after a failure, so each stays in step with
                            // the next trial value.
                            residues[j] = residue + increments[j];
                        }
                        if (passes) {
                            step = remainder * new EnterpriseDT.Util.BigInteger((long)i);
                            p = candidate + step;
                            // Only values that no sieved prime divides reach the costlier
                            // isProbablePrime(20) test; the bitCount bound drops values that grew
                            // past bits.
                            if (p.bitCount() <= bits && p.isProbablePrime(20)) {
                                break;
                            }
                        }
                    }
                    // If 2^24 tries pass without finding a prime, the search restarts with a new
                    // random candidate.
                    if (i < 16777216) {
                        break;
                    }
                }
            }
            EnterpriseDT.Util.BigInteger[] result = new EnterpriseDT.Util.BigInteger[2];
            result[0] = p;
            result[1] = q;
            return result;
        }
        /// <summary>
        /// Returns g = h^((p-1)/q) mod p for a random h, retrying while g is 1. It returns null
        /// when q does not divide p-1, or when g^q mod p is not 1.
        /// </summary>
        private static EnterpriseDT.Util.BigInteger FindGenerator(EnterpriseDT.Util.BigInteger q, EnterpriseDT.Util.BigInteger p, System.Random random) {
            EnterpriseDT.Util.BigInteger one = new EnterpriseDT.Util.BigInteger(1L);
            EnterpriseDT.Util.BigInteger pMinusOne = p - new EnterpriseDT.Util.BigInteger(1L);
            EnterpriseDT.Util.BigInteger exponent = pMinusOne % q;
            if (exponent.LongValue() != 0L) {
                return null;
            }
            exponent = pMinusOne / q;
            EnterpriseDT.Util.BigInteger g;
            do {
                g = new EnterpriseDT.Util.BigInteger();
                // h is drawn with p's bit count and reduced mod p before being raised to the
                // exponent.
                g.genRandomBits(p.bitCount(), random);
                g %= p;
                g = g.modPow(exponent, p);
            } while (g == one);
            pMinusOne = g.modPow(q, p);
            if (pMinusOne != one) {
                return null;
            }
            return g;
        }
    }
}
