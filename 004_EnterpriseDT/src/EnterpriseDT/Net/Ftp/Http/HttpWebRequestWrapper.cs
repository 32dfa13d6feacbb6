using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using EnterpriseDT.Net.Proxy;
using FileItems;
using Http.Responses;

namespace EnterpriseDT.Net.Ftp.Http
{
	/// <summary>
	/// A request of the HTTP client, made with the .NET HTTP client.
	/// </summary>
	internal class HttpWebRequestWrapper : IFileItem
	{
		private HttpWebRequest request;
		private string url;
		private HttpMethod httpMethod;
		private NameValueCollection parameters;

		internal HttpWebRequestWrapper(string url, HttpMethod httpMethod, FTPTransferType transferType,
			NameValueCollection parameters, int timeout, string userAgent, string userName, string password,
			CookieCollection cookies, ProxySettings proxySettings)
		{
			this.url = url;
			this.httpMethod = httpMethod;
			this.parameters = parameters;
			request = (HttpWebRequest)WebRequest.Create(url);
			request.Method = httpMethod == HttpMethod.POST ? "POST" : "GET";
			if (timeout > 0)
			{
				request.Timeout = timeout;
				request.ReadWriteTimeout = timeout;
			}
			request.UserAgent = userAgent;
			request.AllowAutoRedirect = true;
			if (userName != null)
			{
				request.Credentials = new NetworkCredential(userName, password);
				request.PreAuthenticate = true;
			}
			if (proxySettings != null && proxySettings.ProxyType == ProxyType.Http)
			{
				WebProxy proxy = new WebProxy(proxySettings.ProxyAddress, proxySettings.ProxyPort);
				if (proxySettings.UserName != null && proxySettings.UserName.Length > 0)
					proxy.Credentials = new NetworkCredential(proxySettings.UserName, proxySettings.Password);
				request.Proxy = proxy;
			}
			else if (proxySettings != null && proxySettings.ProxyType != ProxyType.NoProxy)
				throw new FTPException("HTTP requests go through HTTP proxies only (" + proxySettings.ProxyType + " given)");
			request.CookieContainer = new CookieContainer();
			if (cookies != null)
				request.CookieContainer.Add(request.RequestUri, cookies);
		}

		public string GetName()
		{
			return url;
		}

		public void SetName(string method)
		{
			request.Method = method;
		}

		public void SetPosition(int offset)
		{
			request.AddRange(offset);
		}

		public void SetLength(long length)
		{
			request.ContentLength = length;
		}

		public IHttpResponse Open()
		{
			if (request.Method == "POST" && httpMethod == HttpMethod.POST && parameters != null && parameters.Count > 0)
			{
				byte[] body = Encoding.UTF8.GetBytes(HttpClient.BuildQueryString(parameters));
				request.ContentType = "application/x-www-form-urlencoded";
				request.ContentLength = body.Length;
				using (Stream s = request.GetRequestStream())
					s.Write(body, 0, body.Length);
			}
			try
			{
				return new HttpWebResponseWrapper((HttpWebResponse)request.GetResponse());
			}
			catch (WebException ex)
			{
				// Error statuses (e.g. 404) come back as responses for the caller to check.
				if (ex.Status == WebExceptionStatus.ProtocolError && ex.Response is HttpWebResponse)
					return new HttpWebResponseWrapper((HttpWebResponse)ex.Response);
				throw;
			}
		}

		public Stream OpenStream()
		{
			return request.GetRequestStream();
		}
	}

	/// <summary>Handles a link found in an HTML directory listing.</summary>
	public delegate void ParseHtmlLinkHandler(object sender, ParseHtmlLinkEventArgs e);

	/// <summary>
	/// A link of an HTML directory listing, with the entry made from it (which handlers may
	/// change).
	/// </summary>
	public class ParseHtmlLinkEventArgs : EventArgs
	{
		private FTPFile file;
		private string url;
		private string name;

		internal ParseHtmlLinkEventArgs(FTPFile file, string url, string name)
		{
			this.file = file;
			this.url = url;
			this.name = name;
		}

		/// <summary>The entry made from the link.</summary>
		public FTPFile File { get { return file; } }

		/// <summary>The href of the link.</summary>
		public string Url { get { return url; } }

		/// <summary>The text of the link.</summary>
		public string Name { get { return name; } }
	}
}
