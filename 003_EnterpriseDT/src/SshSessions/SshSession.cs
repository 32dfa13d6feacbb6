using System;
using Org.Mentalis.Security.Cryptography;
using EnterpriseDT.Net.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Net.Ssh.Tallelio.TTSSH;
using EnterpriseDT.Util.Debug;
using System.Net.Sockets;
namespace SshSessions
{
	/// <summary>
	/// Base of an SSH session. It holds the connection state and the channel table, and subclasses
	/// implement the protocol operations.
	/// </summary>
	internal abstract class SshSession
	{
        // The authentication result
        protected EnterpriseDT.Net.Ssh.Tallelio.SSHC.AuthenticationResult AuthenticationResult;
		// The logger
		private static EnterpriseDT.Util.Debug.Logger log;
		/// <summary> Whether this session is closed</summary>
		protected bool Closed;
		/// <summary> true if this connection should be disconnected when 
		/// all the channels active are over </summary>
		protected bool AutoDisconnect;
		// Server version string
		protected string ServerVersion;
		// The ssh transport instance, regardless of version
		internal SshChannelStreams.StreamBase Stream;
		protected byte[] SessionId;
		// The port
		protected int Port;
		// The connection params in private form
		protected SshAuthConfig Config;
        internal Compression.ICompressor Tunnel;
        internal BlockCiphers.BlockTransformBase BlockTransform;
		// List of Channel objects 
        protected System.Collections.ArrayList Channels;
		// number of the channels made in this connection. this value is only for assigning the Channel objects their identifier
		protected int NextChannelId;
        // The data receiver instance
        internal Sessions.ISessionHandler EventSink;
		
		internal abstract ServerHostKeyInfo ConnectionInfo
		{
			get;
			
		}
		internal abstract StreamTransforms.StreamContext PacketBuilder
		{
			get;
			
		}

        // *******************************************************************
        /// <param name="p0">The transport</param>
        internal abstract EnterpriseDT.Net.Ssh.Tallelio.SSHC.AuthenticationResult Connect(SshChannelStreams.StreamBase p0);
        internal abstract void Disconnect(string p0);
        internal abstract SshOperationResult OpenChannel(Streams.IStreamWriter p0);
        internal abstract SftpClient.SftpChannel OpenSession(Streams.IStreamWriter p0);
        internal abstract SshOperationResult OpenPortForward(Streams.IStreamWriter p0, string p1, int p2, string p3, int p4);
        internal abstract void RequestPortForward(string p0, int p1);
        internal abstract void RemovePortForward(string p0, int p1);

        // *******************************************************************
        /// <summary> close the connection down</summary>
        internal abstract void Close();
        internal abstract void SendMessage(string p0);
		protected System.Object SyncRoot = new System.Object();

		// Constructs a connection to an SSH server
		protected SshSession(SshAuthConfig param, Sessions.ISessionHandler receiver)
		{
			// The parameters are cloned so that later changes the caller makes to param do not
			// affect this session.
			Config = (SshAuthConfig) param.Clone();
			EventSink = receiver;
			Channels = new System.Collections.ArrayList(16);
			// With this default, removing the last channel disconnects the session (see
			// RemoveChannel).
			AutoDisconnect = true;
		}
		
		internal bool IsDataAvailable()
		{
			// Once closed, this reports no data without touching Stream.
			if (Closed)
				return false;
			return Stream.DataAvailable;
		}
		// Return the server version string.
		[System.Runtime.CompilerServices.SpecialName]
		internal string GetServerVersion()
		{
			return ServerVersion;
		}
		[System.Runtime.CompilerServices.SpecialName]
		internal void SetServerVersion(string value)
		{
			ServerVersion = value;
		}
		// get the port
		[System.Runtime.CompilerServices.SpecialName]
		internal int GetPort()
		{
			return Port;
		}
		[System.Runtime.CompilerServices.SpecialName]
		internal void SetPort(int value)
		{
			Port = value;
		}
		
		// *******************************************************************
		/// <summary> Get the connection parameters
		/// 
		/// </summary>
		/// <returns> SSHConnectionParams
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		internal SshAuthConfig GetConfig()
		{
			return Config;
		}
		
		// *******************************************************************
		/// <summary> Get the authentication result
		/// 
		/// </summary>
		/// <returns> AuthenticationResult
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		internal EnterpriseDT.Net.Ssh.Tallelio.SSHC.AuthenticationResult GetAuthenticationResult()
		{
			return AuthenticationResult;
		}
		// receiver of receiving commands from the server
		[System.Runtime.CompilerServices.SpecialName]
		internal Sessions.ISessionHandler GetEventSink()
		{
			return EventSink;
		}
		
		// *******************************************************************
		/// <summary> Is the session closed?
		/// 
		/// </summary>
		/// <returns> true if it is
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		internal bool IsClosed()
		{
			return Closed;
		}
		
		// *******************************************************************
		/// <summary> Get the disconnect on all channels closed flag 
		/// 
		/// </summary>
		/// <returns> boolean
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		internal bool GetAutoDisconnect()
		{
			return AutoDisconnect;
		}
		
		// *******************************************************************
		/// <summary> Set the disconnect on all channels closed flag</summary>
		/// <param name="value">boolean
		/// </param>
		[System.Runtime.CompilerServices.SpecialName]
		internal void SetAutoDisconnect(bool value)
		{
			AutoDisconnect = value;
		}
		// easy-to-use function for forwarding simgle port
		internal SshSession ForwardPort(SshAuthConfig param, Sessions.ISessionHandler receiver, string remoteHost, int remotePort)
		{
			SshAuthContext context = new SshAuthContext(param);
			SshAuthWrapper wrapper = new SshAuthWrapper(context);
            // Opens a forward to remoteHost:remotePort with origin localhost, port 0, then builds
            // a second session over that forwarded stream. The new session's traffic therefore
            // runs inside this one.
            SshOperationResult result = OpenPortForward(wrapper, remoteHost, remotePort, "localhost", 0);
            wrapper.LnrnKfTW9(result);
			return CreateSessionFromStream(param, receiver, context, wrapper);
		}
		
		// *******************************************************************
		/// <summary> Find a channel object using it's local id</summary>
		/// <param name="id">The local id
		/// </param>
		/// <returns> The channel, or null
		/// </returns>
		protected SshSession.ChannelEntry FindChannel(int id)
		{
			for (int i = 0; i < Channels.Count; i++)
			{
				SshSession.ChannelEntry entry = (SshSession.ChannelEntry) Channels[i];
				if (entry.ChannelId == id)
					return entry;
			}
			return null;
		}
		
		// *******************************************************************
		/// <summary> Register channel object with connection</summary>
		/// <param name="handler">Channel handler
		/// </param>
		/// <param name="callback">Channel writer
		/// </param>
		protected SshSession.ChannelEntry AddChannel(LookupRequest handler, Streams.IStreamWriter callback)
		{
			lock (this)
			{
				SshSession.ChannelEntry retVal = new SshSession.ChannelEntry();
				retVal.Handler = handler;
				retVal.Callback = callback;
				// Ids come from a counter that only increases, so an id is never handed out twice
				// even when its slot is reused. The id is not the list index.
				retVal.ChannelId = NextChannelId++;
				// Reuse the first null slot if there is one, otherwise append.
				int i = 0;
				while (true)
				{
					if (i >= Channels.Count)
						break;
					if (Channels[i] == null)
					{
						Channels[i] = retVal;
						return retVal;
					}
					i++;
				}
				Channels.Add(retVal);
				return retVal;
			}
		}
		
		// When a CHANNEL_OPEN_CONFIRM reply is received, we use this function to
		// record the server's id for the channel, so that future correspondence can occur.
		internal void SetChannelHandler(int id, LookupRequest callback)
		{
			// FindChannel returns null for an unknown id, so this throws NullReferenceException
			// when no channel has the id.
			FindChannel(id).Handler = callback;
		}
		
		
		// *******************************************************************
		/// <summary> Deregister channel object by removing it from list.
		/// Connection is closed if no more channels remain and the
		/// disconnect on all channels closed flag is set</summary>
		/// <param name="id">Channel id
		/// </param>
		internal void RemoveChannel(int id)
		{
			lock (this)
			{
				// The break is required as well as convenient. Removing from an ArrayList during
				// foreach makes the next MoveNext throw InvalidOperationException. Only the first
				// matching entry is removed.
				foreach (SshSession.ChannelEntry entry in Channels)
				{
                    if (entry.ChannelId == id)
					{
						Channels.Remove(entry);
						break;
					}
				}
				
				// close connection if no more channels and disconnect on all
				// channels closed flag is true
				if ((ChannelCount == 0) && AutoDisconnect)
					Disconnect("");
			}
		}
		
		// *******************************************************************
		/// <summary> Returns the number of active channels registered with the connection</summary>
		/// <returns> the number
		/// </returns>
        internal virtual int ChannelCount
		{
			get
			{
				// Counts non-null slots rather than Channels.Count, because AddChannel treats null
				// slots as free.
				int count = 0;
				for (int i = 0; i < Channels.Count; i++)
				{
                    if (Channels[i] != null)
						count++;
				}
				return count;
			}
			
		}
		
		// *******************************************************************
		/// <summary> Create a new connection object and authenticate with the server.
		/// 
		/// </summary>
		/// <param name="param">SSHConnectionParams instance containing full details
		/// of connection parameters
		/// </param>
		/// <param name="receiver">Receiver instance. Could be null if the client doesn't
		/// care the additional SSH messages
		/// </param>
		/// <param name="socket">Already opened TCP
		/// </param>
        internal static SshSession CreateSession(SshAuthConfig param, Sessions.ISessionHandler receiver, System.Net.Sockets.Socket socket)
		{
			// Checked before any socket work, so a missing user name fails at once. A password is
			// demanded only for password authentication.
			if (param.UwwCAIlCX() == null)
				throw new System.InvalidOperationException("UserName property is not set");
			if (param.bgv() == null && param.tJplgy0XC() == AuthenticationType.Password)
				throw new System.InvalidOperationException("Password property is not set");
			
			log.Debug("Beginning protocol negotiation");
			
			// do transport layer protocol negotiation
			SshAuthContext pb = new SshAuthContext(param);
			Sockets.PlainSocketStream sockStream = new Sockets.PlainSocketStream(socket, pb);
            // Receiving starts before EstablishSession waits on pb, which was given to this
            // stream.
            sockStream.BeginReceiving();
			return EstablishSession(param, receiver, pb, sockStream);
		}
        internal static SshSession CreateSessionFromStream(SshAuthConfig param, Sessions.ISessionHandler receiver, SshAuthContext context, SshChannelStreams.StreamBase stream)
        {
            if (param.UwwCAIlCX() == null)
                throw new System.InvalidOperationException("UserName property is not set");
            if (param.bgv() == null && param.tJplgy0XC() == AuthenticationType.Password)
                throw new System.InvalidOperationException("Password property is not set");
            return EstablishSession(param, receiver, context, stream);
        }
        private static SshSession EstablishSession(SshAuthConfig param, Sessions.ISessionHandler receiver, SshAuthContext context, SshChannelStreams.StreamBase stream)
        {
            // A false result is treated as a negotiation timeout. It is logged and thrown as a
            // configuration error.
            if (!context.ig0nKu3l9(param.bgy()))
            {
                string message = "Protocol negotiation timeout";
                log.Error(message);
                throw new App.Exceptions.SshConfigException(message);
            }
            // A non-zero status from the context means negotiation failed, and the context's
            // message becomes the exception text.
            if ((int)((SshAuthStatus) context).LAlIRDE9W() != 0)
                throw new App.Exceptions.SshConfigException(context.rtW6vsh6p());
            string sv = context.qC8P13ZIu();
            log.Debug("Server version=" + sv);

            SshSession conn = new Connection(param, receiver, sv, SshAlgorithms.AlgorithmNameBase.Girb4ux0x());
            // The sink switches to the new session's packet builder before the client version goes
            // out, so replies from here on reach the session. Any buffered bytes are fed only when
            // there are some.
            stream.SetDataSink(conn.PacketBuilder);
            if (context.Girb4ux0x().Length > 0)
                conn.PacketBuilder.ProcessBlock(context.Girb4ux0x(), 0, context.Girb4ux0x().Length);

            // send client version, then do user authentication
            SendClientVersion(stream, param);
            // Every result other than Failure returns the session.
            if (conn.Connect(stream) != EnterpriseDT.Net.Ssh.Tallelio.SSHC.AuthenticationResult.Failure)
            {
                conn.SetServerVersion(context.LAlIRDE9W());
                return conn;
            }
            // The stream is closed before throwing so a failed login does not leave the connection
            // open.
            stream.Close();
            throw new SshAuthException("Authentication failure");
        }

        private static void SendClientVersion(SshChannelStreams.StreamBase stream, SshAuthConfig param)
        {
            string clientId = SshAlgorithms.AlgorithmNameBase.Girb4ux0x();
            log.Debug("Sending client version=" + clientId);
            // SSH requires the identification line to end with CR LF. It is sent as ASCII.
            clientId += "\r\n";
            byte[] bytebuf = System.Text.Encoding.ASCII.GetBytes(clientId);
            stream.Write(bytebuf, 0, bytebuf.Length);
        }
        /// <summary>
        /// One registered channel: its local id, the writer for its data, and its handler.
        /// </summary>
        protected class ChannelEntry
		{
		    internal int ChannelId;
			internal Streams.IStreamWriter Callback;
			internal LookupRequest Handler;
			
			public ChannelEntry()
			{
			}
		}
		static SshSession()
		{
			log = EnterpriseDT.Util.Debug.Logger.GetLogger("SSHConnection");
		}
	}
}
