namespace BlockCiphers
{
	/// <summary>
	/// A block cipher in CBC mode as the SSH transport uses it: each call carries on the chain
	/// of the call before. Lengths are whole blocks.
	/// </summary>
	internal interface BlockTransformBase
	{
		void EncryptBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset);
		void DecryptBlock(byte[] input, int inputOffset, int length, byte[] output, int outputOffset);
		int BlockSize { get; }
	}
}
