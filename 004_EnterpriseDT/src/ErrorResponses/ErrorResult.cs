using EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO;

namespace ErrorResponses
{
	/// <summary>
	/// Represents an error response.
	/// </summary>
	class ErrorResult
	{
		private string errorMessage;

		/// <summary>
		/// The message is fixed at construction; the property is read-only.
		/// </summary>
		public ErrorResult(string error)
		{
			errorMessage = error;
		}

		/// <summary>
		/// Error message.
		/// </summary>
		[JsonField("error")]
		public string ErrorMessage
		{
			// Serialized as "error" in the file manager reply.
			get { return errorMessage; }
		}
	}
}
