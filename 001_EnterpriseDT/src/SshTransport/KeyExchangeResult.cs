/// <summary>
/// Progress of a key exchange.
/// </summary>
internal class KeyExchangeResult
{
	internal enum Status
	{
		RUNNING,
		FINISHED
	}
}
