namespace EnterpriseDT.Net.Ssh.Tallelio.SSHC
{
	public enum PublicKeyAlgorithm
	{
		DSA,
		RSA
	}

	public enum CipherAlgorithm
	{
		TripleDES,
		Blowfish,
		AES128,
		AES192,
		AES256
	}

	public enum MACAlgorithm
	{
		HMACSHA1,
		HMACMD5
	}

	public enum KeyExchangeMethod
	{
		DiffieHellmanGroup1Sha1,
		DiffieHellmanGroup14Sha1,
		DiffieHellmanGroupExchangeSha1
	}

	public enum CompressionAlgorithm
	{
		None,
		Zlib
	}

	/// <summary>
	/// Outcome of user authentication; Prompt means the server asked keyboard-interactive
	/// questions.
	/// </summary>
	public enum AuthenticationResult
	{
		Success,
		Failure,
		Prompt
	}
}
