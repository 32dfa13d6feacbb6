using System;

namespace EnterpriseDT.Net.Ftp.Ssh
{
	/// <summary>SSH ciphers a client offers.</summary>
	[Flags]
	public enum SSHCipherAlgorithm
	{
		/// <summary>3des-cbc.</summary>
		TripleDES = 1,
		/// <summary>blowfish-cbc.</summary>
		Blowfish = 2,
		/// <summary>aes128.</summary>
		AES128 = 4,
		/// <summary>aes192.</summary>
		AES192 = 8,
		/// <summary>aes256.</summary>
		AES256 = 16,
		/// <summary>All of them.</summary>
		All = TripleDES | Blowfish | AES128 | AES192 | AES256
	}

	/// <summary>SSH compression a client offers.</summary>
	[Flags]
	public enum SSHCompressionAlgorithm
	{
		/// <summary>No compression.</summary>
		None = 1,
		/// <summary>zlib.</summary>
		Zlib = 2,
		/// <summary>Both, none preferred.</summary>
		All = None | Zlib,
		/// <summary>Both, zlib preferred.</summary>
		AllPreferZlib = All | 4
	}

	/// <summary>SSH key exchange methods a client offers.</summary>
	[Flags]
	public enum SSHKeyExchangeMethod
	{
		/// <summary>diffie-hellman-group1-sha1.</summary>
		DiffieHellmanGroup1Sha1 = 1,
		/// <summary>diffie-hellman-group14-sha1.</summary>
		DiffieHellmanGroup14Sha1 = 2,
		/// <summary>diffie-hellman-group-exchange-sha1.</summary>
		DiffieHellmanGroupExchangeSha1 = 4,
		/// <summary>All of them.</summary>
		All = DiffieHellmanGroup1Sha1 | DiffieHellmanGroup14Sha1 | DiffieHellmanGroupExchangeSha1
	}

	/// <summary>SSH host key algorithms a client accepts.</summary>
	[Flags]
	public enum SSHPublicKeyAlgorithm
	{
		/// <summary>ssh-dss.</summary>
		DSA = 1,
		/// <summary>ssh-rsa.</summary>
		RSA = 2,
		/// <summary>Both.</summary>
		ALL = DSA | RSA
	}

	/// <summary>SSH MACs a client offers.</summary>
	[Flags]
	public enum SSHMACAlgorithm
	{
		/// <summary>hmac-sha1.</summary>
		HMACSHA1 = 1,
		/// <summary>hmac-md5.</summary>
		HMACMD5 = 2,
		/// <summary>Both.</summary>
		All = HMACSHA1 | HMACMD5
	}

	/// <summary>How an SSH client authenticates.</summary>
	public enum AuthenticationType
	{
		/// <summary>Password.</summary>
		Password,
		/// <summary>Public key.</summary>
		PublicKey,
		/// <summary>Keyboard-interactive.</summary>
		KeyboardInteractive,
		/// <summary>Public key, then password.</summary>
		PublicKeyAndPassword
	}

	/// <summary>Line ends of the server for ASCII transfers over SFTP.</summary>
	public enum LineTerminatorType
	{
		/// <summary>Taken from the server's SFTP version or system.</summary>
		Automatic,
		/// <summary>CR LF.</summary>
		Windows,
		/// <summary>LF.</summary>
		Unix,
		/// <summary>CR.</summary>
		OldMac,
		/// <summary>LF (Mac OS X).</summary>
		NewMac
	}
}
