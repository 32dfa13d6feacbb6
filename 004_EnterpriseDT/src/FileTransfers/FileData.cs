namespace FileTransfers
	{
	/// <summary>
	/// Represents the data exchange for retrieving a file.
	/// </summary>
	internal class FileData
		{
		readonly SftpFileHandles.OpenFileHandle handle;
		readonly int length;
		readonly byte[] data;
		internal FileData( SftpFileHandles.OpenFileHandle a, int b, byte[] c)
			{
			handle = a;
			// Kept apart from data, so it need not equal data.Length.
			length = b;
			data = c;
			}
		internal SftpFileHandles.OpenFileHandle FileDetails
			{
			get
				{
				return handle;
				}
			}
		internal int GetLength()
			{
			return length;
			}
		/// <summary>
		/// Returns the array passed in, not a copy.
		/// </summary>
		internal byte[] GetData()
			{
			return data;
			}
		}//End of class
	}//End of namespace
