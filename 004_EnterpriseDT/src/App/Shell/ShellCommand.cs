/*
 * Defines what every shell command provides: its aliases and an Execute that runs on the raw
 * command line against a shell and a session and returns a status. Description, Usage, IsHidden
 * and Reset are optional overrides, and the two helpers parse argument text for subclasses.
 */
using System;
using System.Collections.Generic;

namespace App.Shell
{
	internal abstract class ShellCommand
	{
		internal abstract int Execute(string commandLine, App.Terminal.UnixShell shell, App.Sessions.SftpSession session);
		internal abstract string[] Aliases { get; }
		
		internal virtual string Description
		{
			get { return ""; }
		}

		internal virtual string Usage
		{
			get { return ""; }
		}

		internal virtual bool IsHidden()
		{
			return false;
		}

		/// <summary>
		/// Returns the trimmed text after a space, skipping text that begins with '-'. For "ls -l
		/// dir" the run at "-l" fails the check, scanning resumes at the next space, and "dir" is
		/// returned; when no such text is found the result is empty.
		/// </summary>
		internal string GetArguments(string commandLine)
		{
			for(int index = 0; index < commandLine.Length; index ++)
			{
				if(commandLine[index] == ' ')
				{
					for(; index < commandLine.Length && Char.IsWhiteSpace(commandLine[index]); index ++);
					if(index + 1 < commandLine.Length && commandLine[index] != '-')
						return commandLine.Substring(index).Trim();
				}
			}
			return "";
		}

		internal string[] RemoveBlankEntries(string[] entries)
		{
			List<string> result = new List<string>();
			foreach(string entry in entries)
			{
				if(entry.Trim().Length > 0)
					result.Add(entry);
			}
			return result.ToArray();
		}

		internal virtual void Reset(){}
	}
}
