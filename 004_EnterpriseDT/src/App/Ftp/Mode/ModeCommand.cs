/*
 * Handles MODE by upper-casing the argument and accepting only Z or S. Each sets or clears the
 * session's passive-mode flag and answers 200 with the mode echoed; anything else gets 501.
 * OptsCommand reuses the verb and the Z code to recognise its MODE Z options.
 */
using System;

namespace App.Ftp.Mode
{
using FtpServer.Commands;
using FtpReplies;
using FtpSessions;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;

    // Documented in http://en.wikipedia.org/wiki/List_of_FTP_commands
    internal class ModeCommand : FtpCommandBase
    {
        internal ModeCommand(Site site)
            : base(site)
        {
        }

        internal static readonly string ModeVerb = "MODE";
        internal static string[] Verbs = { ModeVerb };

        // Compressed (MODE Z) and stream modes
        internal static string CompressedModeCode = "Z";
        internal static string StreamModeCode = "S";

        //-----------------------------------------------------------------
        #region abstract BaseCommandHandler Members

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal override FtpReply Process(FtpSession session, string command, string argument)
        {
            // Upper-casing makes the match case-insensitive: 'z' becomes 'Z' and takes the first
            // branch.
            String mode = argument.ToUpper();

            if (mode == CompressedModeCode)
            {
                session.SetPassiveMode(true);
                return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_200_CommandOK, MessageID.ModeEnabled, mode);
            }
            if (mode == StreamModeCode)
            {
                session.SetPassiveMode(false);
                return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_200_CommandOK, MessageID.ModeEnabled, mode);
            }
            // The reply echoes the upper-cased text, so 'x' is reported as 'X', and the
            // passive-mode flag is left as it was.
            return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_501_SyntaxErrorInParameters, MessageID.ModeNotUnderstood, mode);
        }
        #endregion

    }
}
