using System;
using System.Collections;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;


using EnterpriseDT.Util.Debug;

using EnterpriseDT.Mentalis.Security.Ssl;
using EnterpriseDT.Mentalis.Security.Certificates;


namespace EnterpriseDT.Net.Ftp.Ssl
{
    /// <summary>
    /// Holds the distinguished name information of a server certificate.
    /// </summary>
    public class SSLFTPDistinguishedName
    {
        private Hashtable _subjectComponents;
 
        internal SSLFTPDistinguishedName(NameAttributeList distinguishedName)
        {
            // Subject components are stored in a hash so they may be retrieved  
            // using a given OID. 
            _subjectComponents = new Hashtable();
            // When two attributes share an OID, the later one overwrites the earlier, so only one
            // value per OID is kept.
            for (int i=0; i<distinguishedName.Count; i++)
            {
                _subjectComponents[distinguishedName.GetByIndex(i).OID] =
                    distinguishedName.GetByIndex(i).Value;
            }
        }

        /// <summary>
        /// CN: The server identifier.
        /// </summary>
        public string CommonName
        {
            get
            {
                return this["2.5.4.3"];
            }
        }

        /// <summary>
        /// O: The organization name.
        /// </summary>
        public string OrganizationName
        {
            get
            {
                return this["2.5.4.10"];
            }
        }

        /// <summary>
        /// OU: The organization unit.
		/// </summary>
        public string OrganizationalUnitName
        {
            get
            {
                return this["2.5.4.11"];
            }
        }

        /// <summary>
        /// S: The address of the certificate holder
        /// </summary>
        public string StreetAddress
        {
            get
            {
                return this["2.5.4.9"];
            }
        }

        /// <summary>
        /// L: The city in which the holder resides.
        /// </summary>
        public string LocalityName
        {
            get
            {
                return this["2.5.4.7"];
            }
        }

        /// <summary>
        /// S: the state in which the holder resides.
        /// </summary>
        public string StateOrProvinceName
        {
            get
            {
                return this["2.5.4.8"];
            }
        }

        /// <summary>
        /// C: The country in which the holder resides.
        /// </summary>
        public string CountryName
        {
            get
            {
                return this["2.5.4.6"];
            }
        }

        /// <summary>
        /// Gets the subject component with the specified OID.
        /// </summary>
        /// <param name="oid">The OID of the component to retrieve.</param>
        /// <value>
        /// A string that specifies the list of subject components.
        /// </value>
        public string this[string oid]
        {
            get 
            { 
                // This returns null when the name has no component with that OID.
                return (string)_subjectComponents[oid]; 
            }
        }

        public override string ToString()
        {
            // This can be null when the subject has no CN.
            return CommonName;
        }
    }

    /// <summary>
    /// Represents an X.509 extension.
    /// </summary>
    public class SSLFTPExtension
    {
        private CertificateExtension _extension;

        internal SSLFTPExtension(CertificateExtension extension)
        {
            _extension = extension;
        }

        /// <summary>
        /// Gets the object identifier of this extension.
        /// </summary>
        public string OID
        {
            get
            {
                return _extension.OID;
            }
        }
  
        /// <summary>
        /// Gets a value that specifies whether this extension has been identified by
        /// the certificate issuer as pertaining to information that is critical.
        /// </summary>
        public bool  IsCritical
        {
            get
            {
                return _extension.IsCritical;
            }
        }
 
        /// <summary>
        /// Gets the extension-specific value of the extension.
        /// </summary>
        public byte[] Value
        {
            get
            {
                return _extension.Value;
            }
        }
    }

    /// <summary>
    /// An FTP client capable of using SSL secure sockets.
    /// </summary>
    public class SSLFTPClient : ExFTPClient
    {
        private const char PROTECTION_TYPE_CLEAR = 'C';
        private const char PROTECTION_TYPE_PRIVATE = 'P';
        private const string AUTH_TLS = "TLS";
        private const string AUTH_SSL = "SSL";

        private Logger _log;
        private bool _implicitMode;
        private bool _useSessionResumption;
        private bool _useClientHelloExtension;
        private SecureFTPCompatibilityFlags _forceConnectModeExtensions;
        private SslContext _secureType;
        private SSLFTPCertificate _clientCert;
        private SSLFTPCertificate _serverValidationCertificate;
        private string _hostName;
        private SSLFTPSSLVersion _sslMinVersion;
        private SSLFTPSSLVersion _sslMaxVersion;

        /// <summary>
        /// Called when the client's identity is being validated. By handling this event
        /// handler, you must validate the certificate returned in the event
        /// parameters.
        /// </summary>
        public event ServerValidationHandler ValidatingServer;

        // Remote host (needed if connect is called without specifying host).
        public override String RemoteHost
        {
            set
            {
                // Only the first host assigned becomes the expected certificate name. A name set
                // through ServerCommonName, or an earlier host, is not overwritten.
                if (_secureType.ServerCommonName == null) 
                    _secureType.ServerCommonName = value;
                base.RemoteHost = value;
            }
            get 
            {
                return base.RemoteHost;
            }
        }


        /// <summary>
        /// Initializes a new instance of <see cref="SSLFTPClient" />.
        /// </summary>
        public SSLFTPClient()
        {
            // Default to negotiate if no versions are specified.
            _hostName = AUTH_TLS;
            _sslMinVersion = SSLFTPSSLVersion.DETECT;
            _sslMaxVersion = SSLFTPSSLVersion.DETECT;

            _log = Logger.GetLogger("SSLFTPClient");
            _implicitMode = false;
            // The context starts with no protocols, so an explicit-mode connection opens
            // unencrypted until Auth.
            _secureType = new SslContext(EnterpriseDT.Mentalis.Security.Ssl.SecureProtocol.None);
            _secureType.ConnectionEnd = ConnectionEnd.Client;
            // Left null so the first RemoteHost assignment can supply the expected name.
            _secureType.ServerCommonName = null;
            _secureType.SendRootCertificate = true; 
            // The cipher mask is stored as a raw number in the same field that CipherSuites reads
            // and writes, so this is the default the getter reports.
            _secureType.Algorithms = (SslAlgorithms)1300384;
            // The callback is wired once here. It only takes part in validation when
            // ValidatingServer has a handler.
            _secureType.VerifyCertificate = new CertificateValidation.CertificateValidationHandler(OnValidateServer);
            _useSessionResumption = true;
            _useClientHelloExtension = true;
            _forceConnectModeExtensions = SecureFTPCompatibilityFlags.Standard;
        }

        /// <summary>
        /// Connects to a secure FTP host.
        /// </summary>
        /// <exception cref="FTPException">Thrown when the server replies with an invalid response code.</exception>
        /// <exception cref="System.IO.IOException">Thrown when the connection cannot be established.</exception>
        public override void Connect()
        {
            CheckConnection(false);

            if (remoteHost == null)
                throw new SSLFTPException("RemoteHost not set.", new object[0]);

            // A negative port means none was chosen. It defaults to 990 for implicit FTPS and 21
            // for explicit FTPS.
            if (controlPort < 0)
                controlPort = _implicitMode ? 990 : 21;
            
            if (_log.DebugEnabled) 
              _log.Debug("Connecting to " + remoteHost + ":" + controlPort);

            // In implicit mode TLS starts as soon as the socket connects, so the protocols must be
            // set now. In explicit mode the socket starts plain and Auth sets the protocols later.
            if (_implicitMode)
                setSSLProtocol(_secureType, _sslMinVersion, _sslMaxVersion);
            else 
                _secureType.Protocol = EnterpriseDT.Mentalis.Security.Ssl.SecureProtocol.None;

            SecureFtpConnection secureControlConnection = new SecureFtpConnection(
                _implicitMode,          // Is implicit.
                socks,
                ProxySettings,
                _secureType,
                remoteHost,
                controlPort,
                timeout,
                _forceConnectModeExtensions,
                ControlEncoding,
                logTag);

            secureControlConnection.ForceConnectModeExtensions = ForceConnectModeExtensions;

            control = secureControlConnection;

            InitializeNewFTPConnection(); 
        }

        /// <summary>
        /// Quits the session and restores the client's default secure protocol.
        /// </summary>
        public override void Quit()
        {
            try
            {
                base.Quit();
            }
            finally
            {
                // Restore the client to its default state.
                _secureType.Protocol = EnterpriseDT.Mentalis.Security.Ssl.SecureProtocol.None;
            }
        }
        /// <summary>
        /// Changes the secure connection to SSL/TLS. This method can be used when implicit FTPS
        /// is being used.
        /// <br><br>PROT 'P' and PBSZ 0.</br>
        /// </summary>
        /// <exception cref="FTPException">FTP server reply was unexpected.</exception>
        public void Auth()
        {
            CheckConnection(true);

            if (!_implicitMode)
                throw new SSLFTPException("This version of Auth() can be used with implicit FTPS only.", new object[0]);
            
            // PBSZ must precede PROT. Both need the implicit connection to already report
            // IsSecure.
            Pbsz(0);

            Prot(SSLFTPDataProtectionType.Private); 
        }

        /// <summary>
        /// Changes the secure connection to the specified connection type. This
        /// method can be used when explicit FTPS is being used.
        /// AUTH TLS or AUTH SSL will be issued, 
        /// PROT 'P' and PBSZ 0 will be sent if secureDataChannels is true. 
        /// </summary>
        /// <exception cref="FTPException">FTP server reply was unexpected.</exception>
        public void Auth(SSLFTPSSLVersion sslVersion)
        {
            Auth(sslVersion, true);
        }

        /// <summary>
        /// Changes the secure connection to the specified connection type. This
        /// method can be used when explicit FTPS is being used.
        /// AUTH TLS or AUTH SSL will be issued, 
        /// PROT 'P' and PBSZ 0 will be sent if secureDataChannels is true. 
        /// </summary>
        /// <exception cref="FTPException">FTP server reply was unexpected.</exception>
        public void Auth(SSLFTPSSLVersion sslVersion, bool secureDataChannels)
        {
            // Only the minimum comes from the caller. The maximum is whatever MaxSSLVersion holds.
            Auth(sslVersion, _sslMaxVersion, secureDataChannels);
        }
        
        /// <summary>
        /// Changes the secure connection to the specified connection type. This
        /// method can be used when explicit FTPS is being used.
        /// AUTH TLS or AUTH SSL will be issued, 
        /// PROT 'P' and PBSZ 0 will be sent if secureDataChannels is true. 
        /// </summary>
        /// <exception cref="FTPException">FTP server reply was unexpected.</exception>
        public void Auth(SSLFTPSSLVersion minSsl, SSLFTPSSLVersion maxSsl, bool secureDataChannels)
        {
            if (_implicitMode)
                throw new SSLFTPException("This version of Auth() can be used with explicit FTPS only.", new object[0]);

            CheckConnection(true);

            setSSLProtocol(_secureType, minSsl, maxSsl);

            FTPReply reply;
            
            // For FTP (TLS), use AUTH TLS
            reply = SecureControlConnection.SendCommand("AUTH " + _hostName);
            
            try
            {
                // AUTH succeeds on 234, 334 or 200. Any other reply falls through to the SSL
                // attempt.
                lastValidReply = SecureControlConnection.ValidateReply(reply, new string[]{ "234", "334", "200"});
            }
            catch(FTPException ex) 
            {
                // If TLS failed, fall back to SSL.
                _log.Debug("AUTH "+_hostName+" failed. Trying SSL (" + ex.Message + ")");
                // The switch to SSL is kept in the field, so later Auth calls on this instance
                // send AUTH SSL first. If AUTH SSL is also rejected, that FTPException reaches the
                // caller.
                _hostName = AUTH_SSL;

                reply = SecureControlConnection.SendCommand("AUTH " + _hostName);
                lastValidReply = SecureControlConnection.ValidateReply(reply, new string[]{ "234", "334", "200"});        
            }

            // This must come after the reply is accepted and before Pbsz and Prot, because both
            // throw unless the connection is marked secure.
            SecureControlConnection.MarkSecure();

            if (secureDataChannels)
            {
                // The FTPS protocol requires PBSZ before PROT, so this order must stay.
                Pbsz(0);

                Prot(SSLFTPDataProtectionType.Private); 
            }
        }
        
        #region implementation
        //----------------------------------------------
        //      Implementation
        //----------------------------------------------

        private void setSSLProtocol(SslContext data, SSLFTPSSLVersion minSSL, SSLFTPSSLVersion maxSSL)
        {
            // The minimum is resolved before the maximum, so this comparison sees maxSSL as the
            // caller gave it, which may still be DETECT. When the max is TLS11, a DETECT min
            // becomes TLS1.
            if (minSSL == SSLFTPSSLVersion.DETECT)
            {
                if (maxSSL >= SSLFTPSSLVersion.TLS1)
                    minSSL = SSLFTPSSLVersion.TLS1;
                else
                    minSSL = maxSSL;
            }

            if (maxSSL == SSLFTPSSLVersion.DETECT)
                maxSSL = SSLFTPSSLVersion.TLS12;

            // The min and max setters accept any pair, so an inverted range is only rejected here,
            // when Connect (implicit) or Auth applies it.
            if (minSSL > maxSSL)
                throw new SSLFTPException("Minimum SSL version {0} cannot be greater than maximum version {1}.", minSSL, maxSSL);

            EnterpriseDT.Mentalis.Security.Ssl.SecureProtocol secureProtocols = EnterpriseDT.Mentalis.Security.Ssl.SecureProtocol.None;

            // The range check and the early break assume Enum.GetValues returns versions in
            // ascending numeric order and that SSLFTPSSLVersion orders SSL3 up to TLS12. For
            // example, with min TLS1 and max TLS12 the result is Tls1 | Tls11 | Tls12.
            foreach (SSLFTPSSLVersion version in Enum.GetValues(typeof(SSLFTPSSLVersion)))
            {
                if (version >= minSSL)
                {
                    if (version > maxSSL)
                        break;

                    else if (version != SSLFTPSSLVersion.DETECT && version >= minSSL && version <= maxSSL)
                    {
                        switch (version)
                        {
                            case SSLFTPSSLVersion.SSL3:
                                secureProtocols |= EnterpriseDT.Mentalis.Security.Ssl.SecureProtocol.Ssl3;
                                break;
                            case SSLFTPSSLVersion.TLS1:
                                secureProtocols |= EnterpriseDT.Mentalis.Security.Ssl.SecureProtocol.Tls1;
                                break;
                            case SSLFTPSSLVersion.TLS11:
                                secureProtocols |= EnterpriseDT.Mentalis.Security.Ssl.SecureProtocol.Tls11;
                                break;
                            case SSLFTPSSLVersion.TLS12:
                                secureProtocols |= EnterpriseDT.Mentalis.Security.Ssl.SecureProtocol.Tls12;
                                break;
                            default:
                                throw new SSLFTPException("Unrecognized SSL version, {0}.", version);
                        }
                    }
                }
            }

            _log.Info("SetSSLProtocol={0}", secureProtocols);

            data.Protocol = secureProtocols;
        }

        /// <summary>
        /// Sends the CCC command. Use this if you would like to clear the control channel which
        /// turns the connection back into a standard FTP connection but maintains standard
        /// FTP commands.
        /// </summary>
        /// <exception cref="FTPException">FTP server reply was unexpected.</exception>
        public void ClearControlChannel()
        {
            CheckConnection(true);

            // This is checked before the implicit-mode test, so an unsecured connection always
            // gets the AUTH message.
            if (!SecureControlConnection.IsSecure)
                throw new FTPException("Must issue \"AUTH\" command before issuing \"CCC\" command.");
            
            if (IsImplicitFTPS)
                throw new SSLFTPException("The \"CCC\" command can be used with explicit FTPS only.", new object[0]);

            // The connection is told before CCC is sent, and it is told again only after the reply
            // is accepted. A rejected reply throws before EndClearControlChannel runs.
            SecureControlConnection.BeginClearControlChannel();
            FTPReply reply = SecureControlConnection.SendCommand("CCC");
            string[] expectedReplies = new string[]{"234", "200"};
            lastValidReply = SecureControlConnection.ValidateReply(reply, expectedReplies);
            SecureControlConnection.EndClearControlChannel();
        }

        /// <summary>
        /// Sets the data-transfer protection type. 
        /// <br><b>Throws</b> FTPException if the secure control connection has not yet been established.</br>
        /// <br><i>Note: The secure channels must be established before sending this command.</i></br>
        /// </summary>
        /// <param name="protectionType">Type of protection to use on secure data transfers.
        /// <example>For example:
        /// <code>client.Prot(SSLFTPDataProtectionType.Private)</code></example></param>
        /// <exception cref="FTPException">FTP server reply was unexpected.</exception>
        public void Prot(SSLFTPDataProtectionType protectionType)
        {
            CheckConnection(true);

            if (!SecureControlConnection.IsSecure)
                throw new FTPException("Must issue \"AUTH\" command or use implicit SSL before issuing \"PBSZ\" command.");
            
            char type = 
                (protectionType == SSLFTPDataProtectionType.Private) ? 
                    PROTECTION_TYPE_PRIVATE : PROTECTION_TYPE_CLEAR;

            FTPReply reply = SecureControlConnection.SendCommand("PROT " + type);
            lastValidReply = SecureControlConnection.ValidateReply(reply, new string[]{"200"});

            // Let secure connection know that the bit has been set.
            SecureControlConnection.SetSecureDataChannel(
                (protectionType == SSLFTPDataProtectionType.Private));
        }

        /// <summary>
        /// Sets the protection-buffer size. 
        /// <br><b>Throws</b> FTPException if the secure control connection hasn't yet been established.</br>
        /// <br><i>Note: Only a buffer-size of 0 is supported.</i></br>
        /// </summary>
        /// <param name="bufferSize">Buffer size which must be 0 for this implementation.</param>
        /// <exception cref="FTPException">FTP server reply was unexpected.</exception>
        public void Pbsz(int bufferSize)
        {
            CheckConnection(true);

            if (!SecureControlConnection.IsSecure)
                throw new FTPException("Must issue \"AUTH\" command or use implicit SSL before issuing \"PBSZ\" command.");

            // Only a buffer-size of 0 is allowed for this implementation.
            if (bufferSize != 0)
                throw new FTPException("The buffer-size defined by the PBSZ command must be 0.");

            FTPReply reply = SecureControlConnection.SendCommand("PBSZ " + bufferSize);
            // Both 200 and 235 count as success.
            lastValidReply = SecureControlConnection.ValidateReply(reply, new string[]{"200", "235"});
        }


        /// <summary>
        /// Gets or sets a value that indicates what type of server(s) to communicate with. 
        /// </summary>
        public SecureFTPCompatibilityFlags ServerCompatibility
        {
            set
            {
                CheckConnection(false);
                _forceConnectModeExtensions = value;
            }
            get
            {
                return _forceConnectModeExtensions;
            }
        }

        /// <summary>
        /// Gets/sets the client certificate to be used when connecting.
        /// This must be set before calling Connect().
        /// </summary>
        public SSLFTPCertificate ClientCertificate
        {
            get
            {
                return _clientCert;
            }

            set
            {
                CheckConnection(false);
                // The wrapper and the context are updated together. Null clears both, so no client
                // certificate is sent.
                _clientCert = value;
                _secureType.Certificate = 
                    value == null ? null : value.GetCertificate();
            }

        }

        /// <summary>
        /// Gets/sets the server certificate to be used when connecting.
        /// If you wish to check the server's certificate when connecting,
        /// pass the certificate you expect to receive from the server.
        /// </summary>
        public SSLFTPCertificate ServerValidationCertificate
        {
            set
            {
                CheckConnection(false);
                _serverValidationCertificate = value;
                // Null clears the expected server certificate in the context.
                _secureType.VerifyTrustedCertificate =
                    value == null ? null : value.GetCertificate();
            }
            get
            {
                return _serverValidationCertificate;
            }
            
        }

        /// <summary>
        /// Gets the SSLFTPCertificate object representing the remote server's public key
        /// </summary>
        public SSLFTPCertificate ServerCertificate
        {
            get
            {
                CheckConnection(true);

                // A certificate exists only after AUTH or an implicit handshake, so asking earlier
                // throws.
                if (!SecureControlConnection.IsSecure)
                    throw new FTPException("Must issue \"AUTH\" command or use implicit SSL before the server certificate may be accessed.");

                return SecureControlConnection.ServerCertificate;
            }
        }


        /// <summary>
        /// Gets a value that indicates whether the control channel is secured.
        /// </summary>
        public bool IsControlChannelSecure
        {
            get
            {
                // IsConnected is checked first, so the control connection is not queried when not
                // connected.
                return IsConnected && SecureControlConnection.IsSecure;
            }
        }     
        
        /// <summary>
        /// Gets/sets a value that indicates whether the connection to the FTP server will perform SSL/TLS upon connecting.
        /// This is also known as "implicit FTPS".
        /// </summary>
        public bool IsImplicitFTPS
        {
            set
            {
                CheckConnection(false);
                _implicitMode = value;
            }
            get
            {
                return _implicitMode;
            }
        }
        
        /// <summary>
        /// Gets or sets a value that indicates whether to use SSL/TLS session resumption (where supported). The default is true.
        /// </summary>
        public bool UseSessionResumption 
        {
            set
            {
                CheckConnection(false);
                _useSessionResumption = value;

                if (value)
                {
                    // Clear the DisableSessionResumption bit.
                    _secureType.SecurityFlags &= ~SecurityFlags.DisableSessionResumption;
                }
                else
                {
                    _secureType.SecurityFlags |= SecurityFlags.DisableSessionResumption;
                }
            }

            get
            {
                return _useSessionResumption;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether to use the SSL/TLS client hello extensions. By default 
        /// the client hello extensions are enabled.
        /// </summary>
        public bool UseClientHelloExtension 
        {
            set
            {
                CheckConnection(false);
                _useClientHelloExtension = value;
                
                if (value)
                {
                    // Clear the DisableClientHelloExtension bit.
                    _secureType.SecurityFlags &= ~SecurityFlags.DisableClientHelloExtension;
                }
                else
                {
                    _secureType.SecurityFlags |= SecurityFlags.DisableClientHelloExtension;
                }
            }
            get
            {
                return _useClientHelloExtension;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether to perform certificate validation.
        /// </summary>
        public SecureFTPServerValidationType ServerValidation
        {
            set
            {
                switch (value)
                {
                    case SecureFTPServerValidationType.None:
                        _secureType.CredentialsVerification = EnterpriseDT.Mentalis.Security.Ssl.CredentialVerification.None;
                        break;

                    case SecureFTPServerValidationType.Callback:
                        _secureType.CredentialsVerification = EnterpriseDT.Mentalis.Security.Ssl.CredentialVerification.Manual;
                        break;

                    case SecureFTPServerValidationType.AutomaticNoNameCheck:
                        _secureType.CredentialsVerification = EnterpriseDT.Mentalis.Security.Ssl.CredentialVerification.AutoWithoutCName;
                        break;

                    case SecureFTPServerValidationType.Automatic:
                        _secureType.CredentialsVerification = EnterpriseDT.Mentalis.Security.Ssl.CredentialVerification.Auto;
                        break;

                    // Unlisted values fall back to full automatic checking.
                    default:
                        _secureType.CredentialsVerification = EnterpriseDT.Mentalis.Security.Ssl.CredentialVerification.Auto;
                        break;
                }
            }
            get
            {
                switch (_secureType.CredentialsVerification)
                {
                    case EnterpriseDT.Mentalis.Security.Ssl.CredentialVerification.None:
                        return SecureFTPServerValidationType.None;

                    case EnterpriseDT.Mentalis.Security.Ssl.CredentialVerification.Manual:
                        return SecureFTPServerValidationType.Callback;

                    case EnterpriseDT.Mentalis.Security.Ssl.CredentialVerification.AutoWithoutCName:
                        return SecureFTPServerValidationType.AutomaticNoNameCheck;

                    case EnterpriseDT.Mentalis.Security.Ssl.CredentialVerification.Auto:
                        return SecureFTPServerValidationType.Automatic;

                    // Any unlisted library value reads back as None. The setter maps unlisted
                    // values to Auto instead, so they do not round-trip.
                    default:
                        return SecureFTPServerValidationType.None;
                }
            }
        }

        /// <summary>
        /// Gets/sets an enumeration type that defines which cipher suites are to be
        /// applied by the FTP client. This can be used to ensure a connection's communication
        /// strength or to match a server's communication strength.
        /// </summary>
        public SSLFTPCipherSuite CipherSuites
        {
            set
            {
                if ((SecureControlConnection != null) && SecureControlConnection.IsSecure)
                    throw new FTPException("The allowed cipher-suite(s) cannot be changed after a secure connection has been established.");

                // This cast relies on SSLFTPCipherSuite and SslAlgorithms sharing bit values.
                // Changes are blocked only once the channel is secure, so they are still allowed
                // while connected before AUTH.
                _secureType.Algorithms = (SslAlgorithms)value;
            }

            get
            {
                return (SSLFTPCipherSuite)_secureType.Algorithms;
            }
        }

        /// <summary>
        /// Deprecated: use MinSSLVersion instead.
        /// </summary>
        [Obsolete("Use MinSSLVersion")]
        public SSLFTPSSLVersion SSLVersion
        {
            set
            {
                // This shares its field with MinSSLVersion, so setting either changes both.
                _sslMinVersion = value;
            }
            get
            {
                return _sslMinVersion;
            }
        }

        /// <summary>
        /// Gets or Sets the minimum SSL version to be applied by the FTP client.
        /// </summary>
        public SSLFTPSSLVersion MinSSLVersion
        {
            set
            {
                // The value is not validated here. It takes effect at the next implicit Connect,
                // or at an Auth call that passes it through.
                _sslMinVersion = value;
            }
            get
            {
                return _sslMinVersion;
            }
        }

        /// <summary>
        /// Gets or Sets the maximum SSL version to be applied by the FTP client.
        /// </summary>
        public SSLFTPSSLVersion MaxSSLVersion
        {
            set
            {
                // The value is not validated here. DETECT is later treated as TLS12.
                _sslMaxVersion = value;
            }
            get
            {
                return _sslMaxVersion;
            }
        }

        /// <summary>
        /// Gets or sets the server's expected common name. A connection
        /// to the server will fail if the name's do not match. The server
        /// common name is defaulted to the remote host name.
        /// </summary>
        public string ServerCommonName
        {
            set
            {
                // This overrides the name RemoteHost would supply. Setting null lets the next
                // RemoteHost assignment fill it again.
                _secureType.ServerCommonName = value;
            }
            get
            {
                return _secureType.ServerCommonName;
            }
        }

        /// <summary>
        /// Returns a list of trusted root certificates found on the client machine. 
        /// </summary>
        public SSLFTPCertificate[] RootCertificates
        {
            get
            {
                // The store is read again on every call, and a new array is built each time. An
                // empty store gives an empty array.
                CertificateStore cm = new CertificateStore("ROOT");
                Endpoints.RemoteEndpoint[] x509Certs = cm.GetCertificates();

                SSLFTPCertificate[] certs = new SSLFTPCertificate[x509Certs.Length];

                for (int i=0; i<certs.Length; i++)
                    certs[i] = new SSLFTPCertificate(x509Certs[i]);

                return certs;
            }
        }


        /// <summary>
        /// Validates the server.
        /// </summary>
        /// <param name="socket">Socket being secured.</param>
        /// <param name="certificate">Certificate to validate.</param>
        /// <param name="chain">Certificate chain to validate.</param>
        /// <param name="verification">Receives the validation result.</param>
        /// <param name="status">Status of the certificate check.</param>
        private void OnValidateServer(
            Sockets.SecureSocket socket, 
            Endpoints.RemoteEndpoint certificate, 
            Chains.CertificateChain chain, 
            Errors.ValidationError verification,
            EnterpriseDT.Mentalis.Security.Certificates.CertificateStatus status)
        {
            // With no handler attached, the verification object is not approved or rejected here.
            if (ValidatingServer != null)
            {
                ServerValidationEventArgs args = new ServerValidationEventArgs();
                // This cast relies on SSLFTPValidationStatus sharing values with
                // CertificateStatus.
                args.SSLValidationStatus = (SSLFTPValidationStatus)status;

                args.SSLServerCertificateChain = new SSLFTPCertificate[chain.Certificates.Length];

                // The chain is wrapped in the order the library supplies it.
                for (int i=0; i<chain.Certificates.Length; i++)
                    args.SSLServerCertificateChain[i] = new SSLFTPCertificate(chain.Certificates[i]);
                
                ValidatingServer(this, args);

                // The handler's IsValid decides the outcome. It is read after every handler has
                // returned.
                verification.Approve(args.IsValid);
            }
        }

        private SecureFtpConnection SecureControlConnection
        {
            get
            {
                // This cast assumes control was set by Connect to a SecureFtpConnection.
                return (SecureFtpConnection)control;
            }
        }

        #endregion
    }
}
