/*
 * Gives a plug-in access to server-side objects. Initialize keeps the object provider handed in by
 * the host. Each accessor then looks its object up by key on every read: the server, site, session
 * and user directly, and the config, config store and license edition through the server. No
 * accessor works before Initialize has run, because the provider field is null until then.
 */
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Config;
using SessionContracts;
using Users;

namespace EnterpriseDT.Net.FtpServer.Admin
{
	public class RemoteCommands : PlugIn
	{
		//----------------------------------------------------------------------
		private IObjectProvider objectProvider;

		//----------------------------------------------------------------------
		public override void Initialize(IPlugInInfo info)
		{
			// Only the provider is stored, not the objects themselves, so each property reflects
			// whatever the provider holds at the moment it is read.
			this.objectProvider = info.ObjectProvider;
		}

		//----------------------------------------------------------------------
		public override void Dispose()
		{
		}

		//----------------------------------------------------------------------
		internal Server Server
		{
			get { return (Server) objectProvider.GetObject("server"); }
		}

		//----------------------------------------------------------------------
		internal ConfigDataSet GetConfigDataSet() {
			return Server.Config;
		}

		//----------------------------------------------------------------------
		internal ClusterHost ConfigStore
		{
			get { return Server.ConfigStore; }
		}

		//----------------------------------------------------------------------
		internal EnterpriseDT.Util.License.Edition GetLicenseEdition () {
			// The edition comes from the server's current config data set, so it needs both the
			// "server" object and its Config to be present.
			return GetConfigDataSet().ConfigEdition;
		}
		
		//----------------------------------------------------------------------
		internal Site Site
		{
			get { return (Site) objectProvider.GetObject("site"); }
		}

		//----------------------------------------------------------------------
		internal ISessionContext Session
		{
			get { return (ISessionContext) objectProvider.GetObject("session"); }
		}

		//----------------------------------------------------------------------
		internal FtpUser User
		{
			get { return (FtpUser) objectProvider.GetObject("user"); }
		}
	}
}
