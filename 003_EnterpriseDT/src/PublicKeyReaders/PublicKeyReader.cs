/*
 * Turns public key bytes into PublicKey objects. DetectFormat lets the SSH transform and then the
 * X.509 transform validate the data, and the first that accepts it converts it to an SSH key blob;
 * ParseSshPublicKey reads an algorithm name, then DSA p, q, g, y or RSA exponent and modulus.
 * GeneratePublicKey chains the two, and the file and text readers both call it.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Net.Ssh.Tallelio.SSHCV2;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using SshKeyBlobs;
using SshKeyFormats;
using Transforms;

namespace EnterpriseDT.Net.Ftp.Ssh
{
	/// <summary>
	/// Reads public keys held in SSH or X.509 format
	/// </summary>
	internal class PublicKeyFactory
	{
		private static Logger log = Logger.GetLogger("PublicKeyFactory");

		private IDataTransform sshFormat = new SshKeyFormat();
		private IDataTransform x509Format = new X509KeyFormat();

		internal PublicKey GeneratePublicKey(byte[] data)
		{
			byte[] keyBlob = DetectFormat(data);
			return ParseSshPublicKey(keyBlob, null);
		}

		/// <summary>
		/// Reads the keys of a text that holds several, each on its own line ("ssh-rsa AAAA...
		/// comment") or as a block between the SSH2 BEGIN and END marker lines.
		/// </summary>
		internal PublicKey[] ParsePublicKeys(string text)
		{
			List<PublicKey> keys = new List<PublicKey>();
			StringBuilder block = null;
			// While block is non-null, lines between BEGIN and END, both markers included, are
			// joined with '\n' and parsed as one key.
			foreach (string rawLine in text.Split('\n'))
			{
				// Trim also strips a trailing '\r', so text with CRLF line endings splits the same
				// way.
				string line = rawLine.Trim();
				if (block != null)
				{
					block.Append(line).Append('\n');
					if (line.StartsWith("---- END"))
					{
						keys.Add(GeneratePublicKey(Encoding.ASCII.GetBytes(block.ToString())));
						block = null;
					}
				}
				else if (line.StartsWith("---- BEGIN"))
					block = new StringBuilder(line).Append('\n');
				else if (line.Length > 0)
					keys.Add(GeneratePublicKey(Encoding.ASCII.GetBytes(line)));
			}
			// A BEGIN block with no END before the text ends adds no key; a key that fails to
			// parse throws, and no partial array is returned.
			return keys.ToArray();
		}

		internal PublicKey ReadPublicKeyFile(string path)
		{
			FileStream input = null;
			try
			{
				// The whole file is read into memory in 1024-byte chunks before parsing; the
				// finally block closes the stream even when parsing throws.
				byte[] buffer = new byte[1024];
				MemoryStream contents = new MemoryStream();
				input = new FileStream(path, FileMode.Open, FileAccess.Read);
				int count;
				while ((count = input.Read(buffer, 0, buffer.Length)) != 0)
				{
					contents.Write(buffer, 0, count);
				}
				return GeneratePublicKey(contents.ToArray());
			}
			finally
			{
				if (input != null)
				{
					input.Close();
				}
			}
		}

		internal PublicKey ParseSshPublicKey(byte[] keyBlob, string expectedAlgorithm)
		{
			SSH2DataReader reader = new SSH2DataReader(keyBlob);
			string algorithmName = Encoding.ASCII.GetString(reader.ReadString());
			PublicKeyAlgorithm algorithm = AlgorithmValidator.ParsePublicKeyAlgorithm(algorithmName);
			// A null expectedAlgorithm skips this check; otherwise both names are compared after
			// mapping to the enum.
			if (expectedAlgorithm != null &&
				AlgorithmValidator.ParsePublicKeyAlgorithm(algorithmName) != AlgorithmValidator.ParsePublicKeyAlgorithm(expectedAlgorithm))
			{
				throw new SFTPException("Mismatching algorithms in known hosts file");
			}

			PublicKey key = null;
			if (algorithm == PublicKeyAlgorithm.DSA)
			{
				BigInteger p = reader.ReadMPInt();
				BigInteger q = reader.ReadMPInt();
				BigInteger g = reader.ReadMPInt();
				BigInteger y = reader.ReadMPInt();
				// The DsaKey constructor takes g before q, unlike the read order.
				key = new PublicKeys.DsaKey(p, g, q, y);
			}
			else if (algorithm == PublicKeyAlgorithm.RSA)
			{
				BigInteger exponent = reader.ReadMPInt();
				BigInteger modulus = reader.ReadMPInt();
				key = new RsaKeys.RsaKey(exponent, modulus);
			}
			// Null when the algorithm is neither DSA nor RSA.
			return key;
		}

		internal byte[] DetectFormat(byte[] data)
		{
			IDataTransform format = FindFormat(data);
			return format.Transform(data);
		}

		private IDataTransform FindFormat(byte[] data)
		{
			// SSH is tried first, so data that both transforms accept is handled as SSH.
			if (sshFormat.Validate(data))
			{
				return sshFormat;
			}
			if (x509Format.Validate(data))
			{
				return x509Format;
			}
			string message = "Failed to recognize public key format";
			log.Error(message);
			throw new SFTPException(message);
		}
	}
}
