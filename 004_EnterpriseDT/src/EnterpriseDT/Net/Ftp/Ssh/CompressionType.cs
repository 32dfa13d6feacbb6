namespace EnterpriseDT.Net.Ftp.Ssh
{
	/// <summary>
	/// Direction a compressor is set up for: compressing (deflating) or decompressing (inflating).
	/// </summary>
	public enum CompressionType
	{
		DEFLATER,
		INFLATER
	}
}
