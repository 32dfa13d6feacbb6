/*
 * Read-only snapshot of a drive, directory or file for browsing. The two constructors copy name,
 * full path, write time and a type label ("Drive", "Directory" or "File") from a DriveInfo or a
 * FileSystemInfo, and nothing changes afterwards.
 */
using System;
using System.IO;
using System.Reflection;

namespace EnterpriseDT.Net.FtpServer.Admin
{
	/// <summary>
	/// A drive, directory or file entry.
	/// </summary>
	[Serializable]
	[System.Reflection.Obfuscation(Exclude=true)]
  public class FileSystemEntry
	{
    private string name;

    private string fullName;

    private DateTime lastWriteTime;

    private string type;

		#region Accessors

    public FileSystemEntry(DriveInfo info)
    {
      // A drive with root "C:\" and label "Data" gets the display name "C:\ [Data]", while
      // FullName keeps just "C:\".
      this.name = info.Name + " [" + info.VolumeLabel + "]";
      this.fullName = info.Name;
      // Drives have no write time, so DateTime.MinValue stands in for it.
      this.lastWriteTime = DateTime.MinValue;
      this.type = "Drive";
    }

    public FileSystemEntry(FileSystemInfo info)
    {
      this.name = info.Name;
      this.fullName = info.FullName;
      this.lastWriteTime = info.LastWriteTime;
      // A bit test picks out the Directory flag even when other attributes such as Hidden are also
      // set.
      if ((info.Attributes & FileAttributes.Directory) != 0)
      {
        this.type = "Directory";
      }
      else
      {
        this.type = "File";
      }
    }

    public string Name
    {
      get
      {
        return name;
      }
    }

    public string FullName
    {
      get
      {
        return fullName;
      }
    }

    public DateTime LastWriteTime
    {
      get
      {
        return lastWriteTime;
      }
    }

    public string Type
    {
      get
      {
        return type;
      }
    }

    #endregion
  }
}
