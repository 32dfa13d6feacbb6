using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Util.Debug;
using Sftp.Attributes;
using Sftp.Streams;
using SftpReceivers;
using SftpClient;
using SftpFiles;
using App.Sftp;
using FtpClient;
using SshReceivers;

namespace EnterpriseDT.Net.Ftp.Ssh
{
    /// <summary>
    /// Adapter class to enable SFTP protocol to be used through the FTPClientInterface interface (i.e. behave like an FTP client).
    /// </summary>
    public class SSHFTPClient : SSHSCPClient
    {
        /// <summary>
        /// Default UMASK.
        /// </summary>
        public const string DEFAULT_UMASK = "0022";

        /// <summary>
        /// Default permissions.
        /// </summary>
        public const string DEFAULT_PERMISSIONS = "0777";

        /// <summary>
        /// These are the SFTP open-flag bits and the status code for a missing file, as the SFTP
        /// protocol defines them.
        /// </summary>
        private const int SSH_FXF_READ = 1;
        private const int SSH_FXF_WRITE = 2;
        private const int SSH_FXF_CREAT = 8;
        private const int SSH_FXF_TRUNC = 16;
        private const int SSH_FX_NO_SUCH_FILE = 2;

        private static Logger log = Logger.GetLogger("SSHFTPClient");

        /// <summary>
        /// The local form of a line end for ASCII transfers. It is swapped with the server
        /// terminator in both directions.
        /// </summary>
        private byte[] lineTerminatorBytes = new byte[] { 13, 10 };
        private string lineTerminator = Convert.ToString((byte)10);
        private int umask;
        private int defaultPermissions;
        private SftpChannelReceiver channelReceiver;
        private SftpSession sftpSession;
        private ISftpSessionHandler sessionHandler;
        private long resumePoint;
        private MultipleFileHandler sendCommandCallbackWorker;
        private Encoding _filenameEncoding = Encoding.UTF8;
        private bool parallelTransferMode = true;
        private LineTerminatorType _serverLineTerminator;

        /// <summary>
        /// Initializes a new instance of the <see cref="SSHFTPClient"/> class.
        /// </summary>
        public SSHFTPClient() : base()
        {
            Initialize();
            // The defaults are parsed as octal: 0022 becomes 18 and 0777 becomes 511.
            umask = Convert.ToInt32(DEFAULT_UMASK, 8);
            defaultPermissions = Convert.ToInt32(DEFAULT_PERMISSIONS, 8);
            // The batch engine calls back into this client, so it is created after the fields
            // above are set.
            sendCommandCallbackWorker = new MultipleFileHandler(this);
        }

        private void Initialize()
        {
            detectTransferMode = true;
            sessionHandler = new ISftpSessionHandler(timeout);
            channelReceiver = new SftpChannelReceiver(sessionHandler);
            KbiPromptSet = channelReceiver;
            KbiPromptSet.SetAuthPrompts(prompts);
        }

        #region Public Methods

        /// <summary>
        /// The character-encoding to use for file-names.
        /// </summary>
        [Description("The character-encoding to use for file-names.")]
        public Encoding FilenameEncoding
        {
            get
            {
                return _filenameEncoding;
            }
            set
            {
                if (value != null)
                {
                    _filenameEncoding = value;
                    // The encoding applies at once on a live session. Connect applies it to later
                    // sessions. A null value is ignored.
                    if (sftpSession != null)
                    {
                        sftpSession.SetCharset(value);
                    }
                }
            }
        }

        override public int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                timeout = value;

                // The timeout goes to the profile and handler for future connections and to the
                // live session for the current one.
                Profile.Timeout = value;
                sessionHandler.Timeout = value;
                if (Session != null)
                {
                    Session.Timeout = timeout;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is connected.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is connected; otherwise, <c>false</c>.
        /// </value>
        override public bool IsConnected
        {
            get
            {
                // A session that exists but is closed counts as disconnected.
                return (sftpSession != null) && (!sftpSession.IsClosed());
            }
        }

        /// <summary>
        /// The type of file transfer to use, i.e. BINARY or ASCII.
        /// </summary>
        [Category("Transfer")]
        [Description("The type of file transfer to use, i.e. BINARY or ASCII.")]
        [DefaultValue(FTPTransferType.BINARY)]
        override public FTPTransferType TransferType
        {
            get
            {
                return transferType;
            }
            set
            {
                transferType = value;
                log.Debug("Set transfer type = " + value);
            }
        }

        /// <summary>
        /// Controls if uploads are performed in parallel mode.
        /// <para>
        /// Default is true.
        /// </para>
        /// </summary>
        [Category("Transfer")]
        [Description("Controls if uploads are performed in parallel mode.")]
        [DefaultValue(false)]
        public bool ParallelTransferMode
        {
            get
            {
                return parallelTransferMode;
            }
            set
            {
                this.parallelTransferMode = value;
            }
        }

        /// <summary>
        /// Gets or sets the UMASK.
        /// </summary>
        /// <value>The UMASK.</value>
        public string UMask
        {
            get
            {
                return PadOctal(umask);
            }
            set
            {
                // The value is parsed as octal, so "0022" becomes 18. Digits outside 0 to 7 throw
                // a FormatException.
                umask = Convert.ToInt32(value, 8);
            }
        }

        /// <summary>
        /// Gets the default permissions.
        /// </summary>
        /// <value>The default permissions.</value>
        public string DefaultPermissions
        {
            get
            {
                return PadOctal(defaultPermissions);
            }
        }

        /// <summary>
        /// List of prompts used for keyboard interactive authentication
        /// </summary>
        [DefaultValue((string)null)]
        [Category("Authentication")]
        [Description("List of prompts used for keyboard interactive authentication")]
        override public SSHAuthPrompt[] KBIPrompts
        {
            get
            {
                return prompts;
            }
            set
            {
                prompts = value;
                KbiPromptSet.SetAuthPrompts(value);
            }
        }


        /// <summary>
        /// Connects to remote host
        /// </summary>
        override public void Connect()
        {
            // A new handler and receiver for each connection mean no state from a previous session
            // carries over. Prompts and timeout are re-applied from fields.
            Initialize();

            CheckConnection(false);

            ValidateAuthSettings(Profile);

            socket = new StandardSocket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp, logTag);

            OnCommandSent(new FTPMessageEventArgs("CONNECT " + remoteIPAddress));

            ProxyConnectorBase info = CreateProxyConnector(socks, _proxySettings);

            ConnectSocket(socket, remoteHost, controlPort, info);

            try
            {
                try
                {
                    Session = SSHSession.Open(Profile, KbiPromptSet, socket.Socket, logTag);
                }
                catch (EnterpriseDT.Net.Ssh.Tallelio.SSHC.SSHAuthenticationException e)
                {
                    throw new SFTPAuthenticationException(e.Message);
                }
                catch (SshConnectException e)
                {
                    throw new SFTPConnectException(e.Message, e.GetErrorCode());
                }
                catch (EnterpriseDT.Net.Ssh.Tallelio.SSHC.SSHException e)
                {
                    throw new SFTPException(e.Message);
                }
                OnReplyReceived(new FTPMessageEventArgs("OK"));
                // This has to run once the session exists, because the Automatic mode needs the
                // server's EOL.
                SetLineTerminator(Session.GetServerEOL());

                OnCommandSent(new FTPMessageEventArgs("OPEN SFTP"));

                // Open a channel for the SFTP
                sftpSession = Session.OpenSFTPChannel(channelReceiver);
                sftpSession.SetMessageHandler(new FTPMessageHandler(RaiseReplyReceived));
                sftpSession.SetTimeout(sessionHandler);
                sftpSession.SetCharset(_filenameEncoding);
                channelReceiver.SFTP = sftpSession;

                DateTime connectTime = DateTime.Now;

                // Polls every 10 ms until the receiver signals. CheckTimeout ends the wait,
                // measured from connectTime.
                while (!channelReceiver.IsEofReceived())
                {
                    log.Info("Waiting for SSH channel to be opened");
                    System.Threading.Thread.Sleep(10);

                    CheckTimeout(connectTime, "Timed out waiting for SSH channel to be opened");
                }

                OnReplyReceived(new FTPMessageEventArgs("OK"));

                log.Debug("SSH channel opened");

                // Execute the init command
                OnCommandSent(new FTPMessageEventArgs("INIT"));
                sftpSession.InitSFTP();
                OnReplyReceived(new FTPMessageEventArgs("OK"));

                log.Debug("Connect() succeeded");

                // The server's initial directory becomes cwd, and every relative path resolves
                // against it.
                cwd = sftpSession.RealPath();
            }
            catch (Exception ex)
            {
                log.Error("Failed to connect - closing connection", ex);
                // Any failure after the socket connects closes it before rethrowing, so a retry
                // starts clean.
                CloseSocket();
                throw;
            }
        }

        internal override ChannelInputStream CreateExecChannel()
        {
            // This uses the SFTP session's channel, so it needs a completed Connect.
            return new ChannelInputStream(sftpSession.GetChannel());
        }

        /// <summary>
        /// The type of line terminator to use. This is used when doing ASCII transfers.
        /// </summary>
        internal LineTerminatorType ServerLineTerminator
        {
            get
            {
                return _serverLineTerminator;
            }
            set
            {
                _serverLineTerminator = value;
            }
        }

        private void SetLineTerminator(string serverLineTerminator)
        {
			// The terminator is fixed at Connect, so changing ServerLineTerminator afterwards
			// takes effect only on the next connection.
			switch (_serverLineTerminator)
			{
				case LineTerminatorType.Automatic:
                    // Automatic detects the Server line terminator
                    lineTerminator = serverLineTerminator;
					break;
				case LineTerminatorType.OldMac:
					lineTerminator = "\r";
					break;				
				case LineTerminatorType.NewMac:
					lineTerminator = "\n";
					break;
				case LineTerminatorType.Unix:
					lineTerminator = "\n";
					break;
				case LineTerminatorType.Windows:
					lineTerminator = "\r\n";
					break;
			}
        }

        /// <summary>
        /// Quit closing all connections.
        /// </summary>
        override public void Quit()
        {
            CheckConnection(true);
            log.Debug("Quit() called");

            OnCommandSent(new FTPMessageEventArgs("QUIT"));

            sftpSession.Close();

            OnReplyReceived(new FTPMessageEventArgs("CLOSED OK"));

            sftpSession = null;
            CloseSocket();
        }

        /// <summary>
        /// Quit closing all connections. Doesn't wait to see if there are any more replies.
        /// </summary>
        override public void QuitImmediately()
        {
            log.Debug("QuitImmediately() called");

            // Unlike Quit, this needs no live connection, so it can be called after a failure.
            if (sftpSession != null)
            {
                sftpSession.CloseImmediately();
            }

            sftpSession = null;
            CloseSocket();
        }
        /// <summary>
        /// Get a file from the server and store it in the given local file.
        /// </summary>
        /// <param name="local">The local file path.</param>
        /// <param name="remote">The remote file path.</param>
        /// <exception cref="FTPException"></exception>
        override public void Get(string local, string remote)
        {
            log.Debug("Get(" + local + "," + remote + ")");

            lastFileTransferred = remote;
            if (Directory.Exists(local))
            {
                local = Path.Combine(local, remote);
                log.Debug("Setting local path to " + local);
            }

            FileInfo f = new FileInfo(local);
            if (f.Exists)
            {
                if ((f.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    throw new SFTPException(f.FullName + " is readonly - cannot write");
                }

                // See if we are resuming
                if (resume)
                {
                    // A resumePoint of 0 means no explicit offset, so the local file length is
                    // used. ResumeDownload(0) therefore behaves the same as Resume().
                    if (resumePoint == 0)
                    {
                        // RESUME the transfer
                        this.resumePoint = f.Length;
                    }
                    else
                    {
                        log.Debug("Resume marker already set explicitly: " + this.resumePoint);
                    }
                }
                else
                {
                    resumePoint = 0;
                }
            }

            // Create the necessary file mode
            FileMode fileMode = resume ? FileMode.Append : FileMode.Create;

            // Open the output stream
            FileStream stream = new FileStream(f.FullName, fileMode, FileAccess.Write, FileShare.Read);

            // Because localFile is non-null, the overload below owns this stream and closes it,
            // including on failure.
            Get(stream, local, remote);
        }


        /// <summary>
        /// Get a file from the server and store it in the given stream.
        /// </summary>
        /// <param name="local">The output stream.</param>
		/// <param name="localFile">The local file name (null if put to Stream).</param>
        /// <param name="remote">The remote file path.</param>
        /// <exception cref="FTPException"></exception>
        internal override void Get(Stream local, string localFile, string remote)
        {
            CheckConnection(true);
            lastFileTransferred = remote;
            SftpFileAttributes attrs = null;
            Stream input = null;
            Exception exc = null;

            try
            {
                string remoteFile = ResolveRemotePath(remote);

                OnCommandSent(new FTPMessageEventArgs("RETR " + remoteFile));

                // Get the source file size (for monitoring)
                attrs = GetRemoteFileInformation(remoteFile);

                // Open the remote file for reading
                input = new SftpFileStream(sftpSession.OpenFile(remoteFile, SSH_FXF_READ, null), attrs.Size);

                // The remote stream is positioned past the resumed prefix. The local stream was
                // opened in Append mode, so both sides line up.
                if (resume && resumePoint > 0)
                {
                    log.Debug("Resuming get transfer => skipping " + resumePoint + " bytes");
                    input.Seek(resumePoint, SeekOrigin.Begin);
                }
                else
                {
                    resumePoint = 0;
                }

				// Notify transfer started
				if (localFile != null)
				{
					TransferEventArgs e = new TransferEventArgs(localFile, remote, TransferDirection.DOWNLOAD, transferType);
					OnTransferStartedEx(e);
					// Overwrite the local file path as these may have been
					// changed by the standard transfer event handlers.
					localFile = e.LocalFilePath;
				}
				else
				{
					OnTransferStartedEx(new TransferEventArgs(local, remote, TransferDirection.DOWNLOAD, transferType));
				}


                if (TransferType.Equals(FTPTransferType.ASCII))
                {
                    // Perform the transfer
                    DoAsciiTransfer(input, local,
                        System.Text.Encoding.ASCII.GetBytes(lineTerminator),
                        lineTerminatorBytes,
                        TransferDirection.DOWNLOAD, remote);
                }
                else
                {
                    // Perform the transfer
                    DoBinaryTransfer(input,
                        local,
                        TransferDirection.DOWNLOAD,
                        remote,
                        resumePoint);
                }
            }
            catch (Exception e)
            {
                exc = e;
            }
            finally
            {
                // Clean up
                resume = false;
                // The resume settings apply to a single transfer and are cleared whether it
                // succeeds or fails.
                resumePoint = 0;
                // Close the input stream
                try
                {
                    if (input != null)
                    {
                        input.Close();
                    }
                }
                catch (Exception closeException)
                {
                    log.Error("Failed to close input stream in Get()", closeException);
                }

				// Close the output stream
				try
				{
					if (local != null)
					{
						// A caller-supplied stream (localFile null) is closed only when
						// closeStreamsAfterTransfer is set. Streams opened by this class are
						// always closed.
						if (closeStreamsAfterTransfer || localFile != null)
						{
							local.Close();
						}
					}
				}
				catch (Exception closeException)
				{
					log.Error("Failed to close output stream in Get()", closeException);
				}

                // The exception is rethrown only after both streams are closed, so the partial
                // local file can be deleted.
                if (exc != null)
                {
                    log.Error("Caught exception", exc);
					// The path used here may be the one a TransferStarted handler set.
					if (deleteOnFailure && localFile != null)
					{
						FileInfo fileInfo = new FileInfo(localFile);
						fileInfo.Delete();
					}
                    throw exc;
                }

				if (localFile != null)
				{
					OnTransferCompleteEx(new TransferEventArgs(localFile, remote, TransferDirection.DOWNLOAD, transferType));
				}
				else
				{
					OnTransferCompleteEx(new TransferEventArgs(local, remote, TransferDirection.DOWNLOAD, transferType));
				}
				OnReplyReceived(new FTPMessageEventArgs("OK"));
            }
        }


        /// <summary>
        /// Put a file onto the remote host with the same name.
        /// </summary>
        /// <param name="localPath">The local file path.</param>
        /// <param name="remoteFile">The remote file path.</param>
        /// <exception cref="FTPException"></exception>
        override public void Put(string localPath, string remoteFile)
        {
            Put(localPath, remoteFile, false);
        }

        /// <summary>
        /// Put a file to the server, using the given file-name.
        /// </summary>
        /// <param name="local">The local file path.</param>
        /// <param name="remote">The remote file path.</param>
        /// <param name="append">If true, and the remote file already exists, then the local file is appended to it.</param>
        /// <exception cref="FTPException"></exception>
        override public void Put(string local, string remote, bool append)
        {
            FileInfo localFile = new FileInfo(local);

            log.Debug("Put(" + localFile.FullName + "," + remote + ")");

            lastFileTransferred = remote;
            Stream input = null;

            // Open the input stream
            try
            {
                // The local file is opened before any remote call, so a missing file fails without
                // contacting the server. The new exception carries only the message.
                input = new FileStream(localFile.FullName, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception ex)
            {
                string errMsg = "Failed to open file '" + local + "'";
                log.Error(errMsg, ex);
                throw new FTPException(errMsg);
            }

            try
            {
                // See if remote path refers to a directory
                SftpFileAttributes attrs = GetRemoteFileInformation(remote);
                // If the remote path is an existing directory, the local file name is added. For
                // example, "/up" and "a.txt" give "/up/a.txt".
                if (attrs.IsDirectory())
                {
                    // We need to add the local filename to the remote path to put
                    // the file into the remote path directory.
                    remote = remote + (remote.EndsWith("/") ? "" : "/") + localFile.Name;
                }
            }
            catch (SFTPException e)
            {
                // A failed lookup is treated as "does not exist", and the path is used as given.
                log.Debug("Catching and ignoring exception: " + e.Message);
                // Remote path probably doesn't exist - this is ok
                // as we'll handle it below
            }

            DoPut(input, local, remote, append);
        }


        /// <summary>
        /// Put a stream onto the remote server with the same name.
        /// </summary>
        /// <param name="input">The stream to send.</param>
        /// <param name="remote">The remote file.</param>
        /// <exception cref="FTPException"></exception>
        override public long Put(Stream input, string remote)
        {
            return Put(input, remote, false);
        }


        /// <summary>
        /// Put a stream to the server, using the given file-name.
        /// </summary>
        /// <param name="input">The stream to send.</param>
		/// <param name="remote">The remote file name.</param>
        /// <param name="append">If true, and the remote file already exists, then the local file is appended to it.</param>
        /// <exception cref="FTPException"></exception>
        override public long Put(Stream input, string remote, bool append)
        {
            return DoPut(input, null, remote, append);
        }

		/// <summary>
        /// Put a byte array onto the remote server with the same name.
        /// </summary>
        /// <param name="bytes">The byte array to send.</param>
        /// <param name="remote">The remote file.</param>
        /// <exception cref="FTPException"></exception>
        override public void Put(byte[] bytes, string remote)
        {
            Put(bytes, remote, false);
        }


		/// <summary>
        /// Put a byte array to the server, using the given file-name.
        /// </summary>
        /// <param name="bytes">The byte array to send.</param>
		/// <param name="remote">The remote file name.</param>
        /// <param name="append">If true, and the remote file already exists, then the local file is appended to it.</param>
        /// <exception cref="FTPException"></exception>
        override public void Put(byte[] bytes, string remote, bool append)
        {
			MemoryStream stream = new MemoryStream(bytes);
			DoPut(stream, null, remote, append);

        }

		/// <summary>
		/// Performs the put.
		/// </summary>
		/// <param name="input">The input.</param>
		/// <param name="localFile">The local file.</param>
		/// <param name="remote">The remote.</param>
		/// <param name="append">if set to <c>true</c> [append].</param>
		/// <returns></returns>
		private long DoPut(Stream input, string localFile, string remote, bool append)
        {
            CheckConnection(true);

            lastFileTransferred = remote;
            // Resolve to the correct remote file name
            string remoteFile = ResolveRemotePath(remote);
            log.Debug("Remote path=" + remoteFile);


            string cmd = append ? "APPE " : "STOR ";

            OnCommandSent(new FTPMessageEventArgs(cmd + remoteFile));

            Stream output = null;

            // Open the output stream
            resumePoint = 0;
            int permissions = 0;
            try
            {
                try
                {
                    // See if we are resuming from an existing remote file
                    SftpFileAttributes attrs = GetRemoteFileInformation(remoteFile);
                    // The remote size is kept only when resuming. In every other case resumePoint
                    // goes back to 0 and the file is truncated or appended as 'append' says.
                    resumePoint = attrs.Size;
                    if (resume && resumePoint > 0)
                    {
                        // Cause the output to be opened in append mode
                        append = true;
                        log.Debug("Resuming at resumepoint=" + resumePoint);
                    }
                    else
                    {
                        this.resumePoint = 0;
                    }

                    // Opening file mode
                    int openMode = 0;

                    // If not appending the file will be created if necessary and truncated
                    if (!append)
                    {
                        // In append mode no CREAT or TRUNC flag is sent, so the remote file must
                        // already exist.
                        openMode = SSH_FXF_CREAT | SSH_FXF_TRUNC;
                    }

                    SftpFileAttributes sftpAttrs = new SftpFileAttributes();
                    // Overwriting an existing file reuses its current permissions. 'permissions'
                    // also records the mode that the chmod step after the upload checks against.
                    sftpAttrs.Permissions = permissions = attrs.Permissions;

                    RemoteFileEntry open = null;
                    try
                    {
                        open = sftpSession.OpenFile(remoteFile, openMode | SSH_FXF_WRITE, sftpAttrs);
                    }
                    catch (SFTPException e)
                    {
                        log.Warn("Failed to open file. Trying again with null attributes: " + e.Message);

                        // Some servers reject attributes on open. The retry without attributes
                        // leaves the mode to the server, and the chmod after the upload corrects
                        // it.
                        open = sftpSession.OpenFile(remoteFile, openMode | SSH_FXF_WRITE, null);
                    }
                    // Open the output stream
                    output = new WriteStream(parallelTransferMode, open, append);
                    // On resume the local input skips the bytes already on the server, so the
                    // input stream must support Seek. A non-seekable stream throws here.
                    if (resume && resumePoint > 0)
                    {
                        input.Seek(resumePoint, SeekOrigin.Begin);
                    }
                }
                catch (SFTPException e)
                {
                    // Any SFTPException above lands here, whether from the lookup or from both
                    // open attempts on an existing file. Either way the file is then created and
                    // truncated.
                    log.Debug("Catching and ignoring exception: " + e.Message);

                    // OK - assume remote file doesn't exist - we'll create a new one
                    // Open the output stream
                    SftpFileAttributes sftpAttrs = new SftpFileAttributes();
                    // A new file gets the default permissions with the umask bits cleared. With
                    // the defaults this is 0777 & ~0022 = 0755, i.e. 511 & ~18 = 493.
                    sftpAttrs.Permissions = permissions = defaultPermissions & ~umask;
                    RemoteFileEntry open = null;
                    try
                    {
                        open = sftpSession.OpenFile(remoteFile,
                                                                SSH_FXF_CREAT |
                                                                SSH_FXF_TRUNC |
                                                                SSH_FXF_WRITE, sftpAttrs);
                    }
                    catch (SFTPException e2)
                    {
                        log.Warn("Failed to open file. Trying again with null attributes: " + e2.Message);

                        open = sftpSession.OpenFile(remoteFile,
                                                                SSH_FXF_CREAT |
                                                                SSH_FXF_TRUNC |
                                                                SSH_FXF_WRITE, null);
                    }
                    output = new WriteStream(parallelTransferMode, open, false);
                }

                // Events for a stream upload carry the stream, because there is no local path.
                if (localFile != null)
                {
                    // Notify transfer started
                    OnTransferStartedEx(new TransferEventArgs(localFile, remote, TransferDirection.UPLOAD, transferType));
                }
                else
                {
                    OnTransferStartedEx(new TransferEventArgs(input, remote, TransferDirection.UPLOAD, transferType));
                }

                if (TransferType.Equals(FTPTransferType.ASCII))
                {
                    // Perform the transfer
                    DoAsciiTransfer(input, output,
                        lineTerminatorBytes,
                        System.Text.Encoding.ASCII.GetBytes(lineTerminator),
                        TransferDirection.UPLOAD, remote);
                }
                else
                {
                    // Perform the transfer
                    DoBinaryTransfer(input,
                        output,
                        TransferDirection.UPLOAD,
                        remote,
                        resumePoint);
                }
            }
            finally
            {
                // Clean up
                resumePoint = 0;
                resume = false;

                // Close the output stream
                try
                {
                    if (output != null)
                    {
                        output.Close();
                    }
                }
                catch (SFTPException e)
                {
                    // A failure closing the remote stream propagates, unlike the other close
                    // errors. The completion events and the chmod below are then skipped.
                    log.Error("Failed to close output stream in put(): " + e.Message);
                    throw e;
                }
                catch (Exception closeException)
                {
                    log.Error("Failed to close output stream in put()", closeException);
                }

                // Close the input stream
                try
                {
                    if (input != null)
                    {
                        if (closeStreamsAfterTransfer || localFile != null)
                        {
                            input.Close();
                        }
                    }
                }
                catch (Exception closeException)
                {
                    log.Error("Failed to close input stream in put()", closeException);
                }
            }

            if (localFile != null)
            {
                OnTransferCompleteEx(new TransferEventArgs(localFile, remote, TransferDirection.UPLOAD, transferType));
            }
            else
            {
                OnTransferCompleteEx(new TransferEventArgs(input, remote, TransferDirection.UPLOAD, transferType));
            }
            OnReplyReceived(new FTPMessageEventArgs("OK"));

            // The chmod runs only when the server's mode differs from the intended one. Any
            // failure is only logged, and the step can be turned off with SSHDisableChmodAfterPut.
            if ((compatFlags & SecureFTPCompatibilityFlags.SSHDisableChmodAfterPut) == 0)
            {
                // Perform a chmod operation to set the expected
                // file permissions.
                try
                {
                    // We need to skip this operation if the server doesn't behave as we expect
                    int perms = GetRemoteFileInformation(remote).Permissions;
                    if (permissions != perms)
                    {
                        ChMod(permissions, remoteFile);
                    }
                }
                catch (Exception e)
                {
                    log.Warn("Could not chmod remote file (" + e.Message + ") - skipping");
                }
            }

            // This is the count written in this call alone. It excludes a resumed prefix and, in
            // ASCII mode, is the converted length.
            return lastBytesTransferred;
        }


        /// <summary>
        /// Change the current working directory to the one above.
        /// </summary>
        /// <exception cref="FTPException"></exception>
        override public void CdUp()
        {
            ChDir("..");
        }


        /// <summary>
        /// change current working directory.
        /// </summary>
        /// <param name="dir">Directory to change to.</param>
        /// <exception cref="FTPException"></exception>
        override public void ChDir(string dir)
        {
            CheckConnection(true);

            log.Debug("ChDir(" + dir + ")");

            OnCommandSent(new FTPMessageEventArgs("CD " + dir));


            string remotePath;
            // An empty directory name means the current directory. "." is passed to the server
            // without joining it to cwd.
            if (dir == "")
            {
                remotePath = ".";
            }
            else
            {
                remotePath = ResolveRemotePath(dir);
            }
            RemoteFileEntry entry = sftpSession.LookupEntry(remotePath);

            // cwd holds the server's canonical form, so ".." and symbolic links are collapsed.
            remotePath = entry.GetFullPath();
            log.Debug("ChDir(actual=" + remotePath + ")");

            // Perform the change work
            sftpSession.ChangeDir(entry.GetContents());

            // cwd changes only after the server accepts the change.
            cwd = remotePath;
            OnReplyReceived(new FTPMessageEventArgs("OK"));

        }

        /// <summary>
        /// Gets the file-names in the current working directory.
        /// </summary>
        /// <returns>The file names.</returns>
        /// <exception cref="FTPException"></exception>
        override public string[] Dir()
        {
            return Dir((string)null);
        }


        /// <summary>
        /// Gets the requested file-names from the server.
        /// </summary>
		/// <param name="dirname">The name of the directory to list.</param>
		/// <param name="full">True to retrieve full directory listing.</param>
		/// <returns>The list of file names.</returns>
        /// <exception cref="FTPException"></exception>
		override public string[] Dir(string dirname, bool full)
		{

			CheckConnection(true);
			
			// Dir lists "." and DirDetails lists "". Both resolve to cwd.
			if (dirname == null)
			{
				dirname = ".";
			}


			ArrayList items = DoDir(dirname, null);

			// Build String array of file names
			string[] names = new string[items.Count];
			for (int i = 0; i < items.Count; i++) 
			{
				FTPFile f = (FTPFile)items[i];
				
				if (full) 
				{
					names[i] = f.Raw;
				} 
				else 
				{
					names[i] = f.Name;
				}
			}
				
			return names;
		}

        /// <summary>
		/// Gets the requested file-names from the server.
        /// </summary>
		/// <param name="dirname">The name of the directory to list.</param>
		/// <returns>The list of file names.</returns>
        /// <exception cref="FTPException"></exception>
        override public string[] Dir(string dirname)
        {
            return Dir(dirname, false);
        }

        /// <summary>
        /// Gets the requested file-names from the server with details about the remote file system.
        /// </summary>
		/// <param name="dirname">The name of the directory to list.</param>
		/// <returns>The list of details.</returns>
        /// <exception cref="FTPException"></exception>
        override public FTPFile[] DirDetails(string dirname)
        {
            return DirDetails(dirname, (FTPFileCallback)null);
        }


        /// <summary>
        /// Gets the file-details in the current working directory.
        /// </summary>
        /// <returns>The file details.</returns>
        /// <exception cref="FTPException"></exception>
        override public FTPFile[] DirDetails()
		{
			return DirDetails((string) null);
		}




        /// <summary>
        /// Gets the requested file-details from the server.
        /// </summary>
		/// <param name="dirname">The name of the directory to list.</param>
        /// <param name="dirListCallback"></param>
		/// <returns>The list of details.</returns>
        /// <exception cref="FTPException"></exception>
        private ArrayList DoDir(string dirname, FTPFileCallback dirListCallback)
        {
            ArrayList ret = new ArrayList();

            // We need to handle wildcards
            if (HasWildcards(dirname))
            {
                string wildcard = dirname;
                string path = "";
                int sepPos = -1;

                int pos = dirname.LastIndexOf('/');
                sepPos = pos;
                if ((pos > 0) && (sepPos < dirname.Length))
                {
                    wildcard = dirname.Substring(sepPos = sepPos + 1);
                    path = dirname.Substring(0, (dirname.Length - wildcard.Length));
                }

                // List the contents of the directory
				ArrayList files = ListDir(path, dirListCallback);
				WildcardFilter filter = new WildcardFilter(wildcard);

				for (int i = 0; i < files.Count; i++) 
				{
					FTPFile file = (FTPFile)files[i];

					if (filter.Accept(file.Name)) 
					{
						ret.Add(file);
					}					
				}
            }
            else
            {
                // No wildcard, so see if this is a directory and list the contents, or
				// just return the single file.
				try
				{
					// If this fails, the path is taken to be a file. If GetFileEntry also fails,
					// its exception replaces the first one.
					ret = ListDir(dirname, dirListCallback);
				}
				catch (Exception)
				{
					// Assume exception caused because path points to a file
					ret.Add(ToFTPFile(dirname, GetFileEntry(dirname)));
				}
            }


			return ret;
        }

        /// <summary>
        /// Check is a path is going to involve wildcards
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>True if contains wildcards.</returns>
        private bool HasWildcards(string path)
        {
            for (int i = 0; i < WildcardFilter.WILDCARDS.Length; i++)
            {
                if (path.IndexOf(WildcardFilter.WILDCARDS[i]) >= 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the entry of a single remote file.
        /// </summary>
        /// <param name="path">The path to the file.</param>
        /// <returns>The file entry.</returns>
        private RemoteFileEntry GetFileEntry(string path)
        {
            string resolvedPath = ResolveRemotePath(path);
            // Resolve to a canonical name (i.e. get rid of any . or .. directories)
            string realPath = sftpSession.RealPath(resolvedPath);
            // The path is canonicalised first, so the returned entry's path has no "." or "..".
            SftpFileAttributes attrs = sftpSession.LookupPath(realPath);
            return new RemoteFileEntry(realPath, attrs, sftpSession);
        }

        /// <summary>
        /// Gets the requested file-details from the server.
        /// </summary>
		/// <param name="dirname">The name of the directory to list.</param>
        /// <param name="dirListCallback"></param>
		/// <returns>The list of details.</returns>
        /// <exception cref="FTPException"></exception>
		private ArrayList ListDir(string dirname, FTPFileCallback dirListCallback)
		{
			string resolvedDirname = ResolveRemotePath(dirname);
			// Resolve to a canonical name (i.e. get rid of any . or .. directories)
			string realPath = sftpSession.RealPath(resolvedDirname);

			// Only the canonical path is needed to open the directory, so no attributes are
			// supplied.
			RemoteFileEntry dir = new RemoteFileEntry(realPath, (SftpFileAttributes)null, sftpSession);


            return DoDir(dir, dirListCallback);
        }
        /// <summary>
        /// Gets the requested file-details from the server.
        /// </summary>
		/// <param name="dir">The directory to list.</param>
        /// <param name="dirListCallback"></param>
		/// <returns>The list of details.</returns>
        /// <exception cref="FTPException"></exception>
        private ArrayList DoDir(RemoteFileEntry dir, FTPFileCallback dirListCallback)
		{
			OnCommandSent(new FTPMessageEventArgs("LIST " + dir.GetFullPath()));

			// Open the dir
			sftpSession.OpenDir(dir);

			// Read the entries
			ArrayList ret = new ArrayList();

			lastBytesTransferred = 0;

			long numSinceLastUpdate = 0;

			int this_time = 0;
			ArrayList entries = new ArrayList();
			// ReadDir returns -1 at the end of the listing. 'entries' is reused and cleared after
			// each batch.
			while((this_time = sftpSession.ReadDir(dir, entries)) != -1) 
			{
				for (int i = 0; i < entries.Count; i++) 
				{
                    RemoteFileEntry entry = (RemoteFileEntry) entries[i];

					FTPFile f = ToFTPFile(dir.GetFullPath(), entry);
					
					ret.Add(f);
			        if (dirListCallback != null)
			        {
			            dirListCallback(f);
			        }
				}

                entries.Clear();

				lastBytesTransferred += this_time;

				numSinceLastUpdate += this_time;
				// Interim listing progress is sent only when enabled and no cancel is pending.
				// Cancel does not stop the listing itself.
				if (transferNotifyListings && !cancelTransfer && numSinceLastUpdate >= monitorInterval) 
				{
					OnBytesTransferred(new BytesTransferredEventArgs(dir.GetFullPath(), lastBytesTransferred, 0));
					numSinceLastUpdate = 0;
				}
			}
			// Close the remote dir
			dir.Close();

			// If notification of the transfer is required, then we need to notify one last time
			if(transferNotifyListings)
				OnBytesTransferred(new BytesTransferredEventArgs(dir.GetFullPath(), lastBytesTransferred, 0));

			OnReplyReceived(new FTPMessageEventArgs("OK"));

			return ret;
		}


        /// <summary>
        /// Make a directory on the remote server.
        /// </summary>
        /// <param name="dir">The directory to be created.</param>
        /// <exception cref="FTPException"></exception>
        override public void MkDir(string dir)
        {
            CheckConnection(true);

            string remoteFile = ResolveRemotePath(dir);

            OnCommandSent(new FTPMessageEventArgs("MKD " + remoteFile));

            // Create the new directory
            sftpSession.MakeDir(remoteFile);

            OnReplyReceived(new FTPMessageEventArgs("OK"));

            // Now Chmod the new directory to the default permissions
            try
            {
                // With the defaults, 0777 ^ 0022 gives 0755. A failed chmod does not undo the new
                // directory.
                ChMod(defaultPermissions ^ umask, remoteFile);
            }
            catch (Exception e)
            {
                log.Warn("Could not chmod remote directory (" + e.Message + ") - skipping");
            }
        }


        /// <summary>
        /// Get the current working directory
        /// </summary>
        /// <returns>The current working directory.</returns>
        override public string Pwd()
        {
            CheckConnection(true);

            return cwd;
        }

        /// <summary>
        /// Remove a directory on the remote server.
        /// </summary>
        /// <param name="path">The path to the directory to remove.</param>
        /// <exception cref="FTPException"></exception>
        override public void RmDir(string path)
        {
            CheckConnection(true);

            // Resolve to the correct remote file name
            string remoteFile = ResolveRemotePath(path);

            OnCommandSent(new FTPMessageEventArgs("RMD " + remoteFile));

            SftpFileAttributes attrs = sftpSession.LookupPath(remoteFile);

            // The type is checked first, at the cost of an extra lookup, so a file is never
            // removed through RmDir.
            if (attrs.IsDirectory())
            {
                // Delete the directory
                sftpSession.RemoveDir(remoteFile);
            }
            else
            {
                throw new SFTPException(path + " : is not a directory");
            }

            OnReplyReceived(new FTPMessageEventArgs("OK"));
        }

        /// <summary>
        /// Change the permissions of a file.
        /// </summary>
        /// <param name="permissions">The new permissions.</param>
        /// <param name="path">The path to the file to have the new permissions.</param>
        /// <exception cref="FTPException"></exception>
        public void ChMod(int permissions, string path)
        {
            CheckConnection(true);

            log.Debug("ChMod(" + Convert.ToString(permissions, 8) + "," + path + ")");

            // Need to resolve the remote path
            string remote = ResolveRemotePath(path);

            OnCommandSent(new FTPMessageEventArgs("CHMOD " + Convert.ToString(permissions, 8) + " " + remote));

            log.Debug("Chmod(actual=" + remote + ")");

            // Perform the change work
            sftpSession.SetPermissions(remote, permissions);

            OnReplyReceived(new FTPMessageEventArgs("OK"));
        }

        /// <summary>
        /// Changes the owner.
        /// </summary>
        /// <param name="ownerID">The owner ID to set.</param>
        /// <param name="path">The path.</param>
        public void ChangeOwner(int ownerID, string path)
        {
            CheckConnection(true);

            log.Debug("ChangeOwner(" + ownerID + "," + path + ")");

            // Need to resolve the remote path
            string remote = ResolveRemotePath(path);

            OnCommandSent(new FTPMessageEventArgs("CHOWN " + ownerID + " " + remote));

            log.Debug("ChangeOwner(actual=" + remote + ")");

            // Perform the change work
            sftpSession.SetOwner(remote, ownerID);

            OnReplyReceived(new FTPMessageEventArgs("OK"));
        }

        /// <summary>
        /// Changes the group.
        /// </summary>
        /// <param name="groupID">The group ID to set.</param>
        /// <param name="path">The path to file/folder.</param>
        public void ChangeGroup(int groupID, string path)
        {
            CheckConnection(true);

            log.Debug("ChangeGroup(" + groupID + "," + path + ")");

            // Need to resolve the remote path
            string remote = ResolveRemotePath(path);

            OnCommandSent(new FTPMessageEventArgs("CHGRP " + groupID + " " + remote));

            log.Debug("ChangeGroup(actual=" + remote + ")");

            // Perform the change work
            sftpSession.SetGroup(remote, groupID);

            OnReplyReceived(new FTPMessageEventArgs("OK"));
        }

        /// <summary>
        /// Creates a symbolic link.
        /// </summary>
        /// <param name="path">The path of the link to create.</param>
        /// <param name="link">The path the link points to.</param>
        /// <exception cref="FTPException"></exception>
        public void CreateSymbolicLink(string path, string link)
        {
            CheckConnection(true);

            log.Debug("CreateSymbolicLink(" + path + "," + link + ")");

            string remotePath = ResolveRemotePath(path);
            ResolveRemotePath(link);

            // The target is sent as given: the server stores it in the link, and a relative
            // target is then read from the link's folder.
            sftpSession.CreateLink(remotePath, link);
        }



        /// <summary>
        /// Delete a file on the remote server.
        /// </summary>
        /// <param name="path">The file to delete.</param>
        /// <exception cref="FTPException"></exception>
        override public void Delete(string path)
        {
            CheckConnection(true);

            string remoteFile = ResolveRemotePath(path);

            OnCommandSent(new FTPMessageEventArgs("DELE " + remoteFile));

            SftpFileAttributes attrs = sftpSession.LookupPath(remoteFile);

            // Directories are refused here. RmDir is the way to remove them.
            if (attrs.IsDirectory())
            {
                throw new SFTPException("Can't delete a directory using Delete()");
            }

            // Delete the file
            sftpSession.Remove(remoteFile);

            OnReplyReceived(new FTPMessageEventArgs("OK"));
        }

        /// <summary>
        /// Resolves a remote path on the server.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>Resolved path.</returns>
        /// <exception cref="FTPException"></exception>
        internal string ResolveServerPath(string path)
        {
            CheckConnection(true);
            return sftpSession.ResolvePath(path);
        }

        /// <summary>
        /// Get the modified time of a file.
        /// </summary>
        /// <param name="path">The path to the file.</param>
        /// <returns>The modified date time.</returns>
        override public DateTime ModTime(string path)
        {
            CheckConnection(true);

            log.Debug("ModTime('" + path + "')");
            // Resolve remote path
            string remoteFile = ResolveRemotePath(path);

            OnCommandSent(new FTPMessageEventArgs("MDTM " + remoteFile));

            // Perform the operation
            SftpFileAttributes attrs = sftpSession.LookupPath(remoteFile);

            OnReplyReceived(new FTPMessageEventArgs("OK"));

            DateTime dt = SftpFileAttributes.UnixEpoch.AddSeconds((double)attrs.GetModifyTime());
            // The server value is in seconds since the Unix epoch (UTC) and is returned in local
            // time.
            return TimeZone.CurrentTimeZone.ToLocalTime(dt);

        }

        /// <summary>
        /// Set the modified time of a file.
        /// </summary>
        /// <param name="path">The path to the file to have its modification time set.</param>
        /// <param name="modTime">The modified time.</param>
        /// <exception cref="FTPException"></exception>
        override public void SetModTime(string path, DateTime modTime)
        {
            CheckConnection(true);

            log.Debug("SetModTime('" + path + "')");
            // Resolve remote path
            string remoteFile = ResolveRemotePath(path);

            // Lookup the file first so we can keep the same access time
            SftpFileAttributes attrs = sftpSession.LookupPath(remoteFile);

            OnCommandSent(new FTPMessageEventArgs("MDTM " + remoteFile));

            DateTime utcMdTm = TimeZone.CurrentTimeZone.ToUniversalTime(modTime);
            SftpFileAttributes sftpAttrs = new SftpFileAttributes();
            // Fractional seconds are truncated. For example, 2000-01-01T00:00:00Z becomes
            // 946684800.
            sftpAttrs.SetModifyTime((int)(utcMdTm - SftpFileAttributes.UnixEpoch).TotalSeconds);
            sftpAttrs.SetAccessTime(attrs.GetAccessTime());
            sftpSession.SetAttributes(remoteFile, sftpAttrs);

            OnReplyReceived(new FTPMessageEventArgs("OK"));
        }



        /// <summary>
        /// Rename the file on the ftp host.
        /// </summary>
        /// <param name="from">The source file-name.</param>
        /// <param name="to">The target file-name.</param>
        /// <exception cref="FTPException"></exception>
        override public void Rename(string from, string to)
        {
            CheckConnection(true);

            log.Debug("Rename('" + from + "'=>'" + to + "')");

            string remoteSrc = ResolveRemotePath(from);
            string remoteDest = ResolveRemotePath(to);

            OnCommandSent(new FTPMessageEventArgs("REN " + remoteSrc + " " + remoteDest));

            // Perform the rename
            sftpSession.Rename(remoteSrc, remoteDest);

            OnReplyReceived(new FTPMessageEventArgs("OK"));
        }

        /// <summary>
        /// Checks if a remote path exists.
        /// </summary>
        /// <param name="path">The path to check.</param>
        /// <returns>True if the path exists, false if it doesn't.</returns>
        override public bool Exists(string path)
        {
            try
            {
                CheckConnection(true);

                log.Debug("Exists('" + path + "')");
                // Resolve remote path
                string remoteFile = ResolveRemotePath(path);

                OnCommandSent(new FTPMessageEventArgs("ATTR " + remoteFile));

                // Perform the operation
                sftpSession.LookupPath(remoteFile);

                OnReplyReceived(new FTPMessageEventArgs("OK"));
                return true;
            }
            catch (FileTransferException e)
			{
				// Only "no such file" (2) yields false. Other errors, such as permission denied,
				// are rethrown after the error reply is reported.
				if (e.ReplyCode == SSH_FX_NO_SUCH_FILE)
				{
					OnReplyReceived(new FTPMessageEventArgs("OK"));
					return false;
				}

				OnReplyReceived(new FTPMessageEventArgs("ERROR - " + e.Message));
				throw;
            }
        }


        /// <summary>
        /// Get the size of a file.
        /// </summary>
        /// <param name="path">The path to the file.</param>
        /// <returns>The size of the file.</returns>
        override public long Size(string path)
        {
            CheckConnection(true);

            log.Debug("Size('" + path + "')");
            // Resolve remote path
            string remoteFile = ResolveRemotePath(path);

            OnCommandSent(new FTPMessageEventArgs("ATTR " + remoteFile));

            try
            {
                // Perform the operation
                SftpFileAttributes attrs = sftpSession.LookupPath(remoteFile);

                OnReplyReceived(new FTPMessageEventArgs("OK"));

                return attrs.Size;
            }
            catch (Exception e)
            {
                // The failure is reported as a reply before it is rethrown.
                OnReplyReceived(new FTPMessageEventArgs("ERROR - " + e.Message));
                throw e;
            }
        }

        /// <summary>
        /// Resume the next file transfer from where the last one stopped.
        /// ONLY BINARY TRANSFER IS SUPPORTED FOR RESUME FUNCTIONALITY.
        /// </summary>
        /// <exception cref="FTPException"></exception>
        override public void Resume()
        {
            // Line-ending conversion changes lengths, so byte offsets on the two sides would not
            // match in ASCII mode.
            if (TransferType.Equals(FTPTransferType.ASCII))
            {
                throw new SFTPException("Resume only supported for BINARY transfers");
            }

            resume = true;
        }


        /// <summary>
        /// Resume the next get, from the position specified.
        /// </summary>
        /// <param name="offset">The position to resume from.</param>
        /// <exception cref="FTPException"></exception>
        override public void ResumeDownload(long offset)
        {
            Resume();

            if (offset < 0)
            {
                throw new SFTPException("Offset must be >= 0");
            }

            // Get uses this offset instead of the local file length. Put ignores it and always
            // resumes from the remote size.
            resumePoint = offset;
        }

        /// <summary>
        /// Get/set the amount of transfers to perform before sleeping.
        /// </summary>
        public override int CountBeforeSleep
        {
            get
            {
                return this.sendCommandCallbackWorker.CountBeforeSleep;
            }
            set
            {
                this.sendCommandCallbackWorker.CountBeforeSleep = value;
            }
        }

        /// <summary>
        /// True to enable Sleep functionality, false to disable
        /// </summary>
        public override bool SleepEnabled
        {
            get
            {
                return this.sendCommandCallbackWorker.SleepEnabled;
            }
            set
            {
                this.sendCommandCallbackWorker.SleepEnabled = value;
            }
        }

        /// <summary>
        /// Get/set the sleeping time in milliseconds
        /// </summary>
        public override int SleepTime
        {
            get
            {
                return this.sendCommandCallbackWorker.SleepTime;
            }
            set
            {
                this.sendCommandCallbackWorker.SleepTime = value;
            }
        }

        public override bool DetectTransferMode
        {
            get
            {
                return this.detectTransferMode;
            }
            set
            {
                this.detectTransferMode = value;
            }
        }

        #region Dir Methods
        /// <summary>
        /// Gets the requested file-details from the server.
        /// </summary>
        /// <param name="directory">The name of the directory to list.</param>
        /// <param name="includeSubdirectories">True to include subdirectories.</param>
        /// <returns>The list of details.</returns>
        /// <exception cref="FTPException"></exception>
        override public FTPFile[] DirDetails(string directory, bool includeSubdirectories)
        {
            if (includeSubdirectories)
            {
                // A recursive listing goes through the batch engine. A non-recursive one lists
                // only this level.
                return sendCommandCallbackWorker.DirDetails(directory);
            }
            else
            {
                return DirDetails(directory);
            }
        }

        /// <summary>
        /// Gets the requested file-details from the server.
        /// </summary>
        /// <param name="dirname">The name of the directory to list.</param>
        /// <param name="dirListCallback">A callback to be informed of each line of the dir listing.</param>
        /// <returns>The list of details.</returns>
        override public FTPFile[] DirDetails(string dirname, FTPFileCallback dirListCallback)
        {
            CheckConnection(true);

            if (dirname == null)
            {
                dirname = "";
            }

            ArrayList items = DoDir(dirname, dirListCallback);

            return (FTPFile[])items.ToArray(typeof(FTPFile));

        }


        private FTPFile ToFTPFile(string parent, RemoteFileEntry entry)
        {
            SftpFileAttributes attrs = entry.GetAttributes();
            DateTime time = attrs.GetModifyDate();

            FTPFile ret = new FTPFile(-1, entry.GetLongName(), entry.GetFileName(), attrs.Size, attrs.IsDirectory(), ref time);
            ret.Owner = attrs.User;
            ret.Group = attrs.Group;
            ret.Path = entry.GetFullPath();
            ret.Permissions = attrs.GetPermissionString();
            ret.Link = attrs.IsSymbolicLink();
            // Each symbolic link costs one more ReadLink call to the server.
            if (attrs.IsSymbolicLink())
            {
                // With an empty parent the name alone is used, and it resolves against cwd.
                string path = (parent.Length > 0 ? parent + "/" + entry.GetFileName() : entry.GetFileName());
                // Resolve the target of the link
                ret.LinkedName = GetSymbolicLinkTarget(path);
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// Delete all the files in the current working directory that match the wildcard
        /// </summary>
        /// <param name="wildcard">The wildcard to use.</param>
        override public void MultipleDelete(string wildcard)
        {
            sendCommandCallbackWorker.DeleteFilesCurrentDir(wildcard);
        }

        /// <summary>
        /// Delete all the files in the current working directory that match the filter
        /// </summary>
        /// <param name="filter">The filter to use.</param>
        override public void MultipleDelete(FileFilter filter)
        {
            sendCommandCallbackWorker.DeleteFilesCurrentDir(filter);
        }

        /// <summary>
        /// Deletes files.
        /// </summary>
        /// <param name="remoteDir">The remote dir to process.</param>
        /// <param name="wildcard">The wildcard to use.</param>
        /// <param name="recurse">if set to <c>true</c> [recurse].</param>
        override public void MultipleDelete(string remoteDir, string wildcard, bool recurse)
        {
            sendCommandCallbackWorker.DeleteFiles(remoteDir, wildcard, recurse);
        }

        /// <summary>
        /// Deletes files.
        /// </summary>
        /// <param name="remoteDir">The remote dir to process.</param>
        /// <param name="filter">The filter to use.</param>
        /// <param name="recurse">if set to <c>true</c> [recurse].</param>
        override public void MultipleDelete(string remoteDir, FileFilter filter, bool recurse)
        {
            sendCommandCallbackWorker.DeleteFiles(remoteDir, filter, recurse);
        }

        /// <summary>
        /// Deletes the directories.
        /// </summary>
        /// <param name="remoteDir">The remote dir.</param>
        override public void MultipleDeleteDirectories(string remoteDir)
        {
            sendCommandCallbackWorker.Delete(remoteDir);
        }

        override public void MultiplePut(string localDir, string wildcard)
        {
            // The batch operations pass detectTransferMode, so the transfer type may be picked per
            // file instead of taken from TransferType.
            sendCommandCallbackWorker.PutFilesIntoCurrentDir(localDir, wildcard, detectTransferMode);
        }

        /// <summary>
        /// Uploads all matching files from the local directory to the remote directory.
        /// TransferType must have been set before calling this method.
        /// </summary>
        /// <param name="localDir">The name and path of the local directory to use.</param>
        /// <param name="filter">The filter to use.</param>
        override public void MultiplePut(string localDir, FileFilter filter)
        {
            sendCommandCallbackWorker.PutFilesIntoCurrentDir(localDir, filter, detectTransferMode);
        }

        override public void MultiplePut(string localDir, string remoteDir, string wildcard, bool recurse)
        {
            sendCommandCallbackWorker.Put(localDir, remoteDir, wildcard, detectTransferMode, recurse);
        }

        /// <summary>
        /// Uploads files
        /// </summary>
        /// <param name="localDir">The local dir.</param>
        /// <param name="remoteDir">The remote dir.</param>
        /// <param name="filter">The filter to use.</param>
        /// <param name="recurse">if set to <c>true</c> [recurse].</param>
        override public void MultiplePut(string localDir, string remoteDir, FileFilter filter, bool recurse)
        {
            sendCommandCallbackWorker.Put(localDir, remoteDir, filter, detectTransferMode, recurse);
        }

        /// <summary>
        /// Gets all the matching files from the current remote working directory and put them into the 
        /// local directory. TransferType must have been set before calling this method..
        /// </summary>
        /// <param name="localDir">The name of the local directory to put files into.</param>
        /// <param name="wildcard">The wildcard to use.</param>
        override public void MultipleGet(string localDir, string wildcard)
        {
            sendCommandCallbackWorker.GetFilesFromCurrentDir(localDir, wildcard, detectTransferMode);
        }

        /// <summary>
        /// Downloads all matching files from the current remote working directory to the 
        /// local directory. TransferType must have been set before calling this method.
        /// </summary>
        /// <param name="localDir">The name and path of the local directory to use.</param>
        /// <param name="filter">The filter to use.</param>
        override public void MultipleGet(string localDir, FileFilter filter)
        {
            sendCommandCallbackWorker.GetFilesFromCurrentDir(localDir, filter, detectTransferMode);
        }

        /// <summary>
        /// Downloads remote files.
        /// </summary>
        /// <param name="localDir">The local dir.</param>
        /// <param name="remoteDir">The remote dir.</param>
        /// <param name="wildcard">The wildcard to use.</param>
        /// <param name="recurse">if set to <c>true</c> [recurse].</param>
        override public void MultipleGet(string localDir, string remoteDir, string wildcard, bool recurse)
        {
            sendCommandCallbackWorker.Get(localDir, remoteDir, wildcard, detectTransferMode, recurse);
        }

        /// <summary>
        /// Downloads remote files.
        /// </summary>
        /// <param name="localDir">The local dir.</param>
        /// <param name="remoteDir">The remote dir.</param>
        /// <param name="filter">The filter to use.</param>
        /// <param name="recurse">if set to <c>true</c> [recurse].</param>
        override public void MultipleGet(string localDir, string remoteDir, FileFilter filter, bool recurse)
        {
            sendCommandCallbackWorker.Get(localDir, remoteDir, filter, detectTransferMode, recurse);
        }

        /// <summary>
        /// Tests the connection.
        /// </summary>
        /// <returns>True if connection is alive.</returns>
        override public bool TestConnection()
        {
            if (!IsConnected)
            {
                return false;
            }

            try
            {
                // Just check the working directory
                sftpSession.RealPath();
                return true;
            }
            catch (Exception)
            {
                // After a failed probe the connection is dropped without waiting for replies.
                // Errors while closing are swallowed, so the result is just false.
                try
                {
					// Close the connection immediately as some servers are likely to be waiting for reply to get closed down
					QuitImmediately();

                }
                catch (Exception)
                {
                }
                return false;
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Performs the transfer.
        /// </summary>
		/// <param name="input">The input.</param>
		/// <param name="output">The output.</param>
		/// <param name="type">The direction of the transfer.</param>
        /// <param name="remoteFile">The remote file.</param>
        /// <param name="resumePoint">The point the transfer resumes from.</param>
		/// <returns></returns>
		private long DoBinaryTransfer(Stream input, Stream output, TransferDirection type, string remoteFile, long resumePoint)
        {            
            lastBytesTransferred = 0;

            // Create the buffer to store the bytes in
            byte[] buffer = new byte[this.transferBufferSize];

            // Read the entire buffer
            int this_time;

            long numSinceLastUpdate = 0;

            // This clears a cancel request left from before the transfer started.
            cancelTransfer = false;

            if (throttler != null)
            {
                throttler.Reset();
            }

            while ((this_time = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                if (cancelTransfer)
                {
                    log.Info("Transfer has been cancelled by client request");
                    // The event carries the local-side stream: the input for uploads, the output
                    // for downloads.
                    OnTransferCancelled(new TransferEventArgs(type.Equals(TransferDirection.UPLOAD) ? input : output,
                                                              remoteFile, type, transferType));
                    throw new FTPTransferCancelledException("Transfer cancelled.", lastBytesTransferred);
                }

                // Write the data
                output.Write(buffer, 0, this_time);

                lastBytesTransferred += this_time;

                numSinceLastUpdate += this_time;

                if (throttler != null)
                {
                    throttler.ThrottleTransfer(lastBytesTransferred);
                }

                // The event fires only when more than monitorInterval bytes have passed since the
                // last one.
                if (numSinceLastUpdate > monitorInterval)
                {
                    // Notify
                    numSinceLastUpdate = 0;
                    // resumePoint is passed so listeners can add the skipped prefix to this
                    // session's count.
                    OnBytesTransferred(new BytesTransferredEventArgs(remoteFile, lastBytesTransferred, resumePoint));
                }
            }

            return lastBytesTransferred;
        }

        /// <summary>
        /// Performs the ascii transfer.
        /// </summary>
		/// <param name="input">The input.</param>
		/// <param name="output">The output.</param>
        /// <param name="fromSeq">The original token byte.</param>
        /// <param name="toSeq">The replacement token byte.</param>
		/// <param name="type">The direction of the transfer.</param>
		/// <param name="remoteFile">The remote file.</param>
		/// <returns></returns>
		private long DoAsciiTransfer(Stream input, Stream output, byte[] fromSeq, byte[] toSeq, TransferDirection type, string remoteFile)
		{
            // The buffer starts at twice the read size because replacement can lengthen the data.
            // For example, LF to CRLF turns 4096 LFs into 8192 bytes.
            using (MemoryStream mem = new MemoryStream(this.transferBufferSize*2))
            {
                lastBytesTransferred = 0;
                long numSinceLastUpdate = 0;

                byte[] buffer = new byte[this.transferBufferSize];

                int matchCount = 0;
                byte[] matchBuffer = new byte[fromSeq.Length];

                int this_time;

                cancelTransfer = false;
                if (this.throttler != null)
                {
                    throttler.Reset();
                }

                // The cancel flag is checked only after a read returns data. The chunk just read
                // is discarded rather than written.
                while ((this_time = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (cancelTransfer)
                    {
                        log.Info("Transfer has been cancelled by client request");
                        OnTransferCancelled(new TransferEventArgs(type.Equals(TransferDirection.UPLOAD) ? input : output,
                                                                  remoteFile, type, transferType));
                        throw new FTPTransferCancelledException("Transfer cancelled.", lastBytesTransferred);
                    }

                    // Build the converted buffer
                    mem.Seek(0, SeekOrigin.Begin);
                    mem.SetLength(0);
                    int j;
                    for (j = 0; j < this_time; j++)
                    {
                        // Match state is kept in matchCount and matchBuffer, and it carries over
                        // between reads. A sequence split across two reads, for example CR at the
                        // end of one buffer and LF at the start of the next, is still replaced.
                        // Download passes the server terminator as fromSeq and CRLF as toSeq;
                        // upload passes them the other way round.
                        if (buffer[j] == fromSeq[matchCount])
                        {
                            // They match so far
                            matchBuffer[matchCount] = buffer[j];
                            matchCount++;
                            if (matchCount == fromSeq.Length)
                            {
                                // We've matched the fromSeq so write out the toSeq
                                mem.Write(toSeq, 0, toSeq.Length);
                                matchCount = 0;
                            }
                        }
                        else
                        {
                            // Not matching
                            if (matchCount > 0)
                            {
                                // Write out what has matched to this point
                                mem.Write(matchBuffer, 0, matchCount);
                            }
                            mem.WriteByte(buffer[j]);
                            matchCount = 0;
                        }
                    }

                    // Progress and lastBytesTransferred count converted bytes, not bytes read.
                    // With fromSeq {13,10} and toSeq {10}, the input "a\r\nb" is 4 bytes read and
                    // 3 counted.
                    byte[] convBuffer = mem.ToArray();
                    lastBytesTransferred += convBuffer.Length;

                    numSinceLastUpdate += convBuffer.Length;

                    // Write the data
                    output.Write(convBuffer, 0, convBuffer.Length);

                    if (throttler != null)
                    {
                        throttler.ThrottleTransfer(lastBytesTransferred);
                    }

                    if (numSinceLastUpdate > monitorInterval)
                    {
                        // Notify
                        numSinceLastUpdate = 0;
                        OnBytesTransferred(new BytesTransferredEventArgs(remoteFile, lastBytesTransferred, 0));
                    }
                }

                // A partial match still pending when input ends is written out as it stands. It is
                // counted here because it never went through the in-loop counters.
                if (matchCount > 0)
                {
                    // write out what has matched to this point
                    output.Write(matchBuffer, 0, matchCount);
                    lastBytesTransferred += matchCount;
                }

                return lastBytesTransferred;
            }
		}

        /// <summary>
        /// Gets the symbolic link target of a given link.
        /// </summary>
        /// <param name="link">The symbolic link.</param>
        /// <returns>Target of the link.</returns>
        /// <exception cref="FTPException"></exception>
        public string GetSymbolicLinkTarget(string link)
        {
            log.Debug("Getting link target for '" + link + "'");
            // Resolve remote path
            string remoteFile = ResolveRemotePath(link);
            log.Debug("Resolved link: " + remoteFile);
            // Perform the operation
            string dest = sftpSession.ReadLink(remoteFile);
            log.Debug("Link target: " + dest);
            return dest;
        }

        /// <summary>
        /// Looks up the remote filename
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>File information.</returns>
        /// <exception cref="FTPException"></exception>
        private SftpFileAttributes GetRemoteFileInformation(string path)
        {
            CheckConnection(true);

            // Resolve remote path
            string remoteFile = ResolveRemotePath(path);

            // Perform the operation
            return sftpSession.LookupPath(remoteFile);
        }

        /// <summary>
        /// Resolve a remote path into something more concrete.
        /// </summary>
        /// <param name="path">The remote path.</param>
        /// <returns>The resolved path.</returns>
        private string ResolveRemotePath(string path)
        {
            log.Debug("ResolveRemotePath('" + path + "'); [cwd='" + cwd + "']");
            string remoteFile = path;
            // Relative paths are joined to cwd. With cwd "/home/u": "docs/" gives "/home/u/docs",
            // while "" and "." both give "/home/u". The path must not be null.
            if (!path.StartsWith("/"))
            {
                remoteFile = cwd + (cwd.EndsWith("/") ? "" : "/") + path;
            }
            // A trailing "/." is dropped, and "/." itself becomes "/". ".." is left for the server
            // to resolve.
            if (remoteFile.EndsWith("/."))
            {
                if (remoteFile.Equals("/."))
                {
                    remoteFile = "/";
                }
                else
                {
                    remoteFile = remoteFile.Substring(0, remoteFile.Length - 2);
                }
            }
            else if (remoteFile.EndsWith("/") && remoteFile.Length > 1)
            {
                // A single trailing slash is dropped except for the root, so "/" stays "/".
                remoteFile = remoteFile.Substring(0, remoteFile.Length - 1);
            }
            log.Debug("Resolved to '" + remoteFile + "'");
            return remoteFile;
        }

        /// <summary>
        /// Pads the octal number to 4 places.
        /// </summary>
        /// <param name="permissions">The octal number.</param>
        /// <returns>Padded permissions to 4 places.</returns>
        private string PadOctal(int permissions)
        {
            // Pads to at least 4 octal digits, so 18 gives "22" and then "0022", and 493 gives
            // "0755". Longer values are not cut.
            string ret = Convert.ToString(permissions, 8);
            StringBuilder b = new StringBuilder();
            for (int i = ret.Length; i < 4; i++)
            {
                b.Append("0");
            }
            b.Append(ret);

            return b.ToString();
        }
        #endregion
    }
}
