using System;
using System.IO;
using System.Net;

namespace Http.Responses
{
	/// <summary>
	/// A response of the .NET HTTP client.
	/// </summary>
	internal class HttpWebResponseWrapper : IHttpResponse
	{
		private HttpWebResponse response;

		internal HttpWebResponseWrapper(HttpWebResponse response)
		{
			this.response = response;
		}

		public void Close()
		{
			response.Close();
		}

		public Stream OpenStream()
		{
			return response.GetResponseStream();
		}

		public CookieCollection Cookies
		{
			get { return response.Cookies; }
		}

		public DateTime LastModified()
		{
			return response.LastModified;
		}

		public HttpStatusCode StatusCode()
		{
			return response.StatusCode;
		}

		public string ContentType()
		{
			return response.ContentType;
		}

		public long ContentLength()
		{
			return response.ContentLength;
		}
	}
}
