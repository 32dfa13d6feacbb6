using EnterpriseDT.Net.Ssh.Tallelio.PKI;

namespace ConnectionInfos
{
	/// <summary>
	/// What the client learnt of the server in the key exchange: its version and host key.
	/// </summary>
	internal class ConnectionInfo2
	{
		private PublicKey hostKey;
		private string serverVersion;

		internal ConnectionInfo2(PublicKey hostKey, string serverVersion)
		{
			this.hostKey = hostKey;
			this.serverVersion = serverVersion;
		}

		internal PublicKey GetPublicKey()
		{
			return hostKey;
		}

		internal string GetServerVersion()
		{
			return serverVersion;
		}
	}
}
