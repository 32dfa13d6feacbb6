using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using EnterpriseDT.Mentalis.Security.Ssl;
using System.Text;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Util.Debug;
using System.IO;
using ClientConnections;
using Sockets;
using FtpSessions;
using FtpCommandProcessing;
using FtpReplies;
using BandwidthControl;
using App.Ftp.Login;

namespace FtpServer.Connections
{
	/// <summary>
	/// Represents an Ftp connection
	/// </summary>
	internal class FtpConnection : ConnectionBase
	{
		/// <summary>
		/// For logging
		/// </summary>
		private static Logger log = Logger.GetLogger("FTPConnection");

		/// <summary>
		/// The Ftp session, holds information relevant to 
		/// current connection. As opposed to user authenticated, used
		/// exclusively for communication.
		/// </summary>
		private FtpSession session;

		/// <summary>
		/// Socket used to talk to the client, optionally over TLS
		/// </summary>
		protected SecureSocket Socket;

		/// <summary>
		/// Buffer for data received from the client
		/// </summary>
		private byte[] receiveData;
	      
		/// <summary>
		/// Stream for building the command being received
		/// </summary>
		private MemoryStream commandBuf;
	      
		/// <summary>
		/// The processor that processes the commands
		/// </summary>
		private CommandProcessor commandProcessorInternal;

		/// <summary>
		/// For message encoding
		/// </summary>
		private Encoding enc;

		/// <summary>
		/// Protection level used for the data channel
		/// </summary>
		protected ProtectionLevel DataProtectionLevel;
      
		/// <summary>
		/// Used to lock out more than one thread sending a response
		/// by virtue of processing a command. Ensures intermingling
		/// of responses is avoided.
		/// </summary>
		private object sendLock = new object();

		/// <summary>
		/// Indicates that close of this connection has already been called
		/// </summary>
		private bool closed;

		/// <summary>
		/// Indicates that the socket has been closed
		/// </summary>
		private bool closing;

		/// <summary>Constructor </summary>
		/// <param name="site">Site the client is attached to</param>
		/// <param name="server">the server instance</param>
		/// <param name="socket">client connection </param>
		/// <param name="notifyNewConnection">whether this connection is supposed to be displayed as a new connection in admin</param>
		/// <param name="logTag">for multi-connection logging</param>
		internal FtpConnection(Site site, ConnectionContext server, Socket socket, bool notifyNewConnection, ILogTag logTag) 
			: this(site, server, notifyNewConnection, logTag)
		{
			// set-up the plaintext client class
			AttachSocket(new SecureSocket(socket, new SslContext(SecureProtocol.None), this.LogTag));
		}

		/// <summary>Constructor </summary>
		/// <param name="site">Site the client is attached to</param>
		/// <param name="server">the server instance</param>
		/// <param name="notifyNewConnection">whether this connection is supposed to be displayed as a new connection in admin</param>
		/// <param name="logTag">for multi-connection logging</param>
		protected FtpConnection(Site site, ConnectionContext server, bool notifyNewConnection, ILogTag logTag) 
			: base(site, server, notifyNewConnection, logTag)
		{
			// The receive buffer size also caps a command line: once more than 65535 bytes are
			// buffered without a CRLF, the connection is closed.
			receiveData = new byte[65535];
			// This is only the starting capacity; partial commands are appended here until a CRLF
			// arrives, and the stream grows as needed.
			commandBuf = new MemoryStream(2048);
			sendLock = new object();
			// This starts as the site's configured encoding and can be replaced later through the
			// Encoding property. It is used both to decode commands and to encode replies.
			enc      = site.FTPConfiguration.Encoding;
		}
		
		/// <summary>
		/// Use the given transport socket and set the local and
		/// remote socket addresses
		/// </summary>
		/// <param name="ssl">secure socket to talk over</param>
		protected void AttachSocket(SecureSocket ssl)
		{
			this.Socket = ssl;
			// These casts assume the socket is bound to an IP endpoint.
			this.LocalSocketAddress = (IPEndPoint)this.Socket.LocalEndPoint;
			this.RemoteSocketAddress = (IPEndPoint)this.Socket.RemoteEndPoint;
		}
		
		/// <summary>
		/// Encoding used for text communication
		/// </summary>
		internal Encoding Encoding
		{
			get
			{
				return this.enc; 
			}
			set
			{
				this.enc = value; 
			}
		}

		/// <summary>
		/// Whether the session has ended (QUIT, or a reply that closes it).
		/// </summary>
		private bool TestQuit()
		{
			return session.GetState() == CommandState.Closed;
		}

		/// <summary>
		/// Details the protocol used to communicate with the client. 
		/// </summary>
		/// <returns>
		/// 'FTPS' if the connection is secured<br/>
		/// 'FTP' otherwise
		/// </returns>
		public override string GetProtocolName()
		{
			if (IsSecured())
			{
				return "FTPS";
			}
			return "FTP";
		}

		/// <summary>
		/// If close of this connection has been called
		/// </summary>
		internal override bool IsClosed()
		{
			return closed;
		}

		/// <summary>
		/// The level of protection applied to the data channel.
		/// </summary>
		internal ProtectionLevel GetDataProtectionLevel()
		{
			return DataProtectionLevel;
		}

		/// <summary>
		/// Set the level of protection applied to the data channel.
		/// </summary>
		/// <param name="level">level of protection</param>
		internal void SetDataProtectionLevel(ProtectionLevel level)
		{
			DataProtectionLevel = level;
		}

		/// <summary>
		/// Test whether the connection is currently secured
		/// </summary>
		/// <returns>true if secured</returns>
		internal bool IsSecured() 
		{
			return Socket.Protocol == SecureProtocol.None ? false : true;
		}

		/// <summary>
		/// Indicates whether the connection uses implicit SSL
		/// </summary>
		internal virtual bool IsImplicitSsl() 
		{
			// will be re-implemented in derived class
			return false;
		}

		/// <summary>
		/// Create and initialise the session used for this connection
		/// </summary>
		internal override void Initialize() 
		{
			// set up the session
			session = new FtpSession(site, this);
			Session = session;

			// create the command processor
			commandProcessorInternal = new CommandProcessor(site, this, session);
		}

		/// <summary>
		/// Respond asynchronously to client's requests. The method
		/// sends the start of dialogue reply, the loops accepting
		/// commands until quit issued.
		/// </summary>
		internal override void Open() 
		{
			// The login timeout starts before the greeting is sent, so a client that never logs in
			// is still timed out.
			session.StartLoginTimeout();
			session.RecordStartTime();

			// send Okay command
			FtpReply response = commandProcessorInternal.Welcome();
			// The greeting goes out before the first receive is posted, so the client sees it
			// before any of its commands are handled.
			SendResponse(response);
			
			try 
			{
				// set-up asynchronous receive
				Receive();
			} 
			catch (Exception e) 
			{
				log.Error("receive error: " + e.Message, e);
				// Close before rethrowing so a failed start leaves no half-open connection behind.
				Close();
				throw e;
			}
		}

		/// <summary>Close the connection </summary>
		internal override void Close() 
		{
			log.Debug("Closing connection");

			// close may be provoked several times, e.g. by receive and send errors,
			// so only the first call does the work
			if (closed) 
			{
				return;
			}
			// This is set before any cleanup, so Close calls re-entered from failing send or
			// receive callbacks return at once.
			closed = true;

			try 
			{
				// The command processor is closed and the connection is deregistered before the
				// session is closed, so no new command reaches a session being torn down.
				commandProcessorInternal.ClearCommands();

				// remove connection from list
				Server.RemoveConnection(this);

				// stall exit, so that no new users can come in while 
				// we are busily cleaning up the session
				lock (session) 
				{
					// Other code locking the same session object waits here until the session is
					// fully closed.
					session.Close3();
				}

				// close off the sockets - asynch
				try
				{
					// A stall timeout of zero or less, or above 5000, uses a close bounded at
					// 5000. For example, 0 or 8000 gives the 5000 overload, while 3000 uses the
					// plain overload.
					if ((site.Configuration.TimeoutStalled <= 0) ||
						(site.Configuration.TimeoutStalled > 5000))                      
						Socket.BeginClose(5000, new AsyncCallback(OnClose), this.Socket);
					else    
						Socket.BeginClose(new AsyncCallback(OnClose), this.Socket);
				}
				catch (Exception e)
				{
					// If BeginClose throws, OnClose will never run, so the socket and buffer are
					// released here instead.
					log.Warn("Error calling Socket.BeginClose()", e);
					// close data sets
					CloseInternal();
				}

				// flag as complete, so administration can see
				// that a client is removed from it's list
                Server.RemovalComplete(this);
			} 
			catch (Exception e) 
			{
				log.Warn("Close() failed", e);
			}
		}

		private void CloseInternal()
		{
			// set flag first, so that any send/receive errors that result from not 
			// closing correctly don't provoke IO operations
			try
			{
				// This is set before the socket is closed so SendResponse, the receive loop and
				// bandwidth sleeps (which watch this flag by reference) stop issuing I/O.
				closing = true;
				Socket.Close();
			}
			catch (Exception ) { /* absorb if connection does not exist */ }
			// The buffer is released only after the socket is closed.
			commandBuf.Close();
			commandBuf = null; // free memory
		}
	      
		/// <summary>
		/// Called back when the socket has been closed
		/// </summary>
		/// <param name="ar"> Asynch result Associated with this close </param>
		#region OnClose(IAsyncResult ar)
		private void OnClose(IAsyncResult ar) 
		{
			try 
			{
				// switch on the debug tag for this thread, so that this call into the user thread
				//  is logged at the right points to the right appender
				Logger.SetTag(LogTag);
				try 
				{
					// An EndClose failure is absorbed so CloseInternal still runs.
					Socket.EndClose(ar);
				} 
				catch (Exception ) { /* absorb */ }
				CloseInternal();
			} 
			catch (Exception e) 
			{
				log.Error("Exception in FTPConnection.OnClose", e);
			}
			finally
			{
				// The log tag is cleared in finally so the pool thread does not carry this
				// connection's tag into other work.
				Logger.ClearTag();
			}
		}
		#endregion

		#region internal void SendResponse(FtpReply response)
		/// <summary>Respond to a request</summary>
		/// <param name="response">the response to the request</param>
		internal void SendResponse(FtpReply response) 
		{
			try 
			{
				// construct message
				string text = response.FormatMessage(session.GetCulture());

				// log the response given, truncated at 80 chars
				LogResponse(text);

				// Once the socket is closing, the reply is logged but not sent.
				if (closing) 
				{
					log.Info("Can't send response as socket closed");
				} 
				else 
				{
					// this does actual transmit on the socket - I will do it on the current thread
					// protect the action with the object lock
					lock (sendLock) 
					{
						// update the session state from the response
						session.SetState(response.GetCommandState());

						// perform async send
						try 
						{
							// Each reply is terminated with CRLF and encoded with the connection's
							// current encoding.
							byte[] data = enc.GetBytes(text + "\r\n");
							// The reply is passed as async state so OnSend can apply its close or
							// security action after it has been written.
							Socket.BeginSend(data, 0, data.Length, SocketFlags.None, new AsyncCallback(OnSend), response);
							log.Debug("BeginSend: Response {0}", response.ID);
						} 
						catch (Exception e) 
						{
							log.Error("send failed", e);
							// timed out - close
							Close();
						}
					}
				}
			} 
			catch (Exception e) 
			{
				log.Error("Respond failed", e);
				Close();
			}
		}
		#endregion

		#region void LogResponse(string text)
		/// <summary>
		/// Log a response message, but keep truncated at 80
		/// </summary>
		/// <param name="text"></param>
		private void LogResponse(string text) 
		{
			string msg = text;
			// For example, a 100-character reply is logged as its first 80 characters followed by
			// "[+20 chars]".
			if (text.Length > 80) 
			{
				int truncatedChars = text.Length - 80;
				msg = text.Substring(0, 80) + "\n[+" + truncatedChars + " chars]";
			}
			log.Debug("CMD< {0}", msg);
		}
		#endregion

		/// <summary>
        /// Called back when a response has been sent. Closes, secures or
        /// unsecures the connection as the response requires.
        /// </summary>
        /// <param name="ar">The async result associated with this send</param>
        #region OnSend(IAsyncResult ar)
        private void OnSend(IAsyncResult ar) 
		{
			try 
			{
				// switch on the debug tag for this thread, so that this call into the user thread
				//  is logged at the right points to the right appender
				Logger.SetTag(LogTag);
				// EndSend completes the write first, so a TLS change happens only after the reply
				// has gone out in the old mode.
				Socket.EndSend(ar);
                log.Debug("OnSend: Response {0}", ((FtpReply)ar.AsyncState).ID);

				FtpReply response = (FtpReply)ar.AsyncState;
                response.RaiseChanged();

                // deal with three states - closing the connection because a logout has
                // been requested, securing the connection because it needs to be upgraded 
                // to SSL/TLS, or removing SSL/TLS again.
                if ((response.IsDisconnect()) || TestQuit()) 
				{
					log.Debug("closing connection");
                    Close();
                } else if (response.GetSecurityAction() == SecurityAction.MakeConnectionSecure && !IsSecured()) {
                    log.Debug("securing connection");

                    // set-up the secure client
                    SslContext s = new SslContext(site.GetServerFactory(), site.FTPConfiguration.GetFtpsCertificate(), ConnectionEnd.Server);
                    s.SetCipherSuites(site.FTPConfiguration.SSLCipherSuites);
                    // The certificate is selected by the local address the client connected to
                    // before being handed to the context.
                    site.GetCertificates().SelectCertificate(Socket.GetLocalAddress());
                    s.SetCertificates(site.GetCertificates());
                    if (site.FTPConfiguration.FTPSVerifyClient) {
                        // require client certificate authentication
                        s.SetFlags(s.GetFlags() | SecurityFlags.MutualAuthentication);
                        s.SetCredentialVerification(CredentialVerification.AutoWithoutCName);
                    }
                    s.SetAsServer(true);

                    using (ContextScopeFactory.GetInstance().CreateScope())
                    {
                        // The handshake starts only now, after the plaintext reply has been sent,
                        // so the reply is not wrapped in TLS.
                        Socket.StartSsl(s);
                        ((ISslStateControl)Protocol).SetSecure(true); // note it
                    }
                    log.Debug("secured connection");

                    // restart receive unless we are closed
                    if (!closing)
                        Receive();
                } else if ((response.GetSecurityAction() == SecurityAction.MakeConnectionInsecure) && (IsSecured())) {
                    log.Debug("unsecuring connection");

                    // set-up the plaintext client
                    Socket.ShutdownSSL(SecureProtocol.None);
                    log.Debug("unsecured connection");

                    // restart receive unless we are closed
                    if (!closing)
                        Receive();
                }
			} 
			catch (ObjectDisposedException) 
			{
				log.Debug("Socket closed");
				Close();
			} 
			catch (Exception e) 
			{
			    log.Error("send failed", e);
			    Close();
			}
			finally
			{
				Logger.ClearTag();
			}
        }
        #endregion
      
     #region void Receive()
     /// <summary>
     /// Start an asynchronous receive on this client
     /// </summary>
     private void Receive()
     {
        // set-up asynchronous receive
        Socket.BeginReceive(receiveData, 0, receiveData.Length, 
          SocketFlags.None, new AsyncCallback(OnReceive), null);
     }
     #endregion

      /// <summary>
      /// Called back when a FTP command has been received
      /// </summary>
      /// <param name="ar">Async result associated with this receive</param>
      #region OnReceive(IAsyncResult ar)
      private void OnReceive(IAsyncResult ar) 
      {
		try 
		{
			// switch on the debug tag for this thread, so that this call into the user thread
			//  is logged at the right points to the right appender
			Logger.SetTag(LogTag);

			log.Log(Level.ALL, "OnReceive Begin");
                
			// A count of zero means the peer closed its side.
			int n = Socket.EndReceive(ar);
			if (n > 0) {   
				// write the chars to stream
				commandBuf.Write(receiveData, 0, n);

				// The regular Ftp commands take the form NOOP\r\n
				byte[] cmdBytes = commandBuf.ToArray();
				// pos stays -1 when the buffer holds no complete line yet.
				int pos = 0;
				bool notifyAgain = true;
				// Only the first complete line is handled per callback. Bytes after its CRLF stay
				// in the buffer.
				if ((pos = GetCRLFPos(cmdBytes)) >= 0) 
				{
					// get the command string
					string cmdLine = enc.GetString(cmdBytes, 0, pos);

					// log the request
					string msg = cmdLine;
					if (log.DebugEnabled) 
					{
						if (msg.Length > 80) 
						{
							int truncatedChars = msg.Length - 80;
							msg = msg.Substring(0, 80) + "\n[+" + truncatedChars + " characters]";
						}
						// The password check is made against the possibly truncated log text, and
						// only when debug logging is on.
						if (msg.Trim().StartsWith(PasswordCommand.Verbs[0]))
						{
							// don't display users password
							log.Debug("Obscuring user password");
							msg = PasswordCommand.Verbs[0] + " ********";
						}
						log.Debug("CMD> {0}", msg);
					}
					
					// clear out the command buffer - shrink it to the 
					// overflow or zero
					commandBuf.SetLength(0);
					// For example, a buffer of "USER a\r\nPA" has pos 6 and length 10, so the 2
					// bytes "PA" are kept.
					if (cmdBytes.Length > (pos+2)) 
					{
						commandBuf.Write(cmdBytes, pos+2, cmdBytes.Length - pos - 2);
					}

					// Execute the command, sending success/fail response to client.
					FtpReply context = null;
					// lock the sendLock object, so that the ProcessCommand and OnSend don't both
					// call onto the command processor at the same time
					lock (sendLock) 
					{
						// execute the command
						context = commandProcessorInternal.Command(cmdLine);
						// Execute and the reply both happen under sendLock, so replies to
						// different commands are not interleaved.
						log.Debug("Processed command " + msg);

						// securing or unsecuring restarts the receive once the response is sent
						if ((context.GetSecurityAction() == SecurityAction.MakeConnectionSecure) || 
							(context.GetSecurityAction() == SecurityAction.MakeConnectionInsecure))
						{
							// No receive may be posted now. OnSend re-arms it after the TLS state
							// changes, otherwise handshake bytes would be read as commands.
							notifyAgain = false;
						}

						// Make the connection insecure. To avoid the client closing because it 
						// does not detect tear-down of the SSL layer, we do that first and then
						// respond over the insecure connection.
						if (context.GetSecurityAction() == SecurityAction.MakeConnectionInsecure) 
						{
							// Plaintext mode is set before replying, so the reply travels
							// unencrypted and the client sees it after tearing down its own TLS.
							Socket.SetSecureMode(false);
							((ISslStateControl)Protocol).SetSecure(false);
						}

						// Send the response
						if (!closing)
							SendResponse(context);
					}

					// if this is a closing context, don't receive
					// another request, as socket is closed down.
					if (context.IsDisconnect() || TestQuit())
						return; 
				} 
			
				// a line that outgrows the receive buffer without a CRLF is not a command
				if (pos < 0 && cmdBytes.Length > receiveData.Length)
				{
					// A line longer than the buffer without a terminator is treated as invalid and
					// drops the connection.
					log.Warn("Command line too long - closing connection");
					Close();
					return;
				}

				// loop for another receive if we are not closing
				if (notifyAgain && !closing) 
				{
					// Receiving re-arms only after the command has been handled, so at most one
					// receive is outstanding.
					Receive();
				}
            } 
			else 
			{
				// 0 received - client has closed 
				log.Debug("client has closed connection");
				// Any later Close calls from other paths return early because of the closed flag.
				Close();
			}
		} 
		catch (ObjectDisposedException) 
		{
			// We've since Killed the session, so close
			log.Debug("Socket closed");
			Close();
		} 
		catch (SocketException e) 
		{
			// 100% of these seen are from abruptly closed connections,
			// when the application on the other machine crashes.
			if (e.ErrorCode == 10053 ||	// WSAECONNABORTED
				e.ErrorCode == 10054)	// WSAECONNRESET
				log.Warn("Connection abruptly closed");
			else
				log.Error("Receive error: " + e.Message, e);
			// Every socket error ends the connection; the error codes only change the log level.
			Close();
		}
		catch (Exception e) 
		{
			log.Error("Receive error: " + e.Message, e);
			// error reading - close
			Close();
		}
		finally
		{
			log.Log(Level.ALL, "OnReceive End");
			Logger.ClearTag();
		}
      }
      #endregion
   
      #region int GetCRLFPos(byte[] cmdBytes)
      /// <summary>
      /// Return the index of where the \r\n sequence starts
      /// or -1 if it doesn't exist.
      /// </summary>
      /// <param name="cmdBytes">command byte array</param>
      /// <returns></returns>
      private int GetCRLFPos(byte[] cmdBytes) 
      {
         // Each call scans from the start of the buffer. A CR in the last byte matches only once
         // its LF arrives.
         for (int i = 0; i < cmdBytes.Length; i++) {
            if ((cmdBytes[i] == (byte)'\r') &&
                (i+1 < cmdBytes.Length) && 
                (cmdBytes[i+1] == (byte)'\n')) {
               // The returned index is that of the CR, so the command text excludes the CRLF, and
               // pos+2 is the first byte after it.
               return i;               
            }
         }
         return -1;
      }
      #endregion

      // 
      // Event handlers for FileSystem events to apply bandwidth limits
      //
  
      #region OnBytesSent(object source, int bytes)
      /// <summary>
      /// Throttles according to the user's download limit
      /// </summary>
      /// <param name="source">source of event</param>
      /// <param name="bytes">number of bytes written</param>
	  private void OnBytesSent(object source, int bytes)
      {
		// No throttling applies without a session, a logged-in user, or a download limit, for
		// example before login.
		if ((Session == null) || (Session.User == null) || (!Session.User.HasDownloadLimit()))
			return; // no limit applies
      
		int traffic = Session.User.GetDownloadLimiter().ComputeDelay(bytes);
		// The sleep is passed closing by reference so it can end early when the connection starts
		// closing.
		BandwidthLimiter.SleepWhile(traffic, ref closing, true);
      }
      #endregion

      #region OnBytesReceived(object source, int bytes)
      /// <summary>
      /// Throttles according to the user's upload limit
      /// </summary>
      /// <param name="source">source of event</param>
      /// <param name="bytes">number of bytes written</param>
      private void OnBytesReceived(object source, int bytes)
      {
		// No throttling applies without a session, a logged-in user, or an upload limit.
		if ((Session == null) || (Session.User == null) || (!Session.User.HasUploadLimit()))
			return; // no limit applies
      
		int traffic = Session.User.GetUploadLimiter().ComputeDelay(bytes);
		// The sleep watches closing by reference so a closing connection is not held up by
		// throttling.
		BandwidthLimiter.SleepWhile(traffic, ref closing, true);
      }
      #endregion

	}
}
