using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;

namespace SftpServer
{
	/// <summary>
	/// The server side that the connection's key exchange works for: the site's host keys, and
	/// the connection's versions, sending and key material.
	/// </summary>
	internal partial class SftpConnection : IKeyExchangeHost
	{
		bool IKeyExchangeHost.IsServer
		{
			get { return true; }
		}

		ClientInfo IKeyExchangeHost.Versions
		{
			get { return clientInfo; }
		}

		void IKeyExchangeHost.Send(byte[] payload)
		{
			SendEncrypted(payload);
		}

		void IKeyExchangeHost.SetKeys(byte[] sessionId, BlockCiphers.BlockTransformBase outgoingCipher, BlockCiphers.BlockTransformBase incomingCipher,
			Crypto.HashAlgorithmBase outgoingMac, Crypto.HashAlgorithmBase incomingMac,
			Ssh.Compression.ICompressor outgoingCompressor, Ssh.Compression.ICompressor incomingCompressor)
		{
			SetKeyMaterial(sessionId, outgoingCipher, incomingCipher, outgoingMac, incomingMac, outgoingCompressor, incomingCompressor);
		}

		KeyPair IKeyExchangeHost.GetHostKey(PublicKeyAlgorithm algorithm)
		{
			if (algorithm == PublicKeyAlgorithm.RSA)
				return configuration.RSAKeyPair;
			return configuration.GetDsaKeyPair();
		}
	}
}
