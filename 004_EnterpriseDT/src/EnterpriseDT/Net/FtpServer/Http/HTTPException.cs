using System;
using System.Net;

namespace EnterpriseDT.Net.FtpServer.Http
{
	/// <summary>
	/// An error that is answered with its HTTP status.
	/// </summary>
	public class HttpException : Exception
	{
		private readonly HttpStatusCode httpStatusCode;

		public HttpException(HttpStatusCode httpStatusCode, string message)
			: base(message)
		{
			this.httpStatusCode = httpStatusCode;
		}

		public HttpException(HttpStatusCode httpStatusCode, string message, Exception inner)
			: base(message, inner)
		{
			this.httpStatusCode = httpStatusCode;
		}

		public HttpStatusCode HttpStatusCode
		{
			get { return httpStatusCode; }
		}
	}

	/// <summary>
	/// A web app could not handle the request it was given.
	/// </summary>
	public class WebAppException : Exception
	{
		public WebAppException(string message)
			: base(message)
		{
		}
	}

	#region 4XX - Client Errors Exceptions

	/// <summary>
	/// An HttpException that maps to a 400 "Bad Request" message.
	/// </summary>
	public class BadRequestException : HttpException
	{
		/// <summary>
		/// Maps to HTTP Status 400
		/// </summary>
		/// <param name="errMsg">Message returned to the client</param>
		public BadRequestException(string errMsg)
			: base(HttpStatusCode.BadRequest, errMsg)
		{
		}

		/// <summary>
		/// Maps to HTTP Status 400
		/// </summary>
		/// <param name="errMsg">Description of the error being reported</param>
		/// <param name="inner">The inner exception</param>
		public BadRequestException(string errMsg, Exception inner)
			: base(HttpStatusCode.BadRequest, errMsg, inner)
		{
		}
	}

	/// <summary>
	/// An HttpException that maps to a 403 "Forbidden" message.
	/// </summary>
	public class ForbiddenException : HttpException
	{
		/// <summary>
		/// Maps to HTTP Status 403
		/// </summary>
		/// <param name="errorMsg">Error message describing the exception</param>
		/// <param name="innerException">Inner exception containing more detailed info on the exception</param>
		public ForbiddenException(string errorMsg, Exception innerException)
			: base(HttpStatusCode.Forbidden, errorMsg, innerException)
		{
		}
	}

	#endregion

	#region 5XX - Internal Server Exceptions

	/// <summary>
	/// An HttpException that maps to a 500 "Internal Server Error" message.
	/// </summary>
	public class InternalServerException : HttpException
	{
		/// <summary>
		/// An HttpException that maps to a 500 "Internal Server Error" message.
		/// </summary>
		public InternalServerException()
			: base(HttpStatusCode.InternalServerError,
			"The server encountered an unexpected condition which prevented it from fulfilling the request.")
		{
		}

		/// <summary>
		/// Maps to HTTP Status 500
		/// </summary>
		/// <param name="message">The message that will be returned to the client</param>
		public InternalServerException(string message)
			: base(HttpStatusCode.InternalServerError, message)
		{
		}

		/// <summary>
		/// Maps to HTTP Status 500
		/// </summary>
		/// <param name="message">Message explaining what occurred</param>
		/// <param name="inner">Original exception that caused this error</param>
		public InternalServerException(string message, Exception inner)
			: base(HttpStatusCode.InternalServerError, message, inner)
		{
		}
	}

	#endregion

	/// <summary>
	/// An HttpException that maps to a 404 "Not Found" HTTP error.
	/// </summary>
	public class NotFoundException : HttpException
	{
		/// <summary>
		/// Constructs an instance of this exception mapping to HTTP status 404
		/// </summary>
		/// <param name="message">The exception message</param>
		/// <param name="inner">The inner exception</param>
		public NotFoundException(string message, Exception inner)
			: base(HttpStatusCode.NotFound, message, inner)
		{
		}

		/// <summary>
		/// Constructs an instance of this exception mapping to HTTP status 404
		/// </summary>
		/// <param name="message">The exception message</param>
		public NotFoundException(string message)
			: base(HttpStatusCode.NotFound, message)
		{
		}
	}

	/// <summary>
	/// An HttpException that maps to a 401 "Unauthorized" HTTP message
	/// </summary>
	public class UnauthorizedException : HttpException
	{
		/// <summary>
		/// Maps to HTTP status 401
		/// </summary>
		public UnauthorizedException()
			:
				base(HttpStatusCode.Unauthorized, "The request requires user authentication.")
		{
		}

		/// <summary>
		/// Maps to HTTP status 401
		/// </summary>
		/// <param name="message">Description of error</param>
		/// <param name="inner">Original exception that caused this error</param>
		public UnauthorizedException(string message, Exception inner)
			: base(HttpStatusCode.Unauthorized, message, inner)
		{
		}

		/// <summary>
		/// Maps to HTTP status 401
		/// </summary>
		/// <param name="message">Description of error</param>
		public UnauthorizedException(string message)
			: base(HttpStatusCode.Unauthorized, message)
		{
		}
	}

	/// <summary>
	/// An HttpException that maps to an 410 "Gone" response.
	/// </summary>
	public class GoneException : HttpException
	{
		/// <summary>
		/// Default constructor which uses a default message.
		/// </summary>
		public GoneException()
			: base(HttpStatusCode.Gone, "The requested resource is no longer available.")
		{
		}

		/// <summary>
		/// Constructor which allows for the inclusion of an inner exception that prompted this handler.
		/// </summary>
		/// <param name="message">Gone message</param>
		/// <param name="inner">Inner exception that caused this exception to be thrown</param>
		public GoneException(string message, Exception inner)
			: base(HttpStatusCode.Gone, message, inner)
		{
		}

		/// <summary>
		/// Allows for the specification of a message to be included with the exception.
		/// </summary>
		/// <param name="message">Gone message</param>
		public GoneException(string message)
			: base(HttpStatusCode.Gone, message)
		{
		}
	}

}
