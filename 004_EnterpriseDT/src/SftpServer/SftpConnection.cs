/*
 * Runs one server-side SSH connection over an accepted socket. It writes the server identification
 * line, collects the client's identification line, and then hands all further bytes to a packet
 * transport, which calls OnSession with each complete packet. OnSession routes packets by the
 * session's protocol state: first key exchange, then the service request, then authentication,
 * then channel traffic, with channels held in a dictionary keyed by local channel id. Every
 * outgoing message goes through SendEncrypted, which compresses, pads, MACs, numbers and encrypts
 * it under a lock, using keys installed by SetKeyMaterial. The closed flag is shared by every
 * path: Close sets it first, and sending, disconnecting and packet handling check it, so teardown
 * runs only once. Initialize must be called before Open, because Open and the receive loop use the
 * session it creates.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Text;
using System.Threading;
using System.Net.Sockets;
using LevelDb = EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.Ssh.Tallelio.SSHCV2;
using Nk = EnterpriseDT.Net.FtpServer.Core;
using LocalAddress = EnterpriseDT.Net.FtpServer.Utility.LocalAddress;
using EnterpriseDT.Net.FtpServer.SFtp;
using Ssh.Packets;
using SshAuthentication;

namespace SftpServer
{
	internal partial class SftpConnection : ClientConnections.ConnectionBase,
	Core.Listeners.ISessionListener, Core.Callbacks.IConnectionCallbacks
	{
		/// <summary>
		/// Last message number of the user authentication range
		/// </summary>
		private const int LastUserAuthMessage = 79;

		/// <summary>
		/// Maximum number of bytes accepted while waiting for the client version line
		/// </summary>
		private const int MaxVersionDataLength = 2048;

		/// <summary>
		/// Shared by every method; OnReceive and OnSendComplete also set and clear the connection's
		/// log tag, because they run as socket callbacks rather than on the thread that called
		/// Open.
		/// </summary>
		LevelDb.Logger log;
		// receive buffer | 65535
		byte[] receiveBuffer;
		/// <summary>
		/// socket
		/// </summary>
		Socket socket;
		/// <summary>
		/// session
		/// </summary>
		App.Sessions.SftpSession sftpSession;
		/// <summary>
		/// input buffer
		/// </summary>
		MemoryStream versionBuffer;
		/// <summary>
		/// packet transport
		/// </summary>
		SshTransport transport;
		/// <summary>
		/// key exchange
		/// </summary>
		KeyExchange keyExchange;
		/// <summary>
		/// authentication
		/// </summary>
		SshAuthContext authContext;
		/// <summary>
		/// version information
		/// </summary>
		ClientInfo clientInfo;
		/// <summary>
		/// negotiated algorithms
		/// </summary>
		protected ChannelParameters algorithms;
		/// <summary>
		/// session identifier
		/// </summary>
		byte[] sessionId;
		/// <summary>
		/// outgoing cipher
		/// </summary>
		BlockCiphers.BlockTransformBase cipher;
		/// <summary>
		/// Compression
		/// </summary>
		Ssh.Compression.ICompressor compressor;
		/// <summary>
		/// send lock
		/// </summary>
		object sendLock;
		/// <summary>
		/// Connection closed
		/// </summary>
		bool closed;
		/// <summary>
		/// ChannelCounter
		/// </summary>
		int channelCounter;
		/// <summary>
		/// SequenceCounter
		/// </summary>
		int sequenceNumber;
		/// <summary>
		/// channel failures
		/// </summary>
		int channelFailureCount;
		/// <summary>
		/// outgoing MAC
		/// </summary>
		Crypto.HashAlgorithmBase mac;
		/// <summary>
		/// Configuration
		/// </summary>
		SftpConfiguration.SshServerConfiguration configuration;
		/// <summary>
		/// open channels
		/// </summary>
		Dictionary<int, SshServerChannels.SshServerChannel> channels;

		/// <summary>
		/// Constructor
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal SftpConnection(
			Nk.Site site,
			Nk.ConnectionContext context,
			Socket clientSocket,
			bool flag,
			LevelDb.ILogTag logTag
		) : base(site,context,flag,logTag)
		{
			log = LevelDb.Logger.GetLogger("SFTPConnection");
			// A single buffer serves every read. OnReceive finishes with the bytes it received
			// before it posts the next BeginReceive into the same array, so reads never overlap
			// and no data is overwritten before it is used.
			receiveBuffer = new byte[65535];
			// Holds raw bytes until the client's identification line ends. Its starting capacity
			// equals the cap that ProcessVersionData enforces.
			versionBuffer = new MemoryStream(MaxVersionDataLength);
			clientInfo = new ClientInfo();
			algorithms = new ChannelParameters();
			sendLock = new object();
			// The flag stays true while the fields are being set up and turns false just after the
			// socket is stored below.
			closed = true;

			// Keyed by the local channel id that OpenChannel hands out; incoming channel messages
			// are looked up here by the recipient id they carry.
			channels = new Dictionary<int, SshServerChannels.SshServerChannel>();
			// Both endpoints are read once, at accept time, from the accepted socket.
			LocalSocketAddress = (IPEndPoint)clientSocket.LocalEndPoint;
			RemoteSocketAddress = (IPEndPoint)clientSocket.RemoteEndPoint;

			configuration = site.SFTPConfiguration;
			// The site's offered algorithm lists are copied into the same ChannelParameters object
			// that is handed to KeyExchange a few lines below, so this call must come before that
			// constructor.
			ApplyAlgorithms(configuration,algorithms);

			socket = clientSocket;
			closed = false;

			// The transport, the key exchange and the authentication context each receive this
			// connection for their callbacks. Nothing is read from the socket until Open runs.
			transport = new SshTransport(this);
			keyExchange = new
				KeyExchange(this,algorithms,null);
			authContext = new SshAuthContext(this);
		}// .ctor

		/// <summary>
		/// 
		/// </summary>
		/// <param name="config">site configuration</param>
		/// <param name="parameters">algorithms to set up</param>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		private void ApplyAlgorithms(SftpConfiguration.SshServerConfiguration config, ChannelParameters parameters)
		{
			// Each setter copies the site's configured list for one algorithm family: key
			// exchange, compression, host key, cipher and MAC.
			parameters.SetKeyExchangeMethods(config.GetKeyExchangeMethods());
			parameters.SetCompressionAlgorithms(config.GetCompressionAlgorithms());
			parameters.SetHostKeyAlgorithms(config.GetPublicKeyAlgorithms());
			parameters.SetCipherAlgorithms(config.GetCipherAlgorithms());
			parameters.SetMACAlgorithms(config.GetMacAlgorithms());
		}// ApplyAlgorithms

		/// <summary>
		/// <para>Session identifier; byte[]</para>
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal byte[] GetSessionId()
		{
			// Null until SetKeyMaterial runs at the end of the first key exchange. Each later
			// exchange that calls SetKeyMaterial replaces it.
			return sessionId;
		}

		/// <summary>
		/// Configuration
		/// </summary>
		internal SftpConfiguration.SshServerConfiguration Configuration
		{
			[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			)]
			get{return configuration;}
		}

		/// <summary>
		/// ConnectionInfo
		/// </summary>
		internal ClientInfo ConnectionInfo
		{
			[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			)]
			get{return clientInfo;}
		}

		/// <summary>
		/// Is the connection closed
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal override bool IsClosed()
		{
			// Turns true as soon as Close starts, before channels, the session and the socket have
			// been torn down.
			return closed;
		}// IsClosed

		/// <summary>
		/// <para>SFTPSession</para>
		/// </summary>
		internal App.Sessions.SftpSession SFTPSession
		{
			[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining
			)]
			get{return sftpSession;}
		}


		/// <summary>
		/// <para>ConnectionType</para>
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		public override string GetProtocolName()
		{
			// The channels are copied into an array, and the first one whose ReceiverName is not
			// null wins, in the dictionary's enumeration order. If there are no channels, or none
			// of them has a name, the combined default name is returned.
			SshServerChannels.SshServerChannel[] channelArray = new
				SshServerChannels.SshServerChannel[channels.Values.Count];

			channels.Values.CopyTo(channelArray,0);

			for(int i=0; i<channelArray.Length; i++)
			{
				string name = channelArray[i].ReceiverName();
				if(name!=null)
				{
					return name;
				}
			}// for
			
			return "SSH/SFTP/SCP";
		}// GetProtocolName

		/// <summary>
		/// 
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal override void Initialize()
		{
			// Open, OnReceive and OnSession all dereference this session, so Initialize has to run
			// before Open. The session is also installed as the base class's Session.
			sftpSession = new App.Sessions.SftpSession(site,this);
			Session = sftpSession;
		}

		/// <summary>
		/// begin receiving + send server version and wait for client version
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal override void Open()
		{
			// The login timeout and the idle timer start before any bytes are exchanged, so they
			// cover the identification and key exchange steps as well.
			sftpSession.StartLoginTimeout();
			sftpSession.StartIdleTimer();

			// This state makes OnReceive pass bytes to ProcessVersionData instead of to the packet
			// transport.
			sftpSession.State(EnterpriseDT.Net.FtpServer.SFtp.ProtocolState.NegotiatingProtocol);

			// send the server version
			try
			{
				clientInfo.ServerVersion = site.SFTPConfiguration.GetServerIdentification();
				log.Debug("Sending server version="+clientInfo.ServerVersion);
				// The identification line is ASCII and ends in CR LF. It is sent synchronously, so
				// it is on the wire before the first read is posted.
				byte[] versionBytes = System.Text.Encoding.ASCII.GetBytes(clientInfo.ServerVersion+"\r\n");

				socket.Send(versionBytes);
			}
			catch (Exception exception1)
			{
                // debug message
                log.Debug("Failed to send server version: "+exception1.Message);
				// The connection is closed before the exception is rethrown, so the caller gets
				// the failure and the socket is already released.
				Close();
				throw exception1;
			}//try..catch

			// receive the client version
			try
			{
				// Starts the receive loop. Each OnReceive call posts the next read until zero
				// bytes arrive or an error occurs.
				socket.BeginReceive(
					receiveBuffer,
					0,
					receiveBuffer.Length,
					SocketFlags.None,
					OnReceive,
					null
				);
			}
			catch (Exception exception2)
			{
                // debug message
                log.Debug("receive error: "+exception2.Message);
				Close();
				throw exception2;
			}//try..catch
		}

		/// <summary>
		/// close
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal override void Close()
		{
			// This guard makes Close run only once. The flag is set before any teardown, so calls
			// that come back into Close from channel closing or from socket callbacks return at
			// once.
			if(closed)
			{
				return;
			}

			log.Debug("Closing connection");
			closed = true;

			try
			{
				versionBuffer.Close();
				versionBuffer = null;

				// The loop works on a copy, so changes to the dictionary while a channel is
				// closing do not disturb the enumeration.
				SshServerChannels.SshServerChannel[] channelArray = new
					SshServerChannels.SshServerChannel[channels.Values.Count];

				channels.Values.CopyTo(channelArray,0);

				for(int i=0; i<channelArray.Length; i++)
				{
					try
					{
						// Each channel is closed in its own try, so one failing channel does not
						// stop the others from closing.
						channelArray[i].CloseIfOpen();
					}
						catch(Exception channelException)
					{
						log.Error(
							"Failed to close channel: {0}",
							channelException,
							channelException.Message
						);
					}
				}// for

				channels.Clear();
				// The connection is removed from the server before the session and the socket are
				// closed. RemovalComplete is called later, outside the main try, so it still runs
				// if any of this teardown throws.
				Server.RemoveConnection(this);

				if(sftpSession!=null)
				{
					// The session is locked while it closes, which keeps any other holder of the
					// same lock out during the close.
					lock(sftpSession)
					{
						sftpSession.Close3();
					}// lock
				}

				try
				{
					// An ObjectDisposedException is ignored, because the socket may already have
					// been disposed by the time teardown gets here.
					socket.Close();
				}
					catch(System.ObjectDisposedException) {}
			}
				catch(Exception closeException)
			{
				log.Warn(
					"Error closing channel",
					closeException
				);
			}//try..catch

			try
			{
				// This runs after teardown whether or not teardown failed, and any exception it
				// throws is dropped.
				Server.RemovalComplete(this);
			}
				catch(System.Exception) {}

			log.Info("Connection closed");
		}// Close

		/// <summary>
		/// Collect the client version line
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		private void ProcessVersionData(byte[] buffer, int offset, int count)
		{
			// Each read is appended, and the whole buffer is rescanned every time, so a line feed
			// is found even when the line is split across several reads.
			versionBuffer.Write(buffer,offset,count);

			byte[] data = versionBuffer.ToArray();
			int lineEnd=-1;

			for(int i=0; i<data.Length; i++)
			{
				if(data[i]==10)
				{
					lineEnd=i;
					break;
				}
			}// for

			// If 2048 bytes or more are buffered and no line feed has arrived, this throws.
			// OnReceive's catch then logs the error and closes the connection.
			if(lineEnd<0 && data.Length>=MaxVersionDataLength)
			{
				throw new System.ApplicationException(
					"Client version line exceeds "+MaxVersionDataLength+" bytes"
				);
			}

			if(lineEnd>=0)
			{
				// lineEnd becomes a length that includes the line feed. For example, if 0x0A is at
				// index 10, the line takes bytes 0 to 10 (11 bytes), and Trim removes the CR and
				// the LF.
				lineEnd = lineEnd+1;
				string clientVersion = System.Text.Encoding.ASCII.GetString(data,0,lineEnd).Trim();

				log.Debug("Client version = '"+clientVersion+"'");
				log.Debug(
					"Server version = '"+
					site.Server.Config.VersionString
				+"'");

				// Validation runs before any state change. If it throws, the connection is closed
				// by OnReceive's catch, still in the negotiating state.
				ClientVersions.Validate(clientVersion);

				// From this state on, OnReceive sends every read to the transport, and
				// versionBuffer is no longer read.
				sftpSession.State(EnterpriseDT.Net.FtpServer.SFtp.ProtocolState.PerformingKeyExchange);
				sftpSession.ClientVersion = clientVersion;

				// set client version string
				clientInfo.ClientVersion = clientVersion;

				// The key exchange starts before the leftover bytes are parsed, so any client
				// packet already in the buffer reaches an exchange that is underway.
				keyExchange.Start();

				// in case the client sent extra bytes
				if(data.Length>lineEnd)
				{
					// For example, if 40 bytes are buffered and lineEnd is 11, bytes 11 to 39 (29
					// bytes) go to the transport as the start of the packet stream.
					transport.ProcessData(data,lineEnd,data.Length-lineEnd);
				}
			}
		}

		/// <summary>
		/// OnReceive Event Handler
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		private void OnReceive(System.IAsyncResult iar)
		{
			// Tags log output from this callback thread with the connection's tag. The finally
			// block clears it on every exit.
			LevelDb.Logger.SetTag(LogTag);

			try
			{
				if(log.DebugEnabled) log.Debug("OnReceive called");
				// A count of zero means the peer shut down its side of the connection in an
				// orderly way. That case takes the else branch and closes the connection.
				int count = socket.EndReceive(iar);

				if(count>0)
				{
					if(log.DebugEnabled)
					{
						log.Debug("OnReceive {0} bytes",count);
					}

					// Only the identification phase bypasses the transport. After
					// ProcessVersionData changes the state, later reads go straight to packet
					// parsing.
					if(sftpSession.State()==EnterpriseDT.Net.FtpServer.SFtp.ProtocolState.NegotiatingProtocol)
					{
						this.ProcessVersionData(receiveBuffer,0,count);
					}// if
					else
					{
						transport.ProcessData(receiveBuffer,0,count);
					}// else

					if(sftpSession!=null && sftpSession.User!=null)
					{
						// Received bytes count against the user's upload limiter. The delay
						// happens before the next BeginReceive, so throttling works by holding
						// back the next read. Before login, User is null and no limit applies.
						ApplyBandwidthLimit(sftpSession.User.GetUploadLimiter(),count);
					}

					// The next read is posted only after this chunk has been processed, so the
					// packets of one connection are handled one after another.
					socket.BeginReceive(
						receiveBuffer,
						0,
						receiveBuffer.Length,
						SocketFlags.None,
						OnReceive,
						null
					);
				}// if
				else // if no bytes received then client has closed the connection.
				{
					log.Debug("client has closed connection");
					Close();
				}// else
			}
			catch (System.ObjectDisposedException)
			{
				log.Debug("Socket closed");
				Close();
			}
			catch (SocketException ex)
			{
				// These two socket error codes are logged as warnings for abrupt closes, and every
				// other socket error is logged as an error. Every socket error ends with Close.
				if(ex.ErrorCode==10053 || ex.ErrorCode==10054)
				{
					log.Warn("Connection abruptly closed: {0}",(Exception)null,ex.Message);
				}// if
				else
				{
					log.Error("Receive error: "+ex.Message,ex);
				}// else

				Close();
			}
			catch (Exception ex)
			{
				log.Error("Receive error: "+ex.Message,ex);
				Close();
			}
			finally
			{
				LevelDb.Logger.ClearTag();
			}
		}// OnReceive

		/// <summary>
		/// Send
		/// </summary>
		/// <param name="data"></param>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal void SendBytes(byte[] data)
		{
			// When the connection is closed, the data is dropped with an error log. The caller is
			// not told, so calls made after Close do nothing.
			if(closed)
			{
				string message = "send failed: socket closed";
				log.Error(message);
				return;
			}// if

			StartSend(data);
		}// SendBytes

		/// <summary>
		/// begin an asynchronous send
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		private void StartSend(byte[] data)
		{
			try
			{
				if(sftpSession!=null && sftpSession.User!=null)
				{
					// Outgoing bytes count against the user's download limiter. The sleep runs on
					// the caller's thread before BeginSend, and when the call comes from
					// SendEncrypted it holds sendLock, so other senders wait too.
					ApplyBandwidthLimit(sftpSession.User.GetDownloadLimiter(),data.Length);
				}

				if(log.IsEnabledFor(LevelDb.Level.DEBUG))
				{
					log.Log(LevelDb.Level.DEBUG,"Sending {0} bytes",data.Length);
				}

				// send
				socket.BeginSend(
					data,
					0,
					data.Length,
					SocketFlags.None,
					OnSendComplete,
					data.Length
				);
			}
			catch (System.ObjectDisposedException)
			{
				log.Debug("Socket closed");
				Close();
			}
			catch (Exception exception)
			{
				log.Error("send failed",exception);
				Close();
			}
		}// StartSend

		/// <summary>
		/// 
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		private void ApplyBandwidthLimit(BandwidthControl.BandwidthLimiter limiter, int byteCount)
		{
			// The delay comes from the limiter for this many bytes. closed is passed by reference,
			// so the sleeping callee reads the current value of the field rather than a copy.
			int delay = limiter.ComputeDelay(byteCount);
			BandwidthControl.BandwidthLimiter.
			SleepWhile(delay,ref closed,true);
		}// ApplyBandwidthLimit

		/// <summary>
		/// send packet
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal void SendEncrypted(byte[] payload)
		{
			// The lock keeps compression, sequence numbering, encryption and the handoff to the
			// socket in one order per packet. Without it, two threads could send packets in a
			// different order from their sequence numbers, and the client's MAC checks would not
			// match.
			lock(sendLock)
			{
				// compress if enabled
				if(compressor!=null)
				{
					int uncompressedLength = payload.Length;
					// The outgoing compressor is null until SetKeyMaterial installs one.
					// Compression is applied to the payload before padding and the MAC.
					payload = compressor.Compress(payload);

					if(log.DebugEnabled)
					{
						System.Text.StringBuilder message = new
							System.Text.StringBuilder("Compressed payload (");

						message
						.Append(uncompressedLength)
						.Append(" => ")
						.Append(payload.Length)
						.Append(")");

						log.Debug(message.ToString());
					}
				}// if

				// A block size of 8 is used for padding until a cipher is installed. After that,
				// padding follows the cipher's block size, and RandomPadding decides what the
				// padding contains.
				SshPacket packet = transport.BuildPacket(payload,
				cipher==null?8:cipher.BlockSize,
				algorithms.RandomPadding);

				if(mac!=null)
				{
					// The MAC covers the current sequence number, before it is incremented. mac is
					// null until keys are installed, so early packets carry no MAC.
					packet.ComputeMac(mac,sequenceNumber);
				}

				if(log.DebugEnabled)
				{
					log.Debug("Sequence: "+sequenceNumber);
				}

				// The counter advances for every packet sent, whether or not it has a MAC. After
				// the packet numbered int.MaxValue, the next packet gets 0.
				if(sequenceNumber==int.MaxValue)
				{
					sequenceNumber = 0;
				}
				else
				{
					sequenceNumber++;
				}

				// The current cipher is passed in. It is null until SetKeyMaterial runs after the
				// first key exchange.
				byte[] data = packet.Encrypt(cipher);

				// At the ALL level, the sequence number, the length, the MAC and the whole
				// encrypted packet are logged as hex.
				if(log.IsEnabledFor(LevelDb.Level.ALL))
				{
					log.Log(
						LevelDb.Level.ALL,
						"Seq={0},Len={1},MAC={2}",
						packet.Sequence,
						packet.Length,
						packet.GetMac()!=null?HexConverter.ToHex(packet.GetMac()):""
					);

					log.Log(
						LevelDb.Level.ALL,
						"Raw data:\n{0}",
						HexConverter.ToHex(data)
					);
				}

				// send
				this.SendBytes(data);
			}
		}// SendEncrypted

		/// <summary>
		/// 
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal void DisableTransportEncryption()
		{
			// Only the transport's flag changes here. Outgoing packets in SendEncrypted depend on
			// the cipher field, not on this flag.
			transport.SetEncryptionEnabled(
			false
			);
		}// DisableTransportEncryption

		/// <summary>
		/// 
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal void EnableTransportEncryption()
		{
			transport.SetEncryptionEnabled(
			true
			);
		}// EnableTransportEncryption

		/// <summary>
		/// set the keys negotiated by the key exchange
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal void SetKeyMaterial(byte[] newSessionId, BlockCiphers.BlockTransformBase outgoingCipher, BlockCiphers.BlockTransformBase incomingCipher, Crypto.HashAlgorithmBase outgoingMac, Crypto.HashAlgorithmBase incomingMac, Ssh.Compression.ICompressor outgoingCompressor, Ssh.Compression.ICompressor incomingCompressor)
		{
			// The outgoing cipher, MAC and compressor stay on this class for SendEncrypted, and
			// the incoming ones go to the transport. Each call replaces the session id.
			sessionId = newSessionId;
			cipher = outgoingCipher;
			mac = outgoingMac;
			compressor = outgoingCompressor;

			// The incoming MAC is installed only when CheckMACs is set. Otherwise the transport
			// gets null for it.
			transport.SetIncomingKeys(
			incomingCipher,
			algorithms.CheckMACs?incomingMac:null
			);
			transport.SetDecompressor(incomingCompressor);

		}// SetKeyMaterial

		/// <summary>
		/// send completion handler
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		private void OnSendComplete(System.IAsyncResult iar)
		{
			try
			{
				LevelDb.Logger.SetTag(LogTag);
				// The expected length comes from the state object that StartSend passed to
				// BeginSend.
				int expected = (int)iar.AsyncState;
				int sent = socket.EndSend(iar);

				if(log.IsEnabledFor(LevelDb.Level.DEBUG))
				{
					log.Debug("Sent {0} bytes",sent);
				}
				
				// A short send becomes an exception, which the general catch below logs before
				// closing the connection.
				if(sent!=expected)
				{
					throw new System.ApplicationException(
						"Failed to send entire buffer ("+sent+" != "+expected+")"
					);
				}
			}
			catch (System.ObjectDisposedException)
			{
				log.Debug("Socket closed");
				Close();
			}
			catch (System.Exception ex)
			{
				log.Error("send failed",ex);
				Close();
			}
			finally
			{
				LevelDb.Logger.ClearTag();
			}
		}// OnSendComplete

		/// <summary>
		/// <para>packetReady</para>
		/// <para>
		///  This method is invoked whenever we have read a
		///  whole packet
		/// </para>
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		public void OnSession(SshPacket packet)
		{
			// Packets that the transport delivers after Close has started are logged and dropped.
			if(closed)
			{
				log.Debug(
					"Connection closed - packet cannot be processed"
					);
				return;
			}

			try
			{
				// The idle timer is paused while a packet is processed. The finally block restarts
				// it, so time spent handling a packet never counts as idle time.
				if(sftpSession.IsLoggedIn())
				{
					sftpSession.StopIdleTimer();
				}

				// Disconnect, ignore, debug and unimplemented messages are handled here in every
				// state. KEXINIT is let through after this call may have switched the state.
				if(PreProcessPacket(packet))
				{
					return; // already processed
				}

				// ProtocolState.PerformingKeyExchange
				if(sftpSession.State()==EnterpriseDT.Net.FtpServer.SFtp.ProtocolState.
					PerformingKeyExchange)
				{
					// When the exchange finishes, a re-exchange returns the session to
					// Authenticated, based on PreviousState. The first exchange moves it to
					// Connected, where a service request is expected.
					keyExchange.ProcessPacket(packet);
					if(keyExchange.GetStatus()==KeyExchangeResult.Status.FINISHED)
					{
						// ProtocolState.Authenticated
						if(sftpSession.PreviousState()==EnterpriseDT.Net.FtpServer.SFtp.ProtocolState.Authenticated)
						{
							sftpSession.State(EnterpriseDT.Net.FtpServer.SFtp.ProtocolState.Authenticated);
						}// if
						// ProtocolState.Connected
						else
						{
							sftpSession.State(EnterpriseDT.Net.FtpServer.SFtp.ProtocolState.Connected);
						}// else
					}// if
				}// if
					// EnterpriseDT.Net.FtpServer.SFtp.ProtocolState.Authenticating
				else if(sftpSession.State()==EnterpriseDT.Net.FtpServer.SFtp.ProtocolState.Authenticating)
				{
					try
					{
						// Any exception thrown during authentication is logged, and the connection
						// is ended with a connection-lost disconnect instead of a protocol error.
						authContext.ProcessPacket(packet,sftpSession);
					}
						catch(Exception exception)
					{
						log.Error("Error in authentication: "+exception.Message);

						Disconnect(
							DisconnectReason.
							SSH_DISCONNECT_CONNECTION_LOST,
							"Authentication error"
						);
					}// try..catch
				}// else if
					// Connected
				else if(sftpSession.State()==EnterpriseDT.Net.FtpServer.SFtp.ProtocolState.
					Connected)
				{
					HandleConnectedPacket(packet);
				}// else if
					// Authenticated
				else if(sftpSession.State()==EnterpriseDT.Net.FtpServer.SFtp.ProtocolState.
					Authenticated)
				{
					HandleAuthenticatedPacket(packet);
				}// else if
				else
				{
					// States with no handler, such as NegotiatingProtocol or Disconnected, end the
					// connection with a protocol-error disconnect unless it is already closed.
					log.Warn(
						"Received packet in invalid state "+sftpSession.State()
					);

					if(!closed)
					{
						this.Disconnect(
						DisconnectReason.SSH_DISCONNECT_PROTOCOL_ERROR,
						"invalid state"
						);
					}
				}
			}
			finally
			{
				// The packet is disposed on every path, including the early return after
				// PreProcessPacket.
				packet.Dispose();

				if(sftpSession.IsLoggedIn())
				{
					sftpSession.StartIdleTimer();
				}
			}
		}// OnSession

		/// <summary>
		/// PreProcessPacket
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		private bool PreProcessPacket(SshPacket packet)
		{
			// Reading the type consumes the first byte, so the branches below read the message
			// fields that follow it.
			SSH2DataReader reader
				= new SSH2DataReader(packet.GetData());

			PacketType packetType = reader.ReadPacketType();

			if(log.IsEnabledFor(LevelDb.Level.DEBUG))
			{
				log.Debug(
					"PreProcessPacket pt="+
					packetType+",len="+
					packet.GetData().Length
				);
			}

			// SSH_MSG_DISCONNECT
			if(packetType==PacketType.SSH_MSG_DISCONNECT)
			{
				// Returning true tells OnSession that the packet is fully handled and must not be
				// dispatched by state.
				HandleDisconnect(reader);
				return true;
			}// if
			// SSH_MSG_IGNORE
			else if(packetType==PacketType.SSH_MSG_IGNORE)
			{
				log.Debug("Ignore msg received");
				return true;
			}// else if
			// SSH_MSG_DEBUG
			else if(packetType==PacketType.SSH_MSG_DEBUG)
			{
				// The always_display flag is read first, then the message string. The message is
				// decoded as UTF-8 and only logged.
				bool alwaysDisplay = reader.ReadBool();
				log.Debug(
					"Debug msg: always_display="+
					alwaysDisplay+",msg="+
					System.Text.Encoding.UTF8.GetString(reader.ReadString())
				);
				return true;
			}// else if
			// SSH_MSG_UNIMPLEMENTED
			else if(packetType==PacketType.SSH_MSG_UNIMPLEMENTED)
			{
				int seqNo = reader.ReadInt32();
				log.Warn("Client sent SSH_MSG_UNIMPLEMENTED for sequence no "+seqNo);
				return true;
			}// else if
			// SSH_MSG_KEXINIT
			else if(packetType==PacketType.SSH_MSG_KEXINIT)
			{
				// received a request for a key exchange
				log.Debug("Client sent SSH_MSG_KEXINIT");
				// A client KEXINIT outside an exchange resets the key exchange and switches the
				// state. The method returns false, so OnSession passes this same packet to
				// keyExchange.ProcessPacket. During an exchange, nothing changes here.
				if(sftpSession.State()!=EnterpriseDT.Net.FtpServer.SFtp.ProtocolState.PerformingKeyExchange)
				{
					// start key re-exchange
					log.Info("Starting key re-exchange (initiated by client");
					keyExchange.Reset();
					sftpSession.State(EnterpriseDT.Net.FtpServer.SFtp.ProtocolState.
					PerformingKeyExchange);
					// do NOT return as the packet needs to be fed to the 
					// handler
				}// if
			}// else if

			// packet has not been processed
			return false;
		}// PreProcessPacket

		/// <summary>
		/// Wait until the key exchange has completed
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal void WaitForKeyExchange()
		{
			// The state is polled every 10 ms with no time limit. The loop ends when the state
			// leaves PerformingKeyExchange, which also happens when a disconnect sets
			// Disconnected.
			while(sftpSession.State()==EnterpriseDT.Net.FtpServer.SFtp.ProtocolState.
				PerformingKeyExchange)
			{
				if(log.DebugEnabled) log.Debug(
					"Waiting for key exchange to complete"
				);

				Thread.Sleep(10);
			}// while
		}// WaitForKeyExchange

		/// <summary>
		/// <para>Handle packet in connected state</para>
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		private void HandleConnectedPacket(SshPacket packet)
		{
			SSH2DataReader reader = new
				SSH2DataReader(packet.GetData());

			PacketType packetType = reader.ReadPacketType();
			// SSH_MSG_SERVICE_REQUEST
			if(packetType==PacketType.SSH_MSG_SERVICE_REQUEST)
			{
				HandleServiceRequest(reader);
			}
			else
			{
				Disconnect(DisconnectReason.SSH_DISCONNECT_PROTOCOL_ERROR,
				"unexpected message");
			}
		}// HandleConnectedPacket

		/// <summary>
		/// <para>Handle packet in authenticated state</para>
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		private void HandleAuthenticatedPacket(SshPacket packet)
		{
			SSH2DataReader ssh2DataReader = new
				SSH2DataReader(packet.GetData());

			PacketType packetType = ssh2DataReader.ReadPacketType();
			// SSH_MSG_SERVICE_REQUEST
			if (packetType==PacketType.SSH_MSG_SERVICE_REQUEST)
			{
				HandleServiceRequest(ssh2DataReader);
			}// if
				// SSH_MSG_CHANNEL_OPEN
			else if (packetType==PacketType.SSH_MSG_CHANNEL_OPEN)
			{
				OpenChannel(ssh2DataReader);
			}// else if
				// SSH_MSG_CHANNEL_OPEN_CONFIRMATION - SSH_MSG_CHANNEL_FAILURE
			else if ((int)packetType>=(int)PacketType.SSH_MSG_CHANNEL_OPEN_CONFIRMATION
				&& (int)packetType<=(int)PacketType.SSH_MSG_CHANNEL_FAILURE)
			{
				// The first field is the recipient channel, which is the local id that OpenChannel
				// assigned and the key used in the dictionary.
				int channel = ssh2DataReader.ReadInt32();
				if(log.IsEnabledFor(LevelDb.Level.DEBUG))
				{
					log.Debug(packetType+" for channel "+channel);
				}

				// Check if channel is registered
				if(channels.ContainsKey(channel))
				{
					SshServerChannels.SshServerChannel serverChannel = channels[channel];

					// The registered channel receives the message type and the reader, now
					// positioned after the channel id.
					serverChannel.ProcessPacket(
						packetType,
						5+ssh2DataReader.Rest,
						ssh2DataReader
					);
				}// if
					// Not registered
				else
				{
					// The count is per connection and is never reset. Counts 0 to 9 each send a
					// failure, which makes ten replies, and the eleventh unknown-channel message
					// finds 10 < 10 false and disconnects.
					if(channelFailureCount++<10)
					{
					// respond with SSH_MSG_CHANNEL_FAILURE
					SendChannelFailure(channel);
					}// if
					else
					{
						Disconnect(
							DisconnectReason.
							SSH_DISCONNECT_CONNECTION_LOST,
							"too many channel failures"
						);
					}// else
				}// else
			}// else if
				// user authentication messages
			else if ((int)packetType>=(int)PacketType.SSH_MSG_USERAUTH_REQUEST
				&& (int)packetType<=LastUserAuthMessage)
			{
				// Authentication requests that arrive after authentication are dropped without a
				// reply.
				log.Debug("Ignoring authentication message as already authenticated");
			}// else if
				// SSH_MSG_GLOBAL_REQUEST
			else if (packetType==PacketType.SSH_MSG_GLOBAL_REQUEST)
			{
				// The request name is decoded as ASCII and is followed by the want_reply flag.
				string requestName = System.Text.Encoding.ASCII.GetString(
					ssh2DataReader.ReadString()
				);

				bool wantReply = ssh2DataReader.ReadBool();
				if("keepalive@openssh.com"==requestName)
				{
					log.Debug("keepalive@openssh.com request received");
				}
				else
				{
					log.Warn("Global request "+requestName+" not supported");
				}

				// Whenever the client asks for a reply, it is a request failure, even for the
				// keepalive request. The name only changes the log level.
				if (wantReply)
				{
					SendRequestFailure();
				}
			}// else if
			else
			{
				// Unknown messages are only logged, and nothing is sent back.
				log.Warn("Unknown message "+packetType);
			}	// else
		}// HandleAuthenticatedPacket

		/// <summary>
		/// Open a channel requested by the client
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal void OpenChannel(SSH2DataReader reader)
		{
			// The fields are read in order: channel type, the client's channel id, its initial
			// window size, and its maximum packet size.
			string channelType = System.Text.Encoding.ASCII.GetString(reader.ReadString());
			int remoteId = reader.ReadInt32();
			uint remoteWindowSize = reader.ReadUInt32();
			int maxPacketSize = reader.ReadInt32();

			log.Debug("RemoteId="+remoteId+",RemoteWindowSize="+remoteWindowSize+",MaxPacketSize="+maxPacketSize);

			// channel request: session
			if(channelType=="session")
			{
				// Local ids come from channelCounter with post-increment: the first channel gets
				// 0, the next gets 1, and ids are not reused within the connection.
				SshServerChannels.SshServerChannel sessionChannel
					= new SshServerChannels.SshServerChannel(this,channelCounter++,remoteId,algorithms,remoteWindowSize,maxPacketSize);
				
				// The channel is registered before the confirmation is sent, so the client's first
				// message for it finds a channel to route to.
				channels.Add(sessionChannel.LocalId,sessionChannel);

				SendChannelOpenConfirmation(
					sessionChannel.RemoteId,
					sessionChannel.LocalId,
					sessionChannel.LocalWindowSize,
					sessionChannel.LocalMaxPacketSize
				);
			}// if
			// channel request: direct-tcpip (local forwarding)
			else if(channelType=="direct-tcpip")
			{
				// Forwarding must pass three checks in order: the server edition, the site setting
				// and the user setting. The first check that fails sends an
				// administratively-prohibited failure, addressed to the client's id, and returns.
				if((int)sftpSession.Site.Server.Config.ConfigEdition
					< ((int)EnterpriseDT.Util.License.Edition.Standard))
				{
					log.Warn("Failed to open forwarding channel (not available for this edition)");
					SendChannelOpenFailure(
						remoteId,
						ChannelOpenFailureReason.SSH_OPEN_ADMINISTRATIVELY_PROHIBITED,
						"TCP/IP forwarding not available for this edition"
					);
					return;
				}// if

				if(!this.Configuration.SSHForwardingEnabled)
				{
					log.Warn("Failed to open forwarding channel - forwarding disabled for this site");
					SendChannelOpenFailure(
						remoteId,
						ChannelOpenFailureReason.SSH_OPEN_ADMINISTRATIVELY_PROHIBITED,
						"TCP/IP forwarding disabled for this site"
					);
					return;
				}// if

				if(!sftpSession.User.SSHForwardingEnabled)
				{
					log.Warn("Failed to open forwarding channel - forwarding disabled for this user");
					SendChannelOpenFailure(
						remoteId,
						ChannelOpenFailureReason.SSH_OPEN_ADMINISTRATIVELY_PROHIBITED,
						"TCP/IP forwarding disabled for this user"
					);
					return;
				}// if
				
				// The target and source fields are read only after all three checks pass. When a
				// request is refused, the reader is abandoned with these fields still unread.
				string target = System.Text.Encoding.ASCII.GetString(reader.ReadString());
				uint port = reader.ReadUInt32();
				string source = System.Text.Encoding.ASCII.GetString(reader.ReadString());
				uint sport = reader.ReadUInt32();
				
				log.Debug("Direct TCP/IP channel. Target host:port="+target+":"+port+"; source host:port="+source+":"+sport);
				
				// open new tcp/ip channel
				SshServerChannels.SshServerChannel forwardChannel = new
					SshServerChannels.SshServerChannel(this,channelCounter++,remoteId,algorithms,remoteWindowSize,maxPacketSize);
				
				channels.Add(forwardChannel.LocalId,forwardChannel);

				SendChannelOpenConfirmation(
					forwardChannel.RemoteId,
					forwardChannel.LocalId,
					forwardChannel.LocalWindowSize,
					forwardChannel.LocalMaxPacketSize
				);
				
				// The forwarder is created only after the confirmation has been sent, and
				// SetReceiver attaches it to the registered channel.
				TcpForwarding.TcpForwardReceiver forwarder = new TcpForwarding.TcpForwardReceiver(
					forwardChannel,
					sftpSession,
					target,
					(int)port,
					30000,
					LogTag
					);
				
				// start the forwarder
				forwardChannel.SetReceiver(forwarder);
			}// else if
				// Channel type not supported
			else
			{
				// Any other channel type is refused with an unknown-channel-type failure. The
				// reply carries the type name.
				SendChannelOpenFailure(
					remoteId,
					ChannelOpenFailureReason.SSH_OPEN_UNKNOWN_CHANNEL_TYPE,
					channelType+" unknown"
				);
			}// else
		}// OpenChannel

		/// <summary>
		/// UnRegisterChannel
		/// </summary>
		/// <param name="channelId"></param>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal void UnregisterChannel(int channelId)
		{
			if(channels.ContainsKey(channelId))
			{
				// An unknown id is only logged, so unregistering the same channel twice is
				// harmless.
				channels.Remove(channelId);
				log.Debug("UnregisterChannel succeeded: "+channelId);
			}// if
			else
			{
				log.Warn("UnregisterChannel: unknown channel "+channelId);
			}// else
		}// UnregisterChannel

		/// <summary>
		/// Handle SSH_MSG_SERVICE_REQUEST
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal void HandleServiceRequest(SSH2DataReader reader)
		{
			// The service name is decoded as ASCII and checked only after the admission checks
			// below.
			string service = System.Text.Encoding.ASCII.GetString(reader.ReadString());

			log.Debug("Requesting service "+service);

			// The client is refused when the server runs local-only, the site does not allow
			// remote admin, and the client's address is not one of the machine's own addresses.
			if(site.Server.LocalOnly()
				&& !site.AllowRemoteAdmin()
				&& !LocalAddress.IsAddressLocal(
				ClientAddress().Address,
				site.Server.GetNetworkInfo().MachineIPAddresses
			))
			{
				Nk.ServerMode mode = site.Server.Mode();
				Nk.MessageID msgID = Nk.MessageID.RestrictedMode;
				
				// The server mode only selects which translated message the client receives; both
				// modes refuse the client in the same way.
				if(mode==Nk.ServerMode.DeveloperMode)
				{
					msgID = Nk.MessageID.DeveloperMode;
					log.Warn("Developer Mode: only local connections permitted");
				}// if
				else
				{
					msgID = Nk.MessageID.RestrictedMode;
					log.Warn("Restricted Mode: only local connections permitted");
				}// else
				
				// send disconnect message
				Disconnect(
					DisconnectReason.
						SSH_DISCONNECT_SERVICE_NOT_AVAILABLE,
					site.Server.GetMessageTranslator().Translate(
						sftpSession.Culture,
						msgID,
						null
					)
				);
			}// if
				// too many connections
			else if(site.Configuration.MaxConnections>0 &&
				site.CountActiveSessions() > site.Configuration.MaxConnections)
			{
				log.Warn(
					"Maximum site connections exceeded - {0} allowed",
					null,
					site.Configuration.MaxConnections
				);

				Disconnect(
					DisconnectReason.
					SSH_DISCONNECT_SERVICE_NOT_AVAILABLE,
					site.Server.GetMessageTranslator().Translate(
						sftpSession.Culture,
						Nk.MessageID.TooManyConnections,
						null
					)
				);
			}// else if
				// too many login attempts
			else if(site.Configuration.MaxLoginAttempts>0 &&
				sftpSession.GetLoginAttempts() > site.Configuration.MaxLoginAttempts)
			{
				log.Warn(
					"Exceeded maximum permitted login attempts ({0}) from {1}",
					null,
					site.Configuration.MaxLoginAttempts, ClientAddress().Address
				);
				Disconnect(
					DisconnectReason.
					SSH_DISCONNECT_SERVICE_NOT_AVAILABLE,
					site.Server.GetMessageTranslator().Translate(
						sftpSession.Culture,
						Nk.MessageID.ServiceNotAvailable,
						null
					)
				);
			}// else if
				// ssh-userauth
			else if(service=="ssh-userauth")
			{
				SshPacketBuilder packet = new
					SshPacketBuilder();

				// Service accept echoes the requested name back to the client.
				packet.WritePacketType(PacketType.SSH_MSG_SERVICE_ACCEPT);
				packet.WriteString(service);
				SendEncrypted(packet.ToByteArray());

				log.Debug("Sent SSH_MSG_SERVICE_ACCEPT '"+service+"'");

				// The state changes only after the accept has been queued, so the next packets go
				// to authContext. The banner, when there is one, follows the accept.
				sftpSession.State(EnterpriseDT.Net.FtpServer.SFtp.ProtocolState.Authenticating);

				// send a welcome banner
				if(configuration.WelcomeMessage.Length > 0)
				{
					SendUserAuthBanner(configuration.WelcomeMessage);
				}
			}// else if
				// else
			else
			{
				// Any service name other than ssh-userauth ends the connection, and the client
				// receives the name it asked for.
				Disconnect(
					DisconnectReason.
					SSH_DISCONNECT_SERVICE_NOT_AVAILABLE,
					"Unknown service: "+service
				);
			}
		}// HandleServiceRequest

		/// <summary>
		/// Send SSH_MSG_CHANNEL_OPEN_CONFIRMATION
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal void SendChannelOpenConfirmation(int remoteId, int localId, uint windowSize, int maxPacketSize)
		{
			SshPacketBuilder packet = new
				SshPacketBuilder();

			packet.WritePacketType(
				PacketType.SSH_MSG_CHANNEL_OPEN_CONFIRMATION
			);

			// The fields are written in this order: the client's channel id, the local id, the
			// window size, and the maximum packet size.
			packet.WriteInt32(remoteId);
			packet.WriteInt32(localId);
			packet.WriteUInt32(windowSize);
			packet.WriteInt32(maxPacketSize);

			SendEncrypted(packet.ToByteArray());
			log.Debug(
				"Sent SSH_MSG_CHANNEL_OPEN_CONFIRMATION"+
				" (remote="+remoteId+",local="+localId+")"
				);
		}// SendChannelOpenConfirmation

		/// <summary>
		/// Send SSH_MSG_UNIMPLEMENTED
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal void SendUnimplemented(int seqNo)
		{
			SshPacketBuilder packet = new SshPacketBuilder();

			packet.WritePacketType(
				PacketType.SSH_MSG_UNIMPLEMENTED
			);
			// The body holds only the sequence number of the packet being rejected.
			packet.WriteInt32(seqNo);

			SendEncrypted(packet.ToByteArray());
			log.Debug("Sent SSH_MSG_UNIMPLEMENTED (seqNo="+seqNo+")");
		}// SendUnimplemented

		/// <summary>
		/// Send SSH_MSG_CHANNEL_FAILURE
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal void SendChannelFailure(int channel)
		{
			SshPacketBuilder packet = new
				SshPacketBuilder();

			packet.WritePacketType(
				PacketType.SSH_MSG_CHANNEL_FAILURE
			);
			packet.WriteInt32(channel);
			SendEncrypted(packet.ToByteArray());
			log.Debug("Sent SSH_MSG_CHANNEL_FAILURE (id="+channel+")");
		}

		/// <summary>
		/// Send SSH_MSG_CHANNEL_OPEN_FAILURE
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal void SendChannelOpenFailure(int channel, ChannelOpenFailureReason
			reasonCode, string descr)
		{
			SshPacketBuilder packet = new
				SshPacketBuilder();

			packet.WritePacketType(
				PacketType.SSH_MSG_CHANNEL_OPEN_FAILURE
			);
			packet.WriteInt32(channel);
			packet.WriteInt32((int)reasonCode);
			packet.WriteString(descr);
			// An empty language tag follows the description.
			packet.WriteString("");

			SendEncrypted(packet.ToByteArray());
			log.Debug("Sent SSH_MSG_CHANNEL_OPEN_FAILURE (id="+channel+")");
		}// SendChannelOpenFailure

		/// <summary>
		/// Send SSH_MSG_REQUEST_FAILURE
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal void SendRequestFailure()
		{
			SshPacketBuilder packet = new SshPacketBuilder();
			// The message number is written as a raw byte instead of through WritePacketType. The
			// body is empty, and the log names the message.
			packet.WriteByte(82);
			SendEncrypted(packet.ToByteArray());
			log.Debug("Sent SSH_MSG_REQUEST_FAILURE in response to SSH_MSG_GLOBAL_REQUEST");
		}// SendRequestFailure

		/// <summary>
		/// Send SSH_MSG_USERAUTH_BANNER
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal void SendUserAuthBanner(string message)
		{
			SshPacketBuilder packet = new SshPacketBuilder();

			packet.WritePacketType(
				PacketType.SSH_MSG_USERAUTH_BANNER
			);
			packet.WriteString(message);
			// An empty language tag follows the banner text.
			packet.WriteString("");

			SendEncrypted(packet.ToByteArray());
			log.Debug("Sent SSH_MSG_USERAUTH_BANNER");
		}// SendUserAuthBanner

		/// <summary>
		/// Handle SSH_MSG_DISCONNECT from the client
		/// </summary>
		/// <param name="reader">SSH2DataReader</param>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal void HandleDisconnect(SSH2DataReader reader)
		{
			// The reason code and the description are read and logged before the closed check, so
			// they are logged even for a connection that is already closed.
			int reasonCode = reader.ReadInt32();
			string desc = System.Text.Encoding.ASCII.GetString(
				reader.ReadString()
			);
			log.Debug("Errorcode="+reasonCode+", desc="+desc);

			if(closed)
			{
				// if already closed, ignore
				return;
			}

			// quit the connection
			sftpSession.State(EnterpriseDT.Net.FtpServer.SFtp.ProtocolState.
				Disconnected);

			// Disconnected is set before Close, so WaitForKeyExchange loops and state checks see
			// the end of the connection.
			Close();
		}// HandleDisconnect

		/// <summary>
		/// Error in packet processing
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		public void OnError(Exception ex, string desc)
		{
			// The error is logged, and a protocol-error disconnect is sent with the given
			// description. Disconnect does nothing if the connection is already closed.
			log.Error("Exception thrown in packet processing: "+desc,ex);
			Disconnect(
				DisconnectReason.SSH_DISCONNECT_PROTOCOL_ERROR,
				desc
			);
		}

		/// <summary>
		/// Closed notification
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		public void OnClosed()
		{
			// Only logs. Teardown is handled by Close, not here.
			log.Debug("OnClosed()");
		}// OnClosed

		/// <summary>
		/// Send SSH_MSG_DISCONNECT and close
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining
		)]
		internal void Disconnect(
			DisconnectReason reason,
			string desc)
		{
			// The guard stops a second disconnect from sending another message or running Close
			// again.
			if(closed) 
			{
				// if already closed, ignore
				return;
			}

			log.Debug("Sending SSH_MSG_DISCONNECT ("+reason+")");

			// send a disconnect message
			SshPacketBuilder packet
				= new SshPacketBuilder();

			packet.WritePacketType(PacketType.SSH_MSG_DISCONNECT);
			packet.WriteInt32((int)reason);
			packet.WriteString(desc);
			packet.WriteString("");

			// The message has to be queued before Close, because SendBytes drops data once closed
			// is set.
			SendEncrypted(packet.ToByteArray());
			log.Debug("SSH_MSG_DISCONNECT sent - closing");

			// quit the connection
			sftpSession.State(
				EnterpriseDT.Net.FtpServer.SFtp.ProtocolState.Disconnected
			);

			// Close releases channels, the session and the socket after the state has become
			// Disconnected.
			Close();
		}// Disconnect
	}// SftpConnection
}// SftpServer
