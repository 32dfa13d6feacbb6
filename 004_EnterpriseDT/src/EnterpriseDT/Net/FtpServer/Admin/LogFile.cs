/*
 * Wraps one file on disk as a non-directory virtual entry, taking its name from the path. Length
 * and the two times are read from that file each time, with fallbacks when it does not exist.
 */
using System;
using System.IO;

using EnterpriseDT.Net.FtpServer.FileSystem;

namespace EnterpriseDT.Net.FtpServer.Admin
{
	/// <summary>
	/// A log file on disk, presented as a virtual file.
	/// </summary>
	public class LogFile : VirtualFileInfo
	{
		private System.IO.FileInfo m_info;
		public LogFile(string filePath)
		{
			m_info  = new System.IO.FileInfo(filePath);
			this.Name = m_info.Name;
			this.IsDirectory = false;
		}

		public override long Length
		{
			get
			{			
				if (!m_info.Exists)
				{
					// A missing file reports length -1 instead of throwing.
					return -1;
				}
			
				return m_info.Length;
			}
			set
			{
				// Stores into the base field, which the getter above never returns.
				base.Length = value;
			}
		}

		
		public override DateTime CreationTime
		{
			get
			{			
				if (!m_info.Exists)
				{
					// A missing file reports the current time.
					return System.DateTime.Now;
				}

				return m_info.CreationTime;
			}
			set
			{
				base.CreationTime = value;
			}
		}
		public override DateTime LastWriteTime
		{
			get
			{			
				if (!m_info.Exists)
				{
					return System.DateTime.Now;
				}

				return m_info.LastWriteTime;
			}
			set
			{
				base.LastWriteTime = value;
			}
		}

		public System.IO.FileInfo FileInfo
		{
			get
			{
				return m_info;
			}
		}
		
	}
}
