/*
 * Holds one remote file's text in memory and tracks whether it differs from the last saved copy.
 * Changes to the content and saves both raise the changed event. The manager does the downloads,
 * uploads and existence checks. The listener count decides when the manager may drop the file.
 */
using System;
using RemoteFiles;
using System.Runtime.CompilerServices;

namespace ManagedFiles
{
	class ManagedFile
	{
		string path;
		SourceCodeManager manager;
		string savedContent;
		string content;
		int tabWidth;
		bool enabled;
		/// <summary>
		/// Counts only handlers added through AddChangedHandler and removed through
		/// RemoveChangedHandler. SubscribeChanged and UnsubscribeChanged leave it unchanged, so
		/// HasListeners does not see their handlers.
		/// </summary>
		int listenerCount;
		EventHandler changed;

		public ManagedFile(string path, SourceCodeManager manager)
		{
			this.path = path;
			this.manager = manager;
			listenerCount = 0;
		}

		public void AddChangedHandler(EventHandler handler)
		{
			listenerCount++;
			changed += handler;
		}

		public void RemoveChangedHandler(EventHandler handler)
		{
			listenerCount--;
			changed -= handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void SubscribeChanged(EventHandler handler)
		{
			changed += handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void UnsubscribeChanged(EventHandler handler)
		{
			changed -= handler;
		}

		public bool IsEnabled()
		{
			return enabled;
		}

		public void SetEnabled(bool value)
		{
			enabled = value;
		}

		public bool HasListeners()
		{
			return listenerCount > 0;
		}

		public string GetContent()
		{
			return content;
		}

		public void SetContent(string value)
		{
			if (content != value)
			{
				// The first content ever set becomes the saved baseline, so a file given its
				// initial text starts unmodified. For example, AddFile passing "" leaves
				// IsModified false.
				if (savedContent == null)
				{
					savedContent = value;
				}
				content = value;
				if (changed != null)
				{
					changed(this, new EventArgs());
				}
			}
		}

		public bool IsModified()
		{
			return savedContent != content;
		}

		public string Path
		{
			get
			{
				return path;
			}

			set
			{
				path = value;
			}
		}

		public void MarkSaved()
		{
			savedContent = content;
			if (changed != null)
			{
				changed(this, new EventArgs());
			}
		}

		public void Revert()
		{
			SetContent(savedContent);
		}

		public void Save()
		{
			manager.UploadFile(this);
		}

		internal void Reload()
		{
			// Setting the downloaded text fires changed, and MarkSaved then makes that text the
			// baseline and fires changed again.
			SetContent(manager.DownloadFile(Path, GetTabWidth()));
			MarkSaved();
		}

		public int GetTabWidth()
		{
			return tabWidth;
		}

		public void SetTabWidth(int value)
		{
			tabWidth = value;
		}

		internal bool Exists()
		{
			return manager.FileExists(Path);
		}

		internal bool IsChangedRemotely()
		{
			string remoteContent = manager.DownloadFile(Path, GetTabWidth());
			return savedContent != remoteContent;
		}
	}
}
