using System;

namespace EnterpriseDT.Net.FtpServer.Config
{
    /// <summary>
    /// Saving the administered configuration failed; when IsFatal the local copy no longer matches
    /// the server's and further saves are refused.
    /// </summary>
    public class ConfigSaveException : ConfigException
    {
        private bool isFatal;

        public ConfigSaveException(bool isFatal, Exception innerException, string messageFormat, params object[] messageArgs)
            : base(innerException, messageFormat, messageArgs)
        {
            this.isFatal = isFatal;
        }

        public bool IsFatal
        {
            get { return isFatal; }
        }
    }

    /// <summary>
    /// A save of the administered configuration failed after it reached the server.
    /// </summary>
    public class ConfigSaveErrorEventArgs : EventArgs
    {
        private Exception exception;
        private bool isFatal;

        public ConfigSaveErrorEventArgs(Exception exception, bool isFatal)
        {
            this.exception = exception;
            this.isFatal = isFatal;
        }

        public Exception Exception
        {
            get { return exception; }
        }

        public bool IsFatal
        {
            get { return isFatal; }
        }
    }

    public delegate void ConfigSaveErrorEventHandler(object sender, ConfigSaveErrorEventArgs e);

    /// <summary>
    /// Called when a check for configuration changes is done: whether changes were merged, and
    /// the error if it failed.
    /// </summary>
    public delegate void UpdateCompleteCallback(bool merged, Exception error);
}
