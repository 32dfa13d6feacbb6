/*
 * Groups a client certificate, its chain and the SSL policy errors into one object; the
 * constructor copies its three arguments into readonly fields, which cannot change afterwards.
 */
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

namespace EnterpriseDT.Net.FtpServer.Http
{
	public class ClientCertificate
	{
		public readonly X509Certificate Certificate;
		public readonly X509Chain Chain;
		public readonly SslPolicyErrors SslPolicyErrors;

		public ClientCertificate (X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			this.Certificate = certificate;
			this.Chain = chain;
			this.SslPolicyErrors = sslPolicyErrors;
		}
	}
}
