#region Using Directives

using System;
using System.IO;
using System.Security.Principal;
using System.Threading;

using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Util.Debug;
using App.Text;
using Windows.Identity;
using System.Collections.Generic;
using System.Diagnostics;
using ActivationKeys;
using Messages;
using Scheduling;
using Transports;
using UserStores;

#endregion

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// Represents an FTP server.  Allows multiple sites to be hosted using the
    /// same IP address, with control over the host name limits accepted on each site.
    /// Object provider responds to following names:
    /// <ul>
    /// <li>server - returns the Server object</li>
    /// <li>filesystem - returns the virtual file-system</li>
    /// </ul>
    /// </summary>
    public class Server : IObjectProvider
    {
        internal const int                  DefaultPortLimit                = 25;
        internal const int                  ListenBacklog                   = 40;

        /// <summary>The product name and version that greetings and SYST/FEAT show</summary>
        internal static readonly string     ServerName                      = "CompleteFTP";
        internal static readonly string     ServerVersion                   = typeof( Server ).Assembly.GetName().Version.ToString();

        /// <summary>
        /// Logger
        /// </summary>
        private static Logger               log                             = Logger.GetLogger("Server");

        /// <summary>
        /// Signaled at the request of the admin that the server should shut down
        /// </summary>
        private static ManualResetEvent     stopRequestEvent                = new ManualResetEvent( false );

        // The configuration store and the configuration it loaded
        private ClusterHost                 configStore                     = null;
        private ConfigDataSet               config                          = null;
        // Translates reply messages
        private IMessageTranslator          messageTranslator               = null;
        // License mode
        private string                      licenseMessage                  = null;
        // Set when a valid license was found at start; without one only local connections are allowed
        private bool                        licensed                        = false;

        // The windows identity of the user that launched the server - ie. us
        private WindowsIdentity             launchIdentity                  = null;
        private EventLog                    eventLog                        = new EventLog();
        // Timeout handling
        private TimedEventThread            timeoutManager                  = new TimedEventThread( new LogTag( "Timeouts" ) );
        // Sites managed by this server
        private List<Site>                  sites                           = new List<Site>();
        // Makes the configured plug-ins (custom commands, triggers)
        private PlugIns.PlugInManager       plugInManager                   = null;
        // Tells the configured triggers of the server's events
        private ClusterServices.TriggerManager2 triggerManager              = null;
        // The machine's addresses, for the local-only rule
        private NetworkInfo                 networkInfo                     = new NetworkInfo();
        // Finds the configuration's users and groups and works out their permissions
        private PermissionNameResolver      userManager                     = null;
        // The virtual file system of the configuration, as administration sees it
        private VirtualFileSystem           fileSystem                      = null;
        // Sends the e-mail of the e-mail triggers
        private EmailNotification.EmailNotifier emailProcessor              = new EmailNotification.EmailNotifier( new LogTag( "Email" ) );

        #region Constructors

        /// <summary>
        /// Create an FTP server instance for the configuration at configPath. Not started or
        /// listening yet. When the configuration does not exist and schemaPath names a schema
        /// script, the configuration is created from it.
        /// </summary>
        public Server( string configPath, string schemaPath = null )
        {
            configStore = new ClusterHost( configPath, schemaPath );
            userManager = new PermissionNameResolver( this );

            // Subscribed for the whole application domain, so an unhandled exception on any thread
            // is logged here. The handler only logs and does not keep the process alive.
            System.AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

            // Entries go to the Application log under this source. If that source cannot be used,
            // writes fail, and WriteEventEntry absorbs the failure.
            eventLog.Log    = "Application";
            eventLog.Source = "CompleteFTP";
        }

        #endregion

        private void OnServerRowChanged( object sender, System.Data.DataRowChangeEventArgs e )
        {
            ConfigDataSet.ServerRow serverRow = (ConfigDataSet.ServerRow)e.Row;
            if ( serverRow.RowState == System.Data.DataRowState.Deleted || serverRow.RowState == System.Data.DataRowState.Detached
                || serverRow != config.MachineServerRow || serverRow.IsLogLevelNull() )
                return;
            try
            {
                Level level = Level.GetLevel( LogLevelHelper.GetLogLevel( serverRow.LogLevel ) );
                if ( level != Logger.CurrentLevel )
                {
                    Logger.CurrentLevel = level;
                    log.Info( "Logging level = " + Logger.CurrentLevel );
                }
            }
            catch ( Exception ex )
            {
                log.Error( ex );
            }
        }

        private void OnPlugInRowChanged( object sender, System.Data.DataRowChangeEventArgs e )
        {
            if ( e.Action == System.Data.DataRowAction.Commit || e.Row.RowState == System.Data.DataRowState.Deleted || e.Row.RowState == System.Data.DataRowState.Detached
                || ((ConfigDataSet.PlugInRow)e.Row).PlugInTypeID != PlugIns.PlugInManager.TriggerType.ToString() )
                return;
            triggerManager.ReloadTriggers();
        }

        #region OnUnhandledException

        internal void OnUnhandledException( object sender, UnhandledExceptionEventArgs e )
        {
            // ExceptionObject is typed object; the direct cast assumes it holds an Exception.
            log.Error( "Unhandled exception in server", (Exception)e.ExceptionObject );
        }

        #endregion

        #region Start

        /// <summary>
        /// Start all sites and begin accepting connections.
        /// User is responsible for waiting until the server stops before
        /// closing down the application - use Stop()
        /// </summary>
        public void Start()
        {
            Start( true );
        }

        /// <summary>
        /// Start server. Optionally start listening.
        /// </summary>
        public void Start( bool startListeners )
        {
            ConfigDataSet configDataSet = null;
            int maxThreads, completionMaxThreads;

            // Any exception escaping this block is written to the event log and then rethrown, so
            // the caller still sees the failure.
            try
            {
                configDataSet = configStore.Load();
                config = configDataSet;
                messageTranslator = new MessageTranslator( configDataSet );
                plugInManager = new PlugIns.PlugInManager( this, configDataSet );
                triggerManager = new ClusterServices.TriggerManager2( plugInManager, this );
                // Cleared first so the admin messages afterwards come only from this start: the
                // edition error and each site's display key.
                configDataSet.ClearServerMessages();

                log.Info( "Starting server" );
                if ( configDataSet.Version.Count > 0 )
                    log.Info( "Config version = {0}.{1}.{2}",
                        configDataSet.VersionMajor, configDataSet.VersionMiddle, configDataSet.VersionMinor );

                ThreadPool.GetMaxThreads( out maxThreads, out completionMaxThreads );
                log.Info( "Using " + maxThreads + " worker threads, " + completionMaxThreads + " completion port threads" );

                launchIdentity = WindowsIdentity.GetCurrent();
                if ( log.InfoEnabled && launchIdentity != null )
                {
                    log.Info( "Running as '" + launchIdentity.Name + "'" );
                }

                // Set only by the edition check below. A missing, invalid or unreadable license
                // leaves it false, so all enabled sites still start.
                bool restrictedMode = false;

                log.Info( "Found server configuration" ); 
                ConfigDataSet.ServerRow serverRow = configDataSet.MachineServerRow;

                // Server logging level
                try 
                {
                    // A log level that cannot be mapped is only logged, and startup continues at
                    // the level already in force.
                    Logger.CurrentLevel = Level.GetLevel( LogLevelHelper.GetLogLevel( serverRow.LogLevel ) );
                    log.Info( "Logging level = " + Logger.CurrentLevel );
                }
                catch ( Exception e )
                {
                    log.Error( e );
                }
                // A level saved later (the manager's Logs view, through the admin API) applies at once,
                // as do the triggers' settings (the manager's Events view).
                configDataSet.Server.RowChanged += OnServerRowChanged;
                configDataSet.PlugIn.RowChanged += OnPlugInRowChanged;
                
                // Check license
                log.Debug( "Checking license" );
                // Errors while reading the license are logged and swallowed, leaving
                // restrictedMode false.
                try
                {
                    ActivationKeyReader license = serverRow.CreateLicenseValidator( null );
                    if ( license == null )
                    {
                        log.Warn( "No license found - running in RESTRICTED MODE" );
                    }
                    else if ( license.IsDecrypted() && license.IsMachineValid() )
                    {
                        licensed = true;
                        // IsFirstFlagSet only picks the trial or production wording; it does not
                        // affect startup.
                        log.Info( "{0} {1} license found", license.EditionLevel().ToString(), (license.IsTrial() ? "trial" : "production") );

                        // is the license edition satisfactory?
                        if ( configDataSet.Version.Count > 0 && (int)license.EditionLevel() < (int)configDataSet.ConfigEdition )
                        {
                            // Running a lower edition than configured
                            string error = String.Format( "The server was not started because the installed license is for a lower edition.  {0} features have been enabled, but the installed license is only for the {1} edition.", configDataSet.ConfigEdition, license.EditionLevel() );
                            // The null Exception argument sits before the format values for {0}
                            // and {1}.
                            log.Warn( "License edition, {0}, is less than config edition, {1}.", (Exception)null, license.EditionLevel(), configDataSet.ConfigEdition );
                            log.Error( error );
                            // Editions are compared by their integer values, so a license edition
                            // numerically below the configured one holds back every non-system
                            // site.
                            restrictedMode = true;
                            configDataSet.AddServerMessage( error );    // show this message to the admin in the Status tool
                        }
                    }
                    else
                    {
                        log.Warn( "No valid license found - running in RESTRICTED MODE.  License message: {0}", (Exception)null, license.LastError() );
                    }
                }
                catch ( Exception e )
                {
                    log.Error( "Error while reading license", e );
                }                    

                // Detect process user
                log.Debug( "Initializing process user" );
                WindowsProcessUser.EnsureInstance();

                // create all sites as configured and start all sites as appropriate
                foreach ( ConfigDataSet.ServerSiteRow serverSiteRow in serverRow.GetServerSiteRows() )
                {
                    // Each site is handled on its own: an exception is logged, the loop moves on,
                    // and that site is never added to sites.
                    try
                    {
                        ConfigDataSet.SiteRow siteRow = serverSiteRow.SiteRow;
                        log.Debug( "Found server-site: {0}", siteRow.Name );

                        if (siteRow.Enabled == false) 
                        {
                            log.Debug( "Server-site, {0}, is disabled", siteRow.Name );
                            continue;
                        }

                        log.Debug( "Creating site: {0}", siteRow.Name );
                        // The runner is built even for sites that restricted mode will skip,
                        // because IsSystem is asked of the runner.
                        Site site = new Site( siteRow, this );
                        // In restricted mode only system sites are kept. Skipped sites are not
                        // added, so they never count towards the check after the loop.
                        if (restrictedMode == true && site.IsSystemSite == false) 
                        {
                            log.Info( "Not starting site: {0}", siteRow.Name );
                            continue;
                        }

                        // With startListeners false, sites are created and kept but never started.
                        if ( startListeners )
                        {
                            log.Info( "Starting site: {0}", siteRow.Name );
                            try
                            {
                                site.Start();
                            }
                            finally
                            {
                                // Runs even when Start throws, so the display key still reaches
                                // the admin messages. The exception then goes to the catch below,
                                // and the site is not added.
                                if ( site.DisplayKey() != null && site.DisplayKey() != "" )
                                {
                                    configDataSet.AddServerMessage( site.DisplayKey() );
                                }
                            }
                        }

                        // Reached only when the site started, or when listeners are not being
                        // started.
                        sites.Add( site );
                    }
                    catch ( Exception e )
                    {
                        log.Error( "Error while starting site", e );
                    }
                }

                // An empty list means every site was disabled, skipped or failed. The throw also
                // reaches the outer catch, so two event entries are written.
                if ( sites.Count == 0 )
                {
                    log.Error( "No sites started." );
                    WriteEventEntry( "No sites started.  Check log for details.", EventLogEntryType.Error );
                    throw new ServerErrorException( "Could not start any sites" );
                }

                WriteEventEntry( "Started sites: " + ListJoiner.JoinItems( sites, ", " ), EventLogEntryType.Information );

                configStore.StartCluster( triggerManager );

                // Started last; if any step above throws, the timeout manager is never started.
                timeoutManager.Start();
                log.Info( "Server running: {0} - {1}", serverRow.Name, ListJoiner.JoinItems( sites, ", " ) );
                triggerManager.RaiseStartServer();
            }
            catch (Exception e)
            {
                // The throw below rethrows the same exception with its stack trace intact.
                string logMessage = string.Format("Complete FTP Service failed to start\n{0}: {1}\n{2}", e.GetType(), e.Message, e.StackTrace);
                WriteEventEntry(logMessage, EventLogEntryType.Error);
                throw;
            }
        }

        #endregion

        #region WriteEventEntry

        /// <summary>
        /// Event-log failures are logged and swallowed, so they never abort startup or hide the
        /// exception being reported.
        /// </summary>
        private void WriteEventEntry( string entry, EventLogEntryType entryType )
        {
            try
            {
                eventLog.WriteEntry( entry, entryType );
            }
            catch( Exception e )
            {
                log.Error( "Could not write to Windows event-log", e );
            }
        }

        #endregion
     
        #region Stop

        /// <summary>
        /// Shut down all listeners for all sites.  This method does NOT
        /// wait for the server to clear all connections before returning,
        /// so you should not return control to the OS until Join returns.
        /// </summary>
        public void Stop()
        {
            log.Info( "Stopping server" );

            foreach ( Site site in sites )
            {
                // Each site gets CloseAll before Stop. Sites skipped or failed at start are not in
                // the list and are not touched.
                site.CloseAll();             
                site.Stop();
            }

            configStore.StopCluster();

            // generate all server-stop events
            if ( triggerManager != null )
            {
                triggerManager.RaiseStopServer();
                triggerManager.DisposeTriggers();
            }
            stopRequestEvent.Set();

            // The event is set before this line, so Join may already have returned.
            timeoutManager.Stop();
        }

        #endregion

        #region Join

        /// <summary>
        /// Wait for the server to shut down.  Returns when all active connections
        /// are gone.
        /// </summary>
        public void Join( string consoleMessage )
        {
            log.Info( "Waiting for server to stop." );
            if ( consoleMessage != null )
            {
                Console.Out.WriteLine( consoleMessage );
            }

            // The event is static and never reset here, so once any Server calls Stop, every later
            // Join returns at once.
            stopRequestEvent.WaitOne( );
            log.Info( "Server stopped." );
        }

        #endregion

        

        #region CheckLicense

        /// <summary>
        /// Test the current license from single server.
        /// Returns true if no license, or invalid license
        /// </summary>
        internal bool CheckLicense()
        {
            // Check license
            try
            {
                // Only existence and validity are checked; the edition comparison made in Start is
                // not repeated here.
                ActivationKeyReader license = config.MachineServerRow.CreateLicenseValidator( null );
                if ( license == null )
                {
                    licenseMessage = "No license found for this server";
                    return true;
                }
                else if ( license.IsDecrypted() && license.IsMachineValid() )
                {
                    licenseMessage = "License OK";
                    return false;
                }
                else
                {
                    licenseMessage = license.LastError();
                    return true;
                }
            }
            catch ( Exception ex )
            {
                // Any exception counts as a license problem and returns true.
                log.Error( "License error: ", ex );
                licenseMessage = "License error";
                return true;
            }
        }

        #endregion

        #region Accessors	

        // access to timed events (timeouts)
        internal TimedEventThread GetTimedEventThread()
        {
            return timeoutManager;
        }

        // the machine's network addresses
        internal NetworkInfo GetNetworkInfo()
        {
            return networkInfo;
        }

        // the configuration store
        internal ClusterHost ConfigStore
        {
            get { return configStore; }
        }

        // the loaded configuration
        internal ConfigDataSet Config
        {
            get { return config; }
        }

        internal ConfigDataSet GetConfigSet()
        {
            return config;
        }

        // the virtual file system of the configuration, for administration (each site has its own
        // for its sessions)
        internal VirtualFileSystem GetVirtualFileSystem()
        {
            if ( fileSystem == null )
            {
                fileSystem = new VirtualFileSystem( config, null );
            }
            return fileSystem;
        }

        // the users and groups of the configuration
        internal PermissionNameResolver UserManager
        {
            get { return userManager; }
        }

        // the configured plug-ins
        internal PlugIns.PlugInManager PlugInManager
        {
            get { return plugInManager; }
        }

        // the configured triggers
        internal ClusterServices.TriggerManager2 TriggerManager
        {
            get { return triggerManager; }
        }

        // the name of this server (its Server row)
        internal string Name
        {
            get { return config.MachineServerRow.Name; }
        }

        // sends the e-mail that triggers queue
        internal EmailNotification.EmailNotifier EmailProcessor
        {
            get { return emailProcessor; }
        }

        // a new file in the temporary folder, named by the pattern with a unique text for {0}
        internal FileStream CreateTempFile( string pattern )
        {
            string path = Path.Combine( Path.GetTempPath(), string.Format( pattern, Guid.NewGuid().ToString( "N" ) ) );
            return new FileStream( path, FileMode.CreateNew, FileAccess.ReadWrite );
        }

        // translates the messages of replies
        internal IMessageTranslator GetMessageTranslator()
        {
            return messageTranslator;
        }

        // Without a valid license only connections from this machine are allowed
        internal bool LocalOnly()
        {
            return !licensed;
        }

        internal bool IsRestrictedMode
        {
            get { return LocalOnly(); }
        }

        internal ServerMode Mode()
        {
            return licensed ? ServerMode.Normal : ServerMode.RestrictedMode;
        }

        // list of sites
        internal List<Site> GetSites()
        {
            return sites;
        }

        // count of number of sessions on all sites
        internal int GetSessionCount()
        {
            int count = 0;

            foreach ( Site site in sites )
            {
                // Counts only sites in the list, which holds just those kept by Start.
                count += site.CountActiveSessions();
            }

            return count;
        }

        public WindowsIdentity LaunchUserIdentity
        {
            get { return launchIdentity; }
        }

        // accessor to get a site by ID
        internal Site GetSiteById( Guid siteID )
        {
            foreach ( Site site in sites )
            {
                if ( site.SiteID == siteID )
                {
                    return site;
                }
            }

            // Throws rather than returning null. Disabled, skipped or failed sites are not in the
            // list and so are never found.
            throw new IndexOutOfRangeException( "No such site: " + siteID );        
        }

        #endregion

        #region IObjectProvider - GetObject

        public object GetObject( string name )
        {
            // Matching ignores case. A null name throws, unknown names return null, and filesystem
            // is null until Start has created it.
            switch ( name.ToLower() )
            {
                case "server":
                    return this;
                case "filesystem":
                    return config != null ? GetVirtualFileSystem() : null;
            }

            return null;
        }

        #endregion
    }
}
