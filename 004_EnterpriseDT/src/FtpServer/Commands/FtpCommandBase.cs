/*
 * Base class for FTP command handlers: each instance holds its site, whether login is required,
 * and the session states in which the command is accepted, and subclasses supply the actual work
 * in Process. RequireLogin and ValidateState are independent checks that return null when they
 * pass, or a finished error reply the caller can send instead of processing. Every reply is built
 * through the CreateResponse overloads, which fetch the message translator from the site's server
 * at the time of the call. Clone makes a shallow copy, so the site and both arrays are shared with
 * the original.
 */
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Util.Debug;
using System;
using System.Runtime.CompilerServices;

namespace FtpServer.Commands
{
	abstract class FtpCommandBase : ICloneable
	{

		private Logger logger;

		protected Site site;

		protected bool requiresLogin;

		/// <summary>
		/// States in which ValidateState accepts the command, taken straight from the constructor's
		/// params. If the array is empty, every state is rejected.
		/// </summary>
		protected CommandState[] validStates;

		private bool enabled;

		/// <summary>
		/// Starts as an empty array rather than null, so GetExtraArguments has something to return
		/// until a subclass fills it.
		/// </summary>
		protected string[] extraArguments;

		private bool optionFlag;

		internal abstract FtpReplies.FtpReply Process(FtpSessions.FtpSession session, string command, string arguments);

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal FtpCommandBase(Site site, bool requiresLogin, params CommandState[] validStates)
		{
			logger = Logger.GetLogger("FTPCommand");
			enabled = true;
			extraArguments = new string[0];
			this.site = site;
			this.requiresLogin = requiresLogin;
			this.validStates = validStates;
		}

		/// <summary>
		/// A logged-in command that may come before a data transfer's command.
		/// </summary>
		internal FtpCommandBase(Site site)
			: this(site, true, CommandState.AwaitCommand, CommandState.AwaitPassiveTransfer, CommandState.AwaitActiveTransfer)
		{
		}

		/// <summary>
		/// Whether the command left a data transfer running, which holds off the idle timeout.
		/// </summary>
		internal virtual bool TransferringData()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual bool IsEnabled()
		{
			return enabled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual void SetEnabled(bool value)
		{
			enabled = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual bool RequiresLogin()
		{
			return requiresLogin;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual CommandState[] GetValidStates()
		{
			return validStates;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual bool IsOptionSet()
		{
			return optionFlag;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual void SetOption(bool value)
		{
			optionFlag = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string[] GetExtraArguments()
		{
			return extraArguments;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected Messages.IMessageTranslator GetServerContext()
		{
			return site.Server.GetMessageTranslator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual FtpReplies.FtpReply RequireLogin(bool loggedIn, string command)
		{
			// A command built with requiresLogin false passes here whatever loggedIn is.
			if (requiresLogin && !loggedIn)
			{
				logger.Error("Must be logged in to execute command {0}", null, new object[]
				{
					command
				});
				// The 530 reply also sets the session state to AwaitUser, so the client is
				// expected to start the login sequence again.
				return CreateResponse(CommandState.AwaitUser, FTPResponseCode.C_530_NotLoggedIn, MessageID.PleaseLogin, new object[0]);
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual FtpReplies.FtpReply ValidateState(CommandState state, string command)
		{
			// Linear match against the allowed states. For example, with the single-argument
			// constructor's three states, a command arriving in AwaitUser matches none of them and
			// falls through to the rejection below.
			foreach (CommandState commandState in validStates)
			{
				if (commandState == state)
				{
					return null;
				}
			}
			logger.Error("Cannot accept command {0} when in state {1}", null, new object[]
			{
				command,
				state
			});
			// An out-of-sequence command gets a 500 reply carrying the command name, and the state
			// returns to AwaitCommand.
			return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_500_SyntaxErrorCommandUnrecognized, MessageID.OutOfSequence, new object[]
			{
				command
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual object Clone()
		{
			// The bool flags are copied by value, so SetEnabled or SetOption on a clone leaves the
			// original unchanged. The validStates and extraArguments arrays are the same objects
			// in both copies.
			return MemberwiseClone();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FtpReplies.FtpReply CreateResponse(CommandState commandState, FTPResponseCode responseCode, MessageID messageID, params object[] messageArgs)
		{
			return new FtpReplies.FtpReply(site.Server.GetMessageTranslator(), commandState, responseCode, messageID, messageArgs);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FtpReplies.FtpReply CreateResponse(CommandState commandState, FTPResponseCode fTPResponseCode, bool disconnect, MessageID messageID, params object[] messageArgs)
		{
			return new FtpReplies.FtpReply(site.Server.GetMessageTranslator(), commandState, fTPResponseCode, disconnect, messageID, messageArgs);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FtpReplies.FtpReply CreateSecureResponse(CommandState commandState, FTPResponseCode responseCode, bool disconnect, SecurityAction securityAction, MessageID messageID, params object[] messageArgs)
		{
			return new FtpReplies.FtpReply(site.Server.GetMessageTranslator(), commandState, responseCode, disconnect, securityAction, messageID, messageArgs);
		}
	}
}
