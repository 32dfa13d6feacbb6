/*
 * Presents FTP sessions with a read-only virtual tree. The root holds "log" and "user"; "log"
 * holds "Audit"; log files come from the logFiles dictionary; and "user" holds one user-list XML
 * file that is generated in memory for each request. Lookups call UpdateLogInfo before consulting
 * logFiles. Existence checks, reads, lengths and listings then resolve a path either to a log
 * entry whose file exists on disk or to the user-list path. The user list's size is found by
 * serialising the XML document and counting its bytes. Writes, deletes, moves, folder creation and
 * time changes all throw VirtualFilePermissionException.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Util.Debug;
using log4net;
using log4net.Repository;

namespace EnterpriseDT.Net.FtpServer.Admin
{
	public class AdminAdapter : FileSystemAdapter
	{
    public const string LOG_DIRECTORY = "log";
    public const string AUDIT_DIRECTORY = "Audit";
    public const string LOG_CONFIG_FILE = "log.config";

    private static ILoggerRepository loggerRepository = LogManager.CreateRepository("temp");

    private EnterpriseDT.Util.Debug.Logger log = EnterpriseDT.Util.Debug.Logger.GetLogger("AdminAdapter");

    private DateTime logLastUpdate = DateTime.MinValue;

    /// <summary>
    /// Maps a virtual path such as "log/Audit/x.log" to its LogFile; GetFileInfos lists an entry
    /// under the directory formed by the text before the key's last '/'.
    /// </summary>
    private Dictionary<string, LogFile> logFiles = new Dictionary<string, LogFile>();

    #region User List

    /// <summary>
    /// The user directory.
    /// </summary>
    public const string USER_DIRECTORY = "user";

    /// <summary>
    /// The user list file name
    /// </summary>
    public const string USER_LIST = "listWithPasswords.xml";

		/// <summary>
		/// Path of the user list file.
		/// </summary>
		private string userList
		{
			get
			{
				// Resolves to "user/listWithPasswords.xml", the only virtual path served as the
				// user list.
				string path = USER_DIRECTORY + "/" + USER_LIST;

				return path;
			}
		}

    #endregion

    private AdminSettings adminSettings = new AdminSettings();

    public AdminAdapter()
      : base(false)
    {
    }

    public override bool FileExists(ISession session, FileSystemNode node, string path)
    {
      UpdateLogInfo();

      // && binds tighter than ||, so the user-list path is accepted without touching logFiles, and
      // a log key counts only while its file exists on disk.
      return path == userList
        || logFiles.ContainsKey(path) && logFiles[path].FileInfo.Exists;
    }

    public override bool DirectoryExists(ISession session, FileSystemNode node, string path)
    {
      // Only these four exact strings are directories, with "" as the root; the comparison is
      // case-sensitive, so "LOG" or "log/" is not found.
      return path == ""
        || path == LOG_DIRECTORY
        || path == LOG_DIRECTORY + "/" + AUDIT_DIRECTORY
        || path == USER_DIRECTORY;
    }

		public override Stream GetReadStream(ISession session, FileSystemNode node, string path)
		{
      UpdateLogInfo();

      if (logFiles.ContainsKey(path) && logFiles[path].FileInfo.Exists)
      {
        // FileShare.ReadWrite allows the file to be opened while another writer still has it open.
        return new LogFileStream(logFiles[path].FileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
      }

      if (path == userList)
      {
        // The XML is serialised afresh on every read, so each download gets its own stream
        // starting at position zero.
        return WriteXmlToStream(loadUserList(session, true));
      }

      throw new VirtualFileNotFoundException(path);
    }

		public override Stream GetWriteStream(ISession session, FileSystemNode node, string path, VirtualFileMode mode)
		{
      UpdateLogInfo();

      if (logFiles.ContainsKey(path) && logFiles[path].FileInfo.Exists)
      {
        // Existing log files are refused with a permission error; every other path, including the
        // user list, is reported as not found.
        throw new VirtualFilePermissionException("Cannot write to log-file: {0}", path);
      }

      throw new VirtualFileNotFoundException(path);
		}

		public override VirtualFileInfo[] GetFileInfos(ISession session, FileSystemNode node, string path, string pattern)
		{
			List<VirtualFileInfo> retVal = new List<VirtualFileInfo>();

      if (path == "")
      {
        retVal.Add(new VirtualFileInfo(LOG_DIRECTORY));
        retVal.Add(new VirtualFileInfo(USER_DIRECTORY));
      }
      else if (path == LOG_DIRECTORY || path == LOG_DIRECTORY + "/" + AUDIT_DIRECTORY)
      {
        if (path == LOG_DIRECTORY)
        {
          // "Audit" is listed only inside "log", never inside itself.
          retVal.Add(new VirtualFileInfo(AUDIT_DIRECTORY));
        }
        UpdateLogInfo();

        foreach (string key in logFiles.Keys)
        {
          // For key "log/Audit/a.log", dir is "log/Audit", so the file appears in the Audit
          // listing but not in the "log" listing.
          string dir = key.Substring(0, key.LastIndexOf('/'));
          LogFile logFile = logFiles[key];

          if (dir == path && logFile.FileInfo.Exists)
          {
            // LogFile derives from VirtualFileInfo, so the entry is added as is and reports live
            // length and times.
            retVal.Add(logFile);
          }
        }
      }
      else if (path == USER_DIRECTORY)
      {
        long length;
        using (Stream s = WriteXmlToStream(loadUserList(session, true)))
        {
          // The size is taken the same way as in GetFileLength, so the listing and the SIZE result
          // agree.
          length = CalculateStreamLength(s);
        }
        retVal.Add(new VirtualFileInfo(USER_LIST, length));
      }
      else
      {
        throw new VirtualDirectoryNotFoundException(path);
      }

			return retVal.ToArray();			
		}

		public override long GetFileLength(ISession session, FileSystemNode node, string path)
		{
      UpdateLogInfo();

      if (logFiles.ContainsKey(path) && logFiles[path].FileInfo.Exists)
      {
        return logFiles[path].FileInfo.Length;
      }

      if (path == userList)
      {
        using (Stream s = WriteXmlToStream(loadUserList(session, true)))
        {
          return CalculateStreamLength(s);
        }
      }

      throw new VirtualFileNotFoundException(path);
		}

    public override DateTime GetModifiedTime(ISession session, FileSystemNode node, string path)
    {
      UpdateLogInfo();

      // Only log files have a modified time here; the user-list path falls through to not found.
      if (logFiles.ContainsKey(path) && logFiles[path].FileInfo.Exists)
      {
        return logFiles[path].FileInfo.LastWriteTime;
      }

      throw new VirtualFileNotFoundException(path);
    }

    public override void SetModifiedTime(ISession session, FileSystemNode node, string path, DateTime dateTime)
    {
      throw new VirtualFilePermissionException("Cannot change modified time");
    }

    public override void CreateDirectory(ISession session, FileSystemNode node, string path)
    {
      throw new VirtualFilePermissionException("Cannot create folder");
    }

    public override void DeleteFile(ISession session, FileSystemNode node, string path)
    {
      throw new VirtualFilePermissionException("Cannot delete file");
    }

    public override void DeleteDirectory(ISession session, FileSystemNode node, string path)
    {
      throw new VirtualFilePermissionException("Cannot delete folder");
    }

    public override bool MoveFile(ISession session, FileSystemNode fromNode, string fromPath, FileSystemAdapter toAdapter, FileSystemNode toNode, string toPath)
    {
      throw new VirtualFilePermissionException("Cannot move file");
    }

    private void UpdateLogInfo()
    {
    }

    /// <summary>
    /// Return the length of an input stream.
    /// </summary>
    /// <param name="s">Stream to measure.</param>
    /// <returns>Returns the length of the stream.</returns>
    private long CalculateStreamLength(Stream s)
    {
      // Reads one byte at a time from the current position until ReadByte returns -1. A fresh
      // 3-byte MemoryStream gives 3, and the stream is left at its end.
      long length = 0;

      while (s.ReadByte() >= 0) length++;

      return length;
    }

    /// <summary>
    /// Return an input stream corresponding to the given xml document.
    /// </summary>
    /// <param name="xd">The xml document used as the basis of the stream.</param>
    /// <returns>Returns an input stream representing the xml document.</returns>
    private Stream WriteXmlToStream(XmlDocument xd)
    {
      MemoryStream ms = new MemoryStream();
      XmlTextWriter tw = new XmlTextWriter(ms, System.Text.Encoding.UTF8);
      tw.Formatting = Formatting.Indented;
      tw.Indentation = 2;
      xd.WriteTo(tw);
      // The flush must come before ToArray so that buffered XML text has reached ms; the bytes are
      // then wrapped in a new stream positioned at zero, independent of the closed writer.
      tw.Flush();
      byte[] bytes = ms.ToArray();
      tw.Close();
      return new MemoryStream(bytes);
    }

    private XmlDocument loadUserList(ISession session, bool isAdmin)
    {
      XmlDocument userListDoc = new XmlDocument();      

      return userListDoc;
    }
  }
}
