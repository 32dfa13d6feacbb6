using System.Security.Cryptography;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;

namespace EnterpriseDT.Net.Ssh.Tallelio.PKI
{
	/// <summary>
	/// A private key with its public half: signs data for host authentication (server) and
	/// public-key user authentication (client).
	/// </summary>
	public abstract class KeyPair
	{
		public abstract PublicKey PublicKey { get; }

		public abstract PublicKeyAlgorithm Algorithm { get; }

		/// <summary>
		/// The raw signature of the SHA-1 hash of <paramref name="data"/>.
		/// </summary>
		public abstract byte[] Sign(byte[] data);

		/// <summary>
		/// The signature as it goes on the wire: the algorithm name and the raw signature, both
		/// as strings.
		/// </summary>
		public byte[] SignBlob(byte[] data)
		{
			SshDataWriter writer = new SshDataWriter();
			writer.WriteString(AlgorithmNames.GetName(Algorithm));
			writer.WriteString(Sign(data));
			return writer.ToByteArray();
		}

		/// <summary>
		/// The public key blob: the algorithm name followed by the key's numbers.
		/// </summary>
		public byte[] GetPublicKeyBlob()
		{
			SshDataWriter writer = new SshDataWriter();
			writer.WriteString(AlgorithmNames.GetName(Algorithm));
			PublicKey.WriteKeyBody(writer);
			return writer.ToByteArray();
		}

		internal static byte[] Sha1(byte[] data)
		{
			using (SHA1 sha = SHA1.Create())
				return sha.ComputeHash(data);
		}
	}
}
