using EnterpriseDT.Net.Ssh.Tallelio.SSHC;

/// <summary>
/// Checks a peer's identification string (RFC 4253 section 4.2).
/// </summary>
internal class ClientVersions
{
	/// <summary>
	/// Accepts protocol version 2.0 and 1.99 (which also speaks 2.0); throws SSHException for
	/// anything else.
	/// </summary>
	internal static void Validate(string version)
	{
		if (!version.StartsWith("SSH-2.0-") && !version.StartsWith("SSH-1.99-"))
			throw new SSHException("Unsupported protocol version: " + version);
	}
}
