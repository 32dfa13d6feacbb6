/*
 * Reports the user's disk usage and quota storage when the session has a quota, and a single
 * notice otherwise. Either way it writes the text, a newline and the prompt in one write, and it
 * always returns 0.
 */
using System.Text;

using App.Sessions;
using App.Shell;
using App.Terminal;
using EnterpriseDT.Util.Debug;

namespace App.Commands.Quota
{
	internal class QuotaCommand : ShellCommand
	{
		/// <summary>
		/// Class logger
		/// </summary>
		private Logger logger = Logger.GetLogger( "QuotaCommand" );

        private static string[] IMPLEMENTEDCOMMANDS = { "quota" };

        internal override string[] Aliases { get { return IMPLEMENTEDCOMMANDS; } }
        internal override string Description { get { return "display disk usage and limits"; } }
        internal override string Usage { get { return "quota\n\nDisplay the current user's disk usage and limits"; } }

        internal override int Execute(string commandText, UnixShell commandChannel, SftpSession context)
		{
			StringBuilder fullOutput = new StringBuilder();
			if (context.HasQuota())
			{
				// The custom format groups digits with the culture's separator, and the trailing 0
				// keeps a zero value visible. In an English culture, 1234567 prints as 1,234,567
				// and 0 prints as 0.
				fullOutput.AppendFormat("Used: {0:#,###,###,###,###,##0} bytes", context.CurrentDiskUsage());
				fullOutput.Append( commandChannel.GetNewLine() );
				fullOutput.AppendFormat("Available: {0:#,###,###,###,###,##0} bytes", context.QuotaStorage);
			}
			else
			{
				fullOutput.AppendFormat("No quota for this user");
			}

			int returnCode = 0;

			fullOutput.Append( commandChannel.GetNewLine() );
			fullOutput.Append( commandChannel.Prompt );
			commandChannel.WriteOutput( fullOutput.ToString() );

			return returnCode;
		}
	}
}
