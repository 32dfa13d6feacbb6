/*
 * A Unix-style shell whose help output covers both its own registered shell commands and site
 * commands supplied through the server's plug-in manager. DescribeCommands merges the aliases of
 * every registered command with the names of every site command, sorts them and writes one
 * "name<TAB>description" line each. GetCommandHelp looks up a single name, trying registered
 * commands first, then site commands, and otherwise returns an "Unknown command" line. Each
 * site-command lookup builds a new SiteCommandProcessor from the current Context, so the list
 * reflects whatever the plug-ins report at that moment. RegisterCommands supplies the command set
 * that Commands is later read from.
 */
namespace CommandHelp {
    using System;
    using System.Collections.Generic;
    using System.Text;

    using App.Terminal;
    using App.Sessions;
    using App.Shell;
    using App.Commands.Quit;
    using SiteCommandProcessing;
    using ShellSiteCommands;
    using ShellHelpCommands;

    /// <summary>
    /// Both constructors only forward to UnixShell; the two-argument form fixes the base flags to
    /// true and false.
    /// </summary>
    internal class HelpCommand : UnixShell {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal HelpCommand(SshServerChannels.SshServerChannel channel, SftpSession session)
            : base(channel, session, true, false) {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal HelpCommand(SshServerChannels.SshServerChannel channel, SftpSession session, System.Boolean first, System.Boolean second)
            : base(channel, session, first, second) {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override string DescribeCommands() {
            StringBuilder text = new StringBuilder();
            // Gathers display names without duplicates; Contains is a linear search, so a name
            // shared by several commands appears once.
            List<string> names = new List<string>();
            foreach (ShellCommand command in Commands.Values) {
                // Aliases, not dictionary keys, are listed, so every alias of a command gets its
                // own line.
                foreach (String alias in command.Aliases) {
                    if (!names.Contains(alias)) {
                        names.Add(alias);
                    }
                }
            }

            SiteCommandProcessor processor = new SiteCommandProcessor(Context.Site.Server.PlugInManager);
            SiteCommandModels.SiteCommandInfo[] siteCommands = processor.GetSiteCommands(Context);
            Dictionary<string, SiteCommandModels.SiteCommandInfo> siteCommandsByName = new Dictionary<string, SiteCommandModels.SiteCommandInfo>();
            foreach (SiteCommandModels.SiteCommandInfo siteCommand in siteCommands) {
                // A site command with several names contributes one line per name.
                foreach (string siteName in siteCommand.GetNames()) {
                    if (!names.Contains(siteName)) {
                        names.Add(siteName);
                    }

                    // Indexer assignment means a later site command reporting the same name
                    // replaces the earlier one in this lookup.
                    siteCommandsByName[siteName] = siteCommand;
                }
            }

            // Sorting with the default string comparer merges shell and site names into one
            // ordered list.
            names.Sort();

            foreach (String commandName in names) {
                text.Append(commandName);
                text.Append("\t");
                string description = "";
                // A registered command wins over a site command of the same name. A name found in
                // neither lookup, such as an alias that is not itself a key of Commands, keeps the
                // empty description, so its line ends with the tab.
                if (Commands.ContainsKey(commandName)) {
                    description = Commands[commandName].Description;
                } else if (siteCommandsByName.ContainsKey(commandName)) {
                    description = siteCommandsByName[commandName].GetHelpText();
                }

                text.Append(description);
                text.Append(GetNewLine());
            }

            return text.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private String GetSiteCommandHelp(String command) {
            // Scans site commands in the order GetSiteCommands returns them and returns the help
            // of the first whose name equals the argument exactly; null signals that no site
            // command matched.
            SiteCommandProcessor processor = new SiteCommandProcessor(Context.Site.Server.PlugInManager);
            SiteCommandModels.SiteCommandInfo[] siteCommands = processor.GetSiteCommands(Context);
            foreach (SiteCommandModels.SiteCommandInfo siteCommand in siteCommands) {
                foreach (string name in siteCommand.GetNames()) {
                    if (name.Equals(command)) {
                        return siteCommand.GetHelpText();
                    }
                }
            }

            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal override string GetCommandHelp(String command) {
            StringBuilder help = new StringBuilder();
            // Registered commands report their Usage text, while site commands report their help
            // text.
            if (Commands.ContainsKey(command)) {
                ShellCommand shellCommand = Commands[command];
                help.Append(shellCommand.Usage);
                help.Append(GetNewLine());
            } else {
                string siteHelp = GetSiteCommandHelp(command);
                if (siteHelp != null) {
                    help.Append(siteHelp);
                    help.Append(GetNewLine());
                } else {
                    // An unknown name still yields an ordinary help string ending in a newline,
                    // not an error.
                    help.Append("Unknown command '" + command + "'");
                    help.Append(GetNewLine());
                }
            }

            return help.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void RegisterCommands() {
            // ShellSiteCommand is installed as DefaultCommand rather than registered, so it has no
            // aliases and is not listed by DescribeCommands; only QuitCommand and ShellHelpCommand
            // contribute registered names.
            DefaultCommand = new ShellSiteCommand();
            RegisterCommand(new QuitCommand());
            RegisterCommand(new ShellHelpCommand());
        }
    }
}
