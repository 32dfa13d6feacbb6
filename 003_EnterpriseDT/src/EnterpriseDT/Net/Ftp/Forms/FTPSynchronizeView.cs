namespace EnterpriseDT.Net.Ftp.Forms 
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;
	using System.Text.RegularExpressions;
	using EnterpriseDT.Util.Debug;
	using EnterpriseDT.Net.Ftp;
	
	/// <summary>
	/// Control that allows user to view contents of either a local or remote directory, performing
	/// synchronization between the two.
	/// </summary>
	[Description("Control that allows user to view contents of either a local or remote directory, performing synchronization between the two.")]
	[Designer(typeof(FTPSynchronizeViewDesigner))]
	[System.ComponentModel.ToolboxItem(true)]
	public class FTPSynchronizeView : FTPControl
	{
		/// <summary>
		/// Text used for displaying information to users.
		/// </summary>
		[Serializable()]
		public class Messages 
		{
			private const string TEXT_LOCAL_MISSING = "Local missing";
			private const string TEXT_REMOTE_MISSING = "Remote missing";
			private const string TEXT_REMOTE_NEWER = "Remote newer";
			private const string TEXT_LOCAL_NEWER = "Local newer";
			private const string TEXT_LOCAL_BIGGER = "Local bigger";
			private const string TEXT_REMOTE_BIGGER = "Remote bigger";
			private const string TEXT_SAME_SIZE_DATE = "Same date/size";
			private const string TEXT_ACTION_NONE = "None";
			private const string TEXT_ACTION_DOWNLOAD = "Download";
			private const string TEXT_ACTION_UPLOAD = "Upload";
			private const string TEXT_ACTION_DELETE = "Delete";

			private string textLocalMissing = TEXT_LOCAL_MISSING;
			private string textRemoteMissing = TEXT_REMOTE_MISSING;
			private string textRemoteNewer = TEXT_REMOTE_NEWER;
			private string textLocalNewer = TEXT_LOCAL_NEWER;
			private string textLocalBigger = TEXT_LOCAL_BIGGER;
			private string textRemoteBigger = TEXT_REMOTE_BIGGER;
			private string textSameSizeDate = TEXT_SAME_SIZE_DATE;
			private string textActionNone = TEXT_ACTION_NONE;
			private string textActionDownload = TEXT_ACTION_DOWNLOAD;
			private string textActionUpload = TEXT_ACTION_UPLOAD;
			private string textActionDelete = TEXT_ACTION_DELETE;

			/// <summary>
			/// Text indicating that there is no local file with the same name as the remote file.
			/// </summary>
			[Description("Text indicating that there is no local file with the same name as the remote file.")]
			[DefaultValue("Local missing")]
			[Category("Text")]
			[Localizable(true)]
			public string TextLocalMissing 
			{
				get {return this.textLocalMissing;}
				set {this.textLocalMissing = value;}
			}

			/// <summary>
			/// Text indicating that there is no remote file with the same name as the local file.
			/// </summary>
			[Description("Text indicating that there is no remote file with the same name as the local file.")]
			[DefaultValue("Remote missing")]
			[Category("Text")]
			[Localizable(true)]
			public string TextRemoteMissing 
			{
				get {return this.textRemoteMissing;}
				set {this.textRemoteMissing = value;}
			}

			/// <summary>
			/// Text indicating that the remote file with the same name is was modified more recently
			/// than the local file.
			/// </summary>
			[Description("Text indicating that the remote file with the same name is was modified more recently than the local file.")]
			[DefaultValue("Remote newer")]
			[Category("Text")]
			[Localizable(true)]
			public string TextRemoteNewer 
			{
				get {return this.textRemoteNewer;}
				set {this.textRemoteNewer = value;}
			}

			/// <summary>
			/// Text indicating that the local file with the same name is was modified more recently
			/// than the remote file.
			/// </summary>
			[Description("Text indicating that the local file with the same name is was modified more recently than the remote file.")]
			[DefaultValue("Local newer")]
			[Category("Text")]
			[Localizable(true)]
			public string TextLocalNewer 
			{
				get {return this.textLocalNewer;}
				set {this.textLocalNewer = value;}
			}

			/// <summary>
			/// Text indicating that the local file with the same name is bigger than the remote file.
			/// </summary>
			[Description("Text indicating that the local file with the same name is bigger than the remote file.")]
			[DefaultValue("Local bigger")]
			[Category("Text")]
			[Localizable(true)]
			public string TextLocalBigger 
			{
				get {return this.textLocalBigger;}
				set {this.textLocalBigger = value;}
			}

			/// <summary>
			/// Text indicating that the remote file with the same name is bigger than the local file.
			/// </summary>
			[Description("Text indicating that the remote file with the same name is bigger than the local file.")]
			[DefaultValue("Remote bigger")]
			[Category("Text")]
			[Localizable(true)]
			public string TextRemoteBigger 
			{
				get {return this.textRemoteBigger;}
				set {this.textRemoteBigger = value;}
			}

			/// <summary>
			/// Text indicating that the remote file with the same name has the same size and date as the local file.
			/// </summary>
			[Description("Text indicating that the remote file with the same name has the same size and date as the local file.")]
			[DefaultValue("Same date/size")]
			[Category("Text")]
			[Localizable(true)]
			public string TextSameSizeDate 
			{
				get {return this.textSameSizeDate;}
				set {this.textSameSizeDate = value;}
			}

			/// <summary>
			/// Text indicating that no action is required to synchronize a given file-pair.
			/// </summary>
			[Description("Text indicating that no action is required to synchronize a given file-pair.")]
			[DefaultValue("None")]
			[Category("Text")]
			[Localizable(true)]
			public string TextActionNone 
			{
				get {return this.textActionNone;}
				set {this.textActionNone = value;}
			}

			/// <summary>
			/// Text indicating that the remote file should be download in order for a file-pair to
			/// be synchronized.
			/// </summary>
			[Description("Text indicating that the remote file should be download in order for a file-pair to be synchronized.")]
			[DefaultValue("Download")]
			[Category("Text")]
			[Localizable(true)]
			public string TextActionDownload 
			{
				get {return this.textActionDownload;}
				set {this.textActionDownload = value;}
			}

			/// <summary>
			/// Text indicating that the local file should be uploaded in order for a file-pair to
			/// be synchronized.
			/// </summary>
			[Description("Text indicating that the local file should be uploaded in order for a file-pair to be synchronized.")]
			[DefaultValue("Upload")]
			[Category("Text")]
			[Localizable(true)]
			public string TextActionUpload 
			{
				get {return this.textActionUpload;}
				set {this.textActionUpload = value;}
			}

			/// <summary>
			/// Text indicating that the target file should be deleted in order for a file-pair to
			/// be synchronized.
			/// </summary>
			[Description("Text indicating that the target file should be deleted in order for a file-pair to be synchronized.")]
			[DefaultValue("Delete")]
			[Category("Text")]
			[Localizable(true)]
			public string TextActionDelete 
			{
				get {return this.textActionDelete;}
				set {this.textActionDelete = value;}
			}
			
			/// <summary>
			/// Any value not listed, including None, shows the "none" text.
			/// </summary>
			internal string GetActionText(EnterpriseDT.Net.Ftp.FTPSyncAction action)
			{
				switch (action)
				{
					case FTPSyncAction.Delete:
						return this.textActionDelete;
					case FTPSyncAction.Download:
						return this.textActionDownload;
					case FTPSyncAction.Upload:
						return this.textActionUpload;
					default:
						return this.textActionNone;
				}
			}
		}

		private static readonly Logger LOG = Logger.GetLogger("FTPFileList");
		/// <summary>
		/// Characters escaped when converting a wildcard to a regex; '*' and '?' are handled
		/// separately.
		/// </summary>
		private static readonly string RE_METAS = "\\+.{}[]^$()";
	
		/// <summary>
		/// "g" is the general short date and time pattern of the current culture.
		/// </summary>
		private string dateFormat = "g";
		private bool transferNewOnly = false;
		private bool ignoreDate = false;
		private bool deleteIfSourceAbsent = false;
		private bool transferMatchingOnly = false;
		private bool hideNoAction = false;
		private bool syncLocalDateAfterDownload = false;
		private bool realTimeUpdate = true;
		private TransferDirection direction = TransferDirection.UPLOAD;
		private bool ignoreCase = true;
		private string fileNameFilter = null;
		private Regex[] fileNameRegExps = null;
		private FTPFilterType filterType = FTPFilterType.Wildcard;
		private bool excludeFilesInFilter = false;
		private EnterpriseDT.Net .Ftp.FTPFile[] remoteFileList;
		private FTPFileSyncPair[] syncPairs;
		private Hashtable actions = new Hashtable();
		private Messages userMessages = new Messages();
		private FTPFileSyncPair lastPair = null;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView itemList;
		private System.Windows.Forms.ColumnHeader columnFileName;
		private System.Windows.Forms.ColumnHeader columnMatch;
		private System.Windows.Forms.ColumnHeader columnRemoteDate;
		private System.Windows.Forms.ColumnHeader columnAction;
		private System.Windows.Forms.ColumnHeader columnLocalDate;
		private System.Windows.Forms.ColumnHeader columnLocalSize;
		private System.Windows.Forms.ColumnHeader columnRemoteSize;
		private System.Windows.Forms.TextBox textBoxLocalDir;
		private System.Windows.Forms.Label labelLocalDir;
		private System.Windows.Forms.TextBox textBoxRemoteDir;
		private System.Windows.Forms.Label labelRemoteDir;
		private System.Windows.Forms.Label labelFilter;
		private System.IO.FileSystemWatcher fileSystemWatcher;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.Panel controlPanel;
		private System.Windows.Forms.Panel localDirPanel;
		private System.Windows.Forms.Panel remoteDirPanel;
		private System.Windows.Forms.Button sync;
		private System.Windows.Forms.Panel directionBox;
		private System.Windows.Forms.Button directionButton;
		private System.Windows.Forms.ImageList buttonImages;

		/// <summary>
		/// Constructs empty list.
		/// </summary>
		public FTPSynchronizeView()
		{			
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Create a new item sorter instance
			itemList.ListViewItemSorter = new ItemComparer();
			itemList.MouseUp += new MouseEventHandler(OnMouseUp);

			// Set button image index
			directionButton.ImageIndex = direction == TransferDirection.UPLOAD ? 1 : 0;
		}

		private void OnMouseUp(object sender, MouseEventArgs args)
		{
			if (ItemClick != null)
			{
				// The click position is reported relative to this control, not the inner list.
				Point clientScreenPos = this.PointToClient(itemList.PointToScreen (new Point (args.X, args.Y)));
				FTPSynchronizeViewItem item = itemList.GetItemAt(args.X, args.Y) as FTPSynchronizeViewItem;
				ItemClick(this,
						  new FTPSyncItemClickEventArgs (
							clientScreenPos, 
							args.Button, 
							args.Clicks,
							item));
			}
		}

		/// <summary>
		/// Releases the resources used by the Control.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to releases only unmanaged resources. </param>
		protected override void Dispose( bool disposing ) 
		{
			if( disposing ) 
			{
				if(components != null)
				{
					components.Dispose();
				}
				if(Connection != null) 
				{
					// remove event-handlers
					Connection = null;
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FTPSynchronizeView));
			this.itemList = new System.Windows.Forms.ListView();
			this.columnFileName = new System.Windows.Forms.ColumnHeader();
			this.columnMatch = new System.Windows.Forms.ColumnHeader();
			this.columnAction = new System.Windows.Forms.ColumnHeader();
			this.columnLocalDate = new System.Windows.Forms.ColumnHeader();
			this.columnRemoteDate = new System.Windows.Forms.ColumnHeader();
			this.columnLocalSize = new System.Windows.Forms.ColumnHeader();
			this.columnRemoteSize = new System.Windows.Forms.ColumnHeader();
			this.controlPanel = new System.Windows.Forms.Panel();
			this.sync = new System.Windows.Forms.Button();
			this.directionBox = new System.Windows.Forms.Panel();
			this.remoteDirPanel = new System.Windows.Forms.Panel();
			this.textBoxRemoteDir = new System.Windows.Forms.TextBox();
			this.labelRemoteDir = new System.Windows.Forms.Label();
			this.directionButton = new System.Windows.Forms.Button();
			this.buttonImages = new System.Windows.Forms.ImageList(this.components);
			this.localDirPanel = new System.Windows.Forms.Panel();
			this.textBoxLocalDir = new System.Windows.Forms.TextBox();
			this.labelLocalDir = new System.Windows.Forms.Label();
			this.labelFilter = new System.Windows.Forms.Label();
			this.fileSystemWatcher = new System.IO.FileSystemWatcher();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.controlPanel.SuspendLayout();
			this.directionBox.SuspendLayout();
			this.remoteDirPanel.SuspendLayout();
			this.localDirPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher)).BeginInit();
			this.SuspendLayout();
			// 
			// itemList
			// 
			this.itemList.CheckBoxes = true;
			this.itemList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.columnFileName,
																					   this.columnMatch,
																					   this.columnAction,
																					   this.columnLocalDate,
																					   this.columnRemoteDate,
																					   this.columnLocalSize,
																					   this.columnRemoteSize});
			this.itemList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.itemList.Enabled = false;
			this.itemList.FullRowSelect = true;
			this.itemList.Location = new System.Drawing.Point(0, 42);
			this.itemList.Name = "syncList";
			this.itemList.Size = new System.Drawing.Size(697, 166);
			this.itemList.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.itemList.TabIndex = 0;
			this.itemList.View = System.Windows.Forms.View.Details;
			this.itemList.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.OnItemListColumnClick);
			this.itemList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.OnItemListItemCheck);
			this.itemList.Resize += new System.EventHandler(this.OnItemListResize);
			// 
			// columnFileName
			// 
			this.columnFileName.Text = "Filename";
			this.columnFileName.Width = 111;
			// 
			// columnMatch
			// 
			this.columnMatch.Text = "Match";
			this.columnMatch.Width = 87;
			// 
			// columnAction
			// 
			this.columnAction.Text = "Action";
			this.columnAction.Width = 66;
			// 
			// columnLocalDate
			// 
			this.columnLocalDate.Text = "Local Date";
			this.columnLocalDate.Width = 125;
			// 
			// columnRemoteDate
			// 
			this.columnRemoteDate.Text = "Remote Date";
			this.columnRemoteDate.Width = 125;
			// 
			// columnLocalSize
			// 
			this.columnLocalSize.Text = "Local Size";
			this.columnLocalSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnLocalSize.Width = 77;
			// 
			// columnRemoteSize
			// 
			this.columnRemoteSize.Text = "Remote Size";
			this.columnRemoteSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnRemoteSize.Width = 77;
			// 
			// controlPanel
			// 
			this.controlPanel.BackColor = System.Drawing.SystemColors.Control;
			this.controlPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.controlPanel.Controls.Add(this.sync);
			this.controlPanel.Controls.Add(this.directionBox);
			this.controlPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.controlPanel.Location = new System.Drawing.Point(0, 16);
			this.controlPanel.Name = "controlPanel";
			this.controlPanel.Size = new System.Drawing.Size(697, 26);
			this.controlPanel.TabIndex = 1;
			this.controlPanel.Resize += new System.EventHandler(this.OnControlPanelResize);
			// 
			// sync
			// 
			this.sync.Dock = System.Windows.Forms.DockStyle.Right;
			this.sync.Enabled = false;
			this.sync.Location = new System.Drawing.Point(614, 0);
			this.sync.Name = "sync";
			this.sync.Size = new System.Drawing.Size(79, 22);
			this.sync.TabIndex = 7;
			this.sync.Text = "Synchronize";
			this.sync.Click += new System.EventHandler(this.OnSynchronize);
			// 
			// directionBox
			// 
			this.directionBox.BackColor = System.Drawing.SystemColors.Control;
			this.directionBox.Controls.Add(this.remoteDirPanel);
			this.directionBox.Controls.Add(this.directionButton);
			this.directionBox.Controls.Add(this.localDirPanel);
			this.directionBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.directionBox.Location = new System.Drawing.Point(0, 0);
			this.directionBox.Name = "dirPanel";
			this.directionBox.Size = new System.Drawing.Size(693, 22);
			this.directionBox.TabIndex = 9;
			// 
			// remoteDirPanel
			// 
			this.remoteDirPanel.BackColor = System.Drawing.SystemColors.Control;
			this.remoteDirPanel.Controls.Add(this.textBoxRemoteDir);
			this.remoteDirPanel.Controls.Add(this.labelRemoteDir);
			this.remoteDirPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.remoteDirPanel.DockPadding.Top = 4;
			this.remoteDirPanel.Location = new System.Drawing.Point(326, 0);
			this.remoteDirPanel.Name = "remoteDirPanel";
			this.remoteDirPanel.Size = new System.Drawing.Size(367, 22);
			this.remoteDirPanel.TabIndex = 5;
			// 
			// textBoxRemoteDir
			// 
			this.textBoxRemoteDir.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxRemoteDir.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxRemoteDir.Location = new System.Drawing.Point(95, 4);
			this.textBoxRemoteDir.Name = "remoteDir";
			this.textBoxRemoteDir.ReadOnly = true;
			this.textBoxRemoteDir.Size = new System.Drawing.Size(272, 13);
			this.textBoxRemoteDir.TabIndex = 3;
			this.textBoxRemoteDir.TabStop = false;
			this.textBoxRemoteDir.Text = "";
			// 
			// labelRemoteDir
			// 
			this.labelRemoteDir.AutoSize = true;
			this.labelRemoteDir.Dock = System.Windows.Forms.DockStyle.Left;
			this.labelRemoteDir.Location = new System.Drawing.Point(0, 4);
			this.labelRemoteDir.Name = "remoteDirLabel";
			this.labelRemoteDir.Size = new System.Drawing.Size(95, 16);
			this.labelRemoteDir.TabIndex = 2;
			this.labelRemoteDir.Text = "Remote Directory:";
			this.labelRemoteDir.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// directionButton
			// 
			this.directionButton.Dock = System.Windows.Forms.DockStyle.Left;
			this.directionButton.ImageIndex = 0;
			this.directionButton.ImageList = this.buttonImages;
			this.directionButton.Location = new System.Drawing.Point(304, 0);
			this.directionButton.Name = "directionButton";
			this.directionButton.Size = new System.Drawing.Size(22, 22);
			this.directionButton.TabIndex = 9;
			this.directionButton.Click += new System.EventHandler(this.OnChangeDirection);
			// 
			// buttonImages
			// 
			this.buttonImages.ImageSize = new System.Drawing.Size(12, 12);
			this.buttonImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("buttonImages.ImageStream")));
			this.buttonImages.TransparentColor = System.Drawing.Color.White;
			// 
			// localDirPanel
			// 
			this.localDirPanel.BackColor = System.Drawing.SystemColors.Control;
			this.localDirPanel.Controls.Add(this.textBoxLocalDir);
			this.localDirPanel.Controls.Add(this.labelLocalDir);
			this.localDirPanel.Dock = System.Windows.Forms.DockStyle.Left;
			this.localDirPanel.DockPadding.Top = 4;
			this.localDirPanel.Location = new System.Drawing.Point(0, 0);
			this.localDirPanel.Name = "localDirPanel";
			this.localDirPanel.Size = new System.Drawing.Size(304, 22);
			this.localDirPanel.TabIndex = 4;
			// 
			// textBoxLocalDir
			// 
			this.textBoxLocalDir.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxLocalDir.Dock = System.Windows.Forms.DockStyle.Fill;
			this.textBoxLocalDir.Location = new System.Drawing.Point(83, 4);
			this.textBoxLocalDir.Name = "localDir";
			this.textBoxLocalDir.ReadOnly = true;
			this.textBoxLocalDir.Size = new System.Drawing.Size(221, 13);
			this.textBoxLocalDir.TabIndex = 1;
			this.textBoxLocalDir.TabStop = false;
			this.textBoxLocalDir.Text = "";
			// 
			// labelLocalDir
			// 
			this.labelLocalDir.AutoSize = true;
			this.labelLocalDir.Dock = System.Windows.Forms.DockStyle.Left;
			this.labelLocalDir.Location = new System.Drawing.Point(0, 4);
			this.labelLocalDir.Name = "localDirLabel";
			this.labelLocalDir.Size = new System.Drawing.Size(83, 16);
			this.labelLocalDir.TabIndex = 0;
			this.labelLocalDir.Text = "Local Directory:";
			this.labelLocalDir.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelFilter
			// 
			this.labelFilter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelFilter.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelFilter.ForeColor = System.Drawing.Color.Red;
			this.labelFilter.Location = new System.Drawing.Point(0, 0);
			this.labelFilter.Name = "warningLabel";
			this.labelFilter.Size = new System.Drawing.Size(697, 16);
			this.labelFilter.TabIndex = 8;
			this.labelFilter.Text = "FTP Connection property not set";
			this.labelFilter.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelFilter.Visible = false;
			// 
			// fileSystemWatcher
			// 
			this.fileSystemWatcher.EnableRaisingEvents = true;
			this.fileSystemWatcher.NotifyFilter = ((System.IO.NotifyFilters)((((System.IO.NotifyFilters.FileName | System.IO.NotifyFilters.DirectoryName) 
				| System.IO.NotifyFilters.Size) 
				| System.IO.NotifyFilters.LastWrite)));
			this.fileSystemWatcher.SynchronizingObject = this;
			this.fileSystemWatcher.Deleted += new System.IO.FileSystemEventHandler(this.OnFileDeleted);
			this.fileSystemWatcher.Renamed += new System.IO.RenamedEventHandler(this.OnFileRenamed);
			this.fileSystemWatcher.Changed += new System.IO.FileSystemEventHandler(this.OnFileChanged);
			this.fileSystemWatcher.Created += new System.IO.FileSystemEventHandler(this.OnFileCreated);
			// 
			// timer
			// 
			this.timer.Interval = 200;
			this.timer.Tick += new System.EventHandler(this.OnTimerTick);
			// 
			// FTPSynchronizeView
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.itemList);
			this.Controls.Add(this.controlPanel);
			this.Controls.Add(this.labelFilter);
			this.Name = "FTPSynchronizeView";
			this.Size = new System.Drawing.Size(697, 208);
			this.Load += new System.EventHandler(this.OnFTPSynchronizeViewLoad);
			this.controlPanel.ResumeLayout(false);
			this.directionBox.ResumeLayout(false);
			this.remoteDirPanel.ResumeLayout(false);
			this.localDirPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.fileSystemWatcher)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Properties
		/// <summary>
		/// Image for background.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Image BackgroundImage 
		{
			get {return base.BackgroundImage;}
			set {base.BackgroundImage = value;}
		}

		/// <summary>
		/// Controls visibility of column containing selection check-boxes.  This property is ignored is View is not
		/// set to details.
		/// </summary>
		[Description("Determines whether or not check-boxes are displayed.")]
		[DefaultValue(true)]
		[Category("Appearance")]
		public bool CheckBoxes 
		{
			get {return itemList.CheckBoxes;} 
			set {itemList.CheckBoxes = value;}
		}

		/// <summary>
		/// Format to use when displaying dates.  This must be a pattern string for System.DateTime.
		/// </summary>
		[Description("Format of all dates displayed.")]
		[DefaultValue("g")]
		[Category("Appearance")]
		public string DateFormat 
		{
			get {return this.dateFormat;}
			set {this.dateFormat = value;}
		}

		/// <summary>
		/// Enables or disables highlighting of complete rows.
		/// </summary>
		[Description("Determines whether full rows are selectable (true) or just the file-name (false).")]
		[DefaultValue(false)]
		[Category("Appearance")]
		public bool FullRowSelect 
		{
			get {return itemList.FullRowSelect;} 
			set {itemList.FullRowSelect = value;}
		}

		/// <summary>
		/// Enables or disables display of lines between items and subitems. This property is only enabled
		/// when using details view mode. 
		/// </summary>
		[Description("Displays lines around items when View=Details.")]
		[DefaultValue(false)]
		[Category("Appearance")]
		public bool GridLines 
		{
			get {return itemList.GridLines;} 
			set {itemList.GridLines = value;}
		}

		/// <summary>
		/// Background color of the file-list.
		/// </summary>
		[Description("Background color of the file-list.")]
		[Category("Appearance")]
		public Color ListBackColor 
		{
			get {return itemList.BackColor;} 
			set {itemList.BackColor = value;}
		}

		/// <summary>
		/// This property is not relevant for this class.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override string Text 
		{
			get {return base.Text;}
			set 
			{
				base.Text = value;
				this.itemList.Text = value;
			}
		}


		/// <summary>
		/// Sets the user-action required to select a file.
		/// </summary>
		[Description("Determines the user-action required to select a file.")]
		[DefaultValue(System.Windows.Forms.ItemActivation.Standard)]
		[Category("Behavior")]
		public System.Windows.Forms.ItemActivation Activation 
		{
			get {return itemList.Activation;} 
			set {itemList.Activation = value;}
		}

		/// <summary>
		/// Controls whether the user can reorder columns by dragging and dropping column headers.
		/// </summary>
		[Description("Determines whether or not the user is allowed to reorder columns.")]
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool AllowColumnReorder 
		{
			get {return itemList.AllowColumnReorder;} 
			set {itemList.AllowColumnReorder = value;}
		}

		/// <summary>
		/// Setting AllowDrop to true has no effect as dropping of items is not supported.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool AllowDrop 
		{
			get {return false;}
			set {}
		}

		/// <summary>
		/// FTP connection to use for FTP operations.
		/// </summary>
		[Editor(typeof(ConnectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Description("FTP connection to use for FTP operations.")]
		[DefaultValue(null)]
		[Category("Behavior")]
		public override ExFTPConnection Connection 
		{
			get {return base.Connection;}
			set
			{
				// Setting the same connection again returns early so its handlers are not attached
				// twice.
				if (base.Connection == value) return;

				// At design time no handlers are attached, so the designer never reacts to
				// connection events.
				if (!DesignMode)
				{
					// Handlers are removed while base.Connection still holds the old connection,
					// because RemoveEventHandlers reads the property.
					if (base.Connection != null) 
					{
						RemoveEventHandlers();
					}
					if (value != null) 
					{
						AddEventHandlers(value);
					}
				}

				base.Connection = value;

				if (DesignMode)
				{

					labelFilter.Visible = (base.Connection == null);
					labelFilter.BringToFront(); 
				}

				if (base.Connection != null) 
				{
					base.Connection.ParentControl = this;
					textBoxLocalDir.Text = 
						base.Connection.LocalDirectory != null ?
						base.Connection.LocalDirectory : "";
				}
			}
		}

		/// <summary>
		/// Header display-style when view is details.
		/// </summary>
		[Description("Style of headers used when View=Details.")]
		[DefaultValue(ColumnHeaderStyle.Clickable)]
		[Category("Behavior")]
		public ColumnHeaderStyle HeaderStyle 
		{
			get {return itemList.HeaderStyle;} 
			set {itemList.HeaderStyle = value;}
		}

		/// <summary>
		/// Enables or disables highlighting of selected files when this control does not have focus.
		/// </summary>
		[Description("Determines whether highlighting is removed when the control loses focus.")]
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool HideSelection 
		{
			get {return itemList.HideSelection;} 
			set {itemList.HideSelection = value;}
		}

		/// <summary>
		/// Enables or disables files to be selected by hovering with mouse.
		/// </summary>
		[Description("Determines whether or not files may be selected by hovering over them with the mouse.")]
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool HoverSelection 
		{
			get {return itemList.HoverSelection;} 
			set {itemList.HoverSelection = value;}
		}

		/// <summary>
		/// Allows selection of multiple files.
		/// </summary>
		[Description("Determines whether or not multiple files may be selected.")]
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool MultiSelect 
		{
			get {return itemList.MultiSelect;} 
			set {itemList.MultiSelect = value;}
		}

		/// <summary>
		/// If set, scroll-bars are displayed.
		/// </summary>
		[Description("Determines whether or not scroll-bars will be displayed.")]
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool Scrollable 
		{
			get {return itemList.Scrollable;} 
			set {itemList.Scrollable = value;}
		}

		/// <summary>
		/// Collection of currently-selected files.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ListView.SelectedIndexCollection SelectedIndices 
		{
			get {return itemList.SelectedIndices;}
		}

		/// <summary>
		/// Controls visibility of the control-panel.
		/// </summary>
		[Description("Should controls be shown.")]
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool ShowControlPanel 
		{
			get {return controlPanel.Visible;} 
			set {controlPanel.Visible = value;}
		}

		/// <summary>
		/// Controls visibility of the direction button.
		/// </summary>
		[Description("Controls visibility of the direction button.")]
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool ShowDirectionButton 
		{
			get {return directionButton.Visible;} 
			set {directionButton.Visible = value;}
		}

		/// <summary>
		/// Controls visibility of the synchronize button.
		/// </summary>
		[Description("Controls visibility of the synchronize button.")]
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool ShowSynchronizeButton 
		{
			get {return sync.Visible;} 
			set {sync.Visible = value;}
		}

		/// <summary>
		/// Sorting order for the list.
		/// </summary>
		[Description("Order in which files should be sorted.")]
		[DefaultValue(System.Windows.Forms.SortOrder.Ascending)]
		[Category("Behavior")]
		public System.Windows.Forms.SortOrder Sorting 
		{
			get {return itemList.Sorting;} 
			set {itemList.Sorting = value;}
		}

		/// <summary>
		/// Text used to display information to users.
		/// </summary>
		[Description("Messages displayed to users.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		[Category("Behavior")]
		public Messages UserMessages 
		{
			get {return userMessages;}
		}

		/// <summary>
		/// Specifies whether the direction of synchronization is up or down.
		/// </summary>
		[Description("Controls the direction of synchronization.")]
		[DefaultValue(TransferDirection.UPLOAD)]
		[Category("Synchronization")]
		public TransferDirection Direction 
		{
			get {return direction;}
			set 
			{
				if (direction != value)
				{
					direction = value;
					// The list is rebuilt at once only with real-time updates; otherwise it keeps
					// the old actions until the next comparison.
					if (realTimeUpdate) 
					{
						CompareFileLists();
					}
					// Image index 1 shows upload and 0 shows download, matching the constructor.
					directionButton.ImageIndex = value == TransferDirection.UPLOAD ? 1 : 0; 
				}
			}
		}

		/// <summary>
		/// Indicate whether case is important when matching file-names.
		/// </summary>
		[Description("Determines whether or not case is ignored when matching file-names.")]
		[DefaultValue(true)]
		[Category("Synchronization")]
		public bool IgnoreCase 
		{
			get {return ignoreCase;}
			set 
			{
				if (IgnoreCase != value) 
				{
					// recreate regexps
					if (fileNameRegExps != null)
						fileNameRegExps = RestructureRegExps(fileNameFilter, filterType, value);
					ignoreCase = value;
					if (realTimeUpdate) CompareFileLists();
				}
			}
		}

		/// <summary>
		/// Controls whether regular-expressions should be matched or excluded.
		/// </summary>
		[Description("Controls whether the filter is an inclusion-filter or an exclusion-filter.")]
		[DefaultValue(false)]
		[Category("Synchronization")]
		public bool ExcludeFilesInFilter 
		{
			get {return excludeFilesInFilter;}
			set 
			{
				if (ExcludeFilesInFilter != value) 
				{
					excludeFilesInFilter = value;
					if (realTimeUpdate) CompareFileLists();
				}
			}
		}

		/// <summary>
		/// Indicate whether FileNameFilter is a wildcard or regular-expression.
		/// </summary>
		[Description("Controls whether the FileNameFilter should be interpreted as a wildcard string or a regular expression.")]
		[DefaultValue(FTPFilterType.Wildcard)]
		[Category("Synchronization")]
		public FTPFilterType FilterType 
		{
			get {return filterType;}
			set 
			{
				if (FilterType != value) 
				{
					// recreate regexps
					if (fileNameRegExps != null)
						fileNameRegExps = RestructureRegExps(fileNameFilter, value, ignoreCase);
					filterType = value;
					if (realTimeUpdate) CompareFileLists();
				}
			}
		}

		/// <summary>
		/// Wildcard filter applied to files to be displayed.
		/// </summary>
		[Description("Comma-separated list of wildcard or regular expressions determining which files are displayed.")]
		[DefaultValue(null)]
		[Category("Synchronization")]
		public string FileNameFilter 
		{
			get {return fileNameFilter;}
			set 
			{
				if (FileNameFilter != value) 
				{
					// A blank or whitespace-only filter clears the regexes so that every file
					// passes.
					if (value != null && value.Trim() != "")
					{
						// create regexps
						fileNameRegExps = RestructureRegExps (
							value,
							filterType,
							ignoreCase);
					}
					else
					{
						fileNameRegExps = null;
					}
					fileNameFilter = value;
					if (realTimeUpdate) CompareFileLists();
				}
			}
		}

		/// <summary>
		/// Controls whether the last-modified dates of the 2 file-sets should be compared
		/// when determining if 2 files are the same.
		/// </summary>
		[Description("Controls whether or not dates are taken into consideration when performing file comparisons.")]
		[DefaultValue(false)]
		[Category("Synchronization")]
		public bool IgnoreDate 
		{
			get {return ignoreDate;}
			set 
			{
				if (IgnoreDate != value) 
				{
					ignoreDate = value;
					if (realTimeUpdate) CompareFileLists();
				}
			}
		}

		/// <summary>
		/// Controls whether files which are not present on the target file-system should be transfered.
		/// </summary>
		[Description("If TransferNewOnly is set then only files that do not exist on the target file-system will be considered.")]
		[DefaultValue(false)]
		[Category("Synchronization")]
		public bool TransferNewOnly 
		{
			get {return transferNewOnly;}
			set 
			{
				if (TransferNewOnly != value) 
				{
					transferNewOnly = value;
					if (realTimeUpdate) CompareFileLists();
				}
			}
		}

		/// <summary>
		/// Controls whether files which are present only on the source file-system should be affected.
		/// </summary>
		[Description("If TransferMatchingOnly is set then only files that exist both on the source and target file-systems will be considered.")]
		[DefaultValue(false)]
		[Category("Synchronization")]
		public bool TransferMatchingOnly 
		{
			get {return transferMatchingOnly;}
			set 
			{
				if (TransferMatchingOnly != value) 
				{
					transferMatchingOnly = value;
					if (realTimeUpdate) CompareFileLists();
				}
			}
		}

		/// <summary>
		/// Controls whether files which are present only on the target file-system should be deleted.
		/// </summary>
		[Description("When set, this flag will advise that if a file exists on the target but not on the source then that file should be deleted.")]
		[DefaultValue(false)]
		[Category("Synchronization")]
		public bool DeleteIfSourceAbsent 
		{
			get {return deleteIfSourceAbsent;}
			set 
			{
				if (DeleteIfSourceAbsent != value) 
				{
					deleteIfSourceAbsent = value;
					if (realTimeUpdate) CompareFileLists();
				}
			}
		}

		  
		/// <summary>
		/// Causes FTPSynchronizeVIew to listen to FTP events and update itself in real-time.
		/// </summary>
		[Description("Causes FTPSynchronizeView to be updated automatically when its FTP connection notified of changes.")]
		[DefaultValue(true)]
		[Category("Synchronization")]
		public bool RealTimeUpdate 
		{
			get {return realTimeUpdate;}
			set 
			{
				if (RealTimeUpdate != value) 
				{
					realTimeUpdate = value;
				}
			}
		}

		/// <summary>
		/// Prevents files which are up-to-date to be excluded from the view.
		/// </summary>
		[Description("Prevents files which are up-to-date to be excluded from the list.")]
		[DefaultValue(false)]
		[Category("Synchronization")]
		public bool HideNoAction 
		{
			get {return hideNoAction;}
			set 
			{
				if (HideNoAction != value) 
				{
					hideNoAction = value;
					if (realTimeUpdate) CompareFileLists();
				}
			}
		}

		/// <summary>
		/// Causes the local date to be set to the same as the remote date after a file has been downloaded.
		/// </summary>
		[Description("Causes the local date to be set to that of the remote file after download.")]
		[DefaultValue(false)]
		[Category("Synchronization")]
		public bool SyncLocalDateAfterDownload 
		{
			get {return syncLocalDateAfterDownload;}
			set {syncLocalDateAfterDownload = value;}
		}

		/// <summary>
		/// Item representing local file-name.
		/// </summary>
		[Description("File-name column.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Components")]
		public System.Windows.Forms.ColumnHeader ColumnFileName 
		{
			get {return columnFileName;}
		}

		/// <summary>
		/// Column containing match-item.
		/// </summary>
		[Description("Match column.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Components")]
		public System.Windows.Forms.ColumnHeader ColumnMatch 
		{
			get {return columnMatch;}
		}

		/// <summary>
		/// Column containing action-instruction.
		/// </summary>
		[Description("Action column.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Components")]
		public System.Windows.Forms.ColumnHeader ColumnAction 
		{
			get {return columnAction;}
		}

		/// <summary>
		/// Item representing local file last-modified date.
		/// </summary>
		[Description("Local date column.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Components")]
		public System.Windows.Forms.ColumnHeader ColumnLocalDate 
		{
			get {return columnLocalDate;}
		}

		/// <summary>
		/// Item representing remote file last modified date.
		/// </summary>
		[Description("Remote date column.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Components")]
		public System.Windows.Forms.ColumnHeader ColumnRemoteDate 
		{
			get {return columnRemoteDate;}
		}

		/// <summary>
		/// Item representing local file size.
		/// </summary>
		[Description("Local size column.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Components")]
		public System.Windows.Forms.ColumnHeader ColumnLocalSize 
		{
			get {return columnLocalSize;}
		}

		/// <summary>
		/// Item representing remote file-size.
		/// </summary>
		[Description("Remote size column.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Components")]
		public System.Windows.Forms.ColumnHeader ColumnRemoteSize 
		{
			get {return columnRemoteSize;}
		}

		/// <summary>
		/// Label next to local directory.
		/// </summary>
		[Description("Label next to the local directory.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Components")]
		public System.Windows.Forms.Label LocalDirLabel 
		{
			get {return labelLocalDir;}
		}

		/// <summary>
		/// TextBox displaying the current local-directory.
		/// </summary>
		[Description("Text-box which displays the local directory.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Components")]
		public System.Windows.Forms.TextBox LocalDirTextBox 
		{
			get {return textBoxLocalDir;}
		}

		/// <summary>
		/// Label next to remote-directory.
		/// </summary>
		[Description("Label next to the remote directory.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Components")]
		public System.Windows.Forms.Label RemoteDirLabel 
		{
			get {return labelRemoteDir;}
		}

		/// <summary>
		/// TextBox displaying the current remote-directory.
		/// </summary>
		[Description("Text-box which displays the remote directory.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Components")]
		public System.Windows.Forms.TextBox RemoteDirTextBox 
		{
			get {return textBoxRemoteDir;}
		}


		/// <summary>
		/// Button which sets the direction.
		/// </summary>
		[Description("Button which controls the direction.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Components")]
		public Button DirectionButton 
		{
			get {return directionButton;}
		}

		/// <summary>
		/// Button which begins synchronization.
		/// </summary>
		[Description("Button which triggers synchronization.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Components")]
		public System.Windows.Forms.Button SynchronizeButton 
		{
			get {return sync;}
		}

		/// <summary>
		/// Collection of checked-file indices.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ListView.CheckedIndexCollection CheckedIndices 
		{
			get {return itemList.CheckedIndices;}
		}
		/// <summary>
		/// Collection of checked-files.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ListView.CheckedListViewItemCollection CheckedItems 
		{
			get {return itemList.CheckedItems;}
		}


		/// <summary>
		/// Collection of column-headers.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ListView.ColumnHeaderCollection Columns 
		{
			get {return itemList.Columns;}
		}
		/// <summary>
		/// Collection of file-list items.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ListView.ListViewItemCollection Items 
		{
			get {return itemList.Items;}
		}

		/// <summary>
		/// Item comparer object.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Collections.IComparer ListViewItemSorter 
		{
			get {return itemList.ListViewItemSorter;}
			set {itemList.ListViewItemSorter = value;}
		}

		/// <summary>
		/// Item displayed at top of the list.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ListViewItem TopItem 
		{
			get {return itemList.TopItem;}
		}
		#endregion

		#region Events
		/// <summary>
		/// File comparison event.
		/// </summary>
		[Description("Called when two files need to be compared.  Allows developer to override the default file-comparison algorithm.")]
		[Category("Synchronization")]
		public event FTPCompareEventHandler CompareFiles;
		/// <summary>
		/// Pre-synchronization event.
		/// </summary>
		[Description("Occurs immediately before synchronization is about to begin.")]
		[Category("Synchronization")]
		public event CancelEventHandler Synchronizing;
		/// <summary>
		/// Post-synchronization event.
		/// </summary>
		[Description("Occurs when synchronization is complete.")]
		[Category("Synchronization")]
		public event System.EventHandler Synchronized;
		/// <summary>
		/// File-item selection changed event.
		/// </summary>
		[Description("Occurs when an item in the list is clicked.")]
		[Category("Action")]
		public event FTPSyncItemClickEventHandler ItemClick;
		/// <summary>
		/// Event occurs when a file-item is selected.
		/// </summary>
		[Description("Occurs when the selected index has been changed.")]
		[Category("Behavior")]
		public event System.EventHandler SelectedIndexChanged 
		{
			add {itemList.SelectedIndexChanged += value;}
			remove {itemList.SelectedIndexChanged -= value;}
		}
	
		/// <summary>
		/// File-item check state changed event.
		/// </summary>
		[Description("Occurs when the check state of an item changes.")]
		[Category("Behavior")]
		public event System.Windows.Forms.ItemCheckEventHandler ItemCheck 
		{
			add {itemList.ItemCheck += value;}
			remove {itemList.ItemCheck -= value;}
		}
	
		/// <summary>
		/// File-item checked state has been changed event.
		/// </summary>
		[Description("Occurs when the checked state of an item changes.")]
		[Category("Behavior")]
		public event System.Windows.Forms.ItemCheckedEventHandler ItemChecked 
		{
			add {itemList.ItemChecked += value;}
			remove {itemList.ItemChecked -= value;}
		}
		#endregion

		#region Event Handling
		private void OnFTPSynchronizeViewLoad(object sender, System.EventArgs e)
		{
			// If in design mode, find an FTP client in the container and automatically link with it
			if (DesignMode)
			{
				// Only the first ExFTPConnection found in the container is linked, and only when
				// none is set.
				if (Container != null && Connection == null)
				{
					foreach (object obj in Container.Components)
					{
						if (obj is ExFTPConnection)
						{
							Connection = (ExFTPConnection) obj;
							break;
						}
					}
				}
				this.labelFilter.Visible = (base.Connection == null);
				this.labelFilter.BringToFront(); 
			}
			else
			{
				// At run time this dereferences Connection, so a connection must be assigned
				// before the control loads.
				itemList.Enabled = Connection.IsConnected;
			}
		}

		private void OnControlPanelResize(object sender, System.EventArgs e)
		{
			int width = controlPanel.Width - directionButton.Width;
			if (sync.Visible) 
			{
				width -= sync.Width;
			}

			// The local panel takes half the width left after the direction button and, when
			// visible, the sync button.
			localDirPanel.Width = width / 2;
		}

		/// <summary>
		/// ItemCheck fires before the check state changes, so the button state is read later from
		/// the timer tick instead of here.
		/// </summary>
		private void OnItemListItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			this.timer.Stop();
			this.timer.Start();
		}

		private void OnItemListResize(object sender, System.EventArgs e)
		{
			int width = 0;
			for (int i=1; i < itemList.Columns.Count; ++i)
				width += itemList.Columns[i].Width;
			if (itemList.Columns.Count > 0)
				itemList.Columns[0].Width = itemList.ClientRectangle.Width - width - 17;
		}

		private void OnTimerTick(object sender, System.EventArgs e)
		{
			this.timer.Stop();
			// Synchronize is enabled only while at least one row is ticked.
			sync.Enabled = itemList.CheckedItems.Count > 0;
		}

		private void OnSynchronize(object sender, System.EventArgs args)
		{
			Synchronize();
		}

		private void OnChangeDirection(object sender, System.EventArgs args)
		{
			if (Direction == TransferDirection.DOWNLOAD) 
			{
				Direction = TransferDirection.UPLOAD;
			} 
			else 
			{
				Direction = TransferDirection.DOWNLOAD;
			}
		}

		private void OnItemListColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			((ItemComparer)itemList.ListViewItemSorter).SetSortColumn(
				(ItemComparer.SortColumn)e.Column);
			itemList.Sort();
		}

		private void OnConnected(object sender, FTPConnectionEventArgs e)
		{
			itemList.Enabled = e.IsConnected;
		}

		private void OnClosed(object sender, FTPConnectionEventArgs e)
		{
			itemList.Enabled = e.IsConnected;
			itemList.Items.Clear();
		}

		private void OnLocalDirectoryChanged(object sender, FTPDirectoryEventArgs e)
		{
			if (this.realTimeUpdate)
			{
				textBoxLocalDir.Text = 
					e.NewDirectory != null ?
					e.NewDirectory : "";
				CompareFileLists();
			}
		}

		private void OnServerDirectoryChanged(object sender, FTPDirectoryEventArgs e)
		{
			if (this.realTimeUpdate)
			{
				textBoxRemoteDir.Text = 
					e.NewDirectory != null ?
					e.NewDirectory : "";
			}
		}

		private void OnLocalDirectoryChanging(object sender, FTPDirectoryEventArgs e)
		{
			if (this.realTimeUpdate)
			{
				textBoxLocalDir.Text = 
					e.NewDirectory != null ?
					e.NewDirectory : "";
				// Items are cleared before the change so rows from the old directory are not left
				// alongside the new path.
				itemList.Items.Clear();
			}
		}

		private void OnServerDirectoryChanging(object sender, FTPDirectoryEventArgs e)
		{
			if (this.realTimeUpdate)
			{
				textBoxRemoteDir.Text = 
					e.NewDirectory != null ?
					e.NewDirectory : "";
				itemList.Items.Clear();
			}
		}

		private void OnDirectoryListed(object sender, FTPDirectoryListEventArgs e)
		{
			if (this.realTimeUpdate) 
			{
				this.remoteFileList = e.FileInfos;
				CompareFileLists();
			}
		}

		private void OnUploaded(object sender, FTPFileTransferEventArgs e)
		{
			if (this.realTimeUpdate) 
			{
				// Need to get file-date from server after upload
				string serverDir = Connection.ServerDirectory +
					(!Connection.ServerDirectory.EndsWith("/") ? "/" : "");
				string transferDir = e.RemoteDirectory +
					(!e.RemoteDirectory.EndsWith("/") ? "/" : "");
				// The write time is fetched only when the upload went to the directory shown,
				// since other directories are not in remoteFileList.
				if (serverDir == transferDir)
				{
					Connection.BeginGetLastWriteTime(
						e.RemotePath, new AsyncCallback(OnLastWriteTime), e.RemoteFileName);
				}
			}
		}

		private void OnDownloaded(object sender, FTPFileTransferEventArgs e)
		{
			if (this.realTimeUpdate) 
			{
				// Download supplies file-date so set local file-date
				if (this.remoteFileList != null && this.syncLocalDateAfterDownload)
				{
					foreach (FTPFile file in this.remoteFileList)
					{
						// Matching is by name against the cached remote listing, and the local
						// write time is copied from the listed remote date.
						if (file.Name == e.LocalFile)
						{
							FileInfo localFile = new FileInfo(e.LocalPath);
							localFile.LastWriteTime = file.LastModified;
							break;
						}
					}
				}
				CompareFileLists();
			}
		}

		private void OnDeleted(object sender, FTPFileTransferEventArgs e)
		{
			if (this.realTimeUpdate)
			{
				if (this.remoteFileList != null) 
				{
					foreach (FTPFile file in this.remoteFileList)
					{
						if (file.Name == e.RemoteFile)
						{
							// Remove file from list
							ArrayList list = new ArrayList(this.remoteFileList);
							list.Remove(file);
							// Removing the entry from the cached listing avoids a new server
							// listing just to drop the deleted file.
							this.remoteFileList = (FTPFile[]) list.ToArray(typeof(FTPFile));

							// Do comparison
							CompareFileLists();

							break;
						}
					}
				}
			}
		}

		private void OnRemoteFileRenamed(object sender, FTPFileRenameEventArgs e)
		{
			// Cancelled renames are ignored so the cached listing keeps the name the server still
			// has.
			if (this.realTimeUpdate && this.remoteFileList != null && !e.Cancel)
			{
				foreach (FTPFile file in this.remoteFileList) 
				{
					if (file.Name == e.OldFileName)
					{
						// Rename entry in remote-list
						file.Name = e.NewFileName;

						// Do comparison
						CompareFileLists();

						break;
					}
				}
			}
		}

		private void OnFileChanged(object sender, FileSystemEventArgs e)
		{
			try 
			{
				if (this.realTimeUpdate && this.remoteFileList != null)
					CompareFileLists();
			}
			catch (Exception ex)
			{
				LOG.Error(ex);
			}
		}

		private void OnFileCreated(object sender, FileSystemEventArgs e)
		{
			try 
			{
				if (this.realTimeUpdate && this.remoteFileList != null)
					CompareFileLists();
			}
			catch (Exception ex)
			{
				LOG.Error(ex);
			}
		}

		private void OnFileDeleted(object sender, FileSystemEventArgs e)
		{
			try 
			{
				if (this.realTimeUpdate && this.remoteFileList != null)
					CompareFileLists();
			}
			catch (Exception ex)
			{
				LOG.Error(ex);
			}
		}

		private void OnFileRenamed(object sender, RenamedEventArgs e)
		{
			try 
			{
				if (this.realTimeUpdate && this.remoteFileList != null) 
					CompareFileLists();
			}
			catch (Exception ex)
			{
				LOG.Error(ex);
			}
		}
		#endregion

		/// <summary>
		/// Returns the FTPSynchronizeViewItem at the specified coordinates. 
		/// </summary>
		/// <param name="x">The x-coordinate (in client coordinates) of the item to retrieve. </param>
		/// <param name="y">The y-coordinate (in client coordinates) of the item to retrieve.  </param>
		/// <returns>The node at the specified point, or null if no node is found at that location. </returns>
		public FTPSynchronizeViewItem GetItemAt(int x, int y)
		{
			// Coordinates are given relative to this control and converted into the inner list's
			// client space.
			Point pos = itemList.PointToClient (this.PointToScreen (new Point (x, y)));
			return (FTPSynchronizeViewItem) itemList.GetItemAt (pos.X, pos.Y);
		}

		/// <summary>
		/// Retrieves the size and location of the specified file.
		/// </summary>
		/// <param name="index">Index of file whose size and location is to be retreived.</param>
		/// <returns>Bounding-box of the file.</returns>
		public System.Drawing.Rectangle GetItemRect (int index)
		{
			// Indexes outside 0 to Count-1 throw before the list is queried.
			if (index < 0 || index >= itemList.Items.Count)
				throw new System.IndexOutOfRangeException();

			Rectangle r = itemList.GetItemRect (index);
			Point p = itemList.PointToScreen (r.Location);
			return new Rectangle (this.PointToClient (p), r.Size);
		}

		/// <summary>
		/// Retrieves the local and remote file-lists and performs a file-system synchronization.
		/// </summary>
		public void RefreshList()
		{
			// Results arrive in OnDirectoryList on the connection's callback.
			Connection.BeginGetFileInfos(new AsyncCallback(OnDirectoryList), null);
		}

		/// <summary>
		/// Performs upload/download operations to synchronize the local and remote file sets.
		/// </summary>
		public void Synchronize()
		{
			if (Synchronizing != null)
			{
				CancelEventArgs args = new CancelEventArgs(false);
				Synchronizing (this, args);
				if (args.Cancel) return;
			}
			itemList.Enabled = false;
			sync.Enabled = false;
			lastPair = null;
			// Loop through all checked items
			foreach (FTPSynchronizeViewItem item in itemList.CheckedItems) 
			{
				FTPFileSyncPair pair = item.SyncPair;
				// Pair names start with "/", and Path.Combine returns the second argument when it
				// is rooted.
				string localFile = Path.Combine(Connection.LocalDirectory, pair.Name);
				string remoteFile = Connection.ServerDirectory +
					(!Connection.ServerDirectory.EndsWith("/") ? "/" : "") + pair.Name;
				// A pair whose combined path resolves outside the local directory is skipped, so a
				// name such as "../x" never reaches the transfer or delete calls.
				if (!IsInLocalDirectory(localFile))
				{
					LOG.Debug("Skipping file outside local directory: " + pair.Name);
					continue;
				}
				// The stored action is used instead of the item's display state; AddItem records
				// it after any CompareFiles override.
				switch ((FTPSyncAction)actions[pair])
				{
					case FTPSyncAction.Delete:
						// A Delete action with no local file means the remote side is the target;
						// otherwise the local file is deleted at once, on the UI thread.
						if (pair.LocalFile == null)
						{
							Connection.BeginDeleteFile(remoteFile,
								new AsyncCallback(OnProtocolCompleted), pair);
							// Only the pair of the last asynchronous operation started is
							// remembered; its completion alone re-enables the controls and raises
							// Synchronized.
							lastPair = pair;
						}
						else
						{
							File.Delete(localFile);
						}
						break;
					case FTPSyncAction.Download:
						Connection.BeginDownloadFile(localFile, remoteFile,
							new AsyncCallback(OnProtocolCompleted), pair);
						lastPair = pair;
						break;
					case FTPSyncAction.Upload:
						Connection.BeginUploadFile(localFile, remoteFile,
							new AsyncCallback(OnProtocolCompleted), pair);
						lastPair = pair;
						break;
					default:
						break;
				}
			}
			// No asynchronous operation was started, so nothing will re-enable the controls
			if (lastPair == null)
			{
				itemList.Enabled = true;
				sync.Enabled = true;
			}
		}
		private bool IsInLocalDirectory(string path)
		{
			string dir = Connection.LocalDirectory;
			// An empty or null local directory is treated as the current working directory.
			string baseDir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "." : dir);
			if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
				baseDir += Path.DirectorySeparatorChar;
			// The trailing separator keeps a sibling such as "C:\data2" from matching base
			// "C:\data"; the comparison ignores case as Windows paths do.
			return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Inserts the specified items into the list.
		/// </summary>
		/// <param name="syncPairs">File-set definitions to insert.</param>
		protected virtual void AddItems(FTPFileSyncPair[] syncPairs)
		{
			actions.Clear();
			foreach (FTPFileSyncPair syncPair in syncPairs) 
			{
				AddItem(syncPair);
			}
		}

		/// <summary>
		/// Inserts the specified item into the list.
		/// </summary>
		/// <param name="syncPair">File-set definition to insert.</param>
		protected virtual void AddItem(FTPFileSyncPair syncPair)
		{
			string match = GetDefaultMatch(syncPair.LocalFile, syncPair.RemoteFile);
			FTPSyncAction action = GetDefaultAction(syncPair.LocalFile, syncPair.RemoteFile);
			// Hidden rows are filtered on the default action, before CompareFiles can change it,
			// so a handler cannot bring back a row hidden here.
			if (hideNoAction && action == FTPSyncAction.None) return;
			if (CompareFiles != null)
			{
				FTPCompareEventArgs e = new FTPCompareEventArgs(syncPair, action, match);
				CompareFiles(this, e);
				action = e.Action;
				match = e.Match;
			}
			FTPSynchronizeViewItem item = new FTPSynchronizeViewItem();
			item.SetDateFormat (dateFormat);
			item.SetMessages (userMessages);
			item.SyncPair = syncPair;
			// Rows that need work start ticked, so Synchronize acts on them unless the user
			// unticks them.
			item.Checked = action != FTPSyncAction.None;
			item.Match = match;
			item.Action = action;
			itemList.Items.Add(item);
			// actions is keyed by pair instance; AddItems clears it on every rebuild, so stale
			// pairs from an older list never stay in it.
			actions[syncPair] = action;
		}
		/// <summary>
		/// Returns the default sync-action for the specified file pair
		/// </summary>
		/// <param name="localFile">Local-file</param>
		/// <param name="remoteFile">Remote-file</param>
		/// <returns>Appropriate action for transforming the remote file to match the local file
		/// or vice-versa.</returns>
		protected virtual FTPSyncAction GetDefaultAction(FTPFile localFile, FTPFile remoteFile)
		{
			// In UPLOAD the local file is the source and the remote the target; in DOWNLOAD the
			// roles swap.
			FTPFile source = (direction == TransferDirection.UPLOAD ? localFile : remoteFile);
			FTPFile target = (direction == TransferDirection.DOWNLOAD ? localFile : remoteFile);

			bool srcNull = (source == null);
			bool tgtNull = (target == null);

			bool srcNewer = !srcNull && !tgtNull && CompareDates (source.LastModified, target.LastModified) > 0;
			bool dateSame = !srcNull && !tgtNull && CompareDates (source.LastModified, target.LastModified) == 0;
			bool sizeDifferent = !srcNull && !tgtNull && source.Size != target.Size;
			FTPSyncAction transferAction = direction == TransferDirection.UPLOAD ?
				FTPSyncAction.Upload : FTPSyncAction.Download;

			// Target-only files are deleted only when DeleteIfSourceAbsent is set.
			if (srcNull && !tgtNull)
			{
				return DeleteIfSourceAbsent ? FTPSyncAction.Delete : FTPSyncAction.None;
			} 
			else if (!srcNull) 
			{
				if (tgtNull) 
				{
					// Source-only files are transferred unless TransferMatchingOnly limits the
					// work to files present on both sides.
					return TransferMatchingOnly ? FTPSyncAction.None : transferAction;
				}
			}

			// Past this point both files exist, so TransferNewOnly leaves every matched pair
			// alone.
			if (TransferNewOnly)
			{
				return FTPSyncAction.None;
			}
			else if (ignoreDate)
			{
				return sizeDifferent ? transferAction : FTPSyncAction.None;
			}
			else if (srcNewer)
			{
				return transferAction;
			}
			else if (dateSame)
			{
				// Same timestamp but different size still counts as a change, e.g. both dated
				// 10:15 with sizes 1200 and 1180 gives a transfer.
				return sizeDifferent ? transferAction : FTPSyncAction.None;
			}
			
			return FTPSyncAction.None;
		}
		/// <summary>
		/// Returns the default match text for the specified file pair.
		/// </summary>
		/// <param name="localFile">Local file to compare</param>
		/// <param name="remoteFile">Remote file to compare</param>
		/// <returns>Textual description of the difference between the 2 files.</returns>
		protected virtual string GetDefaultMatch(FTPFile localFile, FTPFile remoteFile)
		{
			if (localFile == null)
			{
				return userMessages.TextLocalMissing;
			}
			else if (remoteFile == null)
			{
				return userMessages.TextRemoteMissing;
			}
			else if (!ignoreDate && CompareDates(localFile.LastModified, remoteFile.LastModified) < 0)
			{
				return userMessages.TextRemoteNewer;
			}
			else if (!ignoreDate && CompareDates(localFile.LastModified, remoteFile.LastModified) > 0)
			{
				return userMessages.TextLocalNewer;
			}
			else if (localFile.Size > remoteFile.Size)
			{
				return userMessages.TextLocalBigger;
			}
			else if (localFile.Size < remoteFile.Size)
			{
				return userMessages.TextRemoteBigger;
			}
			return userMessages.TextSameSizeDate;
		}

		private void OnDirectoryList(IAsyncResult result)
		{
			try {
				// Errors from listing are discarded, leaving the previous remoteFileList and items
				// unchanged.
				remoteFileList = Connection.EndGetFileInfos(result);
				CompareFileLists();
			} 
			catch (Exception)
			{
			} 
		}

		private void OnLastWriteTime(IAsyncResult result)
		{
			try {
				string file = (string) result.AsyncState;
				DateTime lastWriteTime = 
					Connection.EndGetLastWriteTime(result);
				// Only an entry already in the cached listing is updated; a newly uploaded file
				// missing from it is not added here.
				if (remoteFileList != null)
				{
					foreach (FTPFile listFile in remoteFileList)
					{
						if (listFile.Name == file)
						{
							// The server time arrives corrected by the connection's time difference,
							// so it can be compared with local times.
							listFile.LastModified = lastWriteTime;
							CompareFileLists();
							break;
						}
					}
				}
			} 
			catch (Exception)
			{
			}
		}

		private void OnProtocolCompleted(IAsyncResult result)
		{
			// Completions for earlier pairs are ignored; this relies on the last operation started
			// finishing last.
			if (result.AsyncState == lastPair)
			{
				lastPair = null;
				if (Synchronized != null) Synchronized (
					this, new System.EventArgs ());
	
				itemList.Enabled = true;
				sync.Enabled = true;
			}
		}

		private void AddEventHandlers(ExFTPConnection connection) 
		{
			LOG.Debug("Adding event-handlers to " +
				(this.ParentForm != null? this.ParentForm.Name: "?") +
				"." + this.Name + " for connection " + connection.ToString());

			connection.Connected += new FTPConnectionEventHandler(this.OnConnected);
			connection.Closed += new FTPConnectionEventHandler(this.OnClosed);
			connection.LocalDirectoryChanged += 
				new FTPDirectoryEventHandler(this.OnLocalDirectoryChanged);
			connection.ServerDirectoryChanged += 
				new FTPDirectoryEventHandler(this.OnServerDirectoryChanged);
			connection.LocalDirectoryChanging += 
				new FTPDirectoryEventHandler(this.OnLocalDirectoryChanging);
			connection.ServerDirectoryChanging += 
				new FTPDirectoryEventHandler(this.OnServerDirectoryChanging);
			connection.DirectoryListed += new FTPDirectoryListEventHandler(this.OnDirectoryListed);
			connection.Uploaded += new FTPFileTransferEventHandler(this.OnUploaded);
			connection.Downloaded += new FTPFileTransferEventHandler(this.OnDownloaded);
			connection.Deleted += new FTPFileTransferEventHandler(this.OnDeleted);
			connection.RenamedFile += 
				new FTPFileRenameEventHandler(this.OnRemoteFileRenamed);
		}

		private void RemoveEventHandlers() 
		{
			LOG.Debug("Removing event-handlers from " +
				(this.ParentForm != null? this.ParentForm.Name: "?") +
				"." + this.Name + " for connection " + Connection.ToString());

			Connection.Connected -= new FTPConnectionEventHandler(this.OnConnected);
			Connection.Closed -= new FTPConnectionEventHandler(this.OnClosed);
			Connection.LocalDirectoryChanged -= 
				new FTPDirectoryEventHandler(this.OnLocalDirectoryChanged);
			Connection.ServerDirectoryChanged -= 
				new FTPDirectoryEventHandler(this.OnServerDirectoryChanged);
			Connection.LocalDirectoryChanging -= 
				new FTPDirectoryEventHandler(this.OnLocalDirectoryChanging);
			Connection.ServerDirectoryChanging -= 
				new FTPDirectoryEventHandler(this.OnServerDirectoryChanging);
			Connection.DirectoryListed -= 
				new FTPDirectoryListEventHandler(this.OnDirectoryListed);
			Connection.Uploaded -= new FTPFileTransferEventHandler(this.OnUploaded);
			Connection.Downloaded -= new FTPFileTransferEventHandler(this.OnDownloaded);
			Connection.Deleted -= new FTPFileTransferEventHandler(this.OnDeleted);
			Connection.RenamedFile -= 
				new FTPFileRenameEventHandler(this.OnRemoteFileRenamed);
		}

		private void CompareFileLists() 
		{
			// Refreshing is skipped while the list is disabled (not connected, or a
			// synchronization is running) and until a remote listing has arrived, so watcher and
			// transfer events before the first listing do nothing.
			if (!itemList.Enabled || remoteFileList == null) return;

			// Get local fileset
			this.fileSystemWatcher.Path = Connection.LocalDirectory;
			this.fileSystemWatcher.EnableRaisingEvents = true;

			// Create hash of remote files
			Hashtable remoteFiles = new Hashtable();
			foreach (FTPFile file in this.remoteFileList)
			{
				// Exclude subdirectories
				if (!file.Dir)	
				{
					// Check file matches filter
					if (IsMatch(file.Name))
					{
						// With IgnoreCase set, both sides are keyed by upper-cased name so "A.txt"
						// and "a.TXT" pair up; if two names differ only in case, the one seen
						// later overwrites the earlier.
						remoteFiles[ignoreCase ? file.Name.ToUpper() : file.Name] = file;
					}
				}
			}

			// Create hash of local files
			Hashtable localFiles = new Hashtable();
			DirectoryInfo localDir = new DirectoryInfo(Connection.LocalDirectory);
			foreach (FileInfo file in localDir.GetFiles())
			{
				// Check file exists and matches filter
				if (file.Exists && IsMatch(file.Name))
				{
					// Local files are wrapped as FTPFile so both sides can be compared through one
					// type; the false argument marks the entry as a file.
					FTPFile ftpFile = new FTPFile(file.Name, file.Length, false, file.LastWriteTime); 
			
					localFiles[ignoreCase ? file.Name.ToUpper() : file.Name] = ftpFile;
				}
			}

			// Find all files common to both sets
			System.Collections.ArrayList remList = new ArrayList();
			string name;
			// Local names that also exist remotely are removed from remoteFiles as they are
			// paired, so the loop below sees only remote-only files.
			foreach (string key in localFiles.Keys)
			{
				if (remoteFiles.ContainsKey(key))
				{
					// The key, which may be upper-cased, becomes the displayed pair name, so names
					// shown for local files can differ in case from the file on disk.
					name = key;

					remList.Add (new FTPFileSyncPair ("/" + name, ((FTPFile) localFiles[key]), 
						(FTPFile) remoteFiles[key]));
					remoteFiles.Remove (key);
				}
				else
				{
					name = key;
					remList.Add (new FTPFileSyncPair ("/" + name, 
						(FTPFile) localFiles[key], null));
				}
			}

			// Find all files specific to the remote file-set
			foreach (FTPFile file in remoteFiles.Values)
			{
				// Remote-only entries use the real file name rather than the key, so their case is
				// preserved.
				name = file.Name;
				remList.Add (new FTPFileSyncPair ("/" + name, null, file));
			}
			// Clear previous file-list
			itemList.Items.Clear();
			
			this.syncPairs = (FTPFileSyncPair[]) remList.ToArray (typeof (FTPFileSyncPair));
			AddItems (this.syncPairs);
			itemList.Sort();
			// Restarting the timer re-evaluates whether the Synchronize button should be enabled
			// once the new items and their check states are in place.
			timer.Start();
		}
		/// <summary>
		/// Used to filer the file-system contents.
		/// </summary>
		/// <param name="filter">String to be used in constructing filter regular-expressions.</param>
		/// <param name="filterType">Determines whether the filter is a wildcard or regular-expression.</param>
		/// <param name="ignoreCase">Sets or resets the flag to ignore case when performing matches.</param>
		/// <returns>Restructured regular expressions.</returns>
		private Regex[] RestructureRegExps (
			string filter,
			FTPFilterType filterType,
			bool ignoreCase)
		{
			// Both ';' and ',' separate patterns; an empty piece yields a regex that matches every
			// name.
			string [] filterStrings = filter.Split (new char [] {';', ',' });
			Regex [] filterReg = new Regex [filterStrings.Length];

			for (int i = 0; i < filterStrings.Length; ++i)
			{
				string filterString = filterStrings [i];
				if (filterType == EnterpriseDT.Net.Ftp.FTPFilterType.Wildcard)
				{
					// Regex metacharacters are escaped first so that a wildcard like "a.b" matches
					// a literal dot; '*' and '?' are excluded so they can be translated next.
					foreach (char ch in RE_METAS)
					{
						filterString = filterString.Replace (ch.ToString(), "\\" + ch);
					}
					// Patterns are unanchored, so "*.txt" becomes ".*\.txt", which also matches
					// "a.txt.bak".
					filterString = filterString.Replace ("*", ".*").Replace ("?", ".");
				}
				filterReg [i] = new Regex (filterString, ignoreCase ?
					System.Text.RegularExpressions.RegexOptions.IgnoreCase :
					System.Text.RegularExpressions.RegexOptions.None);
			}
			return filterReg;
		}

		/// <summary>
		/// Checks a file-name against the file-name filter.
		/// </summary>
		/// <param name="text">File-name to be checked</param>
		/// <returns>true if the file-name passes the filter.</returns>
		private bool IsMatch (string text)
		{
			// With no filter set every file passes.
			if (this.fileNameRegExps == null) return true;

			foreach (Regex filterReg in this.fileNameRegExps)
			{
				// As an inclusion filter a name passes when any pattern matches; when excluding,
				// it fails as soon as any pattern matches it.
				if (filterReg.IsMatch (text))
				{
					return !excludeFilesInFilter;
				}
			}
			return excludeFilesInFilter;
		}
		/// <summary>
		/// Compare the dates, taking into consideration whether seconds are shown in some file-listings.
		/// </summary>
		/// <param name="first">First date to compare.</param>
		/// <param name="second">Second date to compare.</param>
		private int CompareDates (DateTime first, DateTime second)
		{
			// When listings have minute precision, seconds are cut from both dates, e.g. 10:15:42
			// and 10:15:00 compare as equal.
			if (!Connection.TimeIncludesSeconds)
			{
				// Seconds don't exist in this file-listing so exclude them from comparison
				DateTime firstNoSeconds = new DateTime (
					first.Year, first.Month, first.Day, first.Hour, first.Minute, 0);
				DateTime secondNoSeconds = new DateTime (
					second.Year, second.Month, second.Day, second.Hour, second.Minute, 0);
				return  firstNoSeconds < secondNoSeconds ? -1 : firstNoSeconds > secondNoSeconds ? 1 : 0;
			}
			return DateTime.Compare (first, second);
		}
		/// <summary>
		/// Attach the specified component.
		/// This allows for decoupling with the <see cref="ExFTPComponentManager"/>
		/// </summary>
		/// <param name="component">Component to link with.</param>
		public override void LinkComponent (IFTPComponent component)
		{
			if (component is ExFTPConnection)
				Connection = (ExFTPConnection) component;
		}

		private class ItemComparer : System.Collections.IComparer
		{
			internal enum SortColumn
			{
				Name = 0,
				Match = 1,
				Action = 2,
				LocalDate = 3,
				RemoteDate = 4,
				LocalSize = 5,
				RemoteSize = 6
			}

			/// <summary>
			/// Initial order groups rows by action, with Delete first.
			/// </summary>
			private SortColumn sortColumn = SortColumn.Action;
			private bool ascending = true;
		
			public ItemComparer()
			{
			}

			public SortColumn GetSortColumn()
			{
				return sortColumn;
			}

			public void SetSortColumn(SortColumn value)
			{
				// Clicking a new column sorts ascending; clicking the same column again reverses
				// the order.
				if (sortColumn != value)
				{
					sortColumn = value;
					this.ascending = true;
				}
				else
				{
					this.ascending = !this.ascending;
				}
			}
		
			public int Compare(Object x, Object y) 
			{
				FTPSynchronizeViewItem item1 = (FTPSynchronizeViewItem)x;
				FTPSynchronizeViewItem item2 = (FTPSynchronizeViewItem)y;
		
				object compare1 = GetCriterion(item1, sortColumn);
				object compare2 = GetCriterion(item2, sortColumn);
			
				Type type = compare1.GetType();
				int textCompare = string.Compare(item1.Text, item2.Text, true);
				int matchCompare = string.Compare(item1.Match, item2.Match, true);
				int secondaryCompare = matchCompare != 0 ? matchCompare : textCompare;
				int result;

				if (sortColumn == SortColumn.Name)
				{
					result = textCompare;
				}
				else if (sortColumn == SortColumn.Match) 
				{
					result = matchCompare;
				}
				else if (type == typeof(DateTime)) 
				{
					// Boxed DateTimes are compared by reference, so this is always true and equal
					// dates compare 0 rather than falling to the secondary key.
					result = compare1 != compare2 ?
						DateTime.Compare((DateTime)compare1, (DateTime)compare2) : secondaryCompare;
				} 
				else if (type == typeof(FTPSyncAction)) 
				{
					// Delete rows sort first and None rows last; Upload and Download fall between
					// them and are ordered by match, then name.
					if (item1.Action == item2.Action) 
					{
						result = secondaryCompare;
					} 
					else if (item1.Action == FTPSyncAction.None) 
					{
						// Push down to base
						result = 1;
					} 
					else if (item1.Action == FTPSyncAction.Delete) 
					{
						// Push up to top
						result = -1;
					} 
					else if (item2.Action == FTPSyncAction.None) 
					{
						// Push down to base
						result = -1;
					} 
					else if (item2.Action == FTPSyncAction.Delete) 
					{
						// Push up to top
						result = 1;
					} 
					else 
					{
						result = secondaryCompare;
					}
				} 
				else if (type == typeof(long))
				{
					long long1 = (long)compare1;
					long long2 = (long)compare2;
					// Equal sizes fall back to file name; missing files use -1 and so sort before
					// empty files.
					result = long1 < long2 ? -1 : (long1 > long2 ? 1 : textCompare);
				} 
				else
				{
					result = secondaryCompare;
				}
				// Reversing the sign inverts the secondary ordering as well as the primary one.
				return result * (this.ascending ? 1 : -1);
			}

			private object GetCriterion(FTPSynchronizeViewItem item, SortColumn sortColumn) 
			{
				FTPFileSyncPair pair = item.SyncPair;

				switch (sortColumn) 
				{
					case SortColumn.Name:
						return pair.Name;
					case SortColumn.Match:
						return item.Match;
					case SortColumn.Action:
						return item.Action;
					case SortColumn.LocalDate:
						// A missing file uses DateTime.MinValue so it sorts before every real date
						// in ascending order.
						return pair.LocalFile != null ? pair.LocalFile.LastModified : DateTime.MinValue; 
					case SortColumn.RemoteDate:
						return pair.RemoteFile != null ? pair.RemoteFile.LastModified : DateTime.MinValue; 
					case SortColumn.LocalSize:
						return pair.LocalFile != null ? pair.LocalFile.Size : -1L;
					case SortColumn.RemoteSize:
						return pair.RemoteFile != null ? pair.RemoteFile.Size : -1L;
				}
				return null;
			}
		}
	}
}
