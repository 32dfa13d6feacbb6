/*
 * Derives SSL 3.0 key material from a secret and the two 32-byte handshake randoms. Block n is
 * MD5(secret + SHA1(n copies of the letter '@'+n, secret, seed)), so the blocks use 'A', 'BB',
 * 'CCC' and so on. GetBytes hands out bytes from the current 16-byte block and pulls new ones as
 * needed, keeping leftovers for the next call; Reset restarts at block 1. Dispose zeroes the
 * secret copy, seed and buffer and makes later calls throw.
 */
using System;
using System.Security.Cryptography;

namespace Ssl3KeyDerivation
{
    class Ssl3DeriveBytes : DeriveBytes, IDisposable
    {
        // Private data related to generating pseudo random bits.
        private byte[] pool;
        private byte[] buf;
        private byte[] seed;
        private bool	disposed;
        private MD5 md5;
        private SHA1 sha;   
        private int num;

        public Ssl3DeriveBytes(byte[] secret, byte[] clientRandom,
            byte[] serverRandom, bool clientServer) 
        {
            if ((secret == null) || (clientRandom == null) || (serverRandom == null))
                throw new ArgumentNullException();

            if ((clientRandom.Length != 32) || (serverRandom.Length != 32))
                throw new ArgumentException();

            disposed = false;

            // set the secret pool
            pool = (byte[]) secret.Clone();
            seed = new byte[64];

            // set the ClientRandom and ServerRandom in the seed
            if (clientServer)
            {
                System.Buffer.BlockCopy(clientRandom, 0, seed, 0, 32);
                System.Buffer.BlockCopy(serverRandom, 0, seed, 32, 32);
            }
            else
            {
                System.Buffer.BlockCopy(serverRandom, 0, seed, 0, 32);
                System.Buffer.BlockCopy(clientRandom, 0, seed, 32, 32);
            }

            // Create the necessary digest mechanisms.
            md5 = new MD5CryptoServiceProvider();
            sha = new SHA1CryptoServiceProvider();

            // Prime the PRNG.
            Reset();
        }

        // SSL3 pseudo random function.
        protected byte[] NextBlock()
        {
            // At most 26 blocks exist, the last using 26 'Z' bytes; 26 blocks of 16 bytes give the
            // 416-byte limit.
            if (num > 26)
                throw new CryptographicException("The SSL3 pseudo random function can only output 416 bytes.");

            byte[] B = new byte[num];

            // Build the necessary # of characters.
            for (int i = 0; i < B.Length; i++)
                B[i] = (byte) (((int) '@') + num);

            // Hash the characters, the pool, and the seed.
            sha.TransformBlock(B, 0, B.Length, B, 0);
            sha.TransformBlock(pool, 0, pool.Length, pool, 0);
            sha.TransformFinalBlock(seed, 0, seed.Length);

            // Hash the sha (in addition to pool)
            md5.TransformBlock(pool, 0, pool.Length, pool, 0);
            md5.TransformFinalBlock(sha.Hash, 0, 20);

            // Hash the output.
            B = md5.Hash;    

            sha.Initialize();
            md5.Initialize();

            // Increment the number of times we've calculated this.
            num++;

            // Return the hashed value.
            return B;
        }

        public override byte[] GetBytes(int cb)
        {
            if (disposed)
                throw new System.ObjectDisposedException(this.GetType().FullName);

            if (cb < 0)
                throw new ArgumentException();

            byte[] r = new byte[cb];
            byte[] tmp;
            int i=0;
            while (i < r.Length)
            {
                // Example: with 16 bytes buffered, GetBytes(20) copies those 16, makes the next
                // block, then copies 4 from it and keeps its last 12 bytes in buf for the next
                // call. When the buffer is used up exactly, buf becomes empty and the next block
                // is made only when more bytes are asked for.
                if (i+buf.Length >= cb) {
                    System.Buffer.BlockCopy(buf, 0, r, i, cb-i);
                    tmp = new byte[buf.Length - (cb-i)];
                    System.Buffer.BlockCopy(buf, buf.Length-tmp.Length, tmp, 0, tmp.Length);
                    buf = tmp;
                    i = r.Length;
                } else {
                    System.Buffer.BlockCopy(buf, 0, r, i, buf.Length);
                    i += buf.Length;
                    buf = NextBlock();
                }
            }
            return r;
		}

        public override void Reset()
        {
            if (disposed)
                throw new System.ObjectDisposedException(this.GetType().FullName);

            // The number of iterations of the SSL3 GenSecret
            // function.
            num = 1;
            // Generating block 1 here leaves num at 2, so the output stream starts over from its
            // first byte.
            buf = NextBlock();
        }

        public void Dispose() 
        {
            if (!disposed) {
                disposed = true;
                // zeroize secrets here
                if (md5 != null) md5.Clear();
                if (sha != null) sha.Clear();
                if (pool != null) Array.Clear(pool, 0, pool.Length);
                if (buf != null) Array.Clear(buf, 0, buf.Length);
                if (seed != null) Array.Clear(seed, 0, seed.Length);
            }
        }

        ~Ssl3DeriveBytes() { Dispose(); }
    }
}
