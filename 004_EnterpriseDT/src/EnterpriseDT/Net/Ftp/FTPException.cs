using System;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Base of the errors reported by the file-transfer clients, with the reply code of the server
	/// (-1 when there was none).
	/// </summary>
	[Serializable]
	public class FileTransferException : Exception
	{
		private int replyCode = -1;

		/// <summary>An error with a message.</summary>
		public FileTransferException(string message) : base(message)
		{
		}

		/// <summary>An error with a message and the server's reply code.</summary>
		public FileTransferException(string message, int replyCode) : base(message)
		{
			this.replyCode = replyCode;
		}

		/// <summary>An error caused by another.</summary>
		public FileTransferException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>The server's reply code, or -1.</summary>
		public int ReplyCode
		{
			get { return replyCode; }
		}
	}

	/// <summary>
	/// An FTP error, usually a negative reply of the server.
	/// </summary>
	[Serializable]
	public class FTPException : FileTransferException
	{
		/// <summary>An error with a message.</summary>
		public FTPException(string message) : base(message)
		{
		}

		/// <summary>An error with a message and the server's reply code.</summary>
		public FTPException(string message, int replyCode) : base(message, replyCode)
		{
		}

		/// <summary>An error with a message and the server's reply code as text.</summary>
		public FTPException(string message, string replyCode) : base(message, ParseCode(replyCode))
		{
		}

		/// <summary>An error made from a negative reply.</summary>
		public FTPException(FTPReply reply) : base(reply.ReplyText, ParseCode(reply.ReplyCode))
		{
		}

		/// <summary>An error caused by another.</summary>
		public FTPException(string message, Exception innerException) : base(message, innerException)
		{
		}

		private static int ParseCode(string code)
		{
			int value;
			return int.TryParse(code, out value) ? value : -1;
		}
	}

	/// <summary>
	/// A reply of the server that could not be understood.
	/// </summary>
	[Serializable]
	public class MalformedReplyException : FTPException
	{
		/// <summary>An error with a message.</summary>
		public MalformedReplyException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// A reply of the server with a code that the command does not allow.
	/// </summary>
	[Serializable]
	public class FTPWrongReplyException : FTPException
	{
		/// <summary>An error made from an unexpected reply.</summary>
		public FTPWrongReplyException(FTPReply reply) : base(reply)
		{
		}
	}
}
