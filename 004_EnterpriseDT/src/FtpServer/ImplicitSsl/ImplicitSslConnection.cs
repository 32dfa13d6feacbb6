using System;
using System.Net.Sockets;
using EnterpriseDT.Mentalis.Security.Ssl;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Util.Debug;
using FtpServer.Connections;
using Sockets;

namespace FtpServer.ImplicitSsl
{
	/// <summary>
	/// Implements the FTPS protocol (FTP over SSL) in implicit mode
	/// </summary>
	internal class ImplicitSslConnection: FtpConnection
	{
		/// <summary>
		/// Creates a TCP client that immediately initiates
		/// SSL towards the client.
		/// </summary>
		internal ImplicitSslConnection(Site site, ConnectionContext server, Socket socket, bool notifyNewConnection, ILogTag logTag) 
			: base(site, server, notifyNewConnection, logTag)
		{
			// need to do this here, not in base class or unexpected
			// behaviour will result
			SslContext s = new SslContext(site.GetServerFactory(), site.FTPConfiguration.GetFtpsCertificate(), ConnectionEnd.Server);
			// The context is built the same way as the secured context in FtpConnection.OnSend,
			// but here no certificate is selected by local address.
			s.SetCipherSuites(site.FTPConfiguration.SSLCipherSuites);
			s.SetCertificates(site.GetCertificates());
			s.SetAsServer(true);
			if (site.FTPConfiguration.FTPSVerifyClient) 
			{
				// require client certificate authentication
				s.SetFlags(s.GetFlags() | SecurityFlags.MutualAuthentication);
				s.SetCredentialVerification(CredentialVerification.AutoWithoutCName);
			}
			// The socket is attached with TLS already configured, so encryption applies from the
			// first byte and the greeting is sent encrypted.
			AttachSocket(new SecureSocket(socket, s, LogTag));


			// kick off OCSP on background thread to pre-warm cache
			if (site.FTPConfiguration.GetFtpsCertificate().GetNextOcspCheck() < DateTime.Now)
				site.Server.TriggerManager.PerformOCSPCheck(site.Name);

			// data connection is protected by default
			DataProtectionLevel = ProtectionLevel.Private;
		}

		/// <summary>
		/// Indicates whether the connection uses implicit SSL
		/// </summary>
		/// <returns>always true</returns>
		internal override bool IsImplicitSsl() 
		{
			// Implicit connections start protected, so the data channel defaults to Private as set
			// in the constructor.
			return true;
		}
	}
}
