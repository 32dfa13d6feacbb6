namespace EnterpriseDT.Mentalis.Security.Ssl
{
	/// <summary>
	/// The side of the handshake a secure socket plays.
	/// </summary>
	public enum ConnectionEnd
	{
		Client,
		Server,
	}
}
