/*
 * Implements the mv shell command. Execute takes the two operands from the command line, either
 * between quotes or around the first space. It resolves both through the session, adjusts the
 * session quota for data folders, then moves the file or directory. Each failure is written to the
 * shell with status 1, and the prompt is written at the end in every case.
 */
using System;
using App.Shell;
using App.Terminal;
using App.Sessions;
using EnterpriseDT.Util.Debug;

namespace MoveCommands
{
	internal class MoveCommand : ShellCommand
	{
		private Logger log;
		private static string[] aliases = new string[]{"mv"};

		internal override string[] Aliases
		{
			get { return aliases; }
		}

		internal override string Description
		{
			get { return "move files"; }
		}

		internal override string Usage
		{
			get { return "mv source target\n\nMove a file or directory. Use quotes around all names if they include spaces"; }
		}

		internal override int Execute(string commandLine, UnixShell shell, SftpSession session)
		{
			int result = 0;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
			string arguments = GetArguments(commandLine);

			if(arguments.Length == 0)
			{
				result = 1;
				sb.Append("mv: missing file operand");
				sb.Append(shell.GetNewLine());
				shell.WriteOutput(sb.ToString());
			}
			else
			{
				string source = ""; string target = "";
				// When quotes are present, splitting on both quote characters and dropping blank
				// pieces leaves just the names. "'a b' 'c d'" splits to "a b", " " and "c d", then
				// to "a b" and "c d"; any further pieces are ignored.
				if(arguments.IndexOf('\'') >= 0 || arguments.IndexOf('"') >= 0)
				{
					char[] quotes = new char[2]{'\'', '"'};
					string[] parts = arguments.Split(quotes, 
						StringSplitOptions.RemoveEmptyEntries);
					parts = RemoveBlankEntries(parts);
					if(parts.Length < 2)
					{
						result = 1;
						sb.Append("mv: missing file operand");
						sb.Append(shell.GetNewLine());
						shell.WriteOutput(sb.ToString());
					}
					else
					{
						source = parts[0].Trim();
						target = parts[1].Trim();
					}
				}
				else
				{
					int spaceIndex = 0;
					// Only the first space splits, so "a b c" gives source "a" and target "b c". A
					// space at index 0 cannot occur, because GetArguments trims its result.
					if((spaceIndex = arguments.IndexOf(' ')) > 0)
					{
						source = arguments.Substring(0, spaceIndex).Trim();
						target = arguments.Substring(spaceIndex).Trim();
					}
					else
					{
						result = 1;
						sb.Append("mv: missing file operand");
						sb.Append(shell.GetNewLine());
						shell.WriteOutput(sb.ToString());
					}
				}

				if(result == 0)
				try
				{
					VirtualFiles.VirtualFile vDir = session.GetVirtualFile(source);

					if(!vDir.FileExists(session) &&
						!vDir.DirectoryExists(session))
					{
						result = 1;					
						string error = string.Format("mv: cannot stat '{0}': No such file or directory",
							vDir.Name);
						log.Error(error);

						sb.Append(error);
						sb.Append(shell.GetNewLine());
						shell.WriteOutput(sb.ToString());
					}
					else
					{
						VirtualFiles.VirtualFile vtargetDir = session.GetVirtualFile(target);

						// Moving into an existing directory targets a child with the source's
						// name, so "mv a dir" moves a to dir/a.
						if(vtargetDir.DirectoryExists(session))
							vtargetDir = vtargetDir.NewChild(session, vDir.Name);

						// The source length is taken off the quota if it sat in a data folder and
						// added back if the destination is one, so a move between data folders
						// nets to zero.
						if(session.HasQuota() &&
							session.IsDataFolder(vDir))
							session.ChangeQuota(
								-vDir.Length( session ) );

						if(session.HasQuota() &&
							session.IsDataFolder(vtargetDir) )
							session.ChangeQuota(
								vDir.Length( session ) );

						vDir.MoveTo(session, vtargetDir);
						result = 0;
						string res = string.Format("mv: moved '{0}' to {1}",
							source, target );
						log.Debug( res );
						
					}
				}
				catch(Exception e)
				{
					result = 1;					
					string error = string.Format("mv: cannot move '{0}' to {1}: {2}",
						source, target, e.Message);
					log.Error(
						error,
						e);

					sb.Append(error);
					sb.Append(shell.GetNewLine());
					shell.WriteOutput(sb.ToString());
				}
			}
			shell.WriteOutput(shell.Prompt);
			return result;
		}

		public MoveCommand()
		{
			log = Logger.GetLogger("MvCommand");
		}
	}
}
