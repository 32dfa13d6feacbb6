using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using EnterpriseDT.Net.Ftp;

namespace EnterpriseDT.Net.Ftp.Forms
{
	/// <summary>
	/// Base control which displays messages in a list.
	/// </summary>
	[DefaultProperty("Connection")]
	public abstract class FTPMessageView : FTPControl
	{
		/// <summary>
		/// Control which displays a connection's raw messages.
		/// </summary>
		private System.Windows.Forms.ListBox messageListBox;

		/// <summary>
		/// Designer required component variable
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label warningLabel;

		private int maxMessages = 2000;

		private bool autoScroll = true;

		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem menuItemUpload;
		private System.Windows.Forms.MenuItem menuItemDownload;
		private System.Windows.Forms.MenuItem menuItemSelectAll;
		private System.Windows.Forms.MenuItem menuItemClearSelection;
		private System.Windows.Forms.TextBox clipboardTextBox;

		private System.Windows.Forms.MenuItem menuItemFreeze;

		private bool clearOnReconnect = true;

		private bool allowContextMenu = true;

		private PrintMessageHandler printMessageHandler;

		/// <summary>
		/// Constructor
		/// </summary>
		public FTPMessageView() 
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			printMessageHandler = new PrintMessageHandler(PrintMessage);
		}

		/// <summary>
		/// Allow or deny context menu when right-clicking on the view.
		/// </summary>
		[Description("Allow context menu on right-click.")]
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool AllowContextMenu
		{
			get
			{
				return allowContextMenu;
			}
			set
			{
                allowContextMenu = value;
			}
		}

		/// <summary>
		/// The connection whose messages will be shown.
		/// </summary>
		[Description("The FTP connection whose messages should be displayed.")]
		[Category("Behavior")]
		[RefreshProperties(RefreshProperties.All)]
		public override ExFTPConnection Connection
		{
			get
			{
				return base.Connection;
			}
			set
			{
				// Returning early on the same connection stops the Connecting handler from being
				// attached twice.
				if (Connection == value)
				{
					return;
				}
				if (!DesignMode)
				{
					if (Connection != null)
					{
						// The handler is detached from the old connection so it can no longer
						// clear this view after it is replaced.
						Connection.Connecting -= new FTPConnectionEventHandler(OnConnecting);
					}

					if (value != null)
					{
						// Connection must tell us when it is connecting so
						// that we may clear our contents.
						value.Connecting += new FTPConnectionEventHandler(OnConnecting);

						value.ParentControl = this;
					}
				}
				base.Connection = value;
				
				// "Connection field not set" messages require this
				if (DesignMode)
				{
					warningLabel.Visible = Connection == null;
					warningLabel.BringToFront();
				}
			}
		}

		/// <summary>
		/// If true, clears the control when FTP connection opens.
		/// </summary>
		[Description("Controls whether or not messages are cleared when an FTP connection is opened.")]
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool ClearOnReconnect
		{
			get
			{
				return clearOnReconnect;
			}
			set
			{
				clearOnReconnect = value;
			}
		}

		/// <summary>
		/// Currently in effect maximum number of messages (default 2000).
		/// </summary>
		[Description("Maximum number of messages what will be displayed.")]
		[DefaultValue(2000)]
		[Category("Behavior")]
		public int MaxMessages
		{
			get
			{
				return maxMessages;
			}
			set
			{
				// Values below 1 are raised to 1, so the trim loop in PrintMessageInternal always
				// keeps at least the newest line.
				maxMessages = Math.Max(1, value);
			}
		}

		/// <summary>
		/// View the lastest messages.
		/// </summary>
		[Description("Determines whether or not the control will keep the latest line visible.")]
		[DefaultValue(true)]
		[Category("Behavior")]
		public override bool AutoScroll
		{
			get
			{
				return autoScroll;
			}
			set
			{
				autoScroll = value;
				// Turning auto-scroll on jumps to the newest line at once instead of waiting for
				// the next message.
				ScrollToLastMessage();
			}
		}

		/// <summary>
		/// Retrieves a copy of all messages in the log.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("")]
		public StringCollection Messages
		{
			get
			{
				StringCollection result = new StringCollection();
				foreach (string s in messageListBox.Items)
				{
					result.Add(s);
				}
				return result;
			}
		}

		/// <summary>
		/// Retrieves a copy of all selected messages in the log.
		/// </summary>
		[Description("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public StringCollection SelectedMessages
		{
			get
			{
				StringCollection result = new StringCollection();
				foreach (string s in messageListBox.SelectedItems)
				{
					result.Add(s);
				}
				return result;
			}
		}

		/// <summary>
		/// Gets the indices of the currently selected messages.
		/// </summary>
		[Description("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public System.Windows.Forms.ListBox.SelectedIndexCollection SelectedIndices
		{
			get
			{
				return messageListBox.SelectedIndices;
			}
		}

		/// <summary>
		/// Gets/sets the index of the last selected message.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("")]
		public int SelectedIndex
		{
			get
			{
				return messageListBox.SelectedIndex;
			}
			set
			{
				messageListBox.SelectedIndex = value;
			}
		}

		/// <summary>
		/// Gets the currently selected message.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("")]
		public string SelectedMessage
		{
			get
			{
				return (string)messageListBox.SelectedItem;
			}
			set
			{
				messageListBox.SelectedItem = value;
			}
		}		

		
		/// <summary>
		/// See ListBox.HorizontalScrollbar.
		/// </summary>
		[Description("")]
		[DefaultValue(false)]
		[Category("")]
		public bool HorizontalScrollbar
		{
			get
			{
				return messageListBox.HorizontalScrollbar;
			}
			set
			{
				messageListBox.HorizontalScrollbar = value;
			}
		}


		/// <summary>
		/// See ListBox.ItemHeight.
		/// </summary>
		[Description("")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Category("")]
		[DefaultValue(13)]
		public virtual int ItemHeight
		{
			get
			{
				return messageListBox.ItemHeight;
			}
			set
			{
				messageListBox.ItemHeight = value;
			}
		}


		/// <summary>
		/// See ListBox.SelectMode.
		/// </summary>
		[Category("")]
		[DefaultValue(SelectionMode.MultiExtended)]
		[Description("")]
		public virtual SelectionMode SelectionMode
		{
			get
			{
				return messageListBox.SelectionMode;
			}
			set
			{
				messageListBox.SelectionMode = value;
			}
		}


		/// <summary>
		/// Gets/sets the text of the last selected message
		/// </summary>
		[Browsable(false)]
		[Bindable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public override string Text
		{
			get
			{
				// empty, not null, with no message selected: Mono's window creation reads it
				return SelectedMessage ?? "";
			}
			set
			{
				SelectedMessage = value;
			}
		}

		/// <summary>
		/// See ListBox.TopIndex.
		/// </summary>
		[Description("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int TopIndex
		{
			get
			{
				return messageListBox.TopIndex;
			}
			set
			{
				messageListBox.TopIndex = value;
			}
		}

		/// <summary>
		/// Menus this control will show on right-click.
		/// </summary>
		[Category("Components")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Context menu shown on right-click.")]
		public System.Windows.Forms.ContextMenu Menu
		{
			get
			{
				return contextMenu;
			}
		}

		/// <summary>
		/// Menus this control will show on right-click.
		/// </summary>
		[Category("Components")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Menu-item representing clear.")]
		public System.Windows.Forms.MenuItem MenuItemUpload
		{
			get
			{
				return menuItemUpload;
			}
		}


		/// <summary>
		/// Menus this control will show on right-click.
		/// </summary>
		[Category("Components")]
		[Description("Menu-item representing copy.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public System.Windows.Forms.MenuItem MenuItemDownload
		{
			get
			{
				return menuItemDownload;
			}
		}

		/// <summary>
		/// Menus this control will show on right-click.
		/// </summary>
		[Category("Components")]
		[Description("Menu-item representing 'freeze'.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public System.Windows.Forms.MenuItem MenuItemFreeze
		{
			get
			{
				return menuItemFreeze;
			}
		}

		/// <summary>
		/// Menus this control will show on right-click.
		/// </summary>
		[Category("Components")]
		[Description("Menu-item representing 'select all'.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public System.Windows.Forms.MenuItem MenuItemSelectAll
		{
			get
			{
				return menuItemSelectAll;
			}
		}

		/// <summary>
		/// Menus this control will show on right-click.
		/// </summary>
		[Category("Components")]
		[Description("Menu-item representing 'clear selection'.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public System.Windows.Forms.MenuItem MenuItemClearSelection
		{
			get
			{
				return menuItemClearSelection;
			}
		}

		// Set while the freeze state is changed from code
		private bool updatingFreezeFromSelection = false;

		#region Disposal
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if( components != null )
				{
					components.Dispose();
				}
				if (Connection != null)
				{
					// Going through the Connection setter detaches the Connecting handler, so the
					// connection does not keep referencing a disposed view.
					Connection = null;
				}

			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.messageListBox = new System.Windows.Forms.ListBox();
			this.warningLabel = new System.Windows.Forms.Label();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.menuItemUpload = new System.Windows.Forms.MenuItem();
			this.menuItemDownload = new System.Windows.Forms.MenuItem();
			this.menuItemFreeze = new System.Windows.Forms.MenuItem();
			this.menuItemSelectAll = new System.Windows.Forms.MenuItem();
			this.menuItemClearSelection = new System.Windows.Forms.MenuItem();
			this.clipboardTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// messageListBox
			// 
			this.messageListBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.messageListBox.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.messageListBox.HorizontalScrollbar = true;
			this.messageListBox.IntegralHeight = false;
			this.messageListBox.ItemHeight = 14;
			this.messageListBox.Location = new System.Drawing.Point(0, 0);
			this.messageListBox.Name = "messageListBox";
			this.messageListBox.ScrollAlwaysVisible = true;
			this.messageListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.messageListBox.Size = new System.Drawing.Size(328, 96);
			this.messageListBox.TabIndex = 7;
			this.messageListBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
			// 
			// warningLabel
			// 
			this.warningLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.warningLabel.Dock = System.Windows.Forms.DockStyle.Top;
			this.warningLabel.ForeColor = System.Drawing.Color.Red;
			this.warningLabel.Location = new System.Drawing.Point(0, 0);
			this.warningLabel.Name = "warningLabel";
			this.warningLabel.Size = new System.Drawing.Size(328, 16);
			this.warningLabel.TabIndex = 8;
			this.warningLabel.Text = "FTP Connection property not set";
			this.warningLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.warningLabel.Visible = false;
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.menuItemUpload,
																						this.menuItemDownload,
																						this.menuItemSelectAll,
																						this.menuItemClearSelection,
																						this.menuItemFreeze});
			// 
			// menuItemUpload
			// 
			this.menuItemUpload.Index = 0;
			this.menuItemUpload.Text = "C&lear";
			this.menuItemUpload.Click += new System.EventHandler(this.OnClearSelected);
			// 
			// menuItemDownload
			// 
			this.menuItemDownload.Index = 1;
			this.menuItemDownload.Text = "&Copy";
			this.menuItemDownload.Click += new System.EventHandler(this.OnCopySelected);
			// 
			// menuItemFreeze
			// 
			this.menuItemFreeze.Index = 2;
			this.menuItemFreeze.Text = "&Freeze";
			this.menuItemFreeze.Click += new System.EventHandler(this.OnFreeze);
			// 
			// menuItemSelectAll
			// 
			this.menuItemSelectAll.Index = 3;
			this.menuItemSelectAll.Text = "Select &All";
			this.menuItemSelectAll.Click += new System.EventHandler(this.OnSelectAll);
			// 
			// menuItemClearSelection
			// 
			this.menuItemClearSelection.Index = 4;
			this.menuItemClearSelection.Text = "Clear &Selection";
			this.menuItemClearSelection.Click += new System.EventHandler(this.OnClearSelection);
			// 
			// clipboardTextBox
			// 
			this.clipboardTextBox.Location = new System.Drawing.Point(112, 40);
			this.clipboardTextBox.Multiline = true;
			this.clipboardTextBox.Name = "clipboardTextBox";
			this.clipboardTextBox.TabIndex = 9;
			this.clipboardTextBox.Text = "";
			// 
			// FTPMessageView
			// 
			this.Controls.Add(this.warningLabel);
			this.Controls.Add(this.messageListBox);
			this.Controls.Add(this.clipboardTextBox);
			this.Name = "FTPMessageView";
			this.Size = new System.Drawing.Size(328, 96);
			this.VisibleChanged += new System.EventHandler(this.OnVisibleChanged);
			this.Load += new System.EventHandler(this.OnLoadFTPTransferView);
			this.ResumeLayout(false);

		}
		#endregion

		#region Events

		/// <summary>
		/// Clear the control if ClearOnReconnect is true.
		/// </summary>
		private void OnConnecting(object sender, FTPConnectionEventArgs e)
		{
			if (ClearOnReconnect)
			{
				// Clear touches the ListBox, so a call from a non-GUI thread is marshalled with
				// BeginInvoke and does not block the connecting thread.
				if (e.IsGuiThread)
				{
					Clear();
				}
				else
				{
					BeginInvoke(new MethodInvoker(Clear));
				}
			}
		}

		/// <summary>
		/// In design mode, links to the first FTP connection
		/// found in the container if none is set.
		/// </summary>
		private void OnLoadFTPTransferView(object sender, EventArgs e)
		{
			if (DesignMode)
			{
				warningLabel.Visible = Connection == null;
				// Only the first ExFTPConnection found in the container is linked, and only when
				// none is set.
				if (Container != null && Connection == null)
				{
					foreach (Object c in Container.Components)
					{
						if (c is ExFTPConnection)
						{
							Connection = (ExFTPConnection)c;
							break;
						}
					}
				}
			}
		}

        /// <summary>
        /// Fires when the control is shown.  We scroll to the bottom
        /// at this point as scrolling does not always work right when
        /// the control is in a hidden state.
        /// </summary>
        private void OnVisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                ScrollToLastMessage();
            }
        }

		/// <summary>
		/// Handler for menuItemUpload (clear).
		/// </summary>
		private void OnClearSelected(object s, EventArgs e)
		{
			Clear();
		}

		/// <summary>
		/// Handler for menuItemDownload (copy).
		/// </summary>
		private void OnCopySelected(object s, EventArgs e)
		{
			Copy();
		}

		/// <summary>
		/// Handler for menuItemFreeze.
		/// </summary>
		private void OnFreeze(object s, EventArgs e)
		{
			// Code-driven changes to the Checked state set this flag, so a click raised during
			// such a change does not toggle freeze a second time.
			if (updatingFreezeFromSelection)
			{
				return;
			}
			menuItemFreeze.Checked = !menuItemFreeze.Checked;
		}

		/// <summary>
		/// Handler for menuItemSelectAll.
		/// </summary>
		private void OnSelectAll(object s, EventArgs e)
		{
			SelectAll();
		}

		/// <summary>
		/// Handler for menuItemClearSelection.
		/// </summary>
		private void OnClearSelection(object s, EventArgs e)
		{
			ClearSelection();
		}


		private void OnMouseUp(object sender, MouseEventArgs me)
		{
			if (me.Button == MouseButtons.Right && AllowContextMenu)
			{
				// Clear and Copy are enabled only when the list has lines; the menu opens at the
				// mouse position within the list.
				menuItemDownload.Enabled = menuItemUpload.Enabled = messageListBox.Items.Count > 0;
				contextMenu.Show(messageListBox, new Point(me.X, me.Y));
			}
			else
			{
				// Any other mouse-up, which may have changed the selection, recomputes freeze: a
				// non-empty selection freezes and an empty one unfreezes.
				UpdateFreezeFromSelection();
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Clear the message display.
		/// </summary>
		public void Clear()
		{
			messageListBox.Items.Clear();
		}


		/// <summary>
		/// Copy either selected only item or all items (if no items selected) to clipboard.
		/// </summary>
		public void Copy()
		{
			StringBuilder clipboardData = new StringBuilder();
			// With nothing selected, every line is copied.
			ICollection col = messageListBox.SelectedItems.Count <= 0 ? (ICollection)messageListBox.Items : messageListBox.SelectedItems;

			foreach (string s in col)
			{
				clipboardData.Append(s).Append("\r\n");
			}

			// The clipboard is filled through a hidden TextBox's Copy. Lines are joined with CRLF
			// even though the list holds them without CR.
			clipboardTextBox.Text = clipboardData.ToString();
			clipboardTextBox.SelectAll();
			clipboardTextBox.Copy();
		}

		/// <summary>
		/// Selected/deselected the item in the control.
		/// </summary>
		/// <argument name="index">Index. <see cref="ListBox.SetSelected"/></argument>
		/// <argument name="select">Select if true, deselect otherwise. <see cref="ListBox.SetSelected"/></argument>
		public void SetSelection(int index, bool select)
		{
			messageListBox.SetSelected(index, select);
			// Selecting a line freezes the view and deselecting all unfreezes it, so the selected
			// lines are not pushed out of view by new messages.
			UpdateFreezeFromSelection();
		}

		/// <summary>
		/// Selected all items of the control.
		/// </summary>
		public void SelectAll()
		{
			for (int i=0; i<messageListBox.Items.Count; i++)
			{
				messageListBox.SetSelected(i, true);
			}
			UpdateFreezeFromSelection();
		}

		/// <summary>
		/// Clears selection of the control.
		/// </summary>
		public void ClearSelection()
		{
			for (int i=0; i<messageListBox.Items.Count; i++)
			{
				messageListBox.SetSelected(i, false);
			}
			UpdateFreezeFromSelection();
		}

		/// <summary>
		/// Stop accumulating new messages - this allows you to inspect the current messages without having
		/// new ones appear.  Calling Freeze twice has the same affect as calling it once - messages are
		/// frozen with the first call.
		/// </summary>
		public void Freeze()
		{
			try
			{
				updatingFreezeFromSelection = true;
				menuItemFreeze.Checked = true;
			}
			finally
			{
				updatingFreezeFromSelection = false;
			}
		}

		/// <summary>
		/// Causes messages to be displayed again.
		/// </summary>
		public void Unfreeze()
		{
			try
			{
				updatingFreezeFromSelection = true;
				menuItemFreeze.Checked = false;
			}
			finally
			{
				updatingFreezeFromSelection = false;
			}
		}

		/// <summary>
		/// Delegate for PrintMessage.
		/// </summary>
		delegate void PrintMessageHandler(string message);

		/// <summary>
		/// Displays one or more messages.
		/// </summary>
		/// <param name="message">Message to display.</param>
		protected void PrintMessage(string message)
		{
			// The frozen check runs before marshalling, so messages that arrive while frozen are
			// dropped rather than queued for later.
			if (menuItemFreeze.Checked)
			{
				// Frozen (e.g. while something is selected), so messages
				// are ignored and the current ones stay in place
				return;
			}

			if (InvokeRequired)
			{
				// BeginInvoke does not block the caller; the handler re-enters PrintMessage on the
				// GUI thread.
				BeginInvoke(printMessageHandler, new object[]{message});
				return;
			}

			// On GUI thread now
			PrintMessageInternal(message);
		}
		
		/// <summary>
		/// Internal print of messages
		/// </summary>
		/// <param name="message"></param>
		private void PrintMessageInternal(string message)
		{
			// Cut out any \r so that \r\n and \n line endings display alike.
			message = message.Replace("\r", "");

			// Output a message for each line in the string
			foreach (string line in message.Split('\n'))
			{
				// Empty pieces are skipped, so blank lines and the trailing newline the appender
				// adds produce no list entry.
				if (line.Length > 0)
				{
					messageListBox.Items.Add(line);
				}
			}
			// The oldest lines are removed until the count is back within maxMessages. With 2000
			// lines and 5 new ones, the first 5 are dropped.
			while (messageListBox.Items.Count > maxMessages)
			{
				messageListBox.Items.RemoveAt(0);
			}

			ScrollToLastMessage();
		}

		private void ScrollToLastMessage()
		{
			// If autoscrolling, and there are items, display last item
			// only if the user hasn't selected a specific range to look at
			if (autoScroll 
				&& messageListBox.SelectedIndices.Count == 0 
				&& messageListBox.Items.Count > 0)
			{
				// The last index is set as TopIndex; the ListBox then shows as many final lines as
				// fit.
				messageListBox.TopIndex = messageListBox.Items.Count-1;
			}
		}

		private void UpdateFreezeFromSelection()
		{
			try
			{
				updatingFreezeFromSelection = true;
				// Freeze exactly follows the selection, overriding a freeze chosen from the menu
				// when the selection changes.
				menuItemFreeze.Checked = SelectedIndices.Count > 0;
			}
			finally
			{
				updatingFreezeFromSelection = false;
			}
		}

        /// <summary>
        /// Links an FTP component to the control
        /// </summary>
        /// <param name="component">The IFTPComponent to link.</param>
        public override void LinkComponent(IFTPComponent component)
        {
            if (component is ExFTPConnection)
            {
                Connection = (ExFTPConnection) component;
            }
        }

        #endregion
	}
}
