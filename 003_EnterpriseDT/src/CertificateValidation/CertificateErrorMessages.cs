/*
 * Turns a certificate validation ResultCode into a fixed English sentence for display. It is a
 * single static switch with no state: each listed code returns its own constant string, and
 * anything else falls through to a generic fallback.
 */
using ErrorCodes;

namespace CertificateValidation
{
    internal class CertificateErrorMessages
    {
        /// <summary>
        /// Never returns null, since every path returns a string literal. A value not named in the
        /// switch, such as an integer cast to ResultCode, leaves the switch and gets "Unknown
        /// error."
        /// </summary>
        internal static string GetErrorMessage(ResultCode code)
        {
            switch (code)
            {
                case ResultCode.Success:
                    return "The certificate is valid.";

                case ResultCode.ErrorExpired:
                    return "A required certificate is not within its validity period.";

                case ResultCode.ErrorChaining:
                    return "A chain of certificates was not correctly created.";

                case ResultCode.ErrorNotFound:
                    return "The validity periods of the certification chain do not nest correctly.";

                case ResultCode.ErrorBusy:
                    return "A certificate is being used for a non permitted purpose.";

                case ResultCode.ErrorAborted:
                    return "A certificate that can only be used as an end-entity is being used as a CA or visa versa.";

                case ResultCode.ErrorDisconnected:
                    return "A certification chain processed correctly but terminated in a root certificate not trusted by the trust provider.";

                case ResultCode.ErrorUntrustedTestRoot:
                    return "The root certificate is a testing certificate and policy settings disallow test certificates.";

                case ResultCode.ErrorWrongUsage:
                    return "The certificate is not valid for the requested usage.";

                case ResultCode.ErrorIO:
                    return "The signature of the certificate cannot be verified.";

                case ResultCode.ErrorNotSupported:
                    return "The certificate's Common Name (CN) does not match the passed value.";

                case ResultCode.ErrorInvalidState:
                    return "The revocation process could not continue. The certificates could not be checked.";

                case ResultCode.ErrorRevoked:
                    return "A certificate in the chain has been explicitly revoked by its issuer.";

                case ResultCode.ErrorCertificate:
                    return "The certificate or signature has been revoked.";

                case ResultCode.ErrorProtocol:
                    return "Since the revocation server was offline, the called function was not able to complete the revocation check.";

                case ResultCode.ErrorAccessDenied:
                    return "The certificate's basic constraints are invalid or missing.";

                // ResultCode.Unknown has its own wording, which differs from the fallback text
                // after the switch, so the two cases produce different messages.
                case ResultCode.Unknown:
                    return "The certificate is invalid.";
            }
            return "Unknown error.";
        }
    }
}
