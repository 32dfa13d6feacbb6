/*
 * Handles LANG, which changes the language a session uses. The argument must contain two letters,
 * a hyphen or underscore, and two more letters. It is then passed whole to
 * CultureInfo.GetCultureInfo, and the resulting culture is stored on the session. The reply names
 * the new language through the server's message translator. A missing or non-matching argument
 * gives 501, and a culture the platform rejects gives 504. The base class is given every command
 * state, including those before login.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Util.Debug;
using FtpReplies;
using FtpServer.Commands;
using FtpSessions;

namespace Ftp.Commands.Lang
{
    class LangCommand : FtpCommandBase
    {
        internal LangCommand(Site site)
            : base(site, false, CommandState.AwaitUser, CommandState.AwaitAuth, CommandState.PromptForSecureConnection, CommandState.AwaitPassword, CommandState.AwaitCommand, CommandState.AwaitPassiveTransfer, CommandState.AwaitActiveTransfer)
        {
            logger = Logger.GetLogger("LANGCommand");
        }

        private Logger logger;

        /// <exclude/>
        private static readonly string name = "LANG";

        /// <exclude/>
       internal static string[] LangVerbs = new string[] { name };
        /// <summary>
        /// IsMatch is unanchored, so the pattern may occur anywhere in the argument. Both "en-US"
        /// and "en_GB" pass this test, and the whole string still goes to GetCultureInfo.
        /// </summary>
        private static Regex LanReg = new Regex(@"[a-zA-Z]{2}[-_][a-zA-Z]{2}");// IETF regulation
        internal override FtpReply Process(FtpSession session, string command, string arg)
        {
            if (arg == null || !LanReg.IsMatch(arg))
            {
                return CreateResponse(session.GetState(), FTPResponseCode.C_501_SyntaxErrorInParameters, MessageID.InvalidLangName, new object[0]);
            }
            else
            {

                try
                {
                    // SetCulture runs before the reply is built, so GetCulture in the reply
                    // already returns the new culture.
                    session.SetCulture(CultureInfo.GetCultureInfo(arg));
                    return CreateResponse(session.GetState(), FTPResponseCode.C_200_CommandOK,
                                                                 MessageID.LangOK, new object[] { session.Site.Server.GetMessageTranslator().GetLanguageNameNativeAlias(session.GetCulture()) });
                }
                catch (NotSupportedException nse)
                {
                    logger.Error(nse.Message);
                    return CreateResponse(session.GetState(), FTPResponseCode.C_504_CommandNotImplementedForParameter,
                                                                 MessageID.NotImplementedForParameter, new object[] { arg });
                }
                catch (CultureNotFoundException cnfe)
                {
                    // Both culture failures answer 504 and echo the argument. Exceptions thrown by
                    // SetCulture or the translator are not caught in this method.
                    logger.Error(cnfe.Message);
                    return CreateResponse(session.GetState(), FTPResponseCode.C_504_CommandNotImplementedForParameter,
                                                                 MessageID.NotImplementedForParameter, new object[] { arg });
                }
            }
        }
    }
}
