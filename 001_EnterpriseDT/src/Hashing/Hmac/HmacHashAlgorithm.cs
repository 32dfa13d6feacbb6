using System;
using System.Security.Cryptography;

namespace Hashing.Hmac {
	/// <summary> This class implements a HMAC generator
	/// 
	/// </summary>
	internal sealed class HmacHashAlgorithm : KeyedHashAlgorithm {

		/// <summary>
		/// Inner hash is key, then BLOCKSIZE bytes of 0x36, then the data. Outer hash is key, then
		/// BLOCKSIZE bytes of 0x5c, then the inner digest.
		/// </summary>
		private HashAlgorithm md;
		private bool inited = false;
		private bool disposed = false;

		private int BLOCKSIZE;

		/// <summary> Create a new HMAC generator with a given 
		/// cryptographic hash function.
		/// </summary>
		/// <param name="hash">the hash function to be used
		/// </param>
		public HmacHashAlgorithm(Switches.SwitchState hash) : this(hash, new byte[0]) {}

		/// <summary> Create a new HMAC generator with a given 
		/// cryptographic hash function and a key.
		/// </summary>
		/// <param name="hash">the hash function to be used
		/// </param>
		/// <param name="rgbKey">some key bytes
		/// </param>
		public HmacHashAlgorithm(Switches.SwitchState hash, byte[] rgbKey) {
			if (rgbKey == null) {
				throw new System.ArgumentNullException();
			}

			// SwitchState 0 selects MD5; every other value selects SHA-1.
			if (hash == 0) {
				md = new MD5CryptoServiceProvider();
				// The key is fed whole before these pad bytes and is never XORed with them or
				// padded.
				BLOCKSIZE = 48; // 384 bit
				
			} else {
				md = new SHA1CryptoServiceProvider();
				BLOCKSIZE = 40; // 320 bit
			}
			
			// Cloned so that later changes to the caller's array do not alter the key.
			KeyValue = (byte[]) rgbKey.Clone();
			
			disposed = false;				
			Initialize();
		}

		public override void Initialize() {
			if (disposed) {
				throw new System.ObjectDisposedException(this.GetType().FullName);
			}
			
			md.Initialize();
			// Cleared so that the next HashCore feeds the key and inner pad again.
			inited = false;
			State = 0;			
		}

		protected override void HashCore(byte[] buffer, int offset, int count) {

			if (disposed)
				throw new System.ObjectDisposedException(this.GetType().FullName);

			// The key and inner pad go in only once per hash, before the first data block.
			if (inited == false) {
				// Begin HMAC by feeding in the key

				md.TransformBlock(KeyValue, 0, KeyValue.Length, KeyValue, 0);
				
				byte[] keyAdd = new byte[BLOCKSIZE];
				for (int i = 0; i < keyAdd.Length; i++)
					keyAdd[i] = 0x36;
				md.TransformBlock(keyAdd, 0, keyAdd.Length, keyAdd, 0);
	
				inited = true;
			}

			md.TransformBlock(buffer, offset, count, buffer, offset);
		}
		
		protected override byte[] HashFinal() {
			
			if (disposed)
				throw new System.ObjectDisposedException(this.GetType().FullName);
			
			md.TransformFinalBlock(new byte[0], 0, 0);
			byte[] firsthash = md.Hash;
			
			byte [] keyPadding = new byte[BLOCKSIZE];
			for (int i = 0; i < keyPadding.Length; i++)
				keyPadding[i] = 0x5c;

			// Reuses md for the outer hash; the inner digest is kept in firsthash.
			md.Initialize();
			
			md.TransformBlock(KeyValue, 0, KeyValue.Length, KeyValue, 0);
			md.TransformBlock(keyPadding, 0, keyPadding.Length, keyPadding, 0);
			md.TransformFinalBlock(firsthash, 0, firsthash.Length);
			
			inited = false;
			return md.Hash;
		}
		
		/// <summary>
		/// Retrieves the size of the resulting hash value, in bits.
		/// </summary>
		public override int HashSize {
			get {
				// 128 bits for MD5, 160 bits for SHA-1.
				return md.HashSize;
			}
		}

		protected override void Dispose(bool disposing) {

			base.Dispose(disposing);
			
			disposed = true;
			md.Clear();
			
			try {
				System.GC.SuppressFinalize(this);
			} catch {}
				
		}
		
		/// <summary>
		/// Runs only if Dispose was never called, because Dispose suppresses finalization.
		/// </summary>
		~HmacHashAlgorithm() {
			md.Clear(); // just to be really sure....
		}
	}
}
