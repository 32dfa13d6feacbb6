/*
 * Opens, tracks and saves plug-in source files kept under /Admin/extensions on the server reached
 * through the admin proxy's connection. Each open file is keyed by its remote path in openFiles,
 * and every access to openFiles is locked. Files are created through AddFile, which also attaches
 * the caller's handler and the proxy's config-updated handler. Downloads are converted to CRLF
 * with tabs expanded to spaces, while uploads send the current text as UTF-8 unchanged and then
 * mark it saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Config;
namespace RemoteFiles
{
	/// <summary>
	/// Used to open, edit and save source code files.
	/// </summary>
	class SourceCodeManager
	{
		Logger log;
		RemoteAdmin.RemoteAdminProxy adminProxy;
		Dictionary<string, ManagedFiles.ManagedFile> openFiles;

		public SourceCodeManager(RemoteAdmin.RemoteAdminProxy proxy)
		{
			log = Logger.GetLogger("SourceCodeManager");
			openFiles = new Dictionary<string, ManagedFiles.ManagedFile>();
			adminProxy = proxy;
		}

		public ManagedFiles.ManagedFile OpenPlugIn(ConfigDataSet.PlugInRow plugIn, int tabWidth, EventHandler changedHandler)
		{
			string path =  "/Admin/extensions/" + plugIn.PlugInID;
			string content = DownloadFile(path, tabWidth);
			ManagedFiles.ManagedFile file = AddFile(plugIn, tabWidth, changedHandler, content);
			// A downloaded plug-in starts disabled, while the empty file from CreateNewPlugIn
			// starts enabled.
			file.SetEnabled(false);
			return file;
		}			

		public ManagedFiles.ManagedFile CreateNewPlugIn(ConfigDataSet.PlugInRow plugIn, int tabWidth, EventHandler changedHandler)
		{
			ManagedFiles.ManagedFile file = AddFile(plugIn, tabWidth, changedHandler, "");
			file.SetEnabled(true);
			return file;
		}

		ManagedFiles.ManagedFile AddFile(ConfigDataSet.PlugInRow plugIn, int tabWidth, EventHandler changedHandler, string content)
		{
			lock(openFiles)
			{
				string path =  "/Admin/extensions/" + plugIn.PlugInID;
				// Opening the same plug-in twice throws instead of sharing one ManagedFile.
				if (openFiles.ContainsKey(path))
					throw new ApplicationException("File already open");
				ManagedFiles.ManagedFile file = new ManagedFiles.ManagedFile(path, this);
				file.SetTabWidth(tabWidth);
				file.SetContent(content);
				file.AddChangedHandler(changedHandler);
				// Two handlers are added here, so CloseFile must remove both before HasListeners
				// lets the file be dropped.
				file.AddChangedHandler(new System.EventHandler(adminProxy.RaiseConfigUpdated));
				openFiles[path] = file;
				return file;
			}
		}

		internal bool FileExists(string path)
		{
			return adminProxy.Connection.Exists(path);
		}

		internal string DownloadFile(string path, int tabWidth)
		{
			string content;
			try
			{
				byte[] data = adminProxy.Connection.DownloadByteArray(path);
				content = Encoding.UTF8.GetString(data);
			}
			catch (SFTPException ex)
			{
				// Reply code 2 is turned into FileNotFoundException without logging; other SFTP
				// failures are logged and rethrown.
				if (ex.ReplyCode == 2)
				{
					throw new FileNotFoundException();
				}
				log.Error("Could not load file {0}", ex, path);
				throw;
			}
			catch (Exception ex)
			{
				log.Error("Could not load file {0}", ex, path);
				throw;
			}
			// Stripping every CR first and then turning each LF into CRLF gives uniform CRLF
			// endings whether the file used LF or CRLF.
			content = content.Replace("\r", "");
			content = content.Replace("\n", "\r\n");
			content = ExpandTabs(content, tabWidth);
			return content;
		}

		string ExpandTabs(string text, int tabWidth)
		{
			// Splitting on LF leaves each CR at the end of its line, which does not affect tab
			// columns because it comes after any tab.
			string[] lines = text.Split('\n');

			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i];
				if (line.Contains("\t") == true)
				{
					StringBuilder builder = new StringBuilder();
					foreach (char ch in line)
					{
						if (ch != '\t')
						{
							builder.Append(ch);
							continue;
						}
						// Pads to the next multiple of tabWidth, measured from the start of the
						// line. With width 4 and "ab" before a tab, the builder length is 2, so
						// two spaces are added and the next character lands in column 4. A
						// tabWidth of zero throws DivideByZeroException.
						builder.Append(new string(' ', tabWidth - builder.Length % tabWidth));
					}
					lines[i] = builder.ToString();
				}
			}
			text = string.Join("\n", lines);
			return text;
		}

		public void UploadFile(ManagedFiles.ManagedFile file)
		{
			adminProxy.Connection.UploadByteArray(Encoding.UTF8.GetBytes(file.GetContent()), file.Path);
			// Runs only after the upload succeeds; if the upload throws, the file stays modified.
			file.MarkSaved();
		}

		public void UploadAllFiles()
		{
			lock (openFiles)
			{
				foreach (ManagedFiles.ManagedFile file in openFiles.Values)
				{
					UploadFile(file);
				}
			}
		}

		public bool HasUnsavedChanges()
		{
			lock (openFiles)
			{
				foreach (ManagedFiles.ManagedFile file in openFiles.Values)
				{
					if (file.IsModified() == true)
						return true;
				}
			}
			return false;
		}

		public ManagedFiles.ManagedFile[] GetModifiedFiles()
		{
			lock (openFiles)
			{
				List<ManagedFiles.ManagedFile> modified = new List<ManagedFiles.ManagedFile>();
				foreach (ManagedFiles.ManagedFile file in openFiles.Values)
				{
					if (file.IsModified() == true)
						modified.Add(file);
				}
				return modified.ToArray();
			}
		}

		public void RevertAll()
		{
			lock (openFiles)
			{
				foreach (ManagedFiles.ManagedFile file in openFiles.Values)
				{
					file.Revert();
				}
			}
		}

		public void CloseFile(ManagedFiles.ManagedFile file, EventHandler changedHandler)
		{
			lock (openFiles)
			{
				file.RemoveChangedHandler(changedHandler);
				file.RemoveChangedHandler(new System.EventHandler(adminProxy.RaiseConfigUpdated));
				// The file leaves openFiles only when no handler added through AddChangedHandler
				// remains.
				if (file.HasListeners() == false)
				{
					openFiles.Remove(file.Path);
				}
			}
		}
	}
}
