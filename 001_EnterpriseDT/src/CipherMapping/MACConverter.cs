using System.Collections.Generic;
using EnterpriseDT.Net.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;

namespace CipherMapping {
	/// <summary>
	/// MAC algorithms between the flags of the client's settings and the list the SSH library
	/// offers, in its order of preference.
	/// </summary>
	internal class MACConverter {
		internal static MACAlgorithm[] ToNames(SSHMACAlgorithm macs) {
			List<MACAlgorithm> result = new List<MACAlgorithm>();
			if ((macs & SSHMACAlgorithm.HMACSHA1) != 0)
				result.Add(MACAlgorithm.HMACSHA1);
			if ((macs & SSHMACAlgorithm.HMACMD5) != 0)
				result.Add(MACAlgorithm.HMACMD5);
			return result.ToArray();
		}

		internal static SSHMACAlgorithm ToEnum(MACAlgorithm[] macs) {
			SSHMACAlgorithm result = 0;
			foreach (MACAlgorithm mac in macs)
				result |= mac == MACAlgorithm.HMACSHA1 ? SSHMACAlgorithm.HMACSHA1 : SSHMACAlgorithm.HMACMD5;
			return result;
		}
	}

	/// <summary>
	/// Compression from the flags of the client's settings to the list the SSH library offers;
	/// AllPreferZlib puts zlib first.
	/// </summary>
	internal class CompressionConverter {
		internal static CompressionAlgorithm[] ToNames(SSHCompressionAlgorithm compression) {
			List<CompressionAlgorithm> result = new List<CompressionAlgorithm>();
			bool zlibFirst = compression == SSHCompressionAlgorithm.AllPreferZlib;
			if (zlibFirst)
				result.Add(CompressionAlgorithm.Zlib);
			if ((compression & SSHCompressionAlgorithm.None) != 0)
				result.Add(CompressionAlgorithm.None);
			if (!zlibFirst && (compression & SSHCompressionAlgorithm.Zlib) != 0)
				result.Add(CompressionAlgorithm.Zlib);
			return result.ToArray();
		}
	}
}
