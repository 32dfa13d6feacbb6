/*
 * Presents a log file on disk as a VirtualFileInfo whose length and times are read from the
 * underlying FileInfo each time they are requested. The getters never return the values stored
 * through the setters.
 */
using System;
using System.IO;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.FileSystem;

namespace EnterpriseDT.Net.FtpServer.Admin
{
  public class LogFile : VirtualFileInfo
  {
    public LogFile(string filePath)
    {
      fileInfo = new FileInfo(filePath);
      Name = fileInfo.Name;
      IsDirectory = false;
    }

    public override long Length
    {
      get
      {
        // A missing file reports length -1 rather than throwing.
        if (!fileInfo.Exists)
        {
          return -1;
        }

        return fileInfo.Length;
      }
      set
      {
        base.Length = value;
      }
    }

    public override DateTime CreationTime
    {
      get
      {
        if (!fileInfo.Exists)
        {
          // A missing file reports the current time, so the value differs on each call.
          return DateTime.Now;
        }

        return fileInfo.CreationTime;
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
        if (!fileInfo.Exists)
        {
          return DateTime.Now;
        }

        return fileInfo.LastWriteTime;
      }
      set
      {
        base.LastWriteTime = value;
      }
    }

    public FileInfo FileInfo
    {
      get
      {
        return fileInfo;
      }
    }

    private FileInfo fileInfo;
  }
}
