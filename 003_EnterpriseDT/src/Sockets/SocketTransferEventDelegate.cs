namespace Sockets
{
	/// <summary>
	/// Raised by a secure socket after it has sent or received the given number of plain bytes.
	/// </summary>
	public delegate void SocketTransferEventDelegate(object source, int bytes);
}
