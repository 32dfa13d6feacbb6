#region Using directives

using System;
using System.Text;

#endregion

namespace EnterpriseDT.Net.FtpServer.Core {
    /// <summary>
    /// This incapsulates an exception found on a remote machine. This is the client-side
    /// version that is thrown where a client receives a negative response from a remote machine.
    /// </summary>
    public class RemoteException:Exception {
        #region Initialization
        public RemoteException() {}
        public RemoteException(string[] lines) {
            this.lines=lines;
        }
        #endregion

        #region Properties
        public override string Message {
            get {
                // With no lines given, the standard exception message is used.
                if (lines==null) {
                    return base.Message;
                } else {
                    StringBuilder b=new StringBuilder();
                    foreach (string l in lines) {
                        // Each line ends with a line break, the last too; an empty array gives an
                        // empty message.
                        b.AppendLine(l);
                    }
                    return b.ToString();
                }
               
            }
        }
        #endregion

        #region Attributes
        private string[] lines;

        #endregion
    }
}
