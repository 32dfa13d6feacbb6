/*
 * Checks and decodes text public keys written as an algorithm name, a space, then Base64 data.
 * IsKeyFormatSupported only checks the prefix.
 */
using System;
using System.Text;
using EnterpriseDT.Net.Ftp.Ssh;

namespace Ssh.KeyFormats
{
	internal class SshSignatureFormat : aj.F7572BdePICxCW1vBdS {
			
		public SshSignatureFormat() : base() {
		}

		public bool IsKeyFormatSupported(byte[] data) {

			string hostKey = Encoding.ASCII.GetString(data); //ssh-dss/ssh-rsa [base64_encoded_host_key]
			
			if(hostKey.StartsWith("ssh-dss") || hostKey.StartsWith("ssh-rsa"))
				return true;

			return false;
		}

		public byte[] DecodeKey(byte[] data) {
			
			string s = Encoding.ASCII.GetString(data);
			string[] result = s.Split(' ');
			
			// A bare "ssh-rsa" fails here; parts after the second, like a trailing comment, are
			// ignored.
			if(result.Length < 2)
				throw new SFTPException("Data format error");
			
			string algo = result[0];
			string keydata = result[1];
			
			byte[] b;

			// An eg from either call becomes an SFTPException naming the algorithm.
			try {
				am.oL0snyx6dik3a9b63Ex.EWBXp5RRH(algo);
				b = FbxVMJsOerBpxcfdfeO.Base64Codec.RsBq2paY7(System.Text.Encoding.ASCII.GetBytes(keydata));
			}
			catch(v9Gkopxbsr9HGQIUJcf.eg) {
				throw new SFTPException("Did not recognize algorithm '" + algo + "'");
			}

			return b;			
		}
	}
}
