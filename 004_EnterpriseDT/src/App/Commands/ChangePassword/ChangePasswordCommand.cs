/*
 * Runs the passwd dialogue as a four-state machine held in curState and newHash, so one instance
 * answers several calls to Execute, each carrying one typed line. The first call refuses Windows
 * users; otherwise it makes this command the shell's active command and asks for the current
 * password. The next calls verify that password, hash the new one, and check the retyped text
 * against that hash. On a match the new hash is written into the user's config row and committed.
 * Every path that ends the dialogue calls Reset, and every path that set the active command clears
 * it again.
 */
using System;

using System.Text;

using App.Sessions;
using App.Shell;
using App.Terminal;
using EnterpriseDT.Net.FtpServer.Auth;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Util.Debug;


namespace App.Commands.ChangePassword
{
    internal class ChangePasswordCommand : ShellCommand
    {
        /// <summary>
        /// Class logger
        /// </summary>
        private Logger logger = Logger.GetLogger("PasswdCommand");

        private static string[] IMPLEMENTEDCOMMANDS = { "passwd" };

        /// <summary>
        /// States of operation for this command
        /// </summary>
        private enum PasswordState
        {
            /// <summary>
            /// The initial state
            /// </summary>
            Start,
            /// <summary>
            /// Check current password
            /// </summary>
            PromptNew,
            /// <summary>
            /// Ask for new password
            /// </summary>
            RepromptNew,
            /// <summary>
            /// Change current password
            /// </summary>
            ChangePwd }

        /// <summary>
        /// The current state for this command
        /// </summary>
        private PasswordState curState = PasswordState.Start;

        /// <summary>
        /// Holds a newly generated password hash
        /// </summary>
        private string newHash = null;

        internal override string[] Aliases { get { return IMPLEMENTEDCOMMANDS; } }
        internal override string Description { get { return "change user password"; } }
        internal override string Usage { get { return "passwd\n\nChange the current user's password"; } }

        /// <summary>
        /// Returns the dialogue to its first state and drops any pending hash, so a later passwd
        /// starts again at the current-password prompt.
        /// </summary>
        internal override void Reset()
        {
            this.curState = PasswordState.Start;
            this.newHash = null;
        }

        internal override int Execute(string commandText, UnixShell commandChannel, SftpSession context)
		{
			int returnCode = 0;

			// Reset input echoing
			commandChannel.SetEchoInput(true);

			StringBuilder fullOutput = new StringBuilder();

			// Echo was switched on above. Each state that asks for a secret turns it off only
			// after writing its prompt, so every path that ends the dialogue leaves echo on.
			switch (this.curState)
			{
				// Ask for the user's current password  
				case PasswordState.Start:
					// Cant change passwords for windows users
					if ( context.User.IsWindowsUser() )
					{
						fullOutput.Append("Passwords cannot be changed for Windows users").Append(commandChannel.GetNewLine());
						commandChannel.WriteOutput( fullOutput.ToString() );
						commandChannel.WriteOutput( commandChannel.Prompt );
						Reset();
					}
					else
					{
						// The later states read commandText as a password line. They rely on the
						// shell calling Execute again on this same instance while it is the active
						// command.
						commandChannel.SetActiveCommand( this );
						fullOutput.Append("Changing password for user ").Append(context.UserName).Append(commandChannel.GetNewLine()).Append("Current password: ");
						this.curState = PasswordState.PromptNew;
						commandChannel.WriteOutput( fullOutput.ToString() );
						commandChannel.SetEchoInput(false);
					}
					break;
				// Check the current password
				case PasswordState.PromptNew:
					string userPassword = commandText;
					// The user ID string is passed as the second argument here and again when the
					// new hash is created and checked. All three calls must use the same value.
					if ( SaltedMd5PasswordCreator.VerifyHash( context.User.PasswordHash,
						context.User.UserID.ToString(), userPassword )	)
					{
						fullOutput.Append("Enter new password: ");
						commandChannel.WriteOutput( fullOutput.ToString() );
						commandChannel.SetEchoInput(false);
                        this.curState = PasswordState.RepromptNew;
					}
					else
					{
						// A wrong current password ends the dialogue at once, with no retry.
						Reset();
						commandChannel.SetActiveCommand( null );
						fullOutput.Append("Wrong password").Append(commandChannel.GetNewLine());
						commandChannel.WriteOutput( fullOutput.ToString() );
						commandChannel.WriteOutput( commandChannel.Prompt );
					}
					break;
				// Ask for the new password again
				case PasswordState.RepromptNew:
					string userPassword2 = commandText;
                    // Only the hash of the first new entry is kept, and the retype step is checked
                    // against it.
                    this.newHash = SaltedMd5PasswordCreator.CreateHash(context.User.UserID.ToString(), userPassword2);
                    // Both hashes are upper-cased before comparing, so letter case in the stored
                    // hash does not matter. For example, typing the current password again gives
                    // an equal hash and is refused.
                    if (this.newHash.ToUpper() == context.User.PasswordHash.ToUpper())
					{
						Reset();
						commandChannel.SetActiveCommand( null );
						fullOutput.Append("New password must be different to existing password").Append(commandChannel.GetNewLine());
						commandChannel.WriteOutput( fullOutput.ToString() );
						commandChannel.WriteOutput( commandChannel.Prompt );
					}
					else
					{
						fullOutput.Append("Retype new password: ");
						commandChannel.WriteOutput( fullOutput.ToString() );
						commandChannel.SetEchoInput(false);
						this.curState = PasswordState.ChangePwd;
					}
					break;
				// Change password for user, commit to backend, echo success or failure
				case PasswordState.ChangePwd:
					string userPassword3 = commandText;
                    // Verifying the retyped text against newHash confirms that both entries match
                    // without the first entry being kept in plain text.
                    if (SaltedMd5PasswordCreator.VerifyHash(this.newHash, context.User.UserID.ToString(), userPassword3))
					{
						// If success, save the new hash
						ConfigDataSet configSet = context.Site.Server.GetConfigSet();
						string filter = string.Format( "UserName='{0}'", ConfigDataSet.Escape(context.User.UserName) );
						ConfigDataSet.UserRow[] rows = (ConfigDataSet.UserRow[])configSet.User.Select( filter );

						// Exactly one matching row is required. Zero or several matches fall
						// through to the failure message and nothing is saved.
						if ( rows.Length == 1 ) 
						{
							ConfigDataSet.UserRow thisUser = rows[0];
							// Update the in memory config file
							thisUser.PasswordHash = this.newHash;

							try
							{
                                // The row's hash was already changed in memory before this call.
                                // An exception here only changes the message shown; the in-memory
                                // value stays updated.
                                context.Site.Server.ConfigStore.CommitAsync( true );
								fullOutput.Append("Password changed successfully").Append(commandChannel.GetNewLine());
							}
							catch ( Exception ex )
							{
								logger.Error( "Failed to save configuration: {0} ({1})",
									ex, context.Site.Server.GetConfigSet().GetErrors() );
								fullOutput.Append("Failed to change password").Append(commandChannel.GetNewLine());
							}
						} 
						else 
						{
							// Massively fudged up
							logger.Error( "User {0} not found", null, context.User.UserName );
							fullOutput.Append("Failed to change password").Append(commandChannel.GetNewLine());
						}

						commandChannel.WriteOutput( fullOutput.ToString() );
						commandChannel.WriteOutput( commandChannel.Prompt );
					}
					else
					{
						this.curState = PasswordState.Start;
						fullOutput.Append("Password mismatch. Failed to change password").Append(commandChannel.GetNewLine());
						commandChannel.WriteOutput( fullOutput.ToString() );
						commandChannel.WriteOutput( commandChannel.Prompt );
					}
					// Both outcomes of the final state end the dialogue here, clearing newHash and
					// releasing the active command.
					Reset();
					commandChannel.SetActiveCommand( null );
					break;
				default:
					break;
			}

			// returnCode is never changed after it is set, so every state reports 0, failures
			// included.
			return returnCode;
		}
	}
}
