/*
 * Runs the server side of one SCP command on an SSH channel, in one of two modes. Disconnect hands
 * the command line to ProcessCommand, which reads the flags and the path, changes the session's
 * working directory and picks a mode. Every incoming chunk then arrives at Write. In source mode
 * (-f) each zero acknowledgement from the client moves _sourceStatus one step through header, data
 * and end-of-directory messages, and file bytes are read asynchronously through AsyncCallback. In
 * sink mode (-t) handleServerData splits the input into T/C/D/E text lines and raw file bytes.
 * Every shutdown path runs closeAll(Exception), which waits on _closePermitted, closes the open
 * stream and reports the byte count to the virtual file.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.SFtp;
using App.FtpListing;
using App.Sessions;
using Transport.Channels;
using FileMatching;

namespace ScpTransfer {
	/// <summary>
	/// Per-channel state for one SCP command: _sourceStatus says which client acknowledgement the
	/// source side awaits, and _commandMode says whether the sink side is parsing text lines or
	/// copying file bytes.
	/// </summary>
	internal class ScpChannelHandler : IDataChannel {

        private Logger _log;

		/// <summary>
		/// Single 32 KB buffer reused for every asynchronous file read; closeAll sets it to null.
		/// </summary>
		private byte[] _buf;
		/// <summary>
		/// Holds one zero byte, which is the SCP "OK" reply written by sendOK.
		/// </summary>
		private byte[] _errorBuf;
		/// <summary>
		/// Unix epoch used to turn T-line seconds into times and times back into seconds.
		/// </summary>
		private DateTime _epoch;

		private SshServerChannels.SshServerChannel _scpCallback;
		private SftpSession cc;
		private bool _replicated;

		private String _command;
		private bool _download;
		private bool _toClientMode;

		private bool _preserveTime;
		private bool _recursive;
		private String _name;

		private int _subDirectoryDepth;

		private FtpFileNode _destDir;
		private Stream _stream;
		private DateTime _modifiedTime;

		/// <summary>
		/// Length declared by the last C or D line; _bytesRemaining counts down from it while file
		/// bytes are copied.
		/// </summary>
		private long _receiving;
		private long _bytesRemaining;
		private String _fileName;
		/// <summary>
		/// Set when the sink target names a file rather than a directory; it then replaces the name
		/// given in each C line.
		/// </summary>
		private String _singleFileTarget;
		/// <summary>
		/// True while the sink reads newline-terminated commands, false while it consumes a file
		/// body and its trailing zero byte.
		/// </summary>
		private bool _commandMode;
		/// <summary>
		/// Marks an acknowledgement still owed to the client; transferCallback sends it after its
		/// next write, and sendOK clears it.
		/// </summary>
		private bool _sentOk;
		private long _bytesTransferred;
		/// <summary>
		/// The virtual file whose stream is open, for reads as well as writes; closeStream reports
		/// to it.
		/// </summary>
		private VirtualFiles.VirtualFile _uploadFile;
		/// <summary>
		/// Whether bytes written by the current upload are charged to the session quota.
		/// </summary>
		private bool _adjustQuota;

		private bool _isClosed;
		
		/// <summary>
		/// Collects the bytes of the current sink command line across Write calls until a newline
		/// arrives.
		/// </summary>
		private StringBuilder _timeMetaDataSb;

		/// <summary>
		/// Selects whether closeStream sends the read-closed or the write-closed notification.
		/// </summary>
		private bool _reading;
		/// <summary>
		/// Maps a directory's full path to the T time received before its D line, so the matching E
		/// line can apply that time.
		/// </summary>
		private Dictionary<String, DateTime> _directoryTimestamps;

		private SourceStatus _sourceStatus;

		/// <summary>
		/// Starts signalled. closeAll waits on it for at most the stalled timeout, and
		/// transferCallback sets it after each chunk or failure.
		/// </summary>
		private ManualResetEvent _closePermitted;

		/// <summary>
		/// Starts in source mode and command mode with no flags set; nothing is parsed until
		/// Disconnect runs the stored command.
		/// </summary>
		internal ScpChannelHandler(String command, SshServerChannels.SshServerChannel scp, SftpSession session, bool
			replicated)
		{
            _log = Logger.GetLogger("SCPServer");

			_buf = new byte[32 * 1024];
			_errorBuf = new byte[ 1 ];
			_epoch = new DateTime(1970,1,1); // 1st Jan 1970

			_modifiedTime = DateTime.Now;
			_directoryTimestamps = new Dictionary<String, DateTime>();

			// Signalled from the start, so a close with no upload in progress does not block.
			_closePermitted = new ManualResetEvent(true);

			_command = command;
			_scpCallback = scp;
			cc = session;
			_replicated = replicated;

			_download = true;
			_toClientMode = false;

			_preserveTime = false;
			_recursive = false;

			_subDirectoryDepth = 0; // depth

			_commandMode = true;
			_receiving = 0L;
			_bytesRemaining = 0L;

			_timeMetaDataSb = new StringBuilder();
			
			_errorBuf[0]=0;
			_sourceStatus = SourceStatus.Initialized;

		}

		/// <summary>
		/// Get the name of this protocol handler ("SCP")
		/// </summary>
		public string Name() {
			return "SCP";
		}

		private string[] _arguments;

		internal string[] GetArguments() {
			return _arguments;
		}

		internal void SetArguments(string[] arguments) {
			_arguments = arguments;
		}

		internal bool IsClosed {
			get { return _isClosed; }
		}

		/// <summary>
		/// Example: "scp -t -p /in" splits into four tokens; the flag loop reads tokens 1 and 2,
		/// setting sink mode and time preservation, and the name scan yields "/in". The last token
		/// is left out of the flag loop, so the path is never read as a flag.
		/// </summary>
		private void ProcessCommand(String command) {
			if (_log.DebugEnabled)
				_log.Debug("Command: " + command);
			// Only quotes at the two ends of the whole command line are stripped here.
			command = command.Trim(new char[] { '\'', '"' });
			// Splitting on an empty separator array splits on whitespace; the empty tokens
			// produced by doubled spaces match no flag.
			String[] v = command.Trim().Split(new char[0]);

			// At least a program name, one flag and a path are needed; on failure an error is sent
			// but the channel stays open.
			if (v.Length < 3) {
				String msgInvalidCommand = "Invalid command";

				SendError(msgInvalidCommand);
				return;
			}

			int j;
			for (j = 1; j < v.Length - 1; j++) {
				if (v[j].Equals("-f")) {
					_download=true;
				} else if (v[j].Equals("-t")) {
					_download=false;
				} else if (v[j].Equals("-d")) {
					_toClientMode=true;
				} else if (v[j].Equals("-r")) {
					_recursive=true;
				} else if (v[j].Equals("-p")) {
					_preserveTime = true;
				}
			}

			// Ok extract the name
			int i=0;
			// Stops at the first space followed by something other than '-' or a space; the rest
			// of the line is the path. If no such space exists, i reaches the end and the name
			// becomes empty.
			for (i = 0; i < command.Length; i++) {
				if (i + 1 < command.Length && command[i] == ' ' &&
					command[i + 1] != '-' && command[i + 1] != ' ') {
					break;
				}
			}

			// a name the client quoted as one shell argument loses its quotes
			_name = command.Substring(i).Trim().Trim(new char[] { '\'', '"' });
			if (_log.DebugEnabled)
				_log.Debug("Name='" + _name + "'");

			// Remove leading ~/ or ~ if present
			if( _name.StartsWith( "~" ) )
			{
				// Example: "~/docs" becomes "docs" and "~" becomes "", both resolved against the
				// working directory.
				_name = _name.Substring( "~".Length );
				if( _name.StartsWith( "/" ) )
					_name = _name.Substring( 1 );
			}

			// Source mode: resolve the requested path before any data is sent.
			VirtualFiles.VirtualFile dest = cc.GetVirtualFile(_name);
			if (_download)	{
				if (_recursive) {
					// A recursive request that names a plain file falls back to a single-file
					// send.
					if (dest.FileExists(cc)) {
						if (_log.DebugEnabled)
							_log.Debug("File exists - setting to non-recursive");

						_recursive = false;
					} else  {
						// recursive requested, but target is not a directory
						if( !dest.DirectoryExists( cc ) )
						{
							String errmsg = "No such directory " + _name;
							_log.Error( errmsg );
							SendError( errmsg );
							ForceClose( -1 , new VirtualDirectoryNotFoundException( _name ) );
							return;
						}
					} 
				}

				// Change the member context to the requested directory
				VirtualFiles.VirtualFile target = dest.GetParent(cc);
				// Moving into the parent directory lets later lookups use only the bare name held
				// in _destDir.
				if (target.DirectoryExists(cc)) {
					cc.ChangeWorkingDirectory(cc.GetUserRootRelativePath(target.GetFullPath()));
					if (_log.DebugEnabled)
						_log.Debug("Change directory to '" + target.GetFullPath() + "'");

					// The root node has no parent; nextTransferItem treats a parentless node as
					// the top of the transfer.
					_destDir = new FtpFileNode(new VirtualFileInfo() { Name = dest.Name }, null);

					// Nothing is sent yet; the client's first zero byte drives writeDir or
					// nextFile through handleClientData.
					if (_recursive) {
						_sourceStatus = SourceStatus.WaitForStartDirnameOK;
					} else {
						// For a wildcard name, doOpen fills the node's children with matching
						// files; no match ends the channel with status -1.
						if (_destDir.IsWildcard() && !doOpen(_destDir)) {
							String errmsg = "No such file " + _destDir.GetFile().Name;
							_log.Error(errmsg);
							SendError(errmsg);
							ForceClose(-1, new VirtualFileNotFoundException(_destDir.GetFile().Name));
							return;
						}

						_sourceStatus = SourceStatus.WaitForStartFilenameOK;
					}

				} else {
					String errmsg = "No such directory " + target.GetFullPath();
					_log.Error( errmsg );
					SendError( errmsg );
					ForceClose( -1 , new VirtualDirectoryNotFoundException( target.GetFullPath() ) );
				}

			} else  {
				// Dest is either an existing directory, or names the single file to receive
				bool isDirectory = dest.DirectoryExists(cc);
				// Sink mode: an existing directory, or -d, means the client sends entries into
				// that directory; otherwise the path names a single file to create.
				if (_toClientMode || isDirectory) {
					if (isDirectory) {
						// Uses the name as given, whereas the file branch below uses the parent's
						// path relative to the user root.
						cc.ChangeWorkingDirectory(_name);
						_log.Debug("Change directory to '" + _name + "'");

						// Send OK to initiate dir upload
						sendOK();
					} else  {
						String errmsg = "No such directory " + _name;
						_log.Error( errmsg );
						SendError( errmsg );
					} 
				} else {
					// The parent directory must exist; the file itself is created only when its C
					// line arrives.
					VirtualFiles.VirtualFile target = dest.GetParent(cc);
					if (target.DirectoryExists(cc)) {
						cc.ChangeWorkingDirectory(cc.GetUserRootRelativePath(target.GetFullPath()));
						if (_log.DebugEnabled)
							_log.Debug("Change directory to '" + target.GetFullPath() + "'");
						// Every later C line is stored under this name instead of the name the
						// client sends.
						_singleFileTarget = dest.Name;
						sendOK();
					} else {
						String errmsg = "No such directory " + target.GetFullPath();
						_log.Error(errmsg);
						SendError(errmsg);
					}
				}
			} 
		}

		/// <summary>
		/// Lists the working directory, keeps non-directory entries whose names match the node's
		/// pattern, and stores them as the node's children. It returns true when at least one file
		/// matched; a listing failure is logged and gives false.
		/// </summary>
		private bool doOpen(FtpFileNode file) {
			bool check = false;
			try {
				// Collect the files in the current directory matching the requested pattern
				List<VirtualFileInfo> arr = cc.GetCurrentWorkingDirectory().GetFileInfos(cc, null);
				List<FtpFileNode> al = new List<FtpFileNode>();
				FileNameMatcher lk = new FileNameMatcher();
				foreach (VirtualFileInfo a in arr) {
					if (!a.IsDirectory && lk.Matches(file.GetFile().Name, a.Name))
						al.Add(new FtpFileNode(a, file));
				}
				file.SetChildren(al);
				check = file.GetChildren().Count > 0;

			} catch (Exception e) {
				String msg = "Failed to read '" + file.GetFile().Name + "'";
				_log.Error(msg, e);
				check = false;
			}
			return check;
		}

		/*
		 * C0644 3422 servertransfer.cgi
		 * C-r-x-r-x-r-x  File length | File name
		 * D0700 0 test
		 * D-r-x-------  File size (always zero) | Filename
		 */
		private void nextFile() {
			// For a wildcard, only the header of the first remaining match is sent; sendFileData
			// removes that match once its data starts.
			if (_destDir.IsWildcard()) {
				// Wildcard - transfer first matching file
				writeFile( _destDir.GetChildren()[0].GetFile().Name );
			} else {
				writeFile( _destDir.GetFile().Name );
			}
		}

		/// <summary>
		/// Builds an SCP T line with the same whole-second value as modification and access time.
		/// Example: 86400 seconds past the epoch gives "T86400 0 86400 0".
		/// </summary>
		private String getTime(DateTime time) {
			TimeSpan ts = time.ToUniversalTime() - _epoch;

			StringBuilder sb = new StringBuilder("T");
			// The int cast drops fractional seconds.
			sb.Append((int) ts.TotalSeconds)
				.Append(" 0 ")
				.Append((int) ts.TotalSeconds)
				.Append(" 0");			
			return sb.ToString();
		}

		private DateTime extractDateTime(String timeCommand)
		{
			// The substring length equals the index of the first space. For "T86400 0 86400 0"
			// that index is 6, giving "86400 ", and int.Parse accepts the trailing space.
			String beforeSpace = timeCommand.Substring(1, timeCommand.IndexOf(' '));
			try
			{
				// The parsed epoch seconds are converted to local time, matching getTime, which
				// converts to UTC before subtracting.
				DateTime check = _epoch.AddSeconds( int.Parse( beforeSpace ) ).ToLocalTime();
				return check;
			} 
			catch
			{
				_log.Debug("Failed to get timestamp from string {0}", new object[]{timeCommand} );
			}

			// A malformed number falls back to the current time instead of failing the transfer.
			return DateTime.Now;
		}

		/// <summary>
		/// Sends an optional T line and then a C header, for example "C0644 3422 report.txt". The
		/// file data waits for the client's OK.
		/// </summary>
		private void writeFile(String file) {
			VirtualFiles.VirtualFile local = cc.GetVirtualFile(file);
			if (local.FileExists(cc)) {
				_log.Debug("Sending file '" + local.Name + "'");

				StringBuilder command = new StringBuilder();
				if (_preserveTime) {
					command.Append(getTime(local.GetModifiedTime(cc)))
						.Append("\n");
				}
				// Every file is announced with mode 0644, whatever its stored permissions.
				command.Append("C0644 ").Append(local.Length(cc)) 
					.Append(" ").Append(local.Name).Append("\n");
				_scpCallback.Write(Encoding.ASCII.GetBytes(command.ToString()));

				_sourceStatus = SourceStatus.WaitForEndFilenameOK;
			} else {
				String errmsg = "File does not exist: " + local.GetFullPath();
				_log.Error( errmsg );
				SendError( errmsg );
				ForceClose( -1 , new VirtualFileNotFoundException( local.GetFullPath() ) );
			}
		}

		/// <summary>
		/// Announces the current directory node with a D line; the client's OK leads to
		/// sendNextDirMember.
		/// </summary>
		private void writeDir() {
			VirtualFiles.VirtualFile local = cc.GetVirtualFile(_destDir.GetFile().Name);
			if (local.DirectoryExists(cc)) {
				_log.Debug("Sending dir '" + local.Name + "'");

				StringBuilder command = new StringBuilder();
				if (_preserveTime) {
					command.Append(getTime(local.GetModifiedTime(cc))).Append("\n");
				}
				// The size field of a D line is always zero, and the mode is fixed at 0755.
				command.Append("D0755 0 ").Append(local.Name).Append("\n");
				_scpCallback.Write(Encoding.ASCII.GetBytes(command.ToString()));
				_sourceStatus = SourceStatus.WaitForEndDirnameOK;
			} else  {
				String errmsg = "Directory does not exist: " + local.GetFullPath();
				_log.Error( errmsg );
				SendError( errmsg );
				ForceClose( -1 , new VirtualFileNotFoundException( local.GetFullPath() ) );
			} 
		}

		/// <summary>
		/// A single zero byte acknowledges the client's last message and also ends a file's data
		/// when sending.
		/// </summary>
		private void sendOK() {
			_log.Debug("Sending ok");
			_scpCallback.Write( _errorBuf);
			_sentOk = false;
		}

		private void SendWarning(String msg) {
			sendMsg(1, msg);
		}

		internal void SendError(String msg) {
			sendMsg(2, msg);
		}

		/// <summary>
		/// Frames a message as a status byte (1 warning, 2 error), ASCII text and a newline.
		/// Example: "Invalid command" becomes 17 bytes.
		/// </summary>
		private void sendMsg(int error, String msg) {
			if (_log.DebugEnabled)
				_log.Debug("Send msg ({0}: {1})", new object[]{error,msg});
			byte[] msgBytes = Encoding.ASCII.GetBytes(msg);
			byte[] outMsg = new byte[1 + msgBytes.Length + 1];
			outMsg[0] = (byte) error;
			Buffer.BlockCopy( msgBytes, 0, outMsg, 1, msgBytes.Length );
			// 10 is the newline that ends the message.
			outMsg[outMsg.Length - 1] = 10;
			_scpCallback.Write(outMsg);
		}

		/// <summary>
		/// Routes all incoming channel data by the mode ProcessCommand chose.
		/// </summary>
		public void Write(byte[] buffer, int offset, int count) {
			if (_download) {
				handleClientData(buffer, offset, count);
			} else {
				handleServerData(buffer, offset, count);
			}
		}

		/// <summary>
		/// Only the first byte is read as a status; any further bytes after a zero status are
		/// ignored.
		/// </summary>
		private void handleClientData(byte[] buffer, int offset, int count) {
			byte status = buffer[offset++];
			--count;

			// Example sequence for one file: OK → C header, OK → file data, OK after the trailing
			// zero → next item. While in SendingData, a zero byte matches no case and is dropped.
			if (status == 0x0) {
				switch (_sourceStatus) {
					case SourceStatus.WaitForStartFilenameOK:
						nextFile();
						break;
					case SourceStatus.WaitForStartDirnameOK:
						writeDir();
						break;
					case SourceStatus.WaitForEndFilenameOK:
						sendFileData();
						break;
					case SourceStatus.WaitForEndDirnameOK:
						sendNextDirMember();
						break;
					case SourceStatus.WaitForFileDataOK:
					case SourceStatus.WaitForDirEndOK:
						nextTransferItem();
						break;
				}
			} else {
				// Read error msg
				if (count > 0) {
					// A nonzero status carries the client's message; it is logged by severity and
					// the channel is closed with status -1.
					String errmsg = Encoding.ASCII.GetString(buffer, offset, count).Trim();
					if (errmsg.Length > 0) {
						if (status == 0x1){
							_log.Warn(errmsg);
						} else  {
							_log.Error(errmsg);
						}
					}
					
					ForceClose( -1 , new ClientErrorException( errmsg ) );
				}
			}
			
		}

		// Called each time a directory member is confirmed
		private void nextTransferItem() {
			// A node with a parent is a member of a directory being sent recursively.
			if (_destDir.GetParent() != null) {
				// Remove first item from parents nodes
				_destDir.GetParent().GetChildren().Remove( _destDir );

				// If the parents nodes are not empty then we are still working within a
				// directory - select the next node
				if (_destDir.GetParent().GetChildren().Count > 0) {
					// The next sibling becomes current; the finished node has already been removed
					// from the list.
					_destDir = _destDir.GetParent().GetChildren()[0];

					// Check directory send..
					if (_destDir.GetFile().IsDirectory) {
						writeDir();
					} else {
						nextFile();
					}

					// Or else finish the directory
				} else {
					// Change local dir back
					cc.ChangeWorkingDirectory( ".." );
					
					// Change currently processed node back to parent
					_destDir = _destDir.GetParent();
					// The working directory moved up first, so the parent's E line is sent from
					// the level where its D line was sent.
					finishDirectory();
				}

			} else {
				// If there are remaining matching files in this node, 'nextFile()' will transfer the first one.
				if (_destDir.IsWildcard() && _destDir.GetChildren().Count > 0) {
					// Top-level wildcard with matches left: send the next one.
					nextFile();

					// Otherwise we're done
				} else {
					if (_log.DebugEnabled)
						_log.Debug("Closing channel - transfer complete");

					// Top-level item finished: exit status 0 and channel closed.
					closeAll();
				}
			}
		}

		/// <summary>
		/// Sends E to close the directory; the client's OK comes back through nextTransferItem as
		/// WaitForDirEndOK.
		/// </summary>
		private void finishDirectory() {

			// Send end-dir message
			String command = "E\n";
			_scpCallback.Write(Encoding.ASCII.GetBytes(command));

			// Wait for OK...
			_sourceStatus = SourceStatus.WaitForDirEndOK;
		}


		/// <summary>
		/// Wraps each entry, directories included, as a child of the given node.
		/// </summary>
		private List<FtpFileNode> nodeVector(FtpFileNode parent,
			List<VirtualFileInfo> files) {

			List<FtpFileNode> ch = new List<FtpFileNode>();
			foreach (VirtualFileInfo file in files) {
				ch.Add(new FtpFileNode(file, parent));
			}

			return ch;

		}

		// Transfers all the files below the current directory node
		// Called when we initiate a directory send, or
		// when we receive an OK from the client after sending a directory
		private void sendNextDirMember() {
			// Example: "photos" holding a.jpg and sub gets both as children, the session enters
			// photos, and a.jpg's header goes first.
			try {
				VirtualFiles.VirtualFile local = cc.GetVirtualFile(_destDir.GetFile().Name);
				List<VirtualFileInfo> arr = local.GetFileInfos(cc, null);

				// Children are rebuilt from a fresh listing each time a directory is entered.
				_destDir.SetChildren(nodeVector(_destDir, arr));
				if (_destDir.GetChildren().Count > 0) {

					// Change local dir, so that the members are resolved relative to it
					cc.ChangeWorkingDirectory(_destDir.GetFile().Name);

					// Read next item
					_destDir = _destDir.GetChildren()[0];
					// Subdirectories are announced with D and files with C, so the client mirrors
					// the tree.
					if (_destDir.GetFile().IsDirectory) {
						writeDir();
					} else {
						nextFile();
					}
				}
				else {
					// An empty directory is never entered, so no later move to ".." is needed for
					// it.
					finishDirectory();
				}
			} catch( Exception e ) {
				String errmsg = "Error sending directory '" + _destDir.GetFile().Name + "'";
				_log.Error(errmsg, e);
				SendError(errmsg);
				ForceClose( -1 , e );
			}

		}

		/*
		 * Server sends a file:
		 * C0644 file name
		 *  -(data)
		 * <0>
		 * <ok>
		 */
		private void sendFileData() {
			// The match is removed right after its read starts, so the next nextFile call picks
			// the following match.
			if (_destDir.IsWildcard()) {
				transferFile(_destDir.GetChildren()[0].GetFile().Name);
				// Removing index 0 pairs with nextFile, which always sends index 0.
				_destDir.GetChildren().RemoveAt(0);
			} else {
				transferFile(_destDir.GetFile().Name );
			}
		}

		private void transferFile(String file)	{
			// Setting SendingData first means client bytes arriving during the read change
			// nothing.
			_sourceStatus = SourceStatus.SendingData;
			_uploadFile = cc.GetVirtualFile(file);


			try {
				_stream = _uploadFile.GetReadStream(cc);
				_log.Log(Level.INFO,"Opened file {0} for reading",new object[]{_uploadFile.GetFullPath()} );
				_reading = true;
				_bytesTransferred = 0;
				// The first read is asynchronous; AsyncCallback chains each later read until end
				// of file.
				_stream.BeginRead(_buf, 0, _buf.Length, new AsyncCallback(this.AsyncCallback ), _buf);
			} catch( Exception e )	{
				String errmsg = "Error reading file '" + file + "'";
				_log.Error(errmsg, e);
				closeStream(e);
				SendError(errmsg);
				ForceClose( -1, e );
			}
		}

		/// <summary>
		/// Runs on the stream's completion thread, so the session log tag is set at the start and
		/// cleared at the end.
		/// </summary>
		private void AsyncCallback( IAsyncResult asyncResult )
		{
			Logger.SetTag(cc.LogTag);
			try
			{
				// Example: a 70,000-byte file arrives as 32,768, 32,768 and 4,464 bytes, then 0
				// marks end of file.
				int received = _stream.EndRead( asyncResult );
				if( received != 0 )
				{
					// Pass the data read from the file on to the client
					_scpCallback.Write( _buf, 0, received );
					_bytesTransferred += received;
					_stream.BeginRead( _buf, 0, _buf.Length, new AsyncCallback(this.AsyncCallback ), (object) null );
				}
				else
				{
					// Closes stream and notifies Virtual File System Callback
					closeStream( null );
					// The state changes before the zero byte goes out, so the client's reply is
					// matched to WaitForFileDataOK.
					_sourceStatus = SourceStatus.WaitForFileDataOK;
                    sendOK();
				}
			}
			catch( Exception e )
			{
				String errmsg = "Error reading file '" + _destDir.GetFile().Name + "'";
				try
				{
					_log.Error( errmsg, e );
					// Closes stream and notifies Virtual File System Callback
					closeStream( e );
					SendError( errmsg );
					ForceClose( -1, e );
				}
				catch( System.Exception closeException )
				{
					_log.Error( "Error while closing" , closeException );
				}
			}
			Logger.ClearTag();
		}

		/// <summary>
		/// One Write may hold part of a line, several lines, or a line followed by file bytes; num
		/// counts the unprocessed bytes and readOffset marks where they start.
		/// </summary>
		private void handleServerData(byte[] buffer, int readOffset, int count)	{
			// When not receiving file data, parse text commands
			int num = count;
			while (num > 0) {
				if (_commandMode) {
					// Each byte is cast straight to a char until the newline, which is not kept.
					for (int n = readOffset + num, i = readOffset; i < n; i ++) {
						num --;
						if (buffer[i] == 10) {
							readOffset = i + 1;
							// The command runs before the rest of the buffer, so a C line can
							// switch to data mode for the bytes that follow it.
							commandCallback(_timeMetaDataSb.ToString());
							_timeMetaDataSb =new StringBuilder();
							break;
						}
						_timeMetaDataSb.Append((char)buffer[i]);
					}
				} else {
					// Receive mode - handle bulk byte stream
					int written = num;
					// Example: "C0644 5 a.txt\n" plus "hello" and a zero byte: the line uses 14
					// bytes, this call copies 5 and returns 1, and the next call consumes the zero
					// byte.
					num = transferCallback(buffer, readOffset, num);
					if (num >= 0) {
						// Read the next byte-stream
						readOffset += written - num;
					} else {
						// An error occurred
						if (_log.DebugEnabled)
							_log.Debug("Error processing incoming data");
						// A negative return means the channel was force-closed, so the remaining
						// bytes are dropped.
						break;
					}
				}
			}
		}

		/// <summary>
		/// Dispatches on the first character of one sink command line, which excludes its newline.
		/// </summary>
		private void commandCallback(String data) {

			switch(data[0]) {
				case 'E':
					// End of a directory previously started with a D command
					if (_subDirectoryDepth > 0) {
						// Each E closes one D level and steps back up the directory tree.
						_subDirectoryDepth --;
						
						try {
							VirtualFiles.VirtualFile current = cc.GetCurrentWorkingDirectory();
						
							if( _preserveTime )
							{
								// The time stored at the D line is applied here, after the
								// directory's contents have been written.
								if (_directoryTimestamps.ContainsKey(current.GetFullPath())) {
									DateTime modified = _directoryTimestamps[current.GetFullPath()];
									current.SetModifiedTime(cc, modified);
									if (_log.DebugEnabled)
										_log.Debug("Set modified time on {0} to {1}", new object[]{current.GetFullPath(),modified.ToString()});
								} else {
									_log.Debug("Could not find timestamp for directory {0}", new object[]{current.GetFullPath()});
								}
							}

							// Returns to the directory that held the closed one, mirroring the
							// move made for its D line.
							cc.ChangeWorkingDirectory("..");
						} catch (Exception e) {
							String errmsg = "Command failed '" + data + "'";
							_log.Error(errmsg,e);
							SendError(errmsg);
							break;
						}
					} else {
						// Received last 'E' command
						closeAll(null);
					}
					// Reached after a depth-0 E as well, so the final E is also acknowledged.
					sendOK();
					break;

				case 'T':
					// The time is held until the next C or D line uses it.
					_modifiedTime = extractDateTime(data);
					sendOK();
					break;

				case 'C':
				case 'D':
					if (data[0] == 'D') {
						// Depth is counted before parsing so that the matching E can decrease it.
						_subDirectoryDepth ++;
					}

					// Example: "D0755 0 sub" — the mode ends at the first space, then the length
					// and the name are split.
					int index = data.IndexOf(' ');
					if (index < 0) {
						String errmsg = "Invalid command '" + data + "'";
						_log.Error(errmsg);
						SendError(errmsg);
						break;
					}

					// extract name
					String name = data.Substring(index);
					name = name.Trim();
					index = name.IndexOf(' ');

					if (index < 0) {
						String errmsg = "Invalid command '" + data + "'";
						_log.Error(errmsg);
						SendError(errmsg);
						break;
					}

					// Extract file length
					try {
						_receiving = long.Parse(name.Substring(0, index));
						// The name is everything after the length, so names containing spaces stay
						// whole.
						_fileName = name.Substring(index).Trim();
					} catch (Exception e) {
						String errmsg = "Invalid command '" + data + "'";
						_log.Error(errmsg, e);
						SendError(errmsg);
						break;
					}

					// Recieving a file...
					if (data[0] == 'C') {

						if (_singleFileTarget != null) {
							_fileName = _singleFileTarget;
							if (_log.DebugEnabled)
								_log.Debug("Using singleFileTarget=" + _singleFileTarget);
						}

						// Server gets a file
						try {
							_commandMode = false;
							_bytesRemaining = _receiving;
							_bytesTransferred = 0;

							_uploadFile = cc.GetVirtualFile(_fileName);
							// Quota applies only when the session has a quota and the file is in a
							// data folder.
							_adjustQuota = cc.HasQuota() && cc.IsDataFolder(_uploadFile);
							// An overwritten file's old length is credited back, because Create
							// replaces it. Example: replacing 1,000 bytes with 300 charges -1,000
							// here and +300 as the data arrives.
							long currentLength = (_adjustQuota && _uploadFile.FileExists(cc)) ? _uploadFile.Length(cc) :
								0L;
							_stream = _uploadFile.GetWriteStream(cc, VirtualFileMode.Create);
							_reading = false;

							if( _adjustQuota )
								cc.ChangeQuota( -currentLength );

							_log.Log(Level.INFO,"Opened file {0} for writing",new object[]{_fileName});

							// Empty file
							if (_bytesRemaining == 0) {
								// With a zero length, the next byte is treated as the trailing
								// zero in transferCallback.
								closeStream(null);
								if (_log.DebugEnabled)
									_log.Log(Level.DEBUG, "Empty - closed file {0} for writing",new object[]{_fileName});

								if (_preserveTime) {
									_uploadFile.SetModifiedTime(cc, _modifiedTime);
									_log.Debug("Set modified time on {0} to {1}",new object[]{_fileName,_modifiedTime.ToString()});
								}
							}

						} catch( VirtualFilePermissionException e )	{
							// Probably filename filter
							String errmsg = "Filename '" + _uploadFile.Name + "' not allowed";
							_log.Error(errmsg + ": " + e.Message);
							SendError(errmsg);
							break;
						} catch( Exception e ) {
							closeStream(e);
							String errmsg = "Failed to open file '" + _fileName + "'";
							_log.Error(errmsg, e);
							SendError(errmsg);
							break;
						}
				
					// Create directory
					} else {

						try {
							VirtualFiles.VirtualFile dir = cc.GetVirtualFile(_fileName);
							if (_preserveTime) {
								// Stored before creation, so an existing directory also receives
								// the time at its E line.
								_directoryTimestamps[dir.GetFullPath()]=_modifiedTime;
							}

							if( !dir.DirectoryExists( cc ) )
							{
								dir.CreateDirectory(cc);
								if (_preserveTime) {
									dir.SetModifiedTime(cc, _modifiedTime);
									_log.Debug("Set modified time on {0} to {1}", new object[]{ _fileName, _modifiedTime.ToString() } );
								}
							} // else DIR already exists

							// Entering the directory makes the following C and D lines resolve
							// inside it.
							cc.ChangeWorkingDirectory(_fileName);

						} catch (Exception e) {
							String errmsg = "Failed to change/create directory '" + _fileName + "'";
							_log.Error(errmsg, e);
							SendError(errmsg);
							break;
						}
					}

					// Send an OK to start of the bulk data transfer
					sendOK();
					// Error paths break before the OK, so the client receives the error message
					// instead.
					break;

				default:
					// Bad command or file mode
					String msg = "Unknown command '" + data + "'";
					_log.Error(msg);
					SendError(msg);
					break;
	
			}
		}

		// Handle receipt of bulk file (etc) data
		private int transferCallback(byte[] @sbyte, int offset, int length) {
			// With no bytes left, the next byte is the sender's trailing zero; it is consumed and
			// parsing returns to command mode.
			if (_bytesRemaining == 0) {
				// Waiting for delimiting zero byte
				_commandMode = true;
				if (@sbyte[offset] == 0) {
					// If the stream is still open, the OK is deferred through _sentOk.
					if (_stream == null) {
						// All data written and confirmed by now...
						sendOK();
					} else {
						// Set the flag. Response will be sent once
						// the file is finished writing
						_sentOk = true;
					}
				} else {
					SendWarning("Confirmation zero byte not found");
				}
				// One byte is consumed even if it was not zero.
				return length - 1;
			}

			// Data arriving with no open file ends the channel; -1 tells handleServerData to stop.
			if (_stream == null) {
				_closePermitted.Set();
				String msg = "No file open for writing data";
				_log.Error(msg);
				SendError(msg);
				ForceClose( -1, new VirtualFileNotFoundException( "No open file" ) );
				return -1;
			}

			// Only copy the data part
			int copyLength = (_bytesRemaining > length) ? length : (int) _bytesRemaining;

			try {
				// Copy at most the bytes still owed, so the trailing zero in the same buffer is
				// left for the next call.
				_bytesRemaining -= copyLength;
				bool finishedFile = _bytesRemaining == 0;

				// Each processed chunk lets a waiting closeAll proceed.
				_closePermitted.Set();

				// Quota is charged before the write, chunk by chunk.
				if( _adjustQuota )
					cc.ChangeQuota( copyLength );

				_bytesTransferred += copyLength;

				// Write data
				_stream.Write(@sbyte, offset, copyLength);

				// Completed writing...
				if (finishedFile) {
					// Close stream and notify file system of file closure
					closeStream(null);

					if (_preserveTime) {
						_uploadFile.SetModifiedTime(cc, _modifiedTime);
						if (_log.DebugEnabled)
							_log.Debug("Set modified time on {0} to {1}", new object[]{_fileName,_modifiedTime.ToString()});
					}
				}

				// A deferred acknowledgement is sent once this chunk has been handled.
				if (_sentOk) {
					sendOK();
				}

			} catch (Exception e) {
				_closePermitted.Set();
				String errmsg = "Failed to write to file '" + _fileName + "'";
				_log.Error(errmsg, e);
				SendError(errmsg);
				ForceClose( -1, e );
			}

			// Returns the bytes not consumed. Example: 5 bytes owed in a 6-byte call returns 1.
			return length - copyLength;
		}


		// Closes file stream and notifies the file system of the closure
		private void closeStream(Exception exception) {
			// Errors during close or notification are only logged as warnings; a second call with
			// no stream does nothing.
			try {
				if (_stream != null) {
					if (_log.DebugEnabled)
						_log.Debug("Closed file stream");
					_stream.Close();
				}
			} catch (Exception e) {
				_log.Warn("Error closing file: " + e.Message );
			}

			try {
				// Hook to allow file system to record data
				if (_stream != null && _uploadFile != null) {
					// Reports the bytes moved and any failure; a null exception means success.
					if (_reading) {
						_uploadFile.NotifyReadStreamClosed(cc, _stream, _bytesTransferred, exception );
					} else {
						_uploadFile.NotifyWriteStreamClosed(cc, _stream, _bytesTransferred, exception );
					}
					_log.Info("Closed file {0} after {1} {2} bytes" ,new object[]{_uploadFile.GetFullPath(),(_reading ? "reading" : "writing"),_bytesTransferred} );
				}
			} catch (Exception e) {
				_log.Warn("Error notifying of stream closure: " + e.Message );
			}
			// A null stream marks "no file open" for transferCallback and for later calls.
			_stream = null;
		}

		/// <summary>
		/// Extended data is only logged.
		/// </summary>
		public void OnExtendedData(int typecode, byte[] data) {
			if (_log.DebugEnabled)
				_log.Debug("OnExtendedData(type=" + typecode + ")");
		}

		/// <summary>
		/// Closes the transfer without sending an exit status.
		/// </summary>
		public void Flush() {
			if (_log.DebugEnabled)
				_log.Debug("OnChannelClosed()");
			closeAll(null);
		}

		/// <summary>
		/// Closes and sends exit status 0 unless the channel is replicated; the channel itself is
		/// not closed here.
		/// </summary>
		public void Connect() {
			_log.Debug("OnChannelEOF()");
			closeAll(null);

			// Tell the client that the transfer finished ok
			if (!_replicated)
				_scpCallback.SendExitStatus(0);
		}

		/// <summary>
		/// Normal end of a source transfer: exit status 0, then the channel closes, except on
		/// replicated channels.
		/// </summary>
		private void closeAll() {
			closeAll(null);

			// Tell client we're done
			if (!_replicated) {
				_scpCallback.SendExitStatus(0);
				_scpCallback.CloseIfOpen();
			}
		}

		/// <summary>
		/// Same as the normal end but with the given status; every call here passes -1.
		/// </summary>
		internal void ForceClose( int status, Exception e ) {
			_log.Info("ForceCloseError(status=" + status + ")");
			closeAll(e);
			// Tell client we're done
			if (!_replicated) {
				_scpCallback.SendExitStatus(status);
				_scpCallback.CloseIfOpen();
			}
		}

		private void closeAll(Exception passedOnException) {
			// Set before the wait, so IsClosed is already true while the close is pending.
			_isClosed = true;
			// Wait for permission to close, but only up to the stalled timeout
			try {
				// The timeout comes from the site's stalled-transfer setting; after it expires the
				// close goes ahead anyway.
				if (!_closePermitted.WaitOne(cc.Site.Configuration.TimeoutStalled, false)) {
					_log.Warn("Failed to receive close permitted signal. Now closing channel");
				}
			} catch (Exception e) {
				_log.Error( "Signal wait failed: {0}" , e , new object[]{e.Message});
			}

			// The exception, if any, is passed on to the file's close notification.
			closeStream(passedOnException);

			// Drops the read buffer once the stream is closed.
			_buf = null;

			if (_log.DebugEnabled)
				_log.Debug("Closed SCP channel");
		}

		/// <summary>
		/// Failures are only logged at debug level.
		/// </summary>
		public void RaiseFailure(Exception e, String msg) {
			if (_log.DebugEnabled)
				_log.Debug(msg, e);
		}

		/// <summary>
		/// Starts the transfer: this is the only place ProcessCommand runs.
		/// </summary>
		public void Disconnect() {
			if (_log.DebugEnabled)
				_log.Debug("SCP ready");
			ProcessCommand(_command);
		}

		/// <summary>
		/// Other packets are only logged.
		/// </summary>
		public void WriteEncoded(byte type, byte[] data, int offset, int length) {
			_log.Debug("OnMiscPacket(" + type + ")");
		}
	}
}
