using System;
using System.Security.Cryptography;


namespace EnterpriseDT.Net.Ssh.Tallelio.Crypto
{
	/// <summary>
	/// Computes a Hash-based Message Authentication Code (HMAC) by using the MD5
	/// hash function.
	/// </summary>
	public class HMACMD5 : System.Security.Cryptography.KeyedHashAlgorithm
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HMACMD5"/> class with the specified key data.
		/// </summary>
		/// <param name="rgbKey">The secret key for <see cref="HMACMD5"/> encryption. The key can be any length. However,
		/// if the key is longer than 64 bytes in length, it will be hashed (using MD5) to derive a 64-byte key.</param>
		public HMACMD5(byte[] rgbKey)
		{
			// HashSizeValue is in bits: 128 bits gives a 16-byte MD5 result.
			HashSizeValue = 128;
			_hash1 = MD5.Create();
			_hash2 = MD5.Create();

			// if we have a longer key, we need to hash it
			if (rgbKey.Length > 64)
			{
				// Keys longer than the 64-byte MD5 block are replaced by their 16-byte digest.
				KeyValue = _hash1.ComputeHash(rgbKey);
			}
			else
			{
				KeyValue = (byte[])rgbKey.Clone();
			}

			for (int i = 0; i < 64; i++)
			{
				k_ipad[i] = 0x36;
				k_opad[i] = 0x5C;
			}

			// XOR touches only the key's length; later pad bytes keep 0x36 or 0x5C, the same as
			// padding the key with zeros.
			for (int i = 0; i < KeyValue.Length; i++)
			{
				k_ipad[i] ^= KeyValue[i];
				k_opad[i] ^= KeyValue[i];
			}
		}

		/// <summary>
		/// Gets or sets the key to use in the hash algorithm.
		/// </summary>
		/// <returns>The key to use in the hash algorithm.</returns>
		public override byte[] Key
		{
			get { return (byte[])KeyValue.Clone(); }
			set
			{
				// The inner pad built from the old key may already be in _hash1.
				if (_isHashing)
				{
					throw new Exception("Cannot change key during hash operation");
				}
				else
				{
					if (value.Length > 64)
					{
						KeyValue = _hash1.ComputeHash(value);
					}
					else
					{
						KeyValue = (byte[])value.Clone();
					}
				}

				for (int i = 0; i < 64; i++)
				{
					k_ipad[i] = 0x36;
					k_opad[i] = 0x5C;
				}

				for (int i = 0; i < KeyValue.Length; i++)
				{
					k_ipad[i] ^= KeyValue[i];
					k_opad[i] ^= KeyValue[i];
				}
			}
		}

		/// <summary>
		/// Discards partial data; the next HashCore feeds the inner pad again.
		/// </summary>
		public override void Initialize()
		{
			_hash1.Initialize();
			_hash2.Initialize();
			_isHashing = false;
		}

		protected override void HashCore(byte[] rgb, int ib, int cb)
		{
			if (_isHashing == false)
			{
				// The inner pad goes in once, before the first data block.
				_hash1.TransformBlock(k_ipad, 0, 64, k_ipad, 0);
				_isHashing = true;
			}
			_hash1.TransformBlock(rgb, ib, cb, rgb, ib);
		}

		protected override byte[] HashFinal()
		{
			if (_isHashing == false)
			{
				// Handles a hash of no data: the inner pad still goes in first.
				_hash1.TransformBlock(k_ipad, 0, 64, k_ipad, 0);
				_isHashing = true;
			}
			_hash1.TransformFinalBlock(new byte[0], 0, 0);

			// Result is MD5(outer pad, then the inner digest).
			_hash2.TransformBlock(k_opad, 0, 64, k_opad, 0);
			_hash2.TransformFinalBlock(_hash1.Hash, 0, _hash1.Hash.Length);

			_isHashing = false;
			return _hash2.Hash;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			_hash1.Clear();
			_hash2.Clear();

			try
			{
				GC.SuppressFinalize(this);
			}
			catch { }
		}

		~HMACMD5()
		{
			_hash1.Clear();
			_hash2.Clear();
		}

		private MD5 _hash1;

		private MD5 _hash2;

		private bool _isHashing = false;

		private byte[] k_ipad = new byte[64];

		private byte[] k_opad = new byte[64];
	}
}
