using EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO;

namespace ElFinderDto
{
	/// <summary>
	/// Represents directory information.
	/// </summary>
	class ElFinderDirectoryInfo : DTOBase
	{
		
		/// <summary>
		/// Hash of the parent directory, sent to the file manager as "phash".
		/// </summary>
		private string parentHash;
		/// <summary>
		/// parent hash
		/// </summary>
		[JsonField("phash")]
		public string ParentHash
		{
		  get { return parentHash; }
		  set { parentHash = value; }
		}

		private byte directoryCount;
		/// <summary>
		/// True, if directory has more dirs. Used to not recurse in dirs without dirs. 
		/// </summary>
		[JsonField("dirs")]
		public byte DirectoryCount
		{
		  // Although typed as a count, the file manager treats it as a flag: nonzero means
		  // subfolders exist.
		  get { return directoryCount; }
		  set { directoryCount = value; }
		}
	}
}
