using System;
using EnterpriseDT.Net.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;

/// <summary>
/// The settings of one SSH connection: the algorithms offered, in order of preference, and on
/// the client side the user's credentials, the host key check and the channel sizes.
/// </summary>
internal class ChannelParameters
{
	private KeyExchangeMethod[] keyExchangeMethods = { KeyExchangeMethod.DiffieHellmanGroup14Sha1, KeyExchangeMethod.DiffieHellmanGroupExchangeSha1, KeyExchangeMethod.DiffieHellmanGroup1Sha1 };
	private PublicKeyAlgorithm[] hostKeyAlgorithms = { PublicKeyAlgorithm.RSA, PublicKeyAlgorithm.DSA };
	private CipherAlgorithm[] cipherAlgorithms = { CipherAlgorithm.AES128, CipherAlgorithm.AES192, CipherAlgorithm.AES256, CipherAlgorithm.TripleDES };
	private MACAlgorithm[] macAlgorithms = { MACAlgorithm.HMACSHA1, MACAlgorithm.HMACMD5 };
	private CompressionAlgorithm[] compressionAlgorithms = { CompressionAlgorithm.None, CompressionAlgorithm.Zlib };

	private AuthenticationType authenticationType = AuthenticationType.Password;
	private ConnectionFilters.ConnectionFilter hostKeyVerification;
	private bool retryAuth;
	private string privateKeyFile;
	private byte[] privateKeyBytes;
	private string privateKeyPassphrase;
	private int maxPacketSize = 32768;

	internal string UserName;
	internal string Password;
	internal int Timeout = 120000;
	internal int WindowSize = 2 * 1024 * 1024;
	internal bool SendInitialWindowAdjust;
	/// <summary>
	/// Fill packet padding with random bytes (RFC 4253 asks for it).
	/// </summary>
	internal bool RandomPadding = true;
	/// <summary>
	/// Check the MAC of incoming packets.
	/// </summary>
	internal bool CheckMACs = true;

	internal void SetKeyExchangeMethods(KeyExchangeMethod[] value) { keyExchangeMethods = value; }
	internal KeyExchangeMethod[] GetKeyExchangeMethodList() { return keyExchangeMethods; }
	internal void SetHostKeyAlgorithms(PublicKeyAlgorithm[] value) { hostKeyAlgorithms = value; }
	internal PublicKeyAlgorithm[] GetHostKeyAlgorithmList() { return hostKeyAlgorithms; }
	internal void SetCipherAlgorithms(CipherAlgorithm[] value) { cipherAlgorithms = value; }
	internal CipherAlgorithm[] GetCipherAlgorithmList() { return cipherAlgorithms; }
	internal void SetMACAlgorithms(MACAlgorithm[] value) { macAlgorithms = value; }
	internal MACAlgorithm[] GetMACAlgorithmList() { return macAlgorithms; }
	internal void SetCompressionAlgorithms(CompressionAlgorithm[] value) { compressionAlgorithms = value; }
	internal CompressionAlgorithm[] GetCompressionAlgorithmList() { return compressionAlgorithms; }

	internal AuthenticationType GetAuthenticationTypes() { return authenticationType; }
	internal void SetAuthenticationTypes(AuthenticationType value) { authenticationType = value; }
	internal ConnectionFilters.ConnectionFilter GetHostKeyVerification() { return hostKeyVerification; }
	internal void SetHostKeyVerification(ConnectionFilters.ConnectionFilter value) { hostKeyVerification = value; }
	internal bool GetRetryAuth() { return retryAuth; }
	internal void SetRetryAuth(bool value) { retryAuth = value; }
	internal string GetPrivateKeyFile() { return privateKeyFile; }
	internal void SetPrivateKeyFile(string value) { privateKeyFile = value; }
	internal byte[] GetPrivateKeyBytes() { return privateKeyBytes; }
	internal void SetPrivateKeyBytes(byte[] value) { privateKeyBytes = value; }
	internal string GetPrivateKeyPassphrase() { return privateKeyPassphrase; }
	internal void SetPrivateKeyPassphrase(string value) { privateKeyPassphrase = value; }
	internal int GetMaxPacketSize() { return maxPacketSize; }
	internal void SetMaxPacketSize(int value) { maxPacketSize = value; }
}
