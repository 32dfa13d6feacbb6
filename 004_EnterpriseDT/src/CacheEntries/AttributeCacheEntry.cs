/*
 * Holds one path's attributes with the local time it was created, so the cache can judge its age.
 */
using System;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.FileSystem;


namespace CacheEntries
	{
	/// <summary>
	/// Cached file attributes for a single path.
	/// </summary>
	internal class AttributeCacheEntry
		{
		readonly string path;
		readonly Sftp.Attributes.SftpFileAttributes attributes;
		readonly DateTime timestamp;
		internal AttributeCacheEntry(string a, Sftp.Attributes.SftpFileAttributes b)
			{
			path = a;
			attributes = b;
			timestamp = DateTime.Now;
			}
		internal DateTime GetTimestamp()
			{
			return timestamp;
			}
		internal Sftp.Attributes.SftpFileAttributes GetAttributes()
			{
			return attributes;
			}
		internal string Path
			{
			get
				{
				return path;
				}
			}
		internal bool IsExpired()
			{
			TimeSpan secondsOld = DateTime.Now.Subtract (GetTimestamp());
			// An entry counts as expired once 30 seconds have passed since construction: one
			// created at t is expired at exactly t+30s.
			if (secondsOld.TotalSeconds >= 30)
				{
				return true;
				}
			return false;
			}
		}//End of class
	}//End of namespace
