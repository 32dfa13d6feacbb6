/*
 * Holds the state of one open SFTP file handle: its virtual file, its stream, whether it was
 * opened for reading, the stream offset it is believed to be at, the largest size written so far,
 * the bytes moved and whether quota applies. The message queue processor reads and updates
 * position, size and byte count as it serves requests on the handle. Close closes the stream and
 * logs the transfer, then tells the virtual file that a read or write stream closed, passing along
 * any error from closing, and finally drops the stream reference.
 */
using System;
using VirtualFiles;
using SftpServer;
using EnterpriseDT.Util.Debug;
using System.IO;
using SftpWriteRequests;
using EnterpriseDT.Net.FtpServer.Core;
namespace SftpFileHandles
{
	internal class OpenFileHandle
	{
		/// <summary>
		/// Shared by all handles; created once by the static constructor.
		/// </summary>
		private static Logger log;

		private VirtualFile path;

		private Stream stream;

		/// <summary>
		/// True for a handle opened for reading; Close uses it to choose between the read-closed
		/// and write-closed notification, and the close path uses it to pick which file counter to
		/// increment.
		/// </summary>
		private bool read;

		/// <summary>
		/// Offset the stream is assumed to be at; reads and writes compare the request offset with
		/// it and seek only when they differ, so sequential requests avoid a seek each time.
		/// </summary>
		private long position;

		private bool isPending;

		/// <summary>
		/// End offset of the furthest data written so far; writes compare against it to decide
		/// whether to reserve quota and extend it.
		/// </summary>
		private long size;

		private long length;

		private bool hasQuota;

		private long bytesTransferred;

		private string handleId;

		private SftpSubsystemServer server;

		private bool isNotified;

		private bool closed;

		/// <summary>
		/// Set only when closing the stream throws; it is passed to the close notification and
		/// checked afterwards to decide whether the client gets a close error.
		/// </summary>
		private Exception exception;

		internal Exception Exception
		{
			get
			{
				return this.exception;
			}
		}

		internal VirtualFile Path
		{
			get
			{
				return this.path;
			}
		}

		internal Stream GetStream()
		{
			return this.stream;
		}

		internal void SetStream(Stream a)
		{
			this.stream = a;
		}

		internal bool Read
		{
			get
			{
				return this.read;
			}
			set
			{
				this.read = value;
			}
		}

		internal long GetPosition()
		{
			return this.position;
		}

		internal void SetPosition(long a)
		{
			this.position = a;
		}

		internal long GetBytesTransferred()
		{
			return this.bytesTransferred;
		}

		internal void SetBytesTransferred(long a)
		{
			this.bytesTransferred = a;
		}

		internal long Size
		{
			get
			{
				return this.size;
			}
			set
			{
				this.size = value;
			}
		}

		internal long Length
		{
			get
			{
				return this.length;
			}
		}

		internal bool GetHasQuota()
		{
			return this.hasQuota;
		}

		internal void SetHasQuota(bool a)
		{
			this.hasQuota = a;
		}

		internal string GetHandleId()
		{
			return this.handleId;
		}

		static OpenFileHandle()
		{
			OpenFileHandle.log = Logger.GetLogger("FileDetails");
		}

		internal OpenFileHandle(SftpSubsystemServer a, string b, VirtualFile c, long d)
		{
			this.length = -1L;
			this.server = a;
			this.handleId = b;
			this.path = c;
			this.length = d;
		}

		/// <summary>
		/// The two try blocks are independent, so a failed stream close is still reported to the
		/// virtual file, with the failure handed over as the exception argument.
		/// </summary>
		internal void Close()
		{
			this.closed = true;
			try
			{
				if (this.stream != null)
				{
					this.stream.Close();
					OpenFileHandle.log.Info("Closed file {0} after {1} {2} bytes", new object[]
					{
						this.path.GetFullPath(),
						(!this.Read) ? "writing" : "reading",
						this.bytesTransferred
					});
				}
			}
			catch (Exception ex)
			{
				this.exception = ex;
				OpenFileHandle.log.Warn("Error closing stream: " + ex.Message);
			}
			try
			{
				if (this.stream != null)
				{
					OpenFileHandle.log.Log(Level.DEBUG, "Notifying stream closed " + this.handleId, new object[0]);
					if (this.read)
					{
						this.path.NotifyReadStreamClosed(this.server.Session, this.stream, this.bytesTransferred, this.exception);
					}
					else
					{
						this.path.NotifyWriteStreamClosed(this.server.Session, this.stream, this.bytesTransferred, this.exception);
					}
					OpenFileHandle.log.Log(Level.DEBUG, "Notified stream closed " + this.handleId, new object[0]);
				}
			}
			catch (Exception ex)
			{
				OpenFileHandle.log.Warn("Error notifying of stream closure: " + ex.Message);
			}
			// With the stream cleared, a second Close skips both blocks and only sets the closed
			// flag again.
			this.stream = null;
		}
	}
}
