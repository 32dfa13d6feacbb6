/*
 * Authenticates FTP users by passing their credentials to upstream connections listed in an XML
 * configuration, rather than checking them locally. Initialize loads the connection rows, and
 * Authenticate tries them in ascending Order until one connects. The first successful
 * GatewaySession is kept in a field, registered with this object as a plug-in, and stored as the
 * FTP session's token. Dispose unregisters the plug-in.
 */
namespace EnterpriseDT.Net.FtpServer.Extensions.Gateway
{
    using EnterpriseDT.Net.FtpServer;
    using EnterpriseDT.Net.FtpServer.Core;
    using EnterpriseDT.Util.Debug;
    using System;
    using System.Data;
    using System.Data.Common;
    using System.IO;
    using System.Xml;
    using FtpGateway;

    public class GatewayAuthenticator : EnterpriseDT.Net.FtpServer.Core.Authenticator
    {
        private EnterpriseDT.Util.Debug.Logger log;
        private EnterpriseDT.Net.FtpServer.Extensions.Gateway.GatewayDataSet gatewayData;
        /// <summary>
        /// Set only after a Connect succeeds, so Dispose can use null to tell whether a plug-in
        /// registration exists.
        /// </summary>
        private FtpGateway.GatewaySession session;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CheckUserName(EnterpriseDT.Net.FtpServer.Core.IUserInfo userInfo)
        {
            // Every name is accepted here; the real check happens in Authenticate, where the name
            // and password are tried upstream.
            userInfo.IsValidUserName = true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Initialize(EnterpriseDT.Net.FtpServer.Core.IAuthInitInfo info)
        {
            base.Initialize(info);
            // Clearing first means a repeated Initialize replaces the earlier rows instead of
            // merging with them.
            this.gatewayData.Clear();
            if (info.Configuration != null)
            {
                XmlTextReader reader = new XmlTextReader(new StringReader(info.Configuration));
                // A null resolver stops external resources named in the configuration document
                // from being fetched while it is read.
                reader.XmlResolver = null;
                this.gatewayData.ReadXml(reader);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Dispose()
        {
            base.Dispose();
            if (this.session != null)
            {
                this.session.RemovePlugIn(this);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Authenticate(IAuthenticationInfo authInfo)
        {
            // With no rows configured, IsCorrectPassword is left untouched.
            if (this.gatewayData.Authenticator.Count == 0)
            {
                return;
            }
            DataView view1 = new DataView(this.gatewayData.Authenticator);
            // Rows with a lower Order are tried first, so Order 1 comes before Order 2.
            view1.Sort = "Order";
            foreach (DataRowView view2 in view1)
            {
                GatewayDataSet.AuthenticatorRow row1 = (GatewayDataSet.AuthenticatorRow)view2.Row;
                this.log.Debug("Trying {0}", new object[] { row1.Name });
                try
                {
                    FtpGateway.GatewaySession newSession = new FtpGateway.GatewaySession(row1.Connection);
                    newSession.UserName = authInfo.UserName;
                    newSession.Password = authInfo.Password;
                    newSession.Connect();
                    // The field is assigned only after Connect returns, so a failed attempt leaves
                    // it unchanged.
                    this.session = newSession;
                    this.session.AddPlugIn(this);
                    authInfo.IsCorrectPassword = true;
                    authInfo.Session.SessionToken = this.session;
                    this.log.Debug("Successfully authenticated with {0}, {1} @ {2}", new object[] { row1.Name, authInfo.UserName, this.session.ToString() });
                    break;
                }
                catch (Exception exception1)
                {
                    // The error is logged and the loop goes on to the next row; if every row
                    // fails, IsCorrectPassword is never set.
                    this.log.Error("Authentication failed with {0}", exception1, new object[] { row1.Name });
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public GatewayAuthenticator()
        {
            this.log = EnterpriseDT.Util.Debug.Logger.GetLogger("GatewayAuthenticator");
            this.gatewayData = new GatewayDataSet();
        }
    }
}
