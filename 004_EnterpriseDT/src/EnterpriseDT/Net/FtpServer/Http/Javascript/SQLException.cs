/*
 * Holds a numeric error code next to its message, with the constants naming codes 0 to 7. It is
 * built with both values, and each is read back through a property.
 */
using System;
using Jint.Native;
using System.Data.Common;
using System.Dynamic;
using log4net;
using Jint;
using Jint.Delegates;
using Jint.Native.Global;
using Jint.Native.Array;
using Jint.Native.Object;
using Jint.Expressions;

namespace EnterpriseDT.Net.FtpServer.Http.Javascript
{
	/// <summary>
	/// SQLException
	/// </summary>
	public class SQLException : Exception
	{
		public const int UNKNOWN_ERR = 0;
		public const int DATABASE_ERR = 1;
		public const int VERSION_ERR = 2;
		public const int TOO_LARGE_ERR = 3;
		public const int QUOTA_ERR = 4;
		public const int SYNTAX_ERR = 5;
		public const int CONSTRAINT_ERR = 6;
		public const int TIMEOUT_ERR = 7;

		int errorCode;
		string errorMessage;
		/// <summary>
		/// Any int is accepted as the code, and nothing checks it against the constants above. The
		/// message goes to the base Exception too, so Message and message give the same text.
		/// </summary>
		public SQLException(int code, string message) : base(message)
		{
			this.errorCode = code;
			this.errorMessage = message;
		}
		
		public int ErrorCode
		{
			get { return this.errorCode; }
		}
		public string message
		{
			get { return this.errorMessage; }
		}
		
	}
}
