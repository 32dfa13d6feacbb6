using System;
using System.Text;
using App.Sessions;
using App.Shell;
using App.Terminal;
using VirtualFiles;
using EnterpriseDT.Util.Debug;

namespace ShellCopyCommands
{
	internal class CpCommand : ShellCommand
	{
		/// <summary>
		/// Class logger
		/// </summary>
		private Logger logger = Logger.GetLogger( "CpCommand" );

        private static string[] IMPLEMENTEDCOMMANDS = { "cp" };

		internal override string[] Aliases { get { return IMPLEMENTEDCOMMANDS; } }
		internal override string Description { get { return "copy a file"; } }
		internal override string Usage { get { return "cp source target\n\nCopy a file to a target file or into a directory. Use quotes around all names if they include spaces"; } }
	
		internal override int Execute( string commandText, UnixShell commandChannel, SftpSession context )
		{
			// Intialise return code
			int returnCode = 0;

			// Get a new string builder
			StringBuilder fullOutput = new StringBuilder();
			
			string paramString = GetArguments( commandText );

			if ( paramString.Length == 0 )
			{
				returnCode = 1;
				fullOutput.Append( "cp: missing file operand" );
				fullOutput.Append( commandChannel.GetNewLine() );		
				commandChannel.WriteOutput( fullOutput.ToString() );
			}
			else
			{
				string source = "";
				string target = "";

				// Now here we try to get the split the file params up
				if ( paramString.IndexOf( '\'' ) >= 0 || 
                     paramString.IndexOf( '"'  ) >= 0 )
				{
					// We just assume that they are using quotes to sperate the
					// source from the target, we assume the first two quote
					// delimited names are the ones we're after
					string[] splitter = paramString.Split( new Char[]{ '\'', '"' }, 
                        StringSplitOptions.RemoveEmptyEntries );

                    // Drop the blank entries left between the quoted names
                    splitter = RemoveBlankEntries(splitter);

					if ( splitter.Length < 2 )
					{
						returnCode = 1;
						fullOutput.Append( "cp: missing file operand" );
						fullOutput.Append( commandChannel.GetNewLine() );		
						commandChannel.WriteOutput( fullOutput.ToString() );
					}
					else
					{
						// Get the relevant parts
						source = splitter[0].Trim();
						target = splitter[1].Trim();
					}
				}
				else
				{
					// The string should have no white space in and as such
					// just assume that we should split on the first
					// whitespace that we get to
					int firstWhiteSpace = 0;
					if ( (firstWhiteSpace = paramString.IndexOf( ' ' )) > 0 )
					{
						// Get the relevant parts
						source = paramString.Substring( 0, firstWhiteSpace ).Trim();
						target = paramString.Substring( firstWhiteSpace ).Trim();
					}
					else
					{
						returnCode = 1;
						fullOutput.Append( "cp: missing file operand" );
						fullOutput.Append( commandChannel.GetNewLine() );		
						commandChannel.WriteOutput( fullOutput.ToString() );
					}
				}

				if ( returnCode != 0 )
				{
					commandChannel.WriteOutput( commandChannel.Prompt );
					return returnCode;
				}

				try
				{
					VirtualFile srcRes = context.GetVirtualFile( source );
					if (!srcRes.FileExists(context) && !srcRes.DirectoryExists(context))
					{
						returnCode = 1;
                        string returnMessage = String.Format("cp: cannot stat '{0}': No such file or directory", srcRes.Name);
						logger.Error( returnMessage );
						fullOutput.Append( returnMessage );
						fullOutput.Append( commandChannel.GetNewLine() );		
						commandChannel.WriteOutput( fullOutput.ToString() );
					}
					else 
					{
						VirtualFile destRes = context.GetVirtualFile( target );
						if ( destRes.DirectoryExists(context) )
						{
							destRes = destRes.NewChild(context, srcRes.Name);
						}

                        // A copy that does not fit the quota is refused before it is made, and
                        // one that fails gives back what it was counted
                        long counted = 0;
                        if (context.HasQuota() && context.IsDataFolder(destRes))
                        {
                            counted = srcRes.Length(context);
                            context.ReserveQuota(counted);
                        }

                        try
                        {
                            srcRes.CopyTo( context, destRes );
                        }
                        catch
                        {
                            if (counted != 0)
                                context.ChangeQuota(-counted);
                            throw;
                        }
                        returnCode = 0;
						string returnMessage = String.Format("cp: copied '{0}' to {1}", source, target  );
						logger.Debug( returnMessage );
					}
				}
				catch (Exception ex)
				{
					returnCode = 1;
					string returnMessage = String.Format( "cp: cannot copy '{0}' to {1}: {2}", 
						source, target, ex.Message );
					logger.Error( returnMessage );
					fullOutput.Append( returnMessage );
					fullOutput.Append( commandChannel.GetNewLine() );	
					commandChannel.WriteOutput( fullOutput.ToString() );
				}
			}

			commandChannel.WriteOutput( commandChannel.Prompt );
			return returnCode;
		}	 
	}
}
