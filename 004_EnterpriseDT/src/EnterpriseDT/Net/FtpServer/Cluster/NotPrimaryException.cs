 /*
  * A cluster-synchronization exception that carries a connection-information string, exposed
  * through a settable property and added to serialization data after the base exception's fields.
  */
 using log4net;
 using System;
 using System.Runtime.Serialization;
using EnterpriseDT.Net.FtpServer.Cluster;

 namespace EnterpriseDT.Net.FtpServer.Cluster
 {
     [Serializable]
     public partial class NotPrimaryException : ClusterSyncException
     {
         /// <summary>
         /// Runs the parameterless constructor first, then stores the string.
         /// </summary>
         public NotPrimaryException(string connectionInfo) : this()
         {
             this.connectionInfo = connectionInfo;            
         }        
 
         #region Overrides
 
         public override void GetObjectData(SerializationInfo info, StreamingContext context)
         {
             base.GetObjectData(info, context);
             // Stored under the key ConnectionInfo, so any code that reads this back must use the
             // same key.
             info.AddValue("ConnectionInfo", this.connectionInfo);
             
         }
 
         #endregion Overrides        
         private string connectionInfo;
         /// <summary>        
         /// Gets the ConnectionInfo for the configuration that generated this Exception
         /// </summary>
         public string ConnectionInfo
         {
             get { return connectionInfo; }
             set { connectionInfo = value; }
         }
     }
 }
