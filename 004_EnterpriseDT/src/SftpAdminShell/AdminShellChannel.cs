/*
 * Runs a small line-based shell over an SSH channel, working on the session's virtual file system.
 * Incoming bytes go to a terminal session, which turns them into keys. The keys build up in a line
 * buffer, and at a line feed the line is split on semicolons and each part is matched by prefix to
 * a built-in command. exitStatus holds the last command's result so that "echo $?" can print it.
 * An scp command hands the channel to a ScpChannelHandler: while that handler is open it gets
 * every input byte, and once it closes, the commands that followed scp on the same line run.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.Text;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Util.Debug;
using App.Sessions;
using VirtualFiles;
using ScpTransfer;
using SshServerChannels;
using Terminal;
using Transport.Channels;
using UserGroups;

namespace SftpAdminShell
{
	internal class AdminShellChannel : IDataChannel
{
	/// <summary>
	/// Set once by the static constructor to year-month-day hour:minute:second.milliseconds, with
	/// literal separators so the output does not depend on the culture.
	/// </summary>
	private static readonly string DateFormat;

	private Logger log;

	private SshServerChannel channel;

	private SftpSession session;

	private ScpChannelHandler scpHandler;

	/// <summary>
	/// Result of the last command that sets it (0 for success, 1 for failure). "echo" reads it to
	/// replace "$?" and then resets it to 0.
	/// </summary>
	private int exitStatus;

	private StringBuilder outputBuffer;

	private TerminalSession terminal;

	/// <summary>
	/// Reset to 0 after each line. Nothing else in this class changes it.
	/// </summary>
	private int cursorPosition;

	private int lastCursorPosition;

	/// <summary>
	/// Holds the characters typed since the last line feed. It is replaced with a new builder after
	/// every line, whether or not the line ran.
	/// </summary>
	private StringBuilder lineBuffer;

	internal AdminShellChannel(SshServerChannel sshChannel, SftpSession sftpSession)
	{
		log = Logger.GetLogger("WinSCPShell");
		outputBuffer = new StringBuilder();
		channel = sshChannel;
		session = sftpSession;
		terminal = new TerminalSession(sshChannel, "", 0, 0);
		terminal.SetLineMode(3);
		lineBuffer = new StringBuilder();
		cursorPosition = 0;
	}

	public string Name()
	{
		return "SSH";
	}

	/// <summary>
	/// Takes input from the channel in two modes: raw bytes for an active scp transfer, or terminal
	/// keystrokes for the shell.
	/// </summary>
	public void Write(byte[] buffer, int offset, int count)
	{
		if (scpHandler != null)
		{
			if (!scpHandler.IsClosed)
			{
				scpHandler.Write(buffer, offset, count);
			}
			// Checked again after the write because the handler can close during it. When it
			// closes, the handler is dropped so later input goes back to the terminal, and the
			// commands saved after scp on the same line run.
			if (scpHandler.IsClosed)
			{
				string[] remaining = scpHandler.GetArguments();
				scpHandler = null;
				ExecuteCommands(remaining);
			}
			return;
		}
		terminal.FeedInput(buffer, offset, count);
		int key = 0;
		// ReadKey returns a negative value once no decoded key is left, so each Write handles
		// every complete key it received.
		while ((key = terminal.ReadKey()) >= 0)
		{
			lastCursorPosition = cursorPosition;
			switch (key)
			{
			// Line feed ends the line. An empty line runs nothing but still resets the buffer and
			// cursor.
			case 10:
				if (lineBuffer.Length > 0)
				{
					ExecuteLine(lineBuffer.ToString());
				}
				lineBuffer = new StringBuilder();
				cursorPosition = 0;
				break;
			// These key codes are ignored, so they never reach the line buffer.
			case 1001:
			case 1002:
			case 1003:
			case 1004:
			case 1301:
			case 1302:
			case 1303:
				break;
			default:
				AppendChar(key);
				break;
			}
		}
	}

	private void ExecuteLine(string line)
	{
		// Splits on every semicolon with no regard for quotes, so a quoted path that contains ';'
		// is broken into separate commands.
		string[] commandList = line.Split(';');
		ExecuteCommands(commandList);
	}

	private void ExecuteCommands(string[] commands)
	{
		// Commands are chosen by prefix in this order, so the first match wins. For example
		// "rmdir" runs the rm branch and "lsx" the ls branch. Only pwd and quota need an exact
		// match.
		for (int index = 0; index < commands.Length; index++)
		{
			string trimmed = commands[index].Trim();
			char[] trimChars = new char[1]
			{
				'\0'
			};
			// Removes NUL characters left at the ends after trimming whitespace.
			string command = trimmed.Trim(trimChars);
			log.Debug("Shell command: '" + command + "'");
			if (command.StartsWith("echo"))
			{
				string text = command.Substring("echo".Length).Trim('"', ' ');
				text = text.Replace("$?", exitStatus.ToString());
				exitStatus = 0;
				// Text that still holds a '$' after "$?" is replaced is not printed; only a
				// newline is sent.
				if (text.IndexOf('$') >= 0)
				{
					string value = "";
					StringBuilder stringBuilder = new StringBuilder(value);
					stringBuilder.Append(terminal.GetNewLine());
					terminal.SendText(stringBuilder.ToString());
				}
				else
				{
					StringBuilder stringBuilder = new StringBuilder(text);
					stringBuilder.Append(terminal.GetNewLine());
					terminal.SendText(stringBuilder.ToString());
				}
			}
			else if (command.StartsWith("alias"))
			{
				exitStatus = 0;
				terminal.SendText(terminal.GetNewLine());
			}
			else if (command.StartsWith("unalias"))
			{
				exitStatus = 0;
				terminal.SendText(terminal.GetNewLine());
			}
			else if (command.StartsWith("unset"))
			{
				exitStatus = 0;
				terminal.SendText(terminal.GetNewLine());
			}
			else if (command.StartsWith("groups"))
			{
				exitStatus = 0;
				GroupItem[] groups = session.Site.UserManager.GetGroups();
				StringBuilder stringBuilder = new StringBuilder();
				foreach (GroupItem group in groups)
				{
					stringBuilder.Append(group.Name).Append(" ");
				}
				terminal.SendText(stringBuilder.ToString().Trim());
				terminal.SendText(terminal.GetNewLine());
			}
			else if (command.StartsWith("ls"))
			{
				// Splitting with an empty separator array splits on whitespace. The last token is
				// used as the path unless it starts with '-', so "ls -la" lists the working
				// directory and "ls -la \"/x\"" lists /x.
				string[] parts = command.Split(new char[0]);
				exitStatus = 0;
				string path = "";
				try
				{
					VirtualFile directory = session.GetCurrentWorkingDirectory();
					StringBuilder stringBuilder = null;
					if (parts.Length > 1 && parts[parts.Length - 1][0] != '-')
					{
						path = parts[parts.Length - 1].Replace("\"", "").Trim();
						directory = session.GetVirtualFile(path);
					}
					IEnumerable<VirtualFileInfo> files = directory.GetFileInfos(session, null);
					foreach (VirtualFileInfo item in files)
					{
						stringBuilder = new StringBuilder(FormatListing(item));
						stringBuilder.Append(terminal.GetNewLine());
						terminal.SendText(stringBuilder.ToString());
					}
					// "." and ".." are printed after the directory's entries. A missing parent
					// (for example at the root) is only logged, so the listing still counts as a
					// success.
					VirtualFileInfo fileInfo = directory.GetFileInfo(session);
					fileInfo.Name = ".";
					stringBuilder = new StringBuilder(FormatListing(fileInfo));
					stringBuilder.Append(terminal.GetNewLine());
					terminal.SendText(stringBuilder.ToString());
					try
					{
						VirtualFile parent = directory.GetParent(session);
						fileInfo = parent.GetFileInfo(session);
						fileInfo.Name = "..";
						stringBuilder = new StringBuilder(FormatListing(fileInfo));
						stringBuilder.Append(terminal.GetNewLine());
						terminal.SendText(stringBuilder.ToString());
					}
					catch (Exception ex)
					{
						log.Debug("Failed to read parent listing of {0}: {1}", directory.GetFullPath(), ex.Message);
					}
				}
				catch (Exception ex2)
				{
					exitStatus = 1;
					StringBuilder stringBuilder = new StringBuilder();
					string message = string.Format("ls: cannot list directory '{0}': {1}", path, ex2.Message);
					log.Error(message);
					stringBuilder.Append(message);
					stringBuilder.Append(terminal.GetNewLine());
					terminal.SendText(stringBuilder.ToString());
				}
			}
			else if (command.StartsWith("mv"))
			{
				StringBuilder stringBuilder = new StringBuilder();
				char[] separator = new char[1]
				{
					'"'
				};
				// Expects both operands in double quotes. For mv "a" "b" the split gives ["mv ",
				// "a", " ", "b", ""], so parts[1] is the source and parts[3] the target. Fewer
				// than four parts means an operand is missing.
				string[] parts = command.Split(separator);
				if (parts.Length < 4)
				{
					exitStatus = 1;
					stringBuilder.Append("mv: missing file operand");
					stringBuilder.Append(terminal.GetNewLine());
					terminal.SendText(stringBuilder.ToString());
				}
				else
				{
					string source = parts[1].Trim();
					string target = parts[3].Trim();
					try
					{
						VirtualFile sourceFile = session.GetVirtualFile(source);
						if (!sourceFile.FileExists(session) && !sourceFile.DirectoryExists(session))
						{
							exitStatus = 1;
							string message = string.Format("mv: cannot stat '{0}': No such file or directory", sourceFile.Name);
							log.Error(message);
							stringBuilder.Append(message);
							stringBuilder.Append(terminal.GetNewLine());
							terminal.SendText(stringBuilder.ToString());
						}
						else
						{
							VirtualFile targetFile = session.GetVirtualFile(target);
							// Quota is moved with the data: the source's length is subtracted if
							// it lies in a data folder, and added back if the target does. A move
							// that stays inside data folders leaves usage unchanged.
							if (session.HasQuota() && session.IsDataFolder(sourceFile))
							{
								session.ChangeQuota(-sourceFile.Length(session));
							}
							if (session.HasQuota() && session.IsDataFolder(targetFile))
							{
								session.ChangeQuota(sourceFile.Length(session));
							}
							sourceFile.MoveTo(session, targetFile);
							exitStatus = 0;
							terminal.SendText(terminal.GetNewLine());
							string message = string.Format("mv: moved '{0}' to {1}", source, target);
							log.Debug(message);
						}
					}
					catch (Exception ex3)
					{
						exitStatus = 1;
						string message = string.Format("mv: cannot move '{0}' to {1}: {2}", source, target, ex3.Message);
						log.Error(message);
						stringBuilder.Append(message);
						stringBuilder.Append(terminal.GetNewLine());
						terminal.SendText(stringBuilder.ToString());
					}
				}
			}
			else if (command.StartsWith("rm"))
			{
				StringBuilder stringBuilder = new StringBuilder();
				// The path is everything from the first double quote on, with all quotes removed.
				// A command with no quote reports a missing operand and leaves exitStatus as it
				// was.
				int quoteIndex = command.IndexOf('"');
				if (quoteIndex > 0)
				{
					string path = command.Substring(quoteIndex).Replace("\"", "").Trim();
					try
					{
						VirtualFile file = session.GetVirtualFile(path);
						if (file.FileExists(session))
						{
							// The size is read before deleting, because it cannot be measured once
							// the file is gone. Quota is reduced only after the delete succeeds.
							bool quotaApplies = session.HasQuota() && session.IsDataFolder(file);
							long size = quotaApplies ? file.Length(session) : 0L;
							file.DeleteFile(session);
							if (quotaApplies)
							{
								session.ChangeQuota(-size);
							}
							exitStatus = 0;
							terminal.SendText(terminal.GetNewLine());
							string message = string.Format("rm: removed '{0}'", file.Name);
							log.Debug(message);
						}
						else if (file.DirectoryExists(session))
						{
							bool quotaApplies = session.HasQuota() && session.IsDataFolder(file);
							long size = quotaApplies ? session.GetFolderSize(file) : 0L;
							// Deletes the directory recursively. Its total size comes from
							// GetFolderSize because a directory has no single length.
							file.DeleteDirectory(session, true);
							if (quotaApplies)
							{
								session.ChangeQuota(-size);
							}
							exitStatus = 0;
							terminal.SendText(terminal.GetNewLine());
							string message = string.Format("rm: removed '{0}'", file.Name);
							log.Debug(message);
						}
						else
						{
							exitStatus = 1;
							string message = string.Format("rm: cannot remove '{0}': No such file or directory", path);
							log.Error(message);
							stringBuilder.Append(message);
							stringBuilder.Append(terminal.GetNewLine());
							terminal.SendText(stringBuilder.ToString());
						}
					}
					catch (Exception ex4)
					{
						exitStatus = 1;
						string message = string.Format("rm: cannot remove '{0}': {1}", path, ex4.Message);
						log.Error(message);
						stringBuilder.Append(message);
						stringBuilder.Append(terminal.GetNewLine());
						terminal.SendText(stringBuilder.ToString());
					}
				}
				else
				{
					stringBuilder.Append("rm: missing operand");
					stringBuilder.Append(terminal.GetNewLine());
					terminal.SendText(stringBuilder.ToString());
				}
			}
			else if (command.StartsWith("mkdir"))
			{
				StringBuilder stringBuilder = new StringBuilder();
				string path = "";
				try
				{
					// Everything after "mkdir" is the path, with all quotes removed. Any error,
					// including an empty path that CreateDirectory rejects, is reported as a
					// failure.
					path = command.Substring("mkdir".Length).Replace("\"", "").Trim();
					session.CreateDirectory(path);
					exitStatus = 0;
				}
				catch (Exception ex5)
				{
					string message = string.Format("Failed to create directory: {0}", path);
					log.Error(message + ": {0}", ex5, ex5.Message);
					stringBuilder.Append(message);
					exitStatus = 1;
				}
				stringBuilder.Append(terminal.GetNewLine());
				terminal.SendText(stringBuilder.ToString());
			}
			else if (command.StartsWith("cd"))
			{
				StringBuilder stringBuilder = new StringBuilder();
				string path = "";
				try
				{
					// Takes everything after the first three characters. A bare "cd" is only two
					// characters, so Substring throws, and the catch reports it as a failed
					// directory change with an empty path.
					path = command.Substring(3).Replace("\"", "").Trim();
					session.ChangeWorkingDirectory(path);
					exitStatus = 0;
				}
				catch (Exception ex6)
				{
					string message = string.Format("Failed to change directory: {0}", path);
					log.Error(message + ": {0}", ex6, ex6.Message);
					stringBuilder.Append(message);
					exitStatus = 1;
				}
				stringBuilder.Append(terminal.GetNewLine());
				terminal.SendText(stringBuilder.ToString());
			}
			else if (command == "pwd")
			{
				StringBuilder stringBuilder = new StringBuilder(session.GetWorkingDirectory());
				exitStatus = 0;
				stringBuilder.Append(terminal.GetNewLine());
				terminal.SendText(stringBuilder.ToString());
			}
			else if (command == "quota")
			{
				StringBuilder stringBuilder = new StringBuilder();
				if (session.HasQuota())
				{
					// The custom format adds group separators, so 1234567 prints as 1,234,567
					// under an English culture.
					stringBuilder.AppendFormat("Used: {0:#,###,###,###,###,##0} bytes", session.CurrentDiskUsage());
					stringBuilder.Append(terminal.GetNewLine());
					stringBuilder.AppendFormat("Available: {0:#,###,###,###,###,##0} bytes", session.QuotaStorage);
				}
				else
				{
					stringBuilder.AppendFormat("No quota for this user");
				}
				exitStatus = 0;
				stringBuilder.Append(terminal.GetNewLine());
				terminal.SendText(stringBuilder.ToString());
			}
			else if (command.StartsWith("scp"))
			{
				// All quotes are removed before the handler parses the command.
				command = command.Replace("\"", "");
				scpHandler = new ScpChannelHandler(command, channel, session, true);
				// For a line with four commands and scp at index 1, the two commands at indexes 2
				// and 3 are copied and kept in the handler until the transfer closes.
				int remainingCount = commands.Length - (index + 1);
				if (remainingCount > 0)
				{
					string[] remaining = new string[remainingCount];
					Array.Copy(commands, index + 1, remaining, 0, remainingCount);
					scpHandler.SetArguments(remaining);
				}
				scpHandler.Disconnect();
				// Returns at once. The commands after scp are run later from Write, not by this
				// loop.
				return;
			}
		}
	}

	/// <summary>
	/// Builds one ls -l style line: type and permission bits, a link count of 1, owner, group,
	/// size, local time with a fixed "+1000" suffix, and the name.
	/// </summary>
	private string FormatListing(VirtualFileInfo file)
	{
		string permissions = file.IsDirectory ? "d" : "-";
		permissions += file.Permissions.GetUnixPermissionString(file.IsDirectory);
		// Directories always show size 0.
		long size = file.IsDirectory ? 0L : file.Length;
		string modified = file.LastWriteTime.ToLocalTime().ToString(DateFormat, session.Culture);
		string owner = session.Site.UserManager.GetUserNameByID(file.OwnerID);
		string group = session.Site.UserManager.GetGroupNameByID(file.GroupID);
		// The owner and group field widths are set to their own lengths, so they get no padding.
		// Only the size is right-aligned, in 10 columns.
		string format = "{0} 1 {1," + owner.Length + "} {2," + group.Length + "} {3,10:0} {4} +1000 {5}";
		return string.Format(format, permissions, owner, group, size, modified, file.Name);
	}

	private void AppendChar(int key)
	{
		// Each key code is cast straight to a char, so a key above 0xFFFF would be truncated.
		lineBuffer.Append((char)key);
	}

	public void OnExtendedData(int type, byte[] data)
	{
		log.Debug("OnExtendedData(type=" + type + ")");
	}

	public void Flush()
	{
		log.Debug("Closed admin shell");
	}

	public void Connect()
	{
		log.Debug("OnChannelEOF()");
	}

	public void RaiseFailure(Exception ex, string message)
	{
		log.Debug(message, ex);
	}

	public void Disconnect()
	{
		log.Debug("SFTP ready");
	}

	public void WriteEncoded(byte packetType, byte[] data, int offset, int count)
	{
		log.Debug("OnMiscPacket(" + packetType + ")");
	}

	static AdminShellChannel()
	{
		// Quoted separators keep '-', ':' and '.' literal, even under a culture whose own date or
		// time separators differ.
		DateFormat = "yyyy'-'MM'-'dd' 'HH':'mm':'ss'.'fff";
	}
}
}
#pragma warning disable 1591
