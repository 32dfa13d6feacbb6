namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// A Passive Data Socket used in FTP data transfer.
	/// </summary>
	public class FTPPassiveDataSocket : FTPDataSocket
	{
		/// <summary>
		/// socket passed as a parameter must be a passive mode socket.
		/// </summary>
		/// <param name="sock">passive socket</param>
		internal FTPPassiveDataSocket(BaseSocket sock) 
		{
			sock = sock;
		}

		#region BaseSocket delegates

		internal override int Timeout
		{
			set{ sock.Timeout = value; }
		}

		internal override System.IO.Stream DataStream
		{
			// Each read calls GetStream on the wrapped socket, because no stream is cached in this
			// class.
			get{ return sock.GetStream(); }
		}

		internal override void Close()
		{
			// Closing goes straight to the wrapped socket.
			sock.Close();
		}

		#endregion BaseSocket delegates
	}
}
