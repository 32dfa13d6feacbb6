using System.Security.Cryptography.X509Certificates;
using Endpoints;

namespace Chains
{
	/// <summary>
	/// The certificates from a peer's certificate up to its root, in that order.
	/// </summary>
	public class CertificateChain
	{
		private RemoteEndpoint[] certificates;

		/// <summary>
		/// Takes the chain the platform built; without one, the chain is the certificate alone.
		/// </summary>
		public CertificateChain(X509Chain chain, RemoteEndpoint certificate)
		{
			if (chain == null || chain.ChainElements.Count == 0)
			{
				certificates = certificate == null ? new RemoteEndpoint[0] : new RemoteEndpoint[] { certificate };
				return;
			}
			certificates = new RemoteEndpoint[chain.ChainElements.Count];
			for (int i = 0; i < certificates.Length; i++)
				certificates[i] = new RemoteEndpoint(new X509Certificate2(chain.ChainElements[i].Certificate));
		}

		public RemoteEndpoint[] Certificates
		{
			get { return certificates; }
		}
	}
}
