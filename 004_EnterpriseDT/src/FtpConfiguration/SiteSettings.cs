using System;
using System.Collections.Generic;
using System.Text;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Config;
using System.Data;
using ListingFormats;

namespace FtpConfiguration
{
	/// <summary>
	/// FTP settings of a site, including the pool of passive ports.
	/// </summary>
	internal class SiteSettings : SiteConfigBase 
	{
		private static Logger log = Logger.GetLogger( "FTPConfiguration" );

        private ListingFormat listingFormatType;
        private Queue<int> passivePortsQueue;
        private List<int> inUsePassivePorts;
        private int portRangeMax;
        private int portRangeMin;


        /// <summary>
        /// Construct the object from the site row
        /// </summary>
        /// <param name="siteRow">row of data for the site</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal SiteSettings(EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.SiteRow siteRow) : 
            base(siteRow) 
		{
            // The pool holds every port from PASVPortMin to PASVPortMax, inclusive. When both are
            // null they read as 0, and the queue then holds only port 0.
            listingFormatType = ListingFormat.UNIX;
            passivePortsQueue = new Queue<int>();
            inUsePassivePorts = new List<int>();

            // These copies record the range the queue was built from. The row-change handler
            // compares them with the current settings to spot an edit.
            portRangeMin = PASVPortMin;
            portRangeMax = PASVPortMax;
            for (int i = PASVPortMin; i <= PASVPortMax; i++)
            {
                passivePortsQueue.Enqueue(i);
            }

            // Subscribes to the whole table, so edits to any site raise the handler. The SiteID
            // check inside filters them.
            siteRow.Table.RowChanged += PASVPortMinMaxChangedHandler;
		}


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void PASVPortMinMaxChangedHandler(object sender, DataRowChangeEventArgs e)
        {
            lock (this)
            {
                // Only added or modified rows are of interest. Deleted and detached rows cannot be
                // read safely, and unchanged rows mean no edit happened.
                if (e.Row.RowState == DataRowState.Deleted || 
                    e.Row.RowState == DataRowState.Detached || 
                    e.Row.RowState == DataRowState.Unchanged)
                {
                    return;
                }
                if (ServerSettings.RowState == DataRowState.Deleted ||
                    ServerSettings.RowState == DataRowState.Detached ||
                    ServerSettings.RowState == DataRowState.Unchanged)
                {
                    return;
                }
                if (((EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.SiteRow)e.Row).SiteID == ServerSettings.SiteID)
                {
                    if (portRangeMin != PASVPortMin || portRangeMax != PASVPortMax)
                    {
                        // The queue is rebuilt before the recorded bounds are updated. Both steps
                        // run under the same lock, so a concurrent NextPassivePort never sees a
                        // half-built pool.
                        RecalculatePassivePortQueue();
                        portRangeMin = PASVPortMin;
                        portRangeMax = PASVPortMax;
                    }
                }
            }
        }

        internal EnterpriseDT.Mentalis.Security.Ssl.SslAlgorithms SSLCipherSuites
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return ServerSettings.IsSSLCipherSuitesNull() ? EnterpriseDT.Mentalis.Security.Ssl.SslAlgorithms.SECURE_CIPHERS : (EnterpriseDT.Mentalis.Security.Ssl.SslAlgorithms)ServerSettings.SSLCipherSuites; }
        }

        private Endpoints.RemoteEndpoint ftpsCertificate;
        private byte[] ftpsCertificateData;

        /// <summary>
        /// The site's certificate for FTPS, with its private key: read from the PKCS#12 data of
        /// the site's row with its certificate password, else with the passphrase the setup wizard
        /// writes certificates with, and read again only when the row holds
        /// other data, so that what the certificate records (its next OCSP check) stays; null
        /// when the site has none or it cannot be read.
        /// </summary>
        internal Endpoints.RemoteEndpoint GetFtpsCertificate()
        {
            lock (this)
            {
                byte[] data = ServerSettings.IsSSLCertificateNull() ? null : ServerSettings.SSLCertificate;
                if (data != ftpsCertificateData)
                {
                    ftpsCertificate = null;
                    ftpsCertificateData = data;
                    try
                    {
                        if (data != null)
                            ftpsCertificate = Endpoints.RemoteEndpoint.LoadX509FromPKCS12(data,
                                ServerSettings.IsSSLCertificatePasswordNull() ? SecretProvider.Instance.GetPassword() : ServerSettings.SSLCertificatePassword, false);
                    }
                    catch (Exception e)
                    {
                        log.Error("Unable to read the SSL certificate of site {0}", e, ServerSettings.Name);
                    }
                }
                return ftpsCertificate;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal ListingFormat GetListingFormat()
        {
            return ListingFormat.Parse(ServerSettings.ListingFormatID);
        }

        /// <summary>
        /// The login timeout
        /// </summary>
        public override int TimeoutLogin
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return ServerSettings.IsTimeoutLoginNull() ? -1 : ServerSettings.TimeoutLogin; }
        } 
		
		/// <summary>
		/// The passive wait timeout
		/// </summary>
		public  int TimeoutPassiveWait
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return ServerSettings.IsTimeoutPassiveWaitNull() ? -1 : ServerSettings.TimeoutPassiveWait; }
		} 		

        /// <summary>
        /// Whether active data connections (PORT) are refused
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IsActiveModeDisabled()
        {
            return ServerSettings.ActiveModeDisabled;
        }

		/// <summary>
		/// Text encoding for commands/responses
		/// </summary>
        public System.Text.Encoding Encoding
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                System.Text.Encoding encoding =
                    Constants.Default_Encoding;
                // A name that GetEncoding rejects, or an unknown name, is logged and falls back to
                // the default instead of failing.
                string name = ServerSettings.IsEncodingNull() ? null : ServerSettings.Encoding;
                if (name != null)
                {
                    try
                    {
                        encoding = System.Text.Encoding.GetEncoding(name);
                        log.Debug("Using {0} encoding", new object[] { name });
                    }
                    catch (Exception)
                    {
                        log.Warn("Defaulting to UTF8 encoding");
                    }
                }
                else
                {
                    log.Debug("Using UTF8 encoding");
                }
                return encoding;
            }
        }
		

        /// <summary>
        /// Whether raw FTP is enabled on this server
        /// </summary>
        public bool FTPEnabled
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return ServerSettings.FTPEnabled; }
        }

        /// <summary>
        /// Whether FTPS (Explicit) is enabled on this server
        /// </summary>
        public bool FTPSEnabled
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return ServerSettings.FTPSEnabled; }
        }

        /// <summary>
        /// Whether FTPS (Implicit) is enabled on this server
        /// </summary>
        public bool FTPSImplicitEnabled
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return ServerSettings.FTPSImplicitEnabled; }
        }

        /// <summary>
        /// The FTP port
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int FTPPort()
        {
            return ServerSettings.PortFTP;
        }

        /// <summary>
        /// The FTPS (Implicit) port
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int FTPSImplicitPort()
        {
            return ServerSettings.PortFTPSImplicit;
        }

        /// <summary>
        /// Whether FTPS requires client validation
        /// </summary>
        public bool FTPSVerifyClient
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return ServerSettings.FTPSVerifyClient; }
        }

        /// <summary>
        /// Whether FTP redirects are allowed to non SSL IP-addresses
        /// </summary>
        public bool RedirectPassiveIPSecureOnly
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return ServerSettings.RedirectPassiveIPSecureOnly; }
        }

        /// <summary>
        /// Whether anonymous logons are allowed
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool AnonymousEnabled()
		{
                        // Anonymous access needs both the flag and an assigned user ID. This keeps
                        // AnonymousUserId from throwing whenever this method returns true.
                        return !ServerSettings.IsAnonymousEnabledNull() && ServerSettings.AnonymousEnabled && !ServerSettings.IsAnonymousUserIDNull();
}
		
		/// <summary>
		/// The anonymus user ID
		/// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Guid AnonymousUserId()
		{
			if (ServerSettings.IsAnonymousUserIDNull())
			{
				throw new EnterpriseDT.Net.FtpServer.Config.ConfigException(
					"No user has been assigned as anonymous.", new object[0]);
			}
			return ServerSettings.AnonymousUserID;
		}

		/// <summary>
		/// The number of anonymous connections allowed
		/// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int AnonymousMaxConnections()
		{
			// A missing limit reads as 0.
			return ServerSettings.IsAnonymousMaxConnectionsNull() ? 0 : 
                ServerSettings.AnonymousMaxConnections;
		}

        /// <summary>
        /// The IP address to send back in the PASV reply.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string PASVReplyIP()
        {
            return ServerSettings.IsPASVIPNull() ? null : ServerSettings.PASVIP;
        } 

		/// <summary>
		/// The lowest passive port
		/// </summary>
		public int PASVPortMin
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return ServerSettings.IsPASVPortMinNull() ? 0 : ServerSettings.PASVPortMin; }
		}

		/// <summary>
		/// The highest passive port
		/// </summary>
		public int PASVPortMax
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return ServerSettings.IsPASVPortMaxNull() ? 0 : ServerSettings.PASVPortMax; }
		}

        /// <summary>
        /// Get the number of ports in the configured passive range
        /// </summary>
        /// <returns>the size of the passive port range</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public  int PassivePortsInUse()
        {
            // The result is the size of the range, not a count of leased ports. Example: min 5000
            // and max 5009 give 10. With both null it is 1.
            return PASVPortMax - PASVPortMin + 1;
        }

		/// <summary>
		/// Release a PASV port to make it available for future data transfers.
		/// </summary>
		/// <param name="port">a PASV port matching the range of PASV ports
		/// exposed in this profile.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal  void ReleasePassivePort(int port)
		{
            lock (this)
            {
                // The port is always removed from the in-use list. It returns to the pool only if
                // it still lies within the current range, so ports left outside a narrowed range
                // are dropped.
                inUsePassivePorts.Remove(port);
				
                if (port >= PASVPortMin && port <= PASVPortMax) 
				{
					passivePortsQueue.Enqueue( port);
					log.Debug("Released PASV port {0}", new object[] {port});
				}
				else
				{
					log.Debug("Discarding PASV port {0}", new object[] {port});
				}
            }
 		} 

		/// <summary>
		/// Get a PASV port from the configured range
		/// </summary>
		/// <returns>PASV port</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int NextPassivePort()
		{
            lock (this)
            {
                int port = 0;
                try
                {
                    // 0 means no port is free. Callers must treat 0 as "none available".
                    if (passivePortsQueue.Count > 0)
                    {
                        port = passivePortsQueue.Dequeue();
                        // The leased port is recorded so that a range rebuild does not enqueue it
                        // a second time while it is still in use.
                        inUsePassivePorts.Add(port);
                    }
                }
                catch (Exception e)
                {
                    log.Warn("Error obtaining next PASV port: {0}",
                        new object[] { e.Message });

                    port = 0;
                }
                log.Debug("Next passive port = {0}", new object[] { port });
                return port;
            }
		} 	

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RecalculatePassivePortQueue()
        {
            lock (this)
            {
                log.Debug("Recalculating PASV ports queue");
                Queue<int> newQueue = new Queue<int>();
                // Free ports that remain in range keep their existing order. Ports that fell
                // outside the new range are dropped.
                while (passivePortsQueue.Count > 0)
                {
                    int port = passivePortsQueue.Dequeue();
                    if (port >= PASVPortMin && port <= PASVPortMax)
                    {
                        newQueue.Enqueue(port);
                    }
                }
                // Adds newly covered ports, skipping any already queued or still leased. Example:
                // widening 5000–5001 to 5000–5003 while 5000 is leased adds 5002 and 5003 after
                // 5001.
                for (int i = PASVPortMin; i <= PASVPortMax; i++)
                {
                    if (!newQueue.Contains(i) && !inUsePassivePorts.Contains(i))
                    {
                        newQueue.Enqueue(i);
                    }
                }
                passivePortsQueue = newQueue;
            }
        }
	}
}
