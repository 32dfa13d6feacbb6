using System;
using System.Net;
using System.Net.Sockets;

namespace EnterpriseDT.Net
{
	/// <summary>
	/// Turns host names and address literals into addresses.
	/// </summary>
	public class AddressResolver
	{
		/// <summary>
		/// The address of the host: an address literal is parsed, a name is looked up and its first
		/// IPv4 address preferred.
		/// </summary>
		public static IPAddress Resolve(string host)
		{
			if (host == null)
				throw new ArgumentNullException("host");
			IPAddress address;
			if (IPAddress.TryParse(host.Trim('[', ']'), out address))
				return address;
			IPAddress[] addresses = Dns.GetHostAddresses(host);
			if (addresses.Length == 0)
				throw new SocketException((int)SocketError.HostNotFound);
			foreach (IPAddress a in addresses)
				if (a.AddressFamily == AddressFamily.InterNetwork)
					return a;
			return addresses[0];
		}
	}
}
