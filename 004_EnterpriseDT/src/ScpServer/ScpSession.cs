using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Util.IO;
using EnterpriseDT.Util.Debug;
using FtpFileFilters;

namespace ScpServer
{
    /// <summary>
    /// Encapsulates an SCP server channel.
    /// <para>This class is used to handle all requests from an SCP client and
    /// perform the corresponding file operations</para>
    /// </summary>
    class ScpSession : SSHChannel
    {

        // SCP protocol response codes
        private static readonly int CONFIRM_OK = 0;
        private static readonly int CONFIRM_WARN = 1;
        private static readonly int CONFIRM_ERROR = 2;

        // The root of the SCP directory tree. 
        // This is needed to protect against sending files outside this directory
        // from the SCP command line
        private static readonly string SCP_ROOT = "~";

        // Buffer size for transfers
        private static readonly int TRANSFER_BUFFER_SIZE = 16384;

        // The current channel request (or null if not initialized)
        private SShRequest channelRequest;

        // The session
        private Session session;

        // Is this to be open in the shell? (as opposed to a command being specified)
        private bool launchedFromShell;

        // Tokens of command
        private string[] command;

        // Tells whether shutdown has already begun
        private bool shutdownStarted;

        // The SSH command sent
        private string sshCommand;


        // The remote source or targets from an SCP download or upload
        // respectively
        private bool source;

        // Must the target be a directory?
        private bool directoryTarget;

        // Recursive?
        private bool recursive;

        // Verbose mode?
        private bool verbose;

        // Directory depth
        private int currentDepth;

        // The SCP name from the command
        private string name;

        // Waiting for command
        private bool waitingForCommand;

        // File length to transfer
        private long ffilelength;

        // Bytes of the current file still to be written
        private long totalBytesToWrite;

        // The name of the file to be created. file requested to upload.
        private string targetOrFileName;

        // Single file else expect directory to upload
        private string singleFileTarget;

        // The current target path
        private StringBuilder currentTarget;

        // Set when the end-of-file confirmation arrives while a write is still pending
        private bool isWriteCompleted;

        // The state of the protocol state machine
        private TransferState state;

        // The current source file node
        private FileNode lastSourceInfo;

        // The input stream
        private Stream currentInputStream;
        

        // Write complete signal
        private System.Threading.ManualResetEvent writeComplete = new System.Threading.ManualResetEvent(true);

        // Close permitted signal
        private System.Threading.ManualResetEvent closePermitted = new System.Threading.ManualResetEvent(true);

        // Guards the end-of-file confirmation against the closing of the write stream
        private readonly object endOfFileLock = new object();

        // Logging object
        private Logger log = Logger.GetLogger("SCPServer");

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="command">the command to execute</param>
        /// <param name="channel">the SSH channel in which to execute the command</param>
        /// <param name="session">the FTP session associated to the channel</param>
        /// <param name="launchedFromShell">whether this command was launched from the shell</param>
        internal ScpSession(string command, SShRequest channel, Session session,
            bool launchedFromShell)
        {
            this.sshCommand = command;
            this.channelRequest = channel;
            this.session = session;
            this.launchedFromShell = launchedFromShell;

            // Set defaults
            this.source = true;
            this.directoryTarget = false;
            this.recursive = false;
            this.verbose = false;
            this.currentDepth = 0;
            this.waitingForCommand = true;
            this.ffilelength = 0;
            this.totalBytesToWrite = 0;

            this.currentTarget = new StringBuilder();
            this.state = TransferState.START;
        }

        #region Protocol public methods

        // ----- SCP protocol public methods -----

        /// <summary>
        /// The command arguments.
        /// </summary>
        internal string[] Arguments
        {
            get
            {
                return this.command;
            }
            set
            {
                this.command = value;
            }
        }

        /// <summary>
        /// Whether shutdown has already begun.
        /// </summary>
        internal bool IsClosing
        {
            get
            {
                return this.shutdownStarted;
            }
        }

        /// <summary>
        /// Processes the command sent by client.
        /// </summary>
        /// <param name="sshCommand"></param>
        private void processCommand(string sshCommand)
        {
            // Get the command information
            log.Debug("Command: " + sshCommand);
            // Splitting on an empty separator array splits on any whitespace, so a run of spaces
            // yields empty tokens, and a name containing spaces ends up split into several
            // arguments with only the last kept as the name.
            String[] args = sshCommand.Trim().Split(new char[0]);

            // At least the program name, one option and the path are needed, e.g. "scp -t dir";
            // with fewer there is no option to decide the transfer direction.
            if (args.Length < 3)
            {
                const string err = "Invalid command";
                SendError(err);
                return;
            }

            int i = 1;

            // The last token is always taken as the name, so options are only looked for between
            // the program name and the path; unknown options are ignored without error.
            for (; i < args.Length - 1; i++)
            {
                if (args[i] == "-f")
                {
                    source = true;
                }
                else if (args[i] == "-t")
                {
                    source = false;
                }
                else if (args[i] == "-d")
                {
                    directoryTarget = true;
                }
                else if (args[i] == "-r")
                {
                    recursive = true;
                }
                else if (args[i] == "-v")
                {
                    verbose = true;
                }
            }
            this.name = args[args.Length - 1];
            log.Debug("Name='" + name + "'");

            // A leading "~" is removed so the path is treated as relative to the user's home; e.g.
            // "~/docs/a.txt" becomes "docs/a.txt" and "~" alone becomes empty.
            if (name.StartsWith(SCP_ROOT))
            {
                name = name.Substring(SCP_ROOT.Length);
                if (name.StartsWith("/"))
                { // Path is relative to the user home directory

                    name = name.Substring(1);

                }

            }

            VirtualPath vpath = session.ParsePath(name);

            if (source)
            { // Copy from server
                if (recursive)
                {
                    // A recursive request naming a plain file falls back to a single-file send, so
                    // "-r" on a file behaves like a normal copy.
                    if (vpath.FileExists(session))
                    {
                        log.Debug("File exists - setting to non-recursive");
                        recursive = false;
                    }
                    else if (!vpath.DirectoryExists(session))
                    {
                        string err = "No such directory " + name;
                        log.Error(err);
                        SendError(err);
                        ForceCloseError(-1);
                        return;
                    }

                }

                // Set cwd to parent dir
                VirtualPath pathToDownload = vpath.GetParent(session);
                // The working directory is moved to the parent so that later lookups can use bare
                // names, e.g. "docs/a.txt" is then resolved as "a.txt" inside "docs".
                if (pathToDownload.DirectoryExists(session))
                {

                    session.ChangeWorkingDirectory(pathToDownload.FullPath);
                    log.Debug("Change directory to '" + pathToDownload.FullPath + "'");
                    String filename = vpath.Name;
                    // Target will be the first file or directory to transfer
                    this.lastSourceInfo = new FileNode(new VirtualFileInfo(filename), null);
                    if (recursive)
                    { 

                        // ie. we are downloading /foodir/* - first send a /foodir message

                        this.state = TransferState.SEND_DIR;

                    }
                    else
                    {
                        // Single file or wildcard - expand a wildcard into
                        // the matching files within the directory
                        

                        if (this.lastSourceInfo.IsWildcard()
                            && !renewListTreeExceptDirectory(this.lastSourceInfo))
                        {
                            string err = "No such file " + this.lastSourceInfo.FileInfo().Name;
                            log.Error(err);
                            SendError(err);
                            ForceCloseError(-1);
                            return;
                        }

                        this.state = TransferState.SEND_FILE;

                    }
                }
                else
                {
                    string err = "No such directory " + pathToDownload.RelativePath;
                    log.Error(err);
                    SendError(err);
                    ForceCloseError(-1);
                    return;
                }
                return;
            }

            // else its an upload (remote target set)
            bool targetIsDir = vpath.DirectoryExists(session);

            // Uploading into an existing directory, or with "-d", needs no single target name;
            // each incoming C or D line then supplies its own name.
            if (directoryTarget || targetIsDir)
            { // Make the target the current directory
                // With "-d" but no such directory the error is sent without closing, unlike the
                // download paths, so the channel stays open.
                if (targetIsDir)
                {
                    session.ChangeWorkingDirectory(name);
                    log.Debug("Change directory to '" + name + "'");
                    ForceCloseOk();
                }
                else
                {
                    string err = "No such directory " + name;
                    log.Error(err);
                    SendError(err);
                    return;
                }
            }
            else
            { // Must be intended as the destination file - change to parent dir

                VirtualPath pathToUpload = vpath.GetParent(session);

                if (pathToUpload.DirectoryExists(session))
                {
                    // Change to parent dir

                    session.ChangeWorkingDirectory(pathToUpload.RelativePath);
                    log.Debug("Change directory to '" + pathToUpload.FullPath + "'");
                    // Now have server ack the ready to receive, should mention only
                    // the filename

                    this.singleFileTarget = vpath.Name;
                    // The zero byte tells the client the server is ready for the first C, D or T
                    // line.
                    ForceCloseOk();
                }
                else
                {
                    string err = "No such directory " + pathToUpload.RelativePath;
                    log.Error(err);
                    SendError(err);
                    return;
                }
            }
        }

        /// <summary>
        /// Expands a wildcard node into the matching files of the current directory.
        /// </summary>
        /// <param name="file"></param>
        /// <returns>true if any file matched</returns>
        private bool renewListTreeExceptDirectory(FileNode file)
        {
            try
            {
                // The listing is taken from the current working directory, which processCommand
                // has already set to the wildcard's parent.
                List<VirtualFileInfo> infos = session.Fs.GetFileInfos(session, null);
                List<FileNode> inFiles = new List<FileNode>();
                WildcardMatcher matcher = new WildcardMatcher();

                foreach (VirtualFileInfo vfi in infos)
                {
                    // Directories are skipped, so a wildcard without "-r" only ever sends plain
                    // files.
                    if (!vfi.IsDirectory && matcher.Match(file.FileInfo().Name, vfi.Name))
                    {
                        inFiles.Add(new FileNode(vfi, file));

                    }

                }


                file.SetChildren(inFiles);
                return file.Children().Count > 0;

            }
            catch (Exception e)
            {
                string msg = "Failed to read '" + file.FileInfo().Name + "'";
                log.Error(msg, e);
                return false;
            }
        }

        /// <summary>
        /// Sends the header of the current file, or of the first file matched
        /// by a wildcard.
        /// </summary>
        private void navigateToFirstFileOfNextDir()
        {
            if (this.lastSourceInfo.IsWildcard())
            {
                // For a wildcard the header is for the first remaining match; sendFileData removes
                // that match after starting its data, keeping the header and data paired.
                SendFileContents(this.lastSourceInfo.Children()[0].FileInfo().Name);
            }
            else
            {
                SendFileContents(this.lastSourceInfo.FileInfo().Name);
            }
        }

        /// <summary>
        /// Sends the header of the specified file.
        /// </summary>
        /// <param name="name"></param>
        private void SendFileContents(string name)
        {
            VirtualPath file = session.ParsePath(name);


            if (file.FileExists(session))
            {
                log.Debug("Sending file '" + file.Name + "'");

                // The header is "C", a fixed mode of 0644, the length and the name, e.g. "C0644
                // 1024 a.txt\n"; the client replies with a zero byte before data is sent.
                string msg = "C0644 " + file.Length(session) + " " + file.Name + "\n";
                channelRequest.SendData(Encoding.ASCII.GetBytes(msg));

                this.state = TransferState.SEND_FILE_DATA;
            }
            else
            {
                string msg = "File does not exist: " + file.RelativePath;
                log.Error(msg);
                SendError(msg);
                ForceCloseError(-1);
            }
        }

        /// <summary>
        /// Sends the header of the current directory.
        /// </summary>
        private void sendDirContents()
        {
            VirtualPath dir = session.ParsePath(this.lastSourceInfo.FileInfo().Name);

            if (dir.DirectoryExists(session))
            {
                log.Debug("Sending dir '" + dir.Name + "'");

                // Directories are announced with length 0 and the same fixed mode; their entries
                // follow and an "E" line closes them.
                string msg = "D0755 0 " + dir.Name + "\n";
                channelRequest.SendData(Encoding.ASCII.GetBytes(msg));

                this.state = TransferState.SEND_DIR_CONTENTS;
            }
            else
            {
                string msg = "Directory does not exist: " + dir.RelativePath;
                log.Error(msg);
                SendError(msg);
                ForceCloseError(-1);
            }
        }

        /// <summary>
        /// Sends a zero byte indicating everything ok.
        /// </summary>
        private void ForceCloseOk()
        {
            log.Debug("Sending ok");

            byte[] buf = new byte[1];
            buf[0] = (byte)CONFIRM_OK;
            channelRequest.SendData(buf);
            // Every ok resets the flag, so an end-of-file zero byte only triggers a later ok from
            // the write callback when it arrives after this point.
            this.isWriteCompleted = false;
        }

        /// <summary>
        /// Sends a warning message to the client.
        /// </summary>
        /// <param name="msg"></param>
        private void SendWarn(string msg)
        {
            SendMessage(CONFIRM_WARN, msg);
        }

        /// <summary>
        /// Sends an error message to the client.
        /// </summary>
        /// <param name="msg"></param>
        internal void SendError(string msg)
        {
            SendMessage(CONFIRM_ERROR, msg);
        }

        /// <summary>
        /// Notifies of error or warn.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="msg"></param>
        private void SendMessage(int type, string msg)
        {
            log.Debug("Send msg (" + msg + ")");

            byte[] s = Encoding.ASCII.GetBytes(msg);
            // The message is framed as one type byte, the ASCII text and a trailing newline, e.g.
            // an error "x" becomes 2, 'x', '\n'.
            byte[] buf = new byte[1 + s.Length + 1];
            buf[0] = (byte)type;
            Buffer.BlockCopy(s, 0, buf, 1, s.Length);
            buf[buf.Length - 1] = (byte)'\n';
            channelRequest.SendData(buf);
        }

        #endregion

        #region State machine

        /// <summary>
        /// Called by the SSHChannelController when data is available.
        /// </summary>
        /// <param name="data">the incoming data</param>
        /// <param name="offset">the offset within the data array</param>
        /// <param name="count">the number of bytes of data</param>
        public void OnDataReceived(byte[] data, int offset, int count)
        {
            // When this server is the copy source the client only sends acknowledgements, so data
            // is read as status bytes; otherwise it is upload data and commands.
            if (source)
            {
                handleUpload(data, offset, count);
            }
            else
            {
                handleDownload(data, offset, count);
            }
        }

        /// <summary>
        /// Handles upload (server -> client).
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        private void handleUpload(byte[] data, int offset, int count)
        {
            // Each incoming chunk is treated as a single status byte followed by an optional
            // message; any other bytes in the same chunk are not read as further acknowledgements.
            int c = data[offset++];
            count--;

            // A zero byte acknowledges the last header or data, and the state says what to send
            // next.
            if (c == 0)
            {
                if (this.state == TransferState.SEND_FILE)
                {
                    // ok to send, for example from first file
                    navigateToFirstFileOfNextDir();

                }
                else if (this.state == TransferState.SEND_DIR)
                {
                    // drilling down directories
                    sendDirContents();

                }
                else if (this.state == TransferState.SEND_FILE_DATA) 
                {
                    // file header accepted - now send the data
                    sendFileData();

                }
                else if (this.state == TransferState.SEND_DIR_CONTENTS)
                {
                    // directory header accepted - now send its entries
                    sendDirEntries();

                }
                else if (this.state == TransferState.SENDING_BUFFER_COMPLETE
                    || this.state == TransferState.EOT)
                {
                    // Move on to the next file or directory, sending E
                    // at the end of each (sub) directory

                    sendEndOfDir();

                }

            }
            else
            {

                // Otherwise it is an error
                if (count > 0)
                {
                    string msg = Encoding.ASCII.GetString(data, offset, count).Trim();

                    if (msg.Length > 0)
                    {
                        if (c == CONFIRM_WARN)
                        {
                            log.Warn(msg);
                        }
                        else
                        {
                            log.Error(msg);
                        }

                    }
                    ForceCloseError(-1);


                }

            }
        }

        /// <summary>
        /// Sends the entries of the current directory, changing into it.
        /// </summary>
        private void sendDirEntries()
        {
            try
            {
                VirtualPath dir = session.ParsePath(this.lastSourceInfo.FileInfo().Name);
                List<VirtualFileInfo> infos = dir.GetFileInfos(session, null);
                // Children are kept as a tree so sendEndOfDir can step to the next sibling and
                // climb back with "..".
                this.lastSourceInfo.SetChildren(mapVirtualFileInfos(this.lastSourceInfo, infos));

                if (this.lastSourceInfo.Children().Count > 0)
                {
                    // The working directory follows the tree, so each child is opened by its bare
                    // name.
                    session.ChangeWorkingDirectory(this.lastSourceInfo.FileInfo().Name);
                    this.lastSourceInfo = this.lastSourceInfo.Children()[0];

                    if (this.lastSourceInfo.FileInfo().IsDirectory)
                    {
                        sendDirContents();
                    }
                    else
                    {
                        navigateToFirstFileOfNextDir();
                    }
                }
                else
                {
                    // An empty directory is closed at once with "E" so the client receives a
                    // matching header and end pair.
                    sendEndE();
                }
            }
            catch (Exception e)
            {
                string msg = "Error sending directory '" + this.lastSourceInfo.FileInfo().Name + "'";
                log.Error(msg, e);
                SendError(msg);
                ForceCloseError(-1);
            }
        }

        /// <summary>
        /// Sends the data of the current file, or of the next file matched
        /// by a wildcard.
        /// </summary>
        private void sendFileData()
        {
            // Only one match is taken per call; the rest stay in Children() for sendEndOfDir to
            // pick up.
            if (this.lastSourceInfo.IsWildcard())
            {
                passBufferToClient(this.lastSourceInfo.Children()[0].FileInfo().Name);
                this.lastSourceInfo.Children().RemoveAt(0);
                return;
            }
            passBufferToClient(this.lastSourceInfo.FileInfo().Name);
        }

        /// <summary>
        /// Starts sending the contents of the specified file.
        /// </summary>
        /// <param name="name"></param>
        private void passBufferToClient(string name)
        {
            // The state is set before the read starts so an acknowledgement arriving during the
            // transfer falls through without a match.
            this.state = TransferState.SENDING_BUFFER;
            VirtualPath file = session.ParsePath(name);

            try
            {
                byte[] buffer = new byte[TRANSFER_BUFFER_SIZE];
                this.currentInputStream = file.GetReadStream(session);

                this.currentInputStream.BeginRead(buffer, 0, buffer.Length,
                    new AsyncCallback(sendDataCallback), buffer);
                

            }
            catch (Exception e)
            {
                string msg = "Error reading file '" + name + "'";
                log.Error(msg, e);
                closeFileStream();

                SendError(msg);
                ForceCloseError(-1);
            }
        }

        /// <summary>
        /// Called back to continue sending data.
        /// </summary>
        /// <param name="asyncResult"></param>
        private void sendDataCallback(IAsyncResult asyncResult)
        {
            int readState;

            try
            {
                readState = currentInputStream.EndRead(asyncResult);
                if (readState > 0)
                {
                    byte[] dataBuffer = (byte[])asyncResult.AsyncState;
                    channelRequest.SendData(dataBuffer, 0, readState);
                    // A new buffer is used for each read so the next read cannot overwrite bytes
                    // still queued for sending.
                    dataBuffer = new byte[TRANSFER_BUFFER_SIZE];

                    currentInputStream.BeginRead(dataBuffer, 0, dataBuffer.Length,
                        new AsyncCallback(sendDataCallback), dataBuffer);

                }
                else
                {
                    closeFileStream();
                    // After the last data block a zero byte marks end of file; the client's reply
                    // then moves on through sendEndOfDir.
                    this.state = TransferState.SENDING_BUFFER_COMPLETE;
                    ForceCloseOk();
                }

            }
            catch (Exception e)
            {
                string msg = "Error reading file '" + lastSourceInfo.FileInfo().Name + "'";
                log.Error(msg, e);
                closeFileStream();

                SendError(msg);
                ForceCloseError(-1);
            }
        }

        /// <summary>
        /// Moves on to the next file or directory once the previous one has
        /// been sent, ending directories and closing when all is done.
        /// </summary>
        private void sendEndOfDir()
        {
            
            if (this.lastSourceInfo.Parent() != null)
            {

                // The finished node is removed so the parent's first child is always the next item
                // to send.
                this.lastSourceInfo.Parent().Children().Remove(this.lastSourceInfo);
                if (this.lastSourceInfo.Parent().Children().Count > 0)
                {
                    // Set to next file in dir
                    this.lastSourceInfo = this.lastSourceInfo.Parent().Children()[0];

                    if (this.lastSourceInfo.FileInfo().IsDirectory)
                    {
                        sendDirContents();
                    }
                    else
                    {
                        navigateToFirstFileOfNextDir();
                    }
                }
                else
                {
                    
                    // Climbing back matches the change made in sendDirEntries when the directory
                    // was entered.
                    session.ChangeWorkingDirectory("..");
                    // End of directory - send E
                    this.lastSourceInfo = this.lastSourceInfo.Parent();
                    // Must send, "E\n"
                    sendEndE();
                }

            }
            else
            {
                // With no parent this is the top node: a wildcard with matches left sends the next
                // header, otherwise everything has been sent.
                if (this.lastSourceInfo.IsWildcard() && this.lastSourceInfo.Children().Count > 0)
                {
                    SendFileContents(this.lastSourceInfo.Children()[0].FileInfo().Name);
                }
                else
                {
                    // Done
                    log.Info("Closing channel - transfer complete");
                    ChannelClosedOk();
                }
            }

        }

        /// <summary>
        /// Wraps the file infos of a directory into child nodes of the given parent.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="files"></param>
        /// <returns></returns>
        private List<FileNode> mapVirtualFileInfos(FileNode parent, 
            List<VirtualFileInfo> files)
        {
            List<FileNode> vfis = new List<FileNode>();
            foreach (VirtualFileInfo f in files)
            {
                vfis.Add(new FileNode(f, parent));
            }
            return vfis;
        }

        /// <summary>
        /// Sends "E" in recursive downloads.
        /// </summary>
        private void sendEndE()
        {
            String msg = "E\n";
            channelRequest.SendData(Encoding.ASCII.GetBytes(msg));
            this.state = TransferState.EOT;
        }

        /// <summary>
        /// Handles download events (client -> server).
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        private void handleDownload(byte[] data, int offset, int count)
        {
            int totalBytesToRead = count;

            while (totalBytesToRead > 0)
            {
                if (this.waitingForCommand)
                {

                    // Bytes are collected up to a newline across chunks, so a command split
                    // between two packets is still put together in currentTarget.
                    for(int i = offset + totalBytesToRead, j = offset; j < i; j++)
                    {
                        --totalBytesToRead;
                        if (data[j] != 0x0A)
                        {

                            currentTarget.Append((char)data[j]);

                        }
                        else
                        {
                            // Bytes after the newline stay in this chunk and are handled in the
                            // next loop pass, possibly as file data.
                            offset = j+1;
                            processFileTransfer(currentTarget.ToString());
                            currentTarget = new StringBuilder();
                            break;
                        }
                    }

                }
                else
                {
                    int prevTot = totalBytesToRead;
                    totalBytesToRead = passDataReceived(data, offset, totalBytesToRead);
                    // The offset moves by the number of bytes passDataReceived used, so leftover
                    // bytes, such as the next command, are handled next.
                    offset += (prevTot - totalBytesToRead);
                }
            }
            
        }

        /// <summary>
        /// Called back by data sent from client.
        /// </summary>
        /// <param name="bytesReceived"></param>
        private void processFileTransfer(string bytesReceived)
        {
            // An empty line would make this index fail; the protocol always sends at least a
            // command letter.
            switch(bytesReceived[0])
            {
                case 'E':

                    // Depth counts D lines entered; an "E" at depth 0 means the whole transfer is
                    // finished.
                    if (currentDepth > 0)
                    {   // Change back...
                        --currentDepth;
                        try
                        {
                            session.ChangeWorkingDirectory("..");
                        }
                        catch (Exception e)
                        {
                            String msg = "Command failed '" + bytesReceived + "'";
                            log.Error(msg, e);
                            SendError(msg);
                            return;
                        }


                    }
                    else
                    {
                        shutdown();

                    }


                    // The ok is sent even after shutdown so the client receives its
                    // acknowledgement of the final "E".
                    ForceCloseOk();
                    return;
                    
                case 'T':
                    // Timestamps are announced just before a C or D command
                    // and are ignored
                    ForceCloseOk();
                    return;

                case 'C':
                case 'D':
                    if (bytesReceived[0] == 'D')
                    {
                        // D=Start of directory - increment depth
                        ++currentDepth;
                    }

                    // The line is "<letter><mode> <length> <name>", e.g. "C0644 5 a.txt"; the mode
                    // is read past and otherwise skipped.
                    int start = bytesReceived.IndexOf(' ');
                    if (start < 0)
                    {
                        String msg = "Invalid command '" + bytesReceived + "'";
                        log.Error(msg);
                        SendError(msg);
                        return;
                    }
                    String remain = bytesReceived.Substring(start).Trim();

                    start = remain.IndexOf(' ');
                    if (start < 0)
                    {
                        String msg = "Invalid command '" + bytesReceived + "'";
                        log.Error(msg);
                        SendError(msg);
                        return;
                    }
                    try
                    {
                        // A non-numeric length throws here and is reported as an invalid command.
                        ffilelength = long.Parse(remain.Substring(0, start));
                        targetOrFileName = remain.Substring(start).Trim();
                    }
                    catch (Exception e)
                    {
                        String msg = "Invalid command '" + bytesReceived + "'";
                        log.Error(msg, e);
                        SendError(msg);
                        return;
                    }

                    // Names are limited to one path element so an upload can only create entries
                    // in the current directory.
                    if (!isPlainFileName(targetOrFileName))
                    {
                        String msg = "Invalid file name '" + targetOrFileName + "'";
                        log.Error(msg);
                        SendError(msg);
                        return;
                    }

                    if (bytesReceived[0] != 'C')
                    { // Create directory
                        try
                        {
                            // Create directory and ensure new channel is
                            // work directory		
                            VirtualPath file = session.ParsePath(targetOrFileName);
                            if (!file.DirectoryExists(session))
                            {
                                file.CreateDirectory(session);
                            }

                            // Entering the new directory makes the following C and D names land
                            // inside it, matching the depth already increased.
                            session.ChangeWorkingDirectory(targetOrFileName);
                        }
                        catch (Exception e)
                        {
                            String msg = "Failed to change/create directory '" + targetOrFileName + "'";
                            log.Error(msg, e);
                            SendError(msg);
                            return;
                        }
                    }
                    else
                    { // Create file
                        // Setup for receive data
                        if (singleFileTarget != null)
                        {
                            targetOrFileName = singleFileTarget;
                            log.Debug("Using singleFileTarget=" + singleFileTarget);
                        }

                        try
                        {

                            this.waitingForCommand = false;

                            // A zero length closes the file at once, so an empty file is created
                            // without any data phase.
                            totalBytesToWrite = ffilelength;

                            VirtualPath targetPath = this.session.ParsePath(targetOrFileName);
                            
                            // OpenOrCreate is used, so whether an existing longer file keeps its
                            // tail bytes depends on the file system's write stream.
                            this.currentInputStream = targetPath.GetWriteStream(session,
                                VirtualFileMode.OpenOrCreate);
                            log.Log(Level.DEBUG,
                                "Opened file {0} for writing", targetOrFileName);

                            if (this.totalBytesToWrite == 0)
                            {
                                closeFileStream();
                                log.Log(Level.DEBUG,
                                    "Empty - closed file {0} for writing", targetOrFileName);
                            }

                        }
                        catch (Exception e)
                        {

                            closeFileStream();
                            String msg = "Failed to open file '" + targetOrFileName + "'";
                            log.Error(msg, e);
                            SendError(msg);
                            return;
                        }
                    }

                    ForceCloseOk();
                    break;

                default:
                    String msg2 = "Unknown command '" + bytesReceived + "'";
                    log.Error(msg2);
                    SendError(msg2);
                    break;
            }
        }

        

        /// <summary>
        /// Checks that a name sent in a C or D command is a single path element.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>true if the name has no directory part</returns>
        private static bool isPlainFileName(string fileName)
        {
            return fileName.Length > 0
                && fileName.IndexOf('/') < 0
                && fileName.IndexOf('\\') < 0
                && fileName != "."
                && fileName != "..";
        }

        /// <summary>
        /// Passes data from recieve byte array to the binary stream.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="totalBytesToRead"></param>
        /// <returns></returns>
        private int passDataReceived(byte[] data, int offset, int totalBytesToRead)
        {
            // Once a file's bytes are all written, the next byte must be the client's zero end
            // marker; one byte is always used up either way.
            if (this.totalBytesToWrite == 0)
            {
                this.waitingForCommand = true;

                if (data[offset] == 0)
                {
                    // If the stream is already closed the last write has finished and the ok can
                    // go now; otherwise the write callback sends it once the write completes.
                    lock (endOfFileLock)
                    {
                        if (this.currentInputStream == null)
                        {
                            ForceCloseOk();
                        }
                        else
                        {
                            isWriteCompleted = true;
                        }
                    }
                }
                else
                {
                    SendWarn("Confirmation zero byte not found");
                }
                return totalBytesToRead - 1;

            }

            if (this.currentInputStream == null)
            {
                SendError("No file open for writing data");
                return 0;
            }
            
            // The write is capped at the bytes left in the file so a following end byte or command
            // in the same chunk is not written into it.
            int bytesToWrite = (int)(totalBytesToWrite > totalBytesToRead
                ? totalBytesToRead : totalBytesToWrite);

            try
            {
                this.totalBytesToWrite -= bytesToWrite;
                bool lastWrite = this.totalBytesToWrite == 0;

                // closePermitted is cleared while waiting so shutdown does not close the stream
                // between this wait and the start of the next write.
                closePermitted.Reset();
                // Only one write may be pending: the wait holds until the previous BeginWrite's
                // callback has signalled.
                if (!writeComplete.WaitOne(session.Mgr.Config.DataChannelTimeout, false))
                {
                    // Problem if we get here
                    String diag = "Failed to receive write complete signal. Abandoning file write";
                    throw new SFTPException(diag);
                }

                writeComplete.Reset();
                closePermitted.Set();
                
                // The lastWrite flag goes along as state so the callback closes the file after the
                // final block.
                this.currentInputStream.BeginWrite(data, offset, bytesToWrite,
                    new AsyncCallback(writeCompleteCallback), lastWrite);
            }
            catch (Exception e)
            {
                // Both signals are set again so a later shutdown does not wait for the full
                // timeout.
                closePermitted.Set();
                writeComplete.Set();

                closeFileStream();

                
                String msg = "Failed to write to file '" + targetOrFileName + "'";
                log.Error(msg, e);
                SendError(msg);

            }
            
            
            return totalBytesToRead - bytesToWrite;
        }

        /// <summary>
        /// Callback function invoked on write completion.
        /// </summary>
        /// <param name="asyncResult"></param>
        private void writeCompleteCallback(IAsyncResult asyncResult)
        {
            try
            {
                this.currentInputStream.EndWrite(asyncResult);

                // Signal write is complete
                bool shouldClose = (bool)asyncResult.AsyncState;
                // Setting the signal before closing lets the next write or shutdown go on right
                // away.
                writeComplete.Set();

                lock (endOfFileLock)
                {
                    if (shouldClose) // last write
                    {
                        closeFileStream();
                    }
                    // The end byte arrived while this write was pending, so the ok delayed in
                    // passDataReceived is sent here.
                    if (isWriteCompleted)
                    {

                        ForceCloseOk();
                    }
                }
            }
            catch (Exception e)
            {
                writeComplete.Set();
                closeFileStream();

                String msg = "Failed to write to file '" + targetOrFileName + "'";
                log.Error(msg, e);

                SendError(msg);
            }
        }

        /// <summary>
        /// Safely closes the input stream.
        /// </summary>
        private void closeFileStream()
        {
            
            try
            {
                if (currentInputStream != null)
                {
                    log.Debug("Closed file stream");
                    this.currentInputStream.Close();
                }
            }
            catch (Exception e)
            {
                log.Warn("Error closing file: " + e.Message);
            }
            // The field is always cleared, even if Close throws, so the stream is never closed
            // twice and null means no file is open.
            this.currentInputStream = null;
        
        }

        /// <summary>
        /// Extended data received - logged only.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="data"></param>
        public void OnExtendedData2(int type, byte[] data)
        {
            log.Debug("OnExtendedData(type=" + type + ")");
        }

        /// <summary>
        /// Called when the channel has been closed.
        /// </summary>
        public void OnChannelClosed2()
        {
            log.Info("OnChannelClosed()");

            // Clean up
            shutdown();
        }

        /// <summary>
        /// Called when the channel has received an EOF from the client.
        /// </summary>
        public void OnChannelEof()
        {
            log.Info("OnChannelEOF()");

            // Clean up
            shutdown();

            // A command channel reports an exit status; shell-launched sessions leave that to the
            // shell.
            if (!launchedFromShell)
            {
                channelRequest.SendExitStatus(0);
            }
        }
        /// <summary>
        /// Shuts down and closes the request after a successful transfer.
        /// </summary>
        private void ChannelClosedOk()
        {
            shutdown();

            if (!launchedFromShell)
            {
                channelRequest.SendExitStatus(0);
                channelRequest.CloseRequest();
            }
        }
        /// <summary>
        /// Called internally to force the close of this channel with an
        /// error code.
        /// </summary>
        /// <param name="status">the error code to report back to the client</param>
        internal void ForceCloseError(int status)
        {
            log.Info("ForceCloseError(status=" + status + ")");
            
            shutdown();
            
            if (!launchedFromShell)
            {
                channelRequest.SendExitStatus(status);
                channelRequest.CloseRequest();
            }
        }

        /// <summary>
        /// Method called to close down the channel and clean up any resources.
        /// </summary>
        private void shutdown()
        {
            shutdownStarted = true;

            // Wait until any pending reads and writes have completed
            try
            {
                // Both waits are bounded by the data channel timeout, so shutdown goes on and
                // closes the stream even if a write never completes.
                if (!closePermitted.WaitOne(session.Mgr.Config.DataChannelTimeout, false))
                {
                    log.Warn("Failed to receive close permitted signal. Now closing channel");
                }

                if (!writeComplete.WaitOne(session.Mgr.Config.DataChannelTimeout, false))
                {
                    log.Warn("Failed to receive write complete signal. Now closing channel");
                }
            }
            catch (Exception e)
            {
                log.Error("Signal wait failed: {0}", e, e.Message);
            }

            closeFileStream();


            log.Info("Closed SCP channel");
        }

        /// <summary>
        /// Invoked when extra information has been reported to the callback.
        /// </summary>
        /// <param name="e">The exception raised by the callback (if any). Null if 
        /// the message is informational</param>
        /// <param name="msg">The message to log</param>
        public void OnDebugMessage(System.Exception e, String msg)
        {
            log.Debug(msg, e);
        }

        /// <summary>
        /// Called by the SSHChannelController when it is ok to start
        /// sending data to the channel.
        /// </summary>
        public void OnChannelReady()
        {
            log.Debug("SCP ready");

            processCommand(sshCommand);
        }


        #endregion

        #region Miscellenaous public methods
        // ----- Misc public methods -----

        /// <summary>
        /// Misc packet received - logged only.
        /// </summary>
        /// <param name="messageCode"></param>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public void OnMiscPacket2(byte messageCode, byte[] data, int offset, int count)
        {
            log.Debug("OnMiscPacket(" + messageCode + ")");
        }
        #endregion
    }
}
