/*
 * Lets an administrator view and edit FTP server user accounts held in the shared configuration
 * data set. A grid lists non-system users sorted by name, and a vertical property grid edits
 * whichever row userBindingSource has current. Because both grids share that binding source, every
 * handler acts on the selected row through CurrentUser. The constructor accepts at most one
 * non-system site and keeps it as primarySite, which all home-folder reads and writes use. Users
 * are added through wizard dialogs only after pending changes are saved. SSH public keys are
 * imported and exported through a context menu whose Tag carries the chosen algorithm from the
 * button click to the menu handler.
 */
namespace EnterpriseDT.Net.FtpServer.Manager.View.Configuration
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Data;
	using System.IO;
	using System.Windows.Forms;
	using System.ServiceProcess;
	using EnterpriseDT.Util.Debug;
	using EnterpriseDT.Net.FtpServer.Manager.View.Help;
	using DevExpress.XtraEditors;
	using DevExpress.XtraEditors.Controls;
	using DevExpress.XtraVerticalGrid.Rows;
	using DevExpress.XtraVerticalGrid.Events;
	using EnterpriseDT.Net.FtpServer.Config;
	using EnterpriseDT.Net.FtpServer.FileSystem;
	using EnterpriseDT.Net.Ssh;
	using EnterpriseDT.Net.Ssh.Tallelio.PKI;
	using Ui.Dialogs;
	using WindowsUserAdmin;
	using NewUserWizard;
	using EnterpriseDT.Net.Ftp.Ssh;

	public class UserManView : ViewBase
	{
		/// <summary>
		/// The single non-system site found in the constructor. A user's home folder node is read
		/// and set per site, and every such call in this view passes this site.
		/// </summary>
		private ConfigDataSet.SiteRow primarySite = null;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private DevExpress.XtraGrid.GridControl gridControl1;
		private DevExpress.XtraGrid.Views.Grid.GridView siteView;
		private DevExpress.XtraGrid.Views.Grid.GridView groupView;
		private DevExpress.XtraGrid.Views.Grid.GridView userView;
		private DevExpress.XtraGrid.Columns.GridColumn colUserName;
		private DevExpress.XtraGrid.Columns.GridColumn colSiteID;
		private DevExpress.XtraGrid.Columns.GridColumn colCreatedTime2;
		private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit authenLookUpEdit;
		private DevExpress.XtraGrid.Columns.GridColumn colAuthenticationTypeID;
		private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit authorLookUpEdit;
		private DevExpress.XtraGrid.Columns.GridColumn colAuthorizationTypeID;
		private DevExpress.XtraGrid.Columns.GridColumn colFirstName;
		private DevExpress.XtraGrid.Columns.GridColumn colLastName;
		private DevExpress.XtraGrid.Columns.GridColumn colEnabled;
		private DevExpress.XtraGrid.Columns.GridColumn colCreatedTime;
		private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit siteLookUpEdit;
		private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit groupLookUpEdit;
		private DevExpress.XtraGrid.Columns.GridColumn colGroupID;
		private DevExpress.XtraGrid.Columns.GridColumn colCreatedTime1;
		private System.Windows.Forms.BindingSource siteBindingSource;
		private System.Windows.Forms.BindingSource groupBindingSource;
		private System.Windows.Forms.BindingSource authorizationTypeBindingSource;
		private System.Windows.Forms.BindingSource nodeBindingSource;
		private System.Windows.Forms.BindingSource authenticationTypeBindingSource;
		private DevExpress.XtraGrid.Columns.GridColumn colUserID;
		private System.Windows.Forms.BindingSource userBindingSource;
		private DevExpress.XtraVerticalGrid.VGridControl vGridControl1;
		private DevExpress.XtraVerticalGrid.Rows.EditorRow editUserName;
		private DevExpress.XtraVerticalGrid.Rows.EditorRow editFullName;
		private DevExpress.XtraVerticalGrid.Rows.EditorRow editDescription;
		private DevExpress.XtraVerticalGrid.Rows.EditorRow editEnabled;
		private DevExpress.XtraVerticalGrid.Rows.EditorRow editAuthenticationType;
		private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit authenticationLookUp;
		private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit authorizationLookUp;
		private DevExpress.XtraVerticalGrid.Rows.EditorRow editAuthorizationType;
		private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit languageLookUp;
		private System.Windows.Forms.BindingSource languageBindingSource;
		private DevExpress.XtraVerticalGrid.Rows.EditorRow editLanguage;
		private DevExpress.XtraVerticalGrid.Rows.EditorRow editPassword;
		/// <summary>
		/// The text editor is hidden, so the row only shows the masked value or "[Not set]".
		/// Clicking it runs passwordEdit_Click, which opens the password dialog.
		/// </summary>
		private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit passwordEdit;
		private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit enabledEdit;
		private System.Windows.Forms.SplitContainer splitContainer1;
		/// <summary>
		/// Its Delete button is wired to btAddWindowsUser_Click, which removes the current user.
		/// </summary>
		private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit userDeleteEdit;
		private DevExpress.XtraTreeList.TreeList treeList1;
		private DevExpress.XtraTreeList.Columns.TreeListColumn colName;
		/// <summary>
		/// Hosts the folder tree with OK and Cancel buttons. OK runs dirSelect_Click to apply the
		/// choice, while Cancel runs ok_Click, which only closes the popup.
		/// </summary>
		private DevExpress.XtraEditors.PopupContainerControl dirPopupContainer;
		private DevExpress.XtraEditors.SimpleButton cancel;
		private DevExpress.XtraEditors.SimpleButton ok;
		private System.Windows.Forms.LinkLabel addNonWindowsUser;
		private System.Windows.Forms.LinkLabel addWindowsUser;
		private DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit homeDirEdit;
		private DevExpress.XtraVerticalGrid.Rows.EditorRow editHomeDir;
		private DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit descriptionEdit;
		private DevExpress.XtraEditors.PanelControl panelControl2;
		private System.Windows.Forms.SplitContainer splitContainer2;
		private EnterpriseDT.Net.FtpServer.Manager.View.Help.HelpBrowser helpBrowser1;
		private System.Windows.Forms.LinkLabel deleteUser;
		private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit rsaKeyEdit;
		private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit dsaKeyEdit;
		private DevExpress.XtraVerticalGrid.Rows.EditorRow editSSHPublicKeyRSA;
		private DevExpress.XtraVerticalGrid.Rows.EditorRow editSSHPublicKeyDSA;
		private OpenFileDialog keyFileDialog;
		/// <summary>
		/// Tag holds the SSHPublicKeyAlgorithm set by ExportPublicKey. The import and export
		/// handlers both cast it back, so the menu must be shown through ExportPublicKey first.
		/// </summary>
		private ContextMenuStrip keyExportMenu;
		private ToolStripMenuItem exportOpenSSHMenuItem;
		private ToolStripMenuItem exportSECSHMenuItem;
		private SaveFileDialog exportKeyDialog;
		private ToolStripMenuItem importUsersPublicKeyToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private DevExpress.XtraVerticalGrid.Rows.EditorRow editEmail;
		private DevExpress.XtraVerticalGrid.Rows.CategoryRow catIdentification;
		private DevExpress.XtraVerticalGrid.Rows.EditorRow editFTPEnabled;
		private DevExpress.XtraVerticalGrid.Rows.EditorRow editFTPSEnabled;
		private DevExpress.XtraVerticalGrid.Rows.EditorRow editSFTPEnabled;
		private DevExpress.XtraVerticalGrid.Rows.EditorRow editSCPEnabled;
		private DevExpress.XtraVerticalGrid.Rows.CategoryRow catAuthentication;
		private DevExpress.XtraVerticalGrid.Rows.CategoryRow catProtocol;
		private DevExpress.XtraVerticalGrid.Rows.CategoryRow catFileSystem;
		/// <summary>
		/// Bound to UserID rather than to a path; homeDirEdit2_CustomDisplayText turns that ID into
		/// the home folder path for display.
		/// </summary>
		private DevExpress.XtraGrid.Columns.GridColumn colHomeDir;
		private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit homeDirEdit2;

		/// <summary>
		/// Receives key-import errors and is passed to the message dialog when saving unapplied
		/// changes fails.
		/// </summary>
		private Logger logger = Logger.GetLogger( "UserManView" );

		public UserManView()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Filters the Site table with the DataTable expression "NOT System" and casts the
			// result to typed site rows.
			ConfigDataSet.SiteRow[] nonSystemSites = (ConfigDataSet.SiteRow[]) ServerHost.AdminServerLink.GetInstance().GetConfigData().Site.Select( "NOT System" );
			// Two or more non-system sites stop construction, because every home-folder action
			// here is tied to a single site.
			if( nonSystemSites.Length > 1 ) {
				throw new NotSupportedException( "This user-wizard will only work for configurations with one non-system site." );
			}

			primarySite = nonSystemSites[ 0 ];
		}

		/// <summary>
		/// Returns the typed user row behind the binding source's current item, or null when the
		/// filtered list has no current row; dirEdit_CustomDisplayText, dirPopupContainer_Popup and
		/// userBindingSource_CurrentChanged check for null.
		/// </summary>
		private ConfigDataSet.UserRow CurrentUser
		{
			get {
				if( userBindingSource.Current != null ) {
					DataRowView rv = (DataRowView) userBindingSource.Current;
					return (ConfigDataSet.UserRow) rv.Row;
				}
				return null;
			}
		}

		private void ViewBase_ViewOpening( object sender, CancelEventArgs e )
		{
		}
	
		/// <summary>
		/// Selects the user in the user list.
		/// </summary>
		public void SelectUser( Guid userID )
		{
			// Find searches the source's filtered, sorted view for the matching UserID, and
			// setting Position moves both grids to that row.
			userBindingSource.Position = userBindingSource.Find( "UserID", userID );
		}

		/// <summary>
		/// Adds a new user object to the config set.
		/// </summary>
		public void AddUser( Guid siteID )
		{
			ConfigDataSet cfg = (ConfigDataSet) userBindingSource.DataSource;
			ConfigDataSet.UserRow u = cfg.User.NewUserRow();

			// A new user starts disabled, named "New User", with created and modified times set to
			// now.
			u.UserID = Guid.NewGuid();
			u.UserName = "New User";
			u.Enabled = false;
			u.CreatedTime = u.ModifiedTime = DateTime.Now;

			// The user row is added before the link rows below, because the SiteUser and
			// Membership rows reference it.
			cfg.User.AddUserRow( u );

			ConfigDataSet.SiteRow s = cfg.Site.FindBySiteID( siteID );
			// Links the user to the requested site, then to the built-in Users group on the next
			// lines.
			cfg.SiteUser.AddSiteUserRow( s, u, DateTime.Now, DateTime.Now, null );

			ConfigDataSet.GroupRow g = cfg.Group.FindByGroupID( SessionState.WellKnownIds.GetBuiltInUsersGroupID() );
			cfg.Membership.AddMembershipRow( u, g, DateTime.Now, DateTime.Now, null );

			// Makes the grid pick up the new row; DoEvents then pumps pending window messages
			// before SelectUser looks the row up and focus moves to the username editor.
			gridControl1.RefreshDataSource();

			Application.DoEvents();

			SelectUser( u.UserID );

			//focus
			this.vGridControl1.FocusedRow = this.editUserName;
		}

		/// <summary>
		/// Handles the Delete button of userDeleteEdit in the username column, so despite its name
		/// it deletes the current user.
		/// </summary>
		private void btAddWindowsUser_Click( object sender, ButtonPressedEventArgs e )
		{
			DeleteCurrentUser();
		}

		private void UserManView_EditionChanged( object sender, EditionChangedEventArgs e )
		{
			// SCP is shown only when the edition compares at or above Professional in the enum's
			// order.
			this.editSCPEnabled.Visible = (e.Edition >= EnterpriseDT.Util.License.Edition.Professional);
		}

		private void DeleteCurrentUser()
		{
			ConfigDataSet cfg = (ConfigDataSet) userBindingSource.DataSource;
			string question;
			// The site's anonymous and default Windows users are refused. For example, an
			// anonymous user named guest gives "guest cannot be deleted because it is the
			// anonymous user for a site".
			if (this.CurrentUser.IsAnonymousUser || this.CurrentUser.IsDefaultWindowsUser)
			{
				question = string.Format("{0} cannot be deleted because it is the {1} user for a site", this.CurrentUser.UserName, this.CurrentUser.IsAnonymousUser ? "anonymous" : "default windows");
				MessageBoxes.MessageDialog.Show(this, question, "Cannot delete user", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			else
			{
				MessageBoxes.MessageDialog messageBox = new MessageBoxes.MessageDialog();
				messageBox.Title = "Deleting User";
				messageBox.Description = "Are you sure you want to delete this user?";
				messageBox.Icon = MessageBoxIcon.Question;
				messageBox.Buttons = MessageBoxButtons.YesNo;
				if( messageBox.Show( this ) == DialogResult.Yes )
				{
					// Removes the current row through the binding source, which marks it deleted
					// in the data set; the server sees it only when changes are saved.
					userBindingSource.RemoveCurrent();
				}
			}
		}

		private void passwordEdit_Click( object sender, EventArgs e )
		{
			// A password is set only when the authentication type equals the server platform's ID;
			// any other type just shows an information message.
			if( this.CurrentUser.AuthenticationTypeID != Platforms.PlatformKind.SERVER.ID )
			{
				MessageBox.Show( this, "No password is required for the selected type of authentication", "No password required", MessageBoxButtons.OK, MessageBoxIcon.Information );
			}
			else
			{
				PasswordForm spd = new PasswordForm();
				spd.SetPassword( this.CurrentUser.Password );
				if( spd.ShowDialog( vGridControl1 ) == DialogResult.OK )
				{
					// BeginUpdate and EndUpdate bracket the assignment so the editor refreshes
					// once after the row's password changes.
					passwordEdit.BeginUpdate();
					this.CurrentUser.Password = spd.GetPassword();
					passwordEdit.EndUpdate();
				}
			}
		}

		private void ok_Click( object sender, EventArgs e )
		{
			// Wired to the popup's Cancel button: it closes the popup and leaves the home folder
			// unchanged. Both buttons sit directly in the PopupContainerControl, so the parent
			// cast holds.
			SimpleButton btn = (SimpleButton) sender;
			PopupContainerControl ctrl = (PopupContainerControl) btn.Parent;
			ctrl.OwnerEdit.ClosePopup();
		}

		private void dirSelect_Click( object sender, EventArgs e )
		{
			// With no folder focused, a message is shown and the popup stays open.
			if( treeList1.FocusedNode == null )
			{
				MessageBox.Show( this, "Please select a folder", "No Folder Selected", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				return;
			}

			//the user might have selected a different node
			DataRowView rv = (DataRowView) treeList1.GetDataRecordByNode( treeList1.FocusedNode );
			ConfigDataSet.NodeRow newNode = (ConfigDataSet.NodeRow) rv.Row;
			CurrentUser.SetHomeNodeRow( primarySite, newNode );

			SimpleButton btn = (SimpleButton) sender;
			PopupContainerControl ctrl = (PopupContainerControl) btn.Parent;
			ctrl.OwnerEdit.ClosePopup();

			// Commits the pending edit on the user row after the popup has closed.
			CurrentUser.EndEdit();
		}

		private void addSite_Click(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The Windows user dialog opens only after pending changes are saved, or when there
			// are none. It is told whether sites are running, and OK asks the main form to start
			// saving the configuration.
			if (CheckForUnappliedChanges())
			{
				WindowsUserForm dlg = new WindowsUserForm(primarySite, GetProxy().AreSitesRunning());
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					App.Launcher.AsyncMessageService.GetMainForm().BeginSaveConfig();
				}
			}
		}

		private void IISNonNTUserLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (CheckForUnappliedChanges())
			{
				// Same flow as addSite_Click, but runs the new-user wizard for primarySite.
				NewUserWizardForm uw = new NewUserWizardForm(primarySite);
				if (uw.ShowDialog(this) == DialogResult.OK)
				{
					App.Launcher.AsyncMessageService.GetMainForm().BeginSaveConfig();
				}
			}
		}

		/// <summary>
		/// Returns true when nothing is pending, or when the user picks Apply and SaveChanges
		/// succeeds. It returns false on Cancel or when the save throws, after showing the error
		/// with the logger.
		/// </summary>
		private bool CheckForUnappliedChanges()
		{
			if (ServerHost.AdminServerLink.GetInstance().GetConfigData().HasChanges())
			{
				MessageBoxes.MessageDialog messageBox = new MessageBoxes.MessageDialog();
				messageBox.Title = "Save unapplied changes";
				messageBox.Description = "There are unapplied changes. Please apply them before adding users";
				messageBox.OKButtonText = "Apply";
				messageBox.Buttons = MessageBoxButtons.OKCancel;
				messageBox.Icon = MessageBoxIcon.Exclamation;
				messageBox.DefaultButton = MessageBoxDefaultButton.Button1;
				switch (messageBox.Show(this))
				{
					case DialogResult.OK:
						try
						{
							ServerHost.AdminServerLink.GetInstance().SaveChanges();
							return true;
						}
						catch (Exception ex)
						{
							MessageBoxes.MessageDialog.Show(this, "Could not save settings", ex, logger);
							return false;
						}
					case DialogResult.Cancel:
						return false;
				}
			}
			return true;

		}


		/// <summary>
		/// Shows the home folder path by resolving the user's home node for primarySite through the
		/// server file system and session. Any failure, such as a user with no home node for that
		/// site, displays "[error]".
		/// </summary>
		private void dirEdit_CustomDisplayText(object sender, DevExpress.XtraEditors.Controls.QueryDisplayTextEventArgs e)
		{
			try
			{
				if (this.CurrentUser != null)
				{
					FileSystemNode node = ServerHost.AdminServerLink.GetInstance().GetFileSystem().GetNode(ServerHost.AdminServerLink.GetInstance().GetSession(), this.CurrentUser.GetHomeNodeRow(primarySite).NodeID);
					e.DisplayText = node.GetPath(ServerHost.AdminServerLink.GetInstance().GetSession());
				}
			}
			catch (Exception)
			{
				e.DisplayText = "[error]";
			}
		}

		private void dirPopupContainer_Popup(object sender, EventArgs e)
		{
			if (this.CurrentUser != null)
			{
				// Preselects the user's current home folder in the tree each time the popup opens.
				nodeBindingSource.Position = nodeBindingSource.Find("NodeID", this.CurrentUser.GetHomeNodeRow(primarySite).NodeID);
			}
		}

		private void editUserName_RecordCellStyle( object sender, DevExpress.XtraVerticalGrid.Events.FocusedRowChangedEventArgs e )
		{
			// Builds the help topic from the focused row's name; for example, focusing
			// editUserName selects the topic "User.editUserName".
			helpBrowser1.Topic = "User." + e.Row.Name;
		}

		private void deleteUser_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			DeleteCurrentUser();
		}

		private void userBindingSource_CurrentChanged(object sender, EventArgs e)
		{
			// The Delete link is enabled only when a user is current, and the username is
			// read-only for the anonymous user.
			deleteUser.Enabled = (userBindingSource.Current != null);
			this.editUserName.Properties.ReadOnly = this.CurrentUser != null && this.CurrentUser.IsAnonymousUser;
		}

		/// <summary>
		/// Parses the stored key text as ASCII and reports the size as the modulus byte length
		/// times 8, so a 256-byte modulus shows "RSA public key: 2048 bits". Text that fails to
		/// parse, or parses to another key type, shows "(error)"; non-string values keep the
		/// default text.
		/// </summary>
		private void authkeyEdit_CustomDisplayText(object sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e)
		{
			if (e.Value is string)
			{
				try
				{
					RsaKeys.RsaKey key = (RsaKeys.RsaKey)new PublicKeyFactory().GeneratePublicKey(System.Text.Encoding.ASCII.GetBytes((string)e.Value));
					e.DisplayText = "RSA public key: " + ((key.Modulus.getBytes().Length * 8)) + " bits";
				}
				catch (System.Exception)
				{
					e.DisplayText = "(error)";
				}
			}
		}

		private void dsaKeyEdit_CustomDisplayText(object sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e)
		{
			if (e.Value is string)
			{
				try
				{
					// The cast confirms the text holds a DSA key; a parse failure or another key
					// type shows "(error)".
					PublicKeys.DsaKey key = (PublicKeys.DsaKey)new PublicKeyFactory().GeneratePublicKey(System.Text.Encoding.ASCII.GetBytes((string)e.Value));
					e.DisplayText = "DSA public key: " + 1024 + " bits";
				}
				catch (System.Exception)
				{
					e.DisplayText = "(error)";
				}
			}
		}

		private void rsaKeyEdit_ButtonClick( object sender, ButtonPressedEventArgs e )
		{
			this.ExportPublicKey( e, SSHPublicKeyAlgorithm.RSA );
		}

		private void dsaKeyEdit_ButtonClick( object sender, ButtonPressedEventArgs e )
		{
			this.ExportPublicKey( e, SSHPublicKeyAlgorithm.DSA );
		}

		/// <summary>
		/// Records which algorithm's button was pressed in the menu Tag, then shows the
		/// import/export menu at the mouse pointer.
		/// </summary>
		private void ExportPublicKey( ButtonPressedEventArgs e, SSHPublicKeyAlgorithm format )
		{
			keyExportMenu.Tag = format;
			keyExportMenu.Show( Cursor.Position );
		}

		private void importUsersPublicKeyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			SSHPublicKeyAlgorithm format = (SSHPublicKeyAlgorithm)keyExportMenu.Tag;

			if( keyFileDialog.ShowDialog( this ) == DialogResult.OK )
			{
				FileInfo fi = new FileInfo(keyFileDialog.FileName);
				// Files over 10000 bytes are rejected before any read.
				if (fi.Length > 10000 )
				{
					MessageBoxes.MessageDialog.Show( this, "This file is not a key-file.", "File Error", MessageBoxIcon.Hand );
					return;
				}
				using ( FileStream fs = File.OpenRead( keyFileDialog.FileName ) )
					{
						try
						{
							//read and parse key file
							MemoryStream ms = new MemoryStream();
							byte[] buffer = new byte[1024];
							int read;
							// Copies the file in 1024-byte chunks until Read returns 0; a
							// 2500-byte file arrives as 1024, 1024 and 452 bytes.
							while ((read = fs.Read(buffer, 0, 1024)) > 0)
							{
								ms.Write(buffer, 0, read);
							}
							PublicKey privateKey = new PublicKeyFactory().GeneratePublicKey( ms.ToArray() );

							//save the key
							switch (format) 
							{
								case SSHPublicKeyAlgorithm.RSA:
									// A key whose algorithm differs from the one chosen on the
									// button throws. The catch below logs it and shows its
									// message, leaving the user's key unchanged.
									if( privateKey.Algorithm != EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm.RSA )
									{
										throw new ApplicationException( "This file does not contain an RSA key." );
									}
									else
									{
										// Stores the key as OpenSSH text built with the current
										// user's name, which is the same text the display and
										// export handlers parse back.
										this.CurrentUser.SSHPublicKeyRSA = privateKey.ToStringOpenSSH( this.CurrentUser.UserName );
									}
									break;
								case SSHPublicKeyAlgorithm.DSA:
									if( privateKey.Algorithm != EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm.DSA )
									{
										throw new ApplicationException( "This file does not contain an DSA key." );
									}
									else
									{
										this.CurrentUser.SSHPublicKeyDSA = privateKey.ToStringOpenSSH( this.CurrentUser.UserName );
									}
									break;
								default:
									throw new ApplicationException( "Unknown keytype: " + format );
							}
						}
						catch( Exception ex )
						{
							logger.Error( ex );
							MessageBoxes.MessageDialog.Show( this, "Could not import key.\n" + ex.Message, "Importing server private key", MessageBoxIcon.Hand );
						}
					}
			}
		}

		private void exportOpenSSHMenuItem_Click(object sender, EventArgs e)
		{
			this.Export( "OpenSSH" );
		}

		private void exportSECSHMenuItem_Click(object sender, EventArgs e)
		{
			this.Export( "SECSH" );
		}

		private void Export( string type )
		{
			// Checks first that the chosen algorithm's key is set, so no save dialog appears when
			// there is nothing to export.
			SSHPublicKeyAlgorithm format = (SSHPublicKeyAlgorithm)keyExportMenu.Tag;
			PublicKey publicKey;
			byte[] data;

			switch (format) 
			{
				case SSHPublicKeyAlgorithm.RSA:
					if( this.CurrentUser.IsSSHPublicKeyRSANull() )
					{
						MessageBoxes.MessageDialog.Show( this, "No RSA key has been set", "Export Public Key", MessageBoxIcon.Exclamation );
						return;
					}
					break;
				case SSHPublicKeyAlgorithm.DSA:
					if( this.CurrentUser.IsSSHPublicKeyDSANull() )
					{
						MessageBoxes.MessageDialog.Show( this, "No DSA key has been set", "Export Public Key", MessageBoxIcon.Exclamation );
						return;
					}
					break;
				default:
					throw new ApplicationException( "Unknown key-type: " + format );
			}

			if( exportKeyDialog.ShowDialog( this ) == DialogResult.OK )
			{
				// FileMode.Create overwrites any existing file at the chosen path.
				FileStream fs = new FileStream( exportKeyDialog.FileName, FileMode.Create );
				switch (format) 
				{
					case SSHPublicKeyAlgorithm.RSA:
						// Re-parses the stored ASCII key text so it can be written in the
						// requested encoding.
						publicKey = new PublicKeyFactory().GeneratePublicKey( System.Text.Encoding.ASCII.GetBytes( this.CurrentUser.SSHPublicKeyRSA ) );
						break;
					case SSHPublicKeyAlgorithm.DSA:
						publicKey = new PublicKeyFactory().GeneratePublicKey( System.Text.Encoding.ASCII.GetBytes( this.CurrentUser.SSHPublicKeyDSA ) );
						break;
					default:
						throw new ApplicationException( "Unknown key-type: " + format );
				}
				// The type string comes from the menu item handlers: "OpenSSH" or "SECSH" selects
				// the byte encoding.
				switch ( type )
				{
					case "OpenSSH":
						data = publicKey.ToByteArrayOpenSSH(this.CurrentUser.UserName);
						break;
					case "SECSH":
						data = publicKey.ToByteArraySECSH(this.CurrentUser.UserName);
						break;
					default:
						throw new ApplicationException( "Unknown format: " + type );
				}
				fs.Write( data, 0, data.Length );
				fs.Close();
			}
		}

		/// <summary>
		/// The Home Folder column holds a UserID. The ID is looked up in the server's configuration
		/// data, and that user's home node for primarySite is resolved to a path. Values that are
		/// not Guids, or IDs with no user, keep the default text.
		/// </summary>
		private void homeDirEdit2_CustomDisplayText(object sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e)
		{
			if (e.Value is Guid)
			{
				ConfigDataSet.UserRow user = ServerHost.AdminServerLink.GetInstance().GetConfigData().User.FindByUserID((Guid)e.Value);
				if (user != null)
				{
					FileSystemNode node = ServerHost.AdminServerLink.GetInstance().GetFileSystem().GetNode(ServerHost.AdminServerLink.GetInstance().GetSession(), user.GetHomeNodeRow(primarySite).NodeID);
					e.DisplayText = node.GetPath(ServerHost.AdminServerLink.GetInstance().GetSession());
				}
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are disposed only on an explicit Dispose, not from a finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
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
			DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
			DevExpress.XtraGrid.GridLevelNode gridLevelNode2 = new DevExpress.XtraGrid.GridLevelNode();
			this.siteView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colSiteID = new DevExpress.XtraGrid.Columns.GridColumn();
			this.siteLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
			this.siteBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.colCreatedTime2 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridControl1 = new DevExpress.XtraGrid.GridControl();
			this.userBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.groupView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colGroupID = new DevExpress.XtraGrid.Columns.GridColumn();
			this.groupLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
			this.groupBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.colCreatedTime1 = new DevExpress.XtraGrid.Columns.GridColumn();
			this.userView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colUserName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.userDeleteEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
			this.colAuthenticationTypeID = new DevExpress.XtraGrid.Columns.GridColumn();
			this.authenLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
			this.authenticationTypeBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.colAuthorizationTypeID = new DevExpress.XtraGrid.Columns.GridColumn();
			this.authorLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
			this.authorizationTypeBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.colFirstName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colLastName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colEnabled = new DevExpress.XtraGrid.Columns.GridColumn();
			this.enabledEdit = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.colCreatedTime = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colUserID = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colHomeDir = new DevExpress.XtraGrid.Columns.GridColumn();
			this.homeDirEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
			this.nodeBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.vGridControl1 = new DevExpress.XtraVerticalGrid.VGridControl();
			this.authenticationLookUp = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
			this.authorizationLookUp = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
			this.languageLookUp = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
			this.languageBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.passwordEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
			this.homeDirEdit = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
			this.dirPopupContainer = new DevExpress.XtraEditors.PopupContainerControl();
			this.cancel = new DevExpress.XtraEditors.SimpleButton();
			this.ok = new DevExpress.XtraEditors.SimpleButton();
			this.treeList1 = new DevExpress.XtraTreeList.TreeList();
			this.colName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this.descriptionEdit = new DevExpress.XtraEditors.Repository.RepositoryItemMemoEdit();
			this.rsaKeyEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
			this.dsaKeyEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
			this.editUserName = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
			this.editHomeDir = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
			this.editEnabled = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
			this.catAuthentication = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
			this.editPassword = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
			this.editSSHPublicKeyRSA = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
			this.editSSHPublicKeyDSA = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
			this.editAuthenticationType = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
			this.catProtocol = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
			this.editFTPEnabled = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
			this.editFTPSEnabled = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
			this.editSFTPEnabled = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
			this.editSCPEnabled = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
			this.catIdentification = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
			this.editEmail = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
			this.editFullName = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
			this.editDescription = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
			this.editLanguage = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
			this.catFileSystem = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
			this.editAuthorizationType = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.deleteUser = new System.Windows.Forms.LinkLabel();
			this.addNonWindowsUser = new System.Windows.Forms.LinkLabel();
			this.addWindowsUser = new System.Windows.Forms.LinkLabel();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.helpBrowser1 = new EnterpriseDT.Net.FtpServer.Manager.View.Help.HelpBrowser();
			this.panelControl2 = new DevExpress.XtraEditors.PanelControl();
			this.keyFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.keyExportMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.importUsersPublicKeyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.exportOpenSSHMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportSECSHMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportKeyDialog = new System.Windows.Forms.SaveFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.siteView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.siteLookUpEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.siteBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.groupView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.groupLookUpEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.groupBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.userView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.userDeleteEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.authenLookUpEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.authenticationTypeBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.authorLookUpEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.authorizationTypeBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.enabledEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.homeDirEdit2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nodeBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.vGridControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.authenticationLookUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.authorizationLookUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.languageLookUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.languageBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.passwordEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.homeDirEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dirPopupContainer)).BeginInit();
			this.dirPopupContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.treeList1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.descriptionEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rsaKeyEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dsaKeyEdit)).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
			this.panelControl2.SuspendLayout();
			this.keyExportMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// siteView
			// 
			this.siteView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colSiteID,
            this.colCreatedTime2});
			this.siteView.GridControl = this.gridControl1;
			this.siteView.Name = "siteView";
			this.siteView.OptionsView.ShowGroupPanel = false;
			this.siteView.ViewCaption = "Sites";
			// 
			// colSiteID
			// 
			this.colSiteID.Caption = "Site";
			this.colSiteID.ColumnEdit = this.siteLookUpEdit;
			this.colSiteID.FieldName = "SiteID";
			this.colSiteID.Name = "colSiteID";
			this.colSiteID.Visible = true;
			this.colSiteID.VisibleIndex = 0;
			// 
			// siteLookUpEdit
			// 
			this.siteLookUpEdit.AutoHeight = false;
			this.siteLookUpEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.siteLookUpEdit.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name", 33, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Near)});
			this.siteLookUpEdit.DataSource = this.siteBindingSource;
			this.siteLookUpEdit.DisplayMember = "Name";
			this.siteLookUpEdit.Name = "siteLookUpEdit";
			this.siteLookUpEdit.ReadOnly = true;
			this.siteLookUpEdit.ValueMember = "SiteID";
			// 
			// siteBindingSource
			// 
			this.siteBindingSource.DataMember = "Site";
			this.siteBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
			// 
			// colCreatedTime2
			// 
			this.colCreatedTime2.Caption = "CreatedTime";
			this.colCreatedTime2.FieldName = "CreatedTime";
			this.colCreatedTime2.Name = "colCreatedTime2";
			this.colCreatedTime2.Visible = true;
			this.colCreatedTime2.VisibleIndex = 1;
			// 
			// gridControl1
			// 
			this.gridControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.gridControl1.DataSource = this.userBindingSource;
			this.gridControl1.EmbeddedNavigator.Name = "";
			this.gridControl1.EmbeddedNavigator.TextStringFormat = "User {0} of {1}";
			gridLevelNode1.LevelTemplate = this.siteView;
			gridLevelNode1.RelationName = "User_SiteUser";
			gridLevelNode2.LevelTemplate = this.groupView;
			gridLevelNode2.RelationName = "User_Membership";
			this.gridControl1.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode1,
            gridLevelNode2});
			this.gridControl1.Location = new System.Drawing.Point(0, 36);
			this.gridControl1.MainView = this.userView;
			this.gridControl1.Name = "gridControl1";
			this.gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.authenLookUpEdit,
            this.authorLookUpEdit,
            this.groupLookUpEdit,
            this.siteLookUpEdit,
            this.userDeleteEdit,
            this.enabledEdit,
            this.homeDirEdit2});
			this.gridControl1.Size = new System.Drawing.Size(445, 415);
			this.gridControl1.TabIndex = 0;
			this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.groupView,
            this.userView,
            this.siteView});
			// 
			// userBindingSource
			// 
			this.userBindingSource.DataMember = "User";
			this.userBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
			this.userBindingSource.Filter = "NOT System";
			this.userBindingSource.Sort = "UserName";
			this.userBindingSource.CurrentChanged += new System.EventHandler(this.userBindingSource_CurrentChanged);
			// 
			// groupView
			// 
			this.groupView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colGroupID,
            this.colCreatedTime1});
			this.groupView.GridControl = this.gridControl1;
			this.groupView.Name = "groupView";
			this.groupView.OptionsView.ShowGroupPanel = false;
			this.groupView.ViewCaption = "Groups";
			// 
			// colGroupID
			// 
			this.colGroupID.Caption = "Group Name";
			this.colGroupID.ColumnEdit = this.groupLookUpEdit;
			this.colGroupID.FieldName = "GroupID";
			this.colGroupID.Name = "colGroupID";
			this.colGroupID.Visible = true;
			this.colGroupID.VisibleIndex = 0;
			// 
			// groupLookUpEdit
			// 
			this.groupLookUpEdit.AutoHeight = false;
			this.groupLookUpEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.groupLookUpEdit.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name", 33, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Near)});
			this.groupLookUpEdit.DataSource = this.groupBindingSource;
			this.groupLookUpEdit.DisplayMember = "Name";
			this.groupLookUpEdit.Name = "groupLookUpEdit";
			this.groupLookUpEdit.ReadOnly = true;
			this.groupLookUpEdit.ValueMember = "GroupID";
			// 
			// groupBindingSource
			// 
			this.groupBindingSource.DataMember = "Group";
			this.groupBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
			// 
			// colCreatedTime1
			// 
			this.colCreatedTime1.Caption = "CreatedTime";
			this.colCreatedTime1.FieldName = "CreatedTime";
			this.colCreatedTime1.Name = "colCreatedTime1";
			this.colCreatedTime1.Visible = true;
			this.colCreatedTime1.VisibleIndex = 1;
			// 
			// userView
			// 
			this.userView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colUserName,
            this.colAuthenticationTypeID,
            this.colAuthorizationTypeID,
            this.colFirstName,
            this.colLastName,
            this.colEnabled,
            this.colCreatedTime,
            this.colUserID,
            this.colHomeDir});
			this.userView.GridControl = this.gridControl1;
			this.userView.Name = "userView";
			this.userView.NewItemRowText = "Click here to add a new user.";
			this.userView.OptionsNavigation.EnterMoveNextColumn = true;
			this.userView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.userView.OptionsView.ShowDetailButtons = false;
			this.userView.OptionsView.ShowGroupPanel = false;
			this.userView.OptionsView.ShowIndicator = false;
			// 
			// colUserName
			// 
			this.colUserName.Caption = "Username";
			this.colUserName.ColumnEdit = this.userDeleteEdit;
			this.colUserName.FieldName = "UserName";
			this.colUserName.Name = "colUserName";
			this.colUserName.Visible = true;
			this.colUserName.VisibleIndex = 0;
			this.colUserName.Width = 130;
			// 
			// userDeleteEdit
			// 
			this.userDeleteEdit.AutoHeight = false;
			this.userDeleteEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)});
			this.userDeleteEdit.Name = "userDeleteEdit";
			this.userDeleteEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			this.userDeleteEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.btAddWindowsUser_Click);
			// 
			// colAuthenticationTypeID
			// 
			this.colAuthenticationTypeID.Caption = "Authentication";
			this.colAuthenticationTypeID.ColumnEdit = this.authenLookUpEdit;
			this.colAuthenticationTypeID.FieldName = "AuthenticationTypeID";
			this.colAuthenticationTypeID.Name = "colAuthenticationTypeID";
			this.colAuthenticationTypeID.OptionsColumn.AllowEdit = false;
			this.colAuthenticationTypeID.Width = 92;
			// 
			// authenLookUpEdit
			// 
			this.authenLookUpEdit.AutoHeight = false;
			this.authenLookUpEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.authenLookUpEdit.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name", 49, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Near)});
			this.authenLookUpEdit.DataSource = this.authenticationTypeBindingSource;
			this.authenLookUpEdit.DisplayMember = "Name";
			this.authenLookUpEdit.Name = "authenLookUpEdit";
			this.authenLookUpEdit.ValueMember = "AuthenticationTypeID";
			// 
			// authenticationTypeBindingSource
			// 
			this.authenticationTypeBindingSource.DataMember = "AuthenticationType";
			this.authenticationTypeBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
			// 
			// colAuthorizationTypeID
			// 
			this.colAuthorizationTypeID.Caption = "Authorization";
			this.colAuthorizationTypeID.ColumnEdit = this.authorLookUpEdit;
			this.colAuthorizationTypeID.FieldName = "AuthorizationTypeID";
			this.colAuthorizationTypeID.Name = "colAuthorizationTypeID";
			this.colAuthorizationTypeID.OptionsColumn.AllowEdit = false;
			this.colAuthorizationTypeID.Width = 93;
			// 
			// authorLookUpEdit
			// 
			this.authorLookUpEdit.AutoHeight = false;
			this.authorLookUpEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.authorLookUpEdit.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name", 49, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Near)});
			this.authorLookUpEdit.DataSource = this.authorizationTypeBindingSource;
			this.authorLookUpEdit.DisplayMember = "Name";
			this.authorLookUpEdit.Name = "authorLookUpEdit";
			this.authorLookUpEdit.ValueMember = "AuthorizationTypeID";
			// 
			// authorizationTypeBindingSource
			// 
			this.authorizationTypeBindingSource.DataMember = "AuthorizationType";
			this.authorizationTypeBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
			// 
			// colFirstName
			// 
			this.colFirstName.Caption = "Full Name";
			this.colFirstName.FieldName = "FullName";
			this.colFirstName.Name = "colFirstName";
			this.colFirstName.OptionsColumn.AllowEdit = false;
			this.colFirstName.Visible = true;
			this.colFirstName.VisibleIndex = 3;
			this.colFirstName.Width = 96;
			// 
			// colLastName
			// 
			this.colLastName.Caption = "Description";
			this.colLastName.FieldName = "Description";
			this.colLastName.Name = "colLastName";
			this.colLastName.OptionsColumn.AllowEdit = false;
			this.colLastName.Width = 139;
			// 
			// colEnabled
			// 
			this.colEnabled.Caption = "Enabled";
			this.colEnabled.ColumnEdit = this.enabledEdit;
			this.colEnabled.FieldName = "Enabled";
			this.colEnabled.Name = "colEnabled";
			this.colEnabled.Visible = true;
			this.colEnabled.VisibleIndex = 1;
			this.colEnabled.Width = 72;
			// 
			// enabledEdit
			// 
			this.enabledEdit.AutoHeight = false;
			this.enabledEdit.Name = "enabledEdit";
			// 
			// colCreatedTime
			// 
			this.colCreatedTime.Caption = "Created";
			this.colCreatedTime.FieldName = "CreatedTime";
			this.colCreatedTime.Name = "colCreatedTime";
			this.colCreatedTime.OptionsColumn.AllowEdit = false;
			this.colCreatedTime.Width = 73;
			// 
			// colUserID
			// 
			this.colUserID.Caption = "User ID";
			this.colUserID.FieldName = "UserID";
			this.colUserID.Name = "colUserID";
			this.colUserID.OptionsColumn.AllowEdit = false;
			// 
			// colHomeDir
			// 
			this.colHomeDir.Caption = "Home Folder";
			this.colHomeDir.ColumnEdit = this.homeDirEdit2;
			this.colHomeDir.FieldName = "UserID";
			this.colHomeDir.Name = "colHomeDir";
			this.colHomeDir.OptionsColumn.AllowEdit = false;
			this.colHomeDir.Visible = true;
			this.colHomeDir.VisibleIndex = 2;
			this.colHomeDir.Width = 143;
			// 
			// homeDirEdit2
			// 
			this.homeDirEdit2.AutoHeight = false;
			this.homeDirEdit2.Name = "homeDirEdit";
			this.homeDirEdit2.CustomDisplayText += new DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler(this.homeDirEdit2_CustomDisplayText);
			// 
			// nodeBindingSource
			// 
			this.nodeBindingSource.DataMember = "Node";
			this.nodeBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
			this.nodeBindingSource.Filter = "NOT System";
			// 
			// vGridControl1
			// 
			this.vGridControl1.DataSource = this.userBindingSource;
			this.vGridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.vGridControl1.LayoutStyle = DevExpress.XtraVerticalGrid.LayoutViewStyle.BandsView;
			this.vGridControl1.Location = new System.Drawing.Point(0, 0);
			this.vGridControl1.Name = "vGridControl1";
			this.vGridControl1.RecordWidth = 101;
			this.vGridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.authenticationLookUp,
            this.authorizationLookUp,
            this.languageLookUp,
            this.passwordEdit,
            this.homeDirEdit,
            this.descriptionEdit,
            this.rsaKeyEdit,
            this.dsaKeyEdit});
			this.vGridControl1.RowHeaderWidth = 99;
			this.vGridControl1.Rows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.editUserName,
            this.editHomeDir,
            this.editEnabled,
            this.catAuthentication,
            this.catProtocol,
            this.catIdentification,
            this.catFileSystem});
			this.vGridControl1.ScrollVisibility = DevExpress.XtraVerticalGrid.ScrollVisibility.Auto;
			this.vGridControl1.Size = new System.Drawing.Size(238, 328);
			this.vGridControl1.TabIndex = 0;
			this.vGridControl1.FocusedRowChanged += new DevExpress.XtraVerticalGrid.Events.FocusedRowChangedEventHandler(this.editUserName_RecordCellStyle);
			// 
			// authenticationLookUp
			// 
			this.authenticationLookUp.AutoHeight = false;
			this.authenticationLookUp.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.authenticationLookUp.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name", 33, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Near)});
			this.authenticationLookUp.DataSource = this.authenticationTypeBindingSource;
			this.authenticationLookUp.DisplayMember = "Name";
			this.authenticationLookUp.Name = "authenticationLookUp";
			this.authenticationLookUp.NullText = "[Default]";
			this.authenticationLookUp.ReadOnly = true;
			this.authenticationLookUp.ValueMember = "AuthenticationTypeID";
			// 
			// authorizationLookUp
			// 
			this.authorizationLookUp.AutoHeight = false;
			this.authorizationLookUp.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.authorizationLookUp.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name", 33, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Near)});
			this.authorizationLookUp.DataSource = this.authorizationTypeBindingSource;
			this.authorizationLookUp.DisplayMember = "Name";
			this.authorizationLookUp.Name = "authorizationLookUp";
			this.authorizationLookUp.NullText = "[Default]";
			this.authorizationLookUp.ReadOnly = true;
			this.authorizationLookUp.ValueMember = "AuthorizationTypeID";
			// 
			// languageLookUp
			// 
			this.languageLookUp.AutoHeight = false;
			this.languageLookUp.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.languageLookUp.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name", 33, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Near)});
			this.languageLookUp.DataSource = this.languageBindingSource;
			this.languageLookUp.DisplayMember = "Name";
			this.languageLookUp.Name = "languageLookUp";
			this.languageLookUp.NullText = "[Default]";
			this.languageLookUp.ValueMember = "LanguageID";
			// 
			// languageBindingSource
			// 
			this.languageBindingSource.DataMember = "Language";
			this.languageBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
			// 
			// passwordEdit
			// 
			this.passwordEdit.AutoHeight = false;
			this.passwordEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
			this.passwordEdit.Name = "passwordEdit";
			this.passwordEdit.NullText = "[Not set]";
			this.passwordEdit.PasswordChar = '*';
			this.passwordEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			this.passwordEdit.Click += new System.EventHandler(this.passwordEdit_Click);
			// 
			// homeDirEdit
			// 
			this.homeDirEdit.AutoHeight = false;
			this.homeDirEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.homeDirEdit.Name = "dirEdit";
			this.homeDirEdit.NullText = "[not set]";
			this.homeDirEdit.PopupControl = this.dirPopupContainer;
			this.homeDirEdit.Popup += new System.EventHandler(this.dirPopupContainer_Popup);
			this.homeDirEdit.QueryDisplayText += new DevExpress.XtraEditors.Controls.QueryDisplayTextEventHandler(this.dirEdit_CustomDisplayText);
			// 
			// dirPopupContainer
			// 
			this.dirPopupContainer.AutoSize = true;
			this.dirPopupContainer.Controls.Add(this.cancel);
			this.dirPopupContainer.Controls.Add(this.ok);
			this.dirPopupContainer.Controls.Add(this.treeList1);
			this.dirPopupContainer.Location = new System.Drawing.Point(219, 100);
			this.dirPopupContainer.Name = "dirPopupContainer";
			this.dirPopupContainer.Size = new System.Drawing.Size(169, 194);
			this.dirPopupContainer.TabIndex = 3;
			// 
			// cancel
			// 
			this.cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancel.Location = new System.Drawing.Point(116, 169);
			this.cancel.Name = "cancel";
			this.cancel.Size = new System.Drawing.Size(51, 23);
			this.cancel.TabIndex = 4;
			this.cancel.Text = "Cancel";
			this.cancel.Click += new System.EventHandler(this.ok_Click);
			// 
			// ok
			// 
			this.ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ok.Location = new System.Drawing.Point(59, 169);
			this.ok.Name = "ok";
			this.ok.Size = new System.Drawing.Size(51, 23);
			this.ok.TabIndex = 3;
			this.ok.Text = "OK";
			this.ok.Click += new System.EventHandler(this.dirSelect_Click);
			// 
			// treeList1
			// 
			this.treeList1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.treeList1.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colName});
			this.treeList1.DataSource = this.nodeBindingSource;
			this.treeList1.KeyFieldName = "NodeID";
			this.treeList1.Location = new System.Drawing.Point(3, 0);
			this.treeList1.Name = "treeList1";
			this.treeList1.ParentFieldName = "ParentNodeID";
			this.treeList1.Size = new System.Drawing.Size(163, 167);
			this.treeList1.TabIndex = 2;
			// 
			// colName
			// 
			this.colName.Caption = "Name";
			this.colName.FieldName = "Name";
			this.colName.Name = "colName";
			this.colName.OptionsColumn.AllowEdit = false;
			this.colName.Visible = true;
			this.colName.VisibleIndex = 0;
			this.colName.Width = 38;
			// 
			// descriptionEdit
			// 
			this.descriptionEdit.Name = "descriptionEdit";
			// 
			// rsaKeyEdit
			// 
			this.rsaKeyEdit.AutoHeight = false;
			this.rsaKeyEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Plus, "Manage user's RSA public key", -1, true, true, false, DevExpress.Utils.HorzAlignment.Center, null)});
			this.rsaKeyEdit.Name = "rsaKeyEdit";
			this.rsaKeyEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			this.rsaKeyEdit.CustomDisplayText += new DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler(this.authkeyEdit_CustomDisplayText);
			this.rsaKeyEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.rsaKeyEdit_ButtonClick);
			// 
			// dsaKeyEdit
			// 
			this.dsaKeyEdit.AutoHeight = false;
			this.dsaKeyEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Plus, "Manage user's DSA public key", -1, true, true, false, DevExpress.Utils.HorzAlignment.Center, null)});
			this.dsaKeyEdit.Name = "dsaKeyEdit";
			this.dsaKeyEdit.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			this.dsaKeyEdit.CustomDisplayText += new DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler(this.dsaKeyEdit_CustomDisplayText);
			this.dsaKeyEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.dsaKeyEdit_ButtonClick);
			// 
			// editUserName
			// 
			this.editUserName.Name = "editUserName";
			this.editUserName.Properties.Caption = "Username";
			this.editUserName.Properties.FieldName = "UserName";
			// 
			// editHomeDir
			// 
			this.editHomeDir.Name = "editHomeDir";
			this.editHomeDir.Properties.Caption = "Home folder";
			this.editHomeDir.Properties.FieldName = "UserName";
			this.editHomeDir.Properties.RowEdit = this.homeDirEdit;
			// 
			// editEnabled
			// 
			this.editEnabled.Name = "editEnabled";
			this.editEnabled.Properties.Caption = "Enabled";
			this.editEnabled.Properties.FieldName = "Enabled";
			// 
			// catAuthentication
			// 
			this.catAuthentication.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.editPassword,
            this.editSSHPublicKeyRSA,
            this.editSSHPublicKeyDSA,
            this.editAuthenticationType});
			this.catAuthentication.Name = "catAuthentication";
			this.catAuthentication.Properties.Caption = "Authentication";
			// 
			// editPassword
			// 
			this.editPassword.Name = "editPassword";
			this.editPassword.Properties.Caption = "Password";
			this.editPassword.Properties.FieldName = "PasswordHash";
			this.editPassword.Properties.RowEdit = this.passwordEdit;
			// 
			// editSSHPublicKeyRSA
			// 
			this.editSSHPublicKeyRSA.Name = "editSSHPublicKeyRSA";
			this.editSSHPublicKeyRSA.Properties.Caption = "RSA public key";
			this.editSSHPublicKeyRSA.Properties.FieldName = "SSHPublicKeyRSA";
			this.editSSHPublicKeyRSA.Properties.RowEdit = this.rsaKeyEdit;
			// 
			// editSSHPublicKeyDSA
			// 
			this.editSSHPublicKeyDSA.Name = "editSSHPublicKeyDSA";
			this.editSSHPublicKeyDSA.Properties.Caption = "DSA public key";
			this.editSSHPublicKeyDSA.Properties.FieldName = "SSHPublicKeyDSA";
			this.editSSHPublicKeyDSA.Properties.RowEdit = this.dsaKeyEdit;
			// 
			// editAuthenticationType
			// 
			this.editAuthenticationType.Name = "editAuthenticationType";
			this.editAuthenticationType.Properties.Caption = "Authentication";
			this.editAuthenticationType.Properties.FieldName = "AuthenticationTypeID";
			this.editAuthenticationType.Properties.RowEdit = this.authenticationLookUp;
			// 
			// catProtocol
			// 
			this.catProtocol.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.editFTPEnabled,
            this.editFTPSEnabled,
            this.editSFTPEnabled,
            this.editSCPEnabled});
			this.catProtocol.Name = "catProtocol";
			this.catProtocol.Properties.Caption = "Allowed Protocols";
			// 
			// editFTPEnabled
			// 
			this.editFTPEnabled.Name = "editFTPEnabled";
			this.editFTPEnabled.Properties.Caption = "FTP allowed";
			this.editFTPEnabled.Properties.FieldName = "FTPEnabled";
			// 
			// editFTPSEnabled
			// 
			this.editFTPSEnabled.Name = "editFTPSEnabled";
			this.editFTPSEnabled.Properties.Caption = "FTPS allowed";
			this.editFTPSEnabled.Properties.FieldName = "FTPSEnabled";
			// 
			// editSFTPEnabled
			// 
			this.editSFTPEnabled.Name = "editSFTPEnabled";
			this.editSFTPEnabled.Properties.Caption = "SFTP allowed";
			this.editSFTPEnabled.Properties.FieldName = "SFTPEnabled";
			// 
			// editSCPEnabled
			// 
			this.editSCPEnabled.Name = "editSCPEnabled";
			this.editSCPEnabled.Properties.Caption = "SCP allowed";
			this.editSCPEnabled.Properties.FieldName = "SCPEnabled";
			// 
			// catIdentification
			// 
			this.catIdentification.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.editEmail,
            this.editFullName,
            this.editDescription,
            this.editLanguage});
			this.catIdentification.Name = "catIdentification";
			this.catIdentification.Properties.Caption = "Personal Details";
			// 
			// editEmail
			// 
			this.editEmail.Name = "editEmail";
			this.editEmail.Properties.Caption = "Email Address";
			this.editEmail.Properties.FieldName = "Email";
			// 
			// editFullName
			// 
			this.editFullName.Name = "editFullName";
			this.editFullName.Properties.Caption = "Full name";
			this.editFullName.Properties.FieldName = "FullName";
			// 
			// editDescription
			// 
			this.editDescription.Height = 32;
			this.editDescription.Name = "editDescription";
			this.editDescription.Properties.Caption = "Description";
			this.editDescription.Properties.FieldName = "Description";
			this.editDescription.Properties.RowEdit = this.descriptionEdit;
			// 
			// editLanguage
			// 
			this.editLanguage.Height = 20;
			this.editLanguage.Name = "editLanguage";
			this.editLanguage.Properties.Caption = "Language";
			this.editLanguage.Properties.FieldName = "LanguageID";
			this.editLanguage.Properties.RowEdit = this.languageLookUp;
			this.editLanguage.Visible = false;
			// 
			// catFileSystem
			// 
			this.catFileSystem.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.editAuthorizationType});
			this.catFileSystem.Name = "catFileSystem";
			this.catFileSystem.Properties.Caption = "File System";
			this.catFileSystem.Visible = false;
			// 
			// editAuthorizationType
			// 
			this.editAuthorizationType.Name = "editAuthorizationType";
			this.editAuthorizationType.Properties.Caption = "Authorization";
			this.editAuthorizationType.Properties.FieldName = "AuthorizationTypeID";
			this.editAuthorizationType.Properties.RowEdit = this.authorizationLookUp;
			this.editAuthorizationType.Visible = false;
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(2, 2);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.deleteUser);
			this.splitContainer1.Panel1.Controls.Add(this.addNonWindowsUser);
			this.splitContainer1.Panel1.Controls.Add(this.dirPopupContainer);
			this.splitContainer1.Panel1.Controls.Add(this.addWindowsUser);
			this.splitContainer1.Panel1.Controls.Add(this.gridControl1);
			this.splitContainer1.Panel1MinSize = 395;
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
			this.splitContainer1.Size = new System.Drawing.Size(689, 451);
			this.splitContainer1.SplitterDistance = 447;
			this.splitContainer1.TabIndex = 1;
			// 
			// deleteUser
			// 
			this.deleteUser.AutoSize = true;
			this.deleteUser.Location = new System.Drawing.Point(324, 10);
			this.deleteUser.Name = "deleteUser";
			this.deleteUser.Size = new System.Drawing.Size(61, 13);
			this.deleteUser.TabIndex = 6;
			this.deleteUser.TabStop = true;
			this.deleteUser.Text = "Delete user";
			this.deleteUser.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.deleteUser_LinkClicked);
			// 
			// addNonWindowsUser
			// 
			this.addNonWindowsUser.AutoSize = true;
			this.addNonWindowsUser.Location = new System.Drawing.Point(10, 10);
			this.addNonWindowsUser.Name = "addNonWindowsUser";
			this.addNonWindowsUser.Size = new System.Drawing.Size(126, 13);
			this.addNonWindowsUser.TabIndex = 5;
			this.addNonWindowsUser.TabStop = true;
			this.addNonWindowsUser.Text = "Add a non-Windows user";
			this.addNonWindowsUser.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.IISNonNTUserLink_LinkClicked);
			// 
			// addWindowsUser
			// 
			this.addWindowsUser.AutoSize = true;
			this.addWindowsUser.Location = new System.Drawing.Point(152, 10);
			this.addWindowsUser.Name = "addWindowsUser";
			this.addWindowsUser.Size = new System.Drawing.Size(149, 13);
			this.addWindowsUser.TabIndex = 4;
			this.addWindowsUser.TabStop = true;
			this.addWindowsUser.Text = "Add an existing Windows user";
			this.addWindowsUser.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.addSite_Click);
			// 
			// splitContainer2
			// 
			this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer2.Location = new System.Drawing.Point(0, 0);
			this.splitContainer2.Name = "splitContainer2";
			this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.Controls.Add(this.vGridControl1);
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.Controls.Add(this.helpBrowser1);
			this.splitContainer2.Size = new System.Drawing.Size(238, 451);
			this.splitContainer2.SplitterDistance = 328;
			this.splitContainer2.TabIndex = 1;
			// 
			// helpBrowser1
			// 
			this.helpBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.helpBrowser1.Location = new System.Drawing.Point(0, 0);
			this.helpBrowser1.Name = "helpBrowser1";
			this.helpBrowser1.Size = new System.Drawing.Size(238, 119);
			this.helpBrowser1.TabIndex = 0;
			this.helpBrowser1.Topic = null;
			this.helpBrowser1.View = this;
			// 
			// panelControl2
			// 
			this.panelControl2.Controls.Add(this.splitContainer1);
			this.panelControl2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelControl2.Location = new System.Drawing.Point(0, 0);
			this.panelControl2.Name = "panelControl2";
			this.panelControl2.Size = new System.Drawing.Size(693, 455);
			this.panelControl2.TabIndex = 2;
			// 
			// keyFileDialog
			// 
			this.keyFileDialog.Filter = "All Files (*.*)|*.*";
			this.keyFileDialog.Title = "Import Public Key";
			// 
			// keyExportMenu
			// 
			this.keyExportMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.importUsersPublicKeyToolStripMenuItem,
            this.toolStripSeparator1,
            this.exportOpenSSHMenuItem,
            this.exportSECSHMenuItem});
			this.keyExportMenu.Name = "keyExportMenu";
			this.keyExportMenu.Size = new System.Drawing.Size(251, 76);
			// 
			// importUsersPublicKeyToolStripMenuItem
			// 
			this.importUsersPublicKeyToolStripMenuItem.Name = "importUsersPublicKeyToolStripMenuItem";
			this.importUsersPublicKeyToolStripMenuItem.Size = new System.Drawing.Size(250, 22);
			this.importUsersPublicKeyToolStripMenuItem.Text = "Import user\'s public key";
			this.importUsersPublicKeyToolStripMenuItem.Click += new System.EventHandler(this.importUsersPublicKeyToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(247, 6);
			// 
			// exportOpenSSHMenuItem
			// 
			this.exportOpenSSHMenuItem.Name = "exportOpenSSHMenuItem";
			this.exportOpenSSHMenuItem.Size = new System.Drawing.Size(250, 22);
			this.exportOpenSSHMenuItem.Text = "Export public key in OpenSSH format";
			this.exportOpenSSHMenuItem.Click += new System.EventHandler(this.exportOpenSSHMenuItem_Click);
			// 
			// exportSECSHMenuItem
			// 
			this.exportSECSHMenuItem.Name = "exportSECSHMenuItem";
			this.exportSECSHMenuItem.Size = new System.Drawing.Size(250, 22);
			this.exportSECSHMenuItem.Text = "Export public key in SECSH format";
			this.exportSECSHMenuItem.Click += new System.EventHandler(this.exportSECSHMenuItem_Click);
			// 
			// exportKeyDialog
			// 
			this.exportKeyDialog.Filter = "All Files (*.*)|*.*";
			this.exportKeyDialog.Title = "Export Server Public Key";
			// 
			// UserManView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelControl2);
			this.HelpBrowser = this.helpBrowser1;
			this.Name = "UserManView";
			this.Size = new System.Drawing.Size(693, 455);
			this.EditionChanged += new EnterpriseDT.Net.FtpServer.Manager.View.EditionChangedEventHandler(this.UserManView_EditionChanged);
			this.ViewOpening += new System.ComponentModel.CancelEventHandler(this.ViewBase_ViewOpening);
			((System.ComponentModel.ISupportInitialize)(this.siteView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.siteLookUpEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.siteBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.userBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.groupView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.groupLookUpEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.groupBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.userView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.userDeleteEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.authenLookUpEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.authenticationTypeBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.authorLookUpEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.authorizationTypeBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.enabledEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.homeDirEdit2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nodeBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.vGridControl1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.authenticationLookUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.authorizationLookUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.languageLookUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.languageBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.passwordEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.homeDirEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dirPopupContainer)).EndInit();
			this.dirPopupContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.treeList1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.descriptionEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rsaKeyEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dsaKeyEdit)).EndInit();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			this.splitContainer2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
			this.panelControl2.ResumeLayout(false);
			this.keyExportMenu.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
