namespace EnterpriseDT.Util.Socks
{
	/// <summary>
	/// Speaks a proxy protocol on behalf of a connector. Only the type is defined here, for the
	/// FTP client's SOCKS settings; the SOCKS negotiators build on it.
	/// </summary>
	internal abstract class ProxyHelperBase
	{
	}
}
