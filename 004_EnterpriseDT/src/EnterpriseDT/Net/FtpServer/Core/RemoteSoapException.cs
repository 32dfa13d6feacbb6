#region Using directives

using System;
using System.Runtime.Serialization.Formatters;

#endregion

namespace EnterpriseDT.Net.FtpServer.Core {
    /// <summary>
    /// Overridden exception class for SOAP - incapsulates a serialized exception
    /// sent from server.
    /// </summary>
    public class RemoteSoapException:RemoteException {
        #region Initialization
        public RemoteSoapException(SoapFault fault) {
            // Detail must hold a ServerFault; any other type throws InvalidCastException.
            this.fault=(ServerFault)fault.Detail;
        }
        #endregion

        #region Properties
        public override string Message {
            get {
                // No response lines are stored, so the message comes from the server.
                return fault.ExceptionMessage;
            }
        }
        public override string StackTrace {
            get {
                // Server part first, then this exception's own trace, which stays empty until it
                // is thrown.
                return fault.StackTrace+"\n"+"   (trace below is server-side)\n"+base.StackTrace;
            }
        }
        /// <summary>
        /// Type name of the exception thrown on the server
        /// </summary>
        public string ExceptionTypeName {
            get {
                return fault.ExceptionType;
            }
        }
        #endregion

        #region Attributes
        private ServerFault fault;
        #endregion
    }
}
