using System;

namespace EnterpriseDT.Mentalis.Security.Certificates
{
    /// <summary>
    /// Serializable with the protected serialization constructor, so it can cross remoting and
    /// AppDomain boundaries.
    /// </summary>
    [Serializable]
    public class CertificateException : Exception
    {
        #region Constructors
        public CertificateException() { }

        public CertificateException(string message) : base(message) { }

        public CertificateException(string message, Exception inner) : base(message, inner) { }

        protected CertificateException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        #endregion
    }
}
