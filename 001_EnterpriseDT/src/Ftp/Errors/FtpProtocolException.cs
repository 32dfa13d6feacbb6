/*
 * Exception type that only forwards its message to the base constructor.
 */
namespace Ftp.Errors {
	internal class FtpProtocolException : v9Gkopxbsr9HGQIUJcf.eg {
		
		public FtpProtocolException(string msg) : base(msg) {
		}
	}
}
