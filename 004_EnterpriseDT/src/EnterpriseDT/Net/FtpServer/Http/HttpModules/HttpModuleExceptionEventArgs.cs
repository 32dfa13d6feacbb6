/*
 * Carries an exception to event handlers as event data, holding it read-only from construction
 * onward.
 */
#region Using directives

using System;
using System.Runtime.CompilerServices;

#endregion

namespace EnterpriseDT.Net.FtpServer.Http.HttpModules
{
    /// <summary>
    /// Summary description for HttpModuleExceptionEventArgs.
    /// </summary>
    public class HttpModuleExceptionEventArgs : System.EventArgs
    {
        #region ReadOnly Properties

        // Exception of interest
        private readonly Exception exception_;

        // initializes the instance
        public HttpModuleExceptionEventArgs(Exception e)
        {
            // No null check is made, so a null exception is stored and later returned as is.
            exception_ = e;
        }

        public Exception Exception
        {
            get
            {
                return exception_;
            }
        }

        #endregion
    }
}
