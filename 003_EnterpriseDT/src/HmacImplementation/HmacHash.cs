/*
 * Keyed hash over MD5 or SHA-1: HashCore feeds the key, a run of 0x36 bytes and the message into
 * one hash, and HashFinal then hashes the key, a run of 0x5c bytes and that inner digest.
 * innerDone makes the inner prefix go in once per message; Initialize and HashFinal clear it
 * again.
 */
using System;
using System.Security.Cryptography;
using Switches;

namespace HmacImplementation {

	internal sealed class HmacHash : KeyedHashAlgorithm {
		HashAlgorithm hash;
		bool innerDone;
		bool disposed;
		int BLOCK_SIZE;
		// Constructors
		public HmacHash(SwitchState hash) : this(hash, new byte[0]) {}
		public HmacHash(SwitchState hash, byte[] rgbKey) {
			if(rgbKey == null)
				throw new ArgumentNullException();
			// SwitchState.Off selects MD5 with 48 pad bytes; any other value selects SHA-1 with
			// 40.
			if(hash == SwitchState.Off) {
				this.hash = new MD5CryptoServiceProvider();
				BLOCK_SIZE = 48;
			} else {
				this.hash = new SHA1CryptoServiceProvider();
				BLOCK_SIZE = 40;
			}
			// The key is cloned, so later changes to the caller's array do not alter the result.
			KeyValue = (byte[])rgbKey.Clone();
			disposed = false;
			Initialize();
		}

		// Methods
		public override void Initialize() {
			if (disposed) {
				throw new ObjectDisposedException(this.GetType().FullName);
			}
			hash.Initialize();
			innerDone = false;
			State = 0;
		}

		protected override void HashCore(byte[] rgb, int ib, int cb) {

			if (disposed) {
				throw new ObjectDisposedException(this.GetType().FullName);
			}
			// The prefix goes in only before the first chunk, so a message split over several
			// HashCore calls is hashed as one stream.
			if (innerDone == false) {
				hash.TransformBlock(KeyValue, 0, KeyValue.Length, KeyValue, 0);
				byte[] tmp = new byte[BLOCK_SIZE];
				for(int i = 0; i < tmp.Length; i++)
					tmp[i] = (byte)0x36;
				hash.TransformBlock(tmp, 0, tmp.Length, tmp, 0);
				innerDone = true;
			}
			hash.TransformBlock(rgb, ib, cb, rgb, ib);
		}

		protected override byte[] HashFinal() {

			if (disposed) {
				throw new ObjectDisposedException(this.GetType().FullName);
			}
			// Reload the data so we can feed it to the outer transform
			hash.TransformFinalBlock(new byte[0], 0, 0);
			// Finishing with an empty block completes the inner digest, which is read here as hv
			// before the object is reused.
			byte[] hv = hash.Hash;
					  
			byte[] tmp = new byte[BLOCK_SIZE];
			for(int i = 0; i < tmp.Length; i++)
				tmp[i] = (byte)0x5c;
			// Initialize the hash, the inner hash was already updated from the Transform
			hash.Initialize();
			hash.TransformBlock(KeyValue, 0, KeyValue.Length, KeyValue, 0);
			hash.TransformBlock(tmp, 0, tmp.Length, tmp, 0);
			hash.TransformFinalBlock(hv, 0, hv.Length);
			// Clearing innerDone lets the next HashCore write the inner prefix for a new message.
			innerDone = false;
			return hash.Hash;
		}
		public override int HashSize {
			get { return hash.HashSize; }
		}

		// clean up resources
		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			disposed = true;
			hash.Clear();
			try {
				GC.SuppressFinalize(this);
			} catch {
			}
		}
		~HmacHash() {
			hash.Clear();
		}
	}
}
