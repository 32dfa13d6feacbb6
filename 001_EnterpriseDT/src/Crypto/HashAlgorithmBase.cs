namespace Crypto
{
	/// <summary>
	/// A keyed message authentication code of the SSH transport.
	/// </summary>
	internal interface HashAlgorithmBase
	{
		byte[] ComputeHash(byte[] data);

		/// <summary>
		/// Length of the code in bytes.
		/// </summary>
		int Size { get; }
	}
}
