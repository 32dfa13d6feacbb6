using System;
using System.Collections.Generic;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Trigger;
using System.Net;

namespace ClusterServices
{
	internal class TriggerManager2
	{

		private Logger logger = Logger.GetLogger("TriggerManager");
		private PlugIns.PlugInManager triggerFactory;
		private IObjectProvider objectProvider;

		// map: trigger (instance) name -> trigger object
		private Dictionary<string, PluginContracts.IPluginHandler> triggers = new Dictionary<string, PluginContracts.IPluginHandler>();

		public TriggerManager2(PlugIns.PlugInManager pTriggerFactory, IObjectProvider pObjectProvider)
		{
			triggerFactory = pTriggerFactory;
			objectProvider = pObjectProvider;
			LoadTriggers();
		}

		/// <summary>
		/// Callers already hold this lock during reload, and Monitor locks are re-entrant, so
		/// taking it again here does not deadlock.
		/// </summary>
		private void LoadTriggers()
		{
			lock (triggers)
			{
				foreach (string triggerName in triggerFactory.GetPlugInNamesOfType(PlugIns.PlugInManager.TriggerType))
				{
					// A trigger that fails to load is logged and left out of the map; the
					// remaining triggers still load.
					try
					{
						var trigger = triggerFactory.CreatePlugIn(objectProvider, triggerName, false);
						triggers[triggerName] = (PluginContracts.IPluginHandler)trigger;
						logger.Debug("Created trigger {0}", triggerName);
					}
					catch (Exception ex)
					{
						logger.Error("Error loading trigger {0}", ex, triggerName);
					}
				}
			}
		}

		//----------------------------------------------------------------
		/// <remarks>This method makes a copy of the list of triggers,
		/// so we can safely invoke triggers outside a lock.
		/// </remarks>
		private void OnTriggerEvent(TriggerEvent @event)
		{
			logger.Log(Level.ALL, "OnTriggerEvent({0})", @event.EventType);

			Dictionary<string, PluginContracts.IPluginHandler> dict = null;
			// Only the copy is made under the lock, so a slow or blocking trigger never holds up
			// loading, reloading or other events.
			lock (triggers)
			{
				dict = new Dictionary<string, PluginContracts.IPluginHandler>(triggers);
			}
			foreach (var trigger in dict.Values)
			{
				// Each trigger is isolated: an exception from one is logged and the rest still
				// receive the event.
				try
				{
					trigger.OnTriggerEvent(@event);
				}
				catch (Exception ex)
				{
					logger.Error("Error firing {0} trigger {1}", ex, @event.EventType, trigger.GetType().FullName);
				}
			}
			logger.Log(Level.ALL, "OnTriggerEvent({0}) completed", @event.EventType);
		}

		public void DisposeTriggers()
		{
			lock (triggers)
			{
				// The map is only read inside the loop and cleared after it, because changing a
				// dictionary while enumerating its keys throws.
				foreach (string triggerName in triggers.Keys)
				{
					try
					{
						triggers[triggerName].Dispose();
						logger.Debug("Disposed of trigger {0}", triggerName);
					}
					catch (Exception ex)
					{
						logger.Error("Error loading trigger {0}", ex, triggerName);
					}
				}
				triggers.Clear();
			}
		}


		public void ReloadTriggers()
		{
			// Holding the lock across both steps means no event snapshot can see the map half
			// disposed or half loaded.
			lock (triggers)
			{
				DisposeTriggers();
				LoadTriggers();
			}
		}

		//----------------------------------------------------------------
		internal void RaiseStartSite(string siteName)
		{
			OnTriggerEvent(new TriggerEvent(TriggerEventType.StartSite, siteName));
		}

		internal void RaiseStopSite(string siteName)
		{
			OnTriggerEvent(new TriggerEvent(TriggerEventType.StopSite, siteName));
		}

		internal void RaiseStartServer()
		{
			OnTriggerEvent(new TriggerEvent(TriggerEventType.StartServer));
		}

		internal void RaiseStopServer()
		{
			OnTriggerEvent(new TriggerEvent(TriggerEventType.StopServer));
		}

		internal void RaiseClusterSyncFailed()
		{
			OnTriggerEvent(new TriggerEvent(TriggerEventType.ClusterSyncFailed));
		}

		internal void RaiseAutoBan(string user, IPAddress ip)
		{
			OnTriggerEvent(new TriggerEvent(TriggerEventType.AutoBan, user, ip));
		}

		/// <summary>
		/// MinValue makes the first expiry report always fire.
		/// </summary>
		private System.DateTime lastCertificateExpiredTime = System.DateTime.MinValue;

		/// <summary>
		/// Asks, on a worker thread, the OCSP responder of the site's certificate for the
		/// certificate's status, so that the answer is at hand before the certificate's next
		/// check falls due; a revoked certificate is reported to the triggers.
		/// </summary>
		internal void PerformOCSPCheck(string siteName)
		{
			Site site = ((Server)objectProvider).GetSites().Find(candidate => candidate.Name == siteName);
			if (site == null)
				return;
			System.Threading.ThreadPool.QueueUserWorkItem(state =>
			{
				try
				{
					Endpoints.RemoteEndpoint certificate = site.FTPConfiguration.GetFtpsCertificate();
					EnterpriseDT.Mentalis.Security.Certificates.CertificateStatus status = certificate.CheckOcsp();
					logger.Info("OCSP status of the certificate of site {0}: {1}", siteName, status);
					if (status == EnterpriseDT.Mentalis.Security.Certificates.CertificateStatus.Revoked)
						RaiseCertificateExpired("The certificate of site " + siteName + " has been revoked");
				}
				catch (Exception ex)
				{
					logger.Warn("OCSP check of the certificate of site {0} failed", ex, siteName);
				}
			});
		}

		internal void RaiseCertificateExpired(string error)
		{
			// repeat the CertificateExpired trigger at most once per day
			if ((System.DateTime.Now - lastCertificateExpiredTime) < new TimeSpan(1,0,0,0))
			{
				logger.Debug("Skipping CertificateExpired because it's less than 24 hours since it was last triggered");
				return;
			}

			// The timestamp is set before firing, so a failing trigger still counts as fired for
			// the day.
			lastCertificateExpiredTime = System.DateTime.Now;
			OnTriggerEvent(new TriggerEvent(TriggerEventType.CertificateExpired, error));
		}

		//----------------------------------------------------------------
		public void RaiseLogIn(ISession session)
		{
			RaiseLogInWithException(session, null);
		}

		public void RaiseLogInWithException(ISession session, Exception ex)
		{
			string homePath;
			// A missing home folder must not stop the login event, so the path falls back to null.
			try
			{
				homePath = session.FullHomePath;
			}
			catch (Exception e2)
			{
				logger.Warn("Unable to get home-folder of user", e2);
				homePath = null;
			}

			OnTriggerEvent(new TriggerEvent(TriggerEventType.LogIn, session, homePath, 0, ex));
		}

		public void RaiseLogOut(ISession session)
		{
			OnTriggerEvent(new TriggerEvent(TriggerEventType.LogOut, session, session.FullHomePath, 0, null));
		}

		public void RaiseUploadFile(ISession session, string path, long bytes, Exception ex)
		{
			OnTriggerEvent(new TriggerEvent(TriggerEventType.UploadFile, session, path, bytes, ex));
		}

		public void RaiseDownloadFile(ISession session, string path, long bytes, Exception ex)
		{
			OnTriggerEvent(new TriggerEvent(TriggerEventType.DownloadFile, session, path, bytes, ex));
		}
		public void RaiseDeleteFile(ISession session, string path, Exception ex)
		{
			OnTriggerEvent(new TriggerEvent(TriggerEventType.DeleteFile, session, path, 0, ex));
		}

		public void RaiseMoveFile(ISession session, string from, string to, Exception ex)
		{
			OnTriggerEvent(new TriggerEvent(TriggerEventType.MoveFile, session, from, to, 0, ex));
		}

		public void RaiseCreateFolder(ISession session, string path, Exception ex)
		{
			OnTriggerEvent(new TriggerEvent(TriggerEventType.CreateFolder, session, path, null, 0, ex));
		}

		public void RaiseDeleteFolder(ISession session, string path, Exception ex)
		{
			OnTriggerEvent(new TriggerEvent(TriggerEventType.DeleteFolder, session, path, null, 0, ex));
		}

		public void RaiseMoveFolder(ISession session, string from, string to, Exception ex)
		{
			OnTriggerEvent(new TriggerEvent(TriggerEventType.MoveFolder, session, from, to, 0, ex));
		}

	}

}
