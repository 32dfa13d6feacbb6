using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.IO;

using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;

using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.Zlib;

using VirtualFiles;
using FtpReplies;
using FtpSessions;
using ListingFormats;
using TransferCommands;

namespace FtpCommands.List
{
	/// <summary>
	/// LIST and NLST command handler.
	/// </summary>
	internal class ListCommand : TransferCommand
	{
		/// <summary>
		/// Command name for returning files and directories in long form
		/// </summary>
		internal static readonly string ListVerb = "LIST";

		/// <summary>
		/// Command name for returning only the names of the files and directories
		/// </summary>
		internal static readonly string NlstVerb = "NLST";

		internal static readonly string[] Verbs = 
		{
			ListVerb, NlstVerb
		};

		/// <summary>
		/// Used for entries last written before the current year, so the year replaces the time of
		/// day, e.g. "Mar 05 2019".
		/// </summary>
		private static readonly string FORMATSTRING_UNIX_MONTHS = "MMM' 'dd' 'yyyy";
		/// <summary>
		/// Used for entries written in the current year, which show the time of day instead of the
		/// year, e.g. "Mar 05 14:07".
		/// </summary>
		private static readonly string FORMATSTRING_UNIX_TIMES = "MMM' 'dd' 'HH:mm";
		/// <summary>
		/// Windows-style date column, e.g. "03-05-19  02:07PM"; the AM/PM designator depends on the
		/// session culture.
		/// </summary>
		private static readonly string FORMATSTRING_WINDOWS = "MM'-'dd'-'yy'  'hh:mmtt";

		/// <summary>
		/// Logging writer.
		/// </summary>
		private Logger logger = Logger.GetLogger("ListCommand");

		private string cmdName;

		private string commandLine;

		private string options;

		private bool longList;

		private VirtualFile vinfo;

		private string baseDir;

		private System.Text.Encoding encoding;

		private List<VirtualFileInfo> vinfoList;

		/// <summary>
		/// Widest owner and group names in the listing, used as column widths so every Unix-style
		/// line lines up. They start at zero and only grow.
		/// </summary>
		private int ownerLength = 0;
		private int groupLength = 0;
		/// <summary>
		/// Captured once per command instance, so the year-versus-time choice stays the same for
		/// every line of one listing.
		/// </summary>
		private int currentyear;

		/// <summary>
		/// Index of the next entry to send. Each line is written only after the previous
		/// asynchronous write completes.
		/// </summary>
		private int listOffset = 0;

		internal ListCommand(Site site, System.Text.Encoding enc) : base(site)
		{
			currentyear = DateTime.Now.Year;
			encoding = enc;
		}

		/// <summary>
		/// Resolves the files to be listed and opens the data connection.
		/// </summary>
		/// <param name="state"> The current session </param>
		/// <param name="commandName"> The command to process </param>
		/// <param name="commandLine"> The options for the command </param>
		/// <returns> The FTP response </returns>
		protected override FtpReply Execute(FtpSession state, string commandName, string commandLine)
		{
			// The session is locked so that the transfer command, offset and state are set
			// together before the data connection is opened.
			lock (state)
			{
				this.session = state;
				this.session.SetTransferCommand(this);
				this.cmdName = commandName;
				// Any verb other than NLST produces long-form lines; NLST always produces names
				// only.
				this.longList = cmdName != NlstVerb;
				this.commandLine = commandLine;
				// A listing always starts from the beginning, so any offset left over from an
				// earlier restart is cleared.
				state.SetTransferOffset(0L);

				try
				{
					// A leading "-" marks options such as "-la". The first token is kept as the
					// options and the second, if present, becomes the path. Anything after the
					// second token is dropped.
					if (commandLine != null && commandLine.StartsWith("-"))
					{
						String[] args = commandLine.Split();
						options = args[0];

						if (args.Length > 1)
						{
							commandLine = args[1];
						}
						else
						{
							commandLine = null;
						}
					}

					// A path containing "*" or "?" is split into a folder and a name pattern, and
					// only the pattern is matched against the folder's entries.
					bool wildcard = commandLine != null && commandLine.IndexOfAny(new char[] { '*', '?' }) >= 0;
					if (wildcard)
					{
						string testFolder = PathUtil.GetFolderPath(commandLine);
						string testFilename = PathUtil.GetFileName(commandLine);

						// If the folder part equals the whole argument, the argument has no
						// separator, so the pattern applies to the working directory.
						if (testFolder == commandLine)
						{
							// no slashes in the wildcard, look into working dir
							this.vinfo = state.GetCurrentWorkingDirectory();
						}
						else
						{
							// path portion given, list from there
							this.vinfo = state.GetVirtualFile(testFolder);
						}

						vinfoList = this.vinfo.GetFileInfos(state, testFilename);
					}
					else
					{
						// With no wildcard, a single file is listed as a one-entry list, and a
						// directory lists its contents. If the path is neither, the command ends
						// without opening a data connection.
						this.vinfo = state.GetVirtualFile(commandLine);
						if (this.vinfo.FileExists(state))
						{
							vinfoList = new List<VirtualFileInfo>();
							VirtualFileInfo fileInfo = this.vinfo.GetFileInfo(state);
							// The entry is filled from the file itself so that the name, size and
							// time match what a directory listing would show for it.
							fileInfo.Name = this.vinfo.Name;
							fileInfo.Length = this.vinfo.Length(state);
							fileInfo.LastWriteTime = this.vinfo.GetModifiedTime(state);
							fileInfo.IsDirectory = false;
							vinfoList.Add(fileInfo);
						}
						else if (this.vinfo.DirectoryExists(state))
						{
							vinfoList = this.vinfo.GetFileInfos(state, baseDir);
						}
						else
						{
							state.SetState(CommandState.AwaitCommand);
							return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_550_TLSRequired, MessageID.DirNotExist);
						}
					}
				}
				catch (InvalidVirtualPathException ipe)
				{
					logger.Error("failed to open directory: " + ipe.Message, ipe);
					return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_501_SyntaxErrorInParameters, MessageID.InvalidFileOrFolderName);
				}
				catch (VirtualFilePermissionException vre)
				{
					logger.Error("failed to open directory: " + vre.Message, vre);
					return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_550_TLSRequired, MessageID.OperationNotPermitted, commandName);
				}
				catch (VirtualNotFoundException ve)
				{
					logger.Error("failed to open directory: " + ve.Message, ve);
					return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_550_TLSRequired, MessageID.DirNotExist);
				}
				catch (Exception exc)
				{
					logger.Error(exc.Message, exc);
					return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_451_ErrorInProcessing, MessageID.FailListDir);
				}

				// The file list is resolved before the socket is created, so a bad path returns an
				// error without opening a data connection. A non-null reply means the socket could
				// not be created and is returned as is.
				FtpReply opensocketresp = CreateSocket();
				if (opensocketresp != null)
				{
					logger.Debug("ProcessCommand exiting (CreateSocket failed)");
					return opensocketresp;
				}

				StartStalledTimeout();

				string responseDataType = state.IsCommandBusy() ? "BINARY" : "ASCII";

				return CreateResponse(CommandState.Transferring, FTPResponseCode.C_150_FileStatusOK, MessageID.OpeningDataForList, responseDataType);
			}
		}

		/// <summary>
		/// Sets up the data stream and starts sending the listing. Response is 425 on failure.
		/// </summary>
		/// <param name="sct"> Data socket </param>
		protected override void BeginTransfer(Socket sct)
		{
			try
			{
				// The data stream is wrapped using the control connection's current TLS stream, if
				// there is one, before the first line is written.
				InitDataStream(sct, session.FTPConnection.GetDataProtectionLevel());
				CancelStalledTimeout();
				SendListing();
			}
			catch (System.Exception ex)
			{
				// The 425 reply is queued before rethrowing, so the client still gets an answer
				// when the caller handles the exception.
				FtpReply resp = CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_425_CantOpenDataConnection, MessageID.CantOpenData);
				session.FTPConnection.SendResponse(resp);
				throw;
			}
		}

		/// <summary>
		/// Sets up the data stream and starts sending the listing. If an exception is thrown,
		/// the transfer is closed and a 425 response is sent.
		/// </summary>
		/// <param name="sct"> Data socket </param>
		internal override void StartTransfer(Socket sct)
		{
			try
			{
				InitDataStream(sct, session.FTPConnection.GetDataProtectionLevel());
				CancelStalledTimeout();
				SendListing();
			}
			catch (Exception e)
			{
				// Errors here are not rethrown. The transfer is closed and a 425 is queued, and a
				// failure while doing this is only logged.
				try
				{
					logger.Error("" + e.Message, e);
					Close(e);
					FtpReply resp = CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_425_CantOpenDataConnection, MessageID.CantOpenData);
					session.FTPConnection.SendResponse(resp);
					return;
				}
				catch (Exception exc)
				{
					logger.Warn("Failed to handle error", exc);
				}
			}
		}

		/// <summary>
		/// Returns an output stream that compresses list records.
		/// </summary>
		/// <param name="outstm">Output stream.</param>
		/// <returns>Output stream.</returns>
		internal override Stream CreateCompressedStream(Stream outstm)
		{
			return new ZOutputStream(dataStream, session.GetBufferSize());
		}

		/// <summary>
		/// Sends the first listing line, or completes the transfer with a 226 response
		/// if there is nothing to list.
		/// </summary>
		internal void SendListing()
		{
			// Widths are computed from every entry before the first line is sent. This needs the
			// whole list in memory, and both lookups must return a non-null name.
			foreach (VirtualFileInfo entry in vinfoList)
			{
				ownerLength = Math.Max(ownerLength, site.UserManager.GetUserNameByID(entry.OwnerID).Length);
				groupLength = Math.Max(groupLength, site.UserManager.GetGroupNameByID(entry.GroupID).Length);
			}

			if (vinfoList != null && vinfoList.Count > 0)
			{
				// Only the first line is written here. OnListingLineSent writes each following
				// line, one write at a time.
				var item = vinfoList[listOffset++];
				string getListedLine = GetFileLine(item);
				byte[] byteData = encoding.GetBytes(getListedLine + "\r\n");
				StartStalledTimeout();

				if (logger.DebugEnabled)
				{
					logger.Debug("Sending {0} listing lines", vinfoList.Count);
				}
				dataStream.BeginWrite(byteData, 0, byteData.Length, new AsyncCallback(OnListingLineSent), null);
			}
			else
			{
				logger.Debug("Empty listing");
				// With nothing to list, the data connection is closed first. The 226 reply is
				// queued only after the wait, or after the stall timeout, so it is not sent ahead
				// of the close.
				Close(null);
				if (!responseSent.WaitOne(site.Configuration.TimeoutStalled, false))
				{
					logger.Warn("Timed out waiting for response to be sent");
				}
				FtpReply resp = CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_226_ClosingDataConnection, MessageID.TransferComplete, cmdName);
				session.FTPConnection.SendResponse(resp);
			}
		}

		private string GetFileLine(VirtualFileInfo item)
		{
			// names only
			if (!longList || site.FTPConfiguration.GetListingFormat() == ListingFormat.FILENAME)
			{
				return item.Name;
			}

			StringBuilder sb;

			// Windows style
			if (site.FTPConfiguration.GetListingFormat() == ListingFormat.WINDOWS)
			{
				sb = new StringBuilder();
				sb.Append(item.LastWriteTime.ToString(FORMATSTRING_WINDOWS, session.GetCulture()));
				string sizeOrDir = "";
				string lengthVal = "";

				if (item.IsDirectory)
				{
					sizeOrDir = "<DIR>";
				}
				else
				{
					lengthVal = Convert.ToString(item.Length);
				}
				// Directories get "<DIR>" right-aligned in 12 columns and an empty size field.
				// Files get 12 blank columns and their size right-aligned in 9 columns.
				sb.Append(String.Format("{0,12}", sizeOrDir));
				sb.Append(String.Format("{0,9}", lengthVal));
				sb.Append(" ").Append(item.Name);

				return sb.ToString();
			}

			// Unix style
			string Perms = item.IsDirectory ? "d" : "-";
			Perms += item.Permissions.GetUnixPermissionString(item.IsDirectory);

			// Directories always show a size of 0 in Unix style.
			long size = item.IsDirectory ? 0 : item.Length;

			DateTime lastwr = item.LastWriteTime;
			string dateformat = lastwr.Year < currentyear ? FORMATSTRING_UNIX_MONTHS : FORMATSTRING_UNIX_TIMES;
			string date = lastwr.ToString(dateformat, session.GetCulture());

			string owner = site.UserManager.GetUserNameByID(item.OwnerID);
			string group = site.UserManager.GetGroupNameByID(item.GroupID);
			
			// Owner and group are right-aligned to the widest names found, and the size is padded
			// to 14 columns. The link count is always 1. Example with ownerLength 5 and
			// groupLength 4: "-rw-r--r-- 1 alice  ftp           1024 Mar 05 14:07 a.txt".
			string lineformat = "{0} 1 {1,"+ownerLength+"} {2,"+groupLength+"} {3,14:0} {4} {5}";
			string singleLine = String.Format(lineformat, Perms, owner, group, size, date, item.Name);

			return singleLine;
		}

		/// <summary>
		/// AsyncCallback called after a BeginWrite completes.  When all data
		/// has been sent, send a 226 (Data Sent) response to the command
		/// connection
		/// </summary>
		/// <param name="ar"> Async state </param>
		internal void OnListingLineSent(IAsyncResult @ar)
		{
			// The callback runs on a pool thread, so the session log tag is set here and cleared
			// in finally.
			Logger.SetTag(session.LogTag);

			try
			{
				CancelStalledTimeout();

				// The stream can be closed by another path, such as an abort, before this callback
				// runs.
				if (dataStream == null)
				{
					throw new System.IO.IOException("Stream closed - EndWrite failed");
				}
				dataStream.EndWrite(ar);

				// The next line is sent only while transferring remains set. When it is cleared,
				// the listing stops early but still ends with the usual close and 226.
				if ((listOffset < vinfoList.Count) && transferring)
				{
					VirtualFileInfo fileinfo = vinfoList[listOffset++];
					string getListedLine = GetFileLine(fileinfo);
					byte[] byteData = encoding.GetBytes(getListedLine + "\r\n");
					StartStalledTimeout();

					dataStream.BeginWrite(byteData, 0, byteData.Length, new AsyncCallback(OnListingLineSent), null);
				}
				else
				{
					if (logger.DebugEnabled)
					{
						logger.Debug("Sent {0} listing line(s)", listOffset);
					}
					Close(null);
					if (!responseSent.WaitOne(site.Configuration.TimeoutStalled, false))
					{
						logger.Warn("Timed out waiting for response to be sent");
					}
					FtpReply resp = CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_226_ClosingDataConnection, MessageID.TransferComplete, cmdName);
					session.FTPConnection.SendResponse(resp);
				}
			}
			catch (Exception exc)
			{
				// A failure partway through the listing aborts with 426 rather than 425, because
				// the data connection was already open.
				try
				{
					logger.Error("" + exc.Message, exc);
					Close(exc);
					FtpReply resp = CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_426_ConnectionClosedTransferAborted, MessageID.TransferAborted);
					session.FTPConnection.SendResponse(resp);
				}
				catch (Exception e)
				{
					logger.Warn("Failed to handle error", e);
				}
			}
			finally
			{
				Logger.ClearTag();
			}
		}

		protected override void Close(Exception ex)
		{
			// The base close runs and closed is set before the error hook runs.
			Close();
			OnErrorClose(ex);
		}

		internal override void Close()
		{
			base.Close();
			closed = true;
		}

		private void OnErrorClose(Exception ex)
		{
			
		}
	}
}
