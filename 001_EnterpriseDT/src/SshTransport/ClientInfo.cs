/// <summary>
/// The identification strings the two sides sent in the version exchange (without CR LF).
/// </summary>
internal class ClientInfo
{
	internal string ServerVersion;
	internal string ClientVersion;
}
