using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Util.Debug;
using SizeFormatting;


namespace EnterpriseDT.Net.Ftp.Forms
{
	/// <summary>
	/// Summary description for StatusBar.
	/// </summary>
	[DefaultProperty("Connection"), ToolboxBitmap(typeof(FTPStatusBar))]
	public partial class FTPStatusBar :  EnterpriseDT.Net.Ftp.Forms.FTPControl
	{
		// Win32 constants used to switch the progress bar into marquee mode
		private const int WM_USER = 1024;
		private const int PBM_SETMARQUEE = WM_USER + 10;
		private const int GWL_STYLE = -16;
		private const int PBS_MARQUEE = 8;

		[DllImport("user32.dll", EntryPoint = "GetWindowLong")]
		private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll", EntryPoint = "SetWindowLong")]
		private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		[DllImport("User32", EntryPoint = "SendMessage", SetLastError = true)]
		private static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);

		private System.Windows.Forms.Panel transferPanel;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Button stopButton;
		private System.Windows.Forms.Label percentageLabel;
		private System.Windows.Forms.Label timeLeftLabel;
		private System.Windows.Forms.Label speedLabel;
		private System.Windows.Forms.Label statusLabel;
		private System.Windows.Forms.Label sizeLabel;

		private EnterpriseDT.Util.Debug.Logger log = EnterpriseDT.Util.Debug.Logger.GetLogger("FTPStatusBar");

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		// Use to control appearance of label whilst it has focus
		private bool visibleWhenIdle = true;

		// Used to calculate transfer speed
		private Queue transferLog = new Queue();

		private DateTime beginTransfer = DateTime.MinValue;

		// the actual values of the local property
		private System.Windows.Forms.ButtonState btState;
		private bool isDownload;

		private bool transferVisible = true;
		private bool timeLeftVisible = true;
		private bool speedVisible = true;
		private bool sizeVisible = true;
		private bool percentageVisible = true;

		private DateTime lastTransferMessageTime = DateTime.MinValue;
		/// <summary>
		/// A value of -1 means the size is unknown.
		/// </summary>
		private long totalFileSize = -1;
		/// <summary>
		/// A value of zero means no speed reading has been taken yet.
		/// </summary>
		private double averageBytesPerSecond = 0;

		private bool transferVisibleWhenIdle = false;

		// first part - status (added in User Messages)
		private string initialStatusLabelText = "FTP Connection property not set";

		// Strings used for messages
		private Messages messages_ = new Messages();

		/// <summary>
		/// Messages class used to display messages to the user.
		/// </summary>
		public class Messages
		{
			private const string TEXT_CONNECTING 			= "Connecting to";
			private const string TEXT_CONNECTED 			= "Connected to";
			private const string TEXT_CONNECTION_FAILURE 	= "Failed to connect to";

			private const string TEXT_LISTING 				= "Listing";
			private const string TEXT_DOWNLOAD 				= "Downloading";
			private const string TEXT_DOWNLOAD_COMPLETE 	= "Download complete";
			private const string TEXT_DOWNLOAD_CANCELLED 	= "Download cancelled";
			private const string TEXT_UPLOAD 				= "Uploading";
			private const string TEXT_UPLOAD_COMPLETE 		= "Upload complete";
			private const string TEXT_UPLOAD_CANCELLED 		= "Upload cancelled";

			private string textConnecting = TEXT_CONNECTING;
			private string textConnected = TEXT_CONNECTED;
			private string textConnectionFailure = TEXT_CONNECTION_FAILURE;
			private string textListing = TEXT_LISTING;
			private string textDownload = TEXT_DOWNLOAD;
			private string textDownloadComplete = TEXT_DOWNLOAD_COMPLETE;
			private string textDownloadCancelled = TEXT_DOWNLOAD_CANCELLED;
			private string textUpload = TEXT_UPLOAD;
			private string textUploadComplete = TEXT_UPLOAD_COMPLETE;
			private string textUploadCancelled = TEXT_UPLOAD_CANCELLED;

			/// <summary>
			/// The text displayed when connecting to a server.
			/// </summary>
			[Category("Text"), Description("Text displayed when connecting to a server."), Localizable(true), DefaultValue(TEXT_CONNECTING)]
			public string TextConnecting
			{
				get { return textConnecting; }
				set { textConnecting = value; }
			}

			/// <summary>
			/// The text displayed when a connection has been established.
			/// </summary>
			[Category("Text"), Description("Text displayed when a connection has been established."), Localizable(true), DefaultValue(TEXT_CONNECTED)]
			public string TextConnected
			{
				get { return textConnected; }
				set { textConnected = value; }
			}

			/// <summary>
			/// The text displayed when an attempt to connect has failed.
			/// </summary>
			[Category("Text"), Description("Text displayed when an attempt to connect has failed."), Localizable(true), DefaultValue(TEXT_CONNECTION_FAILURE)]
			public string TextConnectionFailure
			{
				get { return textConnectionFailure; }
				set { textConnectionFailure = value; }
			}

			/// <summary>
			/// The text displayed when a directory listing is being fetched.
			/// </summary>
			[Category("Text"), Description("Text displayed when a directory listing is being fetched."), Localizable(true), DefaultValue(TEXT_LISTING)]
			public string TextListing
			{
				get { return textListing; }
				set { textListing = value; }
			}

			/// <summary>
			/// The text displayed when a file is being downloaded.
			/// </summary>
			[Category("Text"), Description("Text displayed when a file is being downloaded."), Localizable(true), DefaultValue(TEXT_DOWNLOAD)]
			public string TextDownload
			{
				get { return textDownload; }
				set { textDownload = value; }
			}

			/// <summary>
			/// The text displayed when a file has been downloaded.
			/// </summary>
			[Category("Text"), Description("Text displayed when a file has been downloaded."), Localizable(true), DefaultValue(TEXT_DOWNLOAD_COMPLETE)]
			public string TextDownloadComplete
			{
				get { return textDownloadComplete; }
				set { textDownloadComplete = value; }
			}

			/// <summary>
			/// The text displayed when a download has been cancelled.
			/// </summary>
			[Category("Text"), Description("Text displayed when a download has been cancelled."), Localizable(true), DefaultValue(TEXT_DOWNLOAD_CANCELLED)]
			public string TextDownloadCancelled
			{
				get { return textDownloadCancelled; }
				set { textDownloadCancelled = value; }
			}

			/// <summary>
			/// The text displayed when a file is being uploaded.
			/// </summary>
			[Category("Text"), Description("Text displayed when a file is being uploaded."), Localizable(true), DefaultValue(TEXT_UPLOAD)]
			public string TextUpload
			{
				get { return textUpload; }
				set { textUpload = value; }
			}

			/// <summary>
			/// The text displayed when a file has been uploaded.
			/// </summary>
			[Category("Text"), Description("Text displayed when a file has been uploaded."), Localizable(true), DefaultValue(TEXT_UPLOAD_COMPLETE)]
			public string TextUploadComplete
			{
				get { return textUploadComplete; }
				set { textUploadComplete = value; }
			}

			/// <summary>
			/// The text displayed when an upload has been cancelled.
			/// </summary>
			[Category("Text"), Description("Text displayed when a download has been cancelled."), Localizable(true), DefaultValue(TEXT_UPLOAD_CANCELLED)]
			public string TextUploadCancelled
			{
				get { return textUploadCancelled; }
				set { textUploadCancelled = value; }
			}
		}

		/// <summary>
		/// Basic public constructor.
		/// </summary>
		public FTPStatusBar()
		{
			InitializeComponent();

			// Set some properties
			btState = System.Windows.Forms.ButtonState.Inactive;
			// The designer-set label text is captured here and restored in design mode whenever
			// the connection is cleared.
			initialStatusLabelText = StatusLabel.Text;

			// this controls the ... autoEllipsis
			this.StatusLabel.AutoEllipsis = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}

				if (Connection != null)
				{
					// Setting Connection to null runs unlinkFTPConnection, so the connection stops
					// holding references to this disposed control.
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
			this.transferPanel = new System.Windows.Forms.Panel();
			this.statusLabel = new System.Windows.Forms.Label();
			this.sizeLabel = new System.Windows.Forms.Label();
			this.speedLabel = new System.Windows.Forms.Label();
			this.percentageLabel = new System.Windows.Forms.Label();
			this.timeLeftLabel = new System.Windows.Forms.Label();
			this.stopButton = new System.Windows.Forms.Button();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.transferPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// transferPanel
			// 
			this.transferPanel.Controls.Add(this.progressBar);
			this.transferPanel.Controls.Add(this.stopButton);
			this.transferPanel.Controls.Add(this.timeLeftLabel);
			this.transferPanel.Controls.Add(this.percentageLabel);
			this.transferPanel.Controls.Add(this.speedLabel);
			this.transferPanel.Controls.Add(this.sizeLabel);
			this.transferPanel.Dock = System.Windows.Forms.DockStyle.Right;
			this.transferPanel.Location = new System.Drawing.Point(210, 0);
			this.transferPanel.Name = "transferPanel";
			this.transferPanel.Size = new System.Drawing.Size(332, 16);
			this.transferPanel.TabIndex = 17;
			// 
			// statusLabel
			// 
			this.statusLabel.BackColor = System.Drawing.SystemColors.Control;
			this.statusLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.statusLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.statusLabel.Location = new System.Drawing.Point(0, 0);
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(154, 16);
			this.statusLabel.TabIndex = 19;
			this.statusLabel.Text = "FTPConnection property not set.";
			// 
			// sizeLabel
			// 
			this.sizeLabel.BackColor = System.Drawing.SystemColors.Control;
			this.sizeLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.sizeLabel.Dock = System.Windows.Forms.DockStyle.Left;
			this.sizeLabel.Location = new System.Drawing.Point(0, 0);
			this.sizeLabel.Name = "sizeLabel";
			this.sizeLabel.Size = new System.Drawing.Size(56, 16);
			this.sizeLabel.TabIndex = 18;
			this.sizeLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// speedLabel
			// 
			this.speedLabel.BackColor = System.Drawing.SystemColors.Control;
			this.speedLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.speedLabel.Dock = System.Windows.Forms.DockStyle.Left;
			this.speedLabel.Location = new System.Drawing.Point(0, 0);
			this.speedLabel.Name = "speedLabel";
			this.speedLabel.Size = new System.Drawing.Size(66, 16);
			this.speedLabel.TabIndex = 20;
			this.speedLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// percentageLabel
			// 
			this.percentageLabel.BackColor = System.Drawing.SystemColors.Control;
			this.percentageLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.percentageLabel.Dock = System.Windows.Forms.DockStyle.Left;
			this.percentageLabel.Location = new System.Drawing.Point(66, 0);
			this.percentageLabel.Name = "percentageLabel";
			this.percentageLabel.Size = new System.Drawing.Size(35, 16);
			this.percentageLabel.TabIndex = 21;
			this.percentageLabel.Text = "0%";
			this.percentageLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// timeLeftLabel
			// 
			this.timeLeftLabel.BackColor = System.Drawing.SystemColors.Control;
			this.timeLeftLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.timeLeftLabel.Dock = System.Windows.Forms.DockStyle.Left;
			this.timeLeftLabel.Location = new System.Drawing.Point(101, 0);
			this.timeLeftLabel.Name = "timeLeftLabel";
			this.timeLeftLabel.Size = new System.Drawing.Size(59, 16);
			this.timeLeftLabel.TabIndex = 22;
			this.timeLeftLabel.Text = "00:00:00";
			this.timeLeftLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// stopButton
			// 
			this.stopButton.Dock = System.Windows.Forms.DockStyle.Left;
			this.stopButton.Location = new System.Drawing.Point(160, 0);
			this.stopButton.Name = "stopButton";
			this.stopButton.Size = new System.Drawing.Size(17, 16);
			this.stopButton.TabIndex = 23;
			this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
			this.stopButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.stopButton_MouseDown);
			this.stopButton.MouseLeave += new System.EventHandler(this.stopButton_MouseLeave);
			this.stopButton.MouseUp += new System.Windows.Forms.MouseEventHandler(this.stopButton_MouseUp);
			this.stopButton.Paint += new System.Windows.Forms.PaintEventHandler(this.stopButton_Paint);
			// 
			// progressBar
			// 
			this.progressBar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.progressBar.Location = new System.Drawing.Point(177, 0);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(155, 16);
			this.progressBar.TabIndex = 24;
			// 
			// FTPStatusBar
			// 
			this.Controls.Add(this.statusLabel);
			this.Controls.Add(this.transferPanel);
			this.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.Name = "FTPStatusBar";
			this.Size = new System.Drawing.Size(500, 16);
			this.Load += new System.EventHandler(this.StatusBar_Load);
			this.transferPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
#endregion

		/// <summary>
		/// The Panel containing the ProgressBar, StopButton, TimeLeftLabel, PercentageLabel, SpeedLabel and SizeLabel fields.
		/// </summary>
		[Category("Components"), Description("Contains TimeLeftLabel, PercentageLabel, SpeedLabel, StopButton and ProgressBar."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public System.Windows.Forms.Panel TransferPanel
		{
			get { return transferPanel; }
		}

		/// <summary>
		/// The ProgressBar indicating progress of uploads and downloads.
		/// </summary>
		[Category("Components"), Description("ProgressBar showing how much of the current transfer is complete."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public System.Windows.Forms.ProgressBar ProgressBar
		{
			get { return progressBar; }
		}

		/// <summary>
		/// The StopButton used to cancel the current transfer.
		/// </summary>
		[Category("Components"), Description("Button that allows the user to interrupt the current transfer."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public System.Windows.Forms.Button StopButton
		{
			get { return stopButton; }
		}

		/// <summary>
		/// The TimeLeftLabel control showing an estimate of the time until the current transfer is complete.
		/// </summary>
		[Category("Components"), Description("Label showing the estimate time left for the current transfer."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public System.Windows.Forms.Label TimeLeftLabel
		{
			get { return timeLeftLabel; }
		}

		/// <summary>
		/// The PercentageLabel control showing the percentage completion of the current transfer.
		/// </summary>
		[Category("Components"), Description("Label showing the percentage of completion of the current transfer."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public System.Windows.Forms.Label PercentageLabel
		{
			get { return percentageLabel; }
		}

		/// <summary>
		/// The SpeedLabel control showing the approximate transfer speed.
		/// </summary>
		[Category("Components"), Description("Label showing the approximate current transfer speed."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public System.Windows.Forms.Label SpeedLabel
		{
			get { return speedLabel; }
		}

		/// <summary>
		/// The StatusLabel control showing status messages.
		/// </summary>
		[Category("Components"), Description("Label showing various status messages."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public System.Windows.Forms.Label StatusLabel
		{
			get { return statusLabel; }
		}

		/// <summary>
		/// The SizeLabel control showing size of the file being transferred.
		/// </summary>
		[Category("Components"), Description("Label showing the size of the currently selected file."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public System.Windows.Forms.Label FileSizeLabel
		{
			get { return sizeLabel; }
		}

		#region Properties

		/// <summary>
		/// Gets or sets the BackgroundImage.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public override System.Drawing.Image BackgroundImage
		{
			get { return base.BackgroundImage; }
			set { base.BackgroundImage = value; }
		}

		/// <summary>
		/// FTPStatusBar does not require this text.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public override System.String Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
			}
		}

		private string LocalStatusLabelText
		{
			get { return this.statusLabel.Text; }
			set { this.statusLabel.Text = value; }
		}

		private string Status
		{
			// This needs a non-null Connection. It is only reached from connection event handlers,
			// which are attached only while a connection is set.
			get { return string.Format("{0}:{1} {2}", Connection.ServerAddress, Connection.ServerPort, Connection.ServerDirectory); }
		}

		/// <summary>
		/// Controls whether or not the FTPStatusBar is docked to the bottom of its parent.
		/// </summary>
		[Localizable(true),  DefaultValue(DockStyle.Bottom)]
		public override DockStyle Dock
		{
			get
			{
				return base.Dock;
			}
			set
			{
				// Left or right docking is rejected, because the layout is a single horizontal
				// strip.
				if (value == DockStyle.Left || value == DockStyle.Right)
				{
					throw new ApplicationException(this.GetType().Name + " cannot be docked left or right.");
				}
				else
				{
					// Call base class implementation
					base.Dock = value;
				}
			}
		}

		/// <summary>
		/// FTP connection for which to show status information.
		/// </summary>
		[Category("Behavior"), Description("FTP connection for which to show status information.")]
		public override ExFTPConnection Connection
		{
			get
			{
				return base.Connection;
			}
			set
			{
				// Assigning the same connection again returns early, which avoids attaching the
				// event handlers twice.
				if (Connection == value)
				{
					return;
				}

				// Event handlers are only attached at run time, so the designer never reacts to
				// live connection events.
				if (!DesignMode)
				{
					// Handlers are unhooked from the old connection before the new one is stored,
					// while Connection still refers to the old object.
					if (Connection != null)
					{
						unlinkFTPConnection();
					}
					
					if (value != null)
					{
						linkFTPConnection(value);
					}
				}
				
				// Call base class implementation
				base.Connection = value;

				if (DesignMode)
				{
					statusLabel.Text = Connection == null ? this.initialStatusLabelText : "";
				}
			}
		}

		/// <summary>
		/// Hide/Show control when focused and no transfers taking place.
		/// </summary>
		[Category("Behavior"), 
		Description("Controls whether or not the status-bar will be shown when no transfers are taking place."),
		DefaultValue(true)]
		public bool VisibleWhenIdle
		{
			get { return this.visibleWhenIdle; }
			set { this.visibleWhenIdle = value; }
		}

		/// <summary>
		/// Controls whether or not the transfer-specific section
		/// of the status-bar will be shown when no transfers 
		/// are taking place.
		/// <para>
		/// Default: <b>false</b>
		/// </para>
		/// </summary>
		[Category("Behavior"), 
		Description("Controls whether or not the transfer-specific section of the status-bar will be shown when no transfers are taking place."),
		DefaultValue(false),
		RefreshProperties(RefreshProperties.All)]
		public bool TransferVisibleWhenIdle
        {
			get { return this.transferVisibleWhenIdle; }
			set 
			{
				// In the designer, turning this on also turns on TransferVisible, since an
				// idle-visible panel would otherwise stay hidden.
				if (DesignMode && !transferVisibleWhenIdle)
				{
					if (value)
					{
						TransferVisible = true;
					}
				}
				transferVisibleWhenIdle = value;
			}
        }

		/// <summary>
		/// Controls whether or not the transfer-specific section
		/// of the status-bar will be shown.
		/// </summary>
		[Category("Behavior"), 
		Description("Controls whether or not the transfer-specific section of the status-bar will be shown."),
		DefaultValue(true)]
		public bool TransferVisible
		{
			get { return this.transferVisible; }
			// The assignment stores the flag and sets the panel's visibility in one expression, so
			// the two always match.
			set { this.transferPanel.Visible = (this.transferVisible = value); }
		}

		/// <summary>
		/// Controls whether or not the time-left field
		/// of the status-bar will be visible.
		/// </summary>
		[Category("Behavior"),
		Description("Controls whether or not the time-left field is visible."),
		DefaultValue(true)]
		public bool TimeLeftVisible
		{
			get { return this.timeLeftVisible; }
			set { this.timeLeftLabel.Visible = (this.timeLeftVisible = value); }
		}

		/// <summary>
		/// Controls whether or not the speed field
		/// of the status-bar will be visible.
		/// </summary>
		[Category("Behavior"),
		Description("Controls whether or not the speed field is visible."),
		DefaultValue(true)]
		public bool SpeedVisible
		{
			get { return this.speedVisible; }
			set { this.speedLabel.Visible = (this.speedVisible = value); }
		}

		/// <summary>
		/// Controls whether or not the size field
		/// of the status-bar will be visible.
		/// </summary>
		[Category("Behavior"),
		Description("Controls whether or not the size field is visible."),
		DefaultValue(true)]
		public bool FileSizeVisible
		{
			get { return this.sizeVisible; }
			set { this.sizeLabel.Visible = (this.sizeVisible = value); }
		}

		/// <summary>
		/// Controls whether or not the percentage field
		/// of the status-bar will be visible.
		/// </summary>
		[Category("Behavior"),
		Description("Controls whether or not the percentage field is visible."),
		DefaultValue(true)]
		public bool PercentageVisible
		{
			get { return this.percentageVisible; }
			set { this.percentageLabel.Visible = (this.percentageVisible = value); }
		}

		/// <summary>
		/// ImeMode not supported for this control.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public new System.Windows.Forms.ImeMode ImeMode
		{
			get
			{
				return base.ImeMode;
			}
			set 
			{
				// Call base implementation
				base.ImeMode = value;
			}
		}

		/// <summary>
		/// Tab-stop not supported for this control.
		/// </summary>
		[DefaultValue(false)]
		new public bool TabStop
		{
			get
			{
				return base.TabStop;
			}
			set 
			{
				// Call base implementation
				base.TabStop = value;
			}
		}

		/// <summary>
		/// A Messages structure for settings and getting status messages.
		/// </summary>
		[Category("Behavior"), Description("Status messages displayed to users."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
		public Messages UserMessages
		{
			get { return messages_; }
		}

		#endregion

		#region Events
		
		/// <summary>
		/// Reference to client delegate for Error event.
		/// </summary>
		private FTPErrorEventHandler ErrorEventClient;


		/// <summary>
		/// Client interface to Error event.
		/// </summary>
		[Category("Behavior"), Description("Occurs the component encounters an error.")]
		public virtual event FTPErrorEventHandler Error
		{
			add {ErrorEventClient += value;}
			remove {ErrorEventClient -= value;}
		}

		/// <summary>
		/// Loads the control.
		/// </summary>
		private void StatusBar_Load(object c_, System.EventArgs e_)
		{
			// set the visible property
			this.Visible = this.DesignMode || this.VisibleWhenIdle;

			if (DesignMode)
			{
				// set some default values for design mode
				LocalStatusLabelText = messages_.TextDownload + " filename";
				transferPanel.Visible = transferVisible;
				sizeLabel.Text = ByteCountFormatter.FormatKilobytes(12345L);
				speedLabel.Text = ByteCountFormatter.FormatKilobytes(3456L) + "/s";
				percentageLabel.Text = "28%";
				timeLeftLabel.Text = new TimeSpan(0,3,45).ToString();
				progressBar.Value = 28;
			}
			else
			{
				LocalStatusLabelText = "";
				timeLeftLabel.Text = "0:00";
				sizeLabel.Text = "0 KB";
				percentageLabel.Text = "0%";
				speedLabel.Text = "0 KB/s";
				// At run time the transfer section starts shown only if TransferVisibleWhenIdle is
				// set, whatever the value of TransferVisible.
				transferPanel.Visible = transferVisibleWhenIdle;
				progressBar.Value = 0;
			}

			// if designing the count connections to set the current connection
			if (DesignMode && Container != null && Connection == null)
			{
				foreach (object comp in Container.Components)
				{
					if (comp is ExFTPConnection)
					{
						Connection = (ExFTPConnection) comp;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Called when we receive a Connecting event in order to update the status bar.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">FTPConnectionEventArgs containing event data.</param>
		private void ftpConnectionConnecting(object sender, FTPConnectionEventArgs e)
		{
			// Create the new text
			LocalStatusLabelText = messages_.TextConnecting + " " + e.ServerAddress + ":" + e.ServerPort;
		}

		/// <summary>
		/// Called when we receive the Connected event in order to update the
		/// status bar.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">FTPConnectionEventArgs containing event data.</param>
		private void ftpConnectionConnected(object sender, FTPConnectionEventArgs e)
		{
			// Create the new text
			if (e.IsConnected)
			{
				// We have successfully connected
				LocalStatusLabelText = messages_.TextConnected;
			}
			else
			{
				// Failed to connect
				LocalStatusLabelText = messages_.TextConnectionFailure;
			}

			// The connected or failure prefix was written to the label just above, and the address
			// and port are appended to it here.
			string previous = (string) LocalStatusLabelText;
			LocalStatusLabelText = previous + " " + e.ServerAddress + ":" + e.ServerPort;
		}

		/// <summary>
		/// Called when we receive the Closed event in order to update the
		/// status bar.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">FTPConnectionEventArgs containing event data.</param>
		private void ftpConnectionClosed(object sender, FTPConnectionEventArgs e)
		{
			// Create the new text
			LocalStatusLabelText = "";
		}

		/// <summary>
		/// Called when we receive the ServerDirectoryChanged event in order 
		/// to update the status bar.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">FTPDirectoryEventArgs containing event data.</param>
		private void ftpConnectionServerDirectoryChanged(object sender, FTPDirectoryEventArgs e)
		{
			// Create the new text
			LocalStatusLabelText = Status;
		}

		/// <summary>
		/// Called when we receive the DirectoryListing event in order 
		/// to update the status bar.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">FTPDirectoryListEventArgs containing event data.</param>
		private void ftpConnectionDirectoryListing(object sender, FTPDirectoryListEventArgs e)
		{
			// Create the new text
			LocalStatusLabelText = messages_.TextListing + " " + e.Directory;
		}

		/// <summary>
		/// Called when we receive the DirectoryListed event in order 
		/// to update the status bar.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">FTPDirectoryListEventArgs containing event data.</param>
		private void ftpConnectionDirectoryListed(object sender, FTPDirectoryListEventArgs e)
		{
			// Create the new text
			LocalStatusLabelText = Status;
		}

		/// <summary>
		/// Called when we receive the Uploading event in order 
		/// to update the status bar.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">FTPFileTransferEventArgs containing event data.</param>
		private void ftpConnectionUploading(object sender, FTPFileTransferEventArgs e)
		{
			isDownload = false;
			// The size is stored before the update, because SetupStatusBar reads totalFileSize to
			// choose marquee mode and to hide the size-based fields.
			totalFileSize = e.FileSize;

			// Configure the status bar control
			UpdateStatusBar(TransferStage.Starting, e.RemoteFile, 0, e.IsGuiThread);
		}
		
		/// <summary>
		/// Called when we receive the Downloading event in order 
		/// to update the status bar.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">FTPFileTransferEventArgs containing event data.</param>
		private void ftpConnectionDownloading(object sender, FTPFileTransferEventArgs e)
		{
			isDownload = true;
			totalFileSize = e.FileSize;

			// Configure the status bar control
			UpdateStatusBar(TransferStage.Starting, e.RemoteFile, 0, e.IsGuiThread);
		}

		/// <summary>
		/// Called when we receive the BytesTransferred event in order 
		/// to update the status bar.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">BytesTransferredEventArgs containing event data.</param>
		private void ftpConnectionBytesTransferred(object sender, BytesTransferredEventArgs e)
		{
			// Update status label
			UpdateStatusBar(TransferStage.Progress, e.RemoteFile, e.ByteCount + e.ResumeOffset, e.IsGuiThread);
		}

		/// <summary>
		/// Called when we receive the Uploaded event in order 
		/// to update the status bar.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">FTPFileTransferEventArgs containing event data.</param>
		private void ftpConnectionUploaded(object sender, FTPFileTransferEventArgs e)
		{
			// Reset Status bar controls
			UpdateStatusBar(e.Cancel ? TransferStage.Cancelled : TransferStage.Completed, e.RemoteFile, totalFileSize, e.IsGuiThread);
		}

		/// <summary>
		/// Called when we receive the Downloaded event in order 
		/// to update the status bar.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">FTPFileTransferEventArgs containing event data.</param>
		private void ftpConnectionDownloaded(object sender, FTPFileTransferEventArgs e)
		{
			// Reset Status bar controls
			UpdateStatusBar(e.Cancel ? TransferStage.Cancelled : TransferStage.Completed, e.RemoteFile, totalFileSize, e.IsGuiThread);
		}

		/// <summary>
		/// Called when we receive the Error event.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">FTPErrorEventArgs containing event data.</param>
		private void ftpConnectionError(object sender, FTPErrorEventArgs e)
		{
			if (ErrorEventClient != null)
			{
				ErrorEventClient(this, e);
			}
		}

		/// <summary>
		/// Cancels the transfer in progress.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">EventArgs containing event data.</param>
		private void stopButton_Click(object sender, System.EventArgs e)
		{
			// The button is only drawn as inactive when idle, and clicks still reach this handler.
			// Connection is assumed to be non-null whenever the control can be clicked.
			Connection.CancelTransfer();
		}

		/// <summary>
		/// Draw Stop button.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">PaintEventArgs containing event data.</param>
		private void stopButton_Paint(object sender, System.Windows.Forms.PaintEventArgs args)
		{
			System.Windows.Forms.ControlPaint.DrawButton(args.Graphics, 0, 0, 
				stopButton.Width, stopButton.Height, btState);

			// The stop square is drawn black only when the button is in the Normal state, and gray
			// when it is pushed or inactive.
			System.Drawing.Brush brush = (btState == System.Windows.Forms.ButtonState.Normal ? 
				System.Drawing.Brushes.Black : System.Drawing.Brushes.Gray);
			args.Graphics.FillRectangle(brush, 5, 5, 
				stopButton.Width - 10, stopButton.Height - 10);
		}

		/// <summary>
		/// Called when the mouse button is held down.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">MouseEventArgs containing event data.</param>
		private void stopButton_MouseDown(object sender, System.Windows.Forms.MouseEventArgs args)
		{
			// An Inactive button, meaning no transfer is running, ignores presses, so its look
			// does not change.
			if (btState != System.Windows.Forms.ButtonState.Inactive)
			{
				btState = System.Windows.Forms.ButtonState.Pushed;
				stopButton.Invalidate();
			}
		}

		/// <summary>
		/// Called when the mouse button is released.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">MouseEventArgs containing event data.</param>
		private void stopButton_MouseUp(object sender, System.Windows.Forms.MouseEventArgs args)
		{
			if (btState != System.Windows.Forms.ButtonState.Inactive)
			{
				btState = System.Windows.Forms.ButtonState.Normal;
				stopButton.Invalidate();
			}
		}

		/// <summary>
		/// Called when the mouse moves outside the boundaries of the button.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="args">EventArgs containing event data.</param>
		private void stopButton_MouseLeave(object sender, System.EventArgs args)
		{
			if (btState != System.Windows.Forms.ButtonState.Inactive)
			{
				btState = System.Windows.Forms.ButtonState.Normal;
				stopButton.Invalidate();
			}
		}

		/// <summary>
		/// Hook into events of the FTPConnection control.
		/// </summary>
		/// <param name="connection">The FTPConnection to hook into.</param>
		private void linkFTPConnection(ExFTPConnection connection)
		{
			log.Debug("Adding event-handlers to {1}.{2} for connection {0}",
				new object[] { connection.ToString(), (this.ParentForm != null? this.ParentForm.Name :"?"), this.Name });

			connection.Connecting						+= new FTPConnectionEventHandler(ftpConnectionConnecting);
			connection.Connected						+= new FTPConnectionEventHandler(ftpConnectionConnected);
			connection.Closed							+= new FTPConnectionEventHandler(ftpConnectionClosed);
			connection.ServerDirectoryChanged			+= new FTPDirectoryEventHandler(ftpConnectionServerDirectoryChanged);
			connection.DirectoryListing					+= new FTPDirectoryListEventHandler(ftpConnectionDirectoryListing);
			connection.DirectoryListed					+= new FTPDirectoryListEventHandler(ftpConnectionDirectoryListed);
			connection.Uploading						+= new FTPFileTransferEventHandler(ftpConnectionUploading);
			connection.Uploaded							+= new FTPFileTransferEventHandler(ftpConnectionUploaded);
			connection.Downloading						+= new FTPFileTransferEventHandler(ftpConnectionDownloading);
			connection.Downloaded						+= new FTPFileTransferEventHandler(ftpConnectionDownloaded);
			connection.BytesTransferred					+= new BytesTransferredHandler(ftpConnectionBytesTransferred);
			connection.Error							+= new FTPErrorEventHandler(ftpConnectionError);
			// The connection is given this control as its parent.
			connection.ParentControl					= this;
		}

		/// <summary>
		/// Unhook from events of the currently set FTPConnection control.
		/// </summary>
		private void unlinkFTPConnection()
		{
			log.Debug("Removing event-handlers from {1}.{2} for connection {0}",
				new object[] { Connection.ToString(), (this.ParentForm != null? this.ParentForm.Name :"?"), this.Name });

			// Removal works with fresh delegate instances because delegates compare equal by
			// target and method.
			Connection.Connecting						-= new FTPConnectionEventHandler(ftpConnectionConnecting);
			Connection.Connected						-= new FTPConnectionEventHandler(ftpConnectionConnected);
			Connection.Closed							-= new FTPConnectionEventHandler(ftpConnectionClosed);
			Connection.ServerDirectoryChanged			-= new FTPDirectoryEventHandler(ftpConnectionServerDirectoryChanged);
			Connection.DirectoryListing					-= new FTPDirectoryListEventHandler(ftpConnectionDirectoryListing);
			Connection.DirectoryListed					-= new FTPDirectoryListEventHandler(ftpConnectionDirectoryListed);
			Connection.Uploading						-= new FTPFileTransferEventHandler(ftpConnectionUploading);
			Connection.Uploaded							-= new FTPFileTransferEventHandler(ftpConnectionUploaded);
			Connection.Downloading						-= new FTPFileTransferEventHandler(ftpConnectionDownloading);
			Connection.Downloaded						-= new FTPFileTransferEventHandler(ftpConnectionDownloaded);
			Connection.BytesTransferred					-= new BytesTransferredHandler(ftpConnectionBytesTransferred);
			Connection.Error							-= new FTPErrorEventHandler(ftpConnectionError);
		}

		/// <summary>
		/// Despite the name, this toggles marquee (indeterminate) mode on the progress bar. Passing
		/// true turns it on, and false turns it off.
		/// </summary>
		private void SetEllipsis(bool hasProgress)
		{
			if (hasProgress) 
			{
				// Marquee mode needs the PBS_MARQUEE window style before PBM_SETMARQUEE is sent.
				// wParam 1 starts the animation, and lParam 100 is the update interval in
				// milliseconds.
				int hWindowStyle = GetWindowLong(progressBar.Handle, GWL_STYLE);
				SetWindowLong(progressBar.Handle, GWL_STYLE, hWindowStyle | PBS_MARQUEE);
				// update the bar
				SendMessage(progressBar.Handle, PBM_SETMARQUEE, 1, 100);
			}
			else 
			{
				// The animation is stopped first, and the style bit is cleared afterwards, so the
				// bar goes back to showing discrete values.
				SendMessage(progressBar.Handle, PBM_SETMARQUEE, 0, 100);
				int hWindowStyle = GetWindowLong(progressBar.Handle, GWL_STYLE);
				SetWindowLong(progressBar.Handle, GWL_STYLE, hWindowStyle & ~PBS_MARQUEE);
			}
		}

        /// <summary>
        /// Updates the status bar control - set text and button state.
        /// </summary>
        /// <param name='state'>The stage of the transfer.</param>
        /// <param name='remotePath'>The remote file or directory concerned by this message.</param>
        /// <param name='numBytes'>The number of bytes transferred so far.</param>
        /// <param name='isGuiThread'>True if the message arrived on the GUI thread and false otherwise.</param>
		private void UpdateStatusBar(TransferStage state, string remotePath, long numBytes, bool isGuiThread)
		{
			// Transfer events can be raised on a worker thread. Controls may only be touched from
			// the thread that created them, so off-thread calls are marshalled with BeginInvoke.
			if (isGuiThread)
			{
				// We are on the GUI thread so just deal with the message
				SetupStatusBar(state, remotePath, numBytes);
			}
			else
			{
				// Dealing with a message that arrived from a non-GUI thread so execute the
				// method on the GUI thread to avoid cross-thread resource access
				if (this.IsHandleCreated)
				{
					TransferUpdateDelegate ssb = new TransferUpdateDelegate(SetupStatusBar);
					this.BeginInvoke(ssb, new object[] { state, remotePath, numBytes });
				}
			}
		}

        /// <summary>
        /// Internal method to actually set up the status bar.
        /// </summary>
        /// <param name='state'>The stage of the transfer.</param>
        /// <param name='remotePath'>The remote file or directory concerned by this message.</param>
        /// <param name='numBytes'>The number of bytes transferred so far.</param>
		private void SetupStatusBar(TransferStage state, string remotePath, long numBytes)
		{
			// A BeginInvoke queued before disposal can still run afterwards, so this returns
			// before any disposed control is touched.
			if (this.IsDisposed)
			{
				// we are pending disposal
				return;
			}

			// Extract just the name of file concerned from remotePath
			if (remotePath != null && remotePath.IndexOf('/') >= 0 && remotePath.Length > remotePath.LastIndexOf('/') + 1)
			{
				remotePath = remotePath.Substring(remotePath.LastIndexOf('/') + 1);
			}

			switch (state)
			{
				case TransferStage.Starting:
					// reset the controls
					LocalStatusLabelText = (isDownload ? messages_.TextDownload : messages_.TextUpload);
					LocalStatusLabelText = (string) LocalStatusLabelText + " " + remotePath;
					// clear the timeleft label
					timeLeftLabel.Text = "";

					percentageLabel.Text = "0%";
					speedLabel.Text = "0 KB/s";
					// The file name is saved in Tag because the cancelled path displays it from
					// here rather than from the event's path.
					statusLabel.Tag = remotePath;

					transferPanel.Visible = transferVisible;
					btState = System.Windows.Forms.ButtonState.Normal;
					
					// A negative totalFileSize means the size is unknown. In that case the bar is
					// switched to marquee mode, because no percentage can be computed.
					SetEllipsis(totalFileSize < 0);

					// hide "size", "%", "time left" and "speed" if the filesize is unknown
					percentageLabel.Visible = percentageVisible && (totalFileSize >= 0);
					timeLeftLabel.Visible = timeLeftVisible && (totalFileSize >= 0);
					sizeLabel.Visible = sizeVisible && (totalFileSize >= 0);
					speedLabel.Visible = speedVisible && (totalFileSize >= 0);

					transferLog.Clear();

					averageBytesPerSecond = 0;
					
					beginTransfer = DateTime.Now;

					break;

				case TransferStage.Progress:
					if (transferVisible)
					{
						transferLog.Enqueue(new TransferSample(DateTime.Now, numBytes));
						// No speed, size, percentage or time-left figures are shown until more
						// than five samples have been queued, so very short transfers may show
						// only the progress bar until completion.
						if (transferLog.Count > 5)
						{
							TransferSample transfer = (TransferSample) transferLog.Dequeue();

							TimeSpan duration = DateTime.Now - transfer.GetTime();
							if (duration.TotalSeconds > 0)
							{
								// Speed is measured over a sliding window: the sample dequeued
								// here is the sixth-newest, so the rate spans the last five
								// progress events rather than only the latest one. For example,
								// 600,000 bytes more than that sample over 2 seconds gives 300,000
								// bytes per second.
								double bytesPerSec = (numBytes - transfer.GetByteCount()) / duration.TotalSeconds;
								// A zero average is taken to mean no reading yet. If a window
								// really measures zero bytes per second, the next reading restarts
								// the average instead of blending into it.
								if (averageBytesPerSecond == 0)
								{
									// Initialise the average
									averageBytesPerSecond = bytesPerSec;
								}
								else
								{
									// Account for current reading in the average
									averageBytesPerSecond = (averageBytesPerSecond * 0.8) + (bytesPerSec * 0.2);
								}
							}

							// Only update this information every second
							if ((DateTime.Now - lastTransferMessageTime).TotalSeconds > 1) 
							{
								lastTransferMessageTime = DateTime.Now;

								// Always update the file size.
								sizeLabel.Text  = ByteCountFormatter.FormatKilobytes(numBytes);

								// Update the speed label.
								speedLabel.Text = ByteCountFormatter.FormatKilobytes((long) averageBytesPerSecond) + "/s";

								// Size known?
								if (totalFileSize >= 0)
								{
									// Update the time left.
									long sizeDiff = totalFileSize - numBytes;
									// This runs only after the one-second throttle, and
									// averageBytesPerSecond can still be zero here. In that case
									// the double division yields infinity or NaN, and the int cast
									// on the next line does not produce a meaningful number of
									// seconds.
									double secondsLeft = sizeDiff / averageBytesPerSecond;
									TimeSpan timeLeft = new TimeSpan(0, 0, (int) secondsLeft);

									// Multiplying before dividing keeps precision in long
									// arithmetic. For example, 250,000 of 1,000,000 bytes gives
									// 25000000 / 1000000 = 25. The earlier check means
									// totalFileSize is at least zero here but may be exactly zero.
									if (totalFileSize > 0)
									{
										percentageLabel.Text = ((int) (numBytes * 100 / totalFileSize)) + "%";
									}
								
									// The old estimate is left in place when the remaining time
									// rounds down to zero or below, for example when a resume
									// offset makes numBytes exceed totalFileSize.
									if (timeLeft.Ticks > 0) 
									{
										timeLeftLabel.Text  = timeLeft.ToString();
									}
								}
							}
						}
					}
					break;

				case TransferStage.Completed:
					// set the data in the label
					sizeLabel.Text = ByteCountFormatter.FormatKilobytes(totalFileSize);

					// Update the status message on the status bar
					LocalStatusLabelText = (isDownload ? messages_.TextDownloadComplete : messages_.TextUploadComplete);

					if (transferVisible)
					{
						// Update size label
						sizeLabel.Text = ByteCountFormatter.FormatKilobytes(numBytes);

						// Hold the progress bar at 100%
						percentageLabel.Text = "100%";
						progressBar.Value = 100;

						// Reset the button to disabled
						btState = System.Windows.Forms.ButtonState.Inactive;
						stopButton.Invalidate();

						// The panel stays visible after completion only if TransferVisibleWhenIdle
						// is set.
						transferPanel.Visible = transferVisible && transferVisibleWhenIdle;

						TimeSpan timeToComplete = DateTime.Now - beginTransfer;
						string completeStr = timeToComplete.ToString();
						// TimeSpan.ToString adds fractional seconds after a '.', and those are cut
						// off here. For example, 00:01:05.1234567 becomes 00:01:05.
						if (completeStr.IndexOf(".") >= 0)
						{
							completeStr = completeStr.Substring(0, completeStr.IndexOf("."));
						}
						timeLeftLabel.Text = completeStr;

						if (timeToComplete.TotalSeconds > 0)
						{
							// This is the overall average across the whole transfer. With an
							// unknown (negative) size, the figure comes out negative.
							long averageSpeed = (long) (totalFileSize / timeToComplete.TotalSeconds);
							speedLabel.Text = ByteCountFormatter.FormatKilobytes(averageSpeed) + "/s";
						}
					}
					break;

				case TransferStage.Cancelled:
					// The name comes from the Tag set when the transfer started. The path passed
					// to this call is not used for the message.
					remotePath = (string) statusLabel.Tag;

					// set the data in the label
					sizeLabel.Text = ByteCountFormatter.FormatKilobytes(totalFileSize);

					// Update the status message on the status bar
					LocalStatusLabelText = (remotePath + ": " + (isDownload ? messages_.TextDownloadCancelled : messages_.TextUploadCancelled));

					if (transferVisible)
					{
						// Update size label
						 sizeLabel.Text = ByteCountFormatter.FormatKilobytes(totalFileSize);

						// Reset the button to disabled
						btState = System.Windows.Forms.ButtonState.Inactive;
						stopButton.Invalidate();

						transferPanel.Visible = transferVisible && transferVisibleWhenIdle;
					}
					break;
			}

			if (transferVisible && progressBar.Visible && totalFileSize > 0)
			{
				// The percentage is computed in float and clamped to the range 0 to 100, because
				// the ProgressBar throws if Value goes outside Minimum and Maximum. This guards
				// against numBytes exceeding totalFileSize. A size of zero or less skips the
				// update entirely.
				progressBar.Value = Math.Max(0, Math.Min(100, (int) (((float) numBytes * 100) / totalFileSize)));
			}

			// When the bar should hide while idle, its visibility follows the connection's
			// transfer state after each update.
			if (VisibleWhenIdle == false && Visible != Connection.IsTransferring)
			{
				Visible = Connection.IsTransferring;
			}
		}

		/// <summary>
		/// Register the FTPConnection we are using
		/// </summary>
		/// <param name="component">FTP connection to register</param>
		public override void LinkComponent(EnterpriseDT.Net.Ftp.IFTPComponent component)
		{
			if (component is ExFTPConnection)
			{
				Connection = (ExFTPConnection) component;
			}
		}

		#endregion

		#region Private classes/structs

		/// <summary>
		/// This is a snapshot of the cumulative byte count at a moment in time, used as one point
		/// in the speed window.
		/// </summary>
		private class TransferSample
		{
			private DateTime time;
			private long numBytes;

			/// <summary>
			/// Basic public constructor.
			/// </summary>
			/// <param name='time'>The time this snapshot was taken.</param>
			/// <param name='numBytes'>The number of bytes transferred at the time of taking the snapshot.</param>
			public TransferSample(DateTime time, long numBytes)
			{
				this.time = time;
				this.numBytes = numBytes;
			}
			
			/// <summary>
			/// Gets the time.
			/// </summary>
			public DateTime GetTime()
			{
				return time;
			}

			/// <summary>
			/// Sets the time.
			/// </summary>
			public void SetTime(DateTime value)
			{
				time = value;
			}

			/// <summary>
			/// Gets the number of bytes transfered.
			/// </summary>
			public long GetByteCount()
			{
				return numBytes;
			}

			/// <summary>
			/// Sets the number of bytes transfered.
			/// </summary>
			public void SetByteCount(long value)
			{
				numBytes = value;
			}
		}

		/// <summary>
		/// Constants representing the state of the upload or download.
		/// </summary>
		private enum TransferStage
		{
			/// <summary>
			/// The transfer is starting.
			/// </summary>
			Starting = 0,
			/// <summary>
			/// The transfer is continuing.
			/// </summary>
			Progress = 1,
			/// <summary>
			/// The transfer has completed.
			/// </summary>
			Completed = 2,
			/// <summary>
			/// The transfer has been cancelled.
			/// </summary>
			Cancelled = 3,
		}
		#endregion
	}
}
