using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using EnterpriseDT.Net.FtpServer.Http;
using Requests;
using ServerContexts;

namespace HttpResponses
{
    /// <summary>
    /// The response to one request. What is written before a content length is set is kept and
    /// sent, with its length, when the response is disposed; once a length is set, the headers go
    /// out with the first write and the body follows straight to the client. A HEAD response and
    /// a 304 get the headers alone.
    /// </summary>
    internal class HttpResponse : IDisposable
    {
        private readonly HttpServerContext context;
        private readonly ConnectionState2 request;
        private readonly Stream stream;
        private readonly object sync = new object();
        private HttpStatusCode statusCode = HttpStatusCode.OK;
        private string statusDescription;
        private string contentType = "text/html";
        private long contentLength = -1;
        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        private readonly ResponseCookies cookies = new ResponseCookies();
        private MemoryStream buffer;
        private bool headersSent;
        private readonly Stream outputStream;

        internal HttpResponse(HttpServerContext context, ConnectionState2 request)
        {
            this.context = context;
            this.request = request;
            this.stream = request.ResponseStream;
            this.outputStream = new ResponseStream(this);
        }

        public HttpStatusCode StatusCode
        {
            get { return statusCode; }
            set { statusCode = value; }
        }

        public HttpStatusCode GetStatusCode()
        {
            return statusCode;
        }

        public void SetStatus(HttpStatusCode value)
        {
            statusCode = value;
        }

        public void SetStatusCode(HttpStatusCode value)
        {
            statusCode = value;
        }

        /// <summary>
        /// The reason phrase of the status line; the standard one when none is set.
        /// </summary>
        public string StatusDescription
        {
            get { return statusDescription ?? HttpWorkerRequest.GetStatusDescription((int)statusCode); }
            set { statusDescription = value; }
        }

        /// <summary>
        /// The Content-Type; null sends none.
        /// </summary>
        public string ResponseContentType
        {
            get { return contentType; }
            set { contentType = value; }
        }

        public void SetContentType(string value)
        {
            contentType = value;
        }

        /// <summary>
        /// The length of the body that follows; -1 while unknown.
        /// </summary>
        public void SetContentLength(long value)
        {
            contentLength = value;
        }

        /// <summary>
        /// Sets a header, replacing one of the same name.
        /// </summary>
        public void AddHeader(string name, string value)
        {
            if (string.Equals(name, "Content-Type", StringComparison.OrdinalIgnoreCase))
            {
                contentType = value;
                return;
            }
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void AddHeaders(IDictionary<string, string> values)
        {
            if (values == null)
                return;
            foreach (KeyValuePair<string, string> header in values)
                AddHeader(header.Key, header.Value);
        }

        public void SetHeaders(IDictionary<string, string> values)
        {
            AddHeaders(values);
        }

        public ResponseCookies GetCookies()
        {
            return cookies;
        }

        public HttpServerContext GetConnection()
        {
            return context;
        }

        public bool HeadersSent
        {
            get { return headersSent; }
        }

        /// <summary>
        /// Sends the client to another URL (302 Found).
        /// </summary>
        public void Redirect(string url)
        {
            statusCode = HttpStatusCode.Found;
            AddHeader("Location", url);
        }

        public void SendRedirect(string url)
        {
            Redirect(url);
        }

        /// <summary>
        /// Makes the body a download with the given file name.
        /// </summary>
        public void SetAttachment(string fileName, string mimeType)
        {
            AddHeader("Content-Disposition", "attachment; filename=\"" + fileName.Replace("\"", "") + "\"");
            if (mimeType != null)
                contentType = mimeType;
        }

        public Stream OutputStream
        {
            get { return outputStream; }
        }

        public Stream GetOutputStream()
        {
            return outputStream;
        }

        private bool HasBody()
        {
            return request.HttpMethod != "HEAD" && statusCode != HttpStatusCode.NotModified;
        }

        public void Write(byte[] data, int offset, int count)
        {
            lock (sync)
            {
                if (!headersSent && contentLength < 0)
                {
                    if (buffer == null)
                        buffer = new MemoryStream();
                    buffer.Write(data, offset, count);
                    return;
                }
                if (!headersSent)
                    SendHeaders();
                if (HasBody())
                    stream.Write(data, offset, count);
            }
        }

        private void SendHeaders()
        {
            StringBuilder text = new StringBuilder();
            text.AppendFormat("HTTP/1.1 {0} {1}\r\n", (int)statusCode, StatusDescription);
            text.AppendFormat("Date: {0}\r\n", DateTime.UtcNow.ToString("r"));
            if (contentType != null)
                text.AppendFormat("Content-Type: {0}\r\n", contentType);
            text.AppendFormat("Content-Length: {0}\r\n", contentLength);
            text.AppendFormat("Connection: {0}\r\n", request.KeepAlive ? "keep-alive" : "close");
            foreach (KeyValuePair<string, string> header in headers)
                text.AppendFormat("{0}: {1}\r\n", header.Key, header.Value);
            foreach (ResponseCookie cookie in cookies)
                text.AppendFormat("Set-Cookie: {0}\r\n", cookie);
            text.Append("\r\n");
            byte[] bytes = Encoding.UTF8.GetBytes(text.ToString());
            stream.Write(bytes, 0, bytes.Length);
            headersSent = true;
        }

        /// <summary>
        /// Sends what is still to be sent.
        /// </summary>
        public void Dispose()
        {
            lock (sync)
            {
                if (headersSent || context.IsClosed())
                    return;
                if (buffer != null || contentLength < 0)
                    contentLength = buffer != null ? buffer.Length : 0;
                SendHeaders();
                if (buffer != null && HasBody())
                    buffer.WriteTo(stream);
                stream.Flush();
            }
        }

        /// <summary>
        /// The body as a stream; writes go through Write.
        /// </summary>
        private class ResponseStream : Stream
        {
            private readonly HttpResponse response;

            internal ResponseStream(HttpResponse response)
            {
                this.response = response;
            }

            public override bool CanRead { get { return false; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return true; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }

            public override void Write(byte[] buffer, int offset, int count)
            {
                response.Write(buffer, offset, count);
            }
        }
    }
}
