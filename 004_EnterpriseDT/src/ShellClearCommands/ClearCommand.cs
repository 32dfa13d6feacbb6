using App.Sessions;
using App.Shell;
using App.Terminal;

namespace ShellClearCommands
{
    /// <summary>
    /// clear: clears the terminal and puts the prompt at the top.
    /// </summary>
    internal class ClearCommand : ShellCommand
    {
        private static string[] aliases = { "clear", "cls" };

        internal override string[] Aliases
        {
            get { return aliases; }
        }

        internal override string Description
        {
            get { return "clear the screen"; }
        }

        internal override string Usage
        {
            get { return "clear\n\nClear the screen"; }
        }

        internal override int Execute(string commandLine, UnixShell shell, SftpSession session)
        {
            shell.ClearScreen();
            shell.WriteOutput(shell.Prompt);
            return 0;
        }
    }
}
