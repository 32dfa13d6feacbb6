namespace States
{
	/// <summary>
	/// TLS alert descriptions, by their number in the protocol.
	/// </summary>
	public enum ConnectionState
	{
		HandshakeFailure = 40,
		BadCertificate = 42,
	}
}
