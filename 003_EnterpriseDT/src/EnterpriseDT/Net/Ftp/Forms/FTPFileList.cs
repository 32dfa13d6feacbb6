using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.Ftp.Forms;

namespace EnterpriseDT.Net.Ftp.Forms
{
    /// <summary>
    /// Base class for controls that display a list of FTP files.
    /// </summary>
    public abstract class FTPFileList : FTPControl
    {
        #region Messages class

        /// <summary>
        /// Class exposing text strings used in control
        /// </summary>
        public class Messages
        {
            private string deleteTitle = "Deleting File(s)";
            private string deletePrompt = "Are you sure you want to delete '{0}'?";
            private string deleteMultiplePrompt = "Are you sure you want to delete the selected files?";
            private const string DEFAULT_DELETE_TITLE           = "Deleting File(s)";
            private const string DEFAULT_DELETE_PROMPT          = "Are you sure you want to delete '{0}'?";
            private const string DEFAULT_DELETE_MULTIPLE_PROMPT = "Are you sure you want to delete the selected files?";

            #region getter/setter
            /// <summary>
            /// Title of message-box displayed when a file is being deleted.
            /// </summary>
            [Localizable(true)]
            [Description("Title of message-box displayed when a file is being deleted.")]
            [Category("Text")]
            [DefaultValue(DEFAULT_DELETE_TITLE)]
            public string DeleteTitle
            {
                get { return deleteTitle; }
                set { deleteTitle = value; }
            }

            /// <summary>
            /// Prompt shown to user when a file is being deleted.  
            /// The file-name is substituted for '{0}'.
            /// </summary>
            [DefaultValue(DEFAULT_DELETE_PROMPT)]
            [Category("Text")]
            [Localizable(true)]
            [Description("Prompt shown to user when a file is being deleted.  The file-name is substituted for '{0}'.")]
            public string DeletePrompt
            {
                get { return deletePrompt; }
                set { deletePrompt = value; }
            }

            /// <summary>
            /// Prompt shown to user when two or more files are being deleted
            /// </summary>
            [Description("Prompt shown to user when two or more files are being deleted.")]
            [Localizable(true)]
            [DefaultValue(DEFAULT_DELETE_MULTIPLE_PROMPT)]
            [Category("Text")]
            public string DeleteMultiplePrompt
            {
                get { return deleteMultiplePrompt; }
                set { deleteMultiplePrompt = value; }
            }
            #endregion
            
        }
        #endregion

        /// <summary>
        /// Shell32 API call for retrieving icon
        /// </summary>
        [DllImport("shell32")]
        static extern IntPtr SHGetFileInfo(string pszPath, 
            uint dwFileAttributes, ref ShellFileInfo psfi, uint cbSizeFileInfo, 
			uint uFlags);

        /// <summary>
        /// Shell32 API SHGetFileInfo structure
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct ShellFileInfo 
        {
		    public IntPtr IconHandle;
		    public IntPtr IconIndex;
		    public uint Attributes;
		    [MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)] public string DisplayName;
		    [MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)] public string TypeName;
	    };

        /// <summary>
        /// Represents wildcard for showing all files.
        /// </summary>
        const string WILDCARD_ALL = "*";
        const uint SHGFI_ICON = 0x100;			// get icon
        const uint SHGFI_LARGEICON = 0x0;		// get large icon
		const uint SHGFI_SMALLICON = 0x1;		// get small icon
		const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        const uint FILE_ATTRIBUTE_NORMAL = 128;

        /// <summary>
        /// Icon indices of the built-in icons
        /// </summary>
        const int DIR_ICON_INDEX = 0;
        const int FILE_ICON_INDEX = 1;
        const int LINK_ICON_INDEX = 2;
    
        /// <summary>
        /// Logger
        /// </summary>
        private static Logger log 
            = Logger.GetLogger("FTPFileList");

        /// <summary>
        /// controls
        /// </summary>
        private System.ComponentModel.IContainer components;
        protected internal System.Windows.Forms.ImageList fileIconList;
        protected internal System.Windows.Forms.ListView fileListView;
        protected internal FTPColumnHeader nameColumn;
        protected internal FTPColumnHeader sizeColumn;
        private System.Windows.Forms.Label warningLabel;
        protected internal FTPDateColumnHeader dateColumn;
        protected internal System.Windows.Forms.ContextMenu itemMenu;
        protected internal System.Windows.Forms.MenuItem uploadMenuItem;
        protected internal System.Windows.Forms.MenuItem downloadMenuItem;
        protected internal System.Windows.Forms.MenuItem deleteMenuItem;
        protected internal System.Windows.Forms.MenuItem renameMenuItem;
        protected internal System.Windows.Forms.MenuItem createDirMenuItem;
        protected internal System.Windows.Forms.Panel dirPanel;

        /// <summary>
        /// Determines whether or not parent directory entry is shown.
        /// </summary>
        protected internal bool showParentDir = true;

        /// <summary>
        /// Determines whether or not icons are shown.
        /// </summary>
        protected internal bool showItemIcons = true;

        /// <summary>
        /// Determines whether or not context menu is allowed.
        /// </summary>
        private bool allowContextMenu = true;

        /// <summary>
        /// Determines whether or not deletions are allowed.
        /// </summary>
        private bool allowDelete = true;

        /// <summary>
        /// Determines whether or not directory creation is allowed.
        /// </summary>
        private bool allowCreateDirectory = true;

        /// <summary>
        /// Determines whether or not prompt is given for deletes.
        /// </summary>
        private bool promptOnDelete = true;

        /// <summary>
        /// Determines whether or not uploads are allowed.
        /// </summary>
        private bool allowUpload = true;

        /// <summary>
        /// Determines whether or not downloads allowed.
        /// </summary>
        private bool allowDownload = true;

        /// <summary>
        /// Should directories be shown?
        /// </summary>
        private bool showDirectories = true;

        /// <summary>
        /// Used for filtering-out files we don't want
        /// </summary>
        private WildcardFilter wildcardFilter = new WildcardFilter(WILDCARD_ALL);

        /// <summary>
        /// Custom filter for files (overrides wildcard filtering, if non-null)
        /// </summary>
        private FileFilter customFilter;

        /// <summary>
        /// Messages displayed to user.
        /// </summary>
        private Messages messages = new Messages();

        /// <summary>
        /// Mapping between file extensions and icons
        /// </summary>
        private Hashtable iconIndexTable = new Hashtable();

	    /// <summary>
	    /// Handlers of the DeletingFile event.
	    /// </summary>
	    private CancelEventHandler deletingFile;

	    /// <summary>
	    /// Handlers of the AfterLabelEdit event.
	    /// </summary>
	    private LabelEditEventHandler afterLabelEdit;

        /// <summary>
        /// Derived classes decide how and whether the context menu appears. pos is in fileListView
        /// client coordinates.
        /// </summary>
        protected abstract void OnShowMenu(Point pos);

	    /// <summary>
	    /// Occurs when the selected index has been changed.
	    /// </summary>
	    [Description("Occurs when the selected index has been changed.")]
	    [Category("Behavior")]
	    public event System.EventHandler SelectedIndexChanged
	    {
		    add { fileListView.SelectedIndexChanged += value; }
		    remove { fileListView.SelectedIndexChanged -= value; }
	    }

	    /// <summary>
	    /// Occurs when the check state of an item changes
	    /// </summary>
	    [Description("Occurs when the check state of an item changes.")]
	    [Category("Behavior")]
	    public event ItemCheckEventHandler ItemCheck
	    {
		    add { fileListView.ItemCheck += value; }
		    remove { fileListView.ItemCheck -= value; }
	    }

	    /// <summary>
	    /// Occurs when the checked state of an item changes
	    /// </summary>
	    [Description("Occurs when the checked state of an item changes.")]
	    [Category("Behavior")]
	    public event ItemCheckedEventHandler ItemChecked
	    {
		    add { fileListView.ItemChecked += value; }
		    remove { fileListView.ItemChecked -= value; }
	    }

        /// <summary>
        /// Initializes the components of the file list
        /// </summary>
        public FTPFileList()
        {
            // this call is required by the Windows Forms Designer.
            InitializeComponent();

            //
            // make file-name column
            //
            nameColumn = new FTPColumnHeader(fileListView, 
                FTPColumnHeader.ColumnType.Name);
            nameColumn.Text = "Name";
            nameColumn.Width = 120;
            fileListView.Columns.Add(nameColumn);

            //
            // make file-size column
            //
            sizeColumn 
                = new FTPColumnHeader(fileListView, 
                        FTPColumnHeader.ColumnType.Size);
            sizeColumn.Text = "Size";
            sizeColumn.TextAlign = HorizontalAlignment.Right;
            sizeColumn.Width = 60;
            fileListView.Columns.Add(sizeColumn);

            // 
            // make modified-date column
            // 
            dateColumn 
                = new FTPDateColumnHeader(fileListView, 
                        FTPColumnHeader.ColumnType.Date);
            dateColumn.Text = "Date";
            dateColumn.Width = 120;
            fileListView.Columns.Add(dateColumn);

            //
            // assign the item sorter
            //
            fileListView.ListViewItemSorter 
                = new FTPFileListSorter(nameColumn);
        }

        /// <summary>
        /// Disposing components releases the ImageList created in InitializeComponent.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FTPFileList));
            this.dirPanel = new System.Windows.Forms.Panel();
            this.fileIconList = new System.Windows.Forms.ImageList(this.components);
            this.fileListView = new System.Windows.Forms.ListView();
            this.warningLabel = new System.Windows.Forms.Label();
            this.itemMenu = new System.Windows.Forms.ContextMenu();
            this.uploadMenuItem = new System.Windows.Forms.MenuItem();
            this.downloadMenuItem = new System.Windows.Forms.MenuItem();
            this.renameMenuItem = new System.Windows.Forms.MenuItem();
            this.deleteMenuItem = new System.Windows.Forms.MenuItem();
            this.createDirMenuItem = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // dirPanel
            // 
            this.dirPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.dirPanel.Location = new System.Drawing.Point(0, 16);
            this.dirPanel.Name = "dirPanel";
            this.dirPanel.Size = new System.Drawing.Size(321, 20);
            this.dirPanel.TabIndex = 7;
            // 
            // fileListView
            // 
            this.fileListView.AllowDrop = true;
            this.fileListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fileListView.LabelEdit = true;
            this.fileListView.Location = new System.Drawing.Point(0, 41);
            this.fileListView.Name = "fileListView";
            this.fileListView.Size = new System.Drawing.Size(321, 59);
            this.fileListView.SmallImageList = this.fileIconList;
            this.fileListView.TabIndex = 6;
            this.fileListView.View = System.Windows.Forms.View.Details;
            this.fileListView.DoubleClick += new System.EventHandler(this.fileListView_DoubleClick);
            this.fileListView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.fileListView_MouseUp);
            this.fileListView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.fileListView_KeyUp);
            this.fileListView.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.fileListView_AfterLabelEdit);
            this.fileListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.fileListView_ColumnClick);
            this.fileListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.fileListView_ItemDrag);
            // 
            // warningLabel
            // 
            this.warningLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.warningLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.warningLabel.ForeColor = System.Drawing.Color.Red;
            this.warningLabel.Location = new System.Drawing.Point(0, 0);
            this.warningLabel.Name = "warningLabel";
            this.warningLabel.Size = new System.Drawing.Size(321, 16);
            this.warningLabel.TabIndex = 7;
            this.warningLabel.Text = "FTP Connection property not set";
            this.warningLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.warningLabel.Visible = false;
            // 
            // itemMenu
            // 
            this.itemMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.uploadMenuItem,
            this.downloadMenuItem,
            this.renameMenuItem,
            this.deleteMenuItem,
            this.createDirMenuItem});
            // 
            // uploadMenuItem
            // 
            this.uploadMenuItem.Index = 0;
            this.uploadMenuItem.Text = "Upload";
            this.uploadMenuItem.Click += new System.EventHandler(this.uploadMenuItem_Click);
            // 
            // downloadMenuItem
            // 
            this.downloadMenuItem.Index = 1;
            this.downloadMenuItem.Text = "Download";
            this.downloadMenuItem.Click += new System.EventHandler(this.downloadMenuItem_Click);
            // 
            // renameMenuItem
            // 
            this.renameMenuItem.Index = 2;
            this.renameMenuItem.Text = "Rename";
            this.renameMenuItem.Click += new System.EventHandler(this.renameMenuItem_Click);
            // 
            // deleteMenuItem
            // 
            this.deleteMenuItem.Index = 3;
            this.deleteMenuItem.Text = "Delete";
            this.deleteMenuItem.Click += new System.EventHandler(this.deleteMenuItem_Click);
            // 
            // createDirMenuItem
            // 
            this.createDirMenuItem.Index = 4;
            this.createDirMenuItem.Text = "New Folder";
            this.createDirMenuItem.Click += new System.EventHandler(this.createDirMenuItem_Click);
            // 
            // fileIconList
            // 
            this.fileIconList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.fileIconList.ImageSize = new System.Drawing.Size(16, 16);
            this.fileIconList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("fileIconList.ImageStream")));
            this.fileIconList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // FTPFileList
            // 
            this.AllowDrop = true;
            this.Controls.Add(this.fileListView);
            this.Controls.Add(this.dirPanel);
            this.Controls.Add(this.warningLabel);
            this.Name = "FTPFileList";
            this.Size = new System.Drawing.Size(321, 100);
            this.Resize += new System.EventHandler(this.FTPListView_Resize);
            this.Load += new System.EventHandler(this.FTPItemList_Load);
            this.ResumeLayout(false);

        }
        #endregion

        #region Properties

        /// <summary>
        /// Background image used for the control.  Hidden
        /// from IDE at the moment.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public override Image BackgroundImage
        {
            get { return base.BackgroundImage; }
            set { base.BackgroundImage = value; }
        }

        /// <summary>
        /// Enable/disable checkboxes.
        /// </summary>
        [Category("Appearance")]
        [Description("Determines whether or not check-boxes are displayed.")]
        [DefaultValue(false)]
        public bool CheckBoxes
        {
            get { return fileListView.CheckBoxes; }
            set { fileListView.CheckBoxes = value; }
        }

        /// <summary>
        /// Controls appearance of name-column.
        /// </summary>
        [Description("Controls appearance of name-column.")]
        [DesignerSerializationVisibility(
            DesignerSerializationVisibility.Content)]
        [Category("Appearance")]
        public FTPColumnHeader ColumnName
        {
            get { return nameColumn; }
        }

        /// <summary>
        /// Controls appearance of size-column.
        /// </summary>
        [Description("Controls appearance of size-column.")]
        [DesignerSerializationVisibility(
            DesignerSerializationVisibility.Content)]
        [Category("Appearance")]
        public FTPColumnHeader ColumnSize
        {
            get { return sizeColumn; }
        }

        /// <summary>
        /// Controls appearance of date-column.
        /// </summary>
        [Description("Controls appearance of date-column.")]
        [DesignerSerializationVisibility(
            DesignerSerializationVisibility.Content)]
        [Category("Appearance")]
        public FTPDateColumnHeader ColumnDate
        {
            get { return dateColumn; }
        }

        /// <summary>
        /// Directory panel visibility.
        /// </summary>
        [Category("Appearance")]
        [Description("Determines whether or not the directory panel is visible.")]
        public bool DirectoryPanelVisible
        {
            get { return dirPanel.Visible; }
            set { dirPanel.Visible = value; }
        }

        /// <summary>
        /// Hilites row instead of just file-name if set to true.
        /// </summary>
        [Description("Determines whether full rows are selectable " + 
            "(true) or just the file-name (false).")]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool FullRowSelect
        {
            get { return fileListView.FullRowSelect; }
            set { fileListView.FullRowSelect = value; }
        }

        /// <summary>
        /// Enable/disable grid lines.
        /// </summary>
        [Description("Displays lines around items when View=Details.")]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool GridLines
        {
            get { return fileListView.GridLines; }
            set { fileListView.GridLines = value; }
        }

        /// <summary>
        /// Background color of listview.
        /// </summary>
        [Description("Background color of the file-list.")]
        [Category("Appearance")]
        public Color ListBackColor
        {
            get { return fileListView.BackColor; }
            set { fileListView.BackColor = value; }
        }

        /// <summary>
        /// Enable/disable icons.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(true)]
        [Description("Determines whether or not icons are displayed.")]
        public bool ShowIcons
        {
            get { return showItemIcons; }
            set { showItemIcons = value; }
        }

        #region Text property
        /// <summary>
        /// Hiding this annoying property
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Bindable(false)]
        public override string Text
        {
            get { return base.Text; }
            set 
            { 
                base.Text = value;
                // The text is mirrored onto the inner ListView so both stay the same.
                fileListView.Text = value;
            }
        }
        #endregion

        /// <summary>
        /// Determines the type of display to use.
        /// </summary>
        [Description("Selects the style in which the file-list is displayed.")]
        [Category("Appearance")]
        [DefaultValue(View.Details)]
        public View View
        {
            get { return fileListView.View; }
            set { fileListView.View = value; }
        }

        /// <summary>
        /// Determines type of user-action necessary in order to activate an item.
        /// </summary>
        [Description("Determines the user-action required to select a file.")]
        [DefaultValue(ItemActivation.Standard)]
        [Category("Behavior")]
        public ItemActivation Activation
        {
            get { return fileListView.Activation; }
            set { fileListView.Activation = value; }
        }

        /// <summary>
        /// Determines whether or not column reordering is allowed.
        /// </summary>
        [Description("Determines whether or not the user is allowed to reorder columns.")]
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool AllowColumnReorder
        {
            get { return fileListView.AllowColumnReorder; }
            set { fileListView.AllowColumnReorder = value; }
        }

        /// <summary>
        /// Determines whether or not context menu is displayed on right-click.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Allow context menu on right-click.")]
        public bool AllowContextMenu
        {
            get { return allowContextMenu; }
            set { allowContextMenu = value; }
        }

        /// <summary>
        /// Allow deleting files via the file-list control.
        /// </summary>
        [Description("Allow deletion of files via the delete key.")]
        [DefaultValue(true)]
        [RefreshProperties( RefreshProperties.All )]
        [Category("Behavior")]
        public virtual bool AllowDelete
        {
            get { return allowDelete; }
            set { allowDelete = value; }
        }

        /// <summary>
        /// Allow downloading files via the file-list control.
        /// </summary>
        [DefaultValue(true)]
        [RefreshProperties( RefreshProperties.All )]
        [Category("Behavior")]
        [Description("Indicates whether or not downloading of files is permitted.")]
        public virtual bool AllowDownload
        {
            get { return allowDownload; }
            set { allowDownload = value; }
        }

        /// <summary>
        /// Allow uploading files via the file-list control.
        /// </summary>
        [Category("Behavior")]
        [Description("Indicates whether or not uploading of files is permitted.")]
        [DefaultValue(true)]
        [RefreshProperties( RefreshProperties.All )]
        public virtual bool AllowUpload
        {
            get { return allowUpload; }
            set { allowUpload = value; }
        }

        /// <summary>
        /// Allow creation of folders via the file-list control.
        /// </summary>
        [DefaultValue(true)]
        [Category("Behavior")]
        [RefreshProperties( RefreshProperties.All )]
        [Description("Allow creation of directories.")]
        public virtual bool AllowCreateDirectory
        {
            get { return allowCreateDirectory; }
            set { allowCreateDirectory = value; }
        }


        /// <summary>
        /// Determines whether drag and drop is permitted
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool AllowDrop 
        { 
            get { return fileListView.AllowDrop; }
            set { fileListView.AllowDrop = value; }
        }

        /// <summary>
        /// Allow renaming files via the file-list control.
        /// </summary>
        [Description("Allow renaming of files via label editing.")]
        [DefaultValue(true)]
        [RefreshProperties( RefreshProperties.All )]
        [Category("Behavior")]
        public virtual bool AllowRename
        {
            get { return fileListView.LabelEdit; }
            set { fileListView.LabelEdit = value; }
        }


#region Service property
        /// <summary>
        /// Used for performing FTP operations
        /// </summary>
        [Category("Behavior")]
        [Description("FTP connection to use for FTP operations.")]
        [Editor(typeof(ConnectionEditor),
            typeof(System.Drawing.Design.UITypeEditor))]
        [DefaultValue(null)]
        public override ExFTPConnection Connection
        {
            get { return base.Connection; }
            set 
            { 
                base.Connection = value;

                // The warning label only changes in the designer. At run time a null connection
                // leaves it hidden.
                if (DesignMode)
                {
                    warningLabel.Visible = (Connection == null);
                    warningLabel.BringToFront();
                }
                if (Connection != null)
                {
                    // The connection is told which control owns it whenever one is assigned.
                    Connection.ParentControl = this;
                }
            }
        }
#endregion

        /// <summary>
        /// Style of headers used when View=Details.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(ColumnHeaderStyle.Clickable)]
        [Description("Style of headers used when View=Details.")]
        public ColumnHeaderStyle HeaderStyle
        {
            get { return fileListView.HeaderStyle; }
            set { fileListView.HeaderStyle = value; }
        }

        /// <summary>
        /// Determines whether highlighting is removed from the selected file(s)
        /// when this control loses focus.
        /// </summary>
        [Description("Determines whether highlighting is removed when " + 
            "the control loses focus.")]
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool HideSelection
        {
            get { return fileListView.HideSelection; }
            set { fileListView.HideSelection = value; }
        }

        /// <summary>
        /// Determines whether files change color when the mouse hovers on them.
        /// </summary>
        [DefaultValue(false)]
        [Category("Behavior")]
        [Description("Determines whether or not files may be selected by hovering over them with the mouse.")]
        public bool HoverSelection
        {
            get { return fileListView.HoverSelection; }
            set { fileListView.HoverSelection = value; }
        }

        /// <summary>
        /// Determines whether text can wrap to the line below.
        /// </summary>
        [Localizable(true)]
        [Description("Determines whether or not text can wrap to a new line.")]
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool LabelWrap
        {
            get { return fileListView.LabelWrap; }
            set { fileListView.LabelWrap = value; }
        }

        /// <summary>
        /// Image collection used when ViewMode is LargeIcon.
        /// </summary>
        [Category("Behavior")]
        [Description("Images used when View=Icon")]
        [DefaultValue(null)]
        public ImageList LargeImageList
        {
            get { return fileListView.LargeImageList; }
            set { fileListView.LargeImageList = value; }
        }

        /// <summary>
        /// Multi-select is allowed?
        /// </summary>
        [DefaultValue(true)]
        [Category("Behavior")]
        [Description("Determines whether or not multiple files may be selected.")]
        public bool MultiSelect
        {
            get { return fileListView.MultiSelect; }
            set { fileListView.MultiSelect = value; }
        }

        /// <summary>
        /// Prompt given when a file is deleted.
        /// </summary>
        [Description("Determines whether or not the user is prompted " + 
            "before a file is deleted.")]
        [Category("Behavior")]
        public bool PromptOnDelete
        {
            get { return promptOnDelete; }
            set { promptOnDelete = value; }
        }

        /// <summary>
        /// Can the control be scrolled?
        /// </summary>
        [DefaultValue(true)]
        [Description("Determines whether or not scroll-bars will be displayed.")]
        [Category("Behavior")]
        public bool Scrollable
        {
            get { return fileListView.Scrollable; }
            set { fileListView.Scrollable = value; }
        }

        /// <summary>
        /// List of indices of selected items
        /// </summary>
        [DesignerSerializationVisibility(
            DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ListView.SelectedIndexCollection SelectedIndices 
        {
            get { return fileListView.SelectedIndices; }
        }

        /// <summary>
        /// Determines whether or not directories are shown.
        /// </summary>
        [DefaultValue(true)]
        [Category("Behavior")]
        [Description("Determines whether or not directories are displayed.")]
        public bool ShowDirectories
        {
            get { return showDirectories; }
            set { showDirectories = value; }
        }

        /// <summary>
        /// Show parent directory ellipsis.
        /// </summary>
        [Description("Determines whether or not an entry for the parent " + 
            "directory ('..') is displayed.")]
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool ShowParentDirEllipsis
        {
            get { return showParentDir; }
            set { showParentDir = value; }
        }

        /// <summary>
        /// Image collection used when View=Details, List or SmallIcon
        /// </summary>
        [DefaultValue(null)]
        [Category("Behavior")]
        [Description("Images used when View is Details, List or SmallIcon.")]
        public ImageList SmallImageList
        {
            get { return fileListView.SmallImageList; }
            set { fileListView.SmallImageList = value; }
        }

        /// <summary>
        /// Sorting order of columns.
        /// </summary>
        [Category("Behavior")]
        [Description("Order in which files should be sorted.")]
        [DefaultValue(SortOrder.Ascending)]
        public SortOrder Sorting
        {
            get { return fileListView.Sorting; }
            set { fileListView.Sorting = value; }
        }


        /// <summary>
        /// Messages displayed to user.
        /// </summary>
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(
            DesignerSerializationVisibility.Content)]
        [Category("Behavior")]
        [Description("Text messages displayed to user.")]
        public Messages UserMessages
        {
            get { return messages; }
        }

        /// <summary>
        /// Wildcard used to filter-out files we want to exclude.
        /// </summary>
        [Category("Behavior")]
        [Description("Used to filter the files being displayed. '?' matches " + 
            "any single character and '*' matches zero or more characters.")]
        [DefaultValue(WILDCARD_ALL)]
        public string WildcardFilter
        {
            get { return wildcardFilter.Wildcard; }
            // Each assignment builds a new filter. The list already shown is not refiltered by
            // this setter.
            set { wildcardFilter = new WildcardFilter(value); }
        }

        /// <summary>
        /// Column to use for sorting
        /// </summary>
        [Category("Behavior")]
        [Description("Column to use for sorting.")]
        [DefaultValue(FTPColumnHeader.ColumnType.Name)]
        public FTPColumnHeader.ColumnType SortColumn
        {
            get
            {
                // throw up our arms if we're using a sorter not in-house
                if ( !(fileListView.ListViewItemSorter is FTPFileListSorter)) 
                    throw new ApplicationException("SortColumn may only be accessed if ListViewItemSorter is of type FTPFileListSorter");

                return ((FTPFileListSorter)fileListView.ListViewItemSorter)
                    .SortColumn.Type;
            }
            set
            {
                // throw up our arms if we're using a sorter not in-house
                if ( !(fileListView.ListViewItemSorter is FTPFileListSorter)) 
                    throw new ApplicationException("SortColumn may only be accessed if ListViewItemSorter is of type FTPFileListSorter");

                // Values other than Name, Date and Size are silently ignored, and the current sort
                // column is kept.
                switch (value)
                {
                    case FTPColumnHeader.ColumnType.Name:
                        ((FTPFileListSorter)fileListView.ListViewItemSorter)
                            .SortColumn = this.ColumnName;
                        break;
                    case FTPColumnHeader.ColumnType.Date:
                        ((FTPFileListSorter)fileListView.ListViewItemSorter)
                            .SortColumn = this.ColumnDate;
                        break;
                    case FTPColumnHeader.ColumnType.Size:
                        ((FTPFileListSorter)fileListView.ListViewItemSorter)
                            .SortColumn = this.ColumnSize;
                        break;
                }
            }
        }

        /// <summary>
        /// Sort in ascending order?
        /// </summary>
        [DefaultValue(true)]
        [Category("Behavior")]
        [Description("Direction in which the column will be sorted.")]
        public bool SortAscending
        {
            get
            {
                // throw up our arms if we're using a sorter not in-house
                if ( !(fileListView.ListViewItemSorter is FTPFileListSorter)) 
                    throw new ApplicationException("SortAscending may only be accessed if ListViewItemSorter is of type FTPFileListSorter");

                return ((FTPFileListSorter)fileListView.ListViewItemSorter)
                    .Ascending;
            }
            set
            {
                // throw up our arms if we're using a sorter not in-house
                if ( !(fileListView.ListViewItemSorter is FTPFileListSorter)) 
                    throw new ApplicationException("SortAscending may only be accessed if ListViewItemSorter is of type FTPFileListSorter");

                ((FTPFileListSorter)fileListView.ListViewItemSorter)
                    .Ascending = value;
            }
        }

        /// <summary>
        /// Sort directories before files?
        /// </summary>
        [DefaultValue(true)]
        [Description("Should directories be shown before files?")]
        [Category("Behavior")]
        public bool SortDirsPrecedeFiles
        {
            get
            {
                // throw up our arms if we're using a sorter not in-house
                if ( !(fileListView.ListViewItemSorter is FTPFileListSorter)) 
                    throw new ApplicationException("SortAscending may only be accessed if ListViewItemSorter is of type FTPFileListSorter");

                return ((FTPFileListSorter)fileListView.ListViewItemSorter)
                    .DirsPrecedeFiles;
            }
            set
            {
                // throw up our arms if we're using a sorter not in-house
                if ( !(fileListView.ListViewItemSorter is FTPFileListSorter)) 
                    throw new ApplicationException("SortAscending may only be accessed if ListViewItemSorter is of type FTPFileListSorter");

                ((FTPFileListSorter)fileListView.ListViewItemSorter)
                    .DirsPrecedeFiles = value;
            }
        }


        /// <summary>
        /// The context menu to display
        /// </summary>
        [Description("Context menu shown on right-click.")]
        [Browsable(false)]
        [DesignerSerializationVisibility(
            DesignerSerializationVisibility.Hidden)]
        [Category("Components")]
        public ContextMenu Menu
        {
            get { return itemMenu; }
        }

        /// <summary>
        /// The uploads menu item
        /// </summary>
        [Category("Components")]
        [DesignerSerializationVisibility(
            DesignerSerializationVisibility.Content)]
        [Description("Menu-item representing uploads.")]
        public MenuItem MenuItemUpload
        {
            get { return uploadMenuItem; }
        }

        /// <summary>
        /// The downloads menu item
        /// </summary>
        [Category("Components")]
        [DesignerSerializationVisibility(
            DesignerSerializationVisibility.Content)]
        [Description("Menu-item representing downloads.")]
        public MenuItem MenuItemDownload
        {
            get { return downloadMenuItem; }
        }

        /// <summary>
        /// The renames menu item
        /// </summary>
        [DesignerSerializationVisibility(
            DesignerSerializationVisibility.Content)]
        [Category("Components")]
        [Description("Menu-item representing renaming.")]
        public MenuItem MenuItemRename
        {
            get { return renameMenuItem; }
        }

        /// <summary>
        /// The directory creation menu item.
        /// </summary>
        [DesignerSerializationVisibility(
            DesignerSerializationVisibility.Content)]
        [Description("Menu-item representing directory creation.")]
        [Category("Components")]
        public MenuItem MenuItemCreateDirectory
        {
            get { return createDirMenuItem; }
        }

        /// <summary>
        /// The deletions menu item.
        /// </summary>
        [Category("Components")]
        [Description("Menu-item representing deleting.")]
        [DesignerSerializationVisibility(
            DesignerSerializationVisibility.Content)]
        public MenuItem MenuItemDelete
        {
            get { return deleteMenuItem; }
        }

        /// <summary>
        /// List of indices of checked items.
        /// </summary>
        [DesignerSerializationVisibility(
             DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ListView.CheckedIndexCollection CheckedIndices
        {
            get { return fileListView.CheckedIndices; }
        }

        /// <summary>
        /// List of checked items.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(
            DesignerSerializationVisibility.Hidden)]
        public ListView.CheckedListViewItemCollection CheckedItems
        {
            get { return fileListView.CheckedItems; }
        }

        /// <summary>
        /// Columns of the view.
        /// </summary>
        [MergableProperty(false)]
        [Browsable(false)]
        public ListView.ColumnHeaderCollection Columns
        {
            get { return fileListView.Columns; }
        }

        /// <summary>
        /// Custom filter for files (overrides wildcard filtering, if non-null)
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        public FileFilter CustomFilter
        {
            get { return customFilter; }
            set { customFilter = value; }
        }

        /// <summary>
        /// List of items in view.
        /// </summary>
        [MergableProperty(false)]
        [Browsable(false)]
        public FTPFileListItem[] FileItems
        {
            get
            {
                // This returns a snapshot array. Adding or removing list items later does not
                // change an array already returned.
                return new ArrayList(fileListView.Items).ToArray(
                    typeof(FTPFileListItem)) as FTPFileListItem[];
            }
        }

        /// <summary>
        /// Item that has focus.
        /// </summary>
        [MergableProperty(false)]
        [Browsable(false)]
        public FTPFileListItem FocusedFile
        {
            get { return (FTPFileListItem)fileListView.FocusedItem; }
        }

        /// <summary>
        /// The sorter used to sort the items in list view, if set.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(
            DesignerSerializationVisibility.Hidden)]
        public IComparer ListViewItemSorter
        {
            get { return fileListView.ListViewItemSorter; }
            set { fileListView.ListViewItemSorter = value; }
        }

        /// <summary>
        /// List of selected items.
        /// </summary>
        [MergableProperty(false)]
        [Browsable(false)]
        public FTPFileListItem[] SelectedFileItems
        {
            get
            {
                // ignore .. and . entries    
                ArrayList items = new ArrayList();
                // "." and ".." are left out, so every action on the selection (rename, transfer,
                // delete, drag) skips the directory entries. An empty array results when nothing
                // else is selected.
                foreach (FTPFileListItem item in fileListView.SelectedItems)
                {
                    if (item.FileInfo.Name != "." && 
                        item.FileInfo.Name != "..")
                    {
                        items.Add(item);
                    }
                }
                return items.ToArray(typeof(FTPFileListItem)) 
                    as FTPFileListItem[];
            }
        }

        /// <summary>
        /// Item at the top of the list view
        /// </summary>
        [DesignerSerializationVisibility(
            DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ListViewItem TopItem
        {
            get { return fileListView.TopItem; }
        }
#endregion

        #region getter/setter

        /// <summary>
        /// Occurs after a label has been edited but before the corresponding file is renamed.
        /// </summary>
        /// 
        [Description("Occurs after a label has been edited but before the corresponding file is renamed.")]
        [Category("Behavior")]        
        public event LabelEditEventHandler AfterLabelEdit
        {
            // Synchronized accessors lock the instance while handlers are added or removed.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add 
            {
                afterLabelEdit += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                afterLabelEdit -= value;
            }
        }

        /// <summary>
        /// Occurs before a file is deleted. Use SelectedFiles to see
        /// which files will be deleted.
        /// </summary>
        /// 
        [Description("Occurs before a file is deleted.  " + 
            "Use SelectedFiles to see which files will be deleted.")]
        [Category("Behavior")]
        public event CancelEventHandler DeletingFile
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add 
            {
                deletingFile += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                deletingFile -= value;
            }
        }
        #endregion


        #region Event handlers

        /// <summary>
        /// Handles loading of the control
        /// </summary>
        /// <param name="sender">object that caused the event</param>
        /// <param name="e">event arguments</param>
        private void FTPItemList_Load(object sender, System.EventArgs e)
        {
            // At design time the control attaches to the first ExFTPConnection in the container,
            // if it has none. It shows the warning label while none is set and adds two sample
            // rows so the columns can be previewed.
            if (DesignMode)
            {
                // link to the first connection found in the container
                if (Container != null && Connection == null)
                {
                    foreach (object component in Container.Components)
                    {
                        if (component is ExFTPConnection)
                        {
                            Connection = (ExFTPConnection)component;
                            break;
                        }
                    }
                }
                warningLabel.Visible = (Connection == null);
                warningLabel.BringToFront();

                // show sample items in the designer
                fileListView.Items.Add(
                    CreateListViewItem("Directory", true, 0, DateTime.Now));
                fileListView.Items.Add(
                    CreateListViewItem("File", false, 1024, DateTime.Now));
            }
            else
            {
                // Menu enablement is read from the Allow* properties once, at load. Setting them
                // afterwards does not change the menu items.
                uploadMenuItem.Enabled = AllowUpload;
                downloadMenuItem.Enabled = AllowDownload;
                deleteMenuItem.Enabled = AllowDelete;
                renameMenuItem.Enabled = AllowRename;
                createDirMenuItem.Enabled = AllowCreateDirectory;
            }
        }

        /// <summary>
        /// Handles resizing, stretching the first column to fill the width
        /// </summary>
        /// <param name="sender">object that caused the event</param>
        /// <param name="e">event arguments</param>
        private void FTPListView_Resize(object sender, System.EventArgs e)
        {
            int otherWidth = 0;
            // The loop starts at 1 so that column 0, the one being stretched, is not counted in
            // the other widths.
            for (int i = 1; i < fileListView.Columns.Count; i++)
            {
                otherWidth += fileListView.Columns[i].Width;
            }
            if (fileListView.Columns.Count > 0)
            {
                // The first column takes whatever width the other columns leave, minus a further
                // 17 pixels. For example, a 321-pixel client area with the size (60) and date
                // (120) columns gives 321 - 180 - 17 = 124. This runs on every resize, so a width
                // set by hand on column 0 is overwritten.
                fileListView.Columns[0].Width 
                    = fileListView.ClientRectangle.Width - otherWidth - 17;
            }
        }

        /// <summary>
        /// Handles column clicks
        /// </summary>
        /// <param name="sender">object that caused the event</param>
        /// <param name="e">ListViewItem arguments</param>
        protected virtual void fileListView_ColumnClick(object sender, 
            ColumnClickEventArgs e)
        {
            if (fileListView.ListViewItemSorter is FTPFileListSorter)
            {
                FTPFileListSorter sorter 
                    = fileListView.ListViewItemSorter as FTPFileListSorter;
                // IndexOf returns -1 if the current sort column was removed. Any click then counts
                // as a new column and sorts ascending.
                int index = fileListView.Columns.IndexOf(sorter.SortColumn);
                if (e.Column == index)
                {
                    // update sort order
                    sorter.Ascending = !sorter.Ascending;
                }
                else
                {
                    // set new column, and ascending
                    sorter.Ascending = true; 
                    // The cast assumes every column is an FTPColumnHeader. That holds for the
                    // three columns added in the constructor.
                    sorter.SortColumn 
                        = (FTPColumnHeader)fileListView.Columns[e.Column];
                }

                // actual sort
                fileListView.Sort();
            }
        }


        /// <summary>
        /// Handles double clicking
        /// </summary>
        /// <param name="sender">object that caused the event</param>
        /// <param name="e">mouse arguments</param>
        protected virtual void fileListView_DoubleClick(object sender, 
            EventArgs e)
        {
            try
            {
                // The wait cursor is restored in finally, so an exception from OnSelectItem does
                // not leave it showing.
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

                // check if more than one file is selected
                if ( fileListView.SelectedItems.Count == 1 ) 
                {
                    // select single item
                    OnSelectItem(
                        (FTPFileListItem)fileListView.SelectedItems[0],
                        false);
                }
            }
            finally
            {
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Handles mouse clicks, and shows menu on right-click.
        /// </summary>
        /// <param name="sender">object that caused event</param>
        /// <param name="e">mouse arguments</param>
        protected virtual void fileListView_MouseUp(object sender, 
            MouseEventArgs e)
        {
            // show menu on right-click
            if(e.Button == MouseButtons.Right) 
            {    
                OnShowMenu(new Point(e.X,e.Y));
            }
        }


        /// <summary>
        /// Handles label editing complete. 
        /// </summary>
        /// <param name="sender">object that caused the event</param>
        /// <param name="e">label edit event arguments</param>
        protected virtual void fileListView_AfterLabelEdit(object sender,
            LabelEditEventArgs e)
        {
            // A null label means the user ended the edit without changing the text. Nothing is
            // vetoed or renamed then.
            if ( e.Label != null )
            {
                // see if label change should be vetoed at handler level
                if ( afterLabelEdit != null )
                {
                    // Subscribers get their own args object, and only its CancelEdit is copied
                    // back. A subscriber cancelling stops the rename before the derived class is
                    // asked.
                    LabelEditEventArgs eventArgs = new LabelEditEventArgs(
                        e.Item, e.Label);
                    afterLabelEdit(this, eventArgs);
                    if (eventArgs.CancelEdit)
                    {
                        e.CancelEdit = true;
                        return;
                    }
                }

                // give derived class opportunity to veto
                e.CancelEdit 
                    = !OnNameChange(this.FileItems[e.Item], e.Label);

                // set the new file name
                if ( !e.CancelEdit )
                {
                    // e.Item is a position in the ListView's items, so it indexes a fresh
                    // FileItems array in the same order.
                    this.FileItems[e.Item].FileName = e.Label;
                }
            }
        }

        /// <summary>
        /// Handles keyboard presses
        /// </summary>
        /// <param name="sender">ListView that generated the event</param>
        /// <param name="e">key event arguments</param>
        protected virtual void fileListView_KeyUp(object sender, 
            KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Delete:
                    // The Delete key checks the allowDelete field, not the menu item's Enabled
                    // state.
                    if (allowDelete)
                        DeleteSelectedItems();
                    break;
                case Keys.F5:
                    RefreshFileList();
                    break;
            }
        }


        /// <summary>
        /// Handles item drag events, and starts drag and drop
        /// </summary>
        /// <param name="sender">panel in drag</param>
        /// <param name="e">drag arguments</param>
        protected virtual void fileListView_ItemDrag(object sender, 
            ItemDragEventArgs e)
        {
            // drag the selected files
            IDataObject dataObj = GetDragData(this.SelectedFileItems);
            // The base GetDragData returns null, so dragging does nothing unless a derived class
            // supplies data. Only a copy effect is offered.
            if ( dataObj != null)
            {
                // drag-and-drop
                DoDragDrop(dataObj, DragDropEffects.Copy);
            }
        }
        #endregion

        #region Menu commands


        private void deleteMenuItem_Click(object sender, System.EventArgs e)
        {
            if (allowDelete)
                DeleteSelectedItems();
        }

        private void createDirMenuItem_Click(object sender, System.EventArgs e)
        {
            CreateDirectory();
        }

        private void renameMenuItem_Click(object sender, System.EventArgs e)
        {
            // The check is made again at click time because the menu item may be triggered even
            // when AllowRename is false.
            if (AllowRename)
                RenameSelectedItem();
        }

        private void downloadMenuItem_Click(object sender, System.EventArgs e)
        {
            TransferSelectedItems();
        }


        private void uploadMenuItem_Click(object sender, System.EventArgs e)
        {
            TransferSelectedItems();
        }

        #endregion

        #region Public interface

        /// <summary>
        /// Create directory
        /// </summary>
        public void CreateDirectory()
        {
            try
            {
                // check for any existing directories with the same name, and
                // increment a number for the default name until we
                // don't match any
                string name;
                int count = 0;
                
                // The default name is the menu item's text, then that text with " 1", " 2" and so
                // on added. For example, "New Folder" taken gives "New Folder 1". Changing
                // createDirMenuItem.Text changes the default folder name. The comparison is
                // case-sensitive.
                while (true)
                {
                    // name to check
                    name = createDirMenuItem.Text;
                    if (count > 0)
                        name = name + " " + count;

                    // check all items
                    bool match = false;
                    // Only entries currently in the list are checked. Names that are hidden by the
                    // filter or by ShowDirectories are not seen here.
                    foreach (FTPFileListItem fileListItem in FileItems)
                    {
                        if (fileListItem.FileInfo.Name == name)
                        {
                            match = true;
                            break;
                        }
                    }

                    // no match found, so we're done
                    if ( !match ) 
                        break;

                    // otherwise try again with a different name
                    count++;
                }

                // create the directory
                OnCreateDirectory(name);
            }
            catch ( Exception ex )
            {
                // Any failure, including one from OnCreateDirectory, is logged and swallowed, so
                // callers get no exception.
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Rename the selected item
        /// </summary>
        public void RenameSelectedItem()
        {
            // rename selected file
            if ( this.SelectedFileItems.Length == 1 )
            {
                this.SelectedFileItems[0].BeginEdit();
            }
        }

        /// <summary>
        /// Transfer the selected items.
        /// </summary>
        public void TransferSelectedItems()
        {
            try
            {
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

                // Upload and download share this path with forceTransfer set to true. The derived
                // class decides the direction.
                foreach (FTPFileListItem fileListItem in SelectedFileItems)
                {
                    OnSelectItem(fileListItem, true);
                }
            }
            finally
            {
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// Delete the selected items.
        /// </summary>
        public void DeleteSelectedItems()
        {
            // ignore request if none selected
            if ( this.SelectedFileItems.Length > 0 )
            {
                // give the user an opportunity to cancel
                CancelEventArgs cancelArgs = new CancelEventArgs(false);
                // Handlers of DeletingFile run before any prompt. Cancelling there skips the
                // prompts and the deletes.
                if (deletingFile != null)
                {
                    deletingFile(this, cancelArgs);
                }

                // user didn't cancel, so attempt delete  
                if (!cancelArgs.Cancel)
                {
                    // Several selected items with prompting on get one confirmation for the whole
                    // set. A single item with prompting on gets its own prompt inside the loop
                    // instead.
                    bool deleteAll = false;
                    if (this.SelectedFileItems.Length > 1 && 
                        promptOnDelete)
                    {
                        // ask first
                        if (!MultiDeletePrompt())
                            return;

                        deleteAll = true;
                    }

                    // make a copy of the collection because the deletion
                    // alters the collection in the ListView
                    FTPFileListItem[] items = this.SelectedFileItems;

                    // delete the selection
                    foreach (FTPFileListItem selectedItem in items)
                    {
                        // Each delete is tried on its own. A failure is logged and the rest of the
                        // selection is still processed.
                        try
                        {
                            if ( deleteAll                          // no prompt
                                || !promptOnDelete                  // no prompt
                                || DeletePrompt(selectedItem.FileInfo.Name))
                            {
                                OnDeleteItem(selectedItem);
                            }
                        }
                        catch(Exception ex)
                        {
                            log.Error(ex.Message, ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the instance of the FTPFileItem with the file name
        /// associated with the file list item
        /// </summary>
        /// <param name="fileName">name of file to look for</param>
        /// <param name="ignoreCase">whether or not to perform 
        /// a case-insensitive search
        /// </param>
        /// <returns><c>FTPFileListItem</c> with <c>fileName</c> as 
        /// the file item file name</returns>
        public FTPFileListItem FindFileListItem(string fileName, 
            bool ignoreCase)
        {
            // find match with passed in file name
            foreach (FTPFileListItem item in this.fileListView.Items)
            {
                // compare file names with possible case ignore
                if (String.Compare(fileName, item.FileInfo.Name, ignoreCase) 
                    == 0)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the instance of the FTPFileItem with the file name
        /// associated with the file list item
        /// </summary>
        /// <param name="fileName">name of file to look for</param>
        /// <returns><c>FTPFileListItem</c> with <c>fileName</c> as 
        /// the file item file name</returns>
        public FTPFileListItem FindFileListItem(string fileName)
        {
            // find match with passed in file name
            foreach(FTPFileListItem item in this.fileListView.Items)
            {
                // compare file names (case-sensitive)
                if (String.Compare(fileName, item.FileInfo.Name, false) == 0)
                {
                    return item;
                }
            }

            return null;
        }
        #endregion

        #region Base class overrides

        /// <summary>
        /// Select item handler (all derived classes must over-ride)
        /// </summary>
        /// <param name="selectedItem">file-system item selected</param>
		/// <param name="forceTransfer">whether or not to force the 
		/// transfer</param>
        protected virtual void OnSelectItem(FTPFileListItem selectedItem,
			bool forceTransfer)
        {
        }

        /// <summary>
        /// Rename item handler - derived class must over-ride
        /// </summary>
        /// <param name="selectedItem"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        protected virtual bool OnNameChange(FTPFileListItem selectedItem, 
            string newName)
        {
            return false;
        }

        // delete item
        protected virtual void OnDeleteItem(FTPFileListItem fileItem)
        {
        }

        // create directory
        protected virtual void OnCreateDirectory(string name)
        {
        }

        /// <summary>
        /// Drag and drop helper
        /// </summary>
        protected virtual IDataObject GetDragData(FTPFileListItem[] items)
        {
            return null;
        }

        /// <summary>
        /// Refreshes the file list
        /// </summary>
        public virtual void RefreshFileList()
        {
        }
        #endregion

        #region Helpers


        private bool MultiDeletePrompt()
        {
		    // prompt and return result
		    DialogResult dr = MessageBox.Show(this, 
			    messages.DeleteMultiplePrompt, messages.DeleteTitle,
			    MessageBoxButtons.YesNo, MessageBoxIcon.Question,
			    MessageBoxDefaultButton.Button2);
		    return dr == DialogResult.Yes;
        }

        private bool DeletePrompt(string name)
        {
		    // format prompt
		    string prompt = string.Format(messages.DeletePrompt, name);

		    // prompt and return result
		    DialogResult dr = MessageBox.Show(this, 
			    prompt, messages.DeleteTitle, MessageBoxButtons.YesNo,
			    MessageBoxIcon.Question, 
			    MessageBoxDefaultButton.Button2 );
		    return dr == DialogResult.Yes;
        }


        /// <summary>
        /// Create a list item from a file
        /// </summary>
        /// <param name="file">file to create item from</param>
        /// <returns>list item representing file</returns>
        protected virtual FTPFileListItem CreateListViewItem(FTPFile file)
        {
            // Directories are checked before links, so an entry flagged as both gets the directory
            // icon. The built-in icons sit at fixed slots 0 to 2 in the resource image list.
            int iconIndex;
            if(file.Dir)
            {
                iconIndex = DIR_ICON_INDEX;
            }
            else if(file.Link)
            {
                iconIndex = LINK_ICON_INDEX;
            }
            else
            {
                string ext = "";
                // Work out the icon based on the file extension
                if(file.Name.LastIndexOf(".") >= 0) 
                {
                   // The extension starts after the first dot, not the last. For "a.tar.gz" that
                   // gives "tar.gz", and icons are cached per that whole string. A name like
                   // ".profile" gives "profile".
                   ext = file.Name.Substring(file.Name.IndexOf(".")+1);
                }
                if(ext=="") 
                {
                    iconIndex = FILE_ICON_INDEX;
                }
                else
                {
					// Have we already got it
					if(!iconIndexTable.ContainsKey(ext))
					{
						try
						{
							// Get the icon
							Icon icon = GetIcon(ext);
							// The new icon is appended, so its index is always Count-1 right after
							// the Add. That index is what gets stored in the table.
							fileIconList.Images.Add(icon);
							iconIndexTable[ext] 
								= fileIconList.Images.Count-1;
						}
						catch(Exception ex)
						{
							log.Error("Error getting icon for {0}",
								ex, ext);
							// A failed lookup is cached as the generic file icon, so the shell is
							// not asked again for that extension.
							iconIndexTable[ext] 
								= FILE_ICON_INDEX;
						}
					}

					// Get the icon index
					iconIndex = (int)iconIndexTable[ext];
                }
            }

            return new FTPFileListItem(file,
                fileListView.Columns, iconIndex);
        }

        /// <summary>
        /// Create a list item from a file name and size
        /// </summary>
        /// <param name="name">name of the file</param>
        /// <param name="isDir">is this a directory?</param>
        /// <param name="size">file size in bytes</param>
        /// <param name="modifiedDate">last modifed time on an FTP Server</param>
        /// <returns>list item representing file</returns>
        protected virtual FTPFileListItem CreateListViewItem(string name, bool isDir, 
            long size, DateTime modifiedDate)
        {
            return CreateListViewItem(new FTPFile(name, size, isDir, modifiedDate));
        }

        /// <summary>
        /// Uses wildcard filter to determine whether or not the passed
        /// file should be displayed in a list
        /// </summary>
        /// <param name="file">file whose name will be checked against wildcard
        /// </param>
        /// <returns>true if file should be displayed, false otherwise</returns>
        protected bool ShowFile(FTPFile file)
        {
            // Check if we have a filter for the file name
            if(customFilter!=null) 
            {
                // A custom filter replaces the wildcard completely. The wildcard is not consulted
                // at all while customFilter is set.
                return customFilter(file);
            }
            return wildcardFilter.Accept(file);
        }

        protected bool ShowFile(string name, long size, DateTime lastModifiedTime)
        {
            // The entry is tested as a non-directory, so directory-specific filtering does not
            // apply through this overload.
            return ShowFile(new FTPFile(name, size, false, lastModifiedTime));
        }
        protected FTPFileListItem FindItem(FTPFile file)
        {
            foreach(FTPFileListItem item in this.FileItems)
            {
                // Matching is by reference, not by name. Only the same FTPFile instance that built
                // the item is found.
                if(item.FileInfo == file)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Auto-sizes label so that it can display full text without clipping
        /// </summary>
        /// <param name="label">label to auto-size</param>
        protected void AutoResizeLabel(Label label) 
        {
            using(Graphics g = label.CreateGraphics()) 
            {
                int width = (int)g.MeasureString(label.Text, label.Font).Width;
                // Three pixels are added to the measured text width. MeasureString returns a
                // float, which is truncated before that.
                label.Width = width+3;
            }
        }

		/// <summary>
		/// Provides cut/copy/paste/etc. functionality on TextBox objects
		/// </summary>
		/// <param name="textBox">textbox to operate on</param>
		/// <param name="e">keyboard event args</param>
		/// <returns>true if keys handled, false otherwise</returns>
		protected bool ProcessShortcuts(TextBox textBox, KeyEventArgs e)
		{
			// Only Ctrl combinations are handled. Unlisted keys return false so the caller can
			// process them.
			if(e.Control)
			{
				switch(e.KeyCode)
				{
					case Keys.A:
						textBox.SelectAll();
						break;
					case Keys.C:
						textBox.Copy();
						break;
					case Keys.X:
						textBox.Cut();
						break;
					case Keys.V:
						textBox.Paste();
						break;
					case Keys.Z:
						textBox.Undo();
						break;
					default:
						return false;
				}
				return true;
			}
			return false;
		}
        private static Icon GetIcon(string extension)
        {
            // providing SHGFI_USEFILEATTRIBUTES and FILE_ATTRIBUTE_NORMAL means
            // that it gets around the issue that the file doesn't exist
            ShellFileInfo shfi = new ShellFileInfo();
            // A made-up name "file.<ext>" plus SHGFI_USEFILEATTRIBUTES lets the shell pick the
            // icon from the extension alone, without touching the disk. FILE_ATTRIBUTE_NORMAL
            // tells it to treat the name as a plain file.
            SHGetFileInfo("file." + extension, FILE_ATTRIBUTE_NORMAL, 
                ref shfi, (uint)Marshal.SizeOf(shfi), 
                SHGFI_ICON | SHGFI_SMALLICON | SHGFI_USEFILEATTRIBUTES);

            // The icon is built straight from the shell handle in the struct. If the call fills
            // nothing, IconHandle stays zero.
            return Icon.FromHandle(shfi.IconHandle);	
        }

        #endregion

        #region IFTPComponent overrides

        /// <summary>
        /// Link passed component to this one
        /// </summary>
        /// <param name="component"></param>
        public override void LinkComponent(IFTPComponent component)
        {
            if (component is ExFTPConnection)
                this.Connection = component as ExFTPConnection;
        }

        #endregion

    }
}
