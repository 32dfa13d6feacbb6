using EnterpriseDT.Net.Proxy;
using EnterpriseDT.Util.Socks;

namespace EnterpriseDT.Net
{
	/// <summary>
	/// Makes the connector for a proxy: SOCKS4, SOCKS4A and SOCKS5 by SocksConnector, HTTP by
	/// HttpProxyConnector.
	/// </summary>
	internal class ProxyConnectorFactory
	{
		internal static ProxyConnectorBase BuildSocksProxyConnector(SocksContext context)
		{
			return new App.Proxy.Connectors.SocksConnector(context);
		}

		internal static ProxyConnectorBase BuildConnector(ProxySettings settings)
		{
			if (settings.ProxyType == ProxyType.Http)
				return new App.Proxy.Connectors.HttpProxyConnector(settings);
			return new App.Proxy.Connectors.SocksConnector(settings);
		}
	}
}
