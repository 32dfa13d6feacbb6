using App.Sessions;
using App.Shell;
using App.Terminal;

namespace ShellHelpCommands
{
    /// <summary>
    /// help: lists the shell's commands, or shows how one is used.
    /// </summary>
    internal class ShellHelpCommand : ShellCommand
    {
        private static string[] aliases = { "help", "?" };

        internal override string[] Aliases
        {
            get { return aliases; }
        }

        internal override string Description
        {
            get { return "list commands or show a command's usage"; }
        }

        internal override string Usage
        {
            get { return "help [command]\n\nList the commands, or show how a command is used"; }
        }

        internal override int Execute(string commandLine, UnixShell shell, SftpSession session)
        {
            string command = GetArguments(commandLine);
            if (command.Length == 0)
                shell.WriteOutput(shell.DescribeCommands());
            else
                shell.WriteOutput(shell.GetCommandHelp(command).Replace("\n", shell.GetNewLine()));
            shell.WriteOutput(shell.Prompt);
            return 0;
        }
    }
}
