using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Http;
using EnterpriseDT.Util.Debug;
using Http.Connections;
using Requests;
using Sockets;
using StateEvents;

namespace ServerContexts
{
    /// <summary>
    /// Reads the requests of one HTTP connection, one after the other, and raises
    /// RequestReceived for each once its body has arrived; the handler answers it before the next
    /// is read. The connection ends when the client closes it, asks for it to be closed, or
    /// sends what is not HTTP.
    /// </summary>
    internal class HttpServerContext
    {
        private static Logger log = Logger.GetLogger("HttpServerContext");

        /// <summary>
        /// Bodies larger than this are kept in a temporary file rather than in memory.
        /// </summary>
        private const int MaxMemoryBody = 1024 * 1024;

        private const int MaxHeaderLine = 65536;

        private readonly HttpConnection connection;
        private readonly IPEndPoint remoteEndPoint;
        private readonly ClientCertificate clientCertificate;
        private readonly int bufferSize;
        private readonly SecureSocket socket;
        private readonly Site site;
        private ILogTag tag;
        private Stream stream;
        private IPEndPoint localEndPoint;
        private byte[] buffer;
        private int bufferOffset;
        private int bufferCount;
        private int closed;

        public event EventHandler<StateChangedEventArgs> RequestReceived;
        public event EventHandler<DisconnectedEventArgs> Disconnected;

        internal HttpServerContext(HttpConnection connection, bool secure, IPEndPoint remoteEndPoint, Stream stream,
            ClientCertificate clientCertificate, int bufferSize, SecureSocket socket, Site site, ILogTag tag)
        {
            this.connection = connection;
            this.Secure = secure;
            this.remoteEndPoint = remoteEndPoint;
            this.stream = stream;
            this.clientCertificate = clientCertificate;
            this.bufferSize = bufferSize;
            this.socket = socket;
            this.site = site;
            this.tag = tag;
        }

        public bool KeepAlive { get; set; }

        public bool Secure { get; set; }

        public string RemotePort { get; set; }

        public string RemoteIP { get; set; }

        public ClientCertificate ClientCertificate
        {
            get { return clientCertificate; }
        }

        /// <summary>
        /// Sets the stream the requests are read from and the answers written to, and the
        /// address they came to.
        /// </summary>
        public void Init(Stream stream, IPEndPoint localEndPoint)
        {
            this.stream = stream;
            this.localEndPoint = localEndPoint;
            this.buffer = new byte[bufferSize];
        }

        public void SetTag(ILogTag tag)
        {
            this.tag = tag;
        }

        public bool IsClosed()
        {
            return closed != 0;
        }

        /// <summary>
        /// Starts reading requests, on a thread of the connection's own; each is answered by a
        /// response made from it.
        /// </summary>
        public void CreateResponse()
        {
            Thread thread = new Thread(ReadRequests);
            thread.IsBackground = true;
            thread.Name = "HTTP " + remoteEndPoint;
            thread.Start();
        }

        private void ReadRequests()
        {
            Logger.SetTag(tag);
            try
            {
                while (!IsClosed())
                {
                    ConnectionState2 request;
                    try
                    {
                        request = ReadRequest();
                    }
                    catch (BadRequestException e)
                    {
                        log.Warn("Bad request from {0}: {1}", remoteEndPoint, e.Message);
                        SendError(stream, HttpStatusCode.BadRequest, e.Message);
                        break;
                    }
                    if (request == null)
                        break;
                    try
                    {
                        EventHandler<StateChangedEventArgs> handler = RequestReceived;
                        if (handler != null)
                            handler(this, new StateChangedEventArgs(request, true));
                    }
                    finally
                    {
                        request.GetInputStream().Close();
                    }
                    if (!request.KeepAlive || !request.ClientKeepsAlive() || !KeepAlive)
                        break;
                }
            }
            catch (Exception e)
            {
                if (!IsClosed())
                    log.Debug("Connection ended: {0}", e.Message);
            }
            finally
            {
                InternalDisconnect(SocketError.Success);
                Logger.ClearTag();
            }
        }

        /// <summary>
        /// Reads the request line, the headers and the body of the next request; null when the
        /// client has closed the connection.
        /// </summary>
        private ConnectionState2 ReadRequest()
        {
            string line;
            do
            {
                line = ReadLine();
                if (line == null)
                    return null;
            }
            while (line.Length == 0);

            string[] parts = line.Split(' ');
            if (parts.Length != 3 || !parts[2].StartsWith("HTTP/"))
                throw new BadRequestException("Invalid request line");
            string method = parts[0];
            string uriPath = parts[1];
            string version = parts[2];

            NameValueCollection headers = new NameValueCollection(StringComparer.OrdinalIgnoreCase);
            string lastName = null;
            while ((line = ReadLine()) != null && line.Length > 0)
            {
                if ((line[0] == ' ' || line[0] == '\t') && lastName != null)
                {
                    string[] values = headers.GetValues(lastName);
                    values[values.Length - 1] += " " + line.Trim();
                    headers.Remove(lastName);
                    foreach (string value in values)
                        headers.Add(lastName, value);
                    continue;
                }
                int colon = line.IndexOf(':');
                if (colon <= 0)
                    throw new BadRequestException("Invalid header: " + line);
                lastName = line.Substring(0, colon).Trim();
                headers.Add(lastName, line.Substring(colon + 1).Trim());
            }
            if (line == null)
                return null;

            Uri url = MakeUrl(uriPath, headers["host"]);

            string expect = headers["expect"];
            if (expect != null && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            {
                byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(cont, 0, cont.Length);
            }

            Stream body = ReadBody(headers);
            return new ConnectionState2(method, url, version, headers, body, remoteEndPoint, stream);
        }

        private Uri MakeUrl(string uriPath, string host)
        {
            string scheme = Secure ? "https" : "http";
            if (uriPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) ||
                uriPath.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                Uri absolute;
                if (!Uri.TryCreate(uriPath, UriKind.Absolute, out absolute))
                    throw new BadRequestException("Invalid URI");
                return absolute;
            }
            if (!uriPath.StartsWith("/"))
                throw new BadRequestException("Invalid URI");
            if (string.IsNullOrEmpty(host))
                host = localEndPoint != null ? localEndPoint.ToString() : "localhost";
            Uri url;
            if (!Uri.TryCreate(scheme + "://" + host + uriPath, UriKind.Absolute, out url))
                throw new BadRequestException("Invalid URI");
            return url;
        }

        private Stream ReadBody(NameValueCollection headers)
        {
            string transferEncoding = headers["transfer-encoding"];
            if (transferEncoding != null && transferEncoding.ToLowerInvariant().Contains("chunked"))
            {
                Stream chunked = NewBodyStream(-1);
                while (true)
                {
                    string sizeLine = ReadLine();
                    if (sizeLine == null)
                        throw new IOException("Connection closed in chunked body");
                    int semicolon = sizeLine.IndexOf(';');
                    if (semicolon >= 0)
                        sizeLine = sizeLine.Substring(0, semicolon);
                    long size;
                    if (!long.TryParse(sizeLine.Trim(), System.Globalization.NumberStyles.HexNumber, null, out size) || size < 0)
                        throw new BadRequestException("Invalid chunk size");
                    if (size == 0)
                        break;
                    CopyBytes(chunked, size);
                    ReadLine();
                }
                string trailer;
                while ((trailer = ReadLine()) != null && trailer.Length > 0)
                {
                }
                chunked.Seek(0, SeekOrigin.Begin);
                return chunked;
            }

            long length = 0;
            string contentLength = headers["content-length"];
            if (contentLength != null && (!long.TryParse(contentLength, out length) || length < 0))
                throw new BadRequestException("Invalid Content-Length");
            Stream body = NewBodyStream(length);
            CopyBytes(body, length);
            body.Seek(0, SeekOrigin.Begin);
            return body;
        }

        private static Stream NewBodyStream(long length)
        {
            if (length >= 0 && length <= MaxMemoryBody)
                return new MemoryStream((int)length);
            return new FileStream(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.None,
                65536, FileOptions.DeleteOnClose);
        }

        /// <summary>
        /// Copies count bytes of the connection to the body.
        /// </summary>
        private void CopyBytes(Stream target, long count)
        {
            while (count > 0)
            {
                if (bufferCount == 0 && !Fill())
                    throw new IOException("Connection closed before the body was complete");
                int n = (int)Math.Min(count, bufferCount);
                target.Write(buffer, bufferOffset, n);
                bufferOffset += n;
                bufferCount -= n;
                count -= n;
            }
        }

        private bool Fill()
        {
            bufferOffset = 0;
            bufferCount = stream.Read(buffer, 0, buffer.Length);
            return bufferCount > 0;
        }

        /// <summary>
        /// Reads a line ended by LF (a CR before it is dropped); null when the connection closed
        /// first.
        /// </summary>
        private string ReadLine()
        {
            MemoryStream line = new MemoryStream();
            while (true)
            {
                if (bufferCount == 0 && !Fill())
                    return null;
                int end = Array.IndexOf(buffer, (byte)'\n', bufferOffset, bufferCount);
                int n = end < 0 ? bufferCount : end - bufferOffset;
                line.Write(buffer, bufferOffset, n);
                if (line.Length > MaxHeaderLine)
                    throw new BadRequestException("Line too long");
                if (end < 0)
                {
                    bufferCount = 0;
                    continue;
                }
                bufferOffset = end + 1;
                bufferCount -= n + 1;
                string text = Encoding.UTF8.GetString(line.ToArray());
                return text.EndsWith("\r") ? text.Substring(0, text.Length - 1) : text;
            }
        }

        /// <summary>
        /// Closes the connection once; Disconnected tells why.
        /// </summary>
        public void InternalDisconnect(SocketError error)
        {
            if (Interlocked.Exchange(ref closed, 1) != 0)
                return;
            try
            {
                stream.Close();
            }
            catch (Exception e)
            {
                log.Debug("Closing stream: {0}", e.Message);
            }
            EventHandler<DisconnectedEventArgs> handler = Disconnected;
            if (handler != null)
                handler(this, new DisconnectedEventArgs(error));
        }

        /// <summary>
        /// Answers with an error status and a short page.
        /// </summary>
        public void SendErrorResponse(Stream output, HttpStatusCode statusCode, string title, string message, string contentType)
        {
            string body = contentType == "text/html"
                ? "<html><head><title>" + HttpUtility.HtmlEncode(title) + "</title></head><body><h1>" + HttpUtility.HtmlEncode(title) +
                  "</h1><p>" + HttpUtility.HtmlEncode(message) + "</p></body></html>"
                : message;
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            string head = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: close\r\n\r\n",
                (int)statusCode, HttpWorkerRequest.GetStatusDescription((int)statusCode), contentType, bytes.Length);
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            output.Write(headBytes, 0, headBytes.Length);
            output.Write(bytes, 0, bytes.Length);
            output.Flush();
        }

        public void SendError(Stream output, HttpStatusCode statusCode, string message)
        {
            SendErrorResponse(output, statusCode, statusCode.ToString(), message, "text/html");
        }
    }
}
