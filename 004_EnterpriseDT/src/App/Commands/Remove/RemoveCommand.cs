/*
 * Implements the shell's rm command. It resolves the argument to a virtual file through the
 * session and deletes it as a file or as a directory. When the session has a quota and the target
 * is in a data folder, it credits the freed space back to the quota. Every path ends by writing
 * the prompt. Failures return 1, while success and a missing operand return 0.
 */
using System;
using System.Text;
using App.Sessions;
using App.Shell;
using App.Terminal;
using VirtualFiles;
using EnterpriseDT.Util.Debug;

namespace App.Commands.Remove
{
	internal class RemoveCommand : ShellCommand
	{
		/// <summary>
		/// Class logger
		/// </summary>
		private Logger logger = Logger.GetLogger( "RmCommand" );
		private static string[] IMPLEMENTEDCOMMANDS = { "rm" };
	
		internal override string[] Aliases { get { return IMPLEMENTEDCOMMANDS; } }
		internal override string Description { get { return "delete files or directories"; } }
		internal override string Usage { get { return "rm target\n\nDelete a file or directory. The directory must be empty" ; } }

		
		internal override int Execute( string commandText, UnixShell commandChannel, SftpSession context )
		{
            // Intialise return code
			int returnCode = 0;

			// Get a new string builder
			StringBuilder fullOutput = new StringBuilder();
			
            // Get the target to remove
            string targetDir = GetArguments(commandText);

			// Make sure we have a target
			if ( targetDir.Length > 0 ) 
			{
				// Any exception from the lookup, the existence checks, the deletion or the quota
				// update lands in the catch below, which prints its message and returns 1.
				try 
				{
					VirtualFile resource = context.GetVirtualFile(targetDir);
					
					// Check if the target is an existing file
					if (resource.FileExists(context))
					{
                        // The size is measured before DeleteFile because the credit comes from the
                        // file about to disappear; when charge is false the size is never read.
                        bool charge = context.HasQuota() && context.IsDataFolder(resource);
                        long existingSpace = charge ? resource.Length(context) : 0;
						
                        // Delete existing file
                        resource.DeleteFile( context );
						
                        if (charge)
                        {
                            // The negated size releases space: for a 4096-byte file this calls
                            // ChangeQuota(-4096).
                            context.ChangeQuota(-existingSpace);
                        }

						returnCode = 0;
                        string returnMessage = String.Format( "rm: removed '{0}'", resource.Name );
						logger.Debug( returnMessage );
					}
					else if (resource.DirectoryExists(context))
					{
                        bool charge = context.HasQuota() && context.IsDataFolder(resource);
                        // For a directory the credit is the folder size from the session rather
                        // than a single file length, again taken before deletion.
                        long existingSpace = charge ? context.GetFolderSize(resource) : 0;
						resource.DeleteDirectory(context, false);
                        if (charge)
                        {
                            context.ChangeQuota(-existingSpace);
                        }
                        returnCode = 0;
                        string returnMessage = String.Format("rm: removed '{0}'", resource.Name);
						logger.Debug( returnMessage );
					} 
					else 
					{
                        returnCode = 1;
                        string returnMessage = String.Format("rm: cannot remove '{0}': No such file or directory", targetDir);
						logger.Error( returnMessage );
						fullOutput.Append( returnMessage );
						fullOutput.Append(commandChannel.GetNewLine());
						commandChannel.WriteOutput( fullOutput.ToString() );
					}
				} 
				catch (Exception fnfe)
				{
					returnCode = 1;
                    string returnMessage = String.Format("rm: cannot remove '{0}': {1}", targetDir, fnfe.Message);
					logger.Error( returnMessage );
					fullOutput.Append( returnMessage );
					fullOutput.Append(commandChannel.GetNewLine());
					commandChannel.WriteOutput( fullOutput.ToString() );
				}
			}
            else
            {
                // This path writes an error but leaves returnCode at 0.
                fullOutput.Append("rm: missing operand");
                fullOutput.Append(commandChannel.GetNewLine());
                commandChannel.WriteOutput(fullOutput.ToString());
            }

			// The prompt follows the output on every path, including errors, so the shell is ready
			// for the next command.
			commandChannel.WriteOutput( commandChannel.Prompt );
			return returnCode;
        }
	}
}
