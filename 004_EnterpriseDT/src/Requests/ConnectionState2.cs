using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using EnterpriseDT.Net.FtpServer.Http;
using RequestPipelines;
using HttpResponses;
using ServerContexts;
using ServerCore;

namespace Requests
{
    /// <summary>
    /// One HTTP request as the server context read it: the request line, the headers (looked up
    /// without regard to case), the query string, the cookies, the body and, once decoded, the
    /// form.
    /// </summary>
    internal class ConnectionState2
    {
        private string method;
        private Uri url;
        private readonly string httpVersion;
        private readonly NameValueCollection headers;
        private HttpInput queryString;
        private HttpForm form;
        private RequestCookies cookies;
        private readonly Stream body;
        private readonly IPEndPoint remoteEndPoint;
        private readonly Stream responseStream;
        private bool keepAlive;

        internal ConnectionState2(string method, Uri url, string httpVersion, NameValueCollection headers,
            Stream body, IPEndPoint remoteEndPoint, Stream responseStream)
        {
            this.method = method;
            this.httpVersion = httpVersion;
            this.headers = headers;
            this.body = body;
            this.remoteEndPoint = remoteEndPoint;
            this.responseStream = responseStream;
            SetUrl(url);
            this.cookies = new RequestCookies(headers["cookie"]);
            this.keepAlive = ClientKeepsAlive();
        }

        private void SetUrl(Uri value)
        {
            url = value;
            queryString = HttpHelper.ParseQueryString(url.Query);
        }

        public string HttpMethod
        {
            get { return method; }
        }

        public string GetMethod()
        {
            return method;
        }

        public string HttpVersion
        {
            get { return httpVersion; }
        }

        public Uri Url
        {
            get { return url; }
        }

        public Uri GetUri()
        {
            return url;
        }

        public Uri GetUrl()
        {
            return url;
        }

        /// <summary>
        /// The scheme, host and port the request came to, e.g. "http://localhost:8080/".
        /// </summary>
        public Uri GetRootUri()
        {
            return new Uri(url.GetLeftPart(UriPartial.Authority) + "/");
        }

        /// <summary>
        /// The folder part of the request's path, with its trailing slash: "/a/b.txt" gives "/a/".
        /// </summary>
        public string BasePath
        {
            get
            {
                string path = url.AbsolutePath;
                return path.Substring(0, path.LastIndexOf('/') + 1);
            }
        }

        /// <summary>
        /// Points the request at another path of the same site; the query stays.
        /// </summary>
        public void SetPath(string path)
        {
            UriBuilder builder = new UriBuilder(url);
            builder.Path = path;
            SetUrl(builder.Uri);
        }

        public NameValueCollection Headers
        {
            get { return headers; }
        }

        public NameValueCollection GetHeaders()
        {
            return headers;
        }

        public HttpInput QueryString
        {
            get { return queryString; }
        }

        public HttpForm GetForm()
        {
            return form;
        }

        public void SetForm(HttpForm value)
        {
            form = value;
        }

        public RequestCookies Cookies
        {
            get { return cookies; }
            set { cookies = value; }
        }

        public RequestCookies GetCookies()
        {
            return cookies;
        }

        /// <summary>
        /// The body; empty when the request has none.
        /// </summary>
        public Stream GetInputStream()
        {
            return body;
        }

        public IPEndPoint RemoteEndPoint
        {
            get { return remoteEndPoint; }
        }

        /// <summary>
        /// The stream of the connection the response goes back on.
        /// </summary>
        public Stream ResponseStream
        {
            get { return responseStream; }
        }

        public bool KeepAlive
        {
            get { return keepAlive; }
            set { keepAlive = value; }
        }

        /// <summary>
        /// Whether the client keeps the connection open after this request: HTTP/1.1 unless it
        /// sent "Connection: close", HTTP/1.0 only with "Connection: keep-alive".
        /// </summary>
        internal bool ClientKeepsAlive()
        {
            string connection = headers["connection"];
            if (httpVersion == "HTTP/1.0")
                return connection != null && connection.ToLowerInvariant().Contains("keep-alive");
            return connection == null || !connection.ToLowerInvariant().Contains("close");
        }

        public HttpResponse CreateResponse(HttpServerContext context)
        {
            return new HttpResponse(context, this);
        }

        /// <summary>
        /// Decodes the body of a POST into the form, with the first of the pipeline's decoders
        /// that takes its content type; a body none takes leaves an empty form.
        /// </summary>
        public void ProcessPost(WebAppContext context, RequestPipeline pipeline)
        {
            if (method != "POST" || form != null)
                return;
            string contentType = headers["content-type"];
            HttpForm decoded = null;
            if (!string.IsNullOrEmpty(contentType) && body.Length > 0)
            {
                body.Seek(0, SeekOrigin.Begin);
                decoded = pipeline.Decode(this, context, body, contentType, GetEncoding(contentType));
            }
            if (form == null)
                form = decoded ?? new HttpForm();
        }

        /// <summary>
        /// The charset of a content type, UTF-8 when it names none or an unknown one.
        /// </summary>
        internal static Encoding GetEncoding(string contentType)
        {
            foreach (string parameter in contentType.Split(';'))
            {
                string p = parameter.Trim();
                if (p.StartsWith("charset=", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        return Encoding.GetEncoding(p.Substring(8).Trim('"'));
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
            return Encoding.UTF8;
        }
    }
}
