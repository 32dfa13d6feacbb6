namespace EnterpriseDT.Net.FtpServer.Core
{
	/// <summary>
	/// RPC protocols.
	/// </summary>
	internal enum RPCProtocol
	{
		/// <summary>
		/// Implicit values run from 0 to 3 in declaration order.
		/// </summary>
		SOAP64,
		XML64,
		PlainText,
		JsonRpc
	}
}
