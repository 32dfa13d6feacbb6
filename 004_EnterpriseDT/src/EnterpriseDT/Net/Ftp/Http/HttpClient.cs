using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

using EnterpriseDT.Net;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.Socks;
using EnterpriseDT.Net.Proxy;
using Http.Responses;

namespace EnterpriseDT.Net.Ftp.Http
{
    /// <summary>
    /// HTTP implementation of the file transfer client
    /// </summary>
    public class HttpClient : IExFileTransferClient
    {
        /// <summary>
        /// Default control port
        /// </summary>
        private int controlPortVal = 80;

        /// <summary>
        /// Logging object
        /// </summary>
        private Logger log = Logger.GetLogger("HTTPClient");

        /// <summary>
        /// HTTP canned user agent string
        /// </summary>
        private string userAgent = "norremexFTPnet/PRO";

        /// <summary>
        /// Host we're connected to
        /// </summary>
        private string remoteHost;

        /// <summary>
        /// Default user name (null if none)
        /// </summary>
        private string userName;

        /// <summary>
        /// Password for any user name supplied
        /// </summary>
        private string password;

        /// <summary>
        /// Are we connected?
        /// </summary>
        protected bool connected = false;

        /// <summary>
        /// Read timeout value
        /// </summary>
        private int timeout = 120000;

        /// <summary>
        /// Set by Resume and cleared at the end of every binary download or upload.
        /// </summary>
        private bool resuming = false;
        private bool deleteOnFailureVal = true;

        /// <summary>
        /// Monitor interval in bytes
        /// </summary>
        protected long monitorInterval = 4096; // 4K

        /// <summary>
        /// Receives notifications as event listings are transferred, rather
        /// than individual file transfers
        /// </summary>
        protected bool transferNotifyListings = false;

        /// <summary>
        /// Are we in the process of transferring a listing?
        /// </summary>
        protected bool currentlyListing = false;

        /// <summary>
        /// Size of transfer buffer
        /// </summary>
        private int transferBufferSize = 65535; // 64K
        /// <summary>
        /// The start position of a resumed download. It is zeroed when each transfer starts, unless
        /// a resume is pending, and again when a binary transfer ends.
        /// </summary>
        private long startOffset = 0;
        /// <summary>
        /// Set by CancelTransfer, possibly from another thread, and polled by the transfer loops.
        /// </summary>
        private bool cancelTransferFlag = false;

        /// <summary>
        /// Type of transfer (binary/ascii)
        /// </summary>
        protected FTPTransferType transferType = FTPTransferType.BINARY;

        /// <summary>
        /// Cookies received
        /// </summary>
        private CookieCollection cookies;
        /// <summary>
        /// Query parameters are put in the URL only for GET.
        /// </summary>
        private HttpMethod httpMethod = HttpMethod.GET;
        /// <summary>
        /// Shared by every request and never cleared by this class.
        /// </summary>
        private NameValueCollection httpParams = new NameValueCollection();
        /// <summary>
        /// Dir and DirDetails decode pages with this encoding by calling GetString on it, so it
        /// must not be null when listing. Transfers fall back to the framework default when it is
        /// null.
        /// </summary>
        private Encoding dataEncoding = Encoding.GetEncoding(1252); // default
        /// <summary>
        /// One match per anchor: the lazy ".*?" parts stop at the first closing quote and the first
        /// "&lt;/a&gt;". Without RegexOptions.Singleline "." does not match a newline, so an anchor
        /// split across lines is not found. Only quoted href values match. Example: &lt;a class="x"
        /// href="sub/"&gt;Sub&lt;/a&gt; gives url "sub/" and name "Sub".
        /// </summary>
        private Regex htmlLinkRex = new Regex("<a.*?href=[\"'](?<url>.*?)[\"'].*?>(?<name>.*?)</a>", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Flags whether to close streams after transfer or not
        /// </summary>
        private bool closeStreamsAfterTransfer = true;

        /// <summary>
        /// Object used for throttling transfers - is null when throttling a transfer is not
        /// required
        /// </summary>
        protected BandwidthThrottler throttler = null;

        /// <summary>
        /// Current remote directory
        /// </summary>
        protected string currentDirectory = "/";

        /// <summary>
        /// Proxy settings used for requests
        /// </summary>
        private ProxySettings proxySettings = new ProxySettings();

        /// <summary>
        /// Object used to recursively list directories
        /// </summary>
        private FtpClient.MultipleFileHandler recursiveLister;

        private bool detectTransferMode = true;

        /// <summary>
        /// SOCKS context (not supported)
        /// </summary>
        protected internal SocksContext socks;

        /// <summary>
        /// Number of bytes transferred in the last transfer
        /// </summary>
        protected long lastBytesTransferred;

        /// <summary>
        /// Path of the file last transferred
        /// </summary>
        protected string lastFileTransferred;

        #region Constructors


        /// <summary>
        /// Default CTOR
        /// </summary>
        public HttpClient() 
        {
            // create the delegate object used to recursively list directories
            recursiveLister = new FtpClient.MultipleFileHandler(this);
        }
        #endregion Constructors

        /// <summary>
        /// Flags whether to close the streams during / after transfer. Default true. For
        /// directory listings this is not applicable as the stream is structured
        /// here too to be line-oriented (ReadLine) and need to be closed after.
        /// </summary>
        public bool CloseStreamsAfterTransfer
        {
            get { return closeStreamsAfterTransfer; }
            
            set { closeStreamsAfterTransfer = value; }
        }

        /// <summary>
        /// Parameters used in GET or POST method calls
        /// </summary>
        public NameValueCollection HttpParameters
        {
            // Returns the live collection, so entries added to it apply to every later request.
            get { return httpParams; }
        }

        /// <summary>
        /// HTTP method used for retrieving files
        /// </summary>
        public HttpMethod HttpMethod
        {
            get { return httpMethod; }
            set { httpMethod = value; }
        }

        /// <summary>
        /// TCP port
        /// </summary>
        public int ControlPort 
        {
            get { return controlPortVal; }
            set { controlPortVal = value; }
        }

        /// <summary>
        /// The charset used for transforming the downloaded data into Strings.
        /// Default is Windows-1252.
        /// </summary>
        public Encoding DataEncoding 
        {
            get { return dataEncoding; }
            set { dataEncoding = value; }
        }

        /// <summary>
        /// Flags whether hidden files are shown in listings
        /// </summary>
        public bool ShowHiddenFiles 
        {
            get { return false; }
            
            // Hidden files have no meaning here; the getter always returns false.
            set { throw new NotSupportedException("This operation is not currently supported."); }
        }

        /// <summary>
        /// Returns status message returned by server on connect.
        /// </summary>
        public string[] WelcomeMessage 
        { 
            // The server sends no greeting over HTTP, so this is always null.
            get { return null; }
        }

        /// <summary>
        /// Get the number of transferred bytes from the last transfer
        /// </summary>
        public virtual long LastBytesTransferred
        {
            get { return lastBytesTransferred; }
        }
        
        /// <summary>
        /// Returns the filepath being transferred
        /// </summary>
        public string LastFileTransferred
        {
            get { return lastFileTransferred; }
        }
            
        /// <summary>
        /// Do we delete a transferred file if transfer fails?
        /// </summary>
        public bool DeleteOnFailure 
        {
            get { return deleteOnFailureVal; }
            
            set { deleteOnFailureVal = value; }
        }

        /// <summary>
        /// True if connected to the host
        /// </summary>
        public bool IsConnected 
        {
            get { return connected; }
        }

        /// <summary>
        /// The remote host we are connected to.
        /// </summary>
        public virtual string RemoteHost 
        { 
            get { return remoteHost; }

            set { remoteHost = value; }
        }

        /// <summary>
        /// The user agent string used in the request. Default is a canned string.
        /// </summary>
        public virtual string UserAgent 
        { 
            get { return userAgent; }

            set { userAgent = value; }
        }

        /// <summary>
        /// The remote username used for login.
        /// </summary>
        public virtual string UserName 
        { 
            get { return userName; }

            set { userName = value; }
        }

        /// <summary>
        /// The remote password used for login.
        /// </summary>
        public virtual string Password 
        { 
            get { return password; }

            set { password = value; }
        }

        /// <summary>
        /// Return cookies received from last command
        /// </summary>
        public virtual CookieCollection Cookies
        {
            get { return cookies; }
        }

        /// <summary>
        /// Get/set timeout in milliseconds to use when reading return code from server
        /// </summary>
        public virtual int Timeout
        {
            get { return timeout; }

            set { timeout = value; }
        }

        /// <summary>
        /// Gets/Sets the size of the buffer used when transferring data. Default is 65535 (64K).
        /// </summary>
        public int TransferBufferSize
        {
            get { return transferBufferSize; }

            set
            {
                // A zero-length buffer would make the first read return 0 and end every transfer
                // at once.
                if (value <=0)
                {
                    throw new ArgumentException("TransferBufferSize must be greater than 0.");
                }

                transferBufferSize = value;
            }
        }

        /// <summary>
        /// Get/set number of bytes transferred between notifications.
        /// </summary>
        public long TransferNotifyInterval
        {
            get { return monitorInterval; }

            set { monitorInterval = value; }
        }

        /// <summary>
        /// Indicates whether to receive notifications when event listings
        /// are partially transferred
        /// </summary>
        public bool TransferNotifyListings
        {
            get { return transferNotifyListings; }

            set { transferNotifyListings = value; }
        }

        /// <summary>
        /// Returns transfer type currently set. Default is FTPTransferType.BINARY.
        /// </summary>
        public FTPTransferType TransferType 
        {
            get { return transferType; }

            set { transferType = value; }
        }

        /// <summary>
        /// Gets/sets the maximum rate (in bytes per sec) at which 
        /// transfers can take place - minimum value is 0. Setting
        /// a value of 0 means the maximum transfer rate will be
        /// disabled. Default value on initialisation is 
        /// "unlimited" for transfer rate.
        /// </summary>
        public int MaxTransferRate
        {
            get 
            {
                // Reports -1 when throttling is off, even if 0 was the value set.
                if (throttler != null)
                    return throttler.Threshold;
                else
                    return -1;
            }

            set 
            {
                // Zero or a negative value switches throttling off. Example: setting 0 makes the
                // getter return -1.
                if (value <= 0)
                {
                    throttler = null; // switch off bandwidth throttling
                    log.Debug("No limit now set on transfers");
                }
                else 
                {
                    log.Debug("Setting transfer limit of {0} bytes/sec", 
                        new Object[] {value});
                    // An existing throttler is kept and only its threshold changes.
                    if (throttler == null) // switch on bandwidth throttling
                        throttler = new BandwidthThrottler(value);
                    else
                        throttler.Threshold = value;
                }
            }
        }

        /// <summary>
        /// Get indication as to whether we're currently resuming a transfer (read-only).
        /// </summary>
        public bool IsResuming 
        { 
            get { return resuming; }
        }

        /// <summary>
        /// Handler which is called when a transfer has initialized, but before it starts
        /// </summary>
        public virtual event TransferHandler TransferStartedEx;

        /// <summary>
        /// Handler which is called when a transfer has ended.
        /// </summary>
        public virtual event TransferHandler TransferCompleteEx;

        /// <summary>
        /// Handler which is triggered intervally while transferring data.
        /// </summary>
        public virtual event BytesTransferredHandler BytesTransferred;

        /// <summary>
        /// Event raised as each HTML anchor is parsed. Users
        /// may add their own listeners to this event then call
        /// one of the <see cref="DirDetails()"/> directory-listing
        /// methods. This has no effect for standard FTP directory
        /// listings.
        /// </summary>
        public virtual event ParseHtmlLinkHandler ParseHtmlLink;

        #region Event raising methods

        /// <summary>
        /// Raise the TransferStartedEx event
        /// </summary>
        /// <param name="e">contains details about the file being transferred</param>
        protected virtual void OnTransferStartedEx(TransferEventArgs e)
        { 
            // Copying the delegate to a local first means a handler removed on another thread
            // between the test and the call cannot cause a null invocation.
            TransferHandler handler = TransferStartedEx;
    		if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Raise the TransferCompleteEx event
        /// </summary>
        /// <param name="e">contains details about the file being transferred</param>
        protected virtual void OnTransferCompleteEx(TransferEventArgs e)
        { 
            TransferHandler handler = TransferCompleteEx;
    		if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Raise the BytesTransferred event
        /// </summary>
        /// <param name="e">contains event args for this event</param>
        protected virtual void OnBytesTransferred(BytesTransferredEventArgs e)
        { 
            BytesTransferredHandler handler = BytesTransferred;
    		if (handler != null)
                handler(this, e);
        }

        #endregion

        /// <summary>
        /// Returns the CRC of a local file.
        /// </summary>
        /// <param name="path"></param>
        public uint GetLocalCRC(string path)
        {
            // A new CRC32 object is used per call, so no state is shared between files.
            EnterpriseDT.Util.CRC32 crc = new EnterpriseDT.Util.CRC32 ();
            return crc.CalculateCRC(path);
        }

        /// <summary>
        /// Returns the CRC of a file on the remote host. Not supported.
        /// </summary>
        /// <param name="path"></param>
        public uint GetRemoteCRC(string path)
        {
            throw new NotSupportedException("This operation is not currently supported.");
        }

        /// <summary>
        /// Open a connection to server
        /// </summary>
        /// <exception cref="FTPException">if unable to connect to the server</exception>
        public virtual void Connect()
        {
            // Reset cookies
            cookies = null;
            // No request is sent here; connected is only a flag. Cookies are cleared so a new
            // session does not carry over those from before.
            connected = true;
        }

        /// <summary>
        /// Determine if still connected to the server
        /// </summary>
        /// <returns>true if connected, false if not</returns>
        public bool TestConnection()
        {
            // Sends nothing to the server and only reports the flag set by Connect and Quit.
            return connected;
        }

        /// <summary>
        /// Closes connection to server
        /// </summary>
        /// <exception cref="FTPException">if the control client hasn't yet been opened</exception>
        public void Quit()
        {
            // Cookies are dropped so a later Connect starts without them.
            connected = false;
            cookies = null;

        }

        /// <summary>
        /// Closes connection to server
        /// </summary>
        /// <exception cref="FTPException">if the control client hasn't yet been opened</exception>
        public void QuitImmediately()
        {
            connected = false;
            cookies = null;
        }

        /// <summary>
        /// Get contents of remote file writing to stream
        /// </summary>
        /// <param name="destStream">output stream to write file contents to</param>
        /// <param name="remoteFile">remote file to upload (path or file descriptor)</param>
        /// <exception cref="FileNotFoundException">if the file doesn't exist</exception>
        /// <exception cref="FTPException">if not a valid file descriptor, command not successful, error in
        /// writing or other unforeseen exception</exception>
        /// <exception cref="FTPException">if source file not found, failed to upload file, puts too
        /// long or other unknown reasons</exception>
        public void Get(Stream destStream, string remoteFile)
        {
            log.Debug ("Get(stream, " + remoteFile + ")");

            // build the (full) URL to use in the GET
            FileItems.IFileItem req = CreateRequest (remoteFile);
            
            lastFileTransferred = req.GetName();

            // raise event
            if (TransferStartedEx != null)
            {
                // The event is invoked directly rather than through OnTransferStartedEx, so
                // overriding that method does not change what these transfers raise.
                TransferStartedEx(this, new TransferEventArgs(destStream, remoteFile, TransferDirection.DOWNLOAD, transferType));
            }

            // Clears a cancel request left from an earlier transfer, so a CancelTransfer call made
            // before this point is discarded. It also zeroes startOffset unless a resume is
            // pending; resuming is left as it was.
            InitCancelResume();

            try
            {
                // Do transfer of binary or ASCII Data
                if (transferType == FTPTransferType.ASCII)
                    GetASCII(destStream, remoteFile, req);
                else
                    GetBinary(destStream, remoteFile, req);
            }
            catch (SystemException ex)
            {
                log.Error("SystemException in Get(Stream,string)", ex);
                throw;
            }
            
            // Raised only when no exception escaped. A transfer stopped by CancelTransfer still
            // raises it.
            if (TransferCompleteEx != null)
            {
                TransferCompleteEx(this, new TransferEventArgs(destStream, remoteFile, TransferDirection.DOWNLOAD, transferType));
            }
        }

        /// <summary>
        /// Get contents of remote file writing to local file
        /// </summary>
        /// <param name="localPath">path to local file to write</param>
        /// <param name="remoteFile">path of file to get from server (relative or absolute)</param>
        /// <exception cref="FTPException"> if unsuccessful command, 
        /// server error, or other socket exception, etc.</exception>
        public virtual void Get(string localPath, string remoteFile)
        {
            log.Debug ("Get(" + localPath + ", " + remoteFile + ")");

            // The request is built before the local path is adjusted, so a TransferStartedEx
            // handler that changes LocalFilePath does not change the URL.
            FileItems.IFileItem req = CreateRequest (localPath, remoteFile);

            lastFileTransferred = req.GetName();

            // if local is a dir, use the file-part of the URL as the file name
            if (localPath != null && Directory.Exists(localPath))
            {
                // When localPath names an existing directory, the remote name is appended to it:
                // "C:\dl" and "a.txt" give "C:\dl\a.txt". A remoteFile that holds folders adds
                // them as well.
                localPath = Path.Combine(localPath, remoteFile);
                log.Debug ("Setting local path to " + localPath);
            }

            // raise event
            if (TransferStartedEx != null)
            {
                // localPath gets set from event args, as handler may want
                // to change it prior to transfer.
                TransferEventArgs args = new TransferEventArgs(localPath, remoteFile, TransferDirection.DOWNLOAD, transferType);
                TransferStartedEx(this, args);
                // A TransferStartedEx handler may redirect the download by changing LocalFilePath.
                // The new path is used from here on, TransferCompleteEx included.
                localPath = args.LocalFilePath;
            }

            InitCancelResume();

            // Do transfer
            try {
                if (transferType == FTPTransferType.ASCII)
                    GetASCII (localPath, remoteFile, req);
                else
                    GetBinary (localPath, remoteFile, req);
            }
            catch (IOException ex) {
                // Only IOException is logged here. Other exceptions pass through unlogged, and
                // both kinds reach the caller unchanged.
                log.Error("SystemException in Get(string,string)", ex);
                throw;
            }
            
            if (TransferCompleteEx != null)
            {
                TransferCompleteEx(this, new TransferEventArgs(localPath, remoteFile, TransferDirection.DOWNLOAD, transferType));
            }
        }

        /// <summary>
        /// Resets the per-transfer state: the cancel flag, and the start offset unless a resume is
        /// pending.
        /// </summary>
        private void InitCancelResume()
        {
            this.cancelTransferFlag = false;
            if (!resuming)
                this.startOffset = 0;
        }

        /// <summary>
        /// Run before each upload so a cancel request from an earlier transfer does not stop it at
        /// once.
        /// </summary>
        private void CleanupXfer()
        {
            InitCancelResume();
            this.startOffset = 0;
        }

        /// <summary>
        /// Creat request object for GET
        /// </summary>
        /// <param name="localFile">local file to use as dest when downloading</param>
        /// <param name="remoteFile">the host-relative or full path of the file to download</param>
        /// <returns>a new request object for issuing a GET against host</returns>
        internal virtual FileItems.IFileItem CreateRequest (string localFile, string remoteFile)
        {
            return CreateRequest (remoteFile);
        }

        /// <summary>
        /// Creat request object for GET
        /// </summary>
        /// <param name="remoteFile">the host-relative or full path of the file to download</param>
        /// <returns>a new request object for issuing a GET against host</returns>
        internal virtual FileItems.IFileItem CreateRequest (string remoteFile)
        {
       
            // check to see if we've been supplied a fully-fledged
            // URI. If so, we shall just use that as the GET URL.
            // However it is on the client to make sure the site
            // specified is valid for the site initialized with
            string url = "";
            // A remoteFile that already starts with "http:" or "https:" is used verbatim, so
            // currentDirectory, RemoteHost and ControlPort are ignored for it. remoteFile must not
            // be null, since StartsWith is called on it before anything else.
            if (remoteFile.StartsWith("http:") || remoteFile.StartsWith("https:")) {
                url = remoteFile;
            }
            else {
                if (remoteHost.IndexOf("//") <= 0)
                    url = "http://";
                url += remoteHost;
                if (controlPortVal != 80)
                    url += ":" + controlPortVal;
                // Path.Combine uses the Windows separator, so "/docs" and "a.txt" first become
                // "/docs\a.txt", and the Replace below turns that into "/docs/a.txt". A remoteFile
                // starting with "/" counts as rooted, so Path.Combine returns it alone and the
                // current directory is dropped.
                url += System.IO.Path.Combine (currentDirectory, remoteFile);
                // things must be formatted for HTTP
                url = url.Replace("\\", "/");
            }

            // append the params if a GET
            if (httpMethod == HttpMethod.GET && httpParams.Count > 0) {
                if (url.IndexOf('?') < 0)
                    url += "?";
                else
                    url += "&";
                url += BuildQueryString(httpParams);
            }

            log.Debug("Get: URL=" + url);

            // Cookies, parameters, credentials, timeout and proxy settings are read at this point.
            // A property change therefore applies from the next request on, not to one already
            // built.
            return new HttpWebRequestWrapper(
                                url, 
                                httpMethod, 
                                transferType, 
                                httpParams, 
                                timeout, 
                                userAgent,
                                userName,
                                password,
                                cookies,
                                this.proxySettings);
        }

        /// <summary>
        /// Turn the given NameValueCollection into a string with &amp;
        /// delimeters between the name value pairs.
        /// </summary>
        /// <example>
        /// For collection "a"="b" and "c"="d" you'd get "a=b&amp;c=d". 
        /// </example>
        /// <param name="args">collection of name value args</param>
        /// <returns>string-formatted version of args</returns>
        static internal string BuildQueryString (NameValueCollection args)
        {
            // Names and values are appended as given, without URL escaping, so callers must escape
            // reserved characters themselves. A key with several values yields them comma-joined
            // by the NameValueCollection indexer: "a"="b" plus "c" with "d" and "e" gives
            // "a=b&c=d,e". An empty collection gives "".
            StringBuilder buf = new StringBuilder ();
            string[] keys = args.AllKeys;
            for (int i=0; i<keys.Length; i++) {
                buf.Append (keys[i]).Append ("=").Append (args[keys[i]]);
                // The separator goes only between pairs, so the result never ends in "&".
                if (i+1 < keys.Length)
                    buf.Append ("&");
            }
            return buf.ToString ();
        }

        /// <summary>
        /// Only logs the status code and never throws. Each caller compares StatusCode itself.
        /// </summary>
        private void CheckResponse (IHttpResponse resp)
        {
            if (resp != null)
                log.Debug("StatusCode=" + resp.StatusCode());
            else
                log.Debug("Null response");
        }

        private void GetASCII (string localFile, string remoteFile, FileItems.IFileItem webRequest)
        {
            log.Debug ("GetASCII(" + localFile + ", " + remoteFile + ")");

            FileInfo localFileInfo = new FileInfo(localFile);
            StreamWriter localWriter = null;

            // A read-only local file is rejected before any request is sent.
            if (localFileInfo.Exists)
            {
                if ((localFileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    throw new FTPException(localFile + " is readonly - cannot write");

                // An existing file is opened for overwrite here, ahead of the request. A missing
                // file is created only after a 200 OK. With DataEncoding null the writer uses the
                // framework default, UTF-8 without a byte-order mark.
                localWriter = dataEncoding == null
                        ? new StreamWriter(localFile)
                        : new StreamWriter(localFile, false, dataEncoding);
            }
            
            // transfer
            SystemException ioe = null;
            lastBytesTransferred = 0;
            lastFileTransferred = null;
            IHttpResponse webResponse = null;
            try {
                webResponse = webRequest.Open();
                CheckResponse(webResponse);
                // Text mode accepts only 200 OK; no range is ever requested here.
                if (webResponse.StatusCode() != HttpStatusCode.OK) {
                    throw new FTPException("Failed to retrieve file '" + remoteFile + "': " + webResponse.ContentType());
                }
            }
            catch (WebException we) {
                // webResponse is still null when Open itself threw, and then this only logs "Null
                // response".
                CheckResponse(webResponse);
                log.Error(we.Message, we);
                if (localWriter != null) localWriter.Close();
                throw new FTPException(we.Message, we);
            }
            catch (Exception ex) {
                log.Error(ex.Message, ex);
                if (localWriter != null) localWriter.Close();
                throw new FTPException(ex.Message, ex);
            }

            // get cookies
            if (webResponse.Cookies.Count > 0)
                cookies = webResponse.Cookies;

            // ensure writer is not null
            if (localWriter == null) {
                localWriter = dataEncoding == null
                        ? new StreamWriter(localFile)
                        : new StreamWriter(localFile, false, dataEncoding);
            }

            StreamReader remoteReader = null;
            try {

                // create data input with input stream
                Stream responseStream = webResponse.OpenStream();
                remoteReader = dataEncoding == null
                        ? new StreamReader(responseStream)
                        : new StreamReader(responseStream, dataEncoding);

                long intervalCount = 0;
                string inputLine = null;

                // throttler used to limit transfer rate if applicable 
                // no throttling if null
                if (throttler != null)
                    throttler.Reset();

                // ReadLine splits on "\r", "\n" or "\r\n", and WriteLine writes
                // Environment.NewLine. Line endings are therefore rewritten, and the last line
                // always ends with a line break.
                while ((inputLine = ReadResponseLine(remoteReader)) != null && !cancelTransferFlag)
                {
                    // track bytes
                    lastBytesTransferred += inputLine.Length + 2;
                    // This counts characters plus two for the line break, not encoded bytes.
                    // Example: the line "abc" adds 5, and a multi-byte character still counts as
                    // one.
                    intervalCount += inputLine.Length + 2;
                        
                    // write data to the stream 
                    localWriter.WriteLine(inputLine);

                    // Listing downloads are never throttled.
                    if (!currentlyListing && throttler != null) 
                    {
                        // stall if necessary to keep within bandwidth constraints
                        throttler.ThrottleTransfer(lastBytesTransferred);
                    }

                    // Notify if directily transferring or transferring listing and notications enabled
                    if ((!currentlyListing) || (currentlyListing && transferNotifyListings))                  
                    {                        
                        if (BytesTransferred != null && !cancelTransferFlag)
                        {
                            if (intervalCount >= monitorInterval) 
                            {
                                BytesTransferred(this, new BytesTransferredEventArgs(remoteFile, lastBytesTransferred, 0));
                                intervalCount = 0;
                            }
                        }
                    }
                }
            }
            catch (SystemException ex) {
                ioe = ex;
            }

            // cleanup
            try { localWriter.Close(); }
            catch (SystemException e)
            {
                log.Warn("Caught exception closing output stream", e);
            }           
            
            try { if (remoteReader != null) remoteReader.Close(); }
            catch (SystemException e)
            {
                log.Warn("Caught exception closing data socket", e);
            }   
            
            try { webResponse.Close(); }
            catch (SystemException e)
            {
                log.Warn("Caught exception closing response", e);
            }

            // only delete on failure if that flag is set
            if (ioe != null)
            {
                // The partial local file is deleted only when DeleteOnFailure is set.
                if (deleteOnFailureVal)
                    localFileInfo.Delete ();
                log.Error("Caught exception", ioe);
                throw ioe;
            }

            // notify at end
            if (BytesTransferred != null && !cancelTransferFlag)
                BytesTransferred(this, new BytesTransferredEventArgs(remoteFile, lastBytesTransferred, 0));
        }
        
        private void GetASCII (Stream destStream, string remoteFile, FileItems.IFileItem webRequest)
        {
            log.Debug ("GetASCII(stream, " + remoteFile + ")");

            // Closing this writer also closes destStream.
            StreamWriter localWriter = dataEncoding == null
                        ? new StreamWriter(destStream)
                        : new StreamWriter(destStream, dataEncoding);

            // transfer
            StreamReader remoteReader = null;
            IHttpResponse webResponse = null;
            try {
                webResponse = webRequest.Open();
                CheckResponse(webResponse);
                if (webResponse.StatusCode() != HttpStatusCode.OK) {
                    throw new FTPException("Failed to retrieve file '" + remoteFile + "': " + webResponse.ContentType());
                }
            }
            catch (WebException we) {
                CheckResponse(webResponse);
                log.Error(we.Message, we);
                throw new FTPException(we.Message, we);
            }
            catch (Exception  ex) {
                log.Error(ex.Message, ex);
                throw new FTPException(ex.Message, ex);
            }

            // get cookies
            if (webResponse.Cookies.Count > 0)
                cookies = webResponse.Cookies;

            SystemException localException = null;
            lastBytesTransferred = 0;

            try
            {
                // create data input with input stream
                Stream responseStream = webResponse.OpenStream();
                remoteReader = dataEncoding == null
                        ? new StreamReader(responseStream)
                        : new StreamReader(responseStream, dataEncoding);

                long intervalCount = 0;
                string inputLine = null;

                if (throttler != null)
                    throttler.Reset();

                while ((inputLine = ReadResponseLine(remoteReader)) != null && !cancelTransferFlag)
                {
                    // track bytes
                    lastBytesTransferred += inputLine.Length + 2;
                    intervalCount += inputLine.Length + 2;
                        
                    // write data to the stream 
                    localWriter.WriteLine(inputLine);

                    if (!currentlyListing && throttler != null) 
                    {
                        // stall if necessary to keep within bandwidth constraints
                        throttler.ThrottleTransfer(lastBytesTransferred);
                    }
                    // Notify if directily transferring or transferring listing and notications enabled
                    if ((!currentlyListing) || (currentlyListing && transferNotifyListings))                  
                    {                        
                        if (BytesTransferred != null && !cancelTransferFlag)
                        {
                            if (intervalCount >= monitorInterval) 
                            {
                                BytesTransferred(this, new BytesTransferredEventArgs(remoteFile, lastBytesTransferred, 0));
                                intervalCount = 0;
                            }
                        }
                    }
                }

                // With CloseStreamsAfterTransfer false the writer is not closed, so without this
                // flush its buffered characters would never reach destStream.
                localWriter.Flush();
            }
            catch (SystemException e) {
                localException = e;
            }

            // cleanup
            try {
                // This closes the caller's destStream as well. Callers that keep using the stream
                // must clear CloseStreamsAfterTransfer.
                if (closeStreamsAfterTransfer)
                    localWriter.Close();
            }
            catch (SystemException e)
            {
                log.Warn("Caught exception closing output stream", e);
            }
            
            try { if (remoteReader != null) remoteReader.Close(); }
            catch (SystemException e)
            {
                log.Warn("Caught exception closing data socket", e);
            }   
            
            try { webResponse.Close(); }
            catch (SystemException e)
            {
                log.Warn("Caught exception closing response", e);
            }   

            if (localException != null)
            {
                // Try to clean up.
                log.Error("Caught exception", localException);

                throw localException;
            }
            
            // Notify if directily transferring or transferring listing and notications enabled
            if ((!currentlyListing) || (currentlyListing && transferNotifyListings))
            {                        
                if (BytesTransferred != null && !cancelTransferFlag)
                {
                    BytesTransferred(this, new BytesTransferredEventArgs(remoteFile, lastBytesTransferred, 0));
                }
            }                             
        }

        /// <summary>
        /// Get contents of remote file and write to local file.
        /// </summary>
        /// <param name="localFile">path to local file to overwrite</param>
        /// <param name="remoteFile">remote file to upload</param>
        /// <param name="webRequest">the request used to retrieve the file</param>
        private void GetBinary (string localFile, string remoteFile, FileItems.IFileItem webRequest)
        {
            log.Debug("GetBinary(" + localFile + ", " + remoteFile + ")");

            FileInfo localFileInfo = new FileInfo(localFile);
            // When resuming, the local file is opened for appending so the bytes already there are
            // kept. Otherwise FileMode.Create truncates it.
            FileMode fileMode = resuming ? FileMode.Append : FileMode.Create;
            BufferedStream localStream = null;

            if (localFileInfo.Exists)
            {
                // A read-only local file is rejected here, before any request reaches the server.
                if ((localFileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    throw new FTPException(localFile + " is readonly - cannot write");

                // A zero startOffset is replaced by the length of the existing local file.
                // Example: a 10,000-byte partial file makes the download continue from byte
                // 10,000.
                if (resuming)
                {
                    if (this.startOffset == 0)
                        this.startOffset = localFileInfo.Length;
                    else
                        log.Debug("Resume marker already set explicitly: " + this.startOffset);
                }
                else
                    // make sure offset set to 0
                    this.startOffset = 0;

                log.Debug("Local file exists. ResumeMarker=" + this.startOffset);

                // An existing file is opened now. A file that does not yet exist is created only
                // after the server has answered, so a request that throws leaves no empty file
                // behind.
                localStream = new BufferedStream(
                            new FileStream(localFile, fileMode));
            }

            // check for resume, set put to that point
            if (resuming && this.startOffset > 0) {
                // The range is added only when resuming with a positive offset. Resuming with no
                // local file, or an empty one, downloads from the start.
                int restartAt = (int) this.startOffset;
                log.Debug("Adding range=" + restartAt);
                webRequest.SetPosition(restartAt);
            }

            IHttpResponse webResponse = null;
            try {
                webResponse = webRequest.Open();
                CheckResponse(webResponse);
                // When resuming, 206 Partial Content is accepted as well as 200 OK.
                if (webResponse.StatusCode() != HttpStatusCode.OK &&
                    (webResponse.StatusCode() != HttpStatusCode.PartialContent ||
                    !resuming))
                {
                    throw new FTPException("Failed to retrieve file '" + remoteFile + "': " + webResponse.ContentType());
                }
            }
            catch (WebException we) {
                CheckResponse(webResponse);
                log.Error(we.Message, we);
                if (localStream != null) localStream.Close();
                throw new FTPException(we.Message, we);
            }
            catch (Exception ex) {
                // The FTPException thrown above for a bad status is caught here too. It reaches
                // the caller wrapped in a second FTPException with the same message.
                log.Error(ex.Message, ex);
                if (localStream != null) localStream.Close();
                throw new FTPException(ex.Message, ex);
            }

            // get cookies
            if (webResponse.Cookies.Count > 0)
                cookies = webResponse.Cookies;

            // ensure we have a local stream
            if (localStream == null) {
                localStream = new BufferedStream(
                            new FileStream(localFile, fileMode));
            }

            BufferedStream remoteStream = null;
            lastBytesTransferred = 0;
            SystemException localException = null;

            try {

                // create data input with input stream
                remoteStream = new BufferedStream(webResponse.OpenStream());

                long intervalCount = 0;
                // The buffer is sized from TransferBufferSize once per transfer, so changing the
                // property mid-transfer takes effect only on the next one.
                byte[] chunk = new byte[this.transferBufferSize];

                int available;

                // throttler used to limit transfer rate if applicable. 
                // no throttling if throttler object is null
                if (throttler != null)
                    throttler.Reset();

                // ReadChunk runs before the cancel flag is tested, so after CancelTransfer one
                // more chunk may be read and then dropped. A cancelled download ends without an
                // exception and keeps the partial local file.
                while ((available = ReadChunk(remoteStream, chunk, transferBufferSize)) > 0 && !cancelTransferFlag)
                {
                    localStream.Write(chunk, 0, available);
                    lastBytesTransferred += available;
                    intervalCount += available;

                    // throttle transfer if required
                    if (!currentlyListing && throttler != null) 
                    {
                        // ThrottleTransfer gets the running total since the Reset above, not the
                        // size of this chunk.
                        throttler.ThrottleTransfer(lastBytesTransferred);
                    }

                    // This equals !currentlyListing || transferNotifyListings. File downloads
                    // always report progress; listing downloads report it only when
                    // TransferNotifyListings is set.
                    if ((!currentlyListing) || (currentlyListing && transferNotifyListings))                  
                    {    
                        if (BytesTransferred != null && !cancelTransferFlag)
                        {
                            // intervalCount is reset only when an event fires. Example: with the
                            // default 4096-byte interval and 1,000-byte reads, every fifth read
                            // raises an event (5,000 bytes). With full 65,535-byte reads, every
                            // read raises one.
                            if (intervalCount >= monitorInterval) 
                            {

                                BytesTransferred(this, new BytesTransferredEventArgs(remoteFile, lastBytesTransferred, startOffset));
                                intervalCount = 0;
                            }
                        }
                    }
                }
            }
            catch(SystemException e) {
                localException = e;
            }
            finally
            {
                // resuming and startOffset are cleared whether the transfer worked or failed, so
                // one Resume call covers a single transfer.
                resuming = false;
                startOffset = 0;

                // cleanup
                try { localStream.Close(); }
                catch (SystemException e)
                {
                    log.Warn("Caught exception closing output stream", e);
                }   
                
                try { if (remoteStream != null) remoteStream.Close(); }
                catch (SystemException e)
                {
                    log.Warn("Caught exception closing data socket", e);
                }   
                
                try { webResponse.Close(); }
                catch (SystemException e)
                {
                    log.Warn("Caught exception closing response", e);
                }   

                if (localException != null)
                {
                    // When the failed transfer was a resume, this also removes the bytes kept from
                    // the earlier attempt.
                    if (this.deleteOnFailureVal)
                        localFileInfo.Delete ();
                    log.Error("Caught exception", localException);
                    // Throwing from the finally block skips the final progress event below. That
                    // event is raised only after a transfer that did not fail.
                    throw localException; 
                }

                // Notify if directily transferring or transferring listing and notications enabled
                if ((!currentlyListing) || (currentlyListing && transferNotifyListings))                  
                {                       
                    if (BytesTransferred != null && !cancelTransferFlag) 
                    {
                        BytesTransferred(this, new BytesTransferredEventArgs(remoteFile, lastBytesTransferred, startOffset));
                    }
                }

                log.Debug("Transferred " + lastBytesTransferred + " bytes from remote host");
            }
        }
        
        /// <summary>
        /// Get contents of remote file writing to stream
        /// </summary>
        /// <param name="destStream">output stream which must be valid and opened</param>
        /// <param name="remoteFile">remote file to upload</param>
        /// <exception cref="FTPException">if unable to write to stream or source file does not exist</exception>
        private void GetBinary (Stream destStream, string remoteFile, FileItems.IFileItem webRequest)
        {
            log.Debug("GetBinary(stream, " + remoteFile + ")");

            // check for resume, set put to that point
            if (resuming && this.startOffset > 0) {
                int restartAt = (int) this.startOffset;
                log.Debug("Adding range=" + restartAt);
                webRequest.SetPosition(restartAt);
            }

            IHttpResponse webResponse = null;
            try {
                webResponse = webRequest.Open();
                CheckResponse(webResponse);
                if (webResponse.StatusCode() != HttpStatusCode.OK &&
                    (webResponse.StatusCode() != HttpStatusCode.PartialContent ||
                    !resuming))
                {
                    throw new FTPException("Failed to retrieve file '" + remoteFile + "': " + webResponse.ContentType());
                }
            }
            catch (WebException we) {
                CheckResponse(webResponse);
                log.Error(we.Message, we);
                throw new FTPException(we.Message, we);
            }
            catch (Exception ex) {
                log.Error(ex.Message, ex);
                throw new FTPException(ex.Message, ex);
            }

            // get cookies
            if (webResponse.Cookies.Count > 0)
                cookies = webResponse.Cookies;

            // transfer
            BufferedStream localStream = new BufferedStream(destStream);
            BufferedStream remoteStream = null;
            lastBytesTransferred = 0;
            SystemException localException = null;

            try {

                // create data input with input stream
                remoteStream = new BufferedStream(webResponse.OpenStream());

                long intervalCount = 0;
                byte[] chunk = new byte[this.transferBufferSize];

                int available;

                if (throttler != null)
                    throttler.Reset();

                while ((available = ReadChunk(remoteStream, chunk, transferBufferSize)) > 0 && !cancelTransferFlag)
                {
                    localStream.Write(chunk, 0, available);
                    lastBytesTransferred += available;
                    intervalCount += available;

                    // throttle transfer if required
                    if (!currentlyListing && throttler != null) 
                    {
                        throttler.ThrottleTransfer(lastBytesTransferred);
                    }

                    if ((!currentlyListing) || (currentlyListing && transferNotifyListings))                  
                    {    
                        if (BytesTransferred != null && !cancelTransferFlag)
                        {
                            if (intervalCount >= monitorInterval) 
                            {
                                BytesTransferred(this, new BytesTransferredEventArgs(remoteFile, lastBytesTransferred, startOffset));
                                intervalCount = 0;
                            }
                        }
                    }
                }

                // The BufferedStream may still hold data. Flushing pushes it into destStream,
                // which matters when the close below is skipped. This is not reached when a read
                // or write failed.
                localStream.Flush();
            }
            catch(SystemException e) {
                localException = e;
            }
            finally
            {
                resuming = false;
                startOffset = 0;

                // cleanup
                try {
                    // Closing the wrapper also closes destStream.
                    if (closeStreamsAfterTransfer)
                        localStream.Close();
                }
                catch (SystemException e)
                {
                    log.Warn("Caught exception closing output stream", e);
                }
                
                try { if (remoteStream != null) remoteStream.Close(); }
                catch (SystemException e)
                {
                    log.Warn("Caught exception closing data socket", e);
                }   
                
                try { webResponse.Close(); }
                catch (SystemException e)
                {
                    log.Warn("Caught exception closing response", e);
                }   


                // There is no local file here, so a failure deletes nothing. The caller owns
                // whatever was already written to destStream.
                if (localException != null)
                {
                    log.Error("Caught exception", localException);
                    throw localException; 
                }
                
                // Notify if directily transferring or transferring listing and notications enabled
                if ((!currentlyListing) || (currentlyListing && transferNotifyListings))                  
                {                       
                    if (BytesTransferred != null && !cancelTransferFlag) 
                    {
                        BytesTransferred(this, new BytesTransferredEventArgs(remoteFile, lastBytesTransferred, startOffset));
                    }
                }
                log.Debug("Transferred " + lastBytesTransferred + " bytes from remote host");
            }
        }

        /// <summary>
        /// Contents of remote file as byte array
        /// </summary>
        /// <param name="remoteFile">path of remote file to download</param>
        /// <returns>byte array of contents</returns>
        public byte[] Get (string remoteFile)
        {
            log.Debug ("Get(" + remoteFile + ")");
            using(MemoryStream byteArrayOutputStream = new MemoryStream())
            {
                // With CloseStreamsAfterTransfer true the MemoryStream is closed during the
                // transfer, but ToArray still returns its contents after Close.
                Get(byteArrayOutputStream, remoteFile);
                return byteArrayOutputStream.ToArray();
            }
        }

        /// <summary>
        /// Read a chunk from the remote server, given the available input stream.
        /// Returns the number of bytes actually read.
        /// </summary>
        /// <param name="input">input stream to read from</param>
        /// <param name="chunk">byte array serving as the buffer</param>
        /// <param name="chunksize">maximum number of bytes to read</param>
        /// <returns>actual number of bytes read or 0 if end of stream reached</returns>
        ///<exception cref="IOException"> if an I/O error occurs.</exception>
        internal virtual int ReadChunk(Stream input, byte[] chunk, int chunksize)
        {
            return input.Read(chunk, 0, chunksize);
        }

        /// <summary>
        /// Read a character from the remote server, given the available input stream.
        /// </summary>
        /// <param name="input">input stream to read from</param>
        /// <returns>int value of next char or -1 if end of stream reached</returns>
        ///<exception cref="IOException"> if an I/O error occurs.</exception>
        internal virtual int ReadChar(StreamReader input)
        {
            return input.Read();
        }

        /// <summary>
        /// Read a line from the remote server, given the available input stream.
        /// </summary>
        /// <param name="input">input stream to read from</param>
        /// <returns>string of chars or null if end of stream reached</returns>
        internal virtual string ReadResponseLine(StreamReader input)
        {
            return input.ReadLine();
        }

        /// <summary>
        /// Put byte array to remote file
        /// </summary>
        /// <param name="bytes">bytes to write to remote file</param>
        /// <param name="remoteFile">path of remote file</param>
        /// <exception cref="FTPException">if the upload fails</exception>
        public void Put (byte[] bytes, string remoteFile)
        {
            Put (bytes, remoteFile, false);
        }

        /// <summary>
        /// Put byte array to remote file, optionally appending
        /// </summary>
        /// <param name="bytes">bytes to write to remote file</param>
        /// <param name="remoteFile">path of remote file</param>
        /// <param name="append">true if we are to append to the remote file</param>
        /// <exception cref="FTPException">if the upload fails</exception>
        public virtual void Put(byte[] bytes, string remoteFile, bool append)
        {
            // A MemoryStream over the array is seekable, as the Length call in PutBinary needs.
            MemoryStream instream = new MemoryStream(bytes);
            Put(instream, remoteFile, append);
            instream.Close();
        }

        /// <summary>
        /// Upload a file to a remote host
        /// </summary>
        /// <param name="localPath">source file to upload, either relative to current directory or full path</param>
        /// <param name="remoteFile">remote file to write out to</param>
        /// <exception cref="FTPException">if source file doesn't exit, invalid remote file descriptor,
        /// or remote command fails</exception>
        /// <exception cref="FTPException">if source file not found, failed to upload file, puts too
        /// long or other unknown reasons</exception>
        public void Put (string localPath, string remoteFile)
        {
            Put (localPath, remoteFile, false);
        }

        /// <summary>
        /// Upload a file to a remote host, optionally appending to the file if it already exists.
        /// </summary>
        /// <param name="localPath">source file to upload, either relative to current directory or full path</param>
        /// <param name="remoteFile">remote file to write out to</param>
        /// <param name="append">true if we are to append to the remote file</param>
        /// <exception cref="FTPException">if source file doesn't exit, invalid remote file descriptor,
        /// or remote command fails</exception>
        /// <exception cref="FTPException">if source file not found, failed to upload file, puts too
        /// long or other unknown reasons</exception>
        public virtual void Put(string localPath, string remoteFile, bool append)
        {
            log.Debug("Put(" + localPath + ", " + remoteFile + "," +append+")");

            FileItems.IFileItem req = CreateRequest(localPath, remoteFile);
            // The request was built by CreateRequest using HttpMethod, so GET parameters may
            // already be in its URL before it is renamed here.
            req.SetName("PUT");

            // so we know which file the user can checkup on after transfer
            lastFileTransferred = req.GetName();            
           
            // if local is a dir, use the file-part of the URL as the file name
            if (localPath != null && Directory.Exists(localPath))
            {
                // Same directory rule as for downloads: an existing local directory gets the
                // remote name appended.
                localPath = Path.Combine(localPath, remoteFile);
                log.Debug ("Setting local path to " + localPath);
            }

            // raise event
            if (TransferStartedEx != null)
            {
                // localPath gets set from event args, as handler may want
                // to change it prior to transfer.
                TransferEventArgs args = new TransferEventArgs(localPath, remoteFile, TransferDirection.UPLOAD, transferType);
                TransferStartedEx(this, args);
                // A TransferStartedEx handler may substitute a different source file through
                // LocalFilePath.
                localPath = args.LocalFilePath;
            }

            CleanupXfer();

            try
            {
                if (transferType == FTPTransferType.ASCII)
                    PutASCII(localPath, remoteFile, req);
                else
                    PutBinary(localPath, remoteFile, req);
            }
            catch (IOException ex)
            {
                log.Error("SystemException in Put(string,string)", ex);
                throw;
            }
            
            if (TransferCompleteEx != null)
            {
                TransferCompleteEx(this, new TransferEventArgs(localPath, remoteFile, TransferDirection.UPLOAD, transferType));
            }
        }

        /// <summary>
        /// Upload a file from a stream to a remote host.
        /// </summary>
        /// <param name="srcStream">source stream to read from</param>
        /// <param name="remoteFile">file to write to on remote host</param>
        /// <exception cref="FTPException">if I/O exception occurs reading from source stream, or
        /// a remote error occurs</exception>
        /// <returns>number of bytes transferred</returns>
        public long Put (Stream srcStream, string remoteFile)
        {
            return Put (srcStream, remoteFile, false);
        }

        /// <summary>
        /// Upload a file from a stream to a remote host, optionally appending or restarting supplied.
        /// </summary>
        /// <param name="srcStream">source stream to read from</param>
        /// <param name="remoteFile">file to write to on remote host</param>
        /// <param name="append">true if we are to append to the remote file</param>
        /// <exception cref="FTPException">if I/O exception occurs reading from source stream, or
        /// a remote error occurs</exception>
        public virtual long Put(Stream srcStream, string remoteFile, bool append)
        {
            FileItems.IFileItem req = CreateRequest(remoteFile);
            req.SetName("PUT");

            // raise event
            if (TransferStartedEx != null)
            {
                // Handlers see the stream but cannot replace it; the original srcStream is always
                // sent.
                TransferEventArgs args = new TransferEventArgs(srcStream, remoteFile, TransferDirection.UPLOAD, transferType);
                TransferStartedEx(this, args);
            }

            CleanupXfer();

            try
            {
                // false here means the caller's stream is closed only when
                // CloseStreamsAfterTransfer is true.
                if (transferType == FTPTransferType.ASCII)
                    PutASCII(srcStream, remoteFile, req, false);
                else
                    PutBinary(srcStream, remoteFile, req, false);
            }
            catch(IOException ex) {
                log.Error("SystemException in Put(string,string)", ex);
                throw;
            }
            
            if (TransferCompleteEx != null)
            {
                TransferCompleteEx(this, new TransferEventArgs(srcStream, remoteFile, TransferDirection.UPLOAD, transferType));
            }

            // In ASCII mode this counts characters plus two per line, not bytes.
            return lastBytesTransferred;
        }

        /// <summary>
        /// Put a local file to a remote file using ASCII transfer mode.
        /// </summary>
        /// <param name="localFile">the path of the local file to upload</param>
        /// <param name="remoteFile">the path of the remote file to write</param>
        /// <param name="webRequest">the request to issue</param>
        private void PutASCII(string localFile, string remoteFile, FileItems.IFileItem webRequest)
        {
            log.Debug ("PutASCII(" + localFile + ", " + remoteFile + ")");

            Stream localStream = null;
            try 
            {
                // Avoid a write lock on the source file
                localStream = new FileStream(localFile, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception ex) 
            {
                // The original exception is logged but not attached to the FTPException thrown.
                string msg = "Failed to open file '" + localFile + "'";
                log.Error(msg, ex);
                throw new FTPException(msg);
            }

            // transfer
            PutASCII(localStream, remoteFile, webRequest, true);
        }
    
        /// <summary>
        /// Put input stream contents to remote file with ASCII transfer
        /// </summary>
        /// <param name="srcStream">input stream to read file contents from for transfer</param>
        /// <param name="remoteFile">remote file to write to</param>
        /// <param name="webRequest">request to issue</param>
        /// <param name="closeStream">whether to close the stream when done (not for listings as they need to access again)</param>
        /// <exception cref="FTPException">if unable to read from input or unable to open remote file</exception>
        private void PutASCII(Stream srcStream, string remoteFile, FileItems.IFileItem webRequest, bool closeStream)
        {
            StreamReader localReader = null;
            StreamWriter remoteWriter = null;

            // transfer
            Exception ioe = null;
            lastBytesTransferred = 0;

            try {

                // open both the local file and remote file for streaming
                localReader = dataEncoding == null
                        ? new StreamReader(srcStream)
                        : new StreamReader(srcStream, dataEncoding);

                // The body is written to this stream first. The response is requested only after
                // the body has been written and closed below.
                remoteWriter = dataEncoding == null
                        ? new StreamWriter(webRequest.OpenStream())
                        : new StreamWriter(webRequest.OpenStream(), dataEncoding);

                long intervalCount = 0;
                string inputLine = null;

                // throttler used to limit transfer rate if applicable 
                // no throttling if throttler object is null
                if (throttler != null)
                    throttler.Reset();

                while((inputLine = localReader.ReadLine()) != null && !cancelTransferFlag)
                {
                    // track bytes and inc unmonitored bytes
                    lastBytesTransferred += inputLine.Length + 2;
                    intervalCount += inputLine.Length + 2;

                    // write to the stream 
                    remoteWriter.Write(inputLine);
                    // "\r\n" is written explicitly, so uploaded text has CRLF line endings
                    // whatever the source used. These are the two characters counted per line.
                    remoteWriter.Write("\r\n");

                    // Uploads are throttled even while currentlyListing is set.
                    if (throttler != null) 
                    {
                        // stall if necessary to keep within bandwidth constraints
                        throttler.ThrottleTransfer(lastBytesTransferred);
                    }

                    // notify if intervals set
                    if (BytesTransferred != null && !cancelTransferFlag)
                    {
                        if (intervalCount >= monitorInterval) 
                        {
                            BytesTransferred(this, new BytesTransferredEventArgs(remoteFile, lastBytesTransferred, 0));
                            intervalCount = 0;
                        }
                    }
                }
            }
            catch(Exception ex) {
                log.Error ("Caught exception " + ex.Message);
                ioe = ex;
            }
            finally {

                // cleanup
                try {
                    // don't close if stream provided was stdin
                    if (closeStream || closeStreamsAfterTransfer)
                    {
                        // Streams opened by this class (closeStream true) are always closed. A
                        // caller's stream is closed only when CloseStreamsAfterTransfer is set.
                        log.Debug("Closing source stream");
                        srcStream.Close();
                        if (localReader != null)
                        {
                            localReader.Close();
                        }
                    }
                }
                catch(SystemException e) {
                    log.Warn("Caught exception closing stream", e);
                }
                
                // Flush and Close sit in separate try blocks, so a failed flush still lets the
                // body stream close.
                try {
                    if (remoteWriter != null)
                    {
                        remoteWriter.Flush();
                    }
                }
                catch(SystemException e) {
                    log.Warn("Caught exception flushing output-stream", e);
                }

                try {
                    if (remoteWriter != null)
                    {
                        remoteWriter.Close();
                    }
                }
                catch(SystemException e) {
                    log.Warn("Caught exception closing output-stream", e);
                }

                // A failure while sending the body is rethrown here, so no response is requested.
                if (ioe != null)
                {
                    log.Error("Caught exception", ioe);
                    throw ioe;
                }
                
                // notify at end
                if (BytesTransferred != null && !cancelTransferFlag) 
                    BytesTransferred(this, new BytesTransferredEventArgs(remoteFile, lastBytesTransferred, 0));
            }

            // object which will hold details about the response
            IHttpResponse webResponse = null;
            try {
                webResponse = webRequest.Open();
                CheckResponse(webResponse);
                // 201 Created (a new file), 200 OK or 204 No Content (an existing file replaced)
                // count as success.
                if (webResponse.StatusCode() != HttpStatusCode.Created && webResponse.StatusCode() != HttpStatusCode.OK &&
                    webResponse.StatusCode() != HttpStatusCode.NoContent) {
                    throw new FTPException("Failed to upload file '" + remoteFile + "': " + webResponse.ContentType());
                }
            }
            catch (WebException we) {
                CheckResponse(webResponse);
                log.Error(we.Message, we);
                throw new FTPException(we.Message, we);
            }
            catch (Exception ex) {
                log.Error(ex.Message, ex);
                throw new FTPException(ex.Message, ex);
            }

            // get cookies
            if (webResponse.Cookies.Count > 0)
                cookies = webResponse.Cookies;
            webResponse.Close();
        }

        /// <summary>
        /// Transfer file from local file to remote file in binary mode.
        /// </summary>
        /// <param name="localFile">the path of the local file to transfer</param>
        /// <param name="remoteFile">the path of the remote file to transfer</param>
        /// <param name="webRequest">the request to issue</param>
        private void PutBinary(string localFile, string remoteFile, FileItems.IFileItem webRequest)
        {
            log.Debug ("PutBinary(" + localFile + ", " + remoteFile + ")");
            Stream localStream = null;
            try 
            {
                // Avoid a write lock on the source file
               localStream = new FileStream(localFile, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception ex) 
            {
                string msg = "Failed to open file '" + localFile + "'";
                log.Error(msg, ex);
                throw new FTPException(msg);
            }

            // transfer
            PutBinary(localStream, remoteFile, webRequest, true);
        }

        /// <summary>
        /// Put input stream contents to remote file in binary mode
        /// </summary>
        /// <param name="srcStream">input stream to read file contents from for transfer</param>
        /// <param name="remoteFile">remote file to write to</param>
        /// <param name="webRequest">request to issue</param>
        /// <param name="closeStream">whether to close the stream when done (not for listings as they need to access again)</param>
        /// <exception cref="FTPException">if unable to read from input or unable to open remote file</exception>
        private void PutBinary (Stream srcStream, string remoteFile, FileItems.IFileItem webRequest, bool closeStream)
        {
            // srcStream must support Length, so it must be seekable. The full length is declared
            // whatever its Position, so the stream should be at position 0 or the declared length
            // will not match the bytes sent.
            webRequest.SetLength(srcStream.Length);

            BufferedStream localStream = null;
            BufferedStream remoteStream = null;
            Exception ioe = null;
            lastBytesTransferred = 0;

            try
            {
                // open both the local file and remote file for streaming
                localStream = new BufferedStream(srcStream);
                // The response is requested only after this body stream has been filled and
                // closed.
                remoteStream = new BufferedStream(webRequest.OpenStream());

                byte[] chunk = new byte[this.transferBufferSize];
                long intervalCount = 0;
                int byteCount = 0;

                // throttler used to limit transfer rate if applicable 
                // no throttling if throttler object is null
                if (throttler != null)
                    throttler.Reset();
                            
                // A cancelled upload leaves the loop without an exception, and the response is
                // still requested below.
                while ((byteCount = localStream.Read(chunk, 0, chunk.Length)) > 0 && !cancelTransferFlag)
                {
                    // track bytes
                    remoteStream.Write(chunk, 0, byteCount);
                    lastBytesTransferred += byteCount;
                    intervalCount += byteCount;

                    if (throttler != null) 
                    {
                        // stall if necessary to keep within bandwidth constraints
                        throttler.ThrottleTransfer(lastBytesTransferred);
                    }

                    // notify if intervals set
                    if (BytesTransferred != null && !cancelTransferFlag)
                    {
                        if (intervalCount >= monitorInterval) 
                        {
                            // CleanupXfer zeroed startOffset just before the upload, so this
                            // offset is 0 for uploads started through Put.
                            BytesTransferred(this, new BytesTransferredEventArgs(remoteFile, lastBytesTransferred, this.startOffset));
                            intervalCount = 0;
                        }
                    }
                }
            }
            catch (Exception ex) {
                log.Error ("Caught exception " + ex.Message);
                ioe = ex;
            }
            finally
            {
                // An upload also uses up a pending Resume.
                resuming = false;
                startOffset = 0;

                // cleanup
                try
                {
                    if (closeStream || closeStreamsAfterTransfer)
                    {    
                        log.Debug("Closing source stream");
                        if (localStream != null)
                        {
                            // Closing the BufferedStream closes srcStream with it.
                            localStream.Close();
                        }
                    }
                }
                catch(SystemException e) {
                    log.Warn("Caught exception closing stream", e);
                }
                
                try {
                    if (remoteStream != null)
                    {
                        remoteStream.Flush();
                    }
                }
                catch(SystemException e) {
                    log.Warn("Caught exception flushing output-stream", e);
                }

                try {
                    if (remoteStream != null)
                    {
                        remoteStream.Close();
                    }
                }
                catch(SystemException e) {
                    log.Warn("Caught exception closing output-stream", e);
                }

                if (ioe != null)
                {
                    log.Error("Caught exception", ioe);
                    throw ioe;
                }
                
                // notify at the end
                if (BytesTransferred != null && !cancelTransferFlag)
                    BytesTransferred(this, new BytesTransferredEventArgs(remoteFile, lastBytesTransferred, this.startOffset));


                log.Debug("Transferred " + lastBytesTransferred + " bytes to remote host");
            
            }

            // get what we made
            IHttpResponse webResponse = null;
            try {
                webResponse = webRequest.Open();
                CheckResponse(webResponse);
                // Same rule as the text upload: 201 Created, 200 OK and 204 No Content are accepted.
                if (webResponse.StatusCode() != HttpStatusCode.Created && webResponse.StatusCode() != HttpStatusCode.OK &&
                    webResponse.StatusCode() != HttpStatusCode.NoContent) {
                    throw new FTPException("Failed to upload file '" + remoteFile + "': " + webResponse.ContentType());
                }
            }
            catch (WebException we) {
                CheckResponse(webResponse);
                log.Error(we.Message, we);
                throw new FTPException(we.Message, we);
            }
            catch (Exception ex) {
                log.Error(ex.Message, ex);
                throw new FTPException(ex.Message, ex);
            }

            // get cookies
            if (webResponse.Cookies.Count > 0)
                cookies = webResponse.Cookies;
            webResponse.Close();
        }

        #region Session control methods

        /// <summary>
        /// Change to the parent of the current directory
        /// </summary>
        /// <exception cref="FTPException">if command fails</exception>
        public void CdUp ()
        {
            // Trailing slashes are trimmed, then the last segment is cut. Example: "/a/b/" becomes
            // "/a/b" and then "/a". The root "/" is left alone.
            if (currentDirectory != "/") {
                char[] trimArray = {'/'};
                currentDirectory = currentDirectory.TrimEnd(trimArray);
                int i = currentDirectory.LastIndexOf('/');
                if (i > 0)
                    currentDirectory = currentDirectory.Substring(0, i);
                else if (i == 0)
                    currentDirectory = "/";
            }
        }

        /// <summary>
        /// Set the current directory
        /// </summary>
        /// <param name="dir">the directory to change to</param>
        /// <exception cref="FTPException">if command fails</exception>
        public virtual void ChDir(string dir)
        {
            if (dir == null)
            {
                throw new ArgumentNullException("dir");
            }

            log.Debug("CurrentDir=" + currentDirectory + "; ChangeDir=" + dir);

            // parent directory
            if (dir=="..") {
                CdUp();
                return;
            }
                
            // anything starting with / 
            // or http is treated as FQDN
            if (dir.StartsWith("http:") || dir.StartsWith("/") || dir.StartsWith("https")) {
                // Anything starting with "/", "http:" or "https" replaces the current directory
                // entirely.
                currentDirectory = dir;
                return;
            }

            // just append the directory
            if (currentDirectory.EndsWith("/")) {
                // Example: "/docs/" plus "img" gives "/docs/img".
                currentDirectory += dir;
                return;
            }

            // else append if previous part doesn't look like a file name
            if (OpeningDirIsLikelyFile(currentDirectory)) {
                int index = currentDirectory.LastIndexOf('/');
                if (index >= 0)
                    currentDirectory = currentDirectory.Substring(0, index);
            }
            // Example: "/docs" plus "img" gives "/docs/img".
            currentDirectory = currentDirectory + "/" + dir;
        }
        #endregion list/changedir/makedir/setmodtime/getfileinfo

        #region Remote directory / file methods

        /// <summary>
        /// Returns names of the files and sub-directories in the current directory.
        /// </summary>
        /// <exception cref="FTPException">if an error occurs getting the listing</exception>
        public string[] Dir()
        {
            return Dir(null);
        }

        /// <summary>
        /// Returns names of the files and subdirectories in a directory. Paths
        /// are relative to given directory
        /// </summary>
        /// <param name="dirname">name of subdirectory</param> 
        /// <exception cref="FTPException">if an error occurs getting the listing</exception>
        public string[] Dir(string dirname, bool full)
        {
            return Dir(dirname);
        }

        /// <summary>
        /// Returns the link targets found in a directory listing page.
        /// </summary>
        /// <param name="dirname">name of subdirectory</param> 
        /// <exception cref="FTPException">if an error occurs getting the listing</exception>
        public virtual string[] Dir(string dirname)
        {
            // With "" Path.Combine returns the current directory itself.
            if (dirname==null) 
                dirname = "";

            // force it to file for now, as we're just dealing with links
            FTPTransferType ttT = this.transferType;
            // Forced to BINARY so the page arrives as raw bytes. The caller's type is restored in
            // the finally block even when the GET fails.
            this.transferType = FTPTransferType.BINARY;

            byte[] rawListing = null;
            try {
                // While set, throttling is off, and progress events fire only if
                // TransferNotifyListings is set.
                currentlyListing = true;
                // This goes through Get(Stream, string), so TransferStartedEx and
                // TransferCompleteEx fire for listings as well.
                rawListing = Get(System.IO.Path.Combine(currentDirectory, dirname));
            }
            finally {
                currentlyListing = false;

                // restore transfer type
                this.transferType = ttT;
            }

            // convert to text, matching charset
            string webPage = dataEncoding.GetString(rawListing, 0, rawListing.Length);

            // find all the links
            MatchCollection links = htmlLinkRex.Matches(webPage);

            string[] names = new string[links.Count]; 
            int count = 0;
            foreach(Match match in links) {
                // Each entry is the href exactly as written, relative or absolute, with duplicates
                // and page order kept.
                names[count++] = match.Groups["url"].Value;
            }

            return names;
        }

        /// <summary>
        /// Fetch a directory listing and parse the anchors (&lt;a&gt;) to create
        /// instances of FTPFile, which is returned.
        /// </summary>
        /// <param name="dirname">name of subdirectory (can be null for none)</param>
        /// <exception cref="FTPException">if an error occurs getting the listing</exception>
        public virtual FTPFile[] DirDetails(string dirname)
        {
            if (dirname == null)
                dirname = "";
            // force it to file for now, as we're just dealing with links
            FTPTransferType ttT = this.transferType;
            // Unlike Dir, currentlyListing is not set here, so this page download is throttled and
            // reports progress like a file.
            this.transferType = FTPTransferType.BINARY;

            // parse the return and count the number of lines
            byte[] rawListing;
            try {
                rawListing = Get(System.IO.Path.Combine(currentDirectory, dirname));
            }
            finally {
                // restore transfer type
                this.transferType = ttT;
            }

            // convert to text, matching charset
            string webPage = dataEncoding.GetString(rawListing, 0, rawListing.Length);

            // find all the links
            MatchCollection links = htmlLinkRex.Matches(webPage);

            // convert links to FTPFiles 
            FTPFile[] files = new FTPFile[links.Count];
            int count = 0;
            foreach(Match match in links) {
                string url = match.Groups["url"].Value;
                string name = match.Groups["name"].Value;

                // find if url is a dir or a file
                bool isDir = false;
                isDir = IsDirectoryLink(url);

                // Anchors carry no size or date, so every entry has size 0 and DateTime(0), and
                // its name is the href.
                FTPFile file = new FTPFile(url, 0, isDir,
                    new DateTime(0));
                files[count++] = file;

                // ok, we've done with the default parse.
                // the user can perform their own parse at this point
                if (ParseHtmlLink != null) {
                    // Handlers receive the entry already stored in the result, together with the
                    // raw href and the link text.
                    ParseHtmlLinkEventArgs e = new ParseHtmlLinkEventArgs(file, url, name);
                    ParseHtmlLink(this, e);
                }
            }

            return files;
        }

        /// <summary>
        /// List details of specific dir, optionally including subdirs recursively.
        /// Non-recursive version just delegates to regular DirDetails.
        /// </summary>
        public virtual FTPFile[] DirDetails(string directory, bool includeSubdirectories)
        {
            if (includeSubdirectories) {
                // The recursive walk is done by recursiveLister, which CountBeforeSleep,
                // SleepEnabled and SleepTime configure.
                return recursiveLister.DirDetails(directory);
            }
            return DirDetails(directory);
        }

        /// <summary>
        /// Get listing of remote directory, streaming to callback as lines read
        /// </summary>
        /// <param name="dirname">remote file or directory</param>
        /// <param name="dirListCallback">callback to fire as we receive lines of listing from command</param>
        /// <exception cref="FTPException">if command fails</exception>
        public virtual FTPFile[] DirDetails(string dirname, FTPFileCallback dirListCallback) 
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Determines whether a link ends with a slash or otherwise
        /// looks like a page to open.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private bool IsDirectoryLink(string url) 
        {
            // A trailing slash always marks a directory.
            if (url.EndsWith("/"))
                return true;
            // Links that look like pages (".html", ".php" and similar) and absolute http or https
            // links are reported as directories as well.
            return OpeningDirIsLikelyFile(url);
        }

        /// <summary>
        /// Determines whether the file to open is like a file with extension
        /// or is likely a directory prefix.
        /// </summary>
        /// <param name="url">path of file/dir to open</param>
        /// <returns>true if likely to be a file, false if likely to be a dir</returns>
        private bool OpeningDirIsLikelyFile(string url) 
        {
            // Lower-cased so that ".HTML" or ".PHP" also match.
            url = url.ToLower();

            // Full URLs always count as pages, whatever their path.
            if (url.StartsWith("http:") || url.StartsWith("https:")) {
                return true;
            }
            string t = url;
            int index = url.LastIndexOf('/');
            // Only the part after the last "/" is tested. When the path ends with "/", the whole
            // string is tested. Example: "a/page.php?id=1" tests "page.php?id=1" and returns true.
            if (index >= 0 && index+1 < url.Length) {
                t = url.Substring(index+1);
            }

            // logic for determining what a file looks like
            if (t.IndexOf(".html") >= 0 || t.IndexOf(".htm") >= 0 || t.IndexOf(".shtml") >= 0 ||
                t.IndexOf(".php") >= 0 || t.IndexOf(".asp") >= 0 || t.IndexOf(".aspx") >= 0 ||
                t.IndexOf(".pl") >= 0 || t.IndexOf(".jsp") >= 0) {
                // Matches are substrings anywhere in the segment, not only at the end.
                // "notes.plan" matches ".pl", and "x.htm.bak" matches ".htm".
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns detailed information of the current directory listing
        /// </summary>
        /// <exception cref="FTPException">if an error occurs getting the listing</exception>
        public FTPFile[] DirDetails()
        {
            return DirDetails("");
        }
    
        /// <summary>
        /// Make a directory on the server
        /// </summary>
        /// <exception cref="FTPException">if the name is not valid or command fails</exception>
        public void MkDir(string dir)
        {
            throw new NotSupportedException("This operation is not currently supported.");
        }

        /// <summary>
        /// Present (current) working directory
        /// </summary>
        /// <returns>reply string with current dir</returns>
        /// <exception cref="FTPException">if command fails</exception>
        public String Pwd()
        {
            return currentDirectory;
        }

        /// <summary>
        /// Remove a directory on the server
        /// </summary>
        /// <exception cref="FTPException">if the name is not valid or command fails</exception>
        public void RmDir(string dir)
        {
            throw new NotSupportedException("This operation is not currently supported.");
            
        }

        /// <summary>
        /// Determine whether the supplied file exists
        /// </summary>
        /// <param name="remoteFile">path to file to check</param>
        /// <returns>true if file exists</returns>
        /// <exception cref="FTPException">if a command fails</exception>
        public bool Exists(String remoteFile)
        {
            FileItems.IFileItem req = CreateRequest(remoteFile);
            req.SetName("HEAD");
            IHttpResponse webResponse = null;
            try {
                webResponse = req.Open();
                CheckResponse(webResponse);
                // Any status returned without an exception other than 200 OK yields false.
                if (webResponse.StatusCode() == HttpStatusCode.OK)
                    return true;
                return false;
            }
            catch (WebException we) {
                // The error response is taken from the WebException so that its status can be
                // examined.
                webResponse = (IHttpResponse) we.Response;
                CheckResponse(webResponse);
                // Not found, moved permanently and gone all mean "does not exist". Any other error
                // status becomes an FTPException.
                if (webResponse.StatusCode() == HttpStatusCode.NotFound ||
                    webResponse.StatusCode() == HttpStatusCode.MovedPermanently ||
                    webResponse.StatusCode() == HttpStatusCode.MovedPermanently ||
                    webResponse.StatusCode() == HttpStatusCode.Gone)
                    return false;
                log.Error(we.Message, we);
                throw new FTPException(we.Message, we);
            }
            catch (Exception ex) {
                log.Error(ex.Message, ex);
                throw new FTPException(ex.Message, ex);
            }
            finally {
                // The response is closed on every path, including the early returns.
                if (webResponse != null)
                    webResponse.Close();
            }
        }

        /// <summary>
        /// Delete a file on the server
        /// </summary>
        /// <param name="remoteFile">path of remote file to delete</param>
        /// <exception cref="FTPException">if the file doesn't exist or a command fails</exception>
        public virtual void Delete(String remoteFile)
        {
            FileItems.IFileItem req = CreateRequest(remoteFile);
            req.SetName("DELETE");
            IHttpResponse webResponse = null;
            try {
                webResponse = req.Open();
                CheckResponse(webResponse);
                // Only 200 OK counts as success; 202 Accepted or 204 No Content make this throw.
                if (webResponse.StatusCode() != HttpStatusCode.OK) {
                    throw new FTPException("Failed to delete file");
                }
            }
            catch (WebException we) {
                webResponse = (IHttpResponse) we.Response;
                CheckResponse(webResponse);
                log.Error(we.Message, we);
                throw new FTPException(we.Message, we);
            }
            catch (Exception ex) {
                log.Error(ex.Message, ex);
                throw new FTPException(ex.Message, ex);
            }
            finally {
                if (webResponse != null)
                    webResponse.Close();
            }
        }

        /// <summary>
        /// Get the last modification time of the given file.
        /// </summary>
        /// <param name="remoteFile">path of remote file</param>
        /// <returns>DateTime of file mode (local equivalent of GMT based) time</returns>
        /// <exception cref="FTPException">if an error occurs determining this information</exception>
        public virtual DateTime ModTime(String remoteFile)
        {
            FileItems.IFileItem req = CreateRequest(remoteFile);
            req.SetName("HEAD");
            IHttpResponse webResponse = null;
            try {
                webResponse = req.Open();
                CheckResponse(webResponse);
                if (webResponse.StatusCode() != HttpStatusCode.OK) {
                    throw new FTPException("File not found '" + remoteFile + "': " + webResponse.ContentType());
                }

                // The value is returned as the response reports it.
                DateTime dt = webResponse.LastModified();
                return dt;
            }
            catch (WebException we) {
                CheckResponse(webResponse);
                log.Error(we.Message, we);
                throw new FTPException(we.Message, we);
            }
            catch (Exception ex) {
                log.Error(ex.Message, ex);
                throw new FTPException(ex.Message, ex);
            }
            finally {
                if (webResponse != null)
                    webResponse.Close();
            }            
        }

        /// <summary>
        /// Set the last modification time of the given file. 
        /// </summary>
        /// <param name="remoteFile">path of remote file</param>
        /// <param name="modTime">the modification time</param>
        /// <exception cref="FTPException">if an error occurs</exception>
        public void SetModTime(String remoteFile, DateTime modTime)
        {
            throw new NotSupportedException("This operation is not currently supported.");
        }

        /// <summary>
        /// Rename a file on the server
        /// </summary>
        /// <param name="from">existing file path</param>
        /// <param name="to">new file path</param>
        /// /// <exception cref="FTPException">if the rename was not performed</exception>
        public virtual void Rename(String from, String to)
        {
            throw new NotSupportedException("This operation is not currently supported.");
        }
        #endregion Other commands

        /// <summary>
        /// Returns the size of a remote file
        /// </summary>
        /// <param name="remoteFile">file to get size of</param>
        /// <exception cref="FTPException">if file doesn't exist or a command failed</exception>
        public virtual long Size(String remoteFile)
        {
            FileItems.IFileItem req = CreateRequest(remoteFile);
            req.SetName("HEAD");
            IHttpResponse webResponse = null;
            try {
                webResponse = req.Open();
                CheckResponse(webResponse);
                if (webResponse.StatusCode() != HttpStatusCode.OK) {
                    throw new FTPException("File not found '" + remoteFile + "': " + webResponse.ContentType());
                }

                // The size is the content length of the response.
                return (long) webResponse.ContentLength();
            }
            catch (WebException we) {
                CheckResponse(webResponse);
                log.Error(we.Message, we);
                throw new FTPException(we.Message, we);
            }
            catch (Exception ex) {
                log.Error(ex.Message, ex);
                throw new FTPException(ex.Message, ex);
            }
            finally {
                if (webResponse != null)
                    webResponse.Close();
            }                        
        }




        /// <summary>
        /// Cancel an ongoing file transfer from a separate thread.
        /// </summary>
        public virtual void CancelTransfer()
        {
            // The loops test this once per line or chunk, so a transfer stops after the read in
            // progress. The flag is cleared when the next transfer starts.
            cancelTransferFlag = true;
        }

        /// <summary>
        /// Resume interrupted transfer, assuming the transfer type and remote
        /// file are the same.
        /// </summary>
        public virtual void Resume()
        {
            
            // Only binary transfers take a start offset, so text mode is refused here.
            if (transferType.Equals(FTPTransferType.ASCII)) {
               throw new FTPException("Resume only supported for BINARY transfers");
            }
            // Stays set until the next binary download or upload ends, or until CancelResume.
            resuming = true;
        }

        /// <summary>
        /// Resume download at supplied offset, assuming the transfer type and remote file
        /// are the same.
        /// </summary>
        /// <param name="offset">file position to restart transfer from</param>
        /// <exception cref="FTPException">if offset is invalid, negative or this is an ASCII transfer</exception>
        public void ResumeDownload(long offset)
        {
            // Resume runs first, so an ASCII transfer type is reported before the offset is
            // checked, and a negative offset throws with resuming already set.
            Resume ();
            if (offset < 0)
              throw new FTPException("Offset must be >= 0");
            this.startOffset = offset;
        }

        /// <summary>
        /// Cancel previous call to resume. Will only cancel if resume hasn't already taken place.
        /// </summary>
        public virtual void CancelResume()
        {
            // Only the flag is cleared; startOffset is left as it is.
            resuming = false;
        }

        /// <summary>
        /// Number of directories to list before sleep. See <see cref="SleepTime"/>. Default is 20.
        /// </summary>
        public int CountBeforeSleep 
        { 
            // These settings live on recursiveLister and only affect recursive DirDetails calls.
            get { return recursiveLister.CountBeforeSleep; }
            
            set { recursiveLister.CountBeforeSleep = value; }
        }
      
        /// <summary>
        /// Flag to enable / disable sleep periods during listings. For more
        /// details see <see cref="SleepTime"/>.
        /// </summary>
        public bool SleepEnabled 
        { 
            get { return recursiveLister.SleepEnabled; }
            
            set { recursiveLister.SleepEnabled = value; }
        }
    
        /// <summary>
        /// Number of milliseconds to sleep for during directory listings after
        /// every CountBeforeSleep directories are listed. This helps to ensure
        /// listings of very large directory structures do not result in dropped
        /// control connections. Default is 300 millis.
        /// </summary>
        public int SleepTime 
        { 
            get { return recursiveLister.SleepTime; }
            
            set { recursiveLister.SleepTime = value; }
        }

        /// <summary>
        /// Whether to ascertain whether a file transfer should be ASCII or BINARY
        /// based on its type. Default is true.
        /// </summary>
        public bool DetectTransferMode 
        { 
            get { return detectTransferMode; }
            
            set { detectTransferMode = value; }
        }


        /// <summary>
        /// Deletes files in the directory which match the supplied wildcard
        /// </summary>
        /// <param name="wildcard">file wildcard. See <see cref="EnterpriseDT.Net.Ftp.WildcardFilter" /> for
        /// wildcard expect. The contents of the directory is scanned starting
        /// with the user's current directory</param>
        ///<exception cref="FTPException">if an error occurs getting the listing or deleting one
        ///of the files</exception>
        public void MultipleDelete(String wildcard)
        {
            throw new NotSupportedException("This operation is not currently supported.");
        }
        
        /// <summary>
        /// Deletes files in current directory which match the supplied filter
        /// </summary>
        /// <param name="filter">file filter. See <see cref="EnterpriseDT.Net.Ftp.FileFilter" /> for details. The
        /// contents of the directory is scanned starting with the user's
        /// current directory</param>
        ///<exception cref="FTPException">if an error occurs getting the listing or deleting one
        ///of the files</exception>
        public void MultipleDelete(FileFilter filter)
        {
            throw new NotSupportedException("This operation is not currently supported.");
        }

        /// <summary>
        /// Deletes files in a directory which match the supplied wildcard
        /// </summary>
        /// <param name="remoteDir">remote directory to get the files from.</param>
        /// <param name="wildcard">file wildcard. See <see cref="Connect" /> for details. The
        /// contents of the remote directory is scanned starting with the
        /// directory created when this client connected</param>
        /// <param name="recurse">true if subdirs are to be included</param>
        ///<exception cref="FTPException">if an error occurs getting the listing or deleting one
        ///of the files</exception>
        public void MultipleDelete(String remoteDir, String wildcard, bool recurse)
        {
            throw new NotSupportedException("This operation is not currently supported.");
        }
        
        /// <summary>
        /// Deletes files in a remote directory which match the supplied filter
        /// </summary>
        /// <param name="remoteDir">remote directory to get the files from.</param>
        /// <param name="filter">file filter. See <see cref="EnterpriseDT.Net.Ftp.FileFilter" /> for details. The
        /// contents of the remote directory is scanned starting with the
        /// directory created when this client connected</param>
        /// <param name="recurse">true if subdirs are to be included</param>
        ///<exception cref="FTPException">if an error occurs getting the listing or deleting one
        ///of the files</exception>
        public void MultipleDelete(String remoteDir, FileFilter filter, bool recurse)
        {
            throw new NotSupportedException("This operation is not currently supported.");
        }

        /// <summary>
        /// Deletes all files in the specified directory
        /// </summary>
        /// <param name="remoteDir">remote directory to delete all files from.</param>
        ///<exception cref="FTPException">if an error occurs getting the listing, deleting one
        ///of the files, or deleting one of the remote sub-directories</exception>
        public void MultipleDeleteDirectories(String remoteDir)
        {
            throw new NotSupportedException("This operation is not currently supported.");
        }
        
        /// <summary>
        /// Puts files to the remote host which match the supplied wildcard
        /// </summary>
        /// <param name="localDir">local directory from which files are retrieved</param>
        /// <param name="wildcard">file wildcard. See <see cref="Connect" /> for details. The
        /// contents of the local directory is scanned starting with the
        /// directory supplied</param>
        /// <exception cref="FTPException">if an error occurs getting the listing or putting one
        ///of the files</exception>
        public void MultiplePut(String localDir, String wildcard)
        {
            throw new NotSupportedException("This operation is not currently supported.");
        }
 
        /// <summary>
        /// Puts files to the remote host, which match the supplied filter
        /// </summary>
        /// <param name="localDir">local directory from which files are retrieved</param>
        /// <param name="filter">file filter. See <see cref="EnterpriseDT.Net.Ftp.FileFilter" /> for details. The
        /// contents of the remote directory is scanned starting with the
        /// directory supplied</param>
        /// <exception cref="FTPException">if an error occurs getting the listing or putting one
        ///of the files</exception>
        public void MultiplePut(String localDir, FileFilter filter)
        {
            throw new NotSupportedException("This operation is not currently supported.");
        }
        
        /// <summary>
        /// Puts all selected files in the specified local directory with given
        /// extension to the remote host, using the supplied file wildcard
        /// </summary>
        /// <param name="localDir">local directory from which files are retrieved</param>
        /// <param name="remoteDir">remote directory where files are stored. If null we use the current remote directory.</param>
        /// <param name="wildcard">file wildcard. See <see cref="Connect" /> for details. The
        /// contents of the remote directory is scanned starting with the
        /// directory supplied</param>
        /// <param name="recurse">true if sub-dirs to be included</param>
        /// <exception cref="FTPException">if an error occurs getting the listing or putting one
        ///of the files</exception>
        public void MultiplePut(String localDir, String remoteDir, String wildcard, bool recurse)
        {
            throw new NotSupportedException("This operation is not currently supported.");
        }   
       
        /// <summary>
        /// Puts all selected files in the specified local directory with given
        /// extension to the remote host, using the supplied file wildcard
        /// </summary>
        /// <param name="localDir">local directory from which files are retrieved</param>
        /// <param name="remoteDir">remote directory where files are stored. If null we use the current remote directory.</param>
        /// <param name="filter">file filter. See <see cref="EnterpriseDT.Net.Ftp.FileFilter" /> for details. The
        /// contents of the remote directory is scanned starting with the
        /// directory created when this client connected</param>
        /// <param name="recurse">true if subdirs to be included</param>
        /// <exception cref="FTPException">if an error occurs getting the listing or putting one
        ///of the files</exception>
        public void MultiplePut(String localDir, String remoteDir, FileFilter filter, bool recurse)
        {
            throw new NotSupportedException("This operation is not currently supported.");
        }   

        /// <summary>
        /// Gets files from the remote host which match the supplied wildcard
        /// </summary>
        /// <param name="localDir">local directory to store files</param>
        /// <param name="wildcard">file wildcard. See <see cref="Connect" /> for details. The
        /// contents of the remote directory is scanned starting with the
        /// directory created when this client connected</param>
        /// <exception cref="FTPException">if an error occurs getting the listing or getting one
        ///of the files</exception>
        public void MultipleGet(String localDir, String wildcard)
        {
            throw new NotSupportedException("This operation is not currently supported.");
        }

        /// <summary>
        /// Gets files from the remote host, which match the supplied filter
        /// </summary>
        /// <param name="localDir">local directory to store files</param>
        /// <param name="filter">file filter. See <see cref="EnterpriseDT.Net.Ftp.FileFilter" /> for details. The
        /// contents of the remote directory is scanned starting with the
        /// directory created when this client connected</param>
        /// <exception cref="FTPException">if an error occurs getting the listing or getting one
        ///of the files</exception>
        public void MultipleGet(String localDir, FileFilter filter)
        {
            throw new NotSupportedException("This operation is not currently supported.");
        }
        
        /// <summary>
        /// Gets all selected files in the specified local directory with given
        /// extension from the remote host, using the supplied file wildcard
        /// </summary>
        /// <param name="localDir">local directory from which files are retrieved</param>
        /// <param name="remoteDir">remote directory from where files are retrieved. If null we use the current remote directory.</param>
        /// <param name="wildcard">file wildcard. See <see cref="Connect" /> for details. The
        /// contents of the remote directory is scanned starting with the
        /// directory supplied</param>
        /// <param name="recurse">true if subdirs are to be included</param>
        /// <exception cref="FTPException">if an error occurs getting the listing or putting one
        ///of the files</exception>
        public void MultipleGet(String localDir, String remoteDir, String wildcard, bool recurse)
        {
            throw new NotSupportedException("This operation is not currently supported.");
        }

        /// <summary>
        /// Gets all selected files in the specified local directory with given
        /// extension from the remote host, using the supplied file filter
        /// </summary>
        /// <param name="localDir">local directory from which files are retrieved</param>
        /// <param name="remoteDir">remote directory where files are stored. If null we use the current remote directory.</param>
        /// <param name="filter">file filter. See <see cref="EnterpriseDT.Net.Ftp.FileFilter" /> for details. The
        /// contents of the remote directory is scanned starting with the
        /// directory created when this client connected</param>
        /// <param name="recurse">true if subdirs to be included</param>
        /// <exception cref="FTPException">if an error occurs getting the listing or putting one
        ///of the files</exception>
        public void MultipleGet(String localDir, String remoteDir, FileFilter filter, bool recurse)
        {
            throw new NotSupportedException("This operation is not currently supported.");            
        }

#region SOCKS configuration methods

        /// <summary>
        /// Sets the SOCKS v5 context to use when connecting.
        /// FTP data and control connections will then go through
        /// the specified SOCKS server
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use ProxySettings")]
        public SocksContext SocksContext
        {
            get 
            { 
                return socks;
            }
            set
            {
                // Proxies are configured only through ProxySettings.
                throw new NotSupportedException("This property is not supported - use ProxySettings");
            }
        }

        /// <summary>
        /// Sets the proxy settings to use for transferring data.
        /// </summary>
        public ProxySettings ProxySettings
        {
            get 
            { 
                return proxySettings;
            }
            set
            {
                // The new settings reach requests built after this point.
                proxySettings = value;
            }
        }        
#endregion
    }
}
