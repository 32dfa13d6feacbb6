/*
 * Provides a fixed set of four SSL/TLS protocol choices, each pairing a SecureProtocol value with
 * a display name. The static constructor builds them once, in order from SSL 3.0 to TLS 1.2, and
 * FromId maps a stored string back to one of them.
 */
using System.Collections.Generic;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Mentalis.Security.Ssl;

namespace SslVersions
{
	class SslVersion
	{
		private static List<SslVersion> all;
		private static SslVersion ssl30;
		private static SslVersion tls10;
		private static SslVersion tls11;
		private static SslVersion tls12;
		SecureProtocol protocol;
		string name;

		static SslVersion()
		{
			all = new List<SslVersion>();
			all.Add(ssl30 = new SslVersion(SecureProtocol.Ssl3, "SSL 3.0"));
			all.Add(tls10 = new SslVersion(SecureProtocol.Tls1, "TLS 1.0"));
			all.Add(tls11 = new SslVersion(SecureProtocol.Tls11, "TLS 1.1"));
			all.Add(tls12 = new SslVersion(SecureProtocol.Tls12, "TLS 1.2"));
		}

		public static SslVersion FromId(string id)
		{
			// Matches the decimal text of the protocol's integer value, so an id produced by
			// ID.ToString() round-trips, and any other string throws ServerErrorException.
			if (id == ssl30.ID.ToString())
				return ssl30;
			if (id == tls10.ID.ToString())
				return tls10;
			if (id == tls11.ID.ToString())
				return tls11;
			if (id == tls12.ID.ToString())
				return tls12;
			throw new ServerErrorException("Unknown SSL/TLS version: {0}", id);
		}

		public static List<SslVersion> All
		{
			get { return all; }
		}

		SslVersion(SecureProtocol protocol, string name)
		{
			this.protocol = protocol;
			this.name = name;
		}

		public int ID
		{
			get	{	return (int)protocol;	}
		}

		public string Name
		{
			get { return name; }
		}
	}
}
