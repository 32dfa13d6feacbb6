/*
 * Holds state for one directory listing: the directory, its file list set later by SetFiles, and a
 * counter that starts at zero and only goes up through IncrementCount.
 */
using System.Collections.Generic;


namespace DirectoryListings
{
	/// <summary>
	/// Internal directory listing state.
	/// </summary>
	internal class DirectoryListing
	{
		/// <summary>
		/// Null until SetFiles is called; GetFiles returns whatever was set.
		/// </summary>
		List<EnterpriseDT.Net.FtpServer.FileSystem.VirtualFileInfo> files;
		int count;
		readonly VirtualFiles.VirtualFile path;
		internal DirectoryListing(VirtualFiles.VirtualFile a)
			{
			path = a;
			}
		internal List<EnterpriseDT.Net.FtpServer.FileSystem.VirtualFileInfo> GetFiles ()
			{
			return files;
			}

		internal void SetFiles (List<EnterpriseDT.Net.FtpServer.FileSystem.VirtualFileInfo> a)
			{
			files = a;
			}
		internal int GetCount( )
			{
			return count;
			}

		internal void IncrementCount()
			{
			count ++;
			}
		internal VirtualFiles.VirtualFile Path
			{
			get
				{
				return path;
				}
			}
		}//End of class
 }//End of namespace
