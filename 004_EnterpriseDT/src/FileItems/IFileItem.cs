using System.IO;
using Http.Responses;

namespace FileItems
{
	/// <summary>
	/// A request for a remote file, made ready and then opened once.
	/// </summary>
	internal interface IFileItem
	{
		/// <summary>The address of the file.</summary>
		string GetName();

		/// <summary>Sets the request method (GET, PUT, HEAD, DELETE ...).</summary>
		void SetName(string method);

		/// <summary>Asks for the file from the given offset on.</summary>
		void SetPosition(int offset);

		/// <summary>Declares the length of the content to be sent.</summary>
		void SetLength(long length);

		/// <summary>Sends the request and returns the response (error responses too).</summary>
		IHttpResponse Open();

		/// <summary>The stream the content of the request is written to.</summary>
		Stream OpenStream();
	}
}
