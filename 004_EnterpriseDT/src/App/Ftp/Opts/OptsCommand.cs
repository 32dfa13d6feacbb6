/*
 * Handles OPTS by splitting the upper-cased argument into whitespace-separated words and
 * supporting two forms. UTF8 ON or OFF switches the control connection's encoding, and MODE Z
 * LEVEL n checks n against 0 to 9 and stores it on the session. Every other shape, including a
 * wrong word count, answers 501 and leaves the session in AwaitCommand. The constructor lists the
 * same states as NoopCommand except Rename.
 */
using System;

namespace App.Ftp.Opts
{
using FtpServer.Commands;
using FtpReplies;
using FtpSessions;
using App.Ftp.Mode;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;

    // Documented in http://en.wikipedia.org/wiki/List_of_FTP_commands
    internal class OptsCommand : FtpCommandBase
    {
        internal OptsCommand(Site site)
            : base(site, false, CommandState.AwaitUser, CommandState.AwaitAuth, CommandState.PromptForSecureConnection, CommandState.AwaitPassword, CommandState.AwaitCommand, CommandState.AwaitPassiveTransfer, CommandState.AwaitActiveTransfer)
        {
        }

        private Logger log = Logger.GetLogger("OPTSCommand");

        internal static readonly string OptsVerb = "OPTS";
        internal static string[] Verbs = { OptsVerb };

        internal static string Utf8Option = "UTF8";
        internal static string OnValue = "ON";
        internal static string OffValue = "OFF";
        internal static string LevelOption = "LEVEL";

        // MODE Z compression option
        internal static string CompressionOptionName = OptsVerb + " " + App.Ftp.Mode.ModeCommand.ModeVerb + " " + App.Ftp.Mode.ModeCommand.CompressedModeCode;
        /// <summary>
        /// CompressionOptionName above builds to 'OPTS MODE Z' from ModeCommand's constants; levels
        /// are bounded inclusively by these two values.
        /// </summary>
        internal static int MinCompressionLevel = 0x00;
        internal static int MaxCompressionLevel = 0x09;

        //-----------------------------------------------------------------
        #region abstract BaseCommandHandler Members

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal override FtpReply Process(FtpSession session, string command, string argument)
        {
            // Parameter is case-insensitive
            String[] options = argument.ToUpper().Split((char[])null);

            // A null separator splits on whitespace without dropping empty entries, so 'MODE Z
            // LEVEL 5' gives four words, while a doubled space adds an empty word and fails the
            // length checks. An empty argument yields one empty word and falls through to the
            // final 501.
            if (options[0] == Utf8Option && options.Length == 2)
            {
                // Set UTF-8 (codepage 65001) encoding
                if (options[1] == OnValue)
                {
                    session.FTPConnection.Encoding = System.Text.Encoding.UTF8;
                    log.Debug("Forcing encoding to UTF8");
                    return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_200_CommandOK, MessageID.OptsUTF8On);
                }
                // Set to server default encoding
                if (options[1] == OffValue)
                {
                    // OFF restores the site's configured encoding rather than a fixed one, and the
                    // reply names that encoding.
                    System.Text.Encoding encoding = session.Site.FTPConfiguration.Encoding;
                    session.FTPConnection.Encoding = encoding;
                    log.Debug("Setting encoding to server default (" + encoding.EncodingName + ")");
                    return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_200_CommandOK, MessageID.OptsUTF8Off, encoding.EncodingName);
                }
                // UTF8 followed by any other value, such as 'UTF8 MAYBE', is recognised but
                // rejected.
                return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_501_SyntaxErrorInParameters, MessageID.OptsNotUnderstood);

            }
            else if (options[0] == ModeCommand.ModeVerb && options.Length == 4 && options[1] == ModeCommand.CompressedModeCode)
            {
                // MODE Z
                if (options[2] == LevelOption)
                {
                    try
                    {
                        // A non-numeric level makes int.Parse throw, and the catch below turns
                        // that into the same OptsInvalid reply; '12' parses but fails the range
                        // test because 12 > 9.
                        int level = int.Parse(options[3]);
                        if (level > MaxCompressionLevel || level < MinCompressionLevel)
                        {
                            log.Error("Invalid LEVEL '{0}'", null, options[3]);
                            return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_501_SyntaxErrorInParameters, MessageID.OptsInvalid, options[3]);
                        }
                        // The accepted level is passed to SetBufferSize and echoed with the LEVEL
                        // name in the 200 reply.
                        session.SetBufferSize(level);
                        log.Debug("Setting compression level to '{0}'", level);
                        return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_200_CommandOK, MessageID.OptsSetOK, LevelOption, level);
                    }
                    catch (Exception e)
                    {
                        log.Error("Invalid LEVEL '{0}'", e, options[3]);
                        return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_501_SyntaxErrorInParameters, MessageID.OptsInvalid, options[3]);
                    }
                }
                else
                {
                    // Four words starting MODE Z but naming another option, such as 'MODE Z ENGINE
                    // X', report that option as not available.
                    return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_501_SyntaxErrorInParameters, MessageID.OptsNotAvailable, options[2]);
                }
            }
            return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_501_SyntaxErrorInParameters, MessageID.OptsNotUnderstood);
        }
        #endregion
    }
}
