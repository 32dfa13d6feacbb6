using System;
using App.Sessions;
using App.Shell;
using App.Terminal;
using EnterpriseDT.Util.Debug;
using SiteCommandModels;
using SiteCommandProcessing;

namespace ShellSiteCommands
{
    /// <summary>
    /// Runs the SITE commands the user may use (custom commands, and the admin commands for
    /// administrators) from the shell: a line that names one, or "site" followed by one. It is
    /// the shell's command for names no other command has.
    /// </summary>
    internal class ShellSiteCommand : ShellCommand
    {
        private static Logger log = Logger.GetLogger("CommandRegistry");

        private static string[] aliases = { "site" };

        internal override string[] Aliases
        {
            get { return aliases; }
        }

        internal override string Description
        {
            get { return "run a SITE command"; }
        }

        internal override string Usage
        {
            get { return "site command [arguments]\n\nRun a SITE command (help lists them)"; }
        }

        internal override int Execute(string commandLine, UnixShell shell, SftpSession session)
        {
            string line = commandLine.Trim();
            if (line.StartsWith("site ", StringComparison.OrdinalIgnoreCase))
                line = line.Substring(5).Trim();
            string name = line.Split(' ')[0];
            int status = 1;
            SiteCommandProcessor processor = new SiteCommandProcessor(session.Site.Server.PlugInManager);
            if (!IsSiteCommand(processor, session, name))
            {
                shell.WriteOutput(name + ": command not found" + shell.GetNewLine());
            }
            else
            {
                try
                {
                    string result = processor.ExecuteCommand(line, session);
                    if (!string.IsNullOrEmpty(result))
                        shell.WriteOutput(result.Replace("\r\n", "\n").Replace("\n", shell.GetNewLine()).TrimEnd() + shell.GetNewLine());
                    status = 0;
                }
                catch (Exception e)
                {
                    log.Warn("SITE command '{0}' failed", e, line);
                    shell.WriteOutput(name + ": " + e.Message + shell.GetNewLine());
                }
            }
            shell.WriteOutput(shell.Prompt);
            return status;
        }

        private static bool IsSiteCommand(SiteCommandProcessor processor, SftpSession session, string name)
        {
            foreach (SiteCommandInfo command in processor.GetSiteCommands(session))
            {
                foreach (string commandName in command.GetNames())
                {
                    if (string.Equals(commandName, name, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }
            return false;
        }
    }
}
