/*
 * Serves the SFTP subsystem for one SSH server channel and one SftpSession. Raw channel bytes go
 * to a ChannelWindow, parsed requests reach DispatchMessage, and each request type is handled
 * against the session's virtual file system. Replies are written back to the channel as handle,
 * name, attributes, extended or status messages. Open directories and files are tracked in
 * dictionaries keyed by ASCII handle strings and by full path. Reads, writes, closes and some
 * attribute changes on open files are queued to a MessageQueueProcessor with their OpenFileHandle
 * rather than done here, and a static attribute cache shared by every instance is invalidated
 * whenever a handler changes a path.
 */
using App.Sessions;
using AttributeCaching;
using VirtualFiles;
using DirectoryListings;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Util.Debug;
using SftpFSetStatRequests;
using PlugIns;
using SftpSetStatRequests;
using SftpReadRequests;
using Sftp.Attributes;
using SftpFileHandles;
using SftpMessages;
using SftpProcessing;
using SftpQueuing;
using SftpServerMessages;
using SiteCommandProcessing;
using SshServerChannels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Transport.Channels;
using SftpCloseRequests;
using SftpWriteRequests;

namespace SftpServer
{
    /// <summary>
    /// One instance per channel. All per-connection state lives in instance fields, while the
    /// logger and the attribute cache are static and shared by every instance.
    /// </summary>
    internal class SftpSubsystemServer : IChannelEventSink, IDataChannel
    {
        private static Logger log;
        /// <summary>
        /// Protocol version the client sent in its init request. It stays 0 until then and is
        /// passed to every status serialization in SendStatus.
        /// </summary>
        private int clientVersion;
        /// <summary>
        /// Read and written only under a lock on this instance, through IsClosed and SetClosed.
        /// Once it is true, DispatchMessage rejects every message.
        /// </summary>
        private bool closed;
        private SshServerChannel channel;
        private SftpSession session;
        private SiteCommandProcessor siteCommandProcessor;
        private ChannelWindow channelWindow;
        private MessageQueueProcessor queueProcessor;
        /// <summary>
        /// Open directory listings keyed by the handle string returned to the client. The key is
        /// the decimal absolute hash of the directory's full path, so opening the same directory
        /// twice reuses the key and replaces the listing.
        /// </summary>
        private Dictionary<string, DirectoryListing> dirHandles;
        /// <summary>
        /// Open files keyed by handle string. HandleOpenFile and CloseChannel add and remove
        /// entries here under the pathHandles lock.
        /// </summary>
        private Dictionary<string, OpenFileHandle> fileHandles;
        /// <summary>
        /// Maps a file's full path to the handle of its most recent open, so a path-based SETSTAT
        /// can find the open handle. This dictionary is also the lock object for changes to both it
        /// and fileHandles.
        /// </summary>
        private Dictionary<string, string> pathHandles;
        /// <summary>
        /// Static, so cached attributes are shared by every session in the process and must be
        /// invalidated when any instance makes a change.
        /// </summary>
        private static AttributeCache attributeCache;
        /// <summary>
        /// Seeded with the current millisecond (0 to 999). Its values are mixed into file handle
        /// values, so reopening the same path usually gives a new handle.
        /// </summary>
        private Random random;
        private ILogTag logTag;

        /// <summary>
        /// ChannelWindow and MessageQueueProcessor both receive this instance, so they can call
        /// back into it. The handle tables start empty.
        /// </summary>
        internal SftpSubsystemServer(PlugInManager plugInManager, SshServerChannel channel, SftpSession session, ILogTag logTag)
        {
            dirHandles = new Dictionary<string, DirectoryListing>();
            fileHandles = new Dictionary<string, OpenFileHandle>();
            pathHandles = new Dictionary<string, string>();
            this.channel = channel;
            this.session = session;
            channelWindow = new ChannelWindow(this);
            queueProcessor = new MessageQueueProcessor(this);
            siteCommandProcessor = new SiteCommandProcessor(plugInManager);
            random = new Random(DateTime.Now.Millisecond);
            this.logTag = logTag;
        }

        internal SftpSession Session
        {
            get
            {
                return session;
            }
        }

        internal ILogTag GetLogTag()
        {
            return logTag;
        }

        public string Name()
        {
            return "SFTP";
        }

        /// <summary>
        /// Takes the monitor on this instance, so a flag set by CloseChannel on another thread is
        /// read consistently.
        /// </summary>
        public bool IsClosed()
        {
            bool result;
            SftpSubsystemServer lockObject;
            Monitor.Enter(lockObject = this);
            try
            {
                result = this.closed;
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
            return result;
        }

        public void SetClosed(bool value)
        {
            SftpSubsystemServer lockObject;
            Monitor.Enter(lockObject = this);
            try
            {
                this.closed = value;
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy. Code that changes it should take the
        /// pathHandles lock, as this class does.
        /// </summary>
        internal Dictionary<string, OpenFileHandle> GetFileHandles()
        {
            return fileHandles;
        }

        internal Dictionary<string, string> GetPathHandles()
        {
            return pathHandles;
        }

        public SFTPMessage ParseMessage(byte[] data)
        {
            return SftpServerMessageFactory.Create(data);
        }

        /// <summary>
        /// Both overloads delegate to SftpServerMessageFactory. This one parses a slice of a larger
        /// buffer.
        /// </summary>
        public SFTPMessage ParseMessage(byte[] data, int offset, int length)
        {
            return SftpServerMessageFactory.Create(data, offset, length);
        }

        /// <summary>
        /// Routes one parsed request to its handler by SFTP packet type. Once the server is closed
        /// it throws SFTPException instead of replying, so the caller has to deal with messages
        /// that arrive after close.
        /// </summary>
        public void DispatchMessage(SFTPMessage message)
        {
            if (log.IsEnabledFor(Level.DEBUG))
            {
                log.Log(Level.DEBUG, "Received message ({0},id={1})", message.Name, message.GetRequestId());
            }
            if (IsClosed())
            {
                string error = "Channel closed: cannot process message";
                log.Warn(error);
                throw new SFTPException(error);
            }
            // Each case casts to the request class for that type, which assumes the factory built
            // the matching class.
            switch (message.GetMessageType())
            {
                case 5:
                {
                    HandleReadFile((ReadRequest) message);
                    break;
                }
                case 6:
                {
                    HandleWriteFile((WriteRequest) message);
                    break;
                }
                case 1:
                {
                    HandleInit((InitRequest) message);
                    break;
                }
                case 16:
                {
                    HandleRealPath((RealPathRequest) message);
                    break;
                }
                case 17:
                {
                    HandleStat((StatRequest) message);
                    break;
                }
                case 11:
                {
                    HandleOpenDir((OpenDirRequest) message);
                    break;
                }
                case 12:
                {
                    HandleReadDir((ReadDirRequest) message);
                    break;
                }
                case 3:
                {
                    HandleOpenFile((OpenFileRequest) message);
                    break;
                }
                case 4:
                {
                    HandleClose((CloseRequest) message);
                    break;
                }
                case 13:
                {
                    HandleRemove((RemoveRequest) message);
                    break;
                }
                case 18:
                {
                    HandleRename((RenameRequest) message);
                    break;
                }
                case 14:
                {
                    HandleMkDir((MakeDirRequest) message);
                    break;
                }
                case 15:
                {
                    HandleRmDir((RemoveDirRequest) message);
                    break;
                }
                case 8:
                {
                    HandleFStat((FStatRequest) message);
                    break;
                }
                case 7:
                {
                    HandleLStat((LStatRequest) message);
                    break;
                }
                case 9:
                {
                    HandleSetStat((SetStatRequest) message);
                    break;
                }
                case 10:
                {
                    HandleFSetStat((FSetStatRequest) message);
                    break;
                }
                case 200:
                {
                    HandleExtended((ExtendedRequest) message);
                    break;
                }
                // Type 255, and any type without a case, goes to HandleUnsupported, which replies
                // instead of throwing.
                case 255:
                default:
                {
                    HandleUnsupported(message);
                    break;
                }
            }
        }

        /// <summary>
        /// Replies with status 8 and the message text, so the client's request id is still
        /// answered.
        /// </summary>
        void HandleUnsupported(SFTPMessage message)
        {
            string error = "Unknown or unsupported message: " + message.ToString();
            log.Warn(error);
            SendStatus(message.GetRequestId(), 8, error);
        }

        /// <summary>
        /// Records the client's version for later status encoding. The server always answers with
        /// version 3, whatever the client asked for.
        /// </summary>
        internal void HandleInit(InitRequest request)
        {
            log.Log(Level.DEBUG, "OnInit(" + request.Version + ")");
            clientVersion = request.Version;
            VersionReply reply = new VersionReply(3);
            log.Debug("Sending " + reply.Name);
            SendMessage(reply);
        }

        /// <summary>
        /// Resolves the path against the session and returns it relative to the user's root as a
        /// single UTF-8 name entry. Any exception during resolution becomes status 20 with the
        /// requested path. The name reply is sent outside the try, so a failure while sending is
        /// not reported as an invalid path.
        /// </summary>
        internal void HandleRealPath(RealPathRequest request)
        {
            log.Debug("OnRealPath(" + request.Path + ")");
            NameResponse response = null;
            try
            {
                VirtualFile file = session.GetVirtualFile(request.Path);
                string realPath = session.GetUserRootRelativePath(file.GetFullPath());
                response = new NameResponse(request.GetRequestId(), realPath, Encoding.UTF8);
                log.Debug("Sending {0} (requestid={1},realpath={2})", response.Name, request.GetRequestId(), realPath);
            }
            catch (Exception ex)
            {
                log.Error("Failed to resolve path " + request.Path + ": " + ex.Message);
                SendStatus(request.GetRequestId(), 20, "Invalid path " + request.Path);
            }
            if (response != null)
            {
                SendMessage(response);
            }
        }

        /// <summary>
        /// Resolves the path and passes it to SendAttributes, which chooses between an attributes
        /// reply and a not-found status. A resolution failure gets status 20 and nothing else.
        /// </summary>
        internal void HandleStat(StatRequest request)
        {
            log.Debug("OnStat(" + request.Path + ")");
            VirtualFile file = null;
            try
            {
                file = session.GetVirtualFile(request.Path);
            }
            catch (Exception ex)
            {
                log.Error("Failed to resolve path " + request.Path + ": " + ex.Message);
                SendStatus(request.GetRequestId(), 20, "Invalid path " + request.Path);
            }
            if (file != null)
            {
                SendAttributes(request.GetRequestId(), file);
            }
        }

        /// <summary>
        /// Takes the same steps as HandleStat. The path is resolved and reported the same way, with
        /// no separate handling of links.
        /// </summary>
        internal void HandleLStat(LStatRequest request)
        {
            log.Debug("OnLStat(" + request.Path + ")");
            VirtualFile file = null;
            try
            {
                file = session.GetVirtualFile(request.Path);
            }
            catch (Exception ex)
            {
                log.Error("Failed to resolve path " + request.Path + ": " + ex.Message);
                SendStatus(request.GetRequestId(), 20, "Invalid path " + request.Path);
            }
            if (file != null)
            {
                SendAttributes(request.GetRequestId(), file);
            }
        }

        /// <summary>
        /// The handle bytes are read as ASCII to form the dictionary key. File handles are looked
        /// up before directory handles, and a handle in neither table gets status 9.
        /// </summary>
        internal void HandleFStat(FStatRequest request)
        {
            log.Debug("OnFStat()");
            string handle = Encoding.ASCII.GetString(request.GetHandle());
            if (fileHandles.ContainsKey(handle))
            {
                OpenFileHandle fileHandle = fileHandles[handle];
                VirtualFile filePath = fileHandle.Path;
                SendAttributes(request.GetRequestId(), filePath);
                return;
            }
            if (dirHandles.ContainsKey(handle))
            {
                DirectoryListing listing = dirHandles[handle];
                VirtualFile dirPath = listing.Path;
                SendAttributes(request.GetRequestId(), dirPath);
                return;
            }
            log.Warn("Unknown handle");
            SendStatus(request.GetRequestId(), 9, "Invalid handle");
        }

        /// <summary>
        /// Runs only a request whose runtime type is exactly ExecCommandRequest, through the site
        /// command processor with the current session. The result string goes back in an extended
        /// reply. A command failure becomes status 4 with the exception text, and every other
        /// extension name gets status 8.
        /// </summary>
        internal void HandleExtended(ExtendedRequest request)
        {
            log.Debug("OnExtended(" + request.GetExtensionName() + ")");
            // GetType().Equals matches the exact class, so a subclass of ExecCommandRequest gets
            // the unknown-request reply.
            if (request.GetType().Equals(typeof(ExecCommandRequest)))
            {
                ExecCommandRequest command = (ExecCommandRequest) request;
                string result = null;
                try
                {
                    result = siteCommandProcessor.ExecuteCommand(command.GetCommand(), session);
                }
                catch (Exception ex)
                {
                    log.Error("Failed to execute command " + command.GetCommand() + ": " + ex.Message);
                    SendStatus(request.GetRequestId(), 4, "Failed to execute command " + command.GetCommand() + ": " + ex.Message);
                    return;
                }
                ExtendedReply reply = new ExtendedReply(request.GetRequestId(), result);
                log.Debug("Sending " + reply.Name + " (requestid= " + request.GetRequestId() + ")");
                SendMessage(reply);
                return;
            }
            SendStatus(request.GetRequestId(), 8, "Unknown request " + request.GetExtensionName());
        }

        /// <summary>
        /// Replies with a file's attributes. They come from the shared cache when present;
        /// otherwise they are built from the file system and cached under the full path. An error
        /// while testing existence, or a path that is neither file nor directory, gives status 2,
        /// and nothing is cached.
        /// </summary>
        void SendAttributes(int requestId, VirtualFile file)
        {
            SftpFileAttributes attributes = attributeCache.Lookup(file.GetFullPath());
            if (attributes == null)
            {
                bool isDirectory = false;
                bool isFile = false;
                try
                {
                    // FileExists is checked only when the path is not a directory, so a directory
                    // never costs a second lookup.
                    isDirectory = file.DirectoryExists(session);
                    if (isDirectory == false)
                    {
                        isFile = file.FileExists(session);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Failed to determine path " + file.GetFullPath() + ": " + ex.Message);
                    SendStatus(requestId, 2, file.GetFullPath() + " not found");
                    return;
                }
                if (isFile == true || isDirectory == true)
                {
                    attributes = new SftpFileAttributes();
                    attributes.SetDirectory(isDirectory);
                    // The directory and file flags exclude each other: anything that is not a
                    // directory is marked as a file.
                    attributes.SetFile(isDirectory == false);
                    // Directories and executable files get the executable default permission
                    // string, and everything else gets the non-executable one. No real permissions
                    // are read.
                    if (file.IsExecutable == true || isDirectory == true)
                    {
                        attributes.SetPermissionString(VirtualFileInfo.EXE_DEFAULT_PERMS);
                    }
                    else
                    {
                        attributes.SetPermissionString(VirtualFileInfo.NON_EXE_DEFAULT_PERMS);
                    }
                    try
                    {
                        // The modify time is seconds since the Unix epoch in UTC, truncated to
                        // int. For example, 12:00:30 UTC on the day after the epoch gives 86400 +
                        // 43200 + 30 = 129630.
                        DateTime modified = file.GetModifiedTime(session).ToUniversalTime();
                        TimeSpan elapsed = modified.Subtract(SftpFileAttributes.UnixEpoch);
                        attributes.SetModifyTime((int) elapsed.TotalSeconds);
                    }
                    catch (VirtualFileSystemException ex)
                    {
                        log.Debug("Failed to get modified time: " + ex.Message);
                    }
                    try
                    {
                        // Directories always report size 0.
                        attributes.Size = (isDirectory == true ? 0L : file.Length(session));
                    }
                    catch (VirtualFileSystemException ex)
                    {
                        log.Debug("Failed to get file length: " + ex.Message);
                    }
                    // The attributes are stored even when the time or size is missing, so later
                    // lookups reuse the partial set until the path is invalidated.
                    attributeCache.Store(file.GetFullPath(), attributes);
                }
            }
            if (attributes != null)
            {
                AttributesResponse response = new AttributesResponse(requestId, attributes);
                log.Debug("Sending " + response.Name + " (requestid= " + requestId + ",file=" + file.GetFullPath() + ")");
                if (log.IsEnabledFor(Level.ALL))
                {
                    log.Log(Level.ALL, "Attributes: {0}", attributes.ToString());
                }
                SendMessage(response);
                return;
            }
            SendStatus(requestId, 2, file.GetFullPath() + " not found");
        }

        /// <summary>
        /// Opens a directory for listing and returns its handle. A path that is neither directory
        /// nor file gets status 3 with "permission denied". A resolution failure gets status 20,
        /// and a path that is a file gets status 19, "not a directory".
        /// </summary>
        internal void HandleOpenDir(OpenDirRequest request)
        {
            log.Debug("OnOpenDir(" + request.Path + ")");
            VirtualFile dir = null;
            bool isDirectory = false;
            bool isFile = false;
            try
            {
                dir = session.GetVirtualFile(request.Path);
                isDirectory = dir.DirectoryExists(session);
                isFile = dir.FileExists(session);
                if (isDirectory == false && isFile == false)
                {
                    log.Error("Failed to open " + request.Path);
                    SendStatus(request.GetRequestId(), 3, "permission denied");
                    return;
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to resolve path " + request.Path + ": " + ex.Message);
                SendStatus(request.GetRequestId(), 20, "Invalid path " + request.Path);
                return;
            }
            if (isDirectory)
            {
                // The handle is the decimal text of the absolute hash of the full path. No random
                // part is mixed in, so within this process it is the same every time the same
                // directory is opened.
                int hash = Math.Abs(dir.GetFullPath().GetHashCode());
                string handle = hash.ToString();
                byte[] handleBytes = Encoding.ASCII.GetBytes(handle);
                // The indexer replaces any listing already stored under this handle, so reopening
                // a directory starts its position again from a fresh DirectoryListing.
                dirHandles[handle] = new DirectoryListing(dir);
                log.Debug("Handle " + handle + " created for " + dir.GetFullPath());
                HandleResponse response = new HandleResponse(request.GetRequestId(), handleBytes);
                log.Debug("Sending " + response.Name + " (requestid= " + request.GetRequestId() + ")");
                SendMessage(response);
                return;
            }
            int code = (isFile == true ? 19 : 2);
            string message = (isFile == true ? request.Path + " not a directory" : request.Path + " not found");
            SendStatus(request.GetRequestId(), code, message);
        }

        /// <summary>
        /// Opens or creates a file according to the request's flag bits, registers an
        /// OpenFileHandle, opens its stream and returns the handle. Flag 32 on an existing file
        /// gets status 11, and a missing file without flag 8 gets status 2. Flag 2 opens a write
        /// stream; otherwise flag 1 opens a read stream. If anything fails after registration, the
        /// handle is removed again.
        /// </summary>
        internal void HandleOpenFile(OpenFileRequest request)
        {
            log.Log(Level.DEBUG, "OnOpenFile(" + request.ToString() + ")");
            VirtualFile file = null;
            // This mode is kept for every new file, and for an existing file when neither the
            // append flag nor the truncate flag is set.
            VirtualFileMode mode = VirtualFileMode.OpenOrCreate;
            bool exists = false;
            try
            {
                file = session.GetVirtualFile(request.Path);
                exists = file.FileExists(session);
                log.Debug("file '{0}' {1}", file.GetFullPath(), (exists == true ? "exists"
                                                                : "does not exist"));
            }
            catch (Exception ex)
            {
                log.Error("Failed to resolve path " + request.Path + ": " + ex.Message);
                SendStatus(request.GetRequestId(), 20, "Invalid path: " + request.Path);
                return;
            }
            // The resolved file name is checked against the site configuration before any flags
            // are examined. A refused name gets status 20.
            if (session.Site.Configuration.IsFilenameAllowed(file.Name) == false)
            {
                log.Error("Filename '" + file.Name + "' not allowed");
                SendStatus(request.GetRequestId(), 20, "Filename not allowed: " + file.Name);
                return;
            }
            long length = 0;
            if (exists == true)
            {
                if ((request.GetFlags() & 32) == 32)
                {
                    SendStatus(request.GetRequestId(), 11, "file exists");
                    return;
                }
                // The length of an existing file is captured for the handle. If the file
                // disappears between the existence check and this call, the length stays 0.
                try
                {
                    length = file.Length(session);
                }
                catch (VirtualFileNotFoundException)
                {
                }
                // On an existing file, flag 4 selects Append and takes priority over flag 16,
                // which selects Create. With neither flag the mode stays OpenOrCreate.
                if ((request.GetFlags() & 4) == 4)
                {
                    mode = VirtualFileMode.Append;
                }
                else
                {
                    if ((request.GetFlags() & 16) == 16)
                    {
                        mode = VirtualFileMode.Create;
                    }
                }
            }
            else
            {
                if ((request.GetFlags() & 8) != 8)
                {
                    SendStatus(request.GetRequestId(), 2, "file does not exist");
                    return;
                }
            }
            // The handle is the absolute value of the path hash plus a random number, written as
            // decimal text. Two opens of one path usually get different handles, while pathHandles
            // keeps only the latest.
            int hash = Math.Abs(file.GetFullPath().GetHashCode() + random.Next());
            string handle = hash.ToString();
            OpenFileHandle fileHandle = new OpenFileHandle(this, handle, file, length);
            Dictionary<string, string> lockObject;
            // Both tables are updated under the pathHandles lock, so CloseChannel and the SETSTAT
            // lookups never see one updated without the other.
            Monitor.Enter(lockObject = pathHandles);
            try
            {
                pathHandles[file.GetFullPath()] = handle;
                fileHandles[handle] = fileHandle;
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
            log.Debug("Handle " + handle + " created for " + file.GetFullPath());
            bool opened = false;
            try
            {
                Stream stream = null;
                bool read = true;
                // Quota is tracked only when the session has a quota and the file lies inside a
                // data folder.
                bool hasQuota = session.HasQuota() && session.IsDataFolder(file);
                if ((request.GetFlags() & 2) == 2)
                {
                    read = false;
                    // The previous length comes from the handle, which holds the length read
                    // above. It is 0 when there is no quota or the file is new.
                    long previousLength = (hasQuota == true && exists == true ? fileHandle.Length
                                           : 0L);
                    stream = file.GetWriteStream(session, mode);
                    log.Info("Opened " + file.GetFullPath() + " for writing");
                    if (hasQuota == true)
                    {
                        if (exists == true)
                        {
                            // Create mode truncates, so the existing bytes are given back to the
                            // quota. For example, an existing 1000-byte file opened with flag 16
                            // under quota changes the quota by -1000 and the handle starts at size
                            // 0. Opened with flag 4, it keeps size 1000 and the quota is
                            // unchanged.
                            if (mode == VirtualFileMode.Create)
                            {
                                session.ChangeQuota(-previousLength);
                            }
                        }
                    }
                    // Without quota previousLength is 0, so Size starts at 0 here even for an
                    // existing file opened for append.
                    fileHandle.Size = (mode == VirtualFileMode.Create ? 0L : previousLength);
                }
                else
                {
                    // Write takes priority over read. With neither flag 2 nor flag 1, no stream is
                    // opened, the stream stays null and the handle is still marked for reading.
                    if ((request.GetFlags() & 1) == 1)
                    {
                        stream = file.GetReadStream(session);
                        log.Info("Opened " + file.GetFullPath() + " for reading");
                    }
                }
                fileHandle.Read = read;
                fileHandle.SetStream(stream);
                fileHandle.SetHasQuota(hasQuota);
                opened = true;
            }
            catch (VirtualFilePermissionException ex)
            {
                log.Error("Failed to open " + file.GetFullPath(), ex);
                SendStatus(request.GetRequestId(), 3, "permission denied");
                return;
            }
            catch (InvalidVirtualPathException ex)
            {
                log.Error("Failed to open " + file.GetFullPath(), ex);
                SendStatus(request.GetRequestId(), 2, "invalid path");
                return;
            }
            catch (Exception ex)
            {
                log.Error("Failed to open " + file.GetFullPath(), ex);
                SendStatus(request.GetRequestId(), 4, "failed to open file");
                return;
            }
            finally
            {
                if (opened == false)
                {
                    Dictionary<string, string> removeLock;
                    Monitor.Enter(removeLock = pathHandles);
                    try
                    {
                        pathHandles.Remove(file.GetFullPath());
                        fileHandles.Remove(handle);
                    }
                    finally
                    {
                        Monitor.Exit(removeLock);
                    }
                }
            }
            // The handle reply is built only after the finally block, so a handle goes to the
            // client only for a file whose setup completed.
            HandleResponse response = new HandleResponse(request.GetRequestId(), Encoding.ASCII.GetBytes(handle));
            log.Debug("Sending " + response.Name + " (requestid= " + request.GetRequestId() + ")");
            SendMessage(response);
        }

        /// <summary>
        /// Serializes the message and writes it straight to the channel. Status replies go through
        /// SendStatus instead, because their encoding needs the client version.
        /// </summary>
        internal void SendMessage(SFTPMessage message)
        {
            channel.Write(message.ToByteArray());
        }

        /// <summary>
        /// Reads are not served here: the request for a known handle is queued with its
        /// OpenFileHandle for the queue processor. Unknown handles get status 9, and a failure to
        /// send that status is logged rather than thrown.
        /// </summary>
        internal void HandleReadFile(ReadRequest request)
        {
            if (log.IsEnabledFor(Level.DEBUG))
            {
                log.Log(Level.DEBUG, "OnReadFile() - offset={0}, length={1}", request.GetOffset(), request.Length);
            }
            string handle = Encoding.ASCII.GetString(request.GetHandle());
            if (fileHandles.ContainsKey(handle))
            {
                OpenFileHandle fileHandle = fileHandles[handle];
                // Length is the size read when the file was opened, which is 0 for a file that was
                // new at open time. Such a handle is answered with status 1 at once, without
                // queuing.
                if (fileHandle.Length == 0)
                {
                    SendStatus(request.GetRequestId(), 1, "");
                    return;
                }
                queueProcessor.Enqueue(new QueuedRequest(request, fileHandle));
                return;
            }
            log.Warn("Unknown handle");
            try
            {
                SendStatus(request.GetRequestId(), 9, "Invalid handle");
            }
            catch (Exception ex)
            {
                log.Error("Failed to send status message", ex);
            }
        }

        /// <summary>
        /// Writes to a known handle are queued with that handle, as reads are, and no reply is sent
        /// from here. An unknown handle gets status 9.
        /// </summary>
        internal void HandleWriteFile(WriteRequest request)
        {
            if (log.IsEnabledFor(Level.DEBUG))
            {
                log.Log(Level.DEBUG, "OnWriteFile()");
            }
            string handle = Encoding.ASCII.GetString(request.GetHandle());
            if (fileHandles.ContainsKey(handle))
            {
                OpenFileHandle fileHandle = fileHandles[handle];
                queueProcessor.Enqueue(new QueuedRequest(request, fileHandle));
                return;
            }
            log.Warn("Unknown handle");
            SendStatus(request.GetRequestId(), 9, "Invalid handle");
        }

        /// <summary>
        /// Sets attributes by path. Directories are changed at once. A file with an entry in
        /// pathHandles has the request queued with that handle, alongside the handle's reads and
        /// writes. A file without an open handle is changed at once, and a missing path gets status
        /// 2.
        /// </summary>
        internal void HandleSetStat(SetStatRequest request)
        {
            log.Log(Level.DEBUG, "OnSetStat(" + request.Path + ")");
            VirtualFile file = null;
            try
            {
                file = session.GetVirtualFile(request.Path);
            }
            catch (Exception ex)
            {
                log.Error("Failed to resolve path " + request.Path + ": " + ex.Message);
                SendStatus(request.GetRequestId(), 20, "Invalid path " + request.Path);
                return;
            }
            if (file.DirectoryExists(session))
            {
                ApplyAttributes(request.GetRequestId(), request.GetAttributes(), file);
                return;
            }
            if (file.FileExists(session))
            {
                // The pathHandles lock keeps the path-to-handle lookup and the fileHandles lookup
                // consistent with concurrent opens and with CloseChannel.
                Monitor.Enter(pathHandles);
                try
                {
                    if (pathHandles.ContainsKey(file.GetFullPath()))
                    {
                        string handle = pathHandles[file.GetFullPath()];
                        OpenFileHandle fileHandle = fileHandles[handle];
                        queueProcessor.Enqueue(new QueuedRequest(request, fileHandle));
                        log.Log(Level.DEBUG, "Queued FXP_SETSTAT for file  " + file.GetFullPath());
                    }
                    else
                    {
                        ApplyAttributes(request.GetRequestId(), request.GetAttributes(), file);
                    }
                }
                finally
                {
                    Monitor.Exit(pathHandles);
                }
            }
            else
            {
                string error = "unknown path: " + request.Path;
                log.Warn(error);
                SendStatus(request.GetRequestId(), 2, error);
            }
        }

        /// <summary>
        /// Routes like HandleSetStat, but by handle. A file handle whose path is still registered
        /// in pathHandles is queued, and otherwise the attributes are applied directly. Directory
        /// handles are applied at once, and unknown handles get status 9.
        /// </summary>
        internal void HandleFSetStat(FSetStatRequest request)
        {
            log.Log(Level.DEBUG, "OnFSetStat()");
            string handle = Encoding.ASCII.GetString(request.GetHandle());
            if (fileHandles.ContainsKey(handle))
            {
                OpenFileHandle fileHandle = fileHandles[handle];
                Monitor.Enter(pathHandles);
                try
                {
                    // The check is by path, so a file handle opened before a later reopen of the
                    // same path is still queued, even though pathHandles now points to the newer
                    // handle.
                    if (pathHandles.ContainsKey(fileHandle.Path.GetFullPath()))
                    {
                        queueProcessor.Enqueue(new QueuedRequest(request, fileHandle));
                        log.Log(Level.DEBUG, "Queued FXP_FSETSTAT for file  " + fileHandle.Path.GetFullPath());
                    }
                    else
                    {
                        ApplyAttributes(request.GetRequestId(), request.GetAttributes(), fileHandle.Path);
                    }
                }
                finally
                {
                    Monitor.Exit(pathHandles);
                }
                return;
            }
            if (dirHandles.ContainsKey(handle))
            {
                DirectoryListing listing = dirHandles[handle];
                ApplyAttributes(request.GetRequestId(), request.GetAttributes(), listing.Path);
                return;
            }
            log.Warn("Unknown handle: " + handle);
            SendStatus(request.GetRequestId(), 9, "Invalid handle");
        }

        /// <summary>
        /// This variant of SetAttributes always sends a status reply.
        /// </summary>
        internal void ApplyAttributes(int requestId, SftpFileAttributes attributes, VirtualFile file)
        {
            SetAttributes(requestId, attributes, file, true);
        }

        /// <summary>
        /// Applies the attributes the code supports and invalidates the cached attributes for the
        /// path. Only the modify time is written, converted to local time; requested permissions
        /// are only logged. With sendStatus true the request gets status 0 on success or status 4
        /// on any exception. With it false, errors are only logged.
        /// </summary>
        internal void SetAttributes(int requestId, SftpFileAttributes attributes, VirtualFile file, bool sendStatus)
        {
            try
            {
                if (attributes.HasTimes())
                {
                    DateTime modified = attributes.GetModifyDate().ToLocalTime();
                    file.SetModifiedTime(session, modified);
                    if (log.DebugEnabled)
                    {
                        string message = "Set modified time of " + file.GetFullPath() + " to " + modified.ToString() + " (local time)";
                        log.Log(Level.DEBUG, message);
                    }
                }
                if (attributes.HasPermissions())
                {
                    log.Debug("Permissions not set - not implemented");
                }
                // Invalidated after every successful call, even when nothing was changed, so the
                // next stat rereads the file system.
                attributeCache.Invalidate(file.GetFullPath());
                if (sendStatus)
                {
                    SendStatus(requestId, 0, "");
                }
            }
            catch (Exception ex)
            {
                string error = "failed to set attributes: " + file.GetFullPath();
                log.Error(error, ex);
                if (sendStatus)
                {
                    SendStatus(requestId, 4, error);
                }
            }
        }

        /// <summary>
        /// Returns a directory's entries in batches of at most 20, with status 1 once none remain.
        /// The listing is read from the file system on the first READDIR for a handle and then
        /// served from the DirectoryListing, whose count marks how many entries have been sent. For
        /// example, 45 entries come back as 20, 20 and 5, then status 1.
        /// </summary>
        internal void HandleReadDir(ReadDirRequest request)
        {
            try
            {
                log.Log(Level.DEBUG, "OnReadDir()");
                string handle = Encoding.ASCII.GetString(request.GetHandle());
                if (dirHandles.ContainsKey(handle))
                {
                    DirectoryListing listing = dirHandles[handle];
                    if (listing.GetFiles() == null)
                    {
                        // The listing is filled lazily, on the first READDIR. Changes to the
                        // directory after that are not seen through this handle.
                        listing.SetFiles(listing.Path.GetFileInfos(session, null));
                    }
                    // count is the number of remaining entries capped at 20. It reaches 0 once
                    // everything has been sent, and that sends the end status.
                    int count = Math.Min(20, listing.GetFiles().Count - listing.GetCount());
                    if (count > 0)
                    {
                        int start = listing.GetCount();
                        log.Debug("Listing directory {0}", listing.Path.GetFullPath());
                        List<NameEntry> entries = new List<NameEntry>();
                        for (int index = start; index < start + count; index++)
                        {
                            NameEntry entry = CreateNameEntry(listing.GetFiles()[index]);
                            if (log.IsEnabledFor(Level.ALL))
                            {
                                log.Log(Level.ALL, "File: {0} Attrs: {1}", listing.GetFiles()[index].Name, entry.ToString());
                            }
                            entries.Add(entry);
                            // The position advances one entry at a time, so the next call starts
                            // after the last entry sent.
                            listing.IncrementCount();
                        }
                        NameResponse response = new NameResponse(request.GetRequestId(), entries.ToArray(), Encoding.UTF8);
                        SendMessage(response);
                    }
                    else
                    {
                        SendStatus(request.GetRequestId(), 1, "");
                    }
                    return;
                }
                log.Warn("Unknown handle");
                SendStatus(request.GetRequestId(), 9, "Invalid handle");
            }
            catch (VirtualFilePermissionException ex)
            {
                SendStatus(request.GetRequestId(), 3, ex.Message);
            }
        }

        /// <summary>
        /// Directory handles are dropped at once and answered with status 0. File handles are
        /// queued with their OpenFileHandle, like reads and writes, and no reply is sent from here
        /// for them. An unknown or unparsable handle still gets status 0, with "Unknown handle" as
        /// the message text.
        /// </summary>
        internal void HandleClose(CloseRequest request)
        {
            log.Log(Level.DEBUG, "OnClose()");
            string message = "Handle closed";
            try
            {
                string handle = Encoding.ASCII.GetString(request.GetHandle());
                if (dirHandles.ContainsKey(handle))
                {
                    dirHandles.Remove(handle);
                    log.Log(Level.DEBUG, "Removed dir handle " + handle);
                }
                else if (fileHandles.ContainsKey(handle))
                {
                    OpenFileHandle fileHandle = fileHandles[handle];
                    queueProcessor.Enqueue(new QueuedRequest(request, fileHandle));
                    log.Log(Level.DEBUG, "Queued FXP_CLOSE for file handle " + handle);
                    // Cached attributes for the file are dropped, because writes through the
                    // handle may have changed its size or time.
                    attributeCache.Invalidate(fileHandle.Path.GetFullPath());
                    return;
                }
                else
                {
                    message = "Unknown handle";
                    log.Warn("Unknown handle " + handle);
                }
            }
            catch (Exception)
            {
                message = "Unknown handle";
                log.Warn("Unparsable handle");
            }
            SendStatus(request.GetRequestId(), 0, message);
        }

        /// <summary>
        /// Deletes a file. Directories get status 24, missing paths get status 2 and delete
        /// failures get status 3.
        /// </summary>
        internal void HandleRemove(RemoveRequest request)
        {
            log.Log(Level.DEBUG, "OnFileRemove(" + request.Path + ")");
            VirtualFile file = null;
            bool isFile = false;
            bool isDirectory = false;
            try
            {
                file = session.GetVirtualFile(request.Path);
                isDirectory = file.DirectoryExists(session);
                if (isDirectory == false)
                {
                    isFile = file.FileExists(session);
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to resolve path " + request.Path + ": " + ex.Message);
                SendStatus(request.GetRequestId(), 20, "Invalid path " + request.Path);
                return;
            }
            if (isFile)
            {
                try
                {
                    bool hasQuota = session.HasQuota() && session.IsDataFolder(file);
                    // The length is read before the delete, while the file still exists, and only
                    // when quota applies. The quota is reduced by that length only after the
                    // delete succeeds.
                    long length = (hasQuota == true ? file.Length(session) : 0L);
                    file.DeleteFile(session);
                    attributeCache.Invalidate(file.GetFullPath());
                    if (hasQuota)
                    {
                        session.ChangeQuota(-length);
                    }
                }
                catch (Exception ex)
                {
                    string error = "Failed to delete file " + request.Path + ": " + ex.Message;
                    log.Error(error);
                    SendStatus(request.GetRequestId(), 3, error);
                    return;
                }
                log.Log(Level.INFO, "Deleted file " + request.Path);
                SendStatus(request.GetRequestId(), 0, "file deleted");
                return;
            }
            if (isDirectory)
            {
                string error = "Cannot delete " + request.Path + " as it is a directory";
                log.Error(error);
                SendStatus(request.GetRequestId(), 24, error);
                return;
            }
            string notFound = "Cannot delete " + request.Path + " - not found";
            log.Error(notFound);
            SendStatus(request.GetRequestId(), 2, notFound);
        }

        /// <summary>
        /// Moves a file or directory. Both paths are resolved and classified first. Then, in order,
        /// the target name must pass the site filename check, the target must not exist (status 11)
        /// and the source must exist (status 2). A request with an existing target and a missing
        /// source therefore gets status 11.
        /// </summary>
        internal void HandleRename(RenameRequest request)
        {
            log.Log(Level.DEBUG, "OnRename(" + request.GetOldPath() + "=>" + request.GetNewPath() + ")");
            VirtualFile source = null;
            bool sourceIsFile = false;
            bool sourceIsDirectory = false;
            try
            {
                source = session.GetVirtualFile(request.GetOldPath());
                sourceIsDirectory = source.DirectoryExists(session);
                if (sourceIsDirectory == false)
                {
                    sourceIsFile = source.FileExists(session);
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to resolve path " + request.GetOldPath() + ": " + ex.Message);
                SendStatus(request.GetRequestId(), 20, "Invalid path " + request.GetOldPath());
                return;
            }
            VirtualFile target = null;
            bool targetIsFile = false;
            bool targetIsDirectory = false;
            try
            {
                target = session.GetVirtualFile(request.GetNewPath());
                targetIsDirectory = target.DirectoryExists(session);
                if (targetIsDirectory == false)
                {
                    targetIsFile = target.FileExists(session);
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to resolve path " + request.GetNewPath() + ": " + ex.Message);
                SendStatus(request.GetRequestId(), 20, "Invalid path: " + request.GetNewPath());
                return;
            }
            if (session.Site.Configuration.IsFilenameAllowed(target.Name) == false)
            {
                log.Error("Filename '" + target.Name + "' not allowed");
                SendStatus(request.GetRequestId(), 20, "Filename not allowed: " + target.Name);
                return;
            }
            if (targetIsFile || targetIsDirectory)
            {
                string error = "Cannot rename: " + request.GetNewPath() + " exists";
                log.Error(error);
                SendStatus(request.GetRequestId(), 11, error);
                return;
            }
            if (sourceIsFile == false && sourceIsDirectory == false)
            {
                string error = "Cannot rename: " + request.GetOldPath() + " does not exist";
                log.Error(error);
                SendStatus(request.GetRequestId(), 2, error);
                return;
            }
            try
            {
                source.MoveTo(session, target);
                // Only the source path's cache entry is dropped.
                attributeCache.Invalidate(source.GetFullPath());
            }
            catch (Exception ex)
            {
                string error = "Failed to move file " + request.GetOldPath() + " => " + request.GetNewPath() + ": " + ex.Message;
                log.Error(error);
                SendStatus(request.GetRequestId(), 3, error);
                return;
            }
            log.Log(Level.INFO, "Moved " + request.GetOldPath() + " => " + request.GetNewPath());
            SendStatus(request.GetRequestId(), 0, "file/directory moved");
        }

        /// <summary>
        /// Creates a directory only when nothing exists at the path. An existing file or directory
        /// gets status 11, and a failure to create gets status 3.
        /// </summary>
        internal void HandleMkDir(MakeDirRequest request)
        {
            log.Log(Level.DEBUG, "OnMkDir(" + request.Path + ")");
            VirtualFile dir = null;
            bool isFile = false;
            bool isDirectory = false;
            try
            {
                dir = session.GetVirtualFile(request.Path);
                isDirectory = dir.DirectoryExists(session);
                if (isDirectory == false)
                {
                    isFile = dir.FileExists(session);
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to resolve path " + request.Path + ": " + ex.Message);
                SendStatus(request.GetRequestId(), 20, "Invalid path " + request.Path);
                return;
            }
            if (isFile || isDirectory)
            {
                string error = "Cannot create directory: " + request.Path + " exists";
                log.Error(error);
                SendStatus(request.GetRequestId(), 11, error);
                return;
            }
            try
            {
                dir.CreateDirectory(session);
            }
            catch (Exception ex)
            {
                string error = "Failed to create directory " + request.Path + ": " + ex.Message;
                log.Error(error);
                SendStatus(request.GetRequestId(), 3, error);
                return;
            }
            log.Log(Level.INFO, "Created directory " + request.Path);
            SendStatus(request.GetRequestId(), 0, "directory created");
        }

        /// <summary>
        /// Removes a directory. A path that is a file gets status 19 and a missing path gets status
        /// 2.
        /// </summary>
        internal void HandleRmDir(RemoveDirRequest request)
        {
            log.Log(Level.DEBUG, "OnRmDir(" + request.Path + ")");
            VirtualFile dir = null;
            bool isFile = false;
            bool isDirectory = false;
            try
            {
                dir = session.GetVirtualFile(request.Path);
                isDirectory = dir.DirectoryExists(session);
                if (isDirectory == false)
                {
                    isFile = dir.FileExists(session);
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to resolve path " + request.Path + ": " + ex.Message);
                SendStatus(request.GetRequestId(), 20, "Invalid path " + request.Path);
                return;
            }
            string error = null;
            if (isFile)
            {
                error = "Cannot remove directory: " + request.Path + " is not a directory";
                log.Error(error);
                SendStatus(request.GetRequestId(), 19, error);
                return;
            }
            if (isDirectory == false)
            {
                error = "Cannot remove directory: " + request.Path + " does not exist";
                log.Error(error);
                SendStatus(request.GetRequestId(), 2, error);
                return;
            }
            try
            {
                dir.DeleteDirectory(session);
                attributeCache.Invalidate(dir.GetFullPath());
            }
            catch (VirtualZipFileException ex)
            {
                error = "Failed to remove directory " + request.Path + ": " + ex.Message;
                log.Error(error);
                SendStatus(request.GetRequestId(), 3, error);
                return;
            }
            catch (Exception ex)
            {
                try
                {
                    List<VirtualFileInfo> contents = dir.GetFileInfos(session, null);
                    if (contents.Count > 0)
                    {
                        error = "Failed to remove non-empty directory " + request.Path + ": " + ex.Message;
                        log.Error(error);
                        SendStatus(request.GetRequestId(), 18, error);
                        return;
                    }
                }
                catch (Exception)
                {
                }
                error = "Failed to remove directory " + request.Path + ": " + ex.Message;
                log.Error(error);
                SendStatus(request.GetRequestId(), 3, error);
                return;
            }
            log.Log(Level.INFO, "Removed directory " + request.Path);
            SendStatus(request.GetRequestId(), 0, "directory removed");
        }

        /// <summary>
        /// Passes incoming channel bytes to the ChannelWindow created for this instance.
        /// </summary>
        public void Write(byte[] data, int offset, int length)
        {
            channelWindow.OnData(data, offset, length);
        }

        public void OnExtendedData(int type, byte[] data)
        {
            log.Log(Level.DEBUG, "OnExtendedData(type=" + type + ")");
        }

        /// <summary>
        /// Logs the channel as closed and releases everything through CloseChannel.
        /// </summary>
        public void Flush()
        {
            log.Debug("OnChannelClosed()");
            CloseChannel();
        }

        /// <summary>
        /// Logs channel EOF and also runs CloseChannel, so either event shuts the server down. A
        /// second call finds empty tables and only sets the flag again.
        /// </summary>
        public void Connect()
        {
            log.Debug("OnChannelEOF()");
            CloseChannel();
        }

        /// <summary>
        /// Shuts down under the pathHandles lock. The closed flag is set first, so DispatchMessage
        /// rejects new messages. The queue processor is stopped, directory handles are dropped,
        /// every open file handle is closed and all three tables are cleared. An exception at any
        /// step is logged and skips the rest of the inner block.
        /// </summary>
        void CloseChannel()
        {
            Dictionary<string, OpenFileHandle>.Enumerator enumerator;
            Dictionary<string, string> lockObject;
            Monitor.Enter(lockObject = pathHandles);
            try
            {
                SetClosed(true);
                try
                {
                    queueProcessor.Stop();
                    if (dirHandles.Count > 0)
                    {
                        dirHandles.Clear();
                    }
                    if (fileHandles.Count > 0)
                    {
                        enumerator = fileHandles.GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            enumerator.Current.Value.Close();
                        }
                        fileHandles.Clear();
                    }
                    pathHandles.Clear();
                }
                catch (Exception ex)
                {
                    log.Warn("Error closing channel: {0}", ex, ex.Message);
                }
                log.Debug("Closed SFTP channel");
            }
            finally
            {
                Monitor.Exit(lockObject);
            }
        }

        /// <summary>
        /// Only logs the failure at debug level; nothing is closed here.
        /// </summary>
        public void RaiseFailure(Exception ex, string message)
        {
            log.Debug(message, ex);
        }

        public void Disconnect()
        {
            log.Log(Level.DEBUG, "SFTP ready");
        }

        public void WriteEncoded(byte type, byte[] data, int offset, int length)
        {
            log.Log(Level.DEBUG, "OnMiscPacket(" + type + ")");
        }

        /// <summary>
        /// Builds a status with a UTF-8 message. Codes 0 and 1 are logged at debug level without
        /// the message; all other codes are logged at warn level with it. The wire form depends on
        /// clientVersion, so a status sent before init is encoded for version 0.
        /// </summary>
        internal void SendStatus(int requestId, int code, string message)
        {
            SshFxpStatus status = new SshFxpStatus(requestId, code, message, Encoding.UTF8);
            if (code == 0 || code == 1)
            {
                log.Log(Level.DEBUG, "Sending {0} [requestid={1},code={2}]", status.Name, requestId, code);
            }
            else
            {
                log.Log(Level.WARN, "Sending {0} [requestid={1},code={2},msg={3}]", status.Name, requestId, code, message);
            }
            channel.Write(status.ToByteArray(clientVersion));
        }

        /// <summary>
        /// Builds a directory-listing entry from file info. It uses the same directory/file flags
        /// and default permission strings as SendAttributes, plus the size, the session user name
        /// and the comma-joined group names. The last write time becomes int seconds since the Unix
        /// epoch in UTC.
        /// </summary>
        NameEntry CreateNameEntry(VirtualFileInfo info)
        {
            SftpFileAttributes attributes = new SftpFileAttributes();
            attributes.SetDirectory(info.IsDirectory);
            attributes.SetFile(info.IsDirectory == false);
            if (info.IsExecutable == true || info.IsDirectory == true)
            {
                attributes.SetPermissionString(VirtualFileInfo.EXE_DEFAULT_PERMS);
            }
            else
            {
                attributes.SetPermissionString(VirtualFileInfo.NON_EXE_DEFAULT_PERMS);
            }
            attributes.Size = info.Length;
            attributes.User = session.User.UserName;
            attributes.Group = string.Join(",", session.Groups);
            TimeSpan elapsed;
            NameEntry entry;
            DateTime lastWrite = info.LastWriteTime;
            elapsed = lastWrite.ToUniversalTime().Subtract(SftpFileAttributes.UnixEpoch);
            attributes.SetModifyTime((int) elapsed.TotalSeconds);
            entry = new NameEntry(info.Name, attributes, null);
            attributes.User = "";
            attributes.Group = "";
            return entry;
        }

        /// <summary>
        /// Creates the logger and the shared attribute cache once, before the class is first used,
        /// so instance code can use both without checks.
        /// </summary>
        static SftpSubsystemServer()
        {
            log = Logger.GetLogger("SFTPSubsystemServer");
            attributeCache = new AttributeCache();
        }
    }
}
