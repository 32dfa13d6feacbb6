using System;
using System.Collections.Specialized;

namespace EnterpriseDT.Net.Ftp.Http
{
	/// <summary>HTTP request method of a download.</summary>
	public enum HttpMethod
	{
		/// <summary>GET, with the parameters in the URL.</summary>
		GET,
		/// <summary>POST, with the parameters in the body.</summary>
		POST
	}

	/// <summary>
	/// The HTTP method and parameters of a download (used when the protocol is HTTP).
	/// </summary>
	public class TransferParameters
	{
		private HttpMethod httpMethod = HttpMethod.GET;
		private NameValueCollection httpParameters = new NameValueCollection();

		/// <summary>The request method (GET unless set).</summary>
		public HttpMethod HttpMethod
		{
			get { return httpMethod; }
			set { httpMethod = value; }
		}

		/// <summary>The request parameters.</summary>
		public NameValueCollection HttpParameters
		{
			get { return httpParameters; }
		}
	}
}
