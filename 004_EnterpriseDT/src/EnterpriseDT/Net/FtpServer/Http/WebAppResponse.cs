using System;
using System.Text;
using System.IO;
using SessionContracts;

namespace EnterpriseDT.Net.FtpServer.Http
{
    /// <summary>
    /// Http response object passed by web apps back to the framework
    /// </summary>
    public class WebAppResponse
    {
        /// <summary>
        /// Hold response content here
        /// </summary>
        private MemoryStream outputStream;

        /// <summary>
        /// Last write time
        /// </summary>
        private DateTime _lastWriteTime = DateTime.MinValue;

        /// <summary>
        /// Length of the content
        /// </summary>
        private long _contentLength = -1;

        /// <summary>
        /// The content type
        /// </summary>
        private string _contentType = null;

        /// <summary>
        /// A delegate called when the stream is closed
        /// </summary>
        /// <param name="session">the session</param>
        /// <param name="stream">the output stream</param>
        /// <param name="ex">any exception that occurred during handling</param>
        public delegate void StreamCloseDelegate(FtpServer.Core.ISession session, Stream stream, Exception ex);

        /// <summary>
        /// A delegate called when the stream is closed
        /// </summary>
        private StreamCloseDelegate _streamCloseCallback = null;

        /// <summary>
        /// Hold user object here
        /// </summary>
        private object  _tag = null;

        /// <summary>
        /// Handler of the response
        /// </summary>
        private ISessionContext _responseHandler = null;

        /// <summary>
        /// Get/set a delegate called when the stream is closed
        /// </summary>
        public StreamCloseDelegate StreamCloseCallback
        {
            get { return _streamCloseCallback; }
            set { _streamCloseCallback = value; }
        }

        /// <summary>
        /// Get or set content type of response
        /// </summary>
        public string ContentType
        {
            get { return _contentType; }
            set { _contentType = value; }
        }

        /// <summary>
        /// Get the handler of the response
        /// </summary>
        internal ISessionContext GetResponseHandler()
        {
            return _responseHandler;
        }

        /// <summary>
        /// Set the handler of the response
        /// </summary>
        internal void SetResponseHandler(ISessionContext value)
        {
            _responseHandler = value;
        }

        /// <summary>
        /// Name of file handled back to server
        /// </summary>
        private string _FileHandled = null;

        /// <summary>
        /// Get or set name of the file to be downloaded.
        /// </summary>
        public string DownloadFile
        {
            // A non-null DownloadFile alone makes HasContent true.
            get { return _FileHandled; }
            set { _FileHandled = value; }
        }

        private string _HandledFileName = null;

        /// <summary>
        /// Get or set the filename that will show up as an offered download name 
        /// in a browser response.  If this is specified, this name is used, otherwise 
        /// the underlying DownloadFile name is used.
        /// Note: This only applies when DownloadFile is specified.
        /// </summary>
        public string DownloadName
        {
            // Null means the DownloadFile name is offered to the browser.
            get { return _HandledFileName; }
            set { _HandledFileName = value; }
        }

        private bool _bRedirect = false;

        /// <summary>
        /// Get or set whether the download is redirected
        /// </summary>
        public bool DownloadRedirect
        {
            get { return _bRedirect; }
            set { _bRedirect = value; }
        }

        /// <summary>
        /// If set forces the browser to download and save the file rather than
        /// trying to display it in the browser based on its mime type.
        /// </summary>
        public bool ForceDownload
        {
            get;
            set;
        }

        /// <summary>
        /// The upload folder/file name of the uploaded file
        /// </summary>
        public string UploadFile
        {
            get;
            set;
        }

        /// <summary>
        /// Return the last write time for the file
        /// </summary>
        /// <returns></returns>
        internal DateTime GetLastWriteTime()
        {
            // Stays DateTime.MinValue until SetLastWriteTime is called.
            return _lastWriteTime;
        }

        /// <summary>
        /// Set the last write time for this resource
        /// </summary>
        public void SetLastWriteTime(DateTime lastWriteTime)
        {
            _lastWriteTime = lastWriteTime;
        }

        /// <summary>
        /// Get the length for this resource
        /// </summary>
        /// <returns></returns>
        internal long GetLength()
        {
            // Stays -1 until SetLength is called or text is appended.
            return _contentLength;
        }

        /// <summary>
        /// Set the length for this resource
        /// </summary>
        public void SetLength(long length)
        {
            // Any later append overwrites this with the buffer length.
            _contentLength = length;
        }

        /// <summary>
        /// Whether there is content to send back
        /// </summary>
        internal bool HasContent()
        {
            // Only body text, a download file or a redirect count as content. ForceDownload,
            // UploadFile or a length set on its own do not.
            return outputStream != null || DownloadFile != null || RedirectUrl != null;
        }

        /// <summary>
        /// Get the stream so we can send back the content
        /// </summary>
        /// <returns></returns>
        internal Stream GetBodyStream()
        {
            // Writing leaves the position at the end of the buffer. Without this rewind, the
            // reader would get no bytes. Returns null when no text was ever set.
            if (outputStream != null)
                outputStream.Seek(0, SeekOrigin.Begin);

            return outputStream;
        }

        /// <summary>
        /// Get the existing content of the response as text
        /// </summary>
        /// <returns></returns>
        public string GetResponseText()
        {
            if (outputStream == null)
                return "";
            // ToArray copies the whole buffer whatever the current position, so this works before
            // or after GetBodyStream.
            return Encoding.UTF8.GetString(outputStream.ToArray());
        }

        /// <summary>
        /// Set the content of the HTTP output, overriding any
        /// that currently exists in this writer.  This is useful
        /// when our web app want to handle errors/timeouts/etc.
        /// </summary>
        /// <param name="text"></param>
        public void SetResponseText(string text)
        {
            // The old buffer is dropped before appending. Even null text then leaves an empty
            // buffer, so HasContent is true with a length of 0.
            outputStream = null;
            AppendResponseText(text);
        }

        /// <summary>
        /// Append content to the content of the HTTP output
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public void AppendResponseText(string text)
        {
            // Null text appends zero bytes but still creates the buffer.
            AppendResponse(text != null ? UTF8Encoding.UTF8.GetBytes(text): new byte[0]);
        }

        /// <summary>
        /// Append bytes to the HTTP output
        /// </summary>
        /// <param name="bytes"></param>
        private void AppendResponse(byte[] bytes)
        {
            if (outputStream == null)
                outputStream = new MemoryStream();

            outputStream.Write(bytes, 0, bytes.Length);
            // The length counts UTF-8 bytes, not characters. For example, "héllo" gives 6 because
            // é takes two bytes.
            _contentLength = outputStream.Length;
        }

        /// <summary>
        /// Url to redirect to
        /// </summary>
        private string _redirectUrl = null;

        /// <summary>
        /// Get or set a fully qualified url to redirect to.
        /// </summary>
        public string RedirectUrl
        {
            get { return _redirectUrl; }
            set { _redirectUrl = value; }
        }

        /// <summary>
        /// A user-defined object
        /// </summary>
        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
    }
}
