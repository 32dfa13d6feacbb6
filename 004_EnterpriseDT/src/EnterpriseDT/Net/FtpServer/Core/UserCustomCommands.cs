using System;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util;
using VirtualFiles;
using SessionContracts;

namespace EnterpriseDT.Net.FtpServer.Core
{
	/// <summary>
	/// Additional custom commands which can be configured into the server
	/// </summary>
	public class UserCustomCommands : CustomCommands
	{
		private Logger log = Logger.GetLogger("UserCustomCommands");

		private Server server;

		/// <summary>
		/// Initialize the plug-in
		/// </summary>
		/// <param name="info">information about the plug-in in which
		/// the command is plugged into</param>
		public override void Initialize(IPlugInInfo info)
		{
			base.Initialize (info);
			// Initialize must run before any command, because ChangePassword reads the server
			// configuration through this field.
			server = (Server)info.ObjectProvider.GetObject("server");
		}


		/// <summary>
		/// Change password command
		/// </summary>
		/// <param name="newPassword">new password</param>
		/// <returns>success message for login</returns>
		[CustomCommandName(new String[] { "CPWD" })]
		[CustomCommandHelp("CPWD newpassword")]
		public String ChangePassword(String newPassword)
		{
			// The server-wide setting is checked before the account type, so a disabled server
			// rejects every user the same way.
			if (!server.Config.AllowChangePassword)
			{
				log.Warn("Changing passwords not permitted - cannot password of user {0}",
					null, Session.UserName);
				throw new ServerException("Changing passwords not permitted");
			}

			if (Session.IsWindowsUser)
			{
                log.Warn("Cannot change password of Windows user {0}", null, Session.UserName);
				throw new ServerException("Cannot change Windows user password");
			}

			// This is reached only when both checks pass; a thrown ServerException leaves the
			// password unchanged.
			Session.Password = newPassword;
			return "CPWD successful";
		}


		/// <summary>
		///  Calculate the CRC32 of the specified file
		/// </summary>
		/// <param name="filePath">path of file</param>
		/// <returns>CRC32 of the file</returns>
		[CustomCommandName(new String[] { "XCRC" })]
		[CustomCommandHelp("XCRC file-path")]
		public long Xcrc(String filePath)
		{
			// Relative paths are resolved against the user's home folder, while absolute paths are
			// used as given.
			if (PathUtil.IsRelative(filePath))
			{
				filePath = VirtualFile.Combine(Session.FullHomePath, filePath);
			}
			VirtualFile fsEntry = ((ISessionContext)Session).GetTransport().GetFile(
				Session, filePath);
			// The using block closes the stream even when the CRC calculation throws.
			using (System.IO.Stream fileStream = fsEntry.GetReadStream(Session))
			{
				return new CRC32().CalculateCRC(fileStream);
			}
		}


		/// <summary>
		///  Calculate the CRC32 of the specified file
		/// </summary>
		/// <param name="filePath">path of file</param>
		/// <param name="offset">offset within the file to start</param>
		/// <param name="length">length of data over which to calculate</param>
		/// <returns>CRC32 of the file</returns>
		[CustomCommandName(new String[] { "XCRC" })]
		[CustomCommandHelp("XCRC file-path offset length")]
		public long Xcrc(String filePath, long offset, long length)
		{
			if (PathUtil.IsRelative(filePath))
			{
				filePath = VirtualFile.Combine(Session.FullHomePath, filePath);
			}
			VirtualFile fsEntry = ((ISessionContext)Session).GetTransport().GetFile(
				Session, filePath);
			using (System.IO.Stream fileStream = fsEntry.GetReadStream(Session))
			{
				// Offset and length are passed on unchanged, so only that range of the file is
				// checksummed.
				return new CRC32().CalculateCRC(fileStream, offset, length);
			}
		}
	}
}
