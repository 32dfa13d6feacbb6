using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using SshAlgorithms;
using App.Exceptions;

namespace SshAlgorithmNames
{
	/// <summary>
	/// This class provides helpers for encoding various data structures
	/// </summary>
	internal class KeyAlgorithmNames : AlgorithmNameBase
	{
		/// <summary>
		/// Convert a KeyExchange method to its IETF name
		/// </summary>
		public static string KeyExchangeMethodToName(KeyExchangeMethod method)
		{
			// These are the SSH transport wire names. This switch and ParseKeyExchangeMethod must
			// stay exact inverses, or negotiation of an added method would fail in one direction.
			switch(method)
			{
				case KeyExchangeMethod.DiffieHellmanGroup1Sha1:
					return "diffie-hellman-group1-sha1";	// [SSH-TRANS]
				case KeyExchangeMethod.DiffieHellmanGroup14Sha1:
					return "diffie-hellman-group14-sha1";	// [SSH-TRANS]
				case KeyExchangeMethod.DiffieHellmanGroupExchangeSha1:
					return "diffie-hellman-group-exchange-sha1";	// [SSH-TRANS]
				default:
					throw new SshConfigException("unknown key exchange method "+ method);
			}
		}
		
        /// <summary>
		/// Convert the name of a KeyExchange method to its enumeration type
		/// </summary>
		public static KeyExchangeMethod ParseKeyExchangeMethod(string name)
		{
			// The comparison is exact and case-sensitive. Null or any other name throws
			// SshConfigException.
			if(name == "diffie-hellman-group1-sha1")
				return KeyExchangeMethod.DiffieHellmanGroup1Sha1;	// [SSH-TRANS]
			else if(name == "diffie-hellman-group14-sha1")
				return KeyExchangeMethod.DiffieHellmanGroup14Sha1;	// [SSH-TRANS]
			else if(name ==	"diffie-hellman-group-exchange-sha1")	
				return KeyExchangeMethod.DiffieHellmanGroupExchangeSha1;	// [SSH-TRANS]
			
			throw new SshConfigException("Unknown key exchange method "+name);
		}
		
		/// <summary>
		/// Convert a PublicKeyAlgorithm to its IETF name
		/// </summary>
		public static string PublicKeyAlgorithmToName(PublicKeyAlgorithm method)
		{
			// Keep in step with ParsePublicKeyAlgorithm. Any enum value not listed here throws.
			switch(method)
			{
				case PublicKeyAlgorithm.DSA:
					return "ssh-dss";	// [SSH-TRANS]
				case PublicKeyAlgorithm.RSA:
					return "ssh-rsa";	// [SSH-TRANS]
				default:
					throw new SshConfigException("unknown HostKeyAlgorithm "+ method);
			}
		}
		
		/// <summary>
		/// Convert the name of a PublicKeyAlgorithm to its enumeration type
		/// </summary>
		public static PublicKeyAlgorithm ParsePublicKeyAlgorithm(string name)
		{
			// Only these two names are accepted. Anything else, including null, throws.
			if(name == "ssh-dss")
				return PublicKeyAlgorithm.DSA;	// [SSH-TRANS]
			else if(name == "ssh-rsa")
				return PublicKeyAlgorithm.RSA;	// [SSH-TRANS]
			
			throw new SshConfigException("Unknown HostKeyAlgorithm "+name);
		}
	}
}
