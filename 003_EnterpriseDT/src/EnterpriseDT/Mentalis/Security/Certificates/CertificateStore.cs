using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Endpoints;

namespace EnterpriseDT.Mentalis.Security.Certificates
{
	/// <summary>
	/// A set of certificates: one of the system's stores, opened by name ("ROOT", "CA", "MY",
	/// "SPC"), or a set held in memory, such as a site's certificates, from which a server picks
	/// the one for the address a client reached.
	/// </summary>
	public class CertificateStore : IDisposable
	{
		private X509Store store;
		private List<RemoteEndpoint> memory;
		private RemoteEndpoint selected;

		/// <summary>
		/// An empty store in memory.
		/// </summary>
		public CertificateStore()
		{
			memory = new List<RemoteEndpoint>();
		}

		/// <summary>
		/// The current user's system store of that name.
		/// </summary>
		public CertificateStore(string name) : this(StoreLocation.CurrentUser, name)
		{
		}

		public CertificateStore(StoreLocation location, string name)
		{
			bool user = location == StoreLocation.CurrentUser || location == StoreLocation.CurrentUserGroupPolicy;
			store = new X509Store(ToStoreName(name), user ? System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser
				: System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine);
			store.Open(OpenFlags.ReadWrite | OpenFlags.OpenExistingOnly);
		}

		public RemoteEndpoint[] GetCertificates()
		{
			if (memory != null)
				return memory.ToArray();
			RemoteEndpoint[] certificates = new RemoteEndpoint[store.Certificates.Count];
			for (int i = 0; i < certificates.Length; i++)
				certificates[i] = new RemoteEndpoint(store.Certificates[i]);
			return certificates;
		}

		public void Add(RemoteEndpoint certificate)
		{
			if (memory != null)
				memory.Add(certificate);
			else
				store.Add((X509Certificate2)certificate.AsX509Certificate());
		}

		public void Remove(RemoteEndpoint certificate)
		{
			if (memory != null)
				memory.Remove(certificate);
			else
				store.Remove((X509Certificate2)certificate.AsX509Certificate());
		}

		/// <summary>
		/// Picks the certificate whose common name or alternative names hold the local address
		/// or the host name it resolves to; without a match the first certificate stays chosen.
		/// </summary>
		public RemoteEndpoint SelectCertificate(IPAddress address)
		{
			RemoteEndpoint[] certificates = GetCertificates();
			List<string> names = new List<string>();
			names.Add(address.ToString());
			try
			{
				names.Add(Dns.GetHostEntry(address).HostName);
			}
			catch (Exception)
			{
			}
			RemoteEndpoint match = certificates.Length > 0 ? certificates[0] : null;
			foreach (RemoteEndpoint certificate in certificates)
			{
				X509Certificate2 x509 = (X509Certificate2)certificate.AsX509Certificate();
				string dnsNames = x509.GetNameInfo(X509NameType.DnsName, false) + " " + x509.GetNameInfo(X509NameType.SimpleName, false);
				foreach (X509Extension extension in x509.Extensions)
					if (extension.Oid.Value == "2.5.29.17")
						dnsNames += " " + extension.Format(false);
				if (names.Exists(name => dnsNames.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0))
				{
					match = certificate;
					break;
				}
			}
			selected = match;
			return match;
		}

		/// <summary>
		/// The certificate SelectCertificate chose, else the first one.
		/// </summary>
		internal RemoteEndpoint GetSelectedCertificate()
		{
			if (selected != null)
				return selected;
			RemoteEndpoint[] certificates = GetCertificates();
			return certificates.Length > 0 ? certificates[0] : null;
		}

		public void Dispose()
		{
			if (store != null)
				store.Close();
		}

		private static string ToStoreName(string name)
		{
			switch (name.ToUpperInvariant())
			{
				case "ROOT":
					return "Root";
				case "CA":
					return "CA";
				case "MY":
					return "My";
				default:
					return name;
			}
		}
	}
}
