/*
 * Writes the session's working directory, a newline and the prompt in one write, and always
 * returns 0. The command text is not read, so anything typed after pwd is ignored.
 */
using System.Text;

using App.Sessions;
using App.Shell;
using App.Terminal;
using EnterpriseDT.Util.Debug;

namespace App.Commands.PrintWorkingDirectory
{
    internal class PrintWorkingDirectoryCommand : ShellCommand
    {
        /// <summary>
        /// Class logger
        /// </summary>
        private Logger logger = Logger.GetLogger("PwdCommand");

        private static string[] IMPLEMENTEDCOMMANDS = { "pwd" };

        internal override string[] Aliases { get { return IMPLEMENTEDCOMMANDS; } }
        internal override string Description { get { return "display working directory"; } }
        internal override string Usage { get { return "pwd\n\nDisplay the current working directory"; } }

        internal override int Execute(string commandText, UnixShell commandChannel, SftpSession context)
		{
			// The builder is seeded with the directory so the newline and prompt follow it
			// directly.
			StringBuilder fullOutput = new StringBuilder(context.GetWorkingDirectory());
			int returnCode = 0;

			fullOutput.Append( commandChannel.GetNewLine() );
			fullOutput.Append( commandChannel.Prompt );
			commandChannel.WriteOutput( fullOutput.ToString() );

			return returnCode;
		}
	}
}
