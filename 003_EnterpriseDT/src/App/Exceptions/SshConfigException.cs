namespace App.Exceptions
{
    using System;

    /// <summary>
    /// Exception raised for SSH configuration problems, optionally carrying the offending data.
    /// </summary>
    internal class SshConfigException : Exception
    {
        /// <summary>
        /// Null when built with the message-only constructor.
        /// </summary>
        private byte[] data;

        public SshConfigException(string msg, byte[] data) : base(msg)
        {
            this.data = data;
        }

        public SshConfigException(string msg) : base(msg)
        {
        }
    }
}
