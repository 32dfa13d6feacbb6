using System.Collections.Generic;

namespace EnterpriseDT.Net.Ssh.Tallelio.SSHC
{
	/// <summary>
	/// The MACs a setting's flags choose, in the order of preference.
	/// </summary>
	internal class MACAlgorithmDescription
	{
		internal static MACAlgorithm[] GenerateChoices(SSHMACAlgorithm algorithms)
		{
			List<MACAlgorithm> list = new List<MACAlgorithm>();
			if ((algorithms & SSHMACAlgorithm.HMACSHA1) != 0)
				list.Add(MACAlgorithm.HMACSHA1);
			if ((algorithms & SSHMACAlgorithm.HMACMD5) != 0)
				list.Add(MACAlgorithm.HMACMD5);
			return list.ToArray();
		}
	}
}
