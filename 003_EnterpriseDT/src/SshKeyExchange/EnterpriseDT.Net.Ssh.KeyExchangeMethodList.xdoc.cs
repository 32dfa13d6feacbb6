using System.Collections;
using EnterpriseDT.Net.Ssh;
using Tallelio = EnterpriseDT.Net.Ssh.Tallelio;

namespace SshKeyExchange
{
	/// <summary>
	/// Converts key-exchange methods between the SSHKeyExchangeMethod bitset
	/// and the KeyExchangeMethod array used during the SSH connect sequence.
	/// </summary>
	internal class KeyExchangeAlgorithmConverter {
	#region Conversion between SSHSocketFactory KeyExchangeMethod[] and SSHKeyExchangeMethod

		/// <summary>
		/// Converts an array of KeyExchangeMethods to SSHKeyExchangeMethod
		/// representation.
		/// </summary>
		/// <param name="methods">The array to convert</param>
		/// <returns>SSHKeyExchangeMethod representation</returns>
		internal static SSHKeyExchangeMethod ToSshKeyExchangeMethods(
			Tallelio.SSHC.KeyExchangeMethod [] methods)
		{
			// An empty array gives no bits set, and entries other than the three handled methods
			// add nothing.
			SSHKeyExchangeMethod m = 0;

			// Bits are ORed, so duplicates collapse: [Group14, Group1, Group14] gives Group1 |
			// Group14.
			for (int i = 0; i < methods.Length; i++)
			{					
				if(methods[i] == Tallelio.SSHC.KeyExchangeMethod.DiffieHellmanGroupExchangeSha1)
					m |= SSHKeyExchangeMethod.DiffieHellmanGroupExchangeSha1;
				if (methods[i] == Tallelio.SSHC.KeyExchangeMethod.DiffieHellmanGroup1Sha1)
					m |= SSHKeyExchangeMethod.DiffieHellmanGroup1Sha1;
				if (methods[i] == Tallelio.SSHC.KeyExchangeMethod.DiffieHellmanGroup14Sha1)
					m |= SSHKeyExchangeMethod.DiffieHellmanGroup14Sha1;
			}

			return m;
		}

		/// <summary>
		/// Converts a SSHKeyExchangeMethod bitset to an array of
		/// KeyExchangeMethods.
		/// </summary>
		/// <param name="methods">The SSHKeyExchangeMethod bitset to convert</param>
		/// <returns>KeyExchangeMethod array representation</returns>
		internal static Tallelio.SSHC.KeyExchangeMethod [] ToTallelioKeyExchangeMethods(
			SSHKeyExchangeMethod methods)
		{
			ArrayList list = new ArrayList();

			// The output order is always Group1, Group14, GroupExchange, whatever order the
			// methods had before they became a bitset.
			if ((methods & SSHKeyExchangeMethod.DiffieHellmanGroup1Sha1) != 0)
				list.Add(Tallelio.SSHC.KeyExchangeMethod.DiffieHellmanGroup1Sha1);
			if ((methods & SSHKeyExchangeMethod.DiffieHellmanGroup14Sha1) != 0)
				list.Add(Tallelio.SSHC.KeyExchangeMethod.DiffieHellmanGroup14Sha1);
			if ((methods & SSHKeyExchangeMethod.DiffieHellmanGroupExchangeSha1) != 0)
				list.Add(Tallelio.SSHC.KeyExchangeMethod.DiffieHellmanGroupExchangeSha1);

			// A bitset with none of the three bits gives an empty array, not null.
			return (Tallelio.SSHC.KeyExchangeMethod [])list.ToArray(
				typeof(Tallelio.SSHC.KeyExchangeMethod));
		}
	#endregion
	}
}
