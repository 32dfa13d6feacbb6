/*
 * Handles the FTP AUTH command, which asks the server to switch the control connection to TLS/SSL.
 * Process checks its conditions in a fixed order: FTPS must be enabled and the connection not yet
 * secured, an argument must be present, it must match one of four accepted mechanisms after
 * upper-casing, and a certificate must be configured. Each failed check returns an error reply in
 * the session's current state. An expired certificate only raises a trigger event and does not
 * stop the request. On success the reply carries SecurityAction.MakeConnectionSecure and a next
 * state chosen by whether the connection is implicit SSL.
 */
using System;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Util.Debug;
using FtpReplies;
using FtpServer.Commands;
using FtpSessions;

namespace Ftp.Commands.Auth
{
    /// <summary>
    /// AUTH command handler class. Implements FTP command "AUTH"
    /// </summary>
   class AuthCommand : FtpCommandBase
    {
        /// <summary>
        /// Besides the site, the base class receives false and the states AwaitUser and AwaitAuth.
        /// </summary>
        internal AuthCommand(Site site)
            : base(site, false, CommandState.AwaitUser, CommandState.AwaitAuth)
        {
            logger = Logger.GetLogger("AUTHCommand");
        }

        /// <exclude/>
        /// <summary>Associated FTP command name</summary>
        private static readonly string name = "AUTH";
        Logger logger;
        /// <exclude/>
        /// <summary>Implemented FTP commands by this handler</summary>
       internal static string[] AuthVerbs = new string[] { name };
        private static readonly string ValidArg0 = "TLS";
        private static readonly string ValidArg1 = "TLS-C";
        private static readonly string ValidArg2 = "SSL";
        /// <summary>
        /// TLS-P is the only mechanism that also sets the data-channel protection level to Private
        /// in Process.
        /// </summary>
        private static readonly string ValidArg3 = "TLS-P";
        /// <summary>
        /// Filled by the static constructor. Static field initializers run before the constructor
        /// body, so the four ValidArg strings are already set when the array is built.
        /// </summary>
        private static readonly string[] m_validAuthArgs;
        internal override FtpReply Process(FtpSession session, string command, string arg)
        {
            // AUTH is refused with 500 both when the site has FTPS turned off and when the
            // connection is already secured, so a repeated AUTH on a TLS connection gets the same
            // reply as an unsupported command.
            if (!site.FTPConfiguration.FTPSEnabled || session.FTPConnection.IsSecured())
            {
                return CreateResponse(session.GetState(), FTPResponseCode.C_500_SyntaxErrorCommandUnrecognized, MessageID.ProtocolNotSupported, new object[0]);
            }

            // Upper-casing makes the match case-insensitive, so "tls-c" becomes "TLS-C" and is
            // accepted. The parameterless ToUpper uses the current culture.
            var ar = arg == null ? null : arg.ToUpper();
            if (ar == null)
            {
                return CreateResponse(session.GetState(),
                                   FTPResponseCode.C_504_CommandNotImplementedForParameter,
                                   MessageID.UnknownAuthType,
                                   new object[0]);
            }

            // check for valid AUTH command
            bool valid = false;
            // This is an exact string comparison over the four entries. An argument with extra
            // text, such as "TLS X", matches nothing.
            foreach (string s in m_validAuthArgs)
            {
                if (ar == s)
                {
                    valid = true;
                    break;
                }
            }
            // invalid AUTH command
            if (!valid)
            {
                return CreateResponse(session.GetState(),
                                   FTPResponseCode.C_504_CommandNotImplementedForParameter,
                                   MessageID.UnknownAuthType,
                                   new object[0]);
            }
            // This check comes after argument validation, so an unknown mechanism still yields 504
            // even when no certificate exists. A missing certificate yields 431.
            if (session.Site.FTPConfiguration.GetFtpsCertificate() == null)
            {
                logger.Error("User attempted AUTH but no certificate available");
                return CreateResponse(session.GetState(),
                                   FTPResponseCode.C_431_ResourceUnavailable,
                                   MessageID.CertificateUnavailable,
                                   new object[0]);
            }

            //CONFTP-6475 fix
            if (session.Site.FTPConfiguration.GetFtpsCertificate().GetValidUntil() < DateTime.Now)
            {
                // An expired certificate is reported to the triggers. This request still
                // goes on and returns 234.
                session.Site.Server.TriggerManager.RaiseCertificateExpired("FTPS certificate of site " + session.Site.Name + " has expired");
            }

            //valid AUTH command received, continue by setting protection level if required
            if (ar == ValidArg3)
            {
                // set the protection level of the datachannel
                session.FTPConnection.SetDataProtectionLevel(ProtectionLevel.Private);
                logger.Debug("setting protection level to " + session.FTPConnection.GetDataProtectionLevel());
            }
            // Explicit connections move to PromptForSecureConnection. When the connection is
            // already implicit SSL, the session goes straight to AwaitCommand.
            var nextState = !session.FTPConnection.IsImplicitSsl() ? CommandState.PromptForSecureConnection : CommandState.AwaitCommand;



            // The reply echoes arg as the client sent it, not the upper-cased copy.
            return CreateSecureResponse(nextState, FTPResponseCode.C_234_AuthSuccessful, false, SecurityAction.MakeConnectionSecure, MessageID.AuthSuccessful, new object[] { arg });
        }

        static AuthCommand()
        {
            m_validAuthArgs = new[] { ValidArg0, ValidArg1, ValidArg2, ValidArg3 };
        }
    }
}
