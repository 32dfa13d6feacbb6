using System;

namespace EnterpriseDT.Net.Ssh
{
	/// <summary>
	/// Ciphers a client or site may use, as flags (stored so in a site's SSHCipher setting).
	/// </summary>
	[Flags]
	public enum SSHCipherAlgorithm
	{
		TripleDES = 1,
		Blowfish = 2,
		AES128 = 4,
		AES192 = 8,
		AES256 = 16,
		All = TripleDES | Blowfish | AES128 | AES192 | AES256
	}

	/// <summary>
	/// Message authentication codes, as flags (a site's SSHMAC setting).
	/// </summary>
	[Flags]
	public enum SSHMACAlgorithm
	{
		HMACSHA1 = 1,
		HMACMD5 = 2,
		All = HMACSHA1 | HMACMD5
	}

	/// <summary>
	/// Key exchange methods, as flags (a site's SSHKeyExchange setting).
	/// </summary>
	[Flags]
	public enum SSHKeyExchangeMethod
	{
		DiffieHellmanGroup1Sha1 = 1,
		DiffieHellmanGroup14Sha1 = 2,
		DiffieHellmanGroupExchangeSha1 = 4,
		All = DiffieHellmanGroup1Sha1 | DiffieHellmanGroup14Sha1 | DiffieHellmanGroupExchangeSha1
	}

	/// <summary>
	/// Compression, as flags (a site's SSHCompression setting). AllPreferZlib offers both with
	/// zlib first.
	/// </summary>
	[Flags]
	public enum SSHCompressionAlgorithm
	{
		None = 1,
		Zlib = 2,
		All = None | Zlib,
		AllPreferZlib = All | 4
	}

	/// <summary>
	/// Public key algorithms of host keys and user keys, as flags (a site's SSHKeyAlgorithm
	/// setting).
	/// </summary>
	[Flags]
	public enum SSHPublicKeyAlgorithm
	{
		DSA = 1,
		RSA = 2,
		ALL = DSA | RSA
	}

	/// <summary>
	/// How users may authenticate, as flags (the SSHAuthTypes setting of a site and of a user).
	/// PublicKeyAndPassword demands both.
	/// </summary>
	[Flags]
	public enum SSHAuthenticationType
	{
		Password = 1,
		PublicKey = 2,
		PublicKeyAndPassword = 4,
		All = Password | PublicKey | PublicKeyAndPassword
	}

	/// <summary>
	/// The way a client authenticates.
	/// </summary>
	public enum AuthenticationType
	{
		Password,
		PublicKey,
		KeyboardInteractive,
		PublicKeyAndPassword
	}
}
