using BlockCiphers;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;

/// <summary>
/// The side of an SSH connection that a KeyExchange works for.
/// </summary>
internal interface IKeyExchangeHost
{
	bool IsServer { get; }

	/// <summary>
	/// Both identification strings.
	/// </summary>
	ClientInfo Versions { get; }

	/// <summary>
	/// Sends a message under the keys in force.
	/// </summary>
	void Send(byte[] payload);

	/// <summary>
	/// Puts the new keys in force for both directions, once both NEWKEYS have passed.
	/// </summary>
	void SetKeys(byte[] sessionId, BlockTransformBase outgoingCipher, BlockTransformBase incomingCipher,
		Crypto.HashAlgorithmBase outgoingMac, Crypto.HashAlgorithmBase incomingMac,
		Ssh.Compression.ICompressor outgoingCompressor, Ssh.Compression.ICompressor incomingCompressor);

	/// <summary>
	/// The server's key pair of an algorithm (server side).
	/// </summary>
	KeyPair GetHostKey(PublicKeyAlgorithm algorithm);
}
