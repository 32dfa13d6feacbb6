/*
 * Carries the FTPFile that a watcher's Created, Changed or Deleted event reports.
 */
using System;

namespace EnterpriseDT.Net.Ftp
{
	public class FTPFileChangeEventArgs : EventArgs
	{
		private FTPFile file;

		internal FTPFileChangeEventArgs(FTPFile file)
		{
			this.file = file;
		}

		public FTPFile File
		{
			get	 
			{
				return file;
			}
		}
	}
}
