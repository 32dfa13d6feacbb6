using App.Ftp.Events;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.Ftp.Ssl;

namespace EventAggregation
{
	/// <summary>
	/// Passes the events of a pooled copy of a SecureFTPConnection on to the main connection,
	/// the security events (securing, secured, validating the server) as well as the others.
	/// </summary>
	internal class EventAggregatorSecurity : EventAggregator
	{
		private SecureFTPConnection owner;

		internal EventAggregatorSecurity(SecureFTPConnection masterConnection) : base(masterConnection)
		{
			owner = masterConnection;
		}

		internal override void Subscribe(ExFTPConnection FTPConn)
		{
			base.Subscribe(FTPConn);
			SecureFTPConnection conn = FTPConn as SecureFTPConnection;
			if (conn != null)
			{
				conn.SecuringConnection += new SSLFTPSecureEventHandler(OnSecuringConnection);
				conn.SecuredConnection += new SSLFTPSecureEventHandler(OnSecuredConnection);
				conn.ValidatingServer += new ServerValidationHandler(OnValidatingServer);
			}
		}

		internal override void Unsubscribe(ExFTPConnection FTPConn)
		{
			base.Unsubscribe(FTPConn);
			SecureFTPConnection conn = FTPConn as SecureFTPConnection;
			if (conn != null)
			{
				conn.SecuringConnection -= new SSLFTPSecureEventHandler(OnSecuringConnection);
				conn.SecuredConnection -= new SSLFTPSecureEventHandler(OnSecuredConnection);
				conn.ValidatingServer -= new ServerValidationHandler(OnValidatingServer);
			}
		}

		private void OnSecuringConnection(object sender, SSLFTPSecureEventArgs e)
		{
			SetConnectionNumber(sender, e);
			owner.RaiseSecuringConnection(e);
		}

		private void OnSecuredConnection(object sender, SSLFTPSecureEventArgs e)
		{
			SetConnectionNumber(sender, e);
			owner.RaiseSecuredConnection(e);
		}

		private void OnValidatingServer(object sender, ServerValidationEventArgs e)
		{
			SetConnectionNumber(sender, e);
			owner.RaiseValidatingServer(e);
		}
	}
}
