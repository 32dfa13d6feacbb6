/*
 * Provides an editor for the e-mail trigger plug-in's settings: the SMTP server details and a list
 * of notifications, each with a name, path filter, addresses, subject, message and a set of event
 * types. OpenSubView finds the plug-in's config row and loads its Configuration XML into a
 * TriggerDataSet, or seeds a new one. It then binds one binding source to EmailConfig and chains a
 * second through the EmailConfig_EmailNotification relation so that it follows the selected
 * notification. Edits made through bound controls, the event checkboxes and dataset row events all
 * lead to SetResult, which writes the dataset's XML back into the config row. SetEventTypes and
 * SetRows copy event types between the EmailEvent rows and the checkboxes in both directions, and
 * they share the updating flag so that neither can trigger the other.
 */
namespace EnterpriseDT.Net.FtpServer.Manager.View.Trigger
{
	using System;
	using System.Windows.Forms;
	using System.IO;
	using System.Data;
	using System.Drawing;
	using System.Collections.Generic;

	using DevExpress.Utils;

	using EnterpriseDT.Util.Debug;
	using EnterpriseDT.Net.FtpServer.Trigger;
	using EnterpriseDT.Net.FtpServer.Config;
	using EnterpriseDT.Net.FtpServer.Manager.View.Help;
	using EnterpriseDT.Net.FtpServer.Properties;
	using EnterpriseDT.Net.FtpServer.Manager;

	public class EmailTriggerView : ViewBase, ViewContracts.ISubView
	{
		public EmailTriggerView()
		{
			InitializeComponent();
			// This must run after InitializeComponent, because the macro dictionary is keyed by
			// text box instances; before they exist the keys would be null and the dictionary
			// indexer would throw.
			InitMacros();

			// Hovering over an event checkbox swaps the help topic to that checkbox and restores
			// the previous topic when the mouse leaves.
			foreach (Control control in eventTypePanel.Controls)
			{
				control.MouseEnter += new EventHandler(OnControl_MouseEnter);
				control.MouseLeave += new EventHandler(OnControl_MouseLeave);
			}
		}

		#region ISubView methods

		public bool OpenSubView(ViewBase parent)
		{
			try
			{
                // This takes the first PlugIn row whose PlugInID equals the trigger plug-in id.
                // Any failure, including no matching row (indexing [0] on an empty array), becomes
                // an ApplicationException with a fixed message.
                this.config = (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.PlugInRow)ServerHost.AdminServerLink.GetInstance().GetConfigData().
                    PlugIn.Select("PlugInID='" + SessionState.WellKnownIds.GetTriggerPlugInId() + "'")[0];
			}
			catch
			{
				throw new ApplicationException("Could no load e-mail configuration.");
			}

            // A fresh dataset is created on each open, so nothing carries over from an earlier
            // session of this view.
            this.ds = new EnterpriseDT.Net.FtpServer.Trigger.TriggerDataSet();

			// A stored Configuration is parsed as XML. Otherwise a single EmailConfig row is
			// added, because the rest of the class addresses EmailConfig[0] directly.
			if (! this.config.IsConfigurationNull())
			{
				// create from XML
				this.ds.ReadXml(new StringReader(this.config.Configuration));

			}
			else
			{
				// create from scratch
				this.ds.EmailConfig.AddEmailConfigRow(0, null, 25, null, null);			
			}

			// The child source is detached while the parent is pointed at the new dataset and
			// positioned on EmailConfig[0]. It is then reattached through the relation, so the
			// grid lists only that config row's notifications.
			this.bindingSourceCurrentNotification.DataSource = null;
			this.bindingSourceConfig.DataSource = this.ds;
			this.bindingSourceConfig.Position = 0;
			this.bindingSourceCurrentNotification.DataMember = "EmailConfig_EmailNotification";
			this.bindingSourceCurrentNotification.DataSource = this.bindingSourceConfig;

			this.SetNotificationControlStates();
			
			// Each call walks one panel's direct children only. notificationPanel and
			// eventTypePanel sit inside other containers, so they are passed separately.
			this.AddBindingValidationRules(this.groupBoxConfig.Controls);
			this.AddBindingValidationRules(this.notificationPanel.Controls);
			this.AddBindingValidationRules(this.eventTypePanel.Controls);

			// These handlers are attached only after the dataset is filled or seeded, so loading
			// the data does not write back to the config row. TableNewRow fires when a row is
			// created, before it is added; the Add-side RowChanged, or SetRows' own SetResult
			// call, is what picks up the new content.
			this.ds.EmailConfig.RowChanged += new DataRowChangeEventHandler(OnAnyTableChanged);
			this.ds.EmailNotification.TableNewRow += new DataTableNewRowEventHandler(OnNewRow);
			this.ds.EmailNotification.RowChanged += new DataRowChangeEventHandler(OnAnyTableChanged);
			this.ds.EmailNotification.RowDeleted += new DataRowChangeEventHandler(OnAnyTableChanged);
			this.ds.EmailEvent.TableNewRow += new DataTableNewRowEventHandler(OnNewRow);
			this.ds.EmailEvent.RowDeleted += new DataRowChangeEventHandler(OnAnyTableChanged);

			// The checkbox state comes from a settings value bound in the designer.
			this.smtpPassword.PasswordChar = this.showPasswordChars.Checked ? '\0' : '*';

			// The password text box has no data binding, so it is filled by hand with the output
			// of PasswordCipher.Decrypt. If that throws, the error is logged and the stored text
			// is shown unchanged.
			if (!this.ds.EmailConfig[0].IsSmtpPasswordNull())
			{
				try
				{
					this.smtpPassword.Text = ba.PasswordCipher.Decrypt(this.ds.EmailConfig[0].SmtpPassword);
				}
				catch(Exception ex)
				{
					logger.Error(ex);
					this.smtpPassword.Text = this.ds.EmailConfig[0].SmtpPassword;
				}
			}
			else
			{
				// null password doesn't play well with data binding
				this.smtpPassword.Text = "";
			}

			// This points the help browser at the hosting view rather than at this one, which is
			// what the designer set.
			this.helpBrowser1.View = parent;

			return true;
		}

		/// <summary>
		/// There is nothing to flush here, because SetResult and smtpPassword_Leave already write
		/// edits into the config row as they happen.
		/// </summary>
		public bool HideSubView()
		{
			return true;
		}

		public bool CloseSubView()
		{
			return true;
		}

		public HelpBrowser Help
		{
			get
			{
				return helpBrowser1;
			}
		}
		#endregion

		#region Private Methods


		/// <summary>
		/// Text boxes report on Leave, checkboxes on CheckedChanged and numeric fields on
		/// ValueChanged, and all of them route to OnAnyTableChanged. smtpPassword is a text box in
		/// groupBoxConfig, so its designer Leave handler runs first, followed by this one.
		/// </summary>
		private void AddBindingValidationRules(Control.ControlCollection controls)
		{
			// add UI validation rules to text boxes, we hook up the handler that 
			// raises the events we listen for
			foreach (Control control in controls) 
			{
				if (control is TextBoxBase)
				{
					((TextBoxBase)control).Leave += new EventHandler(OnAnyTableChanged);
				}
				else if (control is CheckBox)
				{
					((CheckBox)control).CheckedChanged += new EventHandler(OnAnyTableChanged);		
				}
                else if (control is NumericUpDown)
                {
                    ((NumericUpDown)control).ValueChanged += new EventHandler(OnAnyTableChanged);
                }
			}
		}

        #region Event handlers

        #region DataSet events

        /// <summary>
        /// Row creation is treated as a dataset change, so the serialized XML is refreshed.
        /// </summary>
        private void OnNewRow(object sender, DataTableNewRowEventArgs e)
        {
            this.SetResult();
        }

        #region Control events

        private void OnAnyTableChanged(object sender, EventArgs e)
        {
            // EndEdit pushes pending control values into the current rows, which raises RowChanged
            // and so calls SetResult. After that, SetRows reconciles the event checkboxes with the
            // EmailEvent rows.
            this.bindingSourceConfig.EndEdit();
            this.bindingSourceCurrentNotification.EndEdit();

            // Sync event rows of current notification with the check boxes
            this.SetRows();
        }

        /// <summary>
        /// Updates the XML in the Config record if a DataTable has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAnyTableChanged(object sender, DataRowChangeEventArgs e)
        {
            this.SetResult();
        }

        private void SetResult()
        {
            // Nothing is written until a config row is loaded and the dataset reports changes.
            if (this.config != null && this.ds.HasChanges())
            {
                string xml = this.ds.GetXml();
                // The comparison against the stored XML means the config row is only modified when
                // the serialized text actually differs.
                if (this.config.IsConfigurationNull() || xml != this.config.Configuration)
                {
                    this.config.Configuration = xml;
                }
            }
        }

        #endregion

        #endregion

        #region Notification list

        /// <summary>
        /// This is the UI-from-data direction, used when the selected notification changes. Setting
        /// cb.Checked fires CheckedChanged, which leads to SetRows; SetRows returns at once because
        /// updating is true.
        /// </summary>
        private void SetEventTypes()
        {
            if (this.updating)
            {
                return;
            }

            try
            {
                this.updating = true;

                if (this.bindingSourceCurrentNotification.Current != null)
                {
                    TriggerDataSet.EmailNotificationRow notificationRow = (TriggerDataSet.EmailNotificationRow)((DataRowView)this.bindingSourceCurrentNotification.Current).Row;

                    // Every control in eventTypePanel is cast to CheckBox, and its Tag is compared
                    // with EventType. A checkbox is checked only if some event row of the current
                    // notification carries its tag.
                    foreach (CheckBox cb in this.eventTypePanel.Controls)
                    {
                        bool tagFound = false;
                        foreach (TriggerDataSet.EmailEventRow eventRow in notificationRow.GetEmailEventRows())
                        {
                            if (eventRow.EventType == (string)cb.Tag)
                            {
                                tagFound = true;
                                break;
                            }
                        }
                        cb.Checked = tagFound;
                    }
                }
                else
                {
                    // With no notification selected, every event checkbox is cleared.
                    foreach (System.Windows.Forms.CheckBox cb in this.eventTypePanel.Controls)
                    {
                        cb.Checked = false;
                    }
                }
            }
            finally
            {
                this.updating = false;
            }
        }

        private void SetNotificationControlStates()
        {
            // The edit panel and the Remove link are enabled together, and only while a
            // notification is current.
            this.notificationPanel.Enabled = this.removeNotification.Enabled = (this.bindingSourceCurrentNotification.Current != null);
        }


        // Set dataset events based upon user selection
        private void SetRows()
        {
			// This is the data-from-UI direction. The shared flag blocks re-entry from the row
			// events or CheckedChanged events that it causes itself.
			if (this.updating)
			{
				return;
			}

			try
			{
				this.updating = true;

				bool changed = false;

				if (this.bindingSourceCurrentNotification.Current != null)
				{

					// here we sync the dataset events to the UI

					TriggerDataSet.EmailNotificationRow notificationRow = (TriggerDataSet.EmailNotificationRow)((DataRowView)this.bindingSourceCurrentNotification.Current).Row;

					// first create a map of the current data events to speed 
					// our lookups up
					Dictionary<string, TriggerDataSet.EmailEventRow> map = new Dictionary<string, TriggerDataSet.EmailEventRow>();
					// If two event rows share a type, the later one replaces the earlier in the
					// map, so only that row would be deleted on uncheck.
					foreach (TriggerDataSet.EmailEventRow eventRow in notificationRow.GetEmailEventRows())
					{
						map[eventRow.EventType.ToString()] = eventRow;
					}


					// now create a map of checked check boxes
					Dictionary<string, CheckBox> checkBoxMap = new Dictionary<string, CheckBox>();

					foreach (CheckBox checkBox in eventTypePanel.Controls)
					{
						if (checkBox.Checked)
						{
							// The Tag must spell a TriggerEvent.Type name exactly, for example
							// "UploadFile", or the checkbox is ignored by the loop below.
							checkBoxMap[checkBox.Tag.ToString()] = checkBox;
						}
					}
					
					
					// now we iterate the names of TriggerEvent.Type and look for differences between the two
					// maps, operating on the dataset to sync with UI as we go
					string[] names = System.Enum.GetNames(typeof(TriggerEvent.Type));
					// Only enum names are walked. A checked name with no row gets a row added, and
					// an unchecked name that has a row gets that row deleted. For example,
					// checking "MoveFile" adds one row, and unchecking an existing "DeleteFile"
					// deletes its row.
					foreach (string name in names)
					{
						if (checkBoxMap.ContainsKey(name) && ! map.ContainsKey(name))
						{
							// event is checked but not in a row, lets add it
							this.ds.EmailEvent.AddEmailEventRow(notificationRow, name);
							changed = true;
						}	
						else if (!checkBoxMap.ContainsKey(name) && map.ContainsKey(name))
						{
							map[name].Delete();
							changed = true;
						}
					}

				}

				// EmailEvent RowChanged is not hooked, so added event rows reach the XML only
				// through this call.
				if (changed)
				{
					this.SetResult();
				}
			}
			finally
			{
				this.updating = false;
			}
        }

        #region Control events

        /// <summary>
        /// Both the enable state and the event checkboxes follow the selected notification.
        /// </summary>
        private void bindingSource_CurrentChanged(object sender, EventArgs e)
        {
            this.SetNotificationControlStates();
            this.SetEventTypes();
        }

        /// <summary>
        /// The new ID is the largest existing EmailNotificationID plus one. IDs 1 and 4 give 5, and
        /// an empty table gives 1.
        /// </summary>
        private void addNotification_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Find maximum ID
            int nextId = 0;
            foreach (TriggerDataSet.EmailNotificationRow notificationRow in this.ds.EmailNotification)
            {
                if (notificationRow.EmailNotificationID > nextId)
                {
                    nextId = notificationRow.EmailNotificationID;
                }
            }

            // Find next unique new notification name
            int number = 1;
            // This finds the lowest free number. If "New notification 1" and "New notification 2"
            // exist, the new name is "New notification 3".
            while (this.ds.EmailNotification.Select("Name='" + GetNotificationName(number) + "'").Length > 0)
            {
                number++;
            }

            // Add notification
            TriggerDataSet.EmailNotificationRow row = this.ds.EmailNotification.AddEmailNotificationRow(nextId + 1, this.ds.EmailConfig[0], GetNotificationName(number), null, null, null, null, "*");

			// move to the new row
			int pos = this.bindingSourceCurrentNotification.Find("EmailNotificationID", row.EmailNotificationID); 
			// The binding source is moved to the row just added, so the edit panel shows it.
			this.bindingSourceCurrentNotification.Position = pos;
			// Mono raises no CurrentChanged when the first notification becomes current.
			this.bindingSource_CurrentChanged(this, EventArgs.Empty);

		}

		/// <summary>
		/// The result is used both as the lookup in the Select filter and as the new row's Name, so
		/// the two always agree.
		/// </summary>
		private string GetNotificationName(int number)
		{
			return "New notification " + number;
		}

		private void removeNotification_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// This hands the base class the notification binding source and the label
			// "Notification".
			PromptAndDelete(this.bindingSourceCurrentNotification, "Notification");
		}

		#endregion


		#endregion

        #endregion

		#region Macro handling

		/// <summary>
		/// This pairs a token with its menu description. PlaceAtStart makes the token go at the
		/// front of the text rather than at the caret.
		/// </summary>
		private class MacroEntry
		{
			public string Macro;
			public string Description;
			public bool PlaceAtStart;

			public MacroEntry(string macro, string description, bool placeAtStart)
			{
				Macro = macro;
				Description = description;
				PlaceAtStart = placeAtStart;
			}
		}

		/// <summary>
		/// Every text box with a macro button needs an entry here, or ShowMacroMenu's dictionary
		/// lookup throws. fromAddress and toAddress share one array, and subject and message share
		/// another. Only the filter's regex prefix entry uses PlaceAtStart.
		/// </summary>
		private void InitMacros()
		{
			// Setup macro per textbox
			this.macros = new Dictionary<TextBox, MacroEntry[]>();
			
			this.macros[this.filter] = new MacroEntry[] {
								new MacroEntry(MacroConstants.MacroNames.MultiCharWildcard, 
											"Wildcard: Match zero or more characters", 
											false), 
								new MacroEntry(MacroConstants.MacroNames.SingleCharWildcard, 
											"Wildcard: Match one character", 
											false),
								new MacroEntry(MacroConstants.MacroNames.RegexPrefix, 
											"Interpret filter as a regular expression (.NET-style)", 
											true)
							};
			this.macros[this.fromAddress] = this.macros[this.toAddress] = new MacroEntry[] {
								new MacroEntry(MacroConstants.MacroNames.OwnerEmailToken, 
											"Email address of owner of folder", 
											false), 
								new MacroEntry(MacroConstants.MacroNames.LoginEmailToken, 
											"Email address of logged-in user", 
											false)
							};

			this.macros[this.subject] = this.macros[this.message] = new MacroEntry[] {
								// Site related macros
								new MacroEntry(MacroConstants.MacroNames.FilePathToken, 
											"Full path of file", 
											false), 
								new MacroEntry(MacroConstants.MacroNames.FileNameToken, 
											"Name of file", 
											false), 
								new MacroEntry(MacroConstants.MacroNames.FolderPathToken, 
											"Path to folder", 
											false), 
								new MacroEntry(MacroConstants.MacroNames.OwnerEmailToken, 
											"Email address of owner of folder", 
											false), 
								new MacroEntry(MacroConstants.MacroNames.OwnerUserNameToken, 
											"Username of owner of folder", 
											false), 
								new MacroEntry(MacroConstants.MacroNames.OwnerFullNameToken, 
											"Full name of owner of folder", 
											false), 
								// User related macros
								new MacroEntry(MacroConstants.MacroNames.LoginEmailToken, 
											"Email address of logged-in user", 
											false), 
								new MacroEntry(MacroConstants.MacroNames.LoginUserNameToken, 
											"Username of logged-in user", 
											false), 
								new MacroEntry(MacroConstants.MacroNames.LoginFullNameToken, 
											"Full name of logged-in user", 
											false),
								new MacroEntry(MacroConstants.MacroNames.EventToken, 
											"Event that caused the notification", 
											false),
								new MacroEntry(MacroConstants.MacroNames.NotificationToken, 
											"Name of this notification", 
											false),
								new MacroEntry(MacroConstants.MacroNames.PathFilterToken, 
											"File filter of this notification", 
											false),
								new MacroEntry(MacroConstants.MacroNames.SiteNameToken, 
											"Name of site", 
											false),
								new MacroEntry(MacroConstants.MacroNames.TimeToken, 
											"Time of event", 
											false),
								new MacroEntry(MacroConstants.MacroNames.DateToken, 
											"Date of event", 
											false),
								new MacroEntry(MacroConstants.MacroNames.DateAndTimeToken, 
											"Time of event", 
											false),
								new MacroEntry(MacroConstants.MacroNames.ClientIpToken, 
											"IP address of client", 
											false)
							};
		}

		#region Button events

		/// <summary>
		/// Each macro button opens the menu for the text box beside it.
		/// </summary>
		private void filterMacro_Click(object sender, EventArgs e)
		{
			ShowMacroMenu(this.filterMacro, this.filter);
		}

		private void fromMacro_Click(object sender, EventArgs e)
		{
			ShowMacroMenu(this.fromMacro, this.fromAddress);
		}
		private void toMacro_Click(object sender, EventArgs e)
		{
			ShowMacroMenu(this.toMacro, this.toAddress);
		}

		private void subjectMacro_Click(object sender, EventArgs e)
		{
			ShowMacroMenu(this.subjectMacro, this.subject);
		}

		private void messageMacro_Click(object sender, EventArgs e)
		{
			ShowMacroMenu(this.messageMacro, this.message);
		}

		#endregion

		// Shows macro menu and hooks up the triggering textbox to the menu-item click event by 
		// adding it to the tag object.
		private void ShowMacroMenu(Button button, TextBox textBox)
		{
			// The menu is rebuilt on every click. Each item's Tag carries its MacroEntry, and the
			// menu's own Tag carries the target text box, which OnMacroMenuItem_Click reads back.
			this.macroMenu.Items.Clear();

			foreach (MacroEntry macro in this.macros[textBox])
			{
				ToolStripMenuItem item = new ToolStripMenuItem(macro.Macro + " - " + macro.Description);
				item.Tag = macro;
				item.Click += new EventHandler(OnMacroMenuItem_Click);

				this.macroMenu.Items.Add(item);
			}

			this.macroMenu.Tag = textBox;

			// The buttons are children of notificationPanel, so this centre point is in that
			// panel's coordinates before PointToScreen converts it. messageMacro at (415,194) with
			// size 20×20 gives (425,204).
			Point location = new Point(button.Left + (button.Width / 2),
										button.Top + (button.Height / 2));

			this.macroMenu.Show(this.notificationPanel.PointToScreen(location));
		}

		// Places macro at cursor or start of string in triggering textbox
		private void OnMacroMenuItem_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem item = (ToolStripMenuItem) sender;
			TextBox textBox = (TextBox) this.macroMenu.Tag;
			MacroEntry macro = (MacroEntry) item.Tag;
			// The caret is read before the edit. After either insert, the old caret plus the token
			// length leaves the caret just after the same text it had reached. Paste replaces any
			// selected text.
			int	insertPosition = textBox.SelectionStart;

			if (macro.PlaceAtStart)
			{
				// place at start of string
				textBox.Text = macro.Macro + textBox.Text;
			}
			else
			{
				// place at current position
				textBox.Paste(macro.Macro);
			}

			// Focus is set before the selection, so the caret placement is applied to the focused
			// box.
			textBox.Focus();
			textBox.SelectionStart = insertPosition + macro.Macro.Length;
			textBox.SelectionLength = 0;
		}

		#endregion

		#region TextBox/CheckBox events

		// Sets the help topic
		private void OnControl_Enter(object sender, EventArgs e)
		{
			// The topic is "Events." followed by the control's Name, for example
			// "Events.smtpServer".
			this.Help.Topic = "Events." + ((Control) sender).Name;
		}

		private void OnControl_MouseEnter(object sender, EventArgs e)
		{
			// Only one topic is saved, so entering a second control before leaving the first would
			// overwrite it.
			this._oldHelpTopic = this.Help.Topic;
			this.Help.Topic = "Events." + ((Control) sender).Name;
		}
		private void OnControl_MouseLeave(object sender, EventArgs e)
		{
			this.Help.Topic = this._oldHelpTopic;
		}
		// Password handling

		private void smtpPassword_Leave(object sender, EventArgs e)
		{
			string oldpassword;

			// A null stored password compares as "", so leaving an empty box unchanged writes
			// nothing.
			if (this.ds.EmailConfig[0].IsSmtpPasswordNull())
			{
				oldpassword = "";
			}
			else
			{
				try
				{
					oldpassword = ba.PasswordCipher.Decrypt(this.ds.EmailConfig[0].SmtpPassword);
				}
				catch
				{
					oldpassword = this.ds.EmailConfig[0].SmtpPassword;
				}
			}

			string newpassword = this.smtpPassword.Text;
			
			// Only update password if it has been changed
			if (oldpassword != newpassword)
			{
				this.ds.EmailConfig[0].SmtpPassword = ba.PasswordCipher.Encrypt(newpassword);
			}

			// This commits any pending edit on the config row, so the change reaches the dataset
			// events.
			this.bindingSourceConfig.EndEdit();
		}

		private void showPasswordChars_CheckedChanged(object sender, EventArgs e)
		{
			// '\0' shows the characters in plain text, while '*' masks them.
			this.smtpPassword.PasswordChar = this.showPasswordChars.Checked ? '\0' : '*';
		}
		#endregion
		
		#endregion

		#region Private members
		/// <summary>
		/// our data
		/// </summary>
		private TriggerDataSet 				ds;
		
		/// <summary>
		/// config row
		/// </summary>
		private ConfigDataSet.PlugInRow	    config;

		/// <summary>
		/// Mapping between textboxes and macros on button clicks
		/// </summary>
		private Dictionary<TextBox, MacroEntry[]>    macros;

		/// <summary>
		/// Logger
		/// </summary>
		private Logger logger = Logger.GetLogger("EmailTriggerView");

        /// <summary>
        /// Stores the help topic to restore when the mouse moved away from a field, checkbox, etc.
        /// </summary>
        private string _oldHelpTopic;

		/// <summary>
		/// Used to eliminate cycle when updating DS
		/// </summary>
		private bool updating;

		private System.ComponentModel.IContainer components;
		private DevExpress.XtraGrid.GridControl notificationList;
		private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
		private System.Windows.Forms.BindingSource bindingSourceCurrentNotification;
		private DevExpress.XtraGrid.Columns.GridColumn colName;
		private DevExpress.XtraGrid.Columns.GridColumn colSubject;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox smtpServer;
		private System.Windows.Forms.NumericUpDown smtpPort;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private DevExpress.XtraEditors.PanelControl notificationPanel;
		private System.Windows.Forms.LinkLabel addNotification;
		private DevExpress.XtraEditors.PanelControl groupBoxConfig;
		private System.Windows.Forms.TextBox name;
		private System.Windows.Forms.TextBox subject;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox message;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private EnterpriseDT.Net.FtpServer.Manager.View.Help.HelpBrowser helpBrowser1;
		private System.Windows.Forms.BindingSource bindingSourceConfig;
		/// <summary>
		/// SetEventTypes and SetRows cast every child of this panel to CheckBox, so it must hold
		/// only checkboxes.
		/// </summary>
		private DevExpress.XtraEditors.PanelControl eventTypePanel;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.TextBox filter;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Button filterMacro;
		private System.Windows.Forms.Button fromMacro;
		private System.Windows.Forms.Button subjectMacro;
		private System.Windows.Forms.Button toMacro;
		private System.Windows.Forms.Button messageMacro;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.LinkLabel removeNotification;
		private System.Windows.Forms.ContextMenuStrip macroMenu;
        private CheckBox showPasswordChars;
		private System.Windows.Forms.TextBox smtpPassword;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.TextBox smtpUserName;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox toAddress;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.TextBox fromAddress;
        /// <summary>
        /// Each event checkbox's Tag holds the event type name that SetRows and SetEventTypes match
        /// against.
        /// </summary>
        private System.Windows.Forms.CheckBox deleteFile;
        private System.Windows.Forms.CheckBox moveFile;
        private System.Windows.Forms.CheckBox createFolder;
        private System.Windows.Forms.CheckBox deleteFolder;
        private System.Windows.Forms.CheckBox moveFolder;
        private System.Windows.Forms.CheckBox downloadFile;
        private System.Windows.Forms.CheckBox uploadFile;
		#endregion

		/// <summary>
		/// components owns the binding sources and macroMenu that were created with it, so
		/// disposing it releases them.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmailTriggerView));
            this.notificationList = new DevExpress.XtraGrid.GridControl();
            this.bindingSourceCurrentNotification = new System.Windows.Forms.BindingSource(this.components);
            this.bindingSourceConfig = new System.Windows.Forms.BindingSource(this.components);
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSubject = new DevExpress.XtraGrid.Columns.GridColumn();
            this.label1 = new System.Windows.Forms.Label();
            this.smtpServer = new System.Windows.Forms.TextBox();
            this.smtpPort = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBoxConfig = new DevExpress.XtraEditors.PanelControl();
            this.showPasswordChars = new System.Windows.Forms.CheckBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.notificationPanel = new DevExpress.XtraEditors.PanelControl();
            this.messageMacro = new System.Windows.Forms.Button();
            this.subjectMacro = new System.Windows.Forms.Button();
            this.toMacro = new System.Windows.Forms.Button();
            this.fromMacro = new System.Windows.Forms.Button();
            this.filterMacro = new System.Windows.Forms.Button();
            this.filter = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.eventTypePanel = new DevExpress.XtraEditors.PanelControl();
            this.createFolder = new System.Windows.Forms.CheckBox();
            this.moveFolder = new System.Windows.Forms.CheckBox();
            this.deleteFolder = new System.Windows.Forms.CheckBox();
            this.moveFile = new System.Windows.Forms.CheckBox();
            this.deleteFile = new System.Windows.Forms.CheckBox();
            this.uploadFile = new System.Windows.Forms.CheckBox();
            this.downloadFile = new System.Windows.Forms.CheckBox();
            this.fromAddress = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.toAddress = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.message = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.subject = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.name = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.helpBrowser1 = new EnterpriseDT.Net.FtpServer.Manager.View.Help.HelpBrowser();
            this.smtpPassword = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.smtpUserName = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            this.removeNotification = new System.Windows.Forms.LinkLabel();
            this.addNotification = new System.Windows.Forms.LinkLabel();
            this.macroMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.notificationList)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceCurrentNotification)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceConfig)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.smtpPort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupBoxConfig)).BeginInit();
            this.groupBoxConfig.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.notificationPanel)).BeginInit();
            this.notificationPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.eventTypePanel)).BeginInit();
            this.eventTypePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // notificationList
            // 
            this.notificationList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left));
            this.notificationList.DataSource = this.bindingSourceCurrentNotification;
            // 
            // 
            // 
            this.notificationList.EmbeddedNavigator.Name = "";
            this.notificationList.Location = new System.Drawing.Point(12, 74);
            this.notificationList.MainView = this.gridView1;
            this.notificationList.Name = "notificationList";
            this.notificationList.Size = new System.Drawing.Size(183, 422);
            this.notificationList.TabIndex = 0;
            this.notificationList.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            this.notificationList.Enter += new System.EventHandler(this.OnControl_Enter);
            // 
            // bindingSourceCurrentNotification
            // 
            this.bindingSourceCurrentNotification.DataMember = "EmailConfig_EmailNotification";
            this.bindingSourceCurrentNotification.DataSource = this.bindingSourceConfig;
            this.bindingSourceCurrentNotification.CurrentChanged += new System.EventHandler(this.bindingSource_CurrentChanged);
            // 
            // bindingSourceConfig
            // 
            this.bindingSourceConfig.DataMember = "EmailConfig";
            this.bindingSourceConfig.DataSource = new EnterpriseDT.Net.FtpServer.Trigger.TriggerDataSet();
            // 
            // gridView1
            // 
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colName,
            this.colSubject});
            this.gridView1.GridControl = this.notificationList;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsView.ShowDetailButtons = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            // 
            // colName
            // 
            this.colName.Caption = "Name";
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            this.colName.OptionsColumn.AllowEdit = false;
            this.colName.OptionsColumn.ReadOnly = true;
            this.colName.Visible = true;
            this.colName.VisibleIndex = 0;
            // 
            // colSubject
            // 
            this.colSubject.Caption = "Subject";
            this.colSubject.FieldName = "Subject";
            this.colSubject.Name = "colSubject";
            this.colSubject.OptionsColumn.ReadOnly = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Smtp Server";
            // 
            // smtpServer
            // 
            this.smtpServer.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSourceConfig, "SmtpAddress", true));
            this.smtpServer.Location = new System.Drawing.Point(8, 24);
            this.smtpServer.Name = "smtpServer";
            this.smtpServer.Size = new System.Drawing.Size(153, 20);
            this.smtpServer.TabIndex = 1;
            this.smtpServer.Enter += new System.EventHandler(this.OnControl_Enter);
            // 
            // smtpPort
            // 
            this.smtpPort.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSourceConfig, "SmtpPort", true));
            this.smtpPort.Location = new System.Drawing.Point(168, 24);
            this.smtpPort.Name = "smtpPort";
            this.smtpPort.Size = new System.Drawing.Size(58, 20);
            this.smtpPort.TabIndex = 2;
            this.smtpPort.Enter += new System.EventHandler(this.OnControl_Enter);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(169, 11);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(26, 13);
            this.label2.TabIndex = 4;
            this.label2.Text = "Port";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 56);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(68, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Notifications:";
            // 
            // groupBoxConfig
            // 
            this.groupBoxConfig.Controls.Add(this.showPasswordChars);
            this.groupBoxConfig.Controls.Add(this.splitContainer1);
            this.groupBoxConfig.Controls.Add(this.smtpPassword);
            this.groupBoxConfig.Controls.Add(this.label11);
            this.groupBoxConfig.Controls.Add(this.smtpUserName);
            this.groupBoxConfig.Controls.Add(this.label10);
            this.groupBoxConfig.Controls.Add(this.smtpServer);
            this.groupBoxConfig.Controls.Add(this.notificationList);
            this.groupBoxConfig.Controls.Add(this.label1);
            this.groupBoxConfig.Controls.Add(this.label2);
            this.groupBoxConfig.Controls.Add(this.smtpPort);
            this.groupBoxConfig.Controls.Add(this.removeNotification);
            this.groupBoxConfig.Controls.Add(this.addNotification);
            this.groupBoxConfig.Controls.Add(this.label3);
            this.groupBoxConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxConfig.Location = new System.Drawing.Point(0, 0);
            this.groupBoxConfig.Name = "panelControl1";
            this.groupBoxConfig.Size = new System.Drawing.Size(654, 505);
            this.groupBoxConfig.TabIndex = 6;
            // 
            // showPasswordChars
            // 
            this.showPasswordChars.AutoSize = true;
            this.showPasswordChars.Checked = global::EnterpriseDT.Net.FtpServer.Properties.Settings.Default.SmtpPasswordShowChars;
            this.showPasswordChars.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::EnterpriseDT.Net.FtpServer.Properties.Settings.Default, "SmtpPasswordShowChars", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.showPasswordChars.Location = new System.Drawing.Point(441, 26);
            this.showPasswordChars.Name = "showPasswordChars";
            this.showPasswordChars.Size = new System.Drawing.Size(154, 17);
            this.showPasswordChars.TabIndex = 14;
            this.showPasswordChars.Text = "Show password characters";
            this.showPasswordChars.UseVisualStyleBackColor = true;
            this.showPasswordChars.CheckedChanged += new System.EventHandler(this.showPasswordChars_CheckedChanged);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Location = new System.Drawing.Point(201, 74);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.notificationPanel);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.helpBrowser1);
            this.splitContainer1.Size = new System.Drawing.Size(444, 422);
            this.splitContainer1.SplitterDistance = 338;
            this.splitContainer1.TabIndex = 13;
            // 
            // notificationPanel
            // 
            this.notificationPanel.Controls.Add(this.messageMacro);
            this.notificationPanel.Controls.Add(this.subjectMacro);
            this.notificationPanel.Controls.Add(this.toMacro);
            this.notificationPanel.Controls.Add(this.fromMacro);
            this.notificationPanel.Controls.Add(this.filterMacro);
            this.notificationPanel.Controls.Add(this.filter);
            this.notificationPanel.Controls.Add(this.label12);
            this.notificationPanel.Controls.Add(this.eventTypePanel);
            this.notificationPanel.Controls.Add(this.fromAddress);
            this.notificationPanel.Controls.Add(this.label9);
            this.notificationPanel.Controls.Add(this.toAddress);
            this.notificationPanel.Controls.Add(this.label8);
            this.notificationPanel.Controls.Add(this.message);
            this.notificationPanel.Controls.Add(this.label7);
            this.notificationPanel.Controls.Add(this.subject);
            this.notificationPanel.Controls.Add(this.label6);
            this.notificationPanel.Controls.Add(this.label5);
            this.notificationPanel.Controls.Add(this.name);
            this.notificationPanel.Controls.Add(this.label4);
            this.notificationPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.notificationPanel.Location = new System.Drawing.Point(0, 0);
            this.notificationPanel.Name = "notificationPanel";
            this.notificationPanel.Size = new System.Drawing.Size(444, 338);
            this.notificationPanel.TabIndex = 6;
            // 
            // messageMacro
            // 
            this.messageMacro.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.messageMacro.Image = ((System.Drawing.Image)(resources.GetObject("messageMacro.Image")));
            this.messageMacro.Location = new System.Drawing.Point(415, 194);
            this.messageMacro.Name = "messageMacro";
            this.messageMacro.Size = new System.Drawing.Size(20, 20);
            this.messageMacro.TabIndex = 11;
            this.messageMacro.UseVisualStyleBackColor = true;
            this.messageMacro.MouseLeave += new System.EventHandler(this.OnControl_MouseLeave);
            this.messageMacro.Click += new System.EventHandler(this.messageMacro_Click);
            this.messageMacro.MouseEnter += new System.EventHandler(this.OnControl_MouseEnter);
            // 
            // subjectMacro
            // 
            this.subjectMacro.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.subjectMacro.Image = ((System.Drawing.Image)(resources.GetObject("subjectMacro.Image")));
            this.subjectMacro.Location = new System.Drawing.Point(415, 168);
            this.subjectMacro.Name = "subjectMacro";
            this.subjectMacro.Size = new System.Drawing.Size(20, 20);
            this.subjectMacro.TabIndex = 9;
            this.subjectMacro.UseVisualStyleBackColor = true;
            this.subjectMacro.MouseLeave += new System.EventHandler(this.OnControl_MouseLeave);
            this.subjectMacro.Click += new System.EventHandler(this.subjectMacro_Click);
            this.subjectMacro.MouseEnter += new System.EventHandler(this.OnControl_MouseEnter);
            // 
            // toMacro
            // 
            this.toMacro.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.toMacro.Image = ((System.Drawing.Image)(resources.GetObject("toMacro.Image")));
            this.toMacro.Location = new System.Drawing.Point(415, 142);
            this.toMacro.Name = "toMacro";
            this.toMacro.Size = new System.Drawing.Size(20, 20);
            this.toMacro.TabIndex = 7;
            this.toMacro.UseVisualStyleBackColor = true;
            this.toMacro.MouseLeave += new System.EventHandler(this.OnControl_MouseLeave);
            this.toMacro.Click += new System.EventHandler(this.toMacro_Click);
            this.toMacro.MouseEnter += new System.EventHandler(this.OnControl_MouseEnter);
            // 
            // fromMacro
            // 
            this.fromMacro.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.fromMacro.Image = ((System.Drawing.Image)(resources.GetObject("fromMacro.Image")));
            this.fromMacro.Location = new System.Drawing.Point(415, 116);
            this.fromMacro.Name = "fromMacro";
            this.fromMacro.Size = new System.Drawing.Size(20, 20);
            this.fromMacro.TabIndex = 5;
            this.fromMacro.UseVisualStyleBackColor = true;
            this.fromMacro.MouseLeave += new System.EventHandler(this.OnControl_MouseLeave);
            this.fromMacro.Click += new System.EventHandler(this.fromMacro_Click);
            this.fromMacro.MouseEnter += new System.EventHandler(this.OnControl_MouseEnter);
            // 
            // filterMacro
            // 
            this.filterMacro.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.filterMacro.Image = ((System.Drawing.Image)(resources.GetObject("filterMacro.Image")));
            this.filterMacro.Location = new System.Drawing.Point(415, 90);
            this.filterMacro.Name = "filterMacro";
            this.filterMacro.Size = new System.Drawing.Size(20, 20);
            this.filterMacro.TabIndex = 3;
            this.filterMacro.UseVisualStyleBackColor = true;
            this.filterMacro.MouseLeave += new System.EventHandler(this.OnControl_MouseLeave);
            this.filterMacro.Click += new System.EventHandler(this.filterMacro_Click);
            this.filterMacro.MouseEnter += new System.EventHandler(this.OnControl_MouseEnter);
            // 
            // filter
            // 
            this.filter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.filter.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSourceCurrentNotification, "PathFilter", true));
            this.filter.Location = new System.Drawing.Point(64, 90);
            this.filter.Name = "filter";
            this.filter.Size = new System.Drawing.Size(351, 20);
            this.filter.TabIndex = 2;
            this.filter.Enter += new System.EventHandler(this.OnControl_Enter);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(12, 93);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(29, 13);
            this.label12.TabIndex = 21;
            this.label12.Text = "Filter";
            // 
            // eventTypePanel
            // 
            this.eventTypePanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.eventTypePanel.Controls.Add(this.moveFolder);
            this.eventTypePanel.Controls.Add(this.moveFile);
            this.eventTypePanel.Controls.Add(this.deleteFolder);
            this.eventTypePanel.Controls.Add(this.createFolder);
            this.eventTypePanel.Controls.Add(this.uploadFile);
            this.eventTypePanel.Controls.Add(this.deleteFile);
            this.eventTypePanel.Controls.Add(this.downloadFile);
            this.eventTypePanel.Location = new System.Drawing.Point(64, 33);
            this.eventTypePanel.Name = "eventTypePanel";
            this.eventTypePanel.Size = new System.Drawing.Size(371, 51);
            this.eventTypePanel.TabIndex = 1;
            // 
            // createFolder
            // 
            this.createFolder.AutoSize = true;
            this.createFolder.Location = new System.Drawing.Point(9, 29);
            this.createFolder.Name = "createFolder";
            this.createFolder.Size = new System.Drawing.Size(86, 17);
            this.createFolder.TabIndex = 4;
            this.createFolder.Tag = "CreateFolder";
            this.createFolder.Text = "Create folder";
            this.createFolder.UseVisualStyleBackColor = true;
            // 
            // moveFolder
            // 
            this.moveFolder.AutoSize = true;
            this.moveFolder.Location = new System.Drawing.Point(197, 29);
            this.moveFolder.Name = "moveFolder";
            this.moveFolder.Size = new System.Drawing.Size(82, 17);
            this.moveFolder.TabIndex = 7;
            this.moveFolder.Tag = "MoveFolder";
            this.moveFolder.Text = "Move folder";
            this.moveFolder.UseVisualStyleBackColor = true;
            // 
            // deleteFolder
            // 
            this.deleteFolder.AutoSize = true;
            this.deleteFolder.Location = new System.Drawing.Point(101, 29);
            this.deleteFolder.Name = "deleteFolder";
            this.deleteFolder.Size = new System.Drawing.Size(86, 17);
            this.deleteFolder.TabIndex = 5;
            this.deleteFolder.Tag = "DeleteFolder";
            this.deleteFolder.Text = "Delete folder";
            this.deleteFolder.UseVisualStyleBackColor = true;
            // 
            // moveFile
            // 
            this.moveFile.AutoSize = true;
            this.moveFile.Location = new System.Drawing.Point(285, 9);
            this.moveFile.Name = "moveFile";
            this.moveFile.Size = new System.Drawing.Size(69, 17);
            this.moveFile.TabIndex = 6;
            this.moveFile.Tag = "MoveFile";
            this.moveFile.Text = "Move file";
            this.moveFile.UseVisualStyleBackColor = true;
            // 
            // deleteFile
            // 
            this.deleteFile.AutoSize = true;
            this.deleteFile.Location = new System.Drawing.Point(197, 9);
            this.deleteFile.Name = "deleteFile";
            this.deleteFile.Size = new System.Drawing.Size(73, 17);
            this.deleteFile.TabIndex = 3;
            this.deleteFile.Tag = "DeleteFile";
            this.deleteFile.Text = "Delete file";
            this.deleteFile.UseVisualStyleBackColor = true;
            // 
            // uploadFile
            // 
            this.uploadFile.AutoSize = true;
            this.uploadFile.Location = new System.Drawing.Point(9, 9);
            this.uploadFile.Name = "uploadFile";
            this.uploadFile.Size = new System.Drawing.Size(76, 17);
            this.uploadFile.TabIndex = 1;
            this.uploadFile.Tag = "UploadFile";
            this.uploadFile.Text = "Upload file";
            this.uploadFile.UseVisualStyleBackColor = true;
            // 
            // downloadFile
            // 
            this.downloadFile.AutoSize = true;
            this.downloadFile.Location = new System.Drawing.Point(101, 9);
            this.downloadFile.Name = "downloadFile";
            this.downloadFile.Size = new System.Drawing.Size(90, 17);
            this.downloadFile.TabIndex = 2;
            this.downloadFile.Tag = "DownloadFile";
            this.downloadFile.Text = "Download file";
            this.downloadFile.UseVisualStyleBackColor = true;
            // 
            // fromAddress
            // 
            this.fromAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fromAddress.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSourceCurrentNotification, "From", true));
            this.fromAddress.Location = new System.Drawing.Point(64, 116);
            this.fromAddress.Name = "fromAddress";
            this.fromAddress.Size = new System.Drawing.Size(351, 20);
            this.fromAddress.TabIndex = 4;
            this.fromAddress.Enter += new System.EventHandler(this.OnControl_Enter);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(12, 119);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(30, 13);
            this.label9.TabIndex = 18;
            this.label9.Text = "From";
            // 
            // toAddress
            // 
            this.toAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.toAddress.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSourceCurrentNotification, "To", true));
            this.toAddress.Location = new System.Drawing.Point(64, 142);
            this.toAddress.Name = "toAddress";
            this.toAddress.Size = new System.Drawing.Size(351, 20);
            this.toAddress.TabIndex = 6;
            this.toAddress.Enter += new System.EventHandler(this.OnControl_Enter);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(12, 145);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(20, 13);
            this.label8.TabIndex = 16;
            this.label8.Text = "To";
            // 
            // message
            // 
            this.message.AcceptsReturn = true;
            this.message.AcceptsTab = true;
            this.message.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.message.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSourceCurrentNotification, "Message", true));
            this.message.Location = new System.Drawing.Point(64, 194);
            this.message.Multiline = true;
            this.message.Name = "message";
            this.message.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.message.Size = new System.Drawing.Size(351, 137);
            this.message.TabIndex = 10;
            this.message.Enter += new System.EventHandler(this.OnControl_Enter);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(12, 197);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(50, 13);
            this.label7.TabIndex = 14;
            this.label7.Text = "Message";
            // 
            // subject
            // 
            this.subject.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.subject.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSourceCurrentNotification, "Subject", true));
            this.subject.Location = new System.Drawing.Point(64, 168);
            this.subject.Name = "subject";
            this.subject.Size = new System.Drawing.Size(351, 20);
            this.subject.TabIndex = 8;
            this.subject.Enter += new System.EventHandler(this.OnControl_Enter);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 171);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(43, 13);
            this.label6.TabIndex = 12;
            this.label6.Text = "Subject";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(9, 37);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(40, 13);
            this.label5.TabIndex = 11;
            this.label5.Text = "Events";
            // 
            // name
            // 
            this.name.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.name.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSourceCurrentNotification, "Name", true));
            this.name.Location = new System.Drawing.Point(64, 7);
            this.name.Name = "name";
            this.name.Size = new System.Drawing.Size(371, 20);
            this.name.TabIndex = 0;
            this.name.Enter += new System.EventHandler(this.OnControl_Enter);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 10);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(35, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Name";
            // 
            // helpBrowser1
            // 
            this.helpBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpBrowser1.Location = new System.Drawing.Point(0, 0);
            this.helpBrowser1.Name = "helpBrowser1";
            this.helpBrowser1.Size = new System.Drawing.Size(444, 80);
            this.helpBrowser1.TabIndex = 9;
            this.helpBrowser1.Topic = null;
            this.helpBrowser1.View = this;
            // 
            // smtpPassword
            // 
            this.smtpPassword.Location = new System.Drawing.Point(357, 24);
            this.smtpPassword.Name = "smtpPassword";
            this.smtpPassword.PasswordChar = '*';
            this.smtpPassword.Size = new System.Drawing.Size(77, 20);
            this.smtpPassword.TabIndex = 4;
            this.smtpPassword.Leave += new System.EventHandler(this.smtpPassword_Leave);
            this.smtpPassword.Enter += new System.EventHandler(this.OnControl_Enter);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(358, 11);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(79, 13);
            this.label11.TabIndex = 12;
            this.label11.Text = "Smtp password";
            // 
            // smtpUserName
            // 
            this.smtpUserName.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSourceConfig, "SmtpUserName", true));
            this.smtpUserName.Location = new System.Drawing.Point(234, 24);
            this.smtpUserName.Name = "smtpUserName";
            this.smtpUserName.Size = new System.Drawing.Size(115, 20);
            this.smtpUserName.TabIndex = 3;
            this.smtpUserName.Enter += new System.EventHandler(this.OnControl_Enter);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(235, 11);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(80, 13);
            this.label10.TabIndex = 10;
            this.label10.Text = "Smtp username";
            // 
            // removeNotification
            // 
            this.removeNotification.Image = ((System.Drawing.Image)(resources.GetObject("removeNotification.Image")));
            this.removeNotification.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.removeNotification.Location = new System.Drawing.Point(128, 50);
            this.removeNotification.Name = "removeNotification";
            this.removeNotification.Size = new System.Drawing.Size(64, 20);
            this.removeNotification.TabIndex = 6;
            this.removeNotification.TabStop = true;
            this.removeNotification.Text = "Remove";
            this.removeNotification.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.removeNotification.MouseLeave += new System.EventHandler(this.OnControl_MouseLeave);
            this.removeNotification.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.removeNotification_LinkClicked);
            this.removeNotification.MouseEnter += new System.EventHandler(this.OnControl_MouseEnter);
            // 
            // addNotification
            // 
            this.addNotification.Image = ((System.Drawing.Image)(resources.GetObject("addNotification.Image")));
            this.addNotification.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.addNotification.Location = new System.Drawing.Point(77, 50);
            this.addNotification.Name = "addNotification";
            this.addNotification.Size = new System.Drawing.Size(45, 20);
            this.addNotification.TabIndex = 5;
            this.addNotification.TabStop = true;
            this.addNotification.Text = "Add";
            this.addNotification.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.addNotification.MouseLeave += new System.EventHandler(this.OnControl_MouseLeave);
            this.addNotification.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.addNotification_LinkClicked);
            this.addNotification.MouseEnter += new System.EventHandler(this.OnControl_MouseEnter);
            // 
            // macroMenu
            // 
            this.macroMenu.Name = "macroMenu";
            this.macroMenu.ShowImageMargin = false;
            this.macroMenu.Size = new System.Drawing.Size(36, 4);
            // 
            // EmailTriggerView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxConfig);
            this.HelpBrowser = this.helpBrowser1;
            this.Name = "EmailTriggerView";
            this.Size = new System.Drawing.Size(654, 505);
            ((System.ComponentModel.ISupportInitialize)(this.notificationList)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceCurrentNotification)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceConfig)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.smtpPort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupBoxConfig)).EndInit();
            this.groupBoxConfig.ResumeLayout(false);
            this.groupBoxConfig.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.notificationPanel)).EndInit();
            this.notificationPanel.ResumeLayout(false);
            this.notificationPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.eventTypePanel)).EndInit();
            this.eventTypePanel.ResumeLayout(false);
            this.eventTypePanel.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

	}
}
