/*
 * Exposes server administration data as a mostly read-only virtual file tree. The root has four
 * folders: log files taken from the current log4net appenders plus a live event stream, a
 * generated XML list of users, the configuration store and its tables as one XML file per row, and
 * script extension files kept on disk. Most query methods test a path against the fixed folder
 * names in turn, so existence, length, listing and reading resolve a path through similar checks.
 * LoadLogFiles rebuilds the shared logFiles dictionary from the logging configuration on each call
 * that needs it. Config rows are named from their primary key values, and GetRow turns such a name
 * back into a row lookup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.FtpServer.Admin
{
    public class AdminAdapter : FileSystem.FileSystemAdapter
    {
        /// <summary>
        /// Virtual paths are compared without a leading slash, with "/" between segments and "" for
        /// the root. For example, the audit folder is "log/Audit" and the live stream is
        /// "log/Realtime.log".
        /// </summary>
        public const string LOG_DIRECTORY = "log";
        public const string AUDIT_DIRECTORY = "Audit";
        public const string LOG_CONFIG_FILE = "log.config";
        public const string USER_DIRECTORY = "user";
        public const string CONFIG_DIRECTORY = "config";
        public const string EXTENSIONS_DIRECTORY = "extensions";
        /// <summary>
        /// This name is served as the raw bytes returned by the config store, not as generated XML.
        /// </summary>
        public const string CONFIG_FILE = "config.sdf";
        /// <summary>
        /// This file does not exist on disk; its content is built from the user manager each time
        /// it is read, listed or measured.
        /// </summary>
        public const string USER_LIST = "listWithPasswords.xml";
        public const string REALTIME_FILE = "Realtime.log";

        /// <summary>
        /// Nominal size reported for the live log file, which has no real length. The stream's
        /// LengthSource also adds it to the bytes already delivered, so the reported length stays
        /// ahead of what has been read.
        /// </summary>
        private const long LOGGING_BUFFER_SIZE = 1000000;

        private static log4net.Repository.ILoggerRepository repository = log4net.LogManager.CreateRepository("temp");
        private Logger logger;
        private DateTime lastFilesLoadTime = DateTime.MinValue;
        /// <summary>
        /// Maps virtual log paths such as "log/server.log" or "log/Audit/x.log" to their files. It
        /// is cleared and refilled by LoadLogFiles, so entries can name backups that do not exist
        /// yet, which is why callers also test FileInfo.Exists.
        /// </summary>
        private Dictionary<string, LogFile> logFiles = new Dictionary<string, LogFile>();
        /// <summary>
        /// Filled by the constructor; only GetFileInfos consults it, so these tables are left out
        /// of the config listing but DirectoryExists and GetRow still resolve paths into them.
        /// </summary>
        private List<string> nonExportedTables = new List<string>();
        private EnterpriseDT.Net.Ssh.Tallelio.PKI.KeyPairLoader keyPairLoader = new EnterpriseDT.Net.Ssh.Tallelio.PKI.KeyPairLoader();
        /// <summary>
        /// Maps a logger name to the category text written into each live log line; a logger
        /// missing from the map is shown as "None".
        /// </summary>
        private Dictionary<string, string> categoryMap = new Dictionary<string, string>();
        /// <summary>
        /// Maximum number of event messages to buffer when streaming Realtime.log
        /// </summary>
        public const int MAX_EVENT_BUFFER_SIZE = 1000;

        /// <summary>
        /// Constructor
        /// </summary>
        public AdminAdapter()
            : base(false)
        {
            // A logger is named "AdminAdapter", which BuildCategoryMap files under "Admin", so
            // this adapter's own messages show as Admin when they reach the live stream.
            logger = Logger.GetLogger("AdminAdapter");
            nonExportedTables.Add("TrashHeap1");
            nonExportedTables.Add("TrashHeap2");
            nonExportedTables.Add("SyncInfo");
            nonExportedTables.Add("ChangeSet");
            // The map must be filled before any live stream formats events, since OnRead looks up
            // every event's logger name in it.
            BuildCategoryMap();
        }

        private string UserListPath
        {
            // Yields "user/listWithPasswords.xml", matching the name listed under the user folder.
            get { return USER_DIRECTORY + "/" + USER_LIST; }
        }

        /// <summary>
        /// Releases all resources used by this FileSystemAdapter
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// The virtual path is handed back unchanged; this adapter has no separate physical
        /// mapping.
        /// </summary>
        public override string GetAdapterFilePath(
           EnterpriseDT.Net.FtpServer.Core.ISession session,
           EnterpriseDT.Net.FtpServer.FileSystem.IFileSystemNode node,
           string path)
        {
            return path;
        }

        /// <summary>
        /// Returns whether the specified file exists.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="node"></param>
        /// <param name="path"></param>
        /// <returns>true if the specified file exists</returns>
        public override bool FileExists(
            EnterpriseDT.Net.FtpServer.Core.ISession session,
            EnterpriseDT.Net.FtpServer.FileSystem.IFileSystemNode node,
            string path)
        {
            // Log paths are reloaded first so the lookup below reflects the appenders configured
            // right now.
            LoadLogFiles();
            // The user list counts as existing whatever the license edition; the edition is only
            // checked when the file is read.
            if (path == UserListPath)
            {
                return true;
            }

            // A key whose file is missing, such as a backup that has not been rolled yet, falls
            // through to the later checks instead of being reported.
            if (logFiles.ContainsKey(path) && logFiles[path].FileInfo.Exists)
            {
                return true;
            }

            if (path == LOG_DIRECTORY + "/" + REALTIME_FILE)
            {
                return true;
            }

            if (path == CONFIG_DIRECTORY + "/" + CONFIG_FILE)
            {
                return true;
            }

            // Matches "config/<table>/<key>.xml" when the key names an existing row; any other
            // shape gives null here.
            if (GetRow(session, path) != null)
            {
                return true;
            }

            // The path != check keeps the folder itself out, and the folder check is needed
            // because GetPlugIn throws for paths outside the extensions folder.
            if (PathUtil.GetFolderPath(path) == EXTENSIONS_DIRECTORY && path != EXTENSIONS_DIRECTORY)
            {
                Config.ConfigDataSet.PlugInRow _row = GetPlugIn(session, path);
                // Only plug-ins whose configuration file ends in .jss, in any letter case, are
                // shown as files, and only when that file is present on disk.
                if (_row != null && PathUtil.GetExtension(_row.ConfigurationPath).ToLower() == ".jss")
                {
                    if (File.Exists(GetPlugInFilePath(session, path)))
                    {
                        return true;
                    };
                }
            }

            return false;
        }


        /// <summary>
        /// Returns whether the specified directory exists.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="node"></param>
        /// <param name="path"></param>
        /// <returns>true if the specified directory exists</returns>
        public override bool DirectoryExists(EnterpriseDT.Net.FtpServer.Core.ISession session,
            EnterpriseDT.Net.FtpServer.FileSystem.IFileSystemNode node, string path)
        {
            // These folders always exist, with "" as the root; log/Audit is reported even if no
            // audit appender is configured.
            if (path == ""
                || path == LOG_DIRECTORY
                || path == LOG_DIRECTORY + "/" + AUDIT_DIRECTORY
                || path == USER_DIRECTORY
                || path == CONFIG_DIRECTORY
                || path == EXTENSIONS_DIRECTORY)
            {
                return true;
            }

            Config.ConfigDataSet _config = ((SessionContracts.ISessionContext)session).Site.Server.GetConfigSet();
            List<string> _children = VirtualFiles.VirtualFile.ExplodePath(path);
            // A second-level folder under config exists exactly when the config data set has a
            // table of that name, including tables hidden from the listing.
            if (_children.Count == 2 && _children[0] == CONFIG_DIRECTORY && _config.Tables.Contains(_children[1]))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Opens a read stream for the specified file.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="node"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        public override Stream GetReadStream(EnterpriseDT.Net.FtpServer.Core.ISession session,
            EnterpriseDT.Net.FtpServer.FileSystem.IFileSystemNode node, string path)
        {
            // Sources are tried in a fixed order: log files on disk, the live stream, extension
            // files, the user list, then the config folder.
            LoadLogFiles();
            if (logFiles.ContainsKey(path) && logFiles[path].FileInfo.Exists)
            {
                // FileShare.ReadWrite is needed because log4net keeps the file open for writing
                // while it is downloaded.
                return new LogFileStream(logFiles[path].FileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }

            if (path == LOG_DIRECTORY + "/" + REALTIME_FILE)
            {
                return GetRealTimeLogStream();
            }

            // An unknown or non-GUID file name fails inside GetPlugInFilePath, with
            // VirtualFileNotFoundException or a GUID parse error.
            if (PathUtil.GetFolderPath(path) == EXTENSIONS_DIRECTORY)
            {
                return new FileStream(GetPlugInFilePath(session, path), FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            }

            if (path == UserListPath)
            {
                // Editions that compare lower than Professional get a permission error rather than
                // the user list.
                EnterpriseDT.Util.License.Edition _edition = ((SessionContracts.ISessionContext)session).Site.Server.GetConfigSet().ConfigEdition;
                if (_edition < EnterpriseDT.Util.License.Edition.Professional)
                {
                    throw new FileSystem.VirtualFilePermissionException(
                       "Feature not available in CompleteFTP {0}.  Requires CompleteFTP {1} or higher",
                       _edition, 
                       EnterpriseDT.Util.License.Edition.Professional);
                }

                // Passing true adds each user's stored plain password to the XML along with the
                // hash.
                return GetStream(GetUserList(session, true));
            }
            // Splits the path into segments, e.g. "config/User/abc.xml" gives three segments with
            // "config" first.
            List<string> _children = VirtualFiles.VirtualFile.ExplodePath(path);
            if (_children[0] == CONFIG_DIRECTORY)
            {
                if (_children[1] == CONFIG_FILE)
                {
                    byte[] _buffer = new byte[0];
                    // The config store returns the whole configuration file, which is wrapped in a
                    // memory stream so it can be read like a file.
                    _buffer = ((SessionContracts.ISessionContext)session).Site.Server.ConfigStore.GetConfigFile();
                    return new MemoryStream(_buffer);
                }

                // Rows are only matched for three-segment paths; anything else under config ends
                // in the not-found error below.
                DataRow _row = GetRow(session, _children);
                if (_row != null)
                {
                    return GetStream(GetConfigXmlRow(_row));
                }
            }

            throw new FileSystem.VirtualFileNotFoundException(path);
        }

        /// <summary>
        /// Builds an endless stream of live log events. An appender added to the root logger fills
        /// a queue shared with the stream's read callback, which formats queued events into text
        /// lines. A line that does not fit in one read is kept in buffer and finished by the next
        /// read. Closing the stream wakes any blocked reader and detaches the appender, so the
        /// caller must close it to stop collecting events.
        /// </summary>
        private Stream GetRealTimeLogStream()
        {
            ManualResetEvent signal = new ManualResetEvent(false);
            Queue<log4net.Core.LoggingEvent> eventQueue = new Queue<log4net.Core.LoggingEvent>();
            // The appender is given the shared queue, the signal, 900, the event cap and a filter;
            // the reader relies on the same queue and signal.
            App.Logging.EventQueueAppender appender = new App.Logging.EventQueueAppender(
                eventQueue, signal, 900, MAX_EVENT_BUFFER_SIZE,  
                delegate(log4net.Core.LoggingEvent a)
                {
                    // The filter returns false for events from the ConfigLog and Audit loggers and
                    // true for all others.
                    if (a.LoggerName == "ConfigLog" || a.LoggerName == "Audit")
                    {
                        return false;
                    }

                    return true;
                });

            // State captured by the callbacks: isOpen is cleared on close, and buffer plus
            // bufferOffset hold the unsent rest of the current line.
            bool isOpen = true;
            byte[] buffer = null;
            int bufferOffset = 0;

            log4net.Repository.Hierarchy.Hierarchy _hier = (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository();
            // Attaching to the root of the default repository lets this appender see events from
            // every logger in it.
            _hier.Root.AddAppender(appender);

            CallbackStreams.CallbackStream str = new CallbackStreams.CallbackStream(true, false, false);
            long totalBytesRead = 0;
            // Each read first finishes any partial line, then formats queued events until the
            // request is full or the queue is empty, and returns the number of bytes copied.
            str.OnRead = delegate(byte[] requestBuffer, int requestOffset, int requestCount)
            {
                bool _wait;
                lock (eventQueue)
                {
                    // The check runs under the queue lock so it sees a consistent queue count; a
                    // reader with a leftover line or queued events never waits.
                    _wait = buffer == null && eventQueue.Count == 0;
                }

                if (_wait)
                {
                    // Blocks with no timeout until something sets the signal; OnClose sets it so a
                    // blocked read can end.
                    signal.WaitOne();
                }

                // After close the read returns 0, which readers take as end of stream.
                if (!isOpen)
                {
                    return 0;
                }

                int _totalRead = 0;
                if (buffer != null)
                {
                    // The leftover part of an earlier line is copied first so lines keep their
                    // order and are never split across other lines.
                    PutBuffer(ref buffer, ref bufferOffset, requestBuffer, ref requestOffset, ref requestCount, ref _totalRead);
                }

                lock (eventQueue)
                {
                    // Each iteration overwrites buffer, which is safe because PutBuffer either
                    // sends the whole line, clearing buffer, or fills the request, bringing
                    // requestCount to 0 so the loop ends with the rest kept.
                    while (eventQueue.Count > 0 && requestCount > 0)
                    {
                        log4net.Core.LoggingEvent _event = eventQueue.Dequeue();
                        string _categoryName;
                        if (!categoryMap.TryGetValue(_event.LoggerName, out _categoryName))
                        {
                            _categoryName = "None";
                        }

                        // Produces a line such as "2000-01-02 03:04:05,678 INFO Admin.AdminAdapter
                        // [tag] message" followed by CRLF, where the tag comes from the event's
                        // "tag" property.
                        string _str = string.Format("{0:yyyy-MM-dd HH:mm:ss,fff} {1} {2}.{3} [{4}] {5}\r\n",
                            _event.TimeStamp, _event.Level, _categoryName, 
                            _event.LoggerName, _event.Properties["tag"], _event.RenderedMessage);
                        buffer = System.Text.Encoding.UTF8.GetBytes(_str);
                        PutBuffer(ref buffer, ref bufferOffset, requestBuffer, ref requestOffset, ref requestCount, ref _totalRead);
                    }
                }

                // The signal is reset after each read so the next read waits again when nothing is
                // buffered.
                signal.Reset();

                totalBytesRead += _totalRead;
                return _totalRead;
            };

            // Gives a length always larger than the bytes already read; after 250 bytes it reports
            // 1,000,250.
            str.LengthSource = delegate()
            {
                return totalBytesRead + LOGGING_BUFFER_SIZE;
            };

            // Order matters: isOpen is cleared before the signal is set, so a woken reader returns
            // 0; the appender is then removed so events stop being queued.
            str.OnClose = delegate()
            {
                isOpen = false;
                signal.Set();
                _hier.Root.RemoveAppender(appender);
            };

            return str;
        }

        /// <summary>
        /// Copies as much of the pending line as fits and advances all counters. With a 120-byte
        /// line at offset 0 and requestCount 50, it copies 50, leaves bufferOffset at 50 and
        /// requestCount at 0; the next call copies the last 70 and clears the buffer.
        /// </summary>
        private static void PutBuffer(
            ref byte[] buffer, ref int bufferOffset,
            byte[] requestBuffer, ref int requestOffset, ref int requestCount, ref int totalRead)
        {
            int _count = Math.Min(buffer.Length - bufferOffset, requestCount);
            Array.Copy(buffer, bufferOffset, requestBuffer, requestOffset, _count);
            // When the rest fits exactly or with room to spare, the line is finished and the
            // buffer is dropped.
            if (_count < (buffer.Length - bufferOffset))
            {
                bufferOffset += _count; // left buffer unused
            }
            else
            {
                buffer = null;
                bufferOffset = 0;
            }

            totalRead += _count;
            requestOffset += _count;
            requestCount -= _count;
        }

        /// <summary>
        /// Finds the plug-in row whose ID is the file name, or null when no row has that ID.
        /// </summary>
        private EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.PlugInRow GetPlugIn(EnterpriseDT.Net.FtpServer.Core.ISession session, string path)
        {
            if (PathUtil.GetFolderPath(path) != EXTENSIONS_DIRECTORY)
            {
                throw new FileSystem.InvalidVirtualPathException("Extension plug-ins may only be loaded from /{0}", EXTENSIONS_DIRECTORY);
            }

            EnterpriseDT.Net.FtpServer.Config.ConfigDataSet _config = ((SessionContracts.ISessionContext)session).Site.Server.GetConfigSet();
            string _fileName = PathUtil.GetFileName(path);
            // The file name must be a GUID string; new Guid throws FormatException otherwise.
            return _config.PlugIn.FindByPlugInID(new Guid(_fileName));
        }

        private string GetPlugInFilePath(EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.PlugInRow row)
        {
            // The row's configuration path is turned into an absolute disk path by PlugInManager.
            return PlugIns.PlugInManager.GetAbsolutePath(row.ConfigurationPath);
        }

        private string GetPlugInFilePath(EnterpriseDT.Net.FtpServer.Core.ISession session, string path)
        {
            // A missing row becomes VirtualFileNotFoundException so callers can treat it like any
            // missing file.
            EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.PlugInRow _row = GetPlugIn(session, path);
            if (_row == null)
            {
                throw new FileSystem.VirtualFileNotFoundException(path);
            }

            return PlugIns.PlugInManager.GetAbsolutePath(_row.ConfigurationPath);
        }

        /// <summary>
        /// Opens a write stream for the specified file. Only extension plug-in files may be written.
        /// </summary>
        /// <param name="path">The virtual path to the file</param>
        /// <returns>A stream for writing the file</returns>
        public override Stream GetWriteStream(EnterpriseDT.Net.FtpServer.Core.ISession session,
            EnterpriseDT.Net.FtpServer.FileSystem.IFileSystemNode node, string path,
            EnterpriseDT.Net.FtpServer.FileSystem.VirtualFileMode mode)
        {
            // Log files are refused explicitly so a write to one gives a permission error rather
            // than not-found.
            LoadLogFiles();
            if (logFiles.ContainsKey(path) && logFiles[path].FileInfo.Exists)
            {
                throw new FileSystem.VirtualFilePermissionException("Cannot write to log-file: {0}", path);
            }

            if (PathUtil.GetFolderPath(path) == EXTENSIONS_DIRECTORY)
            {
                try
                {
                    // FileMode.Create truncates or creates the plug-in's file on disk;
                    // FileShare.Read lets others read it while it is written. A
                    // FileNotFoundException here falls through to the not-found error below.
                    return new FileStream(GetPlugInFilePath(session, path), FileMode.Create, FileAccess.Write, FileShare.Read);
                }
                catch (FileNotFoundException)
                {
                }
            }

            throw new FileSystem.VirtualFileNotFoundException(path);
        }

        /// <summary>
        /// Returns a collection of VirtualFileInfo objects representing the 
        /// files and directories contained under the specified path
        /// </summary>
        /// <param name="session">session object for "child" filesystem
        /// </param>
        /// <param name="node">the filesystem node the path is under
        /// </param>
        /// <param name="path">A virtual path to a directory</param>
        /// <returns>An array of VirtualFileInfo objects</returns>
        public override FileSystem.VirtualFileInfo[] GetFileInfos(EnterpriseDT.Net.FtpServer.Core.ISession session,
            EnterpriseDT.Net.FtpServer.FileSystem.IFileSystemNode node, string path, string pattern)
        {
            // Each known folder builds its own entries; any other path raises
            // VirtualDirectoryNotFoundException.
            List<FileSystem.VirtualFileInfo> _files = new List<FileSystem.VirtualFileInfo>();
            if (path == "")
            {
                _files.Add(new FileSystem.VirtualFileInfo(LOG_DIRECTORY));
                _files.Add(new FileSystem.VirtualFileInfo(USER_DIRECTORY));
                _files.Add(new FileSystem.VirtualFileInfo(CONFIG_DIRECTORY));
                _files.Add(new FileSystem.VirtualFileInfo(EXTENSIONS_DIRECTORY));
            }
            else if (path == LOG_DIRECTORY || path == LOG_DIRECTORY + "/" + AUDIT_DIRECTORY)
            {
                if (path == LOG_DIRECTORY)
                {
                    _files.Add(new FileSystem.VirtualFileInfo(AUDIT_DIRECTORY));
                    // The live log is listed with the nominal buffer size and the current time, as
                    // it has no file on disk.
                    _files.Add(new FileSystem.VirtualFileInfo(REALTIME_FILE, LOGGING_BUFFER_SIZE,
                        DateTime.Now, DateTime.Now, null));
                }

                LoadLogFiles();
                foreach (string _key in logFiles.Keys)
                {
                    // Keeps the folder part of each key, e.g. "log/Audit/audit.log" gives
                    // "log/Audit", so only files directly in the requested folder are listed.
                    string _baseConfigPath = _key.Substring(0, _key.LastIndexOf('/'));
                    LogFile _info = logFiles[_key];
                    if (_baseConfigPath == path && _info.FileInfo.Exists)
                    {
                        // LogFile entries are added directly, so their size and times come from
                        // the file on disk.
                        _files.Add(_info);
                    }
                }
            }
            else if (path == USER_DIRECTORY)
            {
                // The length is found by building the whole user list and counting its bytes, the
                // same content GetReadStream serves.
                Stream _fs = GetStream(GetUserList(session, true));
                long _length = 0;
                try
                {
                    _length = GetFileLength(_fs);
                }
                finally
                {
                    if (_fs != null) {  _fs.Dispose(); }
                }

                _files.Add(new FileSystem.VirtualFileInfo(USER_LIST, _length,
                    DateTime.Now, DateTime.Now, null));
            }
            else if (path == CONFIG_DIRECTORY)
            {
                // The config file length is the byte count of the full file fetched from the
                // store.
                int _length = ((SessionContracts.ISessionContext)session).Site.Server.ConfigStore.GetConfigFile().Length;
                _files.Add(new FileSystem.VirtualFileInfo(CONFIG_FILE, _length,
                    DateTime.Now, DateTime.Now, null));

                EnterpriseDT.Net.FtpServer.Config.ConfigDataSet _config = ((SessionContracts.ISessionContext)session).Site.Server.GetConfigSet();
                foreach (DataTable _table in _config.Tables)
                {
                    if (!nonExportedTables.Contains(_table.TableName))
                    {
                        // Each exported table is shown as a folder of zero length, dated now.
                        _files.Add(new FileSystem.VirtualFileInfo(_table.TableName, true, 0, DateTime.Now, DateTime.Now, null));
                    }
                }
            }
            else if (path.StartsWith(CONFIG_DIRECTORY + "/"))
            {
                List<string> _children = VirtualFiles.VirtualFile.ExplodePath(path);
                if (_children.Count == 2)
                {
                    EnterpriseDT.Net.FtpServer.Config.ConfigDataSet _config = ((SessionContracts.ISessionContext)session).Site.Server.GetConfigSet();
                    string _childName = _children[1];
                    if (_config.Tables.Contains(_childName))
                    {
                        DataTable _childTable = _config.Tables[_childName];
                        foreach (DataRow _row in _childTable.Rows)
                        {
                            string _rowName = "";
                            // The file name joins the primary key values with "-", removing any
                            // "-" inside a value; a GUID key gives its 32 hex digits, and a key of
                            // (GUID, "x") gives "<32 hex digits>-x.xml".
                            foreach (DataColumn _column in _childTable.PrimaryKey)
                            {
                                if (_rowName != "")
                                {
                                    _rowName += "-";
                                }
                                _rowName += _row[_column].ToString().Replace("-", "");
                            }

                            _rowName += ".xml";
                            DateTime _created;
                            // Tables without a CreatedTime column show the current time as
                            // creation time.
                            if (_childTable.Columns.Contains("CreatedTime"))
                            {
                                _created = (DateTime)_row["CreatedTime"];
                            }
                            else
                            {
                                _created = DateTime.Now;
                            }

                            DateTime _modified;
                            if (_childTable.Columns.Contains("ModifiedTime"))
                            {
                                // A null ModifiedTime falls back to the created time; tables
                                // without the column use now.
                                if (_row.IsNull("ModifiedTime"))
                                {
                                    _modified = _created;
                                }
                                else
                                {
                                    _modified = (DateTime)_row["ModifiedTime"];
                                }
                            }
                            else
                            {
                                _modified = DateTime.Now;
                            }

                            // Each row's length is measured by serializing its XML, so listing a
                            // large table serializes every row.
                            Stream _fs = GetStream(GetConfigXmlRow(_row));
                            long _length;
                            try
                            {
                                _length = GetFileLength(_fs);
                            }
                            finally
                            {
                                if (_fs != null) { _fs.Dispose(); }
                            }

                            _files.Add(new FileSystem.VirtualFileInfo(_rowName,
                                _length, _created, _modified, null));
                        }
                    }
                }
            }
            else if (PathUtil.GetFolderPath(path) == EXTENSIONS_DIRECTORY)
            {
                Config.ConfigDataSet _config = ((SessionContracts.ISessionContext)session).Site.Server.GetConfigSet();
                // Lists one entry per plug-in whose configuration path ends in .jss, named by the
                // plug-in ID with the file's size and times.
                foreach (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.PlugInRow _row in _config.PlugIn)
                {
                    if (!_row.IsConfigurationPathNull() && PathUtil.GetExtension(_row.ConfigurationPath) == ".jss")
                    {
                        try
                        {
                            FileInfo _fileInfo = new FileInfo(GetPlugInFilePath(_row));
                            _files.Add(new FileSystem.VirtualFileInfo(_row.PlugInID.ToString(), _fileInfo.Length,
                                _fileInfo.CreationTime, _fileInfo.LastWriteTime,
                                null));
                        }
                        catch (Exception _ex)
                        {
                            // An error for one plug-in is logged and skipped so the rest of the
                            // listing still comes back.
                            logger.Warn("Error accessing plug-in", _ex);
                        }
                    }
                }
            }
            else
            {
                // Covers any path not matched above, including config paths deeper than one table
                // level.
                throw new FileSystem.VirtualDirectoryNotFoundException(path);
            }

            return _files.ToArray();
        }

        /// <summary>
        /// Returns the length of the specified file
        /// </summary>
        public override long GetFileLength(EnterpriseDT.Net.FtpServer.Core.ISession session,
            EnterpriseDT.Net.FtpServer.FileSystem.IFileSystemNode node, string path)
        {
            // Checks follow the same order as the other lookups: log files, the live log, the user
            // list, folders, extensions, then config.
            LoadLogFiles();
            if (logFiles.ContainsKey(path) && logFiles[path].FileInfo.Exists)
            {
                return logFiles[path].FileInfo.Length;
            }

            if (path == LOG_DIRECTORY + "/" + REALTIME_FILE)
            {
                return LOGGING_BUFFER_SIZE;
            }

            if (path == UserListPath)
            {
                using (Stream _fs = GetStream(GetUserList(session, true)))
                {
                    return GetFileLength(_fs);
                }
            }

            // Folders report 0; this runs before the extensions check, so the extensions folder
            // itself gives 0.
            if (DirectoryExists(session, node, path))
            {
                return 0;
            }

            if (PathUtil.GetFolderPath(path) == EXTENSIONS_DIRECTORY && path != EXTENSIONS_DIRECTORY)
            {
                Config.ConfigDataSet.PlugInRow _plugIn = GetPlugIn(session, path);
                // Plug-ins without a .jss configuration file are treated as missing, like in
                // FileExists.
                if (_plugIn == null || PathUtil.GetExtension(_plugIn.ConfigurationPath).ToLower() != ".jss")
                {
                    throw new FileSystem.VirtualFileNotFoundException(path);
                }

                try
                {
                    // FileInfo.Length throws FileNotFoundException when the file is absent, which
                    // becomes the virtual not-found error.
                    return new FileInfo(GetPlugInFilePath(_plugIn)).Length;
                }
                catch (FileNotFoundException)
                {
                    throw new FileSystem.VirtualFileNotFoundException(path);
                }
            }

            List<string> _children = VirtualFiles.VirtualFile.ExplodePath(path);
            // "config/config.sdf" gives the stored file's byte count; a row path gives the length
            // of its XML.
            if (_children[0] == CONFIG_DIRECTORY)
            {
                if (_children[1] == CONFIG_FILE)
                {
                    return ((SessionContracts.ISessionContext)session).Site.Server.ConfigStore.GetConfigFile().Length;
                }

                DataRow _row = GetRow(session, _children);
                if (_row != null)
                {
                    using (Stream _fs = GetStream(GetConfigXmlRow(_row)))
                    {
                        return GetFileLength(_fs);
                    }
                }
            }

            throw new FileSystem.VirtualFileNotFoundException(path);
        }

        /// <summary>
        /// Returns the time at which the specified file was last modified
        /// </summary>
        public override DateTime GetModifiedTime(EnterpriseDT.Net.FtpServer.Core.ISession session,
            EnterpriseDT.Net.FtpServer.FileSystem.IFileSystemNode node, string path)
        {
            // Only log files carry their own time; every other path, including the user list and
            // live log, reports the config store's last modified time.
            LoadLogFiles();
            if (logFiles.ContainsKey(path) && logFiles[path].FileInfo.Exists)
            {
                return logFiles[path].FileInfo.LastWriteTime;
            }

            return ((SessionContracts.ISessionContext)session).Site.Server.ConfigStore.GetLastModifiedTime();
        }

        /// <summary>
        /// Changing times, creating, deleting, moving and copying are all refused; the only change
        /// this adapter allows is writing an extension file.
        /// </summary>
        public override void SetModifiedTime(EnterpriseDT.Net.FtpServer.Core.ISession session,
            EnterpriseDT.Net.FtpServer.FileSystem.IFileSystemNode node, string path, DateTime dateTime)
        {
            throw new FileSystem.VirtualFilePermissionException("Cannot change modified time");
        }

        public override void CreateDirectory(EnterpriseDT.Net.FtpServer.Core.ISession session,
            EnterpriseDT.Net.FtpServer.FileSystem.IFileSystemNode node, string path)
        {
            throw new FileSystem.VirtualFilePermissionException("Cannot create folder");
        }

        public override void DeleteFile(EnterpriseDT.Net.FtpServer.Core.ISession session,
            EnterpriseDT.Net.FtpServer.FileSystem.IFileSystemNode node, string path)
        {
            throw new FileSystem.VirtualFilePermissionException("Cannot delete file");
        }

        public override void DeleteDirectory(EnterpriseDT.Net.FtpServer.Core.ISession session,
            EnterpriseDT.Net.FtpServer.FileSystem.IFileSystemNode node, string path)
        {
            throw new FileSystem.VirtualFilePermissionException("Cannot delete folder");
        }

        public override bool MoveFile(EnterpriseDT.Net.FtpServer.Core.ISession session,
            EnterpriseDT.Net.FtpServer.FileSystem.IFileSystemNode fromNode, string fromPath,
            EnterpriseDT.Net.FtpServer.FileSystem.FileSystemAdapter toAdapter,
            EnterpriseDT.Net.FtpServer.FileSystem.IFileSystemNode toNode, string toPath)
        {
            throw new FileSystem.VirtualFilePermissionException("Cannot move file");
        }

        public override bool CopyFile(EnterpriseDT.Net.FtpServer.Core.ISession session,
            EnterpriseDT.Net.FtpServer.FileSystem.IFileSystemNode fromNode, string fromPath,
            EnterpriseDT.Net.FtpServer.FileSystem.FileSystemAdapter toAdapter,
            EnterpriseDT.Net.FtpServer.FileSystem.IFileSystemNode toNode, string toPath)
        {
            throw new FileSystem.VirtualFilePermissionException("Cannot copy file");
        }

        public override FileSizeWatching.ISizeWatcher GetSizeWatcher(EnterpriseDT.Net.FtpServer.Core.ISession session,
            EnterpriseDT.Net.FtpServer.FileSystem.IFileSystemNode node, string path)
        {
            return null;
        }

        private void LoadLogFiles()
        {
            logFiles.Clear();
            foreach (log4net.Appender.IAppender _appender in log4net.LogManager.GetRepository().GetAppenders())
            {
                if (_appender is log4net.Appender.FileAppender)
                {
                    string _file = ((log4net.Appender.FileAppender)_appender).File;
                    string _logConfigPath;
                    // The audit appender is recognised by its name, which places its files under
                    // the Audit folder.
                    if (_appender.Name != Trigger.AuditTrigger.AUDIT_APPENDER_NAME)
                    {
                        _logConfigPath = LOG_DIRECTORY + "/" + Path.GetFileName(_file);
                    }
                    else
                    {
                        _logConfigPath = LOG_DIRECTORY + "/" + AUDIT_DIRECTORY + "/" + Path.GetFileName(_file);
                    }

                    logger.Log(Level.ALL, "Found log file {0}", _file);
                    // Assigning through the indexer means two appenders with the same file name
                    // share one key, and the later one wins.
                    logFiles[_logConfigPath] = new LogFile(_file);
                    if (_appender is log4net.Appender.RollingFileAppender)
                    {
                        log4net.Appender.RollingFileAppender _rollingAppender =
                            (log4net.Appender.RollingFileAppender)_appender;
                        // One entry is added for each backup number from 1 to MaxSizeRollBackups;
                        // with 0 no backups are added.
                        for (int _i = 1; _i <= _rollingAppender.MaxSizeRollBackups; _i++)
                        {
                            string _logConfigBackupName = null;
                            string _logBackupName = null;
                            if (_rollingAppender.RollingStyle == log4net.Appender.RollingFileAppender.RollingMode.Date)
                            {
                                // Date rolling adds the date of each of the previous days,
                                // formatted with the audit date format, to both names; backup 1
                                // uses yesterday.
                                string _template = "{0}{1:" + Trigger.AuditTrigger.DATE_FORMAT + "}";
                                DateTime _date = DateTime.Today.Add(new TimeSpan(-_i, 0, 0, 0));
                                _logConfigBackupName = string.Format(_template, _logConfigPath, _date);
                                _logBackupName = string.Format(_template, _file, _date);
                            }
                            else
                            {
                                // Size rolling appends the backup number, e.g. "log/server.log.1"
                                // for "C:\logs\server.log.1".
                                _logConfigBackupName = _logConfigPath + "." + _i;
                                _logBackupName = _file + "." + _i;
                            }

                            logFiles[_logConfigBackupName] = new LogFile(_logBackupName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Convenience overload that splits the path before the lookup.
        /// </summary>
        private DataRow GetRow(EnterpriseDT.Net.FtpServer.Core.ISession session, string path)
        {
            List<string> _children = VirtualFiles.VirtualFile.ExplodePath(path);
            return GetRow(session, _children);
        }

        private DataRow GetRow(EnterpriseDT.Net.FtpServer.Core.ISession session, List<string> children)
        {
            EnterpriseDT.Net.FtpServer.Config.ConfigDataSet _config = ((SessionContracts.ISessionContext)session).Site.Server.GetConfigSet();
            if (children.Count == 3 && children[0] == CONFIG_DIRECTORY && _config.Tables.Contains(children[1]))
            {
                string _tableName = children[1];
                if (_config.Tables.Contains(_tableName))
                {
                    DataTable _table = _config.Tables[_tableName];
                    // Reverses the listing name: ".xml" is removed and the rest is split on "-",
                    // so "<32 hex digits>-x.xml" gives two key parts.
                    string[] _keys = EnterpriseDT.Util.CommaSeparatedList.FromString(children[2].Replace(".xml", ""), "-");
                    // A name with a different number of parts than the table's primary key columns
                    // cannot be a row.
                    if (_keys.Length != _table.PrimaryKey.Length)
                    {
                        return null;
                    }

                    object[] _rowKeys = new object[_keys.Length];
                    for (int _i = 0; _i < _rowKeys.Length; _i++)
                    {
                        DataColumn _col = _table.PrimaryKey[_i];
                        // GUID keys are parsed from text, which accepts the 32-digit form used in
                        // listings; other key types are passed as strings.
                        if (_col.DataType == typeof(Guid))
                        {
                            _rowKeys[_i] = new Guid(_keys[_i]);
                        }
                        else
                        {
                            _rowKeys[_i] = _keys[_i];
                        }
                    }

                    // Rows.Find uses the table's primary key and gives null when no row matches.
                    DataRow _row = _table.Rows.Find(_rowKeys);
                    if (_row != null)
                    {
                        return _row;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Counts bytes by reading to the end one byte at a time; the stream is left at its end,
        /// and disposing it stays with the caller.
        /// </summary>
        private long GetFileLength(Stream _fs)
        {
            long _size = 0;
            while (_fs.ReadByte() >= 0)
            {
                _size++;
            }
            return _size;
        }

        /// <summary>
        /// Serializes the XML as UTF-8, indented by two spaces, then copies the bytes into a new
        /// stream positioned at the start; the copy is needed because the working stream is
        /// disposed when the using block ends.
        /// </summary>
        private Stream GetStream(System.Xml.XmlDocument doc)
        {
            using (MemoryStream _ms = new MemoryStream())
            {
                System.Xml.XmlTextWriter _xwr = new System.Xml.XmlTextWriter(_ms, UTF8Encoding.UTF8);
                _xwr.Formatting = System.Xml.Formatting.Indented;
                _xwr.Indentation = 2;
                doc.WriteTo(_xwr);
                _xwr.Close();
                return new MemoryStream(_ms.ToArray());
            }
        }

        /// <summary>
        /// Builds a document whose root element is named after the row's table, with one child
        /// element per column named after that column.
        /// </summary>
        private System.Xml.XmlDocument GetConfigXmlRow(DataRow row)
        {
            System.Xml.XmlDocument _doc = new System.Xml.XmlDocument();
            System.Xml.XmlElement _tableNode = _doc.CreateElement(row.Table.TableName);
            _doc.AppendChild(_tableNode);

            foreach (DataColumn _column in row.Table.Columns)
            {
                System.Xml.XmlElement _node = _doc.CreateElement(_column.ColumnName);
                _tableNode.AppendChild(_node);
                // Null columns still get an element, left empty, so every column appears in the
                // output.
                if (!row.IsNull(_column))
                {
                    object _val = row[_column];
                    if (_val is byte[])
                    {
                        // Byte array values are replaced by the text "binary" rather than written
                        // out.
                        _node.InnerText = "binary";
                    }
                    else if (_val is DateTime)
                    {
                        // Dates are written as "yyyy-MM-dd HH:mm:ss", e.g. "2000-01-02 03:04:05",
                        // dropping fractions of a second.
                        _node.InnerText = ((DateTime)_val).ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    else
                    {
                        _node.InnerText = _val.ToString();
                    }
                }
            }

            return _doc;
        }

        /// <summary>
        /// Builds a "Users" document with one "User" element per user from the user manager,
        /// holding attributes for name, state, expiry, authentication method, full name and ID, and
        /// child elements for passwords, public keys and site homes.
        /// </summary>
        private System.Xml.XmlDocument GetUserList(EnterpriseDT.Net.FtpServer.Core.ISession session, bool includePasswords)
        {
            System.Xml.XmlDocument _doc = new System.Xml.XmlDocument();
            System.Xml.XmlElement _usersNode = _doc.CreateElement("Users");
            _doc.AppendChild(_usersNode);

            EnterpriseDT.Net.FtpServer.Core.Server _server = ((SessionContracts.ISessionContext)session).Site.Server;
            foreach (Users.FtpUser _user in _server.UserManager.GetUsers())
            {
                System.Xml.XmlElement _userNode = _doc.CreateElement("User");
                _userNode.SetAttribute("UserName", _user.UserName);
                _userNode.SetAttribute("Enabled", _user.Enabled.ToString());
                // Expiry is only written when the date is less than DateTime.MaxValue, so users
                // that never expire have no ExpiryDate attribute.
                if (_user.ExpiryDate < DateTime.MaxValue)
                {
                    _userNode.SetAttribute("ExpiryDate", _user.ExpiryDate.ToString());
                }

                _userNode.SetAttribute("AuthenticationMethod", _user.GetPlatform().Name);
                if (_user.FullName != null)
                {
                    _userNode.SetAttribute("FullName", _user.FullName);
                }
                _userNode.SetAttribute("ID", _user.UserID.ToString());

                // Windows users get no password elements at all.
                if (!_user.IsWindowsUser())
                {
                    string _hash = _user.PasswordHash;
                    if (_hash != null)
                    {
                        System.Xml.XmlElement _passwordNode = _doc.CreateElement("Password");
                        _userNode.AppendChild(_passwordNode);
                        // The stored hash is written with Encoding "MD5"; a plain password, when
                        // included, follows as a second Password element with Encoding "None".
                        _passwordNode.SetAttribute("Encoding", "MD5");
                        _passwordNode.InnerText = _hash;
                    }

                    string _password = _user.UserRow.Password;
                    if (includePasswords && _password != null)
                    {
                        System.Xml.XmlElement _passwordNode = _doc.CreateElement("Password");
                        _userNode.AppendChild(_passwordNode);
                        _passwordNode.SetAttribute("Encoding", "None");
                        _passwordNode.InnerText = _password;
                    }
                }

                // Keys are grouped in an outer element that is also named "PublicKey", with one
                // inner "PublicKey" per key; DSA keys come first, then RSA keys in a separate
                // group.
                if (_user.GetPublicKeys(EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm.DSA).Length > 0)
                {
                    System.Xml.XmlElement _publicKeysNode = _doc.CreateElement("PublicKey");
                    _userNode.AppendChild(_publicKeysNode);
                    foreach (PublicKeys.DsaKey _key in _user.GetPublicKeys(EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm.DSA))
                    {
                        System.Xml.XmlElement _publicKeyNode = _doc.CreateElement("PublicKey");
                        _publicKeysNode.AppendChild(_publicKeyNode);
                        _publicKeyNode.SetAttribute("Algorithm", "DSA");
                        _publicKeyNode.InnerText = _key.FormatBase64EncodedPublicKeyBody();
                    }
                }

                if (_user.GetPublicKeys(EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm.RSA).Length > 0)
                {
                    System.Xml.XmlElement _publicKeysNode = _doc.CreateElement("PublicKey");
                    _userNode.AppendChild(_publicKeysNode);
                    foreach (RsaKeys.RsaKey _key in _user.GetPublicKeys(EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm.RSA))
                    {
                        System.Xml.XmlElement _publicKeyNode = _doc.CreateElement("PublicKey");
                        _publicKeysNode.AppendChild(_publicKeyNode);
                        _publicKeyNode.SetAttribute("Algorithm", "RSA");
                        _publicKeyNode.InnerText = _key.FormatBase64EncodedPublicKeyBody();
                    }
                }

                // One SiteHome element is added for each site where the user has a home node ID
                // other than Guid.Empty, holding the site name, node type, virtual path and node
                // configuration.
                foreach (EnterpriseDT.Net.FtpServer.Core.Site _site in _server.GetSites())
                {
                    if (_user.GetHomeNodeID(_site) != Guid.Empty)
                    {
                        FileSystem.FileSystemNode _node =
                            _site.FileSystem.GetNode(session, _user.GetHomeNodeID(_site));
                        System.Xml.XmlElement _siteHomeNode = _doc.CreateElement("SiteHome");
                        _userNode.AppendChild(_siteHomeNode); 
                        _siteHomeNode.SetAttribute("Site", _site.Name);
                        _siteHomeNode.SetAttribute("Type", _node.NodeType.Name);
                        _siteHomeNode.SetAttribute("VirtualPath", _node.GetPath(session));
                        _siteHomeNode.InnerText = _node.Configuration;
                    }
                }

                _usersNode.AppendChild(_userNode);
            }

            return _doc;
        }

        /// <summary>
        /// Fills the logger-name to category table used for live log lines. Assigning through the
        /// indexer never throws on a repeated name; the later entry wins, so TransferBuffer ends up
        /// as "Utility".
        /// </summary>
        private void BuildCategoryMap()
        {
            categoryMap["AdminAdapter"] = "Admin";
            categoryMap["EventQueueAppender"] = "Admin";
            categoryMap["AdminCustomCommands"] = "Admin";
            categoryMap["FolderAdmin"] = "Admin";
            categoryMap["LogChannel"] = "Admin";
            categoryMap["RemoteAccess"] = "Admin";
            categoryMap["ServerLink"] = "Admin";
            categoryMap["SourceCodeManager"] = "Admin";
            categoryMap["UserAdmin"] = "Admin";
            categoryMap["ClusterManager"] = "Cluster";
            categoryMap["ClusterNode"] = "Cluster";
            categoryMap["ClusterNodeBuilder"] = "Cluster";
            categoryMap["ConfigMerge"] = "Cluster";
            categoryMap["DataSetMerger"] = "Cluster";
            categoryMap["ConfigDataSet"] = "Core";
            categoryMap["ConfigLog"] = "Core";
            categoryMap["ConfigBackup"] = "Core";
            categoryMap["ConfigStore"] = "Core";
            categoryMap["Configuration"] = "Core";
            categoryMap["SecureConfiguration"] = "Core";
            categoryMap["AWUAuthenticator"] = "Core";
            categoryMap["Authenticator"] = "Core";
            categoryMap["AutoBanner"] = "Core";
            categoryMap["BandwidthLimiter"] = "Core";
            categoryMap["EmailProcessor"] = "Core";
            categoryMap["Group"] = "Core";
            categoryMap["IPFilterNameResolver"] = "Core";
            categoryMap["KeyVerifier"] = "Core";
            categoryMap["ListenerManager"] = "Core";
            categoryMap["PlugInManager"] = "Core";
            categoryMap["RemoteMethodInvoker"] = "Core";
            categoryMap["processUser"] = "Core";
            categoryMap["ProtocolListener"] = "Core";
            categoryMap["MetronomeThread"] = "Core";
            categoryMap["Server"] = "Core";
            categoryMap["UserSession"] = "Core";
            categoryMap["Site"] = "Core";
            categoryMap["SiteCommandProcessor"] = "Core";
            categoryMap["SocketListener"] = "Core";
            categoryMap["ThreadRunner"] = "Core";
            categoryMap["TimedEventThread"] = "Core";
            categoryMap["ImpersonationContext"] = "Core";
            categoryMap["User"] = "Core";
            categoryMap["UserConfig"] = "Core";
            categoryMap["UserProfile"] = "Core";
            categoryMap["UserCustomCommands"] = "Core";
            categoryMap["UserManager"] = "Core";
            categoryMap["DBAuth"] = "Core";
            categoryMap["DirectorySizeCalculator"] = "Core";
            categoryMap["WindowsSizeWatcher"] = "Core";
            categoryMap["VirtualFileSystem"] = "Core";
            categoryMap["FileSystemNode"] = "Core";
            categoryMap["RootFileSystemNode"] = "Core";
            categoryMap["ServerFolderBrowser"] = "Core";
            categoryMap["VirtualPath"] = "Core";
            categoryMap["FolderAdapter"] = "Core";
            categoryMap["SpecialFolder"] = "Core";
            categoryMap["WindowsAdapter"] = "Core";
            categoryMap["VersionDetails"] = "Core";
            categoryMap["WindowsImpersonation"] = "Core";
            categoryMap["WindowsUserTools"] = "Core";
            categoryMap["Audit"] = "Event";
            categoryMap["EmailTrigger"] = "Event";
            categoryMap["ProcessTrigger"] = "Event";
            categoryMap["TriggerManager"] = "Event";
            categoryMap["ShareAPI"] = "FileSharing";
            categoryMap["ShareIndex"] = "FileSharing";
            categoryMap["ShareInfo"] = "FileSharing";
            categoryMap["ShareFolderAdapter"] = "FileSharing";
            categoryMap["ShareWebApp"] = "FileSharing";
            categoryMap["BandwidthThrottler"] = "FTP";
            categoryMap["UnixFileParser2"] = "FTP";
            categoryMap["ExEventAggregator"] = "FTP";
            categoryMap["ExFTPActiveDataSocket"] = "FTP";
            categoryMap["ExFTPClient"] = "FTP";
            categoryMap["ExFTPConnection"] = "FTP";
            categoryMap["ExFTPControlSocket"] = "FTP";
            categoryMap["ExFTPPassiveDataSocket"] = "FTP";
            categoryMap["FTPActiveDataSocket"] = "FTP";
            categoryMap["FTPClient"] = "FTP";
            categoryMap["FTPConnection"] = "FTP";
            categoryMap["FTPControlSocket"] = "FTP";
            categoryMap["FTPDataSocket"] = "FTP";
            categoryMap["FTPFileFactory"] = "FTP";
            categoryMap["FTPFileSystemWatcher"] = "FTP";
            categoryMap["FTPServerWatcher"] = "FTP";
            categoryMap["FTPShell"] = "FTP";
            categoryMap["FTPSynchronizer"] = "FTP";
            categoryMap["TransferCounter"] = "FTP";
            categoryMap["FTPConnectionPool"] = "FTP";
            categoryMap["FTPTask"] = "FTP";
            categoryMap["FTPTaskProcessor"] = "FTP";
            categoryMap["OS400FileParser"] = "FTP";
            categoryMap["ClientRecursiveOperations"] = "FTP";
            categoryMap["ConnRecursiveOperations"] = "FTP";
            categoryMap["RecursiveOperations"] = "FTP";
            categoryMap["ScriptEngine"] = "FTP";
            categoryMap["SecureFTPConnection"] = "FTP";
            categoryMap["TandemFileParser"] = "FTP";
            categoryMap["UnixFileParser"] = "FTP";
            categoryMap["VMSFileParser"] = "FTP";
            categoryMap["WindowsFileParser"] = "FTP";
            categoryMap["SSLFTPActiveDataSocket"] = "FTP";
            categoryMap["SSLFTPCertificate"] = "FTP";
            categoryMap["SSLFTPClient"] = "FTP";
            categoryMap["SSLFTPControlSocket"] = "FTP";
            categoryMap["SSLFTPPassiveDataSocket"] = "FTP";
            categoryMap["SSLFTPSocket"] = "FTP";
            categoryMap["AuthCommand"] = "FTP";
            categoryMap["CdUpCommand"] = "FTP";
            categoryMap["ClearControlChannelCommand"] = "FTP";
            categoryMap["CwdCommand"] = "FTP";
            categoryMap["DeleteCommand"] = "FTP";
            categoryMap["FTPCommand"] = "FTP";
            categoryMap["FTPCommandProcessor"] = "FTP";
            categoryMap["FTPConfiguration"] = "FTP";
            categoryMap["FTPConnection"] = "FTP";
            categoryMap["FTPSession"] = "FTP";
            categoryMap["LangCommand"] = "FTP";
            categoryMap["ListCommand"] = "FTP";
            categoryMap["MTDMCommand"] = "FTP";
            categoryMap["MFMTCommand"] = "FTP";
            categoryMap["MkdCommand"] = "FTP";
            categoryMap["ModifyTimestamp"] = "FTP";
            categoryMap["OptsCommand"] = "FTP";
            categoryMap["PassCommand"] = "FTP";
            categoryMap["PassiveCommand"] = "FTP";
            categoryMap["PassiveListener"] = "FTP";
            categoryMap["PBSZCommand"] = "FTP";
            categoryMap["PortCommand"] = "FTP";
            categoryMap["PROTCommand"] = "FTP";
            categoryMap["QuitCommand"] = "FTP";
            categoryMap["RemoveDirCommand"] = "FTP";
            categoryMap["RenameCommand"] = "FTP";
            categoryMap["RestartCommand"] = "FTP";
            categoryMap["RetrieveCommand"] = "FTP";
            categoryMap["SiteCommand"] = "FTP";
            categoryMap["SizeCommand"] = "FTP";
            categoryMap["StoreCommand"] = "FTP";
            categoryMap["TransferCommand"] = "FTP";
            categoryMap["UserCommand"] = "FTP";
            categoryMap["XcrcCommand"] = "FTP";
            categoryMap["FileTransferBuffer"] = "Gateway";
            categoryMap["GatewayAuthenticator"] = "Gateway";
            categoryMap["GatewayConnection"] = "Gateway";
            categoryMap["GatewayFileSystemAdapter"] = "Gateway";
            categoryMap["GDataClient"] = "Google";
            categoryMap["HTTPClient"] = "HTTP";
            categoryMap["HttpRequest"] = "HTTP";
            categoryMap["HttpHeader"] = "HTTP";
            categoryMap["HttpProxyConnector"] = "HTTP";
            categoryMap["CustomCommandWebApp"] = "HTTP";
            categoryMap["FileModule"] = "HTTP";
            categoryMap["FilePutModule"] = "HTTP";
            categoryMap["HttpClientContext"] = "HTTP";
            categoryMap["HTTPConfiguration"] = "HTTP";
            categoryMap["HTTPConnection"] = "HTTP";
            categoryMap["HttpContext"] = "HTTP";
            categoryMap["HttpRequest"] = "HTTP";
            categoryMap["HttpRequestParser"] = "HTTP";
            categoryMap["HttpResponse"] = "HTTP";
            categoryMap["MemorySessionStore"] = "HTTP";
            categoryMap["HTTPUserSession"] = "HTTP";
            categoryMap["LoginWebApp"] = "HTTP";
            categoryMap["MultipartDecoder"] = "HTTP";
            categoryMap["RedirectRule"] = "HTTP";
            categoryMap["RegexRedirectRule"] = "HTTP";
            categoryMap["WebAppExtension"] = "HTTP";
            categoryMap["FileServerWebApp"] = "HTTP";
            categoryMap["Connector"] = "HTTP";
            categoryMap["ElFinderWebApp"] = "HTTP";
            categoryMap["VirtualFileSystemDriver"] = "HTTP";
            categoryMap["IndexDb"] = "JSS";
            categoryMap["Indexer"] = "JSS";
            categoryMap["JavascriptProcessor"] = "JSS";
            categoryMap["JSS"] = "JSS";
            categoryMap["SQLTransactionSync"] = "JSS";
            categoryMap["WorkerUtilsDatabase"] = "JSS";
            categoryMap["AuthenticatorScript"] = "JSS";
            categoryMap["CustomCommandScript"] = "JSS";
            categoryMap["ExtensionScriptHelper"] = "JSS";
            categoryMap["FileSystemScript"] = "JSS";
            categoryMap["TriggerScript"] = "JSS";
            categoryMap["BaseSocket"] = "Sockets";
            categoryMap["HostNameResolver"] = "Sockets";
            categoryMap["ProxyConnector"] = "Sockets";
            categoryMap["Socks4Helper"] = "Sockets";
            categoryMap["Socks5Helper"] = "Sockets";
            categoryMap["Socks5UserNamePasswordAuthMethod"] = "Sockets";
            categoryMap["SocksConnector"] = "Sockets";
            categoryMap["AbstractSFTPChannelReceiver"] = "SSH";
            categoryMap["AuthMethods"] = "SSH";
            categoryMap["PasswordAuthentication"] = "SSH";
            categoryMap["PublicKeyAuthentication"] = "SSH";
            categoryMap["ExecChannel"] = "SSH";
            categoryMap["ExecChannelReceiver"] = "SSH";
            categoryMap["KnownHostsManager"] = "SSH";
            categoryMap["Moduli"] = "SSH";
            categoryMap["OpenSSHPrivateKeyFormat"] = "SSH";
            categoryMap["PrivateKeyFactory"] = "SSH";
            categoryMap["PublicKeyFactory"] = "SSH";
            categoryMap["PuTTYPrivateKeyFormat"] = "SSH";
            categoryMap["SCPChannel"] = "SSH";
            categoryMap["SCPChannelReceiver"] = "SSH";
            categoryMap["SCPServer"] = "SSH";
            categoryMap["SECSHPublicKeyFormat"] = "SSH";
            categoryMap["ServerKeyExchanger"] = "SSH";
            categoryMap["SFTPChannelReceiver"] = "SSH";
            categoryMap["SFTPConfiguration"] = "SSH";
            categoryMap["SFTPConnection"] = "SSH";
            categoryMap["SFTPFile"] = "SSH";
            categoryMap["SFTPFileAttributes"] = "SSH";
            categoryMap["SFTPFileStreamReader"] = "SSH";
            categoryMap["SFTPFileStreamWriter"] = "SSH";
            categoryMap["SFTPMessage"] = "SSH";
            categoryMap["SFTPMessageFactory"] = "SSH";
            categoryMap["SFTPMessageProcessor"] = "SSH";
            categoryMap["SFTPMessageStore"] = "SSH";
            categoryMap["SFTPServerMessageFactory"] = "SSH";
            categoryMap["SFTPSession"] = "SSH";
            categoryMap["SFTPSubsystem"] = "SSH";
            categoryMap["AttributesCache"] = "SSH";
            categoryMap["FileDetails"] = "SSH";
            categoryMap["SFTPSubsystemServer"] = "SSH";
            categoryMap["SSHAuthService"] = "SSH";
            categoryMap["SSHDotComPrivateKeyFormat"] = "SSH";
            categoryMap["SSHFTPClient"] = "SSH";
            categoryMap["SSHSCPClient"] = "SSH";
            categoryMap["SSHServerChannel"] = "SSH";
            categoryMap["TCPIPForward"] = "SSH";
            categoryMap["CdCommand"] = "SSH";
            categoryMap["CpCommand"] = "SSH";
            categoryMap["ExecCommand"] = "SSH";
            categoryMap["HelpCommand"] = "SSH";
            categoryMap["LsCommand"] = "SSH";
            categoryMap["MkdirCommand"] = "SSH";
            categoryMap["MvCommand"] = "SSH";
            categoryMap["PwdCommand"] = "SSH";
            categoryMap["QuitCommand"] = "SSH";
            categoryMap["QuotaCommand"] = "SSH";
            categoryMap["RmCommand"] = "SSH";
            categoryMap["SiteCommand"] = "SSH";
            categoryMap["UnixShell"] = "SSH";
            categoryMap["WinSCPShell"] = "SSH";
            categoryMap["CompressionFactory"] = "SSH";
            categoryMap["SSHChannel"] = "SSH";
            categoryMap["SSHConnection"] = "SSH";
            categoryMap["AbstractKeyExchanger"] = "SSH";
            categoryMap["ClientKeyExchanger"] = "SSH";
            categoryMap["RSAKeyPair"] = "SSH";
            categoryMap["PlainSocket"] = "SSH";
            categoryMap["ProtocolNegotiationHandler"] = "SSH";
            categoryMap["ChannelDataWindow"] = "SSH";
            categoryMap["SSH2Channel"] = "SSH";
            categoryMap["SSH2Connection"] = "SSH";
            categoryMap["SSH2PacketBuilder"] = "SSH";
            categoryMap["SSHConnectionReceiver"] = "SSH";
            categoryMap["SSHUtil"] = "SSH";
            categoryMap["AsyncResult"] = "SSL";
            categoryMap["Certificate"] = "SSL";
            categoryMap["CertificateStore"] = "SSL";
            categoryMap["ClientHandshakeLayer"] = "SSL";
            categoryMap["CompatibilityLayer"] = "SSL";
            categoryMap["X509DistinguishedName"] = "SSL";
            categoryMap["HandshakeLayer"] = "SSL";
            categoryMap["SecureNetworkStream"] = "SSL";
            categoryMap["SecureSocket"] = "SSL";
            categoryMap["ServerHandshakeLayer"] = "SSL";
            categoryMap["SocketController"] = "SSL";
            categoryMap["TransferBuffer"] = "SSL";
            categoryMap["ActivationKeyReader"] = "Utility";
            categoryMap["AsyncRunner"] = "Utility";
            categoryMap["Sequence"] = "Utility";
            categoryMap["CertificateRequestGenerator"] = "Utility";
            categoryMap["FilenameFilterData"] = "Utility";
            categoryMap["DirectoryTools"] = "Utility";
            categoryMap["LicenseProperties"] = "Utility";
            categoryMap["LocalAddress"] = "Utility";
            categoryMap["Lock"] = "Utility";
            categoryMap["PathUtil"] = "Utility";
            categoryMap["TransferBuffer"] = "Utility";
            categoryMap["ZStream"] = "Utility";
        }
    }
}
