using System;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Util.Debug;

namespace PoolLeasing
{
	/// <summary>
	/// The state of a connection when a task was begun (server and local directories, transfer
	/// type), which a copy of the connection takes on before it runs the task.
	/// </summary>
	internal class PooledConnectionLease
	{
		private Logger log = Logger.GetLogger("PooledConnectionLease");
		private ExFTPConnection source;
		private string serverDirectory;
		private string localDirectory;
		private FTPTransferType transferType;

		internal PooledConnectionLease(ExFTPConnection source)
		{
			this.source = source;
			this.serverDirectory = source.IsConnected ? source.ServerDirectory : null;
			this.localDirectory = source.LocalDirectory;
			this.transferType = source.TransferType;
		}

		/// <summary>
		/// Gives the connection the recorded state; the connection the state was taken from is
		/// left as it is.
		/// </summary>
		internal void Apply(ExFTPConnection c)
		{
			if (ReferenceEquals(c, source))
				return;
			ReturnConnection(c);
		}

		/// <summary>Gives the connection the recorded state.</summary>
		internal void ReturnConnection(ExFTPConnection c)
		{
			if (c.LocalDirectory != localDirectory)
				c.LocalDirectory = localDirectory;
			if (c.TransferType != transferType)
				c.TransferType = transferType;
			if (serverDirectory != null && c.IsConnected && c.ServerDirectory != serverDirectory)
			{
				log.Debug("Changing to {0}", serverDirectory);
				c.ChangeWorkingDirectory(serverDirectory);
			}
		}
	}
}
