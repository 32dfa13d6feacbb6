using System;
namespace Licensing.Errors {
    /// <summary>
    /// Exception that may carry the data that caused it.
    /// </summary>
    internal class PayloadException : Exception {
        /// <summary>
        /// Data pertaining to the error
        /// </summary>
        private byte[] data;
        /// <summary>
        /// Construct exception with explicit message
        /// </summary>
        /// <param name="msg">explicit message</param>
        /// <param name="data">data pertaining to the error</param>
        public PayloadException(string msg, byte[] data) : base(msg) {
            // Stores the caller's array reference rather than a copy, so later changes to that
            // array show through.
            this.data = data;
        }
        /// <summary>
        /// Construct exception without data
        /// </summary>
        /// <param name="msg">explicit message</param>
        public PayloadException(string msg) : base(msg) {
        }
    }
}
