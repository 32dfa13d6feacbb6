/*
 * Pairs an SFTP message with the open file handle it concerns; both are set once at construction
 * and only read afterwards.
 */
using EnterpriseDT.Net.Ftp.Ssh;
using SftpFileHandles;
namespace SftpQueuing
{
	internal class QueuedRequest
	{
		private SFTPMessage message;

		private OpenFileHandle fileDetails;

		internal SFTPMessage Message
		{
			get
			{
				return this.message;
			}
		}

		internal OpenFileHandle FileDetails
		{
			get
			{
				return this.fileDetails;
			}
		}

		/// <summary>
		/// Stores both arguments as given, without checking either for null.
		/// </summary>
		internal QueuedRequest(SFTPMessage message, OpenFileHandle fileDetails)
		{
			this.message = message;
			this.fileDetails = fileDetails;
		}
	}
}
