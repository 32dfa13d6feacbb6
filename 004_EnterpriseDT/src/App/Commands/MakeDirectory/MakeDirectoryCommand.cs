/*
 * Handles mkdir by reading the argument text, detecting a -p switch and asking the session to
 * create the directory, with the switch passed on as CreateDirectory's second argument. Failures
 * are logged and their message is written directly before the prompt, with return code 1.
 */
using System;
using System.Text;
using App.Sessions;
using App.Shell;
using App.Terminal;
using EnterpriseDT.Util.Debug;

namespace App.Commands.MakeDirectory
{
	internal class MakeDirectoryCommand : ShellCommand
	{
		/// <summary>
		/// Class logger
		/// </summary>
		private Logger logger = Logger.GetLogger( "MkdirCommand" );

        private static string[] IMPLEMENTEDCOMMANDS = { "mkdir" };

		internal override string[] Aliases { get { return IMPLEMENTEDCOMMANDS; } }
		internal override string Description { get { return "make directory";} }
		internal override string Usage { get { return "mkdir target\n\nCreate a directory in the current directory";} }
	
		internal override int Execute( string commandText, UnixShell commandChannel, SftpSession context )
		{
			int returnCode = 0;
			StringBuilder fullOutput = new StringBuilder();
            string createDir = "";

			bool cParent = false;

			try
			{
				// Parse out switches
				string[] splitter = commandText.Split( new Char[]{' '}, 
					StringSplitOptions.RemoveEmptyEntries );
				// The switch counts only as the first token after the command, and only when
				// another token follows it. So "mkdir -p a/b" gives three entries and sets
				// cParent, while a bare "mkdir -p" leaves it false.
				if ( splitter.Length > 2 && splitter[1] == "-p" )
				{
					// Switches exist
					cParent = true;
				}

				createDir = GetArguments( commandText );

				context.CreateDirectory( createDir, cParent );

				returnCode = 0;
			}
			catch (Exception ex)
			{
                string returnMessage = String.Format("Failed to create directory: {0}", createDir);
				logger.Error( fullOutput.ToString() + ": {0}", ex, ex.Message );
				fullOutput.Append( returnMessage );
				returnCode = 1;
			}

			fullOutput.Append( commandChannel.Prompt );
			commandChannel.WriteOutput( fullOutput.ToString() );

			return returnCode;;
		}
	}
}
