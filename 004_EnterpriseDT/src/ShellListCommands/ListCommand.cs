/*
 * Implements the ls and dir shell commands. Execute resolves the argument path through the session
 * and writes one line for the directory itself, one for its parent renamed "..", and one for each
 * entry returned by GetFileInfos. FormatListing builds each line in a Unix long-listing style. A
 * failure reading the parent is only logged at debug level; any other failure ends the listing
 * with status 1 and an error line. The prompt is written last either way.
 */
using System;
using System.Text;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer;
using App.Shell;
using App.Terminal;
using App.Sessions;

namespace ShellListCommands
{
	internal class ListCommand : ShellCommand
	{
		private Logger log;
		/// <summary>
		/// The quoted literals keep the dashes, space and colon fixed, whatever separators the
		/// session culture would otherwise use.
		/// </summary>
		private static readonly string DateFormat = "yyyy'-'MM'-'dd' 'HH':'mm";
		private static string[] aliases =new string[] {"ls", "dir"};
		
		internal override string[] Aliases
		{
			get { return aliases; }
		}

		internal override string Description
		{
			get { return "list directory"; }
		}

		internal override string Usage
		{
			get { return "ls [directory]\n\nList the contents of the current directory or the supplied directory"; }
		}

		internal override int Execute(string commandLine, UnixShell shell, SftpSession session)
		{
			int result = 0;
			string path = "";
			try
			{
				VirtualFiles.VirtualFile virtualDirectory = session.GetCurrentWorkingDirectory();
                System.Text.StringBuilder fileInfo = null;

				path = GetArguments(commandLine);

				virtualDirectory = session.GetVirtualFile(path);

				// info about the current directory
				VirtualFileInfo vfile = virtualDirectory.GetFileInfo(session);
                fileInfo = new System.Text.StringBuilder(
					FormatListing(vfile, session ));
                fileInfo.Append(shell.GetNewLine());
                shell.WriteOutput(fileInfo.ToString());
			
				// info about the parent directory
				try
				{
					VirtualFiles.VirtualFile parentDirectory = virtualDirectory.GetParent(session);
					vfile = parentDirectory.GetFileInfo(session);
					vfile.Name = "..";
					
                    fileInfo = new System.Text.StringBuilder(
						FormatListing(vfile, session ));

                    fileInfo.Append(shell.GetNewLine());
                    shell.WriteOutput(fileInfo.ToString());
				}
				catch(Exception e)
				{
					log.Debug("Failed to read parent listing of {0}: {1}",
						virtualDirectory.GetFullPath(),
						e.Message );
				}

				// all the files and directories
				System.Collections.Generic.
					List<EnterpriseDT.Net.FtpServer.FileSystem.VirtualFileInfo> listing =
					virtualDirectory.GetFileInfos(session, null );

				foreach(VirtualFileInfo listFile in listing )
				{
					fileInfo = new System.Text.StringBuilder(
						FormatListing(listFile, session ) );
					fileInfo.Append( shell.GetNewLine() );
                    shell.WriteOutput( fileInfo.ToString() );
				}
			}
			catch(Exception e)
			{
				result = 1;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
				string error = string.Format("ls: cannot list directory '{0}': {1}",
					path,
					e.Message );
				log.Error(
					error,
					e);

				sb.Append( error ); 
                shell.WriteOutput(sb.ToString());
			}
			shell.WriteOutput(shell.Prompt);
			return result;
		}

		private string FormatListing(VirtualFileInfo file, SftpSession session)
		{
			string rights = file.IsDirectory ? "d" : "-" ;
			rights += file.Permissions.GetUnixPermissionString( file.IsDirectory );

			// Directories always show a size of 0.
			long length = file.IsDirectory ? 0 : file.Length;
			DateTime date = file.LastWriteTime.ToLocalTime();
			string dateStr = date.ToString(DateFormat,
				session.Culture);
			string owner = session.Site.UserManager.GetUserNameByID( file.OwnerID );
			string group = session.Site.UserManager.GetGroupNameByID( file.GroupID );
			// Owner and group widths equal their own lengths, so those fields are never padded,
			// while the size is right-aligned in ten columns. A 1234-byte file owned by bob in
			// group users therefore gives "1 bob users", six spaces and "1234", followed by the
			// date and the name.
			string format = "{0} 1 {1," + owner.Length + "} {2," + group.Length +
				"} {3,10:0} {4} {5}";
			return string.Format(format, 
				rights,
				owner,
				group,
				length,
				dateStr,
				file.Name );
		}


		public ListCommand()
		{
			log = Logger.GetLogger("LsCommand");
		}

	}
}
