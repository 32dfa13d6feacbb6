namespace EnterpriseDT.Net.Ftp.Forms
{
	public partial class FTPStatusBar
	{
		/// <summary>
		/// Runs SetupStatusBar on the GUI thread for a transfer message from another thread.
		/// </summary>
		private delegate void TransferUpdateDelegate(TransferStage state, string remotePath, long numBytes);
	}
}
