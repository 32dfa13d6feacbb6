using System;
using System.Runtime.CompilerServices;
using EnterpriseDT.Mentalis.Security.Ssl;
using EnterpriseDT.Net.Ftp.Ssl;
using EnterpriseDT.Util.Debug;
using SslSettings;
using Activities;
using CipherConfig;
using Stages;
using ErrorCodes;
using j;
using al;
using prQILnQvXC4rqXRYOYS;
using rd5Do7EjgxeDwLmbal;
using oQviUTsD6TnUj0ENqB;
using axNPM3RMhJgD77Zx1d;
using l3bsTNPC9atMN4GW3ot;

namespace EnterpriseDT.Net.Ftp.Ssl
{
	/// <summary>
	/// <para>
	/// A secure FTP client, that connects with a remote
	/// FTP server to download and upload files over an SSL secured channel.
	/// </para>
	/// <para>
	/// The SSLFTPClient implements both explicit and implicit SSL.
	/// More information about both SSL modes can be found at </para><para>
	/// <a href="http://www.rfc-editor.org/rfc/rfc4217.txt">
	/// http://www.rfc-editor.org/rfc/rfc4217.txt</a>.
	/// </para>
	/// <para>
	/// Using the SSLFTPClient with implicit SSL is very simple.
	/// This only requires the settings of any security parameters
	/// followed by the setting of the IsImplicitFTPS property and
	/// a call to Connect(). The connect method may throw various
	/// exceptions on connection, authentication or SSL negotiation
	/// errors.</para>
	/// <para>
	/// Using the SSLFTPClient with explicit SSL requires a call to
	/// Connect() to establish a basic connection with the server,
	/// followed by a call to Auth(SSLFTPSSLVersion, bool) to secure it.</para>
	/// <para>
	/// This class extends the core FTPClient.This
	/// client can be used for downloading and uploading files to any
	/// FTP server, using the standard
	/// functions Get() and Put().</para>
	/// <para>Firstly instantiate the client, then set the remote host to the
	/// name of the FTP server.You can optionally set the remote port
	/// (the default is the standard FTP control port of 21 for explicit SSL
	/// and 990 for implicit SSL.) then connect and login with the username and password.</para>
	/// 
	/// <seealso cref="EnterpriseDT.Net.Ftp.FTPClient"/>
	/// </summary>
	public class SSLFTPClient : ExFTPClient
	{
		/// <summary>
		/// RFC 4217 PROT codes: 'C' asks for clear data channels and 'P' for private
		/// (SSL-protected) ones.
		/// </summary>
		private static char CLEAR_DATA_CHANNEL = 'C';
		private static char PRIVATE_DATA_CHANNEL = 'P';
		private static String TLS = "TLS";
		private static String SSL = "SSL";
		/// <summary>
		/// Logger to use for writing debug messages
		/// </summary>
		private Logger logger = Logger.GetLogger("SSLFTPClient");
		private bool isImplicit = false;

		/// <summary>
		/// Stores the server compatibility setting.
		/// </summary>
		private SecureFTPCompatibilityFlags serverCompatibility;

		private SslOptions securityOptions;

		private SSLFTPCertificate certificate;

		private SSLFTPCertificate serverValidationCertificate;

		private ServerValidationHandler validatingServer;

		/// <summary>
		/// Starts as TLS. After one failed AUTH TLS it switches to SSL and stays SSL for every
		/// later Auth on this client.
		/// </summary>
		private String sslAuthType = TLS;

		/// <summary>
		/// Constructs a new instance of the SSL FTP client.
		/// </summary>
		public SSLFTPClient() : base()
		{
			// The protocol stays None until Connect chooses one. The common name stays null so the
			// first RemoteHost assignment can fill it in.
			serverCompatibility = SecureFTPCompatibilityFlags.Standard;
			securityOptions = new SslOptions(SecureProtocol.None);
			securityOptions.SetEntity(ServerIdentity.Active);
			securityOptions.SetCommonName(null);
			securityOptions.SetSynchronousHandshake(true);
			securityOptions.SetAllowedPolicy(CertificatePolicy.SecureCiphers);
			// Server certificate checks are routed through OnValidateServer, which raises
			// ValidatingServer.
			securityOptions.SetVerifier(new CertificateVerifier(OnValidateServer));
		}

		/// <summary>
		/// <para>
		/// Hook-up a eventhandler that will be called when the server
		/// certificate is to be validated. This can be usefull in cases
		/// not validated by the default mechanism, that is:
		/// </para>
		/// <para>
		/// (a) the common name on the server certificate does not match
		/// the hostname of the server, or</para>
		/// <para>
		/// (b) the signer of the server certificate is
		/// not explicitly trusted by the client (i.e.
		/// it's not mentioned in the RootCertificate
		/// store.
		/// </para>
		/// <para>
		/// (c) the revocation status of the certificate cannot be
		/// verified.
		/// </para>
		/// </summary>
		public event ServerValidationHandler ValidatingServer
		{
			// Synchronized locks on this instance, so concurrent add and remove calls cannot lose
			// a handler.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				validatingServer += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				validatingServer -= value;
			}
		}

        /// <summary>
        /// Gets or sets the remote host IP-address or Domain Name (RFC 1035).
        /// This property cannot be modified while connected.
        /// </summary>
        public override string RemoteHost
        {
            set
            {
                // An explicit ServerCommonName, or one taken from an earlier host, is kept. A
                // later host does not replace it.
                if (securityOptions.GetCommonName() == null)
                {
                    securityOptions.SetCommonName(value);
                }

                base.RemoteHost = value;
            }
            get
            {
				return base.RemoteHost;
            }
		}

		/// <summary>
		/// Opens a connection to the server.The call will block until the connection has been
		/// established or until an error occurs.
		/// </summary>
		public override void Connect() 
		{
			AssertNotConnected(false);

            if (hostEndpoint == null)
            {
                throw new SSLFTPException("RemoteHost not set.");
            }
            else if (remoteHostPort < 0)
            {
                // A negative port means no port was set. It defaults to 990 for implicit FTPS and
                // 21 for explicit FTPS.
                remoteHostPort = (isImplicit ? 990 : 21);
            }

			if (logger.DebugEnabled)
			{
                logger.Debug("Connecting to " + hostEndpoint + ":" + remoteHostPort);
			}

			// This is chosen from isImplicit on every Connect, replacing whatever an earlier Auth
			// or Quit left in the options.
			securityOptions.SetProtocol((SecureProtocol) (isImplicit ? 4 : 0));
			SecureControlSocket fs = new SecureControlSocket(isImplicit, socks, ProxySettings, securityOptions,
				hostEndpoint, remoteHostPort, connectTimeout, serverCompatibility,this.ControlEncoding);
			SetControlSocket(fs);
		}

		/// <summary>
		/// Closes the connection to the FTP server.
		/// </summary>
		public override void Quit()
		{
			try
			{
				base.Quit();
			}
			finally 
			{
				// The protocol is reset even when base.Quit throws.
				securityOptions.SetProtocol(SecureProtocol.None);
			}
		}
	
		/// <summary>
		/// <para>
		/// Declares that subsequently issued commands will be
		/// using the FTPS (FTP-SSL) protocol to secure to control and data channels.
		/// Only clients connected with implicit SSL may call this method.
		/// </para>
		/// </summary>
		public void Auth()
		{
			// PBSZ 0 must come before PROT. RFC 4217 requires PBSZ before PROT, and Prot checks
			// the channel is already secure.
			AssertNotConnected(true);

            if (!isImplicit)
            {
                throw new SSLFTPException("This version of Auth() can be used with implicit FTPS only.");
            }

			Pbsz(0);
			Prot(SSLFTPDataProtectionType.Private);
		}

		/// <summary>
		/// <para>
		/// Declares that subsequently issued commands will be
		/// using the FTPS (FTP-SSL) protocol to secure to control and data channels.
		/// Only clients connected with explicit SSL may call this method.
		/// </para>
		/// </summary>
		/// <param name="sslVersion">Specifies the version of the SSL protocol to use.
		/// <code>SSLFTPSSLVersion.DETECT</code> will cause the client to attempt to negotiate SSLv3 or
		/// TLSv1.
		/// <code>SSLFTPSSLVersion.SSL3</code> will cause the client to negotiate with the server using only
		/// the SSL3 protocol.
		/// <code>SSLFTPSSLVersion.TLS1</code> will cause the client to negotiate with the server using only
		/// the TLS1 protocol.</param> 
		public void Auth(SSLFTPSSLVersion sslVersion) 
		{
			Auth(sslVersion, true);
		}

		/// <summary>
		/// <para>
		/// Declares that subsequently issued commands will be
		/// using the FTPS (FTP-SSL) protocol to secure to control and data channels.
		/// Only clients connected with explicit SSL may call this method.
		/// </para>
		/// </summary>
		/// <param name="sslVersion">Specifies the version of the SSL protocol to use.
		/// <code>SSLFTPSSLVersion.DETECT</code> will cause the client to attempt to negotiate SSLv3 or
		/// TLSv1.
		/// <code>SSLFTPSSLVersion.SSL3</code> will cause the client to negotiate with the server using only
		/// the SSL3 protocol.
		/// <code>SSLFTPSSLVersion.TLS1</code> will cause the client to negotiate with the server using only
		/// the TLS1 protocol.</param> 
		/// <param name="secureDataChannels">If true, PBSZ and PROT commands will be sent
		/// to the server so that all data channels opened will be secured with SSL</param>
		public void Auth(SSLFTPSSLVersion sslVersion, bool secureDataChannels) 
		{
			// The implicit-mode error is reported before the connection check.
			if (isImplicit)
			{
				throw new SSLFTPException("This version of Auth() can be used with explicit FTPS only.");
			}

			AssertNotConnected(true);

			// The protocol must be set before AUTH is sent, because EncryptConnection negotiates
			// with these options.
			switch (sslVersion)
			{
				case (SSLFTPSSLVersion.DETECT):
					securityOptions.SetProtocol(SecureProtocol.Ssl3 | SecureProtocol.Tls1);
					break;
				case (SSLFTPSSLVersion.TLS1):
					securityOptions.SetProtocol(SecureProtocol.Tls1);
					break;
				case (SSLFTPSSLVersion.SSL3):
					securityOptions.SetProtocol(SecureProtocol.Ssl3);
					break;
				default:
					throw new SSLFTPException("Unrecognized SSL version, {0}.", sslVersion);				
			}

			// A 234, 334 or 200 reply is accepted. Any other reply makes ValidateReply throw,
			// which triggers the fallback to AUTH SSL.
			FTPReply rply = controlSocket.SendCommand("AUTH " + sslAuthType);

			try 
			{
				lastValidReply = controlSocket.ValidateReply(rply, new String[] 
					{ "234", "334", "200" });
			}
			catch (FTPException e)
			{
				// some servers expect/accept SSL command
				logger.Debug("AUTH " + sslAuthType + " failed. Trying SSL (" + e.Message + ")");
				// If AUTH SSL is also refused, its exception leaves this method and the connection
				// stays unencrypted.
				sslAuthType = SSL;
				rply = controlSocket.SendCommand("AUTH " + sslAuthType);

				lastValidReply = controlSocket.ValidateReply(rply, new String[] 
					{ "234", "334", "200" });
			}

			((SecureControlSocket) controlSocket).EncryptConnection();

			// With false, only the control channel is secured and data channels keep their current
			// protection.
			if (secureDataChannels)
			{
				Pbsz(0);
				Prot(SSLFTPDataProtectionType.Private);
			}
		}

		/// <summary>
		/// <para>
		/// Informs the server that this client wishes to downgrade the
		/// control channel to the clear text (insecure) mode.
		/// This method cannot be called when using implicit SSL
		/// or when the connection has not been Auth()'d.
		/// </para>
		/// </summary>
		public void ClearControlChannel()
		{
			AssertNotConnected(true);

            // The not-secure check comes before the implicit check, so an unsecured connection
            // gets the AUTH message whichever mode it uses.
            if (!GetSecureControlSocket().IsSecure())
			{
				throw new FTPException("Must issue \"AUTH\" command before issuing \"CCC\" command.");
			}

            if (isImplicit)
            {
                throw new SSLFTPException("The \"CCC\" command can be used with explicit FTPS only.");
            }

			((SecureControlSocket) controlSocket).DowngradeDuplex();
	
			// The duplex downgrade comes before CCC is sent. Decryption happens only after the
			// server has accepted CCC.
			FTPReply rply = controlSocket.SendCommand("CCC");

			String[] REPLY_SET = new String[] { "234", 
											  "200" };
			lastValidReply = controlSocket.ValidateReply(rply, REPLY_SET);

			((SecureControlSocket) controlSocket).DecryptConnection();
		}

		/// <summary>
		/// Sets the protection level of the data channels.
		/// </summary>
		/// <param name="protectionType">Private to secure data channels, otherwise clear.</param>
		public void Prot(SSLFTPDataProtectionType protectionType)
		{
			AssertNotConnected(true);

            if (!GetSecureControlSocket().IsSecure())
            {
                throw new FTPException("Must issue \"AUTH\" command or use implicit SSL before issuing \"PBSZ\" command.");
            }

			// Any protection type other than Private maps to PROT C.
			char mode = (protectionType == SSLFTPDataProtectionType.Private ? PRIVATE_DATA_CHANNEL : CLEAR_DATA_CHANNEL);
			
			FTPReply rply = controlSocket.SendCommand("PROT " + mode);

			// Only a 200 reply is accepted. A rejected PROT throws before the data channel setting
			// changes.
			lastValidReply = controlSocket.ValidateReply(rply, new String[] { "200" });

			((SecureControlSocket) controlSocket).SetSecureDataChannels(
				(protectionType == SSLFTPDataProtectionType.Private));
		}

		/// <summary>
		/// Specifies the maximum size of the encoded data blocks of content that the 
		/// server may send to the client. Since SSL is a stream-based protocol, this 
		/// must be set to 0 (which is the only size supported). 
		/// </summary>
		/// <param name="bufferSize">The buffer size, which must be 0.</param>
		public void Pbsz(int bufferSize)
		{	
			AssertNotConnected(true);

            if (!GetSecureControlSocket().IsSecure())
            {
                throw new FTPException("Must issue \"AUTH\" command or use implicit SSL before issuing \"PBSZ\" command.");
            }

			// Any nonzero size throws before anything is sent to the server.
			if (bufferSize == 0)
			{
				FTPReply rply = controlSocket.SendCommand("PBSZ " + bufferSize);

				lastValidReply = controlSocket.ValidateReply(rply, new String[] { "200", 
					"235" } );
			}
			else
			{
				throw new FTPException("The buffer-size defined by the PBSZ command must be 0.");
			}
	
		}

		/// <summary>
		/// Set the server compatible flags that are used to decide whether data-channels can be opened 
		/// correctly and, if so, if the close_notify and data should be read. This method cannot be called
		/// while connected.
		/// </summary>
		public SecureFTPCompatibilityFlags ServerCompatibility
		{
			set
			{
 				// The compatibility flags are passed to the control socket only in Connect, so
 				// they are locked while connected.
 				AssertNotConnected(false);

                serverCompatibility = value;
			}
			get
			{
				return serverCompatibility;
			}
		}

        /// <summary>
        /// The client certificate to supply to the server when asked.
        /// This property cannot be set while connected.
        ///</summary>
		public SSLFTPCertificate ClientCertificate
		{
			set
			{
				AssertNotConnected(false);
				certificate = value;
				// Null clears the client certificate from the SSL options.
				securityOptions.SetCertificate(certificate != null ? certificate.GetNativeCertificate() : null);
			}
			get
			{
				return certificate;
			}
		}

		/// <summary>
		/// The certificate that the server is expected to present.
		/// This property cannot be set while connected.
		/// </summary>
		public SSLFTPCertificate ServerValidationCertificate
		{
			set
			{
				AssertNotConnected(false);
				this.serverValidationCertificate = value;

				// Null clears the expected server certificate.
				securityOptions.SetServerCertificate(serverValidationCertificate != null ? 
					serverValidationCertificate.GetNativeCertificate() : null);
			}
			get
			{
				return serverValidationCertificate;
			}
		}

		/// <summary>
		/// <para>
		/// The SSL certificate offered by the remote
		/// FTP server.This property cannot be called
		/// until after a call to Auth() with either
		/// implicit or explicit SSL.
		/// </para>
		/// <para>
		/// If ServerValidation is set to Callback
		/// you might consider handling the event
		/// ValidatingServer to gain access to the
		/// server certificate chain before returning a value
		/// that indicates to trust the server connection.
        /// </para>
        /// </summary>
        public SSLFTPCertificate ServerCertificate
		{
			get 
			{
				AssertNotConnected(true);

                if (!GetSecureControlSocket().IsSecure())
                {
                    throw new FTPException("Must issue \"AUTH\" command or use implicit SSL before the server certificate may be accessed.");
                }

				return GetSecureControlSocket().GetServerCertificate();
			}
		}

        /// <summary>
        /// Gets a value indicating if the control channel is secured.
        /// </summary>
		public bool IsControlChannelSecure
		{
			get 
			{
				return (IsConnected && GetSecureControlSocket().IsSecure());
			}
        }

		/// <summary>
		/// Gets or sets whether implicit SSL is used. If false, an explicit
		/// connection is made and Auth() is used to secure it. This property cannot be
		/// set while connected.
		/// </summary>
		public bool IsImplicitFTPS
		{
			set
			{
				AssertNotConnected(false);
				this.isImplicit = value;
			}
			get
			{
				return isImplicit;
			}
		}

		/// <summary>
		/// Specifies how the certificate offered by the server is validated.
		/// By default this is None, in which case this validation is not performed.
		/// Automatic validates the certificate and its chain, AutomaticNoNameCheck
		/// does so without checking the common name, and Callback raises
		/// the ValidatingServer event.
		/// </summary>
		public SecureFTPServerValidationType ServerValidation
		{
			set
			{
				// Each validation type maps to one verify mode. Unknown values behave like None.
				switch (value)
				{
					case (SecureFTPServerValidationType.None):
						securityOptions.SetVerifyMode(CertificateVerifyMode.Archive);
						break;
					case (SecureFTPServerValidationType.Callback):
						securityOptions.SetVerifyMode(CertificateVerifyMode.Begin);
						break;
					case (SecureFTPServerValidationType.AutomaticNoNameCheck):
						securityOptions.SetVerifyMode(CertificateVerifyMode.Finish);
						break;
					case (SecureFTPServerValidationType.Automatic):
						securityOptions.SetVerifyMode(CertificateVerifyMode.Middle);
						break;
					default:
						securityOptions.SetVerifyMode(CertificateVerifyMode.Archive);
						break;
				}
			}
			get
			{
				// This mirrors the setter. Any verify mode not set here reads back as None.
				switch (securityOptions.GetVerifyMode())
				{
					case (CertificateVerifyMode.Archive):
						return SecureFTPServerValidationType.None;
					case (CertificateVerifyMode.Begin):
						return SecureFTPServerValidationType.Callback;
					case (CertificateVerifyMode.Finish):
						return SecureFTPServerValidationType.AutomaticNoNameCheck;
					case (CertificateVerifyMode.Middle):
						return SecureFTPServerValidationType.Automatic;
					default:
						return SecureFTPServerValidationType.None;
				}
			}
		}

		/// <summary>
		/// Specifies which ciphersuites 
		/// are acceptable by this client (at least one 
		/// supported type must be negotiable with the server for the connection to succeed).
		/// Cannot be changed after a secure connection has been established.
		/// </summary>
		public SSLFTPCipherSuite CipherSuites
		{
			set
			{
                // The null check is needed because no control socket exists before Connect, so the
                // value can be set then.
                if (GetSecureControlSocket() != null && GetSecureControlSocket().IsSecure())
                {
                    throw new FTPException("The allowed cipher-suite(s) cannot be changed after a secure connection has been established.");
                }

				// This is a direct numeric cast between the two enums, so their values must stay
				// aligned.
				securityOptions.SetAllowedPolicy((CertificatePolicy) value);
			}
			get
			{
				return (SSLFTPCipherSuite) securityOptions.GetAllowedPolicy();
			}
		}

		/// <summary>
		/// The common name expected as the subject of the server's certificate.
		/// Defaults to the remote host.
		/// </summary>
		public string ServerCommonName
		{
			get
			{
                return securityOptions.GetCommonName();
			}
			set
			{
                // Setting null lets the next RemoteHost assignment supply the common name.
                securityOptions.SetCommonName(value);
            }
		}

		/// <summary>
		/// The root authority certificates of the system ROOT store,
		/// used to validate trust in the remote
		/// server's supplied certificate.
		/// </summary>
		public SSLFTPCertificate[] RootCertificates
		{
			get
			{
                // A new ROOT store is opened on each read and a new array is returned. An empty
                // store gives an empty array.
                CertificateStore rootStore = new CertificateStore("ROOT");
                Certificate[] internalCerts = rootStore.GetCertificates();
                SSLFTPCertificate[] externalCerts = new SSLFTPCertificate[internalCerts.Length];

                for (int i = 0; i < externalCerts.Length; i++)
                {
                    externalCerts[i] = new SSLFTPCertificate(internalCerts[i]);
                }

                return externalCerts;
			}
		}

		/// <summary>
		/// Raises ValidatingServer, if handled, with the server's certificate chain
		/// and passes the handlers' decision back to the verification.
		/// </summary>
		/// <param name="socket"></param>
		/// <param name="serverCert"></param>
		/// <param name="chain"></param>
		/// <param name="decision"></param>
		/// <param name="validationStatus"></param>
        private void OnValidateServer(SslSocket socket, Certificate serverCert, 
			ServerCertificateChain chain, TrustDecision decision, ResultCode validationStatus) 
		{
			// With no handler attached, the decision is left untouched and the verifier's own
			// result stands.
			if (validatingServer != null)
			{
				ServerValidationEventArgs args = new ServerValidationEventArgs();
				args.SSLValidationStatus = (SSLFTPValidationStatus) validationStatus;
				// The chain is wrapped one for one, keeping its order. For example, three
				// certificates give a three-element array.
				args.SSLServerCertificateChain = new SSLFTPCertificate[chain.GetCertificates().Length];

				for (int i = 0; i < chain.GetCertificates().Length; i++)
				{
					args.SSLServerCertificateChain[i] = new SSLFTPCertificate(chain.GetCertificates()[i]);
				}

				validatingServer(this, args);

				// The last value of IsValid set by the handlers decides whether the server is
				// trusted.
				decision.SetTrusted(args.IsValid);
			}
		}

        /// <summary>
        /// A null control socket casts to null. A control socket of another type throws
        /// InvalidCastException.
        /// </summary>
        private SecureControlSocket GetSecureControlSocket() => (SecureControlSocket)controlSocket;
    }
}
