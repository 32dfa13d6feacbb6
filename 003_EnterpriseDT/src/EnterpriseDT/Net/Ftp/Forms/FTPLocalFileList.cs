using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.Ftp.Forms
{
	/// <summary>
	/// Displays a list of local files that can be browsed and transferred to/from the FTP server.
	/// </summary>
	[ToolboxBitmap(typeof(FTPLocalFileList))]
	[DefaultProperty("Connection")]
	public class FTPLocalFileList : FTPFileList {
	
		private static Logger log = Logger.GetLogger("FTPLocalFileList");
		/// <summary>
		/// A lone backslash stands for the drive-list view above all drives, not for a real folder.
		/// </summary>
		private const string ROOT = "\\";
		private static Color ERROR_COLOR = Color.Red;

		private IContainer components;
		private Label directoryLabel;
		private Button directoryButton;
		private TextBox directoryTextBox;
		private FolderBrowserDialog directoryChooser;
		private FileSystemWatcher fileWatcher;

		private string workingDirectory;

		private FTPDirectoryEventHandler localDirectoryChanged;
		private DragEventHandler dragDrop;
		private DirectoryInfo newDirectory;
		/// <summary>
		/// Holds the text box color from before it turned red, so a later key press can restore it.
		/// </summary>
		private Color textBoxBackColor = Color.Empty; // So that we have something to return to when transition fails.

		/// <summary>
		/// Constructor.
		/// </summary>
		public FTPLocalFileList() {
			InitializeComponent();
			// Downloads come from drops onto this pane, so the item menu offers no download entry.
			itemMenu.MenuItems.Remove(downloadMenuItem);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
				if (Connection != null) {
					Connection = null;
				}
				// Stop the watcher before disposing it so no further change events are marshalled
				// onto this control.
				fileWatcher.EnableRaisingEvents = false;
				fileWatcher.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			ResourceManager resources = new ResourceManager(typeof(FTPLocalFileList));
			this.directoryLabel = new Label();
			this.directoryButton = new Button();
			this.directoryTextBox = new TextBox();
			this.directoryChooser = new FolderBrowserDialog();
			this.fileWatcher = new FileSystemWatcher();
			dirPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.fileWatcher)).BeginInit();
			this.SuspendLayout();
			// 
			// fileListView
			// 
			this.fileListView.Location = new System.Drawing.Point(0, 20);
			this.fileListView.Name = "fileListView";
			this.fileListView.Size = new System.Drawing.Size(321, 80);
			this.fileListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
			this.fileListView.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
			// 
			// dirPanel
			// 
			this.dirPanel.Controls.Add(this.directoryTextBox);
			this.dirPanel.Controls.Add(this.directoryButton);
			this.dirPanel.Controls.Add(this.directoryLabel);
			this.dirPanel.Location = new System.Drawing.Point(0, 0);
			this.dirPanel.Name = "DirectoryPanel";
			// 
			// directoryLabel
			// 
			this.directoryLabel.Dock = System.Windows.Forms.DockStyle.Left;
			this.directoryLabel.Location = new System.Drawing.Point(0, 0);
			this.directoryLabel.Name = "DirectoryLabel";
			this.directoryLabel.Size = new System.Drawing.Size(88, 20);
			this.directoryLabel.TabIndex = 0;
			this.directoryLabel.Text = "Local Directory:";
			this.directoryLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.directoryLabel.TextChanged += new System.EventHandler(this.OnDirectoryLabelTextChanged);
			// 
			// directoryButton
			// 
			this.directoryButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.directoryButton.Location = new System.Drawing.Point(265, 0);
			this.directoryButton.Name = "DirectoryButton";
			this.directoryButton.Size = new System.Drawing.Size(56, 20);
			this.directoryButton.TabIndex = 1;
			this.directoryButton.Text = "Browse";
			this.directoryButton.Click += new System.EventHandler(this.OnOpenDirectoryChooser);
			// 
			// directoryTextBox
			// 
			this.directoryTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.directoryTextBox.Location = new System.Drawing.Point(88, 0);
			this.directoryTextBox.Name = "DirectoryTextBox";
			this.directoryTextBox.Size = new System.Drawing.Size(177, 20);
			this.directoryTextBox.TabIndex = 2;
			this.directoryTextBox.Text = "";
			this.directoryTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnPressedKey);
			this.directoryTextBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.DirectoryTextBox_KeyUp);
			// 
			// fileWatcher
			// 
			this.fileWatcher.NotifyFilter = System.IO.NotifyFilters.FileName | System.IO.NotifyFilters.DirectoryName | System.IO.NotifyFilters.Size | System.IO.NotifyFilters.LastWrite;
			this.fileWatcher.SynchronizingObject = this;
			this.fileWatcher.Renamed += new RenamedEventHandler(OnRenamed);
			this.fileWatcher.Deleted += new FileSystemEventHandler(OnDeleted);
			this.fileWatcher.Created += new FileSystemEventHandler(OnAdded);
			this.fileWatcher.Changed += new FileSystemEventHandler(OnChanged);
			// 
			// FTPLocalFileList
			// 
			this.Name = "FTPLocalFileList";
			this.ParentChanged += new EventHandler(OnParentChanged);
			this.Load += new EventHandler(OnLoad);
			dirPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.fileWatcher)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// The background color of the control.
		/// </summary>
		public override Color BackColor {
			get{
				return base.BackColor;
			}
			set{
				// Kept and put back afterwards so the Browse button does not take on the new
				// color.
				Color dirButton = directoryButton.BackColor;
				dirPanel.BackColor = value;
				directoryLabel.BackColor = value;
				base.BackColor = value;
				directoryButton.BackColor = dirButton; // Otherwise inherits the BackColor
			}
		}

		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("Indicates whether or not downloading of files is permitted.")]
		[RefreshProperties(RefreshProperties.All)]
		public override bool AllowDownload {
			get {
				return base.AllowDownload;
			}
			set {
				base.AllowDownload = value;
				// Drops are the only way to download here, so accepting drops follows the download
				// setting.
				AllowDrop = value;
			}
		}

		/// <summary>
		/// Controls whether or not files can be modified or downloaded.
		/// </summary>
		[Category("Behavior")]
		[Description("Controls whether files can be renamed, deleted or downloaded.")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(false)]
		public bool ReadOnly {
			get {
				return ( !AllowDelete && !AllowRename && !AllowDownload && !AllowDrop );
			}
			set {
				AllowDelete = AllowRename = AllowDownload = AllowDrop = ( !value );
			}
		}

		/// <summary>
		/// The current local working directory
		/// </summary>
		private string GetLocalWorkingDirectory() {
			// With a connection, the connection owns the local directory and this field is
			// ignored.
			if (Connection != null) {
				return Connection.LocalDirectory;
			}
			if (workingDirectory == null) {
				// Filled lazily from the process's current directory on first use.
				workingDirectory = Directory.GetCurrentDirectory();
			}
			return workingDirectory;
		}

		/// <summary>
		/// The current local working directory
		/// </summary>
		private void SetLocalWorkingDirectory(string value) {
			if (Connection != null) {
				// The connection raises LocalDirectoryChanged, which reaches
				// OnLocalDirectoryChanged through the handler added in AddConnectionEventHandlers.
				Connection.LocalDirectory = value;
			}
			else {
				string oldWorkingDirectory = workingDirectory;
				workingDirectory = value;
				// Without a connection nothing else raises the event, so the handler is called
				// directly.
				OnLocalDirectoryChanged(this, new FTPDirectoryEventArgs(false, oldWorkingDirectory, workingDirectory, false, (Exception)null));
			}
		}

		/// <summary>
		/// The <see cref="FTPConnection"/> instance providing connection to a remote host
		/// </summary>
		[Category("Behavior")]
		public override ExFTPConnection Connection {
			get {
				return base.Connection;
			}
			set {
				if (Connection != value) {
					// Handlers are only attached at run time, so the designer does not hook up
					// events.
					if (!DesignMode) {
						if (Connection != null) {
							// Disconnect event-handlers
							RemoveConnectionEventHandlers();
						}

						if (value != null) {
							// Connect event-handledrs
							AddConnectionEventHandlers(value);
						}
					}

					// Handlers are swapped before the base property changes, because
					// RemoveConnectionEventHandlers reads the old Connection.
					base.Connection = value;
				}
			}
		}

		/// <summary>
		/// The current local working directory.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Obsolete("Use FTPConnection.LocalDirectory")]
		public string LocalWorkingDirectory {
			get {
				return GetLocalWorkingDirectory();
			}

			set {
				SetLocalWorkingDirectory(value);
			}
		}

		/// <summary>
		/// The <see cref="Panel"/> for the directory panel, e.g Directory-text-box and Browse-button and Directory-label.
		/// </summary>
		[Category("Components")]
		[Description("Panel in which directory information is displayed.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Panel DirectoryPanel {
			get {
				return dirPanel;
			}
		}

		/// <summary>
		/// The <see cref="Label"/> that is the header-label of the directory panel.
		/// </summary>
		[Category("Components")]
		[Description("Label of directory panel.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Label DirectoryLabel {
			get {
				return directoryLabel;
			}
		}

		/// <summary>
		/// The <see cref="TextBox"/> that is displaying the current working directory.
		/// </summary>
		[Category("Components")]
		[Description("TextBox showing directory.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public TextBox DirectoryTextBox {
			get {
				return directoryTextBox;
			}
		}

		/// <summary>
		/// The <see cref="Button"/> that is browsing for the directory.
		/// </summary>
		[Category("Components")]
		[Description("Directory browse button.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Button DirectoryButton {
			get {
				return directoryButton;
			}
		}

		/// <summary>
		/// Indicates that the working directory has changed.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use FTPConnection.LocalDirectoryChanged.")]
		public virtual event FTPDirectoryEventHandler DirectoryChanged {
			add {
				localDirectoryChanged += value;
			}
			remove {
				localDirectoryChanged -= value;
			}
		}

		/// <summary>
		/// Occurs when a drag-and-drop operation is completed (overrides default DragDrop behavior.
		/// </summary>
		[Category("Drag Drop")]
		[Description("Occurs when a drag-and-drop operation is completed (overrides default DragDrop behavior.")]
		public event DragEventHandler DragDrop {
			add {
				dragDrop += value;
			}
			remove {
				dragDrop -= value;
			}
		}

		/// <summary>
		/// Sets the <see cref="Label"/> in the directory-panel to be as big as it should and center it vertically so that it looks nice.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnParentChanged(object sender, EventArgs e) {
			try {
				AutoResizeLabel(directoryLabel);
				// Check if ParentForm not null (the control has been added)
				if (ParentForm != null) {
					dirPanel.BackColor = ParentForm.BackColor;
				}
			}
			catch (Exception ex) {
				log.Error(ex);
			}
		}

		/// <summary>
		/// If the current directory does not exist, we go to the application's current directory.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnLoad(object sender, EventArgs e) {
			if (DesignMode) {
				return;
			}
			try {
				// A missing or unset directory is replaced with the current directory; that
				// assignment raises a change event, which refreshes the list, so the refresh below
				// is skipped.
				if (Connection != null && (Connection.LocalDirectory == null || (!Directory.Exists(Connection.LocalDirectory)))) {
					Connection.LocalDirectory = Directory.GetCurrentDirectory();
				}
				else {
					RefreshFileList();
				}
			}
			catch (Exception ex) {
				log.Error(ex);
			}
		}

		/// <summary>
		/// Refreshes the list when a connection is made.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnConnected(object sender, FTPConnectionEventArgs e) {
			try {
				RefreshFileList();
			}
			catch (Exception ex) {
				log.Error(ex);
			}
		}
		
		/// <summary>
		/// Shows the new local directory, refreshes the list and notifies listeners.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnLocalDirectoryChanged(object sender, FTPDirectoryEventArgs e) {
			try {
				directoryTextBox.Text = e.NewDirectory;
				RefreshFileList();
				if (localDirectoryChanged != null) {
					localDirectoryChanged(this, e);
				}
			}
			catch (Exception ex) {
				log.Error(ex);
			}
		}

		/// <summary>
		/// Check the DataObject for a text string, which is presumed to be a filename.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDragEnter(object sender, DragEventArgs e) {
			if (e.Data.GetDataPresent(DataFormats.Text)) {
				e.Effect = DragDropEffects.Copy;
			}
			else{
				e.Effect = DragDropEffects.None;
			}
		}

		/// <summary>
		/// Get a filename from the dropped object, and begin downloading it.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDragDrop(object sender, DragEventArgs e) {
			if (Connection == null) {
				log.Warn("Files dropped, but connection not set.");
				return;
			}
			try {
				// Each dropped entry is expected as a one-character kind code, one separator
				// character and a remote name, with entries joined by ';'. For "F:a.txt" the
				// remote name is "a.txt" and it is a file.
				const string FILE_CODE = "F"; // What the FTPRemoteFileList puts in the DataObject

				if (AllowDownload && e.Data.GetDataPresent(DataFormats.Text)) {
					// A subscriber to DragDrop replaces the built-in download entirely.
					if (dragDrop != null) {
						dragDrop(sender, e);
					}
					else {
						object text = e.Data.GetData(typeof(string));

						string fullNames = (string)e.Data.GetData(typeof(string));
						if (fullNames != null && fullNames.Length > 0) {
							foreach (string fullName in fullNames.Split(';')) {
								bool isFile = fullName.Length > 0 && fullName[0] == FILE_CODE[0];
								// Entries shorter than two characters make Substring throw, and
								// the outer catch logs it and drops the remaining entries.
								string remoteName = fullName.Substring(2);
								string localName = Path.Combine(GetLocalWorkingDirectory(), remoteName);
							
								if (isFile) {
									// A file entry downloads one file; any other code downloads
									// the whole folder recursively with the "*" mask.
									Connection.BeginDownloadFile(localName, remoteName, null, null);
								}
								else {
									Connection.BeginDownloadMultiple(localName, remoteName, "*", true, null, null);
								}
							}
						}
					}
				}
			}
			catch (Exception ex) {
				log.Error(ex);
			}
		}

		/// <summary>
		/// Opens a new directory.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnOpenDirectoryChooser(object sender, EventArgs e) {
			try {
				directoryChooser.SelectedPath = GetLocalWorkingDirectory();
				if (directoryChooser.ShowDialog(ParentForm) == DialogResult.OK) {
					try {
						SetLocalWorkingDirectory(directoryChooser.SelectedPath);
					}
					catch (Exception ex) {
						log.Error(ex);
					}
				}
			}
			catch (Exception ex) {
				log.Error(ex);
			}
		}

		/// <summary>
		/// Opens a new local directory. Listens for Enter presses.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnPressedKey(object sender, KeyPressEventArgs e) {
			try {
				if (e.KeyChar == '\r') {
					e.Handled = true;
					// A bare drive such as "C:" gets a trailing backslash, because "C:" alone is
					// not a rooted path.
					if (directoryTextBox.Text.Length == 2 && directoryTextBox.Text[1] == ':') {
						directoryTextBox.Text += "\\";
					}
					if (Path.IsPathRooted(directoryTextBox.Text) && Directory.Exists(directoryTextBox.Text)) {
						SetLocalWorkingDirectory(directoryTextBox.Text);
					}
					else {
						// A path that is not rooted or does not exist turns the box red instead of
						// changing directory.
						if (directoryTextBox.BackColor != ERROR_COLOR) {
							textBoxBackColor = directoryTextBox.BackColor;
						}
						directoryTextBox.BackColor = ERROR_COLOR;
					}
				}
				else if (directoryTextBox.BackColor == ERROR_COLOR) {
					directoryTextBox.BackColor = textBoxBackColor; // Revert to inherited color
				}
			}
			catch (Exception ex) {
				log.Error(ex);
			}
		}

		/// <summary>
		/// Check for special keys, like F2 (rename)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DirectoryTextBox_KeyUp(object sender, KeyEventArgs e) {
			e.Handled = ProcessShortcuts( directoryTextBox, e );
		}

		/// <summary>
		/// Resize label when text changes.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDirectoryLabelTextChanged(object sender, EventArgs e) {
			try {
				AutoResizeLabel(directoryLabel);
			}
			catch (Exception ex) {
				log.Error(ex);
			}
		}

		/// <summary>
		/// Handles changed files.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnChanged(object sender, FileSystemEventArgs e) {
			try {
				// Watcher names are relative to the watched folder, which matches the list names
				// only for direct children.
				FTPFileListItem item = FindFileListItem(e.Name);
				if (item != null) {
					if (File.Exists(e.FullPath)) {
						FileInfo fi = new FileInfo(e.FullPath);
						item.Size = fi.Length;
						item.ModifiedTime = fi.LastWriteTime;
					}
					else if (Directory.Exists(e.FullPath)) {
						DirectoryInfo di = new DirectoryInfo(e.FullPath);
						item.ModifiedTime = di.LastWriteTime;
					}
				}
			}
			catch (Exception ex) {
				log.Error(ex);
			}
		}

		/// <summary>
		/// Handles added files.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnAdded(object sender, FileSystemEventArgs e) {
			try {
				if (File.Exists(e.FullPath)) {
					FileInfo fi = new FileInfo(e.FullPath);
					if (this.ShowFile(fi.Name, fi.Length, fi.LastWriteTime)) {
						fileListView.Items.Add( CreateListViewItem(fi.Name, false, fi.Length, fi.LastWriteTime) );
					}
				}
				else if (Directory.Exists(e.FullPath) && ShowDirectories) {
					DirectoryInfo di = new DirectoryInfo(e.FullPath);
					ListViewItem lvi = fileListView.Items.Add( CreateListViewItem(di.Name, true, 0, di.LastWriteTime) );
					// A folder made through OnCreateDirectory is selected and opened for editing
					// so the user can name it right away.
					if (newDirectory != null && di.FullName == newDirectory.FullName) {
						fileListView.SelectedItems.Clear();
						lvi.Selected = true;
						// Lets the list process the new item and its selection before label
						// editing starts.
						Application.DoEvents();
						lvi.BeginEdit();
						// Cleared so that later folder creations elsewhere do not start editing.
						newDirectory = null;
					}
				}
			}
			catch (Exception ex) {
				log.Error(ex);
			}
		}

		/// <summary>
		/// Handles deleted files.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnDeleted(object sender, FileSystemEventArgs e) {
			try {
				FTPFileListItem item = FindFileListItem( e.Name );
				if (item != null) {
					fileListView.Items.Remove(item);
				}
			}
			catch (Exception ex) {
				log.Error(ex);
			}
		}

		/// <summary>
		/// Handles renamed files.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnRenamed(object sender, RenamedEventArgs e) {
			try {
				FTPFileListItem item = FindFileListItem( e.OldName );
				if (item != null) {
					// This only relabels the row to match a rename already made on disk.
					item.FileName = e.Name; // This does NOT cause a rename operation, simply changes the display-name.
				}
			}
			catch (Exception ex) {
				log.Error(ex);
			}
		}

		/// <summary>
		/// Rename a local item to its new name.
		/// </summary>
		/// <param name="e"></param>
		/// <returns></returns>
		protected override bool OnNameChange(FTPFileListItem selectedItem, string newName) {
			try {
				// Both paths sit in the current directory, so a new name holding a path separator
				// moves the item elsewhere.
				string oldFileName = Path.Combine(GetLocalWorkingDirectory(), selectedItem.FileInfo.Name);
				string newFileName = Path.Combine(GetLocalWorkingDirectory(), newName);
				if (!selectedItem.FileInfo.Dir) {
					File.Move(oldFileName, newFileName);
				}
				else{
					Directory.Move(oldFileName, newFileName);
				}
				return true;
			}
			catch (Exception ex) {
				log.Error(ex);
				return false;
			}
		}

		/// <summary>
		/// Extend base class behavior and enable/disable the Upload button.
		/// </summary>
		/// <param name="point"></param>
		protected override void OnShowMenu(Point point) {
			if (AllowContextMenu) {
				uploadMenuItem.Enabled = (Connection != null && Connection.IsConnected);
				itemMenu.Show(fileListView, point);
			}
		}

		/// <summary>
		/// Re-lists the files in the file system.
		/// </summary>
		public override void RefreshFileList() {
			if (DesignMode) {
				return;
			}
			directoryTextBox.Text = GetLocalWorkingDirectory();
			// The drive-list view has no DirectoryInfo, so it lists the logical drives instead.
			DirectoryInfo di = (GetLocalWorkingDirectory() != ROOT ? new DirectoryInfo(GetLocalWorkingDirectory()) : null);
			fileListView.Items.Clear();

			if (di != null) {
				if (di.Exists) {
					if (ShowDirectories) {
						// Add back-directory row
						DirectoryInfo parent = di.Parent;
						// When there is no parent the ".." row gets MinValue, which shows as "-".
						DateTime lastModified = (parent != null ? parent.LastWriteTime : DateTime.MinValue);
						fileListView.Items.Add( CreateListViewItem("..", true, 0, lastModified ));

						// Add sub-directory rows
						DirectoryInfo[] directories = di.GetDirectories();
						foreach (DirectoryInfo d in directories) {
							fileListView.Items.Add( CreateListViewItem(d.Name, true, 0, d.LastWriteTime) );
						}
					}

					// Add file rows
					FileInfo[] files = di.GetFiles();
					foreach (FileInfo f in files) {
						// Only files go through ShowFile; directories are shown whenever
						// ShowDirectories is set.
						if (this.ShowFile(f.Name, f.Length, f.LastWriteTime)) {
							fileListView.Items.Add( CreateListViewItem(f.Name, false, f.Length, f.LastWriteTime) );
						}
					}
				}
				else {
					// A missing folder leaves the list empty and throws; callers log the error.
					throw new IOException("No such directory: " + GetLocalWorkingDirectory());
				}
			}
			else {
				// Add 'My Computer' drives
				foreach (string logicalDrive in Directory.GetLogicalDrives()) {
					DirectoryInfo d = new DirectoryInfo( logicalDrive );
					fileListView.Items.Add( CreateListViewItem(d.Name, true, 0, d.LastWriteTime) );
				}
			}
			// The watcher follows the listed folder and is turned off in the drive view, where
			// there is no single folder to watch.
			if (GetLocalWorkingDirectory() != ROOT) {
				fileWatcher.Path = GetLocalWorkingDirectory();
				fileWatcher.EnableRaisingEvents = true;
			}
			else {
				fileWatcher.EnableRaisingEvents = false;
			}
		}

		/// <summary>
		/// Open a directory.
		/// </summary>
		/// <param name="item"></param>
		protected override void OnSelectItem(FTPFileListItem fileItem, bool forceTransfer) {
			// Either we transfer, or we open the directory
			FTPFile file = fileItem.FileInfo;
			string path = Path.Combine(GetLocalWorkingDirectory(), file.Name);

			if (file.Dir) {
				if (Directory.Exists( path )) {
					// Opening a directory with a forced transfer uploads it recursively instead of
					// entering it.
					if (forceTransfer && Connection != null) {
						Connection.BeginUploadMultiple( path, file.Name, "*", true, null, null );
					}
					else{
						// ".." from a drive root leads to the drive list rather than staying at
						// the root.
						if (GetLocalWorkingDirectory() == Path.GetPathRoot( path ) && file.Name == "..") {
							SetLocalWorkingDirectory( ROOT );
						}
						else{
							DirectoryInfo dir = new DirectoryInfo( path );
							SetLocalWorkingDirectory(dir.FullName);
						}
					}
				}
				else{
					// A directory that no longer exists sends the user back to the drive list.
					SetLocalWorkingDirectory(ROOT);
				}
			}
			else{
				// The item is a file
				if (Connection != null && !file.Dir && File.Exists( path ) && AllowUpload) {
					Connection.BeginUploadFile( path, Path.GetFileName(path), null, null );
				}
			}
		}

		/// <summary>
		/// Delete an item, either a file or a directory.
		/// </summary>
		/// <param name="item"></param>
		protected override void OnDeleteItem(FTPFileListItem fileItem) {
			if (!fileItem.FileInfo.Dir) {
				File.Delete( Path.Combine(GetLocalWorkingDirectory(), fileItem.FileInfo.Name) );
			}
			else {
				// Directories are deleted together with all their contents.
				Directory.Delete( Path.Combine(GetLocalWorkingDirectory(), fileItem.FileInfo.Name), true);
			}

			// The watcher will pick up on this, but won't find the FTPListItem
			fileListView.Items.Remove(fileItem);
		}

		/// <summary>
		/// Create a new directory.
		/// </summary>
		/// <param name="item"></param>
		protected override void OnCreateDirectory(string name) {
			try {
				string fullPath = Path.Combine( GetLocalWorkingDirectory(), name );
				// The list row comes from the watcher's Created event; the stored DirectoryInfo
				// lets OnAdded spot this folder and start editing its name.
				newDirectory = Directory.CreateDirectory( fullPath );
			}
			catch (Exception ex) {
				MessageBox.Show(this, ex.Message, "Cannot create folder", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

		/// <summary>
		/// Gets the drag data for a list of ListViewItems. Returns an IDataObject.
		/// </summary>
		/// <param name="item"></param>
		protected override IDataObject GetDragData(FTPFileListItem[] items) {
			try {
				if (!AllowUpload) {
					return null;
				}

				ArrayList fileNames = new ArrayList();
				foreach (FTPFileListItem item in items) {
					fileNames.Add( Path.Combine(GetLocalWorkingDirectory(), item.FileInfo.Name) );
				}

				// Full local paths in FileDrop format, so any drop target that accepts files can
				// take them.
				return new DataObject(DataFormats.FileDrop, fileNames.ToArray(typeof(string)));
			}
			catch (Exception ex) {
				log.Error(ex);
				return null;
			}
		}

		/// <summary>
		/// Add event-handlers to the connection for connection and directory changes, so we can update our display
		/// </summary>
		private void AddConnectionEventHandlers(ExFTPConnection conn) {
			log.Debug("Adding event-handlers to {1}.{2} for connection {0}", conn.ParentControl, 
				ParentForm != null ? ParentForm.Name : "?", Name);
			conn.Connected += new FTPConnectionEventHandler(OnConnected);
			conn.LocalDirectoryChanged += new FTPDirectoryEventHandler(OnLocalDirectoryChanged);
		}

		/// <summary>
		/// Remove event-handlers from the connection
		/// </summary>
		private void RemoveConnectionEventHandlers() {
			log.Debug("Removing event-handlers from {1}.{2} for connection {0}", Connection.ParentControl,
				ParentForm != null ? ParentForm.Name : "?", Name);
			Connection.Connected -= new FTPConnectionEventHandler(OnConnected);
			Connection.LocalDirectoryChanged -= new FTPDirectoryEventHandler(OnLocalDirectoryChanged);
			
		}
	}
}
