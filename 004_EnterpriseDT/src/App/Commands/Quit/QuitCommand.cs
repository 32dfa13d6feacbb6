/*
 * Ends the session for any of the three aliases quit, exit and logout by calling CloseSuccess3 on
 * the shell. Arguments are ignored and no prompt is written afterwards. It always returns 0.
 */
using App.Sessions;
using App.Shell;
using App.Terminal;
using EnterpriseDT.Util.Debug;

namespace App.Commands.Quit
{
	internal class QuitCommand : ShellCommand
	{
		/// <summary>
		/// Class logger
		/// </summary>
		private Logger logger = Logger.GetLogger( "QuitCommand" );

        private static string[] IMPLEMENTEDCOMMANDS = { "quit", "exit", "logout" };

        internal override string[] Aliases { get { return IMPLEMENTEDCOMMANDS; } }
        internal override string Description { get { return "end session"; } }
        internal override string Usage { get { return "quit|exit|logout\n\nTerminate the session"; } }

        internal override int Execute( string commandText, UnixShell commandChannel, SftpSession context )
		{
            commandChannel.CloseSuccess3();

			return 0;
		}
	}
}
