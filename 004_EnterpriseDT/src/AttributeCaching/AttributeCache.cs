/*
 * Keeps recent file attributes per path, so repeated lookups within 30 seconds skip fetching them
 * again. Store, Lookup and Invalidate all lock on the instance, so they run one at a time. Expired
 * entries are dropped lazily: when they are looked up, or when a store finds one first in
 * enumeration.
 */
using System.Collections.Generic;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Util.Debug;


namespace AttributeCaching
	{
	/// <summary>
	/// Cache to store recently accessed file attributes.
	/// </summary>
	internal class AttributeCache
		{
		static readonly Logger log = Logger.GetLogger("AttributesCache");
		readonly Dictionary <string,CacheEntries.AttributeCacheEntry> entries;
		public AttributeCache()
			{
			entries = new Dictionary<string,CacheEntries.AttributeCacheEntry>();
			}
		internal void Store (string a, Sftp.Attributes.SftpFileAttributes b)
			{
			lock (this)
				{
				// Prunes at most one entry per store. Only the first enumerated entry is checked,
				// so other expired entries stay until they are looked up or invalidated.
				if (entries.Count > 0)
					{
					Dictionary<string,CacheEntries.AttributeCacheEntry>.Enumerator keys = entries.GetEnumerator();
					if (keys.MoveNext())
						{
						CacheEntries.AttributeCacheEntry first = keys.Current.Value;
						if (first.IsExpired())
							{
							entries.Remove(first.Path);
							}
						}
					}
				CacheEntries.AttributeCacheEntry entry = new CacheEntries.AttributeCacheEntry(a, b);
				entries[a] = entry;
				}
			}
		internal Sftp.Attributes.SftpFileAttributes Lookup (string a)
			{
			lock (this)
				{
				if (entries.ContainsKey(a))
					{
					CacheEntries.AttributeCacheEntry entry = entries[a];
					// An expired hit is removed and falls through to return null, the same result
					// as a miss.
					if (entry.IsExpired())
						{
						entries.Remove(a);
						}
					else
						{
						log.Log (Level.ALL, "Using cached attributes for '" + a + "'");
						return entry.GetAttributes();
						}
					}

				return null;
				}
			}
		internal void Invalidate (string a)
			{
			lock (this)
				{
				if (entries.ContainsKey (a))
					{
					entries.Remove(a);
					log.Log (Level.ALL, "Removed cached attributes for '" + a + "'");
					}
				}
			}
		}//End of class
	}//End of namespace
