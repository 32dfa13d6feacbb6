/*
 * Handles the cd alias by taking the argument text after the command and asking the session to
 * switch its working directory to it. It then writes either the prompt alone or a one-line failure
 * message followed by the prompt. Any exception from parsing or from the session is caught here,
 * so a bad path becomes return code 1 instead of escaping to the shell.
 */
using System;
using System.Text;
using App.Sessions;
using App.Shell;
using App.Terminal;
using EnterpriseDT.Util.Debug;

namespace App.Commands.ChangeDirectory
{
	/////////////////////////////////////////////////////////////////////////////
	/// <summary>
	/// This command changes the session's virtual current working directory.
	/// </summary>
	internal class ChangeDirectoryCommand : ShellCommand
	{
		/////////////////////////////////////////////////////////////////////////
		// Class members

		/// <summary>
		/// Class logger
		/// </summary>
		private Logger logger = Logger.GetLogger( "CdCommand" );

        private static string[] IMPLEMENTEDCOMMANDS = { "cd" };

		/////////////////////////////////////////////////////////////////////////
		// Public members

		internal override string[] Aliases { get { return IMPLEMENTEDCOMMANDS; } }
		internal override string Description { get { return "change current directory"; } }
        internal override string Usage { get { return "cd directory\n\nChange into a directory"; } }
		
		internal override int Execute( string commandText, UnixShell commandChannel, SftpSession context )
		{
			// Intialise response and return code
			int returnCode = 0;

			// Intialise output placeholders
			StringBuilder fullOutput = new StringBuilder();

            // Starts empty so the failure message can still be formatted if GetArguments throws
            // before any directory is known.
            string curDir = "";

			// Change directory if possible
			try
			{
				curDir = GetArguments(commandText);
				context.ChangeWorkingDirectory(curDir);
				returnCode = 0;
			}
			catch (Exception ex)
			{
                string returnMessage = String.Format("Failed to change directory: {0}", curDir);
				logger.Error( fullOutput + ": {0}", ex, ex.Message );
				fullOutput.Append( returnMessage );
                fullOutput.Append(commandChannel.GetNewLine());
				returnCode = 1;
			}

			// The prompt is added on both paths, so success and failure each end with a fresh
			// prompt in one write.
			fullOutput.Append( commandChannel.Prompt );
			commandChannel.WriteOutput( fullOutput.ToString() );
			
			return returnCode;
		}
	}
}
