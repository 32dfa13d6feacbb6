namespace EnterpriseDT.Net.Ftp
{
    /// <summary>
    /// Event data for events raised when a server validation must be made.
    /// </summary>
    public class ServerValidationEventArgs : FTPEventArgs
    {
        /// <summary>
        /// Defaults to false until a handler sets it.
        /// </summary>
        private bool m_isValid;
        /// <summary>
        /// Filled for SSH connections; the certificate chain fields are used for SSL connections.
        /// </summary>
        private EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey m_sshPublicKey;
        /// <summary>
        /// Element 0 is read as the server's own certificate, so the server certificate must come
        /// first in the chain.
        /// </summary>
        private Ssl.SSLFTPCertificate[] m_sslCertificateChain;
        private Ssl.SSLFTPValidationStatus m_sslValidationStatus;
      
        /// <summary>
        /// Gets/Sets whether the server's key/certificate is valid (if there is one).
        /// </summary>
        public bool IsValid { get { return m_isValid; } set { m_isValid = value; }}

        /// <summary>
        /// Gets the server's public key (SSH connections only)
        /// </summary>
        public EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey SSHPublicKey { get { return m_sshPublicKey; } set { m_sshPublicKey = value; }}

        /// <summary>
        /// Gets the server's certificate
        /// </summary>
        /// <remarks>
        /// This is the first certificate in the chain, or null if there is no chain.
        /// </remarks>
        public Ssl.SSLFTPCertificate SSLServerCertificate { get { if (m_sslCertificateChain == null) return null; else return m_sslCertificateChain[0]; }}
 
        /// <summary>
        /// Gets the certificate chain of the server.
        /// </summary>
        public Ssl.SSLFTPCertificate[] SSLServerCertificateChain { get { return m_sslCertificateChain; } set { m_sslCertificateChain = value; } }
        
        /// <summary>
        /// Gets the certificate chain validation status of the server.
        /// </summary>
        public Ssl.SSLFTPValidationStatus SSLValidationStatus { get { return m_sslValidationStatus; } set { m_sslValidationStatus = value; } }

    }
}
