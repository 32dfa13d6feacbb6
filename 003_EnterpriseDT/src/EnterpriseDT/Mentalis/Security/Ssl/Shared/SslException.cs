using System;
using System.Runtime.Serialization;
using States;
using Chains;

namespace EnterpriseDT.Mentalis.Security.Ssl.Shared
{
    #region SslException
    [Serializable]
    public class SslException : Exception
    {
        protected SslException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// No inner exception.
        /// </summary>
        internal SslException(ConnectionState description, string message) : this(null, description, message) { }

        internal SslException(Exception e, ConnectionState description, string message) : base(message, e)
        {
            m_AlertDescription = description;
        }

        private ConnectionState m_AlertDescription;
        /// <summary>
        /// Returns the enum member's name, not its numeric value.
        /// </summary>
        public string AlertDescription { get { return m_AlertDescription.ToString(); } }
    }
    #endregion

    #region SslHandshakeException
    [Serializable]
    internal class SslHandshakeException : SslException
    {
        private CertificateChain chain;

        /// <summary>
        /// Carries the certificate chain being examined during the handshake. It may be null.
        /// </summary>
        internal SslHandshakeException(ConnectionState description, string message, CertificateChain chain) : base(null, description, message)
        {
            this.chain = chain;
        }

        internal CertificateChain CertificateChain { get { return chain; } }
    }
    #endregion
}
