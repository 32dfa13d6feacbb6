using System;

namespace EnterpriseDT.Net.FtpServer.Http.Parser
{
	/// <summary>
	/// Arguments of request line fetched event.
	/// </summary>
	public class RequestLineEventArgs : EventArgs
	{
		private string uriPath;
		private string httpVersion;
		private string httpMethod;

		/// <summary>
		/// Creates a new <see cref="RequestLineEventArgs"/>.
		/// </summary>
		public RequestLineEventArgs(string httpMethod, string uriPath, string httpVersion)
		{
			// Values are stored as given, with no parsing or null checks, so the parameterless
			// constructor leaves all three null until the setters run.
			HttpMethod = httpMethod;
			UriPath = uriPath;
			HttpVersion = httpVersion;
		}

		/// <summary>
		/// Create a new <see cref="RequestLineEventArgs"/>.
		/// </summary>
		public RequestLineEventArgs()
		{
		}

		/// <summary>
		/// Gets or sets Http method.
		/// </summary>
		public string HttpMethod
		{
			get { return httpMethod; }
			set { httpMethod = value; }
		}

		/// <summary>
		/// Gets or sets Http version.
		/// </summary>
		public string HttpVersion
		{
			get { return httpVersion; }
			set { httpVersion = value; }
		}

		/// <summary>
		/// Gets or sets uri path.
		/// </summary>
		public string UriPath
		{
			get { return uriPath; }
			set { uriPath = value; }
		}
	}
}
