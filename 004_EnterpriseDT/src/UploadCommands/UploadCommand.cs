using System;
using System.Net.Sockets;
using System.IO;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Util.Debug;
using TransferCommands;
using FtpSessions;
using FtpReplies;
using VirtualFiles;

namespace UploadCommands
{
	/// <summary>
	/// Handler for the STOR, STOU and APPE commands.
	/// </summary>
	internal class UploadCommand : TransferCommand
	{
		private Logger log = Logger.GetLogger("StoreCommand");

		static internal readonly string StorVerb = "STOR";
		static internal readonly string StouVerb = "STOU";

		/// <summary>
		/// Appending to a file in a random-access file system is not
		/// well-defined, so the behaviour here is left to the implementation below
		///  the FTP server core. It is assumed that anyone finding it useful to
		///  use APPE has such a file system underlying the server. If it is used
		///  with a FS that has a fixed append point regardless of restart markers,
		///  this then leaves the user to be confused by behaviour that, to indeed
		///  it is not well-defined, formally would be acceptable.
		/// </summary>
		static internal readonly string AppeVerb = "APPE";

		private bool appending = false;
		private bool monitorProgress;
		static private readonly string workingFilenamePrefix = "FILE: ";

		private VirtualFile file;
		private DateTime epoch = new DateTime(2008, 1, 1);
		private Stream outStream;
		
		static internal readonly string[] UploadVerbs = new string[]{StorVerb,StouVerb,AppeVerb};

		/// <summary>
		/// Create a command handler for the upload commands using
		/// the specified site context.
		/// </summary>
		/// <param name="site"></param>
		internal UploadCommand(Site site) : base(site)
		{
		}

		/// <summary>
		/// Handles the main upload set-up:
		/// <ul>
		/// <li>Sets connection to transferring state.
		/// <li>Opens the output stream as necessary.
		/// <li>Indicates to the user that we're ready to proceed.
		/// <ul>
		/// </summary>
		protected override FtpReply Execute(
			FtpSession context,
			string command,
			string parameter)
		{
			lock(context)
			{
				bool unique = command.ToUpper() == StouVerb;

				this.session = context;
				this.session.SetTransferCommand(this);

				// get current file offset position
				long offset = context.GetTransferOffset();

				// reset restart marker to 0
				context.SetTransferOffset(0);

				// we should now open the stream
				string filename = null;

				try
				{	
					if(unique)
					{
						// if requesting a unique name, generate one
						filename = GenerateUniqueName();
					}
					else
					{
						filename = parameter; 
					}

					// Resolving the file can throw VirtualNotFoundException,
					// InvalidVirtualPathException or VirtualFilePermissionException; each is
					// turned into its own reply below.
					file = context.GetVirtualFile(filename);

					appending = command.ToUpper() == AppeVerb;
					VirtualFileMode mode = VirtualFileMode.Create;

					// APPE ignores any restart marker: the offset is zeroed so the restart checks
					// and the seek below are skipped, and writing starts wherever the file
					// system's append point is.
					if(appending)
					{
						// for APPE - position should go to end
						// file regardless of offset position
						offset = 0;
						mode = VirtualFileMode.Append;
					}

					// if restarting, the server must append to (rather than truncate) the file
					// and position its "file pointer" accordingly
					if(offset > 0)
					{
						// if file doesn't exist, its an error
						if(!file.Exists(context))
						{
							log.Error("cannot restart on non-existent file (" + file.GetFullPath() + ")");
							return CreateResponse(
								CommandState.AwaitCommand,
								FTPResponseCode.C_501_SyntaxErrorInParameters,
								MessageID.RestartMarkerInvalid);
						}

						// if we are trying to restart at a position that is further than
						// the file size, send error response
						if(offset > file.Length(context))
						{
							log.Error("restart position is beyond file length (" + offset + ">" + file.Length(context) + ")");
							return CreateResponse(
								CommandState.AwaitCommand,
								FTPResponseCode.C_501_SyntaxErrorInParameters,
								MessageID.RestartMarkerInvalid);
						}

						// finally set the mode to "open" (file is created if it doesn't exist)
						mode = VirtualFileMode.OpenOrCreate;
					}

					// The && short-circuits, so AddMonitoredFile is only called when AddMonitor
					// succeeds; monitorProgress is true only when both succeed.
					monitorProgress = context.HasQuota() && context.IsDataFolder(file);

					// Read before Open, because Create mode may truncate the file and its length
					// would then be lost. For example, an existing 1000-byte file gives autoOffset
					// 1000.
					long autoOffset = monitorProgress && file.Exists(context) ? file.Length(context) : 0;

					{
						// create output stream
						outStream = file.GetWriteStream(context, mode);
						log.Info("Opened file {0} for writing", file.GetFullPath());
					}
				
					// Moves the shared pointer back by the existing length. A restart then adds
					// the offset again, so a 1000-byte file restarted at 400 moves it by -1000 and
					// then +400.
					if (monitorProgress)
					{
						// if this is shared file, notify of increased pointer
						context.MoveTransferPointer(-autoOffset);
					}

					// Offset is only positive here for a STOR or STOU restart that passed the
					// existence and length checks above, and the file was opened with
					// OpenOrCreate.
					if (offset > 0)
					{
						// Reported as a failure, not as a fall-back to writing from zero.
						if(!outStream.CanSeek)
						{
							log.Debug("stream doesn't support RESTART " + file.GetFullPath());

							// the file keeps its length, so the quota counts it again
							if (monitorProgress)
							{
								context.ChangeQuota(autoOffset);
							}
							return CreateResponse(
								CommandState.AwaitCommand,
								FTPResponseCode.C_550_TLSRequired,
								MessageID.CannotRestartStream,
								parameter);
						}
						else
						{
							log.Debug("restarting at position " + offset);

							if (monitorProgress)
							{
								// if this is shared file, notify of increased pointer
								context.MoveTransferPointer(offset);
							}

							// reposition stream
							outStream.Seek(offset, SeekOrigin.Begin);
						}
					}
				}
				catch(VirtualNotFoundException ex)
				{
					// Every failure path closes the output stream, notifies the file of the
					// failure and returns the session to awaiting a command before replying.
					Close(ex);
					context.SetState(CommandState.AwaitCommand);

					log.Error(ex.Message);
					return CreateResponse(
						CommandState.AwaitCommand,
						FTPResponseCode.C_550_TLSRequired,
						MessageID.FileNotExist,
						parameter);
				}
				catch(VirtualFilePermissionException ex)
				{
					Close(ex);
					context.SetState(CommandState.AwaitCommand);

					log.Error(ex.Message);
					return CreateResponse(
						CommandState.AwaitCommand,
						FTPResponseCode.C_550_TLSRequired,
						MessageID.OperationNotPermitted,
						command);
				}
				catch (InvalidVirtualPathException ex)
				{
					Close(ex);
					context.SetState(CommandState.AwaitCommand);

					log.Error(ex.Message);
					return CreateResponse(
						CommandState.AwaitCommand,
						FTPResponseCode.C_501_SyntaxErrorInParameters,
						MessageID.InvalidFileOrFolderName);
				}
				catch(QuotaException ex)
				{
					Close(ex);
					context.SetState(CommandState.AwaitCommand);

					log.Error(ex.Message);
					return CreateResponse(
						CommandState.AwaitCommand,
						FTPResponseCode.C_552_ExceededStorageAllocation,
						MessageID.QuotaReached,
						context.QuotaStorage);
				}
				catch(Exception ex)
				{
					Close(ex);
					context.SetState(CommandState.AwaitCommand);

					log.Error(ex);
					return CreateResponse(
						CommandState.AwaitCommand,
						FTPResponseCode.C_450_FileBusy,
						MessageID.FailOpenFile);
				}

				// return state
				FtpReply response = CreateSocket();
				if (response != null)
				{
					return response;
				}
				else
				{
					// type of data
					string mode = context.IsCommandBusy() ? "BINARY" : "ASCII";

					string requested = parameter;
					// For STOU the client learns the generated name only from this reply, so it
					// carries the name with its prefix.
					if (unique) 
						requested = workingFilenamePrefix + filename;

					StartStalledTimeout();

					// report to client
					return CreateResponse(
						CommandState.Transferring,
						FTPResponseCode.C_150_FileStatusOK,
						MessageID.OpeningDataForFile,
						mode,
						requested);
				}
			}
		}

		/// <summary>
		/// The name is the number of milliseconds since the epoch field, for example "file"
		/// followed by those digits. Two STOU commands in the same millisecond get the same name.
		/// </summary>
		private string GenerateUniqueName()
		{
			long ms = DateTime.Now.Ticks - epoch.Ticks;
			TimeSpan ts = new TimeSpan(ms);
			string filename = "file" + (long)ts.TotalMilliseconds;
			log.Debug("Generated filename '" + filename + "'");

			return filename;
		}

		/// <summary>
		/// Closes first, so CloseNotify sees the stream after its final close together with the
		/// count of bytes transferred. NotifyClosure then clears outStream.
		/// </summary>
		protected override void Close(Exception e)
		{
			Close();
			NotifyClosure(e);
		}

		internal override void Close()
		{
			// The closed flag makes repeated calls from the callbacks and error paths harmless.
			if(closed)
			{
				log.Debug("Close() called (already closed)");
				return;
			}

			log.Debug("Calling Close()");

			// A failure to close the stream is only logged, so base.Close still runs and the flag
			// is still set.
			try
			{
				if(outStream != null)
				{
					outStream.Close();
					log.Debug("Closed file stream");
				}
			}
			catch (Exception ex)
			{
				log.Warn("failed to close stream: " + ex.Message);
			}

			base.Close();
			closed = true;
		}

		private void NotifyClosure(Exception e)
		{
			try
			{
				// No notification is sent when the file was never opened, or when the stream was
				// already handed back by an earlier call.
				if(outStream != null)
				{
					file.NotifyWriteStreamClosed(session, outStream, bytesTransferred, e);
				}
			}
			catch (Exception ex)
			{
				log.Error("Error notifying of stream closure: " + ex.Message, ex);
			}
			outStream = null;
		}

		/// <summary>
		/// Receive stream data asynchronously.
		/// </summary>
		internal override void StartTransfer(Socket dataSocket)
		{
			// Unlike BeginTransfer, a failure here is handled in place: the upload is closed, a
			// 425 reply is queued, and nothing is rethrown.
			try
			{
				// start reading data from data socket
				InitDataStream(
					dataSocket,
					session.FTPConnection.GetDataProtectionLevel());

				dataStream.BeginRead(
					buffer, 0, buffer.Length,
					new AsyncCallback(this.OnRead),
					null);
			}
			catch (Exception ex)
			{
				log.Error(ex);
				Close(ex);

				FtpReply response = CreateResponse(
					CommandState.AwaitCommand,
					FTPResponseCode.C_425_CantOpenDataConnection,
					MessageID.CantOpenData);

				session.FTPConnection.SendResponse(response);
			}
		}
		
		/// <summary>
		/// Receive stream data asynchronously.
		/// </summary>
		protected override void BeginTransfer(Socket dataSocket)
		{
			try
			{
				// start reading data from data socket
				InitDataStream(
					dataSocket,
					session.FTPConnection.GetDataProtectionLevel());

				dataStream.BeginRead(
					buffer, 0, buffer.Length,
					new AsyncCallback(this.OnRead),
					null);
			}
			catch (Exception)
			{
				// Queues the 425 reply, then rethrows so the caller still sees the failure; this
				// method does not close the file.
				FtpReply response = CreateResponse(
					CommandState.AwaitCommand,
					FTPResponseCode.C_425_CantOpenDataConnection,
					MessageID.CantOpenData);

				session.FTPConnection.SendResponse(response);

				throw;
			}
		}

		internal override Stream CreateCompressedStream(Stream stream)
		{
			// decompress incoming data
			return new EnterpriseDT.Net.Zlib.ZInputStream(dataStream);
		}

		/// <summary>
		/// Read data from the socket asynchronously,
		/// then write the data to the file.
		/// </summary>
		internal void OnRead(IAsyncResult ar)
		{
			try
			{
				Logger.SetTag(session.LogTag);

				CancelStalledTimeout();
				
				// Another thread has closed the file, so finish up
				if (dataStream == null)
				{
					throw new IOException("Stream closed - EndRead failed");
				}

				int bytesRead = dataStream.EndRead(ar);

				// A zero-byte read means the client closed the data connection, which marks the
				// end of the upload.
				if (bytesRead > 0)
				{
					// Successful data read
					if (monitorProgress)
					{
						// if this is shared file, notify of increased pointer
						session.MoveTransferPointer(bytesRead);
					}

					RecordBytesUploaded(bytesRead);

					// The next read is issued only from OnWriteCompleted, so the shared buffer
					// buffer is never overwritten while a write is still pending.
					outStream.BeginWrite(
						buffer, 0, bytesRead,
						new AsyncCallback(this.OnWriteCompleted),
						bytesRead);

				}
				else
				{
					site.GetMonitor().Increment(MonitorCounter.FilesUploaded, MonitorProtocol.FTP);

					// The file is closed before the 226 reply is built, so the client is told of
					// completion only after the data has been flushed.
					skipSslClose = true;
					Close(null);
					log.Info("Closed file {0} after writing {1} bytes", file.GetFullPath(), bytesTransferred);

					// ensure response has been sent
					if (!responseSent.WaitOne(site.Configuration.TimeoutStalled, false))
					{
						log.Debug("Timed out waiting for response to be sent");
					}

					FtpReply response = CreateResponse(
						CommandState.AwaitCommand,
						FTPResponseCode.C_226_ClosingDataConnection,
						MessageID.TransferComplete,
						file.GetFullPath());

					session.FTPConnection.SendResponse(response);
				}
			}
			catch(QuotaException ex)
			{
				try
				{
					log.Error(ex.Message);
					Close(ex);

					// no more storage available for this user
					FtpReply response = CreateResponse(
						CommandState.AwaitCommand,
						FTPResponseCode.C_552_ExceededStorageAllocation,
						MessageID.QuotaReached,
						session.QuotaStorage, ex.QuotaExcess);

					session.FTPConnection.SendResponse(response);
				}
				catch (Exception x)
				{
					log.Warn("Failed to handle error", x);
				}
			}
			catch(Exception ex)
			{
				try
				{
					log.Error(ex);
					Close(ex);

					FtpReply response = CreateResponse(
						CommandState.AwaitCommand,
						FTPResponseCode.C_426_ConnectionClosedTransferAborted,
						MessageID.TransferAborted);

					session.FTPConnection.SendResponse(response);
				}
				catch (Exception x)
				{
					log.Warn("Failed to handle error", x);
				}
			}

			Logger.ClearTag();
		}
		
		/// <summary>
		/// Asynchronous file write callback.
		/// </summary>
		internal void OnWriteCompleted(IAsyncResult ar)
		{
			try
			{
				Logger.SetTag(session.LogTag);

				// if we were closed already, don't EndWrite()
				if (outStream == null)
				{
					log.Debug("OnWrite: file stream already closed");
					return;
				}

				outStream.EndWrite(ar);

				// When transferring is false no further read is issued and the transfer stays
				// idle; no reply is sent from here.
				if (transferring)
				{
					// read more...
					StartStalledTimeout();

					dataStream.BeginRead(
						buffer, 0, buffer.Length,
						new AsyncCallback(this.OnRead),
						null);
				}
				else
				{
					log.Warn("Instructed to stop transferring");
				}

			}
			catch (Exception ex)
			{
				try
				{
					log.Error(ex);
					Close(ex);

					FtpReply response = CreateResponse(
						CommandState.AwaitCommand,
						FTPResponseCode.C_426_ConnectionClosedTransferAborted,
						MessageID.TransferAborted);

					session.FTPConnection.SendResponse(response);
				}
				catch (Exception x)
				{
					log.Warn("Failed to cleanup after error", x);
				}
			}

			Logger.ClearTag();
		}
	}
}
