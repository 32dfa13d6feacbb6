using System;
using System.Net;
using System.Text;
using EnterpriseDT.Net;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Util.Socks
{
	/// <summary>
	/// Speaks a SOCKS protocol version on a socket connected to the proxy: sends a request and
	/// reads the reply, which gives the address and port the proxy uses.
	/// </summary>
	internal abstract class ProxyHelperBase
	{
		/// <summary>Host named by the last reply (null if the proxy's own).</summary>
		protected string host;
		/// <summary>Port named by the last reply.</summary>
		protected int proxyPort;

		/// <summary>Sends a request for an address.</summary>
		internal abstract void SendRequest(SocksCommand cmd, BaseSocket socket, IPAddress ip, int port);

		/// <summary>Sends a request for a host name.</summary>
		internal abstract void SendRequest(SocksCommand cmd, BaseSocket socket, string hostname, int port);

		/// <summary>Reads the reply to a request.</summary>
		internal abstract void ReadReply(BaseSocket socket);

		/// <summary>Host named by the last reply.</summary>
		internal string GetProxyHost()
		{
			return host;
		}

		/// <summary>Port named by the last reply.</summary>
		internal int GetProxyPort()
		{
			return proxyPort;
		}

		/// <summary>High byte of a port.</summary>
		internal static byte HI_PORT(int port)
		{
			return (byte)((port >> 8) & 0xFF);
		}

		/// <summary>Low byte of a port.</summary>
		internal static byte LO_PORT(int port)
		{
			return (byte)(port & 0xFF);
		}

		/// <summary>A 16-bit value from its high and low bytes.</summary>
		internal static int WORD(byte hi, byte lo)
		{
			return (hi << 8) | lo;
		}

		/// <summary>Address bytes as text ("a.b.c.d" for IPv4).</summary>
		internal static string FormatAddress(byte[] address)
		{
			return new IPAddress(address).ToString();
		}

		/// <summary>One byte per character.</summary>
		internal static byte[] GetBytes(string text)
		{
			return Encoding.ASCII.GetBytes(text);
		}

		/// <summary>One byte per character.</summary>
		internal static byte[] GetAsciiBytes(string text)
		{
			return Encoding.ASCII.GetBytes(text);
		}

		/// <summary>True if the text is an address literal.</summary>
		internal static bool IsIpAddress(string address)
		{
			IPAddress ip;
			return address != null && IPAddress.TryParse(address, out ip);
		}

		/// <summary>Logs bytes in hexadecimal (at debug level).</summary>
		internal static void HexDump(Logger log, string indent, byte[] bytes)
		{
			if (log.DebugEnabled)
				log.Debug(indent + BitConverter.ToString(bytes));
		}

		/// <summary>Logs bytes in hexadecimal (at debug level).</summary>
		internal static void DumpBytes(Logger log, string indent, byte[] bytes)
		{
			HexDump(log, indent, bytes);
		}
	}

	/// <summary>SOCKS request commands.</summary>
	internal enum SocksCommand
	{
		/// <summary>Connect to the destination.</summary>
		CONNECT = 1,
		/// <summary>Listen for a connection from the destination.</summary>
		BIND = 2
	}

	/// <summary>A SOCKS negotiation failed.</summary>
	[Serializable]
	public class SocksException : Exception
	{
		/// <summary>An error with a message made from a format and arguments.</summary>
		public SocksException(string message, params object[] arguments)
			: base(arguments == null || arguments.Length == 0 ? message : string.Format(message, arguments))
		{
		}
	}

	/// <summary>A SOCKS5 authentication method.</summary>
	public abstract class Socks5AuthMethod
	{
		/// <summary>The method's code in the SOCKS5 handshake.</summary>
		internal abstract byte Code { get; }

		/// <summary>Authenticates on a socket whose proxy chose this method.</summary>
		internal abstract void Authenticate(BaseSocket socket);

		/// <summary>Name and code.</summary>
		public override string ToString()
		{
			return GetType().Name + " (" + Code + ")";
		}
	}

	/// <summary>SOCKS5 without authentication.</summary>
	public class Socks5NoAuthMethod : Socks5AuthMethod
	{
		/// <summary>The method's code.</summary>
		public const byte CODE = 0;

		internal override byte Code
		{
			get { return CODE; }
		}

		internal override void Authenticate(BaseSocket socket)
		{
		}
	}

	/// <summary>
	/// SOCKS4 and SOCKS4A (RFC-less de-facto protocol): a single request with the destination and
	/// the user id, answered by eight bytes.
	/// </summary>
	internal class Socks4Negotiator : ProxyHelperBase
	{
		private static readonly Logger log = Logger.GetLogger("Socks4Helper");
		private Socks4Context ctx;

		internal Socks4Negotiator(Socks4Context ctx)
		{
			this.ctx = ctx;
		}

		internal override void SendRequest(SocksCommand cmd, BaseSocket socket, IPAddress ip, int port)
		{
			if (ip.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
				throw new SocksException("SOCKS4 supports IPv4 addresses only ({0}).", ip);
			Send(cmd, socket, ip.GetAddressBytes(), null, port);
		}

		internal override void SendRequest(SocksCommand cmd, BaseSocket socket, string hostname, int port)
		{
			if (ctx.UseClientNameResolution || IsIpAddress(hostname))
			{
				SendRequest(cmd, socket, AddressResolver.Resolve(hostname), port);
				return;
			}
			// SOCKS4A: the address 0.0.0.1 tells the proxy that the name follows the user id.
			Send(cmd, socket, new byte[] { 0, 0, 0, 1 }, hostname, port);
		}

		private void Send(SocksCommand cmd, BaseSocket socket, byte[] address, string hostname, int port)
		{
			byte[] user = GetAsciiBytes(ctx.UserName == null ? "" : ctx.UserName);
			byte[] name = hostname == null ? new byte[0] : GetAsciiBytes(hostname);
			byte[] buf = new byte[8 + user.Length + 1 + (hostname == null ? 0 : name.Length + 1)];
			buf[0] = 4;
			buf[1] = (byte)cmd;
			buf[2] = HI_PORT(port);
			buf[3] = LO_PORT(port);
			Array.Copy(address, 0, buf, 4, 4);
			Array.Copy(user, 0, buf, 8, user.Length);
			if (hostname != null)
				Array.Copy(name, 0, buf, 8 + user.Length + 1, name.Length);
			log.Debug("Sending SOCKS4 request:");
			HexDump(log, "  ", buf);
			socket.Send(buf);
		}

		internal override void ReadReply(BaseSocket socket)
		{
			byte[] reply = new byte[8];
			socket.Receive(reply);
			log.Debug("SOCKS4 response received:");
			HexDump(log, "  ", reply);
			if (reply[1] != 90)
			{
				socket.Close();
				throw new SocksException("SOCKS4 request rejected (code {0}).", reply[1]);
			}
			proxyPort = WORD(reply[2], reply[3]);
			host = reply[4] == 0 && reply[5] == 0 && reply[6] == 0 && reply[7] == 0
				? null : reply[4] + "." + reply[5] + "." + reply[6] + "." + reply[7];
		}
	}
}
