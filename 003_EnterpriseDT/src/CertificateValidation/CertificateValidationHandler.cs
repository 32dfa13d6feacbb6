using Chains;
using EnterpriseDT.Mentalis.Security.Certificates;
using Endpoints;
using Errors;
using Sockets;

namespace CertificateValidation
{
	/// <summary>
	/// Decides on the certificate a peer presented, by calling Approve on the verification.
	/// </summary>
	public delegate void CertificateValidationHandler(SecureSocket socket, RemoteEndpoint certificate,
		CertificateChain chain, ValidationError verification, CertificateStatus status);
}
