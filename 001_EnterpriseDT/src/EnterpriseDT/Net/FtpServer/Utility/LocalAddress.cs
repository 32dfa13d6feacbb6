// Version 3.3.0.0
namespace EnterpriseDT.Net.FtpServer.Utility
{
	using System;
	using System.Net;
	using System.Net.NetworkInformation;
	using System.Collections.Generic;
	using System.Net.Sockets;

	/// <summary>
	/// Local address utilities
	/// </summary>
	public class LocalAddress
	{
		/// <summary>
		/// Returns true if the IP address represents the local host
		/// </summary>
		/// <param name="address">hostname to inspect</param>
		/// <returns>whether address is local</returns>
		public static bool IsAddressLocal(string address)
		{
			// Resolves the host name first. An unresolvable name makes Dns.GetHostEntry throw
			// instead of returning false.
			IPAddress[] remoteAddresses = Dns.GetHostEntry(address).AddressList;
			// A single address shared between the resolved list and the local list is enough to
			// count as local.
			foreach (IPAddress localAddr in GetLocalAddresses())
				foreach (IPAddress remoteAddr in remoteAddresses)
					if (localAddr.Equals(remoteAddr))
						return true ;
			return false ;
		}

		/// <summary>
		/// Returns true if the IP address represents the local host
		/// </summary>
		/// <param name="address">IP address to inspect</param>
		/// <returns>whether address is local</returns>
		public static bool IsAddressLocal(IPAddress address)
		{
			// Only IPv4 addresses are ever collected, so an IPv6 address always gives false here.
			foreach (IPAddress localAddr in GetLocalAddresses())
				if (localAddr.Equals(address))
					return true ;
			return false ;
		}

		/// <summary>
		/// Returns true if the IP address is one of the given addresses of this machine
		/// </summary>
		/// <param name="address">IP address to inspect</param>
		/// <param name="machineAddresses">the machine's addresses</param>
		/// <returns>whether address is local</returns>
		public static bool IsAddressLocal(IPAddress address, IPAddress[] machineAddresses)
		{
			if (address.IsIPv4MappedToIPv6)
				address = address.MapToIPv4();
			foreach (IPAddress localAddr in machineAddresses)
				if (localAddr.Equals(address))
					return true ;
			return false ;
		}

		/// <summary>
		/// Returns true if the host name or IP address is one of the given addresses of this
		/// machine
		/// </summary>
		/// <param name="address">host name or IP address to inspect</param>
		/// <param name="machineAddresses">the machine's addresses</param>
		/// <returns>whether address is local</returns>
		public static bool IsAddressLocal(string address, IPAddress[] machineAddresses)
		{
			foreach (IPAddress remoteAddr in Dns.GetHostAddresses(address))
				if (IsAddressLocal(remoteAddr, machineAddresses))
					return true ;
			return false ;
		}

		/// <summary>
		/// Gets a collection of IP addresses that represent the local host
		/// </summary>
		public static IPAddress[] GetLocalAddresses()
		{
			List<IPAddress> localAddrs = new List<IPAddress>() ;
			NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces() ;
			// Walks every interface, whatever its state, and keeps only IPv4 (InterNetwork)
			// unicast addresses.
			foreach (NetworkInterface niccard in nics)
				foreach (IPAddressInformation info in niccard.GetIPProperties().UnicastAddresses)
					if (info.Address.AddressFamily == AddressFamily.InterNetwork)
						localAddrs.Add(info.Address) ;
			return localAddrs.ToArray() ;
		}
	}
}
