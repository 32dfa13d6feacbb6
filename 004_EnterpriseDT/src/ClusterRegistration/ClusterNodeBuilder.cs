using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Cluster;
using EnterpriseDT.Net.FtpServer.Utility;

using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.License;
using ClusterManagement;
using RemoteAdmin;
using Encryption;

namespace ClusterRegistration
{
	/// <summary>
	/// Drives the registration of a remote server as a cluster member one step at a time; each
	/// NextStatus call runs the lazy step sequence up to its next status message.
	/// </summary>
	internal class ClusterNodeBuilder
	{
		#region declarations

		/// <summary>
		/// Upper bound on reconnect attempts after the remote restart; with the 5000 ms per attempt
		/// set below this waits roughly 50 seconds at most.
		/// </summary>
		private const int RestartRetryCount = 10;

		private Logger logger = Logger.GetLogger("ClusterNodeBuilder");

		private ILogTag logTag;

		private SecureFTPConnection connectionToLocalServer;

		private SecureFTPConnection connectionToRemoteServer;

		/// <summary>
		/// Another connection to remote server for checking for restart
		/// </summary>
		private SecureFTPConnection checkConnectionToRemoteServer;

		private bool complete;

		private IEnumerator<string> steps;
		private Site localSite;

		private ClusterManager machineStatus;
		#endregion

		#region ctors

		///<summary>Constructs a node builder from a config data set.</summary>
		public ClusterNodeBuilder(
			ClusterHost configStore,
			SecureFTPConnection remoteServer,
			SecureFTPConnection localServer,
			Site localSite,
			ClusterManager machineStatus,
			ILogTag logTag
		)
		{
			this.connectionToRemoteServer = remoteServer;
			this.connectionToLocalServer = localServer;
			this.localSite = localSite;
			this.machineStatus = machineStatus;
			this.logTag = logTag;
			// A separate clone is used for restart polling because the main remote connection is
			// closed once the config is pushed.
			this.checkConnectionToRemoteServer = (SecureFTPConnection) localServer.Clone();
			checkConnectionToRemoteServer.ServerAddress = remoteServer.ServerAddress;

			// Only builds the iterator; nothing in GetSteps runs until the first NextStatus call.
			this.steps = GetSteps(configStore).GetEnumerator();
		}

		#endregion

		#region methods

		/// <summary>
		/// Steps through the node building process for this cluster.
		/// </summary>
		private IEnumerable<string> GetSteps(ClusterHost configStore)
		{
			logger.Info("Adding server");

			ConfigDataSet localConfig = configStore.GetConfigDataSet();
			ConfigDataSet.ServerRow machineRow = localConfig.MachineServerRow;

			string remoteAddress;
			string localAddress;
			ConfigDataSet remoteConfig;
			ConfigDataSet.ServerRow remoteMachineRow;
			string activationKey = null;

			yield return "Connecting to remote server";

			// ---- Get remote server data ----
			connectionToRemoteServer.Timeout = 30000;
			// Each yield return hands control back to the caller, so a failure in any step
			// surfaces from NextStatus and triggers Abort.
			connectionToRemoteServer.Connect();

			RemoteAdminProxy remoteClient = new RemoteAdminProxy(
				connectionToRemoteServer);

			yield return "Querying remote server";

			Version t = new Version(remoteClient.GetVersionNumber());
			Installer.CheckCompatibleVersions(t);

			// ---- Work out local/remote IP addresses ----
			remoteAddress = connectionToRemoteServer.ServerAddress;
			// The address the remote server sees us calling from, used later as the primary's
			// address for IP filter rules.
			localAddress = remoteClient.GetCallingIPAddress();

			remoteConfig = remoteClient.GetConfig();
			remoteMachineRow = remoteConfig.MachineServerRow;

			// Rejects a machine ID that is already registered; quotes are doubled so an ID
			// containing an apostrophe cannot break the DataTable filter expression.
			if (localConfig.Server.Select(
				"LatestMachineID='" + EscapeFilterValue(remoteMachineRow.LatestMachineID) + "'")
				.Length > 0)
			{
				Exception tx = new ClusterNodeBuildException(
					"A server with this Windows Security Identifier (SID) has already been added (" +
					"SID='" + remoteMachineRow.LatestMachineID + "'," +
					"RealSID='" + SidUtil.GetRealSid(remoteMachineRow.LatestMachineID) + "'," + 
					"MachineName='" + remoteMachineRow.MachineName + "'). " +
					"Ensure that you're not connecting to an existing server.  " +
					"If you're not then you may need to run SysPrep.");

				throw tx;
			}

			activationKey = !remoteMachineRow.IsActivationKeyNull() ?
				remoteMachineRow.ActivationKey : null;

			// A corporate licence on this machine overrides whatever key the remote server had.
			ActivationKeys.ActivationKeyReader license = localConfig.MachineServerRow.CreateLicenseValidator(null);
			if(license != null && license.IsDecrypted() && license.LicenseKind() == LicenseType.Corporate)
			{
				activationKey = localConfig.MachineServerRow.ActivationKey;

				yield return "Propagating Corporate Activation Key to remote server";
			}

			// Upgrade the remote server as appropriate
			if((int) remoteConfig.ConfigEdition < (int) Edition.Enterprise)
			{
				if(remoteConfig.IsTrial)
				{
					yield return "Upgrading remote server to Enterprise (trial)";
				}
				else
				{
					throw new ClusterNodeBuildException(
						"The remote server is not {0} Edition.\nIt must be upgraded before it can be registered.",
						Edition.Enterprise);
				}
			}

			// ---- Add new server to our config ----

			SecureFTPConnection connection = CreateConnection(machineRow);
			// No stored connection info for this machine, so fall back to the connection we were
			// given.
			if (connection == null)
			{
				connection = connectionToLocalServer;
			}

			// It appears that we can end up trying to connect to the 
			// same machine through different addresses.
			// This can result in an unhelpful error: can't register local machine.
			if (LocalAddress.IsAddressLocal(
				connection.ServerAddress,
				configStore.GetConfigDataSet().MachineIPAddresses))
			{
				// If our server is local and remote server is remote 
				// then modify the cached
				// address to point to the external IP - otherwise will try
				// to connect to local passive ports on the other machine.
				if (!LocalAddress.IsAddressLocal(
					remoteAddress,
					configStore.GetConfigDataSet().MachineIPAddresses))
				{
					// Passes the address the remote saw us on so it reaches us externally rather
					// than through a local-only address.
					connectionToLocalServer.ServerAddress = localAddress;
				}

				// Replace server address with something we can definitely 
				// contact.
				machineRow.ConnectionInfo = StringEncryptor.EncryptString(
					connectionToLocalServer.GetXml());
			}

			yield return "Adding remote server's ID to local configuration";

			// Opens a change set so every row added below is tagged with LatestChangeSetRow.
			localConfig.NewChangeSet();

			// The shared local connection object is repointed at the remote address before its XML
			// is saved as the new server's connection info.
			connectionToLocalServer.ServerAddress = remoteAddress;

			string connectionXml = StringEncryptor.EncryptString(
				connectionToLocalServer.GetXml());

			string serverName = ConfigDataSet.GetNewName(
				localConfig.Server, "Name", "Server ");

			string machineName = !remoteMachineRow.IsMachineNameNull() ?
				remoteMachineRow.MachineName : null;

			ConfigDataSet.ServerRow newServerRow = localConfig.Server.AddServerRow(
				Guid.NewGuid() /* ID */ ,
				serverName /* Name */ ,
				machineName /* Host Name */ ,
				DateTime.Now /* CreateTime */,
				DateTime.Now /* UpdateTime */,
				activationKey /* Registration Code */ ,
				machineRow.LogLevel /* Log Level */ ,
				remoteMachineRow.IPAddresses /* IP addresses */,
				remoteMachineRow.LatestMachineID,
				connectionXml /* Connection Info */ ,
				localConfig.LatestChangeSetRow /* LastChange */,
				true /* IsLocal */,
				machineRow.SyncPeriod /* Default sync period */,
				false /* Clustered */);

			yield return "Adding existing sites to new server";

			string ftpInterfaces;
			string sftpInterfaces;
			string httpInterfaces;

			GetInterfacesForServer(
				remoteMachineRow,
				out ftpInterfaces, 
				out sftpInterfaces, 
				out httpInterfaces);

			// Every existing site gets a per-server row for the new server, all sharing the same
			// interface bindings.
			foreach (ConfigDataSet.SiteRow s in localConfig.Site.Rows)
			{
				localConfig.ServerSite.AddServerSiteRow(
					newServerRow, s,
					DateTime.Now /* CreateTime */,
					DateTime.Now /* UpdateTime */,
					ftpInterfaces,
					sftpInterfaces,
					httpInterfaces,
					localConfig.LatestChangeSetRow,
					s.Enabled);
			}

			// ---- Add an IP restriction for the new server ----
			ConfigDataSet.IPFilterRow adminIpFilterRow = localConfig.Site.FindBySiteID(
				SystemGuids.AdminSite).IPFilterRow;
		
			// Process adding IP filter, address of remote machine to local rules.
			bool secondaryAllowed = false;

			try
			{
				IPAddress remoteIPAddress = IPFilter.ParseIPAddress(remoteAddress);
				// A null parse result or an exception leaves secondaryAllowed false, so an allow
				// rule is added rather than skipped.
				secondaryAllowed = remoteIPAddress != null && localSite.IPFilter.GetFilterAction(
					remoteIPAddress, null) != IPFilterAction.Deny;
			}
			catch (Exception ex)
			{
				logger.Error(
					"Cannot check IP filter for {0}",
					ex,
					remoteAddress
				);
			}

			if (!secondaryAllowed)
			{
				yield return "Adding IP filter rule to admin site for new secondary";

				localConfig.IPFilterRule.AddIPFilterRuleRow(
					Guid.NewGuid(),
					adminIpFilterRow,
					remoteAddress,
					DateTime.Now /* Create Time*/,
					DateTime.Now /* Update Time */,
					null /* Change Set */,
					(int) IPFilterAction.Allow,
					null /* Create User */,
					false /* Force To Top */);
			}

			// Process adding IP filter, address of local machine to remote rules.
			bool primaryAllowed = false;

			try
			{
				IPAddress localIPAddress = IPFilter.ParseIPAddress(localAddress);
				primaryAllowed = localIPAddress != null && localSite.IPFilter.GetFilterAction(
					localIPAddress, null) != IPFilterAction.Deny;
			}
			catch (Exception ex)
			{
				logger.Error(
					"Cannot check IP filter for {0}",
					ex,
					localAddress
				);
			}

			if (!primaryAllowed)
			{
				yield return "Adding IP filter rule to admin site for primary";

				localConfig.IPFilterRule.AddIPFilterRuleRow(
					Guid.NewGuid(),
					adminIpFilterRow,
					localAddress,
					DateTime.Now /* Create Time*/,
					DateTime.Now /* Update Time */,
					null /* Change Set */,
					(int) IPFilterAction.Allow,
					null /* Create User */,
					false /* Force To Top */);
			}

			// ---- Commit changes ----
			// First to remote server
			yield return "Applying configuration to remote server.  Remote server will restart.";

			// Finalises the change set before the whole config overwrites the remote one.
			localConfig.UpdateChangeSet();
			try
			{
				remoteClient.OverwriteConfig(localConfig);
			}
			catch(Exception)
			{
				// A failed push discards the uncommitted local rows so the local config is not
				// saved with a server that was never configured.
				localConfig.RejectChanges();
				throw;
			}
			finally
			{			
				//This will close the connection to the remote-server
				//allowing it to be opened again to test whether that server
				//has successfully restarted
				CloseRemoteServerConnection();			
			}

			// Then to us
			yield return "Saving changes to local configuration";
			// Saved only after the remote accepted the config.
			configStore.SaveConfig(true);
			// -------------------------

			// Try to reconnect to remote server
			// give it 5 secs to start

			DateTime reconnectStart = DateTime.Now;

			bool reconnected = false;

			checkConnectionToRemoteServer.Timeout = 5000;

			// Each failed attempt is padded to the full timeout by CheckRemoteServerRestart, so
			// attempts are evenly spaced.
			for (int attempt = 0;
				attempt < RestartRetryCount;
				attempt++)
			{
				yield return string.Format(
					"Reconnecting to remote server - attempt {0} of {1} ({2:0.0}s)",
					attempt + 1,
					RestartRetryCount,
					(DateTime.Now - reconnectStart).TotalSeconds);

				if (CheckRemoteServerRestart(
					checkConnectionToRemoteServer.Timeout))
				{
					reconnected = true;
					break;
				}
			}

			if (reconnected)
			{
				machineStatus.GetNode(newServerRow).SetLastSyncTime(DateTime.Now);
				yield return "Remote server restarted successfully.";
			}
			else
			{
				// Unreachable after all retries is reported but not thrown; registration still
				// completes.
				yield return "Could not contact remote server.";
			}

			// done
			complete = true;
			// Null marks the final step; NextStatus logs it as "Complete".
			yield return null;
		}

		private static string EscapeFilterValue(string value)
		{
			return value == null ? null : value.Replace("'", "''");
		}

		private SecureFTPConnection CreateConnection(ConfigDataSet.ServerRow serverRow)
		{
			if (serverRow.IsConnectionInfoNull())
			{
				return null;
			}

			SecureFTPConnection connection = new SecureFTPConnection();
			connection.LogTag = logTag;
			connection.ReadXml(StringEncryptor.DecryptString(serverRow.ConnectionInfo));
			return connection;
		}

		private static void GetInterfacesForServer(
			ConfigDataSet.ServerRow remote,
			out string ftpInterfaces,
			out string sftpInterfaces,
			out string httpInterfaces)
		{
			// The interfaces are read from the remote row's own data set, the remote
			// configuration.
			ConfigDataSet dataSet = (ConfigDataSet) remote.Table.DataSet;

			ftpInterfaces = null;
			sftpInterfaces = null;
			httpInterfaces = null;

			// Interfaces are only copied when the remote has exactly one non-system site;
			// otherwise all three stay null.
			if (dataSet.NonSystemSites != null &&
				dataSet.NonSystemSites.Length == 1)
			{
				ConfigDataSet.SiteRow s = dataSet.NonSystemSites[0];

				// Per-Server site info
				ConfigDataSet.ServerSiteRow remoteSS =
					dataSet.ServerSite.FindByServerIDSiteID(
						remote.ServerID,
						s.SiteID);

				if(remoteSS != null)
				{
					if (!remoteSS.IsFTPInterfacesNull())
					{
						ftpInterfaces = remoteSS.FTPInterfaces;
					}

					if (!remoteSS.IsSFTPInterfacesNull())
					{
						sftpInterfaces = remoteSS.SFTPInterfaces;
					}

					if (!remoteSS.IsHTTPInterfacesNull())
					{
						httpInterfaces = remoteSS.HTTPInterfaces;
					}
				}
			}
		}

		/// <summary>
		/// Returns true on the first successful connect; a fast failure sleeps out the rest of the
		/// timeout so retries are not spent in quick succession.
		/// </summary>
		private bool CheckRemoteServerRestart(int timeout)
		{
			DateTime start = DateTime.Now;

			try
			{
				checkConnectionToRemoteServer.Connect();

				return true;
			}
			catch (Exception)
			{
				int msTaken = (int) (DateTime.Now - start).TotalMilliseconds;

				if (msTaken < timeout)
				{
					// If failed early then sleep out rest of wait period
					// for DNS, RemoteServer start etc.
					Thread.Sleep(timeout - msTaken);
				}
			}
			finally
			{
				// The probe connection is always closed so the next attempt starts fresh.
				if (checkConnectionToRemoteServer.IsConnected)
				{
					checkConnectionToRemoteServer.Close(true);
				}
			}

			return false;
		}

		/// <summary>
		/// Checks if the registration processes has successfully completed.
		/// </summary>
		public bool IsComplete
		{
			get { return this.complete; }
		}

		/// <summary>
		/// Iterates through the node-building process.
		/// </summary>
		public string NextStatus()
		{
			// Calling again after completion is an error rather than returning another status.
			if (this.IsComplete)
			{
				throw new ClusterNodeBuildException(
					"Registration has already completed.");
			}

			try
			{
				if (steps.MoveNext())
				{
					string step = steps.Current;

					logger.Info("Adding server: {0}", step == null ? "Complete" : step);

					return step;
				}
				else
				{
					// Reached only on the call after the null step; the iterator then has no more
					// steps.
					this.complete = true;

					this.ReleaseResources();

					logger.Info("Adding server: Complete");

					return "Complete";
				}
			}
			catch (Exception ex)
			{
				// Any step failure releases connections and the iterator before rethrowing
				// wrapped, so the builder cannot be resumed.
				Abort();

				throw new ClusterNodeBuildException(ex, ex.Message);
			}
		}

		/// <summary>
		/// Aborts the registration process.
		/// </summary>
		public void Abort()
		{
			logger.Info("Adding server: Abort");

			this.ReleaseResources();
		}

		private void CloseRemoteServerConnection()
		{
			if (connectionToRemoteServer == null ||
				!connectionToRemoteServer.IsConnected)
			{
				return;
			}

			try
			{
				logger.Debug("Closing connection");

				// Close failures are swallowed so cleanup never masks the original error.
				connectionToRemoteServer.Close(true);
			}
			catch (Exception) { }
		}

		public void ReleaseResources()
		{
			logger.Debug("Disposing");

			// Clean up our connections
			CloseRemoteServerConnection();

			this.connectionToRemoteServer = null;

			// Disposing the iterator runs any pending finally blocks inside GetSteps; steps is
			// null afterwards, so a later NextStatus before completion throws, and a later Abort
			// (after completion or a failed step) has nothing left to dispose.
			if (steps != null)
			{
				steps.Dispose();
			}
			steps = null;
		}
		#endregion
	}
}
