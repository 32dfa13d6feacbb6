/*
 * Serves the RETR command by streaming a virtual file to the client over the data connection.
 * Execute opens the file's read stream, seeks to any restart offset stored on the session, sets up
 * the data socket and answers 150. The transfer then runs as an asynchronous loop: OnReadCompleted
 * writes each filled buffer to the data stream, and OnWriteCompleted starts the next read while
 * transferring stays set. A zero-byte read ends the loop, closes the file, increments the download
 * counter and sends 226. A failure inside the loop closes everything and answers 426.
 */
using System;
using System.IO;
using System.Net.Sockets;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.Zlib;
using VirtualFiles;
using FtpReplies;
using FtpSessions;
using TransferCommands;

namespace App.Commands.Retrieve
{
	using Ftp = EnterpriseDT.Net.FtpServer.Ftp;
	/// <summary>
	/// Keeps the state of one retrieval in its fields and in the inherited session, buffer,
	/// dataStream and flags, so one instance serves one transfer at a time.
	/// </summary>
	internal class RetrieveCommand : TransferCommand
	{
		private Logger log;

		private static readonly String verb = "RETR";
		internal static String[] Aliases = { verb };

		/// <summary>
		/// The file being sent; its read stream below is set to null once the file has been
		/// notified of the stream's closure.
		/// </summary>
		private VirtualFile mFile;
		private System.IO.Stream mStream;

		// constructors
		// ------------

		/// <summary>
		/// Constructs with the site instance
		/// </summary>
		internal RetrieveCommand(EnterpriseDT.Net.FtpServer.Core.Site aSite) : base(aSite)
		{
			log = Logger.GetLogger("RetrieveCommand");
		}

		protected override FtpReply Execute(FtpSession aSession, String commandString, String params_Renamed)
		{
			lock (aSession)
			{
				// Stored so the asynchronous callbacks, which receive no session argument, can
				// reach the session.
				session = aSession;
				session.SetTransferCommand(this);
				// The offset is read and cleared at once, so a restart offset applies only to this
				// RETR, even when opening the file fails below.
				long restartPos = aSession.GetTransferOffset();
				aSession.SetTransferOffset(0);

				try
				{
					mFile = aSession.GetVirtualFile(params_Renamed);
					if (restartPos > mFile.Length(aSession))
						log.Error("restart position is beyond file length (" +
									restartPos + ">" + mFile.Length(aSession) + ")");

					// open stream
					mStream = mFile.GetReadStream(aSession);
					log.Info("Opened file {0} for reading", new Object[]{mFile.GetFullPath()});

					// seek if restarting
					if (restartPos > 0)
					{
						// A stream that cannot seek cannot honour a restart offset, so the command
						// is refused with a 550 reply instead of sending the file from its start.
						if (!mStream.CanSeek)
						{
							log.Debug("stream doesn't support RESTART " + mFile.GetFullPath());
							return CreateResponse(Ftp.CommandState.AwaitCommand, Ftp.FTPResponseCode.C_550_TLSRequired
								, MessageID.OperationNotPermitted,
								new Object[]{params_Renamed});
						}
						else
						{
							log.Debug("restarting at position " + restartPos);
							// With a restart offset of 1000 on a seekable 5000-byte file, reading
							// begins at byte 1000 and 4000 bytes are sent. An offset of zero skips
							// seeking altogether.
							mStream.Seek(restartPos, SeekOrigin.Begin);
						}
					}
				}
				catch (InvalidVirtualPathException e)
				{
					log.Error("failed to open file: " + e.Message, e);
					return CreateResponse(Ftp.CommandState.AwaitCommand, Ftp.FTPResponseCode.C_501_SyntaxErrorInParameters
						, MessageID.InvalidFileOrFolderName, new Object[0]);
				}
				catch (VirtualFilePermissionException e)
				{
					log.Error("failed to open file: " + e.Message, e);
					return CreateResponse(Ftp.CommandState.AwaitCommand, Ftp.FTPResponseCode.C_550_TLSRequired
						, MessageID.OperationNotPermitted, new Object[]{commandString});
				}
				catch (VirtualNotFoundException e)
				{
					log.Error("failed to open file: " + e.Message, e);
					return CreateResponse(Ftp.CommandState.AwaitCommand, Ftp.FTPResponseCode.C_550_TLSRequired
						, MessageID.FileNotExist, new Object[0]);
				}
				catch (Exception e)
				{
					// This general catch comes after the specific ones, and it also covers
					// failures in Seek and in opening the stream.
					log.Error("failed to open or seek in file: " + e.Message, e);
					return CreateResponse(Ftp.CommandState.AwaitCommand, Ftp.FTPResponseCode.C_450_FileBusy
						, MessageID.FailOpenFile, new Object[0]);
				}

				// A non-null reply means the data socket could not be set up, and that reply is
				// returned in place of the 150.
				FtpReply response = CreateSocket();
				if (response != null)
					return response;

				// transfer starting, reset byte counter
				StartStalledTimeout();

				// The Transferring state marks the data connection as busy with this file. The
				// mode word in the reply is chosen by aSession.IsCommandBusy().
				return CreateResponse(Ftp.CommandState.Transferring, 
					Ftp.FTPResponseCode.C_150_FileStatusOK,
					MessageID.OpeningDataForFile,
					new Object[]{(aSession.IsCommandBusy() ? "BINARY" : "ASCII"), params_Renamed});
			}
		}

		protected override void Close(Exception x)
		{
			// The stream is closed before the file is notified, so the notification sees a closed
			// stream and the final byte count.
			Close();
			NotifyOfClose(x);
		}

		internal override void Close()
		{
			// The closed flag makes repeated calls return early, because normal completion and
			// both failure paths call Close.
			if (closed)
			{
				log.Debug("Close() called (already closed)");
				return;
			}
			
			log.Debug("Calling Close()");

			// close the streams
			try
			{
				// A failure while closing the file stream is only logged, so base.Close and the
				// closed flag still run.
				if (mStream != null)
					mStream.Close();
			}
			catch (Exception e)
			{
				log.Warn("failed to close stream: " + e.Message);
			}

			base.Close();

			closed = true;
		}		
			
		private void NotifyOfClose(Exception 	aXcption)
		{
			// give the notifier and all other interested parties a chance to operate
			try
			{
				// This is skipped once mStream is null, so the file is notified at most once.
				// bytesTransferred gives the amount sent, and aXcption is null on success.
				if (mStream != null) mFile.NotifyReadStreamClosed(session, mStream, this.bytesTransferred, aXcption);
			}
			catch (Exception e)
			{
				log.Error("Error notifying of stream closure: " + e.Message, e);
			}
		
			mStream = null;
		}

		// TransferCommand implementation
		// ------------------------------
										
		internal override void StartTransfer(Socket aSocket)
		{
			try
			{
				// The data stream is prepared for the connection's data protection level before
				// the first read starts the loop.
				InitDataStream(aSocket, session.FTPConnection.GetDataProtectionLevel());
			
				// start rec loop
				CancelStalledTimeout();
				
				mStream.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(OnReadCompleted), null);
			}
			catch (Exception e)
			{
				log.Error("" + e.Message, e);
				Close(e);
				
				// notify client
				FtpReply response = CreateResponse(Ftp.CommandState.AwaitCommand, Ftp.FTPResponseCode.C_425_CantOpenDataConnection
					, MessageID.CantOpenData, new Object[0]);
				
				session.FTPConnection.SendResponse(response);
			}
		}
		
		/// <summary>
		/// called when connection has been established at server to transfer file to client
		/// </summary>
		/// <param name="aSocket">
		/// </param>
		protected override void BeginTransfer(Socket aSocket)
		{
			try
			{
				// Unlike StartTransfer, this path does not close the command. It sends 425 and
				// rethrows so the caller handles the failure.
				InitDataStream(aSocket, session.FTPConnection.GetDataProtectionLevel());
			
				// start rec loop
				CancelStalledTimeout();
				
				mStream.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(OnReadCompleted), null);
			}
			catch (Exception)
			{
				// notify client
				FtpReply response = CreateResponse(Ftp.CommandState.AwaitCommand, Ftp.FTPResponseCode.C_425_CantOpenDataConnection
					, MessageID.CantOpenData, new Object[0]);
				
				session.FTPConnection.SendResponse(response);
				throw;
			}
		}

		internal override 
			System.IO.Stream CreateCompressedStream(System.IO.Stream 
			aNextStream)
		{
			return new ZOutputStream(dataStream, session.GetBufferSize());
		}
		
		internal void OnWriteCompleted(IAsyncResult ar)
		{
			try
			{
				Logger.SetTag(session.LogTag);

				// we are reading from 1 stream and writing to another, 
				// both in a state of unrest. This little lock prevents
				// the close cleaning up when THIS data's waiting to be
				// sent. Nice kludge.
				CancelStalledTimeout();

				// The byte count arrives as the async state that OnReadCompleted passed to
				// BeginWrite.
				int bufBytes = (int)ar.AsyncState;

				// A missing data stream is treated as a write failure and takes the 426 path.
				if (dataStream == null)
					throw new IOException("Stream closed - EndWrite failed");

				dataStream.EndWrite(ar);

				// Bytes are counted only after EndWrite has confirmed the write. If transferring
				// has been cleared, no further read starts and the loop ends without a 226 reply.
				RecordBytesDownloaded(bufBytes);

				// receive more bytes, if not told to stop
				if (transferring)
					mStream.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(OnReadCompleted), null);
				else
					log.Warn("Instructed to stop transferring");
			}
			catch (Exception e)
			{
				// Errors raised while reporting the failure are logged and swallowed, so the
				// callback always returns normally.
				try
				{
					log.Error("write failure: " + e.Message, e);
					Close(e);
				
					// notify client
					FtpReply response = CreateResponse(Ftp.CommandState.AwaitCommand, Ftp.FTPResponseCode.C_426_ConnectionClosedTransferAborted
						, MessageID.TransferAborted, new Object[0]);
				
					session.FTPConnection.SendResponse(response);
				}
				catch (Exception exception)
				{
					log.Warn("Failed to handle error", exception);
				}
			}

			// Reached on every path, because neither catch block rethrows.
			Logger.ClearTag();
		}
	
		internal void OnReadCompleted(IAsyncResult ar)
		{
			try
			{
				Logger.SetTag(session.LogTag);

				// check got bytes
				int bufBytes = mStream.EndRead(ar);

				// send bytes off if there are some
				if (bufBytes > 0)
				{
					// start writing
					StartStalledTimeout();

					// The stalled timeout runs while this write is pending and is cancelled in
					// OnWriteCompleted. The shared buffer is safe to reuse because the next read
					// starts only after this write completes.
					dataStream.BeginWrite(buffer, 0, bufBytes, new AsyncCallback(OnWriteCompleted), bufBytes);
				}
				else
				{
					// update stats
					site.GetMonitor().Increment(MonitorCounter.FilesDownloaded, MonitorProtocol.FTP);
			
					// finished - close connection wait a bit for response to be sent then close
					Close(null);

					log.Info("Closed file {0} after reading {1} bytes", new Object[]{mFile.GetFullPath(), bytesTransferred});

					// if we get back to the main input loop the response will have arrived
					if (!responseSent.WaitOne(site.Configuration.TimeoutStalled, false))
						log.Warn("Timed out waiting for response to be sent");

					FtpReply response = CreateResponse(Ftp.CommandState.AwaitCommand, Ftp.FTPResponseCode.C_226_ClosingDataConnection
						, MessageID.TransferComplete, new Object[]{mFile.GetFullPath()});
				
					session.FTPConnection.SendResponse(response);
				}
			}
			catch (Exception e)
			{
				try
				{
					log.Error("transfer failure: " + e.Message, e);
					Close(e);
				
					// notify client
					FtpReply response = CreateResponse(Ftp.CommandState.AwaitCommand, Ftp.FTPResponseCode.C_426_ConnectionClosedTransferAborted
						, MessageID.TransferAborted, new Object[0]);
				
					session.FTPConnection.SendResponse(response);
				}
				catch (Exception exception)
				{
					log.Warn("Failed to handle error", exception);
				}
			}

			Logger.ClearTag();
		}
	}

	
}
