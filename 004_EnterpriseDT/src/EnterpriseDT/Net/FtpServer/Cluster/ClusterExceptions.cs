/*
 * Defines the exception types for cluster code. ClusterException extends ServerException, and
 * ClusterNodeBuildException and ClusterSyncException extend it, so callers can catch either one
 * operation's failures or any cluster failure. Every constructor only forwards its message format,
 * its arguments and an optional inner exception unchanged to the base.
 */
using System;

using EnterpriseDT.Net.FtpServer.Core;

namespace EnterpriseDT.Net.FtpServer.Cluster
{
	[Serializable]
	public class ClusterException : ServerException
	{
		public ClusterException(string messageFormat, params object[] messageArgs)
			: base(messageFormat, messageArgs) { }

		public ClusterException(Exception innerException,
			string messageFormat, params object[] messageArgs)
			: base(innerException, messageFormat, messageArgs) { }
	}

	[Serializable]
	public class ClusterNodeBuildException : ClusterException
	{
		public ClusterNodeBuildException(string messageFormat, params object[] messageArgs)
			: base(messageFormat, messageArgs) { }

		/// <summary>
		/// The node builder uses this overload to wrap any failed step, keeping the original
		/// exception as the inner one.
		/// </summary>
		public ClusterNodeBuildException(Exception innerException,
			string messageFormat, params object[] messageArgs)
			: base(innerException, messageFormat, messageArgs) { }
	}

	[Serializable]
	public class ClusterSyncException : ClusterException
	{
		public ClusterSyncException(string messageFormat, params object[] messageArgs)
			: base(messageFormat, messageArgs) { }

		public ClusterSyncException(Exception innerException,
			string messageFormat, params object[] messageArgs)
			: base(innerException, messageFormat, messageArgs) { }
	}
}
