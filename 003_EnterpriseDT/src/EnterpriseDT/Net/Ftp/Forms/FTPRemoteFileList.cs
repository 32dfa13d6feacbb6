namespace EnterpriseDT.Net.Ftp.Forms
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Text;
	using System.IO;

	using EnterpriseDT.Util.Debug;

	/// <summary>
	/// Summary description for FTPRemoteFileList.
	/// </summary>
	[DefaultProperty("Connection")]
	[ToolboxBitmap(typeof(FTPRemoteFileList))]
	public class FTPRemoteFileList : FTPFileList
	{
		private EnterpriseDT.Util.Debug.Logger	log = EnterpriseDT.Util.Debug.Logger.GetLogger("FTPRemoteFileList");
		private System.ComponentModel.IContainer components = null;

        protected System.Windows.Forms.Label directoryLabel;
		protected System.Windows.Forms.TextBox directoryTextBox;

		protected bool					refreshing = false;
		protected string				refreshingDir = null;
		/// <summary>
		/// This is a fixed ".." entry reused for every listing. Selecting it navigates one level up
		/// through ChangeDirectory.
		/// </summary>
		protected FTPFile				parentDir = new FTPFile("..", 0, true, DateTime.Now);
		private System.Drawing.Color	listviewBgcolor = System.Drawing.Color.Empty;

		public FTPRemoteFileList()
		{
			InitializeComponent();

			// remove the Upload menu item from the base item-menu
			itemMenu.MenuItems.Remove(uploadMenuItem);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
				// Setting Connection to null goes through the setter, which detaches this
				// control's handlers from the connection.
				if (Connection != null)
				{
					Connection = null;
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FTPRemoteFileList));
            this.directoryLabel = new System.Windows.Forms.Label();
			this.directoryTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// fileListView
			// 
			this.fileListView.AllowDrop = true;
			this.fileListView.Name = "fileListView";
			this.fileListView.DragEnter += new System.Windows.Forms.DragEventHandler(this.fileListView_DragEnter);
			this.fileListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.fileListView_DragDrop);
            // 
            // dirPanel
            // 
            this.dirPanel.Controls.Add(this.directoryTextBox);
            this.dirPanel.Controls.Add(this.directoryLabel);
            this.dirPanel.Location = new System.Drawing.Point(0, 0);
            this.dirPanel.Name = "DirectoryPanel";
            // 
            // directoryLabel
            // 
            this.directoryLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.directoryLabel.Location = new System.Drawing.Point(0, 0);
            this.directoryLabel.Name = "DirectoryLabel";
            this.directoryLabel.Size = new System.Drawing.Size(96, 20);
            this.directoryLabel.TabIndex = 0;
            this.directoryLabel.Text = "Remote Directory:";
            this.directoryLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.directoryLabel.TextChanged += new System.EventHandler(this.directoryLabel_TextChanged);
			// 
			// directoryTextBox
			// 
			this.directoryTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.directoryTextBox.Location = new System.Drawing.Point(88, 0);
			this.directoryTextBox.Name = "DirectoryTextBox";
			this.directoryTextBox.Size = new System.Drawing.Size(177, 20);
			this.directoryTextBox.TabIndex = 2;
			this.directoryTextBox.Text = "";
			this.directoryTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.directoryTextBox_KeyUp);
			this.directoryTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.directoryTextBox_KeyPress);
			this.Name = "FTPRemoteFileList";
			this.Load += new System.EventHandler(this.FTPRemoteFileList_Load);
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Indicates whether or not uploading of files is permitted.
        /// </summary>
        [Description("Indicates whether or not uploading of files is permitted."),
           Category("Behavior"),
           DefaultValue(true),
		   RefreshProperties(RefreshProperties.All)]
	    public override bool AllowUpload
        {
            set
            {
                base.AllowUpload = value;
                // Dropping onto the control is enabled exactly when uploading is allowed.
                AllowDrop = value;
            }
            get
            {
                return base.AllowUpload;
            }
        }

		/// <summary>
		/// Indicates whether this user-control is in ReadOnly mode (all editing disabled).
		/// </summary>
		[Category("Behavior"),
		Description("Controls whether files can be renamed, deleted or uploaded."),
		RefreshProperties(RefreshProperties.All),
		DefaultValue(false)]
		public bool ReadOnly
		{
			get
			{
				return !AllowDelete && !AllowRename && !AllowUpload && !AllowDrop;
			}

			set
			{
				// Setting this switches delete, rename, upload and drop together. The getter
				// reports true only when all four are off.
				AllowDelete = AllowRename = AllowUpload = AllowDrop = !value;
			}
		}

        /// <summary>
        /// Assigns the connection through which this control is able to communicate with an FTP Server.
        /// </summary>
		[Category("Behavior")]
		public override ExFTPConnection Connection
        {
            set
            {
                // Assigning the same connection again returns early, so handlers are never
                // attached twice.
                if (Connection == value)
                    return;

                // At design time no handlers are attached, so none are removed either.
                if (!DesignMode)
                {
                    if (Connection != null)
                    {
                        // Handlers must be detached before base.Connection changes, because
                        // RemoveConnectionEvents reads the current Connection property to find the
                        // old instance.
                        RemoveConnectionEvents();
                    }

                    if (value != null)
                    {
                        AddConnectionEvents(value);
                    }
                }

				// This is set last, so the detach above still sees the previous connection.
				base.Connection = value;
            }
            get
            {
                return base.Connection;
            }
        }

        /// <summary>
        /// Gets a value of the Panel component that displays directory information.
        /// </summary>
        [Category("Components"),
        Description("Panel in which directory information is displayed."),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public System.Windows.Forms.Panel DirectoryPanel
        {
            get
            {
                return this.dirPanel;
            }
        }

        /// <summary>
        /// Gets a value of the Label component that displays the current directory.
        /// </summary>
        [Category("Components"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Description("Label of directory panel.")]
        public System.Windows.Forms.Label DirectoryLabel
        {
            get
            {
                return this.directoryLabel;
            }
        }

        /// <summary>
        /// Gets a value of the TextBox component that displays the current directory.
        /// </summary>
        [Category("Components"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Description("TextBox showing directory.")]
        public System.Windows.Forms.TextBox DirectoryTextBox
        {
            get
            {
                return this.directoryTextBox;
            }
        }

	    /// <summary>
	    /// This is a private backing event for the public DragDrop below. Subscribers to it replace
	    /// the built-in upload handling.
	    /// </summary>
	    private event DragEventHandler DragDrop2;

	    /// <summary>
	    /// Occurs when a drag-and-drop operation is completed (overrides default DragDrop behavior).
	    /// </summary>
	    [Category("Drag Drop"),
	    Description("Occurs when a drag-and-drop operation is completed (overrides default DragDrop behavior.")]
	    public event DragEventHandler DragDrop
	    {
	        add { DragDrop2 += value; }
	        remove { DragDrop2 -= value; }
	    }

	    /// <summary>
        /// Changes the working directory for the FTP-Control.
        /// </summary>
        public void ChangeDirectory(string newDirectory)
        {
            Connection.BeginChangeWorkingDirectory(newDirectory, new AsyncCallback(ChangeDirectoryCallback), null);
        }

		/// <summary>
		/// Method that is called to display the ContextMenu for the ListView.
		/// </summary>
		protected override void OnShowMenu(Point point)
		{
			if (AllowContextMenu && Connection != null && Connection.IsConnected)
			{
				this.itemMenu.Show(this.fileListView, point);
			}
		}

		/// <summary>
		/// Method is called to handle selection event of items in ListView.
		/// </summary>
		protected override void OnSelectItem(FTPFileListItem selectedItem, bool forceTransfer)
		{
			// This requires Connection to be set; only IsConnected is checked here.
			if (!Connection.IsConnected)
				return;

			try
			{
				this.Cursor = Cursors.WaitCursor;
				FTPFile fileInfo = selectedItem.FileInfo;
				string localfile = Path.Combine(Connection.LocalDirectory, fileInfo.Name);
				// Links are treated like directories: they are navigated into, or downloaded
				// recursively when forced.
				if (fileInfo.Dir || fileInfo.Link) 
				{
					// a directory has been selected
					if (forceTransfer && AllowDownload)
					{
						// The name comes from the server listing. A name containing ".." or a
						// rooted path would make Path.Combine point outside the local directory,
						// so such a download is skipped.
						if (!IsInsideDirectory(Connection.LocalDirectory, localfile))
						{
							log.Warn("Download skipped: '" + fileInfo.Name + "' is outside the local directory.");
							return;
						}
						// initiate a single directory download
						Connection.BeginDownloadMultiple(localfile, fileInfo.Name, "*", true, null, null);
      				}
					else 
					{
						// we just want to navigate to the directory:
						this.ChangeDirectory(fileInfo.Name);
					}
				} 
				else if (AllowDownload) 
				{
					// This is the same containment rule as for directories. Only names that
					// resolve under Connection.LocalDirectory are downloaded.
					if (!IsInsideDirectory(Connection.LocalDirectory, localfile))
					{
						log.Warn("Download skipped: '" + fileInfo.Name + "' is outside the local directory.");
						return;
					}
					// a file has been selected; download it
					Connection.BeginDownloadFile(localfile, fileInfo.Name, null, null);
				}
			}
			finally
			{
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Returns true if the given path lies within the given base directory.
		/// </summary>
		private static bool IsInsideDirectory(string baseDir, string path)
		{
			// A null or empty base directory falls back to the process's current directory. Both
			// paths are made absolute, so "..", "." and relative segments are resolved before
			// comparing.
			string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
			string fullPath = Path.GetFullPath(path);
			// The trailing separator stops sibling folders with a shared prefix from matching. For
			// example, "C:\data\" does not prefix "C:\database\x", but "C:\data" would.
			if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				fullBase += Path.DirectorySeparatorChar;
			}
			// The comparison ignores case to match Windows file-system semantics. A path equal to
			// the base itself, with no trailing separator, is reported as outside.
			return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Called when working directory changed.
		/// </summary>
        private void ChangeDirectoryCallback(IAsyncResult result) 
		{
			try
			{
				Connection.EndChangeWorkingDirectory(result);
				// refreshingDir is set before the listing starts. Connection_DirectoryListing and
				// Connection_DirectoryListed only react when the event path equals this value.
				directoryTextBox.Text = refreshingDir = Connection.ServerDirectory;
				Connection.BeginGetFileInfos(null, null);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Called when a file or directory is renamed on the server through a type-in-place event.
		/// </summary>
		protected override bool OnNameChange(FTPFileListItem selectedItem, string newName)
		{
			if (Connection.IsConnected)
			{
				Connection.BeginRenameFile(selectedItem.FileInfo.Name, newName, null, null);
			}
			// True is returned even when disconnected and no rename request is sent.
			return true;
		}
		/// <summary>
		/// Returns a data object suitable for DoDragDrop().  This is a string 
		/// which is a semicolon separated list of names, each prefixed with "D " or "F ".
		/// </summary>
		protected override IDataObject GetDragData(FTPFileListItem[] items)
		{
			if (AllowDownload)
			{
				StringBuilder sb = new StringBuilder();

				foreach (FTPFileListItem item in items)
				{
					if (sb.Length > 0)
					{
						sb.Append(";");
					}
					// Each entry is a type prefix plus the name, joined by ';'. For example, a
					// folder "docs" and a file "a.txt" give "D docs;F a.txt".
					sb.Append(item.FileInfo.Dir ? "D " : "F ");
					sb.Append(item.FileInfo.Name);
				}

				return new DataObject(DataFormats.Text, sb.ToString());
			}

			// Returning null when downloads are not allowed means nothing is offered for dragging.
			return null;
		}

		/// <summary>
		/// Deletes a file or directory on the remote system
		/// </summary>
		protected override void OnDeleteItem(FTPFileListItem fileItem)
		{
			FTPTask task;

			if (!fileItem.FileInfo.Dir)
			{
				// The list item travels as AsyncState, so the callback can remove exactly that
				// row.
				task = (FTPTask)Connection.BeginDeleteFile(fileItem.FileInfo.Name, new AsyncCallback(FileDeleted), fileItem);
			}
			else
			{
				task = (FTPTask)Connection.BeginDeleteDirectoryTree(fileItem.FileInfo.Name, new AsyncCallback(DirectoryDeleted), fileItem);
			}

			// The task returned by the Begin call is passed back to the connection for dispatch.
			Connection.PrioritizeTask(task);
		}

		/// <summary>
		/// Creates a diretory on the remote system
		/// </summary>
		protected override void OnCreateDirectory(string name)
		{
			Connection.BeginCreateDirectory(name, null, null);
		}

		/// <summary>
		/// Called when a file has been deleted to update the list view
		/// </summary>
		protected void FileDeleted(IAsyncResult result)
		{
			try
			{
				// The row is removed only when the server reports that the delete succeeded.
				// Failures are logged and the row stays.
				if (Connection.EndDeleteFile(result))
				{
					this.fileListView.Items.Remove((FTPFileListItem)result.AsyncState);
				}
			}
			catch (Exception ex)
			{
				log.Error("Could not delete file", ex);
			}
		}

		/// <summary>
		/// Called when a directory has been deleted to update the list-view
		/// </summary>
		protected void DirectoryDeleted(IAsyncResult result)
		{
			try
			{
				Connection.EndDeleteDirectoryTree(result);
				// For directories, any completion without an exception removes the row.
				this.fileListView.Items.Remove((FTPFileListItem)result.AsyncState);
			}
			catch (Exception ex)
			{
				log.Error("Could not delete directory", ex);
			}
		}

		#region Handling of FTPConnection events

		/// <summary>
		/// Called to start refresh if change of server directory discovered.
		/// </summary>
		///
		private void Connection_ServerDirectoryChanged(object obj, FTPDirectoryEventArgs e)
		{
			// This only runs when no directory is being tracked yet, such as after connecting or
			// after Closed resets it. Directory changes made through ChangeDirectory set
			// refreshingDir themselves in the callback.
			if (refreshingDir == null)
			{
				directoryTextBox.Text = refreshingDir = Connection.ServerDirectory;
				Connection.BeginGetFileInfos(null, null);
			}
		}

		/// <summary>
		/// Called to refresh list when files are uploaded.
		/// </summary>
		///
		private void Connection_Uploaded(object obj, FTPFileTransferEventArgs e)
		{
			if (e.RemoteDirectory == refreshingDir)
			{
				RefreshFileList();
			}
		}

		/// <summary>
		/// Called to refresh list when directory is created.
		/// </summary>
		///
		private void Connection_CreatedDirectory(object obj, FTPDirectoryEventArgs e)
		{
			// A refresh happens only when the created directory's parent is the directory
			// currently shown.
			if (EnterpriseDT.Util.PathUtil.GetFolderPath(e.NewDirectoryPath) == refreshingDir)
			{
				RefreshFileList();
			}
		}

		/// <summary>
		/// Called to refresh list when directory deleted.
		/// </summary>
		///
		private void Connection_DeletedDirectory(object obj, FTPDirectoryEventArgs e)
		{
			if (EnterpriseDT.Util.PathUtil.GetFolderPath(e.NewDirectoryPath) == refreshingDir)
			{
				RefreshFileList();
			}
		}

		/// <summary>
		/// Called to clear listview if disconnected.
		/// </summary>
		///
		private void Connection_Closed(object obj, FTPConnectionEventArgs e)
		{
			// On disconnect the control returns to its greyed, disabled, pre-listing state.
			// Clearing refreshingDir lets the next ServerDirectoryChanged start a fresh listing.
			fileListView.Items.Clear();
			fileListView.BackColor = SystemColors.ControlLight;
			directoryTextBox.Text = "";
			refreshingDir = null;
			this.Enabled = false;
		}

		/// <summary>
		/// Called to refresh list when file renamed.
		/// </summary>
		///
		private void Connection_RenamedFile(object obj, FTPFileRenameEventArgs e)
		{
			// A rename into or out of the shown directory changes its contents, so either side
			// matching triggers a refresh.
			if (EnterpriseDT.Util.PathUtil.GetFolderPath(e.OldFilePath) == refreshingDir || EnterpriseDT.Util.PathUtil.GetFolderPath(e.NewFilePath) == refreshingDir)
			{
				RefreshFileList();
			}
		}

		/// <summary>
		/// Display message to indicate list refreshing.
		/// </summary>
		///
		private void Connection_DirectoryListing(object obj, FTPDirectoryListEventArgs e)
		{
			// The control is disabled only for a listing of the tracked directory. Listings of
			// other paths, for example during multi-file transfers, leave it usable.
			if (e.DirectoryPath == refreshingDir)
			{
				this.Cursor = Cursors.WaitCursor;
				this.Enabled = false;
			}
		}

		/// <summary>
		/// Handles FTPConnection.DirectoryListed event.
		/// </summary>
		private void Connection_DirectoryListed(object obj, FTPDirectoryListEventArgs e)
		{
			if (e.DirectoryPath == refreshingDir)
			{
				try
				{
					fileListView.Items.Clear();

					// add ".." to the list 
					if (ShowDirectories && showParentDir && Connection.ServerDirectory != "/")
					{
						fileListView.Items.Add(this.CreateListViewItem(parentDir));
					}

					// fill in the rest of the values into the Listview
					if (e.FileInfos != null)
					{
						foreach (FTPFile file in e.FileInfos)
						{
							// && binds tighter than ||. Directories are shown when ShowDirectories
							// is set and they are not "." or "..". Plain files are shown whenever
							// ShowFile accepts them.
							if (file.Name != "." && file.Name != ".."
								&& 
								ShowDirectories && file.Dir || !file.Dir && ShowFile(file))
							{
								fileListView.Items.Add(this.CreateListViewItem(file));
							}
						}
					}
				}
				catch (Exception ex)
				{
					log.Error("Error while filling FTPRemoteFileList", ex);
				}
				finally
				{
					// This runs even if filling fails. It restores the background captured at
					// load, ends the wait cursor and re-enables the control after
					// Connection_DirectoryListing disabled it.
					fileListView.BackColor = this.listviewBgcolor;
					this.Cursor = Cursors.Default;
					this.Enabled = true;
					refreshing = false;
				}
			}
		}

		#endregion

		#region Event Handlers

		private void FTPRemoteFileList_Load(object sender, System.EventArgs e)
		{
			if (!DesignMode)
			{
				// The designer-set background is saved before greying the list.
				// Connection_DirectoryListed restores it once the first listing arrives, and until
				// then the control stays disabled.
				this.listviewBgcolor = fileListView.BackColor;
				fileListView.BackColor = SystemColors.ControlLight;
				this.Enabled = false;
			}
            this.AutoResizeLabel(directoryLabel);
		}

		private void fileListView_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (Connection == null)
			{
				log.Warn("Files dropped, but connection not set.");
				return;
			}

			if (this.AllowUpload && e.Data.GetDataPresent(DataFormats.FileDrop))
			{
			    // If anyone subscribed to DragDrop, the drop is handed to them and no upload is
			    // started here.
			    if (DragDrop2 != null)
			    {
			        DragDrop2(sender, e);
			        return;
			    }
				string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
				// Each dropped path is uploaded under its own name into the current server
				// directory. Folders are uploaded recursively with all files. Paths that are
				// neither a file nor a folder are ignored.
				foreach (string file in files)
				{
					if (File.Exists(file))
					{
						Connection.BeginUploadFile(file, Path.GetFileName(file), null, null);
					} 
					else if (Directory.Exists(file))
					{
						Connection.BeginUploadMultiple(file, Path.GetFileName(file), "*", true, null, null);
					}
				}
			}
		}

		private void fileListView_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Only file-system drops are accepted, and they are shown as a copy.
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
				e.Effect = DragDropEffects.Copy;
			else
				e.Effect = DragDropEffects.None;
		}

		#endregion

		/// <summary>
		/// Raised in response to user typing into the directory TextBox.
		/// </summary>
		private void directoryTextBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Enter changes to the typed directory. Marking it handled stops the TextBox from
			// processing the carriage return itself.
			if (e.KeyChar == '\r')
			{
				e.Handled = true;
				ChangeDirectory(directoryTextBox.Text);
			}
		}

		private void directoryTextBox_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			e.Handled = ProcessShortcuts(directoryTextBox, e);
		}

        private void directoryLabel_TextChanged(object sender, System.EventArgs e)
        {
            this.AutoResizeLabel(directoryLabel);
        }

        private void AddConnectionEvents(ExFTPConnection connection)
		{
            // The format arguments are ordered host, form, control. The placeholders {1}.{2} come
            // before {0} in the text.
            log.Debug("Adding event-handlers to {1}.{2} for connection {0}", connection.ServerAddress, ParentForm != null ? ParentForm.Name : "?", Name);
            connection.ServerDirectoryChanged += new FTPDirectoryEventHandler(this.Connection_ServerDirectoryChanged);
            connection.CreatedDirectory += new FTPDirectoryEventHandler(this.Connection_CreatedDirectory);
			connection.DeletedDirectory += new FTPDirectoryEventHandler(this.Connection_DeletedDirectory);
			connection.Closed += new FTPConnectionEventHandler(this.Connection_Closed);
			connection.DirectoryListing += new FTPDirectoryListEventHandler(this.Connection_DirectoryListing);
			connection.DirectoryListed += new FTPDirectoryListEventHandler(this.Connection_DirectoryListed);
			connection.Uploaded += new FTPFileTransferEventHandler(this.Connection_Uploaded);
			connection.RenamedFile +=new FTPFileRenameEventHandler(Connection_RenamedFile);
		}

		private void RemoveConnectionEvents()
		{
            log.Debug("Removing event-handlers from {1}.{2} for connection {0}", Connection.ServerAddress, ParentForm != null ? ParentForm.Name : "?", Name);
            Connection.ServerDirectoryChanged -= new FTPDirectoryEventHandler(this.Connection_ServerDirectoryChanged);
			Connection.CreatedDirectory -= new FTPDirectoryEventHandler(this.Connection_CreatedDirectory);
			Connection.DeletedDirectory -= new FTPDirectoryEventHandler(this.Connection_DeletedDirectory);
			Connection.Closed -= new FTPConnectionEventHandler(this.Connection_Closed);
			Connection.DirectoryListing -= new FTPDirectoryListEventHandler(this.Connection_DirectoryListing);
			Connection.DirectoryListed -= new FTPDirectoryListEventHandler(this.Connection_DirectoryListed);
			Connection.Uploaded -= new FTPFileTransferEventHandler(this.Connection_Uploaded);
			Connection.RenamedFile -=new FTPFileRenameEventHandler(Connection_RenamedFile);
		}

		/// <summary>
		/// Initiate a reload of the list of files on the server.
		/// </summary>
		public override void RefreshFileList() 
		{
			// Nothing happens while disconnected. Errors in starting the listing are logged, not
			// thrown.
			if (Connection.IsConnected) 
			{
				try
				{
					Connection.BeginGetFileInfos(null, null);
				}
				catch (Exception ex)
				{
					log.Error("Error while initiating refresh of FTPRemoteFileList", ex);
				}
			}
		}
	}
}
