using EnterpriseDT.Net.Ssh.Tallelio.SSHC;

namespace Crypto.Keys
{
	/// <summary>
	/// Base of key classes that expose their public key and algorithm.
	/// </summary>
	internal abstract class ParsedPrivateKey {
		/// <summary>
		/// Exposes the public half of the parsed key.
		/// </summary>
		internal abstract EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey PublicKey { get; }
		internal abstract PublicKeyAlgorithm Algorithm { get; }
	}
}
