/*
 * Recognizes one-line public keys made of an algorithm name followed by Base64 key data, and turns
 * them into the raw key bytes by decoding the second field.
 */
using System;
using System.Text;
using App.Exceptions;
using EnterpriseDT.Net.Ftp.Ssh;
using SshAlgorithmNames;
using Transforms;

namespace SshKeyBlobs
{
	internal class SshKeyFormat : IDataTransform
	{
		public SshKeyFormat()
		{
		}

		static SshKeyFormat()
		{
		}

		public bool Validate(byte[] a)
		{
			string text = Encoding.ASCII.GetString(a);
			// Only the prefix is checked, so any text starting with one of these two names passes.
			return text.StartsWith("ssh-dss") || text.StartsWith("ssh-rsa");
		}

		public byte[] Transform(byte[] a)
		{
			string text = Encoding.ASCII.GetString(a);
			string[] array = text.Split(new char[]
			{
				' '
			});
			// Splits on single spaces: a line with no space gives one field and fails, and any
			// fields after the second are ignored.
			if (array.Length < 2)
			{
				throw new SFTPException("Data format error");
			}
			string algorithm = array[0];
			string keyData = array[1];
			byte[] result;
			try
			{
				// Called only for its exception; an SshConfigException from this call or from the
				// decode becomes an SFTPException naming the algorithm.
				KeyAlgorithmNames.ParsePublicKeyAlgorithm(algorithm);
				result = Base64Codec.Decode(Encoding.ASCII.GetBytes(keyData));
			}
			catch (SshConfigException)
			{
				throw new SFTPException("Did not recognize algorithm '" + algorithm + "'");
			}
			return result;
		}
	}
}
