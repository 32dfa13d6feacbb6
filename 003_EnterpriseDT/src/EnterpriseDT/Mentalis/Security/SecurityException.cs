using System;

namespace EnterpriseDT.Mentalis.Security
{
    /// <summary>
    /// Serializable like the other exceptions here. Its name matches
    /// System.Security.SecurityException, so the namespace decides which one applies.
    /// </summary>
    [Serializable]
    public class SecurityException : Exception
    {
        #region Constructors
        public SecurityException() { }

        public SecurityException(string message) : base(message) { }

        public SecurityException(string message, Exception inner) : base(message, inner) { }

        protected SecurityException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        #endregion
    }
}
