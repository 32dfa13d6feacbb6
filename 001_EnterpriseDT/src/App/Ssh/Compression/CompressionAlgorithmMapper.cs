/*
 * Turns a flag value of SSH compression choices into an ordered array for the SSH layer, with the
 * earlier entries preferred.
 */
namespace App.Ssh.Compression
{
	class CompressionAlgorithmMapper
	{
		internal static EnterpriseDT.Net.Ssh.Tallelio.SSHC.CompressionAlgorithm[] ConvertCompressionAlgorithms(EnterpriseDT.Net.Ssh.SSHCompressionAlgorithm algorithm)
		{
			System.Collections.ArrayList list = new System.Collections.ArrayList();
			bool preferZlib = false;

			// AllPreferZlib is matched by equality and puts Zlib first; the preferZlib flag then
			// stops Zlib from being listed again below.
			if (algorithm == EnterpriseDT.Net.Ssh.SSHCompressionAlgorithm.AllPreferZlib)
			{
				preferZlib = true;
				list.Add(EnterpriseDT.Net.Ssh.Tallelio.SSHC.CompressionAlgorithm.Zlib);
			}

			if ((algorithm & EnterpriseDT.Net.Ssh.SSHCompressionAlgorithm.None) != 0)
				list.Add(EnterpriseDT.Net.Ssh.Tallelio.SSHC.CompressionAlgorithm.None);

			// Example: a value with both the None and Zlib bits set that isn't AllPreferZlib gives
			// [None, Zlib].
			if ((algorithm & EnterpriseDT.Net.Ssh.SSHCompressionAlgorithm.Zlib) != 0
				&& preferZlib == false)
				list.Add(EnterpriseDT.Net.Ssh.Tallelio.SSHC.CompressionAlgorithm.Zlib);

			return (EnterpriseDT.Net.Ssh.Tallelio.SSHC.CompressionAlgorithm[])list.ToArray(typeof(EnterpriseDT.Net.Ssh.Tallelio.SSHC.CompressionAlgorithm));
		}
	}
}
