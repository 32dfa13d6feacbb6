using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Util.Debug;
namespace Ftp.Commands.PrintWorkingDirectory
{
	/// <summary>
	/// PWD command.
	/// </summary>
	internal class PrintWorkingDirectoryCommand : FtpServer.Commands.FtpCommandBase
	{
		internal PrintWorkingDirectoryCommand(Site site)
			: base(site)
		{
		}

		/// <summary>PWD command.</summary>
		internal static readonly string verb = "PWD";

		/// <summary>Command array.</summary>
		internal static string[] SupportedVerbs = new string[] { verb };

		/// <summary>
		/// Execute a command.
		/// </summary>
		/// <param name="ftpSession">ftp state.</param>
		/// <param name="command">command.</param>
		/// <param name="argument">argument.</param>
		/// <returns>command results.</returns>
		internal override FtpReplies.FtpReply Process(FtpSessions.FtpSession ftpSession, string command, string argument)
		{
			// The reply carries the working directory as the session holds it and leaves the
			// session state unchanged.
			return CreateResponse(ftpSession.GetState(), 
				EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_257_FileCreated,
				EnterpriseDT.Net.FtpServer.Core.MessageID.PrintDir,
				ftpSession.GetWorkingDirectory());
		}
	}
}
