/*
 * Exception with a fixed message that TransferCommand.Cancel passes to the abstract
 * Close(Exception) when it aborts a transfer.
 */
using System;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Utility;

namespace EnterpriseDT.Net.FtpServer.Ftp
{
	public class TransferCancelledException : Exception
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public TransferCancelledException() : base("Transfer cancelled")
		{
		}
	}
}
