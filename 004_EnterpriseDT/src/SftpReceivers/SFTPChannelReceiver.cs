using System;
using System.Security.Cryptography;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Util.Debug;
using SftpClient;
using SshReceivers;
using Transport.Channels;
namespace SftpReceivers
{
	/*==========================================================================*\
	|   Class
	\*==========================================================================*/
	/// <summary>
	/// Receives the data and events of an SFTP channel and passes them on
	/// to the session handler.
	/// </summary>
	internal class SftpChannelReceiver : SshConnectionReceiver, IChannelEventSink, IDataChannel
	{
		/// <summary>
		/// Debug logger
		/// </summary>
		private static Logger log = Logger.GetLogger ("SFTPChannelReceiver");
		
		/// <summary>
		/// Keeps track of whether subsystem currently open. Needed for channels.
		/// We should wait until a subsystem has been opened before trying to
		/// read communication from the remote end.
		/// </summary>
		private bool subsystemOpened;

		/// <summary>
		/// Keeps a reference back to the SFTP session.
		/// </summary>
		private SftpSession sftpSession;

		private ChannelWindow receiver;

		private ISftpSessionHandler sftpEventListener;
		
		/// <summary>
		/// Constructor.
		/// </summary>
		internal SftpChannelReceiver(ISftpSessionHandler loggingSftpEventListener)
		{
			receiver = new ChannelWindow (this);
			sftpEventListener = loggingSftpEventListener;
		}

		/// <summary>
		/// Return a user-friendly name for the type of connection
		/// </summary>
		/// <returns></returns>
		public String Name()
		{
			return "SFTP";
		}

		/// <summary>
		/// Check whether SFTP subsystem opened.
		/// </summary>
		/// <returns></returns>
		internal bool IsEofReceived()
		{
			lock (this) 
			{
				// Checked inside the lock so a closed connection throws instead of reporting the
				// subsystem state.
				if (IsConnectionClosed()) throw new SFTPException ("Channel closed unexpectedly");
     
				// Stays false until Disconnect runs, which is the method that marks the subsystem
				// open.
				return subsystemOpened;
			}
		}

		/// <summary>
		/// Used to link back with the SFTP session class.
		/// </summary>
		internal SftpSession SFTP
		{
			set
			{
				sftpSession = value;
			}
		}

		/// <summary>
		/// Handle incoming messages
		/// </summary>
		public SFTPMessage ParseMessage(byte[] payload)
		{
			// Requires the SFTP property to have been set first; otherwise sftpSession is null and
			// this throws.
			return SftpMessageParser.ParseMessage(payload, sftpSession.FileSystem);
		}

		/// <summary>
		/// Handle incoming messages
		/// </summary>
		public SFTPMessage ParseMessage(byte[] buffer, int start, int len)
		{
			return SftpMessageParser.ParseMessage(buffer, start, len, sftpSession.FileSystem);
		}

		/// <summary>
		/// Signal event to any registered listener
		/// </summary>
		/// <param name="result">SFTPMessage reply to dispatch </param>
		public void DispatchMessage(SFTPMessage result) 
		{
			sftpEventListener.OnPacketReceived(result);
		}
		
		/// <summary>
		/// Channel encountered an error. Inform listener.
		/// </summary>
		/// <param name="iox"> Exception encountered
		/// </param>
		/// <param name="message"> description of error
		/// </param>
		public override void OnError(Exception iox, String message)
		{
			// The base class logs first, then the listener is told, then the waiting thread is
			// interrupted; the session ends only after the listener has seen the error.
			base.OnError(iox, message);

			//fire event to listener
			sftpEventListener.OnError(iox);
			
			// interrupt thread waiting on FTPEventListener notification
			// to signal that the session has ended and no further communication
			// with the client is possible
			sftpSession.Interrupt();
		}
		
		/// <summary>
		/// Called when the channel has closed.
		/// </summary>
		public void Flush()
		{
			// Interrupt comes before OnChannelClose so a thread waiting on the session is released
			// before the close event fires.
			log.Debug("Channel closed");

			// interrupt thread waiting on FTPEventListener notification
			// to signal that the session has ended and no further communication
			// with the client is possible
			sftpSession.Interrupt();
			// fire close event
			sftpSession.Connection.OnChannelClose("");
		}
		
		/// <summary>
		/// Socket has closed. Passes the exit code and action sent from
		/// the remote peer on to the listener.
		/// </summary>
		public override void OnStatus(int exitCode, String exitAction)
		{	
			// The base call marks the connection closed before the listener hears of it, so
			// IsEofReceived already throws by the time OnClosed runs.
			base.OnStatus(exitCode, exitAction);
			
			sftpEventListener.OnClosed(new ConnectionClosedEventArgs(exitCode, exitAction));
		}
		
		/// <summary>
		/// End of data of a session
		/// </summary>
		public void Connect() 
		{
			// no more data from remote peer for this channel
            sftpSession.Close();
			log.Debug("Channel EOF");

		}
		
		/// <summary>
		/// Channel data handler
		/// </summary>
		public void Write(byte[] aData, int aOffset, int aLength)
		{
			// All channel data goes through the window created in the constructor, which holds
			// this receiver.
			receiver.OnData (aData, aOffset, aLength);
		}
		
		/// <summary>
		/// Extended channel data handler
		///  
		/// Unlikely we have much data but we log about it
		/// </summary>
		public void OnExtendedData(int dataTypeCode, byte[] data)
		{
			log.Debug("Extended data received");
		}
		
		/// <summary>
		/// Invoked to signal that a subsystem has been opened.
		/// </summary>
		public void Disconnect()
		{
			lock (this)
			{
				// Set under the same lock that IsEofReceived reads under, so a reader sees the
				// change once the lock is released.
				subsystemOpened = true;
			}
		}

		/// <summary>
		/// Notification sent when an error occurs on the channel. 
		/// </summary>
		public void RaiseFailure(Exception error, String message)
		{
			// Only the message is logged here and the exception is dropped, unlike OnError, which
			// logs it and also tells the listener and the session.
			log.Error("Received channel error: " + message);
		}

		public void WriteEncoded(Byte arg0, byte[] arg1, int arg2, int arg3)
		{
		}
	}
}
