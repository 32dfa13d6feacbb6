/*
 * Routes each FTP command line from a session to the command object registered for its verb and
 * returns that object's reply, or a 502 reply when nothing can handle it. The constructor fills
 * one verb-to-handler dictionary for the site, and Command then runs each line through a fixed
 * path: split off the verb, map an X-prefixed verb to its plain form, look it up, clone the
 * handler, then check it is enabled, check login, validate the session state and finally process.
 * The session's lock is held for that whole path, and the session's idle timer is paused while a
 * logged-in user's command runs. Welcome, STATStatus and SYSTStatus build the greeting and the
 * multi-line status and feature text from the same session, site and dictionary.
 */
using System;
using System.Collections.Generic;
using System.Text;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Config;
using FtpServer.Connections;
using FtpServer.Commands;
using FtpSessions;
using FtpReplies;
using LoginCommands;
using App.Ftp.Login;
using Ftp.Commands.PrintWorkingDirectory;
using Ftp.Commands.Cwd;
using Ftp.Commands.Cdup;
using Ftp.Commands.Quit;
using AllocationCommands;
using Ftp.Commands.Port;
using App.Ftp.Passive;
using App.Commands.Retrieve;
using FtpCommands.List;
using App.Ftp.Directories;
using Ftp.Commands.Lang;
using Ftp.Commands.Restart;
using Ftp.Commands.Feat;
using App.Commands.Size;
using App.Commands.Site;
using FtpCommands.Mdtm;
using FtpCommands.Mfmt;
using Ftp.Commands.Dele;
using Ftp.Commands.Rename;
using Ftp.Commands.RemoveDirectory;
using Ftp.Commands.Auth;
using Ftp.Commands.Protection;
using Ftp.Commands.ProtectionBufferSize;
using Ftp.Commands.Ccc;
using CrcCommands;
using App.Ftp.Mode;
using App.Ftp.Opts;
using App.Commands.Status;
using App.Ftp.Noop;
using TypeCommands;
using UploadCommands;
using SystemCommands;


namespace FtpCommandProcessing
{
	/// <summary>
	/// Manages the mapping of commands to processors.
	/// <para>
	/// When issued a command the FTP service will send this command
	/// to its FTP command processor which in turn will check the command against its 
	/// configured collection of commands. If the given command matches 
	/// then a copy of the matching command is used to process the command.
	/// If no member is found to execute the command then an appropriate
	/// not implemented response is sent back to the client.
	/// </para>
	/// </summary>
	internal class CommandProcessor
	{
		/// <summary>
		/// Logger object
		/// </summary>
		private static Logger log = Logger.GetLogger( "FTPCommandProcessor" );

		/// <summary>
		/// Dictionary of commands <command key, command object>
		/// </summary>
		private Dictionary<string, FtpCommandBase> commands;

		/// <summary>
		/// Session every command from this processor runs against; Welcome, ProductPrefix and
		/// Command all read it.
		/// </summary>
		private FtpSession session;
		/// <summary>
		/// Site the processor was built for; SYSTStatus reads its encoding from here, while the
		/// other methods reach the site through the session.
		/// </summary>
		private Site ownSite;
		
		/// <summary>
		/// Construct a harness around FTP commands
		/// </summary>
		/// <param name="site">Site</param>
		/// <param name="connection">Connection whose encoding is used for listings</param>   
		/// <param name="session">Session the commands run in</param>  
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal CommandProcessor(Site site, FtpConnection connection, 
            FtpSession session) 
		{
            // Uses the default case-sensitive comparer, and Command only looks up upper-cased
            // verbs, so a verb registered in lower case could never be matched.
            commands = new Dictionary<string, FtpCommandBase>();
            ownSite = site;

            // One handler instance is registered under every verb in its list, so aliases share a
            // single object and Command clones it on each call.
            AddCommands(UserCommand.CommandNames, new UserCommand(site));
            AddCommands(PasswordCommand.Verbs, new PasswordCommand(site));
            AddCommands(PrintWorkingDirectoryCommand.SupportedVerbs, new PrintWorkingDirectoryCommand(site));
            AddCommands(CwdCommand.CwdVerbs, new CwdCommand(site));
            AddCommands(CdupCommand.CdupVerbs, new CdupCommand(site));
            AddCommands(QuitCommand.SupportedVerbs, new QuitCommand(site));
            AddCommands(TypeCommand.TypeVerbs, new TypeCommand(site));
            AddCommands(NoopCommand.Verbs, new NoopCommand(site));
            AddCommands(AllocateCommand.CommandNames, new AllocateCommand(site));
            AddCommands(PortCommand.SupportedVerbs, new PortCommand(site));
            AddCommands(PassiveCommand.Verbs, new PassiveCommand(site));
            AddCommands(RetrieveCommand.Aliases, new RetrieveCommand(site));
            AddCommands(UploadCommand.UploadVerbs, new UploadCommand(site));
            // The listing command is the only one given the connection's encoding.
            AddCommands(ListCommand.Verbs, new ListCommand(site, connection.Encoding));
            AddCommands(MakeDirectoryCommand.Verbs, new MakeDirectoryCommand(site));
            AddCommands(LangCommand.LangVerbs, new LangCommand(site));
            AddCommands(RestartCommand.SupportedVerbs, new RestartCommand(site));
            // The feature command receives this processor itself, as the status command does
            // below.
            AddCommands(FeatCommand.FeatVerbs, new FeatCommand(site, this));
            AddCommands(SizeCommand.Aliases, new SizeCommand(site));
            AddCommands(SiteCommand.Aliases, new SiteCommand(site));
            AddCommands(MdtmCommand.Verbs, new MdtmCommand(site));
            AddCommands(MfmtCommand.Verbs, new MfmtCommand(site));
            AddCommands(SystemTypeCommand.SystVerbs, new SystemTypeCommand(site));
            AddCommands(DeleCommand.DeleVerbs, new DeleCommand(site));
            AddCommands(RenameCommand.SupportedVerbs, new RenameCommand(site));
            AddCommands(RemoveDirectoryCommand.SupportedVerbs, new RemoveDirectoryCommand(site));
            AddCommands(AuthCommand.AuthVerbs, new AuthCommand(site));
            AddCommands(ProtectionLevelCommand.SupportedVerbs, new ProtectionLevelCommand(site));
            AddCommands(ProtectionBufferSizeCommand.SupportedVerbs, new ProtectionBufferSizeCommand(site));
            AddCommands(CccCommand.CccVerbs, new CccCommand(site));
            AddCommands(CrcCommand.CommandNames, new CrcCommand(site));
            AddCommands(ModeCommand.Verbs, new ModeCommand(site));
            AddCommands(OptsCommand.Verbs, new OptsCommand(site));
            AddCommands(StatusCommand.Aliases, new StatusCommand(site, this));
            // Assigned only after every command is registered, so the session is still null for
            // the whole time the command constructors run.
            this.session = session;
        }

		/// <summary>
		/// Clear all the installed commands
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ClearCommands() 
		{
			// Afterwards every call to Command answers 502 not implemented, and SYSTStatus can
			// report at most the UTF8 line.
			commands.Clear();
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddCommands(string[] commandList, FtpCommandBase handler)
        {
            // A verb that appears in two lists makes Dictionary.Add throw, which fails the whole
            // constructor.
            foreach (string command in commandList)
            {
                commands.Add(command, handler);
            }
        }

        /// <summary>
		/// Create the 220 Response to greet the client
		/// </summary>
		/// <returns>The greeting reply</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal FtpReply Welcome() 
		{
			// Clients normally start at AwaitUser; the greeting's state becomes AwaitAuth only
			// when plain FTP is disabled for the site and the connection is not implicit SSL.
			CommandState ftpState = CommandState.AwaitUser;
			if ( !session.Site.FTPConfiguration.FTPEnabled && 
                !session.FTPConnection.IsImplicitSsl()) 
			{
				ftpState = CommandState.AwaitAuth;
			}

            FtpReply response = null;
			// With the product version hidden, the greeting carries only the configured welcome
			// message; otherwise the server name and version are added as two more arguments.
			if (session.Site.FTPConfiguration.HideProductVersion) 
			{
                response = new FtpReply(session.Site.Server.GetMessageTranslator(),
                    ftpState, FTPResponseCode.C_220_ServiceReady,
                    MessageID.WelcomeNoProductVersion,
                    new object[] { session.Site.FTPConfiguration.WelcomeMessage });
			} 
            else 
			{
                response = new FtpReply(session.Site.Server.GetMessageTranslator(),
                    ftpState, FTPResponseCode.C_220_ServiceReady,
                    MessageID.Welcome,
                    new object[] { session.Site.FTPConfiguration.WelcomeMessage, 
                        Server.ServerName, 
                        Server.ServerVersion });
			}
            response.SetCodeRepeated(true);
            return response;
		} 
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string ProductPrefix() 
		{
			// Includes the trailing space so callers can prepend the result directly: a server
			// named "Srv" gives "Srv ", and hidden mode gives an empty prefix.
			return session.Site.FTPConfiguration.HideProductVersion ? 
					"" : Server.ServerName + " ";
		}


        /// <summary>
        /// Status response 
        /// </summary>
        /// <param name="currentState">Session</param>
        /// <returns>Current status message</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal string STATStatus(FtpSession currentState) 
		{

			// The block starts with CRLF, and every line after it is indented five spaces and ends
			// with CRLF.
			StringBuilder response = new StringBuilder("\r\n");

			response.Append("     ").Append("Logged in user: ").
                Append(currentState.UserName).Append("\r\n");

            // Binary or ASCII is the session's TYPE setting.
            response.Append("     ").Append("TYPE: ").
                Append(currentState.IsCommandBusy() ? "Binary" : "ASCII").
                Append("; FORM: NONPRINT; STRUcture: FILE; transfer MODE: STREAM").
                Append("\r\n");

            // Reports "open" only in the Transferring state; every other state,
            // AwaitPassiveTransfer included, shows "none".
            response.Append("     ").Append("Data connection: ").Append(
				currentState.GetState() == CommandState.Transferring ? "open" : "none").Append("\r\n");

			return response.ToString();
		} 

		/// <summary>
		/// Lists the extra arguments of the enabled commands, plus UTF8
		/// when the site uses UTF-8 encoding
		/// </summary>
		/// <returns>The feature lines</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string SYSTStatus() 
		{
            // Same layout as STATStatus: a leading CRLF, then one line per feature, each indented
            // by a single space.
            StringBuilder response = new StringBuilder("\r\n");
            // Values holds one entry per registered verb, so a handler registered under three
            // verbs has its extra arguments appended three times.
            foreach (FtpCommandBase o in commands.Values)
            {
                if (o.IsEnabled() && o.GetExtraArguments().Length > 0)
                {
                    foreach (string s in o.GetExtraArguments())
                    {
                        response.Append(" ").Append(s);
                        response.Append("\r\n");
                    }
                }
            }

            Encoding encoding = ownSite.FTPConfiguration.Encoding;
            // Compares encoding names rather than instances, so any UTF-8 encoding object, with or
            // without a byte order mark, adds the UTF8 line.
            if (encoding.EncodingName == Encoding.UTF8.EncodingName)
            {
                response.Append(" ").Append("UTF8").Append("\r\n");
            }
            return response.ToString();


		}

        /// <summary>
        /// Find the command object associated with the passed command and 
        /// calls its Process method to deal with the request
        /// </summary>
        /// <param name="command">FTP command</param>
        /// <returns>A response from running the command</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal FtpReply Command(string command)
        {
            // The lock is held through parsing, the checks and Process, and it is released by
            // Dispose on every return path.
            using (session.AcquireLock())
            {
                // A blank or whitespace-only line gets 502 with an empty argument and never
                // reaches lookup.
                if (command.Trim().Length == 0)
                {
                    return new FtpReply(
                        ownSite.Server.GetMessageTranslator(),
                        session.GetState(), FTPResponseCode.C_502_CommandNotImplemented,
                        MessageID.NoCommand, new object[] { "" });
                }

                String param = null;
                // The line is split only at the first space, so "STOR my file.txt" gives the verb
                // "STOR" and the parameter "my file.txt", and "NOOP" leaves the parameter null.
                int split = command.IndexOf(' ');
                String upperCase;

                // A line that starts with a space gives a split of 0, so the whole line is taken
                // as the verb and will not match any command.
                if (split > 0)
                {
                    upperCase = command.Substring(0, split).ToUpper();
                    param = command.Substring(split + 1);
                }
                else
                {
                    upperCase = command;
                }

                // This is the standard operation in that the client sends an 
                // X<command> and it is fulfilled by the appropriate 
                // <command>. This was standard practice for many 
                // implementations prior to RFC 959 whereby the X commands 
                // were replaced by standard commands without the X.
                if (upperCase[0] == 'X' && !commands.ContainsKey(upperCase))
                {
                    upperCase = upperCase.Substring(1);
                }

                // A verb without a parameter has not been upper-cased before this point.
                upperCase = upperCase.ToUpper();

                if (commands.ContainsKey(upperCase))
                {
                    FtpCommandBase thingToDo = commands[upperCase];

                    // Every check and Process run on this clone rather than on the dictionary's
                    // shared instance.
                    FtpCommandBase usersCopyOfCommand = (FtpCommandBase)thingToDo.Clone();

                    if (usersCopyOfCommand.IsEnabled())
                    {
                        try
                        {
                            // The idle timer is paused only for a user who was already logged in;
                            // the finally block below decides whether it restarts.
                            if (session.IsLoggedIn())
                            {
                                session.StopIdleTimer();
                            }

                            // A non-null reply means this command needs a login the session lacks,
                            // and the reply is returned without state validation or processing.
                            FtpReply response = usersCopyOfCommand.RequireLogin(session.IsLoggedIn(), upperCase);
                            if (response != null)
                            {
                                return response;
                            }

                            // A null reply from ValidateState means the current state allows the
                            // command.
                            response = usersCopyOfCommand.ValidateState(session.GetState(), upperCase);
                            if (response == null)
                            {
                                response = usersCopyOfCommand.Process(session, upperCase, param);
                            }
                            else if ((session.GetState() == CommandState.Transferring) || (session.GetState() == CommandState.AwaitPassiveTransfer))
                            {
                                // When the command is rejected mid-transfer or while waiting for a
                                // passive connection, the transfer resources are released before
                                // the rejection reply is returned.
                                session.ReleaseTransferResources();
                            }
                            return response;
                        }
                        finally
                        {
                            // Runs on every return from the try block. A successful PASS therefore
                            // starts the timer even though it was not stopped at the top, because
                            // the session is logged in by now.
                            if (!session.FTPConnection.IsClosed() &&
                                session.IsLoggedIn() && !usersCopyOfCommand.TransferringData())
                            {
                                session.StartIdleTimer();
                            }
                        }
                    }
                    else
                    {
                        // The command exists but is disabled, so the reply is 502 NotEnabled
                        // naming the upper-cased verb.
                        log.Debug("Command " + command + " not enabled");
                        return new FtpReply(ownSite.Server.GetMessageTranslator(),
                            session.GetState(), FTPResponseCode.C_502_CommandNotImplemented,
                            MessageID.NotEnabled, new object[] { upperCase });
                    }
                }

                log.Debug("Command " + command + " not implemented");

                // Reached only when no registered verb matches, even after the X prefix is
                // dropped; the reply names the upper-cased verb.
                return new FtpReply(ownSite.Server.GetMessageTranslator(),
                    session.GetState(), FTPResponseCode.C_502_CommandNotImplemented,
                    MessageID.NotImplemented, new object[] { upperCase });
            }
        } 
    }
}
