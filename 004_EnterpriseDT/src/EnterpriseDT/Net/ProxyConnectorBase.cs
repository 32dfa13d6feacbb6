using System;
using System.Net;
using EnterpriseDT.Net.Proxy;

namespace EnterpriseDT.Net
{
	/// <summary>
	/// Connects sockets through a proxy server: a connector sends the proxy the request to
	/// connect to (or to listen for) the destination on a socket already connected to the proxy.
	/// </summary>
	public abstract class ProxyConnectorBase
	{
		private IPEndPoint proxyEndpoint;
		private ProxySettings settings;

		/// <summary>The destination of the last connection (or the peer a listen accepted).</summary>
		protected string destHost;

		/// <summary>Its port; -1 when unknown.</summary>
		protected int destSocketPort = -1;

		/// <summary>A connector with no settings.</summary>
		protected ProxyConnectorBase()
		{
		}

		/// <summary>A connector made from proxy settings.</summary>
		protected ProxyConnectorBase(ProxySettings settings)
		{
			this.settings = settings;
		}

		/// <summary>The settings the connector was made from (may be null).</summary>
		public ProxySettings Settings
		{
			get { return settings; }
		}

		/// <summary>Sets where the proxy listens.</summary>
		public void SetProxyEndpoint(IPEndPoint endpoint)
		{
			proxyEndpoint = endpoint;
		}

		/// <summary>Where the proxy listens.</summary>
		public IPEndPoint GetProxyEndpoint()
		{
			return proxyEndpoint;
		}

		/// <summary>Asks the proxy to connect the socket to the destination.</summary>
		public abstract void Connect(BaseSocket socket, IPAddress destAddress, int destPort);

		/// <summary>Asks the proxy to connect the socket to the destination.</summary>
		public abstract void Connect(BaseSocket socket, string hostname, int destPort);

		/// <summary>Asks the proxy to listen for a connection from the address.</summary>
		public abstract void Listen(BaseSocket socket, IPAddress destAddress);

		/// <summary>Asks the proxy to listen for a connection from the host.</summary>
		public abstract void Listen(BaseSocket socket, string destHost);

		/// <summary>Reads the proxy's answer to a listen request.</summary>
		public abstract void Listen(BaseSocket socket);

		/// <summary>Waits until the proxy reports the incoming connection.</summary>
		public abstract void Accept(BaseSocket socket);
	}
}
