/*
 * A Windows Forms view that lists server log files over the shared admin FTP connection and shows
 * the selected file as colour-coded RTF. Opening the view points the file list and status bar at
 * that connection, hooks its directory-change event (unhooked again on hiding), shows the
 * configured logging level and moves to /Admin/log. Selecting a file starts an asynchronous
 * download into a MemoryStream. UpdateLogImage then filters, escapes and colours each line with
 * GetColor. Refresh lists the directory again, reselects the displayed file by name with selection
 * events suppressed, and forces a new download.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Web;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.Ftp.Forms;
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Util.License;

namespace EnterpriseDT.Net.FtpServer.Manager.View.Monitoring
{
	public class LogView : ViewBase
	{
        /// <summary>
        /// The colour table starts with an empty default entry, so \cf1 means the first listed
        /// colour (255,0,0). The values 1 to 5 returned by GetColor index into this table.
        /// </summary>
        private const string RtfHeader = @"{\rtf1\ansi\deff0{\fonttbl{\f0\fnil\fcharset0 Lucida Console;}}{\colortbl ;\red255\green0\blue0;\red192\green128\blue0;\red0\green0\blue0;\red128\green128\blue128;\red180\green180\blue180;\red0\green255\blue0;}";

        /// <summary>
        /// Opens the body in colour 1 with font 0 at \fs17 (half-points, so 8.5pt). Lines for which
        /// GetColor finds no level emit no \cf, so they keep the previous line's colour, or colour
        /// 1 before any coloured line.
        /// </summary>
        private const string RtfSnippet = @"\viewkind4\uc1\pard\cf1\lang3081\f0\fs17 ";

        /// <summary>
        /// Resets to the default colour and closes the group that RtfHeader opened.
        /// </summary>
        private const string RtfFooter = @"\cf0\par}";

        /// <summary>
        /// Name of the file currently rendered. It is set only when a download completes in
        /// UpdateLogImage and stays null until then, which makes DownloadSelectedFile do nothing
        /// before the first file is shown.
        /// </summary>
        private string fileName;
        /// <summary>
        /// True while DownloadSelectedFile reselects an item in code, so the selection handler
        /// doesn't start a second, unforced download alongside the forced one.
        /// </summary>
        private bool suppressEvents;

        private System.ComponentModel.IContainer components;
        private FTPRemoteFileList ftpRemoteFileList1;
        private RichTextBox logText;
        private SplitContainer splitContainer1;
        private FTPStatusBar ftpStatusBar1;
        private Panel panel1;
        private Label fileInfo;
        private LinkLabel refresh;
        private System.Windows.Forms.Timer refreshTimer;
        private ComboBox loggingLevel;
        private Label label1;
        private LinkLabel download;
        private SaveFileDialog saveFileDialog1;
        private LinkLabel audit;

        private Logger logger = Logger.GetLogger("LogView");

		public LogView()
		{
			InitializeComponent();
		}

        private void LogView_EditionChanged(object sender, EditionChangedEventArgs e)
        {
            // The auditing link is shown only for Professional and higher editions.
            audit.Visible = e.Edition >= Edition.Professional;
        }

        private void LogView_ViewOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ServerHost.AdminServerLink.GetInstance().GetConnection().TransferNotifyInterval = 100000;

            // preset the connection so the following assignments won't cause extra connects
            ftpRemoteFileList1.Connection = ServerHost.AdminServerLink.GetInstance().GetConnection();
            ftpStatusBar1.Connection = ServerHost.AdminServerLink.GetInstance().GetConnection();

            // The level shown comes from Server[0], but the change handler compares against
            // MachineServerRow. Setting SelectedItem fires that handler, which only writes back
            // and shows the reminder when the two values differ.
            ConfigDataSet.ServerRow server = ServerHost.AdminServerLink.GetInstance().GetConfigData().Server[0];
            loggingLevel.SelectedItem = server.LogLevel;

            // We need to allow the user to browse *outside* the logging directory
            // in case they've changed the LogCustomDir for individual virtual servers.
            ServerHost.AdminServerLink.GetInstance().GetConnection().ServerDirectoryChanging +=
			    new FTPDirectoryEventHandler(ftpRemoteFileList1_ServerDirectoryChanging);

            // Always start from the root log dir
            ftpRemoteFileList1.ChangeDirectory("/Admin/log");
        }

        /// <summary>
        /// A new delegate for the same method and instance compares equal, so this removes the
        /// handler added in LogView_ViewOpening.
        /// </summary>
        private void LogView_ViewHiding(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ServerHost.AdminServerLink.GetInstance().GetConnection().ServerDirectoryChanging -=
                new FTPDirectoryEventHandler(ftpRemoteFileList1_ServerDirectoryChanging);
        }

        private void loggingLevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            string currentLevel =
                ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineServerRow.LogLevel;
            // Only a real change updates the config row and shows the reminder, so picking the
            // already-configured level does nothing.
            bool changed = (currentLevel != (string)loggingLevel.SelectedItem);

            if (changed)
            {
                ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineServerRow.LogLevel =
                    (string)loggingLevel.SelectedItem;

                MessageBoxes.MessageDialog.Show(this,
                    "The change will not take effect until the 'Apply' button is clicked.",
                    "Logging Level Changed", MessageBoxIcon.Asterisk, "LogLevelChanged");
            }
        }

        private void ftpRemoteFileList1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (suppressEvents)
            {
                return;
            }

            // Selecting a directory leaves the download link as it was; an empty selection
            // disables it.
            if (ftpRemoteFileList1.SelectedFileItems.Length > 0)
            {
                if (!ftpRemoteFileList1.SelectedFileItems[0].FileInfo.Dir)
                {
                    // Not forced, so reselecting the file already displayed does not download it
                    // again.
                    DownloadLogFile(false);
                    download.Enabled = true;
                }
            }
            else
            {
                download.Enabled = false;
            }
        }

        void ftpRemoteFileList1_ServerDirectoryChanging(object sender, FTPDirectoryEventArgs e)
        {
            string newDir = e.NewDirectory;

            // Relative names are joined to the connection's current directory to get an absolute
            // path.
            if (!newDir.StartsWith("/"))
            {
                newDir = VirtualFiles.VirtualFile.Combine(
                    ServerHost.AdminServerLink.GetInstance().GetConnection().ServerDirectory,
                    e.NewDirectory);
            }

            // The ".." entry is offered everywhere except the root log directory itself.
            ftpRemoteFileList1.ShowParentDirEllipsis = (newDir != "/Admin/log");
        }

		private void refresh_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
            // first refresh the directory listing, and then get the file
            ServerHost.AdminServerLink.GetInstance().GetConnection()
                .BeginGetFileInfos(new AsyncCallback(DownloadSelectedFile), null);
		}

        /// <summary>
        /// Works on the first selected item only. Unless forced, it returns when that item has the
        /// name already in fileName.
        /// </summary>
        private void DownloadLogFile(bool forceRefresh)
        {
            if (ftpRemoteFileList1.SelectedFileItems.Length > 0)
            {
                string logFile = ftpRemoteFileList1.SelectedFileItems[0].FileName;

                if (!forceRefresh && logFile == this.fileName)
                {
                    return;
                }
                
                logText.Clear();

                // create a memory stream that is approx the size of the file we're
                // about to download to minimize spillage to the disk
                MemoryStream stream =
                    new MemoryStream((int)ftpRemoteFileList1.SelectedFileItems[0].Size);

                ftpStatusBar1.Visible = true;

                // don't close the stream after download completes (we need to be
                // able to still use it).
                ServerHost.AdminServerLink.GetInstance().GetConnection().CloseStreamsAfterTransfer = false;
                // The state pair carries the file name with its stream, because fileName is
                // updated only once the download completes.
                ServerHost.AdminServerLink.GetInstance().GetConnection().BeginDownloadStream(stream,
                    logFile, new AsyncCallback(UpdateLogImage),
                    new Pair<string, MemoryStream>(logFile, stream));
            }
        }

        /// <summary>
        /// Async completion for DownloadLogFile. The lock on logText serializes completions that
        /// overlap. Any failure, including one rethrown by EndDownloadStream, is reported in a
        /// dialog, and the status bar is hidden either way.
        /// </summary>
        private void UpdateLogImage(IAsyncResult ar)
        {
            lock (logText)
            {
                StreamReader logFileReader = null;

                try
                {
                    Pair<string, MemoryStream> state = (Pair<string, MemoryStream>)ar.AsyncState;

                    ServerHost.AdminServerLink.GetInstance().GetConnection().EndDownloadStream(ar);

                    // restore the default of closing the stream after transfer
                    ServerHost.AdminServerLink.GetInstance().GetConnection().CloseStreamsAfterTransfer = true;

                    fileName = state.First;
                    MemoryStream logFileData = state.Second;

                    // The download leaves the position at the end, so the stream is rewound before
                    // reading.
                    logFileData.Seek(0, SeekOrigin.Begin);

                    // The byte length is only an initial capacity guess; the RTF header and
                    // escapes can make the text longer.
                    StringBuilder sb = new StringBuilder((int)logFileData.Length);
                    sb.Append(RtfHeader);
                    sb.Append(RtfSnippet);

                    // find the currently conifigured logging level and only include
                    // rows that meet it
                    LogLevel logLevel = LogLevelHelper.GetLogLevel(
                        ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineServerRow.LogLevel);

                    logFileReader = new StreamReader(logFileData);

                    // For example, user admin gives ":admin]". Lines containing it are dropped
                    // unless the level is All.
                    string username =
                        ":" + ServerHost.AdminServerLink.GetInstance().GetConnection().UserName + "]";
                    string line = null;

                    while ((line = logFileReader.ReadLine()) != null)
                    {
                        // lines written for the admin user's own session are only
                        // shown when the logging level is All
                        if (logLevel != LogLevel.All && line.Contains(username))
                        {
                            continue;
                        }

                        // Backslashes are escaped before braces; done afterwards, "a{b" would
                        // become "a\\{b", which RTF reads as a literal backslash followed by an
                        // unescaped brace.
                        if (line.Contains("\\"))
                        {
                            line = line.Replace("\\", "\\\\");
                        }

                        if (line.Contains("{"))
                        {
                            line = line.Replace("{", "\\{");
                        }

                        if (line.Contains("}"))
                        {
                            line = line.Replace("}", "\\}");
                        }

                        int colour = GetColor(line);

                        // A result of -1 writes no colour change.
                        if (colour >= 0)
                        {
                            sb.Append(@"\cf").Append(colour).Append(" ");
                        }

                        // \par ends the paragraph, and the trailing space ends the control word so
                        // the next line's text isn't read as part of it.
                        sb.Append(line).Append(@"\par ");
                    }

                    sb.Append(RtfFooter);

                    logText.Rtf = sb.ToString();
                    
                    // Empties the builder and asks for its buffer to be shrunk once the RTF has
                    // been assigned.
                    sb.Length = 0;
                    sb.Capacity = 0;
                    
                    // Moving the caret to the end scrolls the newest entries into view.
                    logText.SelectionStart = logText.Text.Length;
                    logText.ScrollToCaret();
                    fileInfo.Text = string.Format("Log file: {0}   Refreshed: {1}", fileName, DateTime.Now);
                }
                catch (Exception e)
                {
                    MessageBoxes.MessageDialog.ShowException(this, e, logger);
                }
                finally
                {
                    ftpStatusBar1.Visible = false;

                    if (logFileReader != null)
                    {
                        // Closing the reader also closes the MemoryStream it wraps, which stayed
                        // open because CloseStreamsAfterTransfer was false.
                        logFileReader.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Maps a line to a colour-table index, or -1 when no level is found. In
        /// "15-04-2008,19:32:09.780 I", the date takes indexes 0-9, the comma 10, the time 11-22
        /// and the space 23, so the level letter is at 24. The length check guards that index. An
        /// unknown letter falls through to the "Server" test, which returns the same colour as I.
        /// </summary>
        static int GetColor(string line)
        {
            // pick out log level from lines in the format:
            // 15-04-2008,19:32:09.780 I [0006] ...
            // and map it to an entry of the RTF colour table
            if (line.Length > 24)
            {
                switch (line[24])
                {
                    case 'E': return 1;
                    case 'W': return 2;
                    case 'I': return 3;
                    case 'D': return 4;
                    case 'V': return 5;
                    default: break;
                }
            }

            // pick out log level from lines such as:
            // Server listening on ...
            // Server has been started...
            // Server has stopped...
            if (line.StartsWith("Server"))
            {
                return 3;
            }

            return -1;
        }

        /// <summary>
        /// Callback after the refresh listing. It selects the item whose name matches fileName; if
        /// none matches, DownloadLogFile works on whatever selection remains and does nothing when
        /// there is none.
        /// </summary>
        private void DownloadSelectedFile(IAsyncResult ar)
        {
            if (fileName != null)
            {
                try
                {
                    suppressEvents = true;
                    foreach (FTPFileListItem item in ftpRemoteFileList1.FileItems)
                    {
                        if (item.FileName == fileName)
                        {
                            item.Selected = true;
                            break;
                        }
                    }
                }
                finally
                {
                    suppressEvents = false;
                }

                // Forced, so a file with the same name that has grown since is downloaded again.
                DownloadLogFile(true);
            }
        }

        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            // Only relists the directory; the displayed file is not downloaded again.
            ServerHost.AdminServerLink.GetInstance().GetConnection().BeginGetFileInfos(null, null);
        }

        private void download_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (ftpRemoteFileList1.SelectedFileItems.Length > 0)
            {
                string logFile = ftpRemoteFileList1.SelectedFileItems[0].FileName;
                saveFileDialog1.FileName = logFile;

                if (saveFileDialog1.ShowDialog(this) == DialogResult.OK)
                {
                    ftpStatusBar1.Visible = true;

                    // The local path is passed as state so the completion message can name it.
                    ServerHost.AdminServerLink.GetInstance().GetConnection().BeginDownloadFile(
                       saveFileDialog1.FileName,
                       logFile,
                       new AsyncCallback(DownloadFileCompleted),
                       saveFileDialog1.FileName);
                }
            }
            else
            {
                MessageBoxes.MessageDialog.Show(this,
                    "Please select a file", "Download Log file", MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Reports either the saved path or the exception, and hides the status bar in both cases.
        /// </summary>
        private void DownloadFileCompleted(IAsyncResult ar)
        {
            try
            {
                ServerHost.AdminServerLink.GetInstance().GetConnection().EndDownloadFile(ar);

                MessageBoxes.MessageDialog.Show(this,
                    "Log file has been saved to " + ar.AsyncState,
                    "Log File Saved", MessageBoxIcon.Asterisk, "logFileSaved");
            }
            catch (Exception e)
            {
                MessageBoxes.MessageDialog.ShowException(this, e, logger);
            }
            finally
            {
                ftpStatusBar1.Visible = false;
            }
        }

        private void audit_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            new AuditConfigForm(this).ShowDialog(this);
        }

        protected override void Dispose(bool disposing)
        {
            // The container owns refreshTimer, which was created with it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires every event handler used above. The logging-level list holds
        /// plain strings, which are compared directly with the configured LogLevel string.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ftpRemoteFileList1 = new FTPRemoteFileList();
            this.logText = new RichTextBox();
            this.splitContainer1 = new SplitContainer();
            this.audit = new LinkLabel();
            this.loggingLevel = new ComboBox();
            this.label1 = new Label();
            this.ftpStatusBar1 = new FTPStatusBar();
            this.panel1 = new Panel();
            this.download = new LinkLabel();
            this.fileInfo = new Label();
            this.refresh = new LinkLabel();
            this.refreshTimer = new System.Windows.Forms.Timer(this.components);
            this.saveFileDialog1 = new SaveFileDialog();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ftpRemoteFileList1
            // 
            this.ftpRemoteFileList1.AllowContextMenu = false;
            this.ftpRemoteFileList1.AllowDelete = false;
            this.ftpRemoteFileList1.AllowDownload = false;
            this.ftpRemoteFileList1.AllowDrop = true;
            this.ftpRemoteFileList1.AllowRename = false;
            this.ftpRemoteFileList1.AllowUpload = false;
            this.ftpRemoteFileList1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.ftpRemoteFileList1.ColumnDate.DisplayIndex = 2;
            this.ftpRemoteFileList1.ColumnDate.Text = "Date";
            this.ftpRemoteFileList1.ColumnDate.Width = 120;
            this.ftpRemoteFileList1.ColumnName.DisplayIndex = 0;
            this.ftpRemoteFileList1.ColumnName.Text = "Name";
            this.ftpRemoteFileList1.ColumnName.Width = 326;
            this.ftpRemoteFileList1.ColumnSize.DisplayIndex = 1;
            this.ftpRemoteFileList1.ColumnSize.Text = "Size";
            this.ftpRemoteFileList1.ColumnSize.TextAlign = HorizontalAlignment.Right;
            this.ftpRemoteFileList1.DirectoryLabel.Dock = DockStyle.Left;
            this.ftpRemoteFileList1.DirectoryLabel.Location = new Point(0, 0);
            this.ftpRemoteFileList1.DirectoryLabel.Name = "DirectoryLabel";
            this.ftpRemoteFileList1.DirectoryLabel.Size = new Size(97, 20);
            this.ftpRemoteFileList1.DirectoryLabel.TabIndex = 0;
            this.ftpRemoteFileList1.DirectoryLabel.Text = "Remote Directory:";
            this.ftpRemoteFileList1.DirectoryLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.ftpRemoteFileList1.DirectoryPanel.Controls.Add(this.ftpRemoteFileList1.DirectoryTextBox);
            this.ftpRemoteFileList1.DirectoryPanel.Controls.Add(this.ftpRemoteFileList1.DirectoryLabel);
            this.ftpRemoteFileList1.DirectoryPanel.Dock = DockStyle.Top;
            this.ftpRemoteFileList1.DirectoryPanel.Location = new Point(0, 0);
            this.ftpRemoteFileList1.DirectoryPanel.Name = "DirectoryPanel";
            this.ftpRemoteFileList1.DirectoryPanel.Size = new Size(321, 20);
            this.ftpRemoteFileList1.DirectoryPanel.TabIndex = 7;
            this.ftpRemoteFileList1.DirectoryPanel.Visible = false;
            this.ftpRemoteFileList1.DirectoryPanelVisible = false;
            this.ftpRemoteFileList1.ListBackColor = SystemColors.Window;
            this.ftpRemoteFileList1.Location = new Point(0, 27);
            this.ftpRemoteFileList1.MenuItemCreateDirectory.Index = 3;
            this.ftpRemoteFileList1.MenuItemCreateDirectory.Text = "New Folder";
            this.ftpRemoteFileList1.MenuItemDelete.Index = 2;
            this.ftpRemoteFileList1.MenuItemDelete.Text = "Delete";
            this.ftpRemoteFileList1.MenuItemDownload.Index = 0;
            this.ftpRemoteFileList1.MenuItemDownload.Text = "Download";
            this.ftpRemoteFileList1.MenuItemRename.Index = 1;
            this.ftpRemoteFileList1.MenuItemRename.Text = "Rename";
            this.ftpRemoteFileList1.MenuItemUpload.Index = -1;
            this.ftpRemoteFileList1.MenuItemUpload.Text = "Upload";
            this.ftpRemoteFileList1.Name = "ftpRemoteFileList1";
            this.ftpRemoteFileList1.PromptOnDelete = true;
            this.ftpRemoteFileList1.ReadOnly = true;
            this.ftpRemoteFileList1.ShowParentDirEllipsis = false;
            this.ftpRemoteFileList1.Size = new Size(527, 137);
            this.ftpRemoteFileList1.Sorting = SortOrder.None;
            this.ftpRemoteFileList1.TabIndex = 0;
            this.ftpRemoteFileList1.SelectedIndexChanged += new EventHandler(this.ftpRemoteFileList1_SelectedIndexChanged);
            // 
            // logText
            // 
            this.logText.BackColor = SystemColors.Window;
            this.logText.DetectUrls = false;
            this.logText.Dock = DockStyle.Fill;
            this.logText.Font = new Font("Lucida Console", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.logText.Location = new Point(0, 21);
            this.logText.Name = "logText";
            this.logText.ReadOnly = true;
            this.logText.Size = new Size(527, 199);
            this.logText.TabIndex = 1;
            this.logText.Text = "";
            this.logText.WordWrap = false;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.FixedPanel = FixedPanel.Panel1;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.audit);
            this.splitContainer1.Panel1.Controls.Add(this.loggingLevel);
            this.splitContainer1.Panel1.Controls.Add(this.label1);
            this.splitContainer1.Panel1.Controls.Add(this.ftpRemoteFileList1);
            this.splitContainer1.Panel1.Controls.Add(this.ftpStatusBar1);
            this.splitContainer1.Panel2.Controls.Add(this.logText);
            this.splitContainer1.Panel2.Controls.Add(this.panel1);
            this.splitContainer1.Size = new Size(527, 404);
            this.splitContainer1.SplitterDistance = 180;
            this.splitContainer1.TabIndex = 2;
            // 
            // audit
            // 
            this.audit.AutoSize = true;
            this.audit.Location = new Point(219, 6);
            this.audit.Name = "audit";
            this.audit.Size = new Size(93, 13);
            this.audit.TabIndex = 5;
            this.audit.TabStop = true;
            this.audit.Text = "Configure Auditing";
            this.audit.LinkClicked += new LinkLabelLinkClickedEventHandler(this.audit_LinkClicked);
            // 
            // loggingLevel
            // 
            this.loggingLevel.DropDownStyle = ComboBoxStyle.DropDownList;
            this.loggingLevel.FormattingEnabled = true;
            this.loggingLevel.Items.AddRange(new object[] {
            "Off",
            "Error",
            "Warning",
            "Information",
            "Debug",
            "All"});
            this.loggingLevel.Location = new Point(80, 3);
            this.loggingLevel.Name = "loggingLevel";
            this.loggingLevel.Size = new Size(87, 21);
            this.loggingLevel.TabIndex = 3;
            this.loggingLevel.SelectedIndexChanged += new EventHandler(this.loggingLevel_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(4, 6);
            this.label1.Name = "label1";
            this.label1.Size = new Size(70, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Logging level";
            // 
            // ftpStatusBar1
            // 
            this.ftpStatusBar1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.ftpStatusBar1.Connection = null;
            this.ftpStatusBar1.Dock = DockStyle.None;
            this.ftpStatusBar1.FileSizeLabel.BackColor = SystemColors.Control;
            this.ftpStatusBar1.FileSizeLabel.BorderStyle = BorderStyle.Fixed3D;
            this.ftpStatusBar1.FileSizeLabel.Dock = DockStyle.Left;
            this.ftpStatusBar1.FileSizeLabel.Location = new Point(0, 0);
            this.ftpStatusBar1.FileSizeLabel.Name = "sizeLabel";
            this.ftpStatusBar1.FileSizeLabel.Size = new Size(56, 16);
            this.ftpStatusBar1.FileSizeLabel.TabIndex = 18;
            this.ftpStatusBar1.FileSizeLabel.Text = "12 KB";
            this.ftpStatusBar1.FileSizeLabel.TextAlign = ContentAlignment.TopRight;
            this.ftpStatusBar1.Location = new Point(0, 164);
            this.ftpStatusBar1.Name = "ftpStatusBar1";
            this.ftpStatusBar1.PercentageLabel.BackColor = SystemColors.Control;
            this.ftpStatusBar1.PercentageLabel.BorderStyle = BorderStyle.Fixed3D;
            this.ftpStatusBar1.PercentageLabel.Dock = DockStyle.Left;
            this.ftpStatusBar1.PercentageLabel.Location = new Point(122, 0);
            this.ftpStatusBar1.PercentageLabel.Name = "percentageLabel";
            this.ftpStatusBar1.PercentageLabel.Size = new Size(35, 16);
            this.ftpStatusBar1.PercentageLabel.TabIndex = 21;
            this.ftpStatusBar1.PercentageLabel.Text = "28%";
            this.ftpStatusBar1.PercentageLabel.TextAlign = ContentAlignment.TopRight;
            this.ftpStatusBar1.ProgressBar.Dock = DockStyle.Fill;
            this.ftpStatusBar1.ProgressBar.Location = new Point(233, 0);
            this.ftpStatusBar1.ProgressBar.Name = "progressBar";
            this.ftpStatusBar1.ProgressBar.Size = new Size(99, 16);
            this.ftpStatusBar1.ProgressBar.TabIndex = 24;
            this.ftpStatusBar1.ProgressBar.Value = 28;
            this.ftpStatusBar1.Size = new Size(527, 16);
            this.ftpStatusBar1.SpeedLabel.BackColor = SystemColors.Control;
            this.ftpStatusBar1.SpeedLabel.BorderStyle = BorderStyle.Fixed3D;
            this.ftpStatusBar1.SpeedLabel.Dock = DockStyle.Left;
            this.ftpStatusBar1.SpeedLabel.Location = new Point(56, 0);
            this.ftpStatusBar1.SpeedLabel.Name = "speedLabel";
            this.ftpStatusBar1.SpeedLabel.Size = new Size(66, 16);
            this.ftpStatusBar1.SpeedLabel.TabIndex = 20;
            this.ftpStatusBar1.SpeedLabel.Text = "3 KB/s";
            this.ftpStatusBar1.SpeedLabel.TextAlign = ContentAlignment.TopRight;
            this.ftpStatusBar1.StatusLabel.AutoEllipsis = true;
            this.ftpStatusBar1.StatusLabel.BackColor = SystemColors.Control;
            this.ftpStatusBar1.StatusLabel.BorderStyle = BorderStyle.Fixed3D;
            this.ftpStatusBar1.StatusLabel.Dock = DockStyle.Fill;
            this.ftpStatusBar1.StatusLabel.Location = new Point(0, 0);
            this.ftpStatusBar1.StatusLabel.Name = "statusLabel";
            this.ftpStatusBar1.StatusLabel.Size = new Size(195, 16);
            this.ftpStatusBar1.StatusLabel.TabIndex = 19;
            this.ftpStatusBar1.StatusLabel.Text = "Downloading filename";
            this.ftpStatusBar1.StopButton.Dock = DockStyle.Left;
            this.ftpStatusBar1.StopButton.Location = new Point(216, 0);
            this.ftpStatusBar1.StopButton.Name = "stopButton";
            this.ftpStatusBar1.StopButton.Size = new Size(17, 16);
            this.ftpStatusBar1.StopButton.TabIndex = 23;
            this.ftpStatusBar1.TabIndex = 1;
            this.ftpStatusBar1.TabStop = true;
            this.ftpStatusBar1.TimeLeftLabel.BackColor = SystemColors.Control;
            this.ftpStatusBar1.TimeLeftLabel.BorderStyle = BorderStyle.Fixed3D;
            this.ftpStatusBar1.TimeLeftLabel.Dock = DockStyle.Left;
            this.ftpStatusBar1.TimeLeftLabel.Location = new Point(157, 0);
            this.ftpStatusBar1.TimeLeftLabel.Name = "timeLeftLabel";
            this.ftpStatusBar1.TimeLeftLabel.Size = new Size(59, 16);
            this.ftpStatusBar1.TimeLeftLabel.TabIndex = 22;
            this.ftpStatusBar1.TimeLeftLabel.Text = "00:03:45";
            this.ftpStatusBar1.TimeLeftLabel.TextAlign = ContentAlignment.TopRight;
            this.ftpStatusBar1.TransferPanel.Controls.Add(this.ftpStatusBar1.ProgressBar);
            this.ftpStatusBar1.TransferPanel.Controls.Add(this.ftpStatusBar1.StopButton);
            this.ftpStatusBar1.TransferPanel.Controls.Add(this.ftpStatusBar1.TimeLeftLabel);
            this.ftpStatusBar1.TransferPanel.Controls.Add(this.ftpStatusBar1.PercentageLabel);
            this.ftpStatusBar1.TransferPanel.Controls.Add(this.ftpStatusBar1.SpeedLabel);
            this.ftpStatusBar1.TransferPanel.Controls.Add(this.ftpStatusBar1.FileSizeLabel);
            this.ftpStatusBar1.TransferPanel.Dock = DockStyle.Right;
            this.ftpStatusBar1.TransferPanel.Location = new Point(195, 0);
            this.ftpStatusBar1.TransferPanel.Name = "transferPanel";
            this.ftpStatusBar1.TransferPanel.Size = new Size(332, 16);
            this.ftpStatusBar1.TransferPanel.TabIndex = 17;
            this.ftpStatusBar1.Visible = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.download);
            this.panel1.Controls.Add(this.fileInfo);
            this.panel1.Controls.Add(this.refresh);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(527, 21);
            this.panel1.TabIndex = 2;
            // 
            // download
            // 
            this.download.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.download.AutoSize = true;
            this.download.Location = new Point(433, 3);
            this.download.Name = "download";
            this.download.Size = new Size(91, 13);
            this.download.TabIndex = 2;
            this.download.TabStop = true;
            this.download.Text = "Save to local disk";
            this.download.LinkClicked += new LinkLabelLinkClickedEventHandler(this.download_LinkClicked);
            // 
            // fileInfo
            // 
            this.fileInfo.AutoSize = true;
            this.fileInfo.Location = new Point(4, 3);
            this.fileInfo.Name = "fileInfo";
            this.fileInfo.Size = new Size(115, 13);
            this.fileInfo.TabIndex = 1;
            this.fileInfo.Text = "No log-file downloaded";
            // 
            // refresh
            // 
            this.refresh.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.refresh.AutoSize = true;
            this.refresh.Location = new Point(372, 3);
            this.refresh.Name = "refresh";
            this.refresh.Size = new Size(44, 13);
            this.refresh.TabIndex = 0;
            this.refresh.TabStop = true;
            this.refresh.Text = "Refresh";
            this.refresh.LinkClicked += new LinkLabelLinkClickedEventHandler(this.refresh_LinkClicked);
            // 
            // refreshTimer
            // 
            this.refreshTimer.Interval = 10000;
            this.refreshTimer.Tick += new EventHandler(this.refreshTimer_Tick);
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.AddExtension = false;
            this.saveFileDialog1.Filter = "All Files (*.*)|*.*";
            this.saveFileDialog1.Title = "Save log file to local disk";
            // 
            // LogView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "LogView";
            this.Size = new Size(527, 404);
            this.ViewOpening += new System.ComponentModel.CancelEventHandler(this.LogView_ViewOpening);
            this.EditionChanged += new EditionChangedEventHandler(this.LogView_EditionChanged);
            this.ViewHiding += new System.ComponentModel.CancelEventHandler(this.LogView_ViewHiding);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }

}
