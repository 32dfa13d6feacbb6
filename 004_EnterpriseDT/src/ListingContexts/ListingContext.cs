using System.Collections;
using EnterpriseDT.Net.Ftp;

namespace ListingContexts
{
	/// <summary>
	/// State kept while a directory listing is built.
	/// </summary>
	internal class ListingContext
	{
		/// <summary>
		/// All fields start null; whoever builds the listing must set them.
		/// </summary>
		public ArrayList Files;
		public FTPFileFactory FileFactory;
		public FTPFileCallback Callback;
		public ArrayList Listeners;
	}
}
