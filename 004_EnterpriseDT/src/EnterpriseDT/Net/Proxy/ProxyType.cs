namespace EnterpriseDT.Net.Proxy
{
	/// <summary>Kind of proxy server a connection goes through.</summary>
	public enum ProxyType
	{
		/// <summary>Direct connection.</summary>
		NoProxy,
		/// <summary>SOCKS4, names resolved by the client.</summary>
		Socks4,
		/// <summary>SOCKS4A, names resolved by the proxy.</summary>
		Socks4A,
		/// <summary>SOCKS5.</summary>
		Socks5,
		/// <summary>An HTTP proxy that tunnels with CONNECT.</summary>
		Http
	}
}
