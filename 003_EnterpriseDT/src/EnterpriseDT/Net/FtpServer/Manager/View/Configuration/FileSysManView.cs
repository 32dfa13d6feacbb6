/*
 * Backs a configuration view for the server's virtual file system: a tree of folder nodes bound to
 * the configuration data set, a property grid for the focused node, and pop-ups for Unix-style and
 * Windows permissions. Tree focus drives everything else. Focusing a node resolves its file-system
 * node and plug-in, which then decide which property rows and categories apply. Adding and
 * deleting go through shared menus whose target node is held in contextMenuNode. The permission
 * editors read a node's applied permissions, which may be inherited, and write explicit owner,
 * group and permission values back to its row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using EnterpriseDT.Net.FtpServer.Admin;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.FileSystem.Windows;
using EnterpriseDT.Net.FtpServer.Manager.Utility;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.FtpServer.Manager.View.Configuration
{
	public partial class FileSysManView : ViewBase
	{
		/// <summary>
		/// Maps each permission flag to the phrase shown in the permission pop-up lists; the
		/// instance constructor walks these keys to build the lists.
		/// </summary>
		static FileSysManView()
		{
			permCodes = new Dictionary<PermissionBits, string>();
			permCodes[PermissionBits.FileRead] = "download files";
			permCodes[PermissionBits.FileWrite] = "upload files";
			permCodes[PermissionBits.FileRename] = "rename files";
			permCodes[PermissionBits.FileDelete] = "delete files";
			permCodes[PermissionBits.DirList] = "list folder contents";
			permCodes[PermissionBits.DirChange] = "change into folder";
			permCodes[PermissionBits.DirCreate] = "create subfolders";
			permCodes[PermissionBits.DirRename] = "rename subfolders";
			permCodes[PermissionBits.DirDelete] = "delete subfolders";
		}

		/// <summary>
		/// Receives display-text failures so that a bad lookup never breaks grid painting.
		/// </summary>
		private Logger log = Logger.GetLogger("FileSysManView");

		public FileSysManView()
		{
			// This must run first, because the check lists and the Windows permission list filled
			// below are created here.
			InitializeComponent();
			adapterManager = new global::PlugIns.PlugInManager(null, global::ServerHost.AdminServerLink.GetInstance().GetConfigData());
			// Every list item carries its flag as Tag, so GetCheckedBits and permProPopup_Popup
			// can map checks back to bits without relying on item order.
			foreach (PermissionBits bit in permCodes.Keys)
			{
				permListOwner.Items.Add(new ListBoxItem(permCodes[bit], bit));
				permListGroup.Items.Add(new ListBoxItem(permCodes[bit], bit));
				permListWorld.Items.Add(new ListBoxItem(permCodes[bit], bit));
			}
			// These rows are fixed; only their Allow and Deny cells change, in winPermChecked.
			AddWinPermission("Full Control", WindowsEffectivePermissions.PermissionType.FullControl);
			AddWinPermission("Modify", WindowsEffectivePermissions.PermissionType.Modify);
			AddWinPermission("Read & Execute", WindowsEffectivePermissions.PermissionType.ReadAndExecute);
			AddWinPermission("List Folder Contents", WindowsEffectivePermissions.PermissionType.ListDirectory);
			AddWinPermission("Read", WindowsEffectivePermissions.PermissionType.Read);
			AddWinPermission("Write", WindowsEffectivePermissions.PermissionType.Write);
		}

		private void FileSysEditView_ViewOpening(object sender, CancelEventArgs e)
		{
			// Both menus are cleared before rebuilding, so opening the view again does not
			// duplicate entries; their items come from the node types that pass the binding
			// source's filter.
			newToolStripMenuItem.DropDownItems.Clear();
			contextMenuStrip1.Items.Clear();
			foreach (DataRowView rowView in nodeTypeBindingSource)
			{
				ConfigDataSet.NodeTypeRow nodeType = (ConfigDataSet.NodeTypeRow)rowView.Row;
				ToolStripItem item = newToolStripMenuItem.DropDownItems.Add(nodeType.Name);
				item.Click += new EventHandler(OnAddNodeClicked);
				// OnAddNodeClicked reads the node type back from Tag.
				item.Tag = nodeType;
				item = contextMenuStrip1.Items.Add(nodeType.Name);
				item.Click += new EventHandler(OnAddNodeClicked);
				item.Tag = nodeType;
			}
			panelControl1.Dock = DockStyle.Fill;
		}

		private void FileSysManView_EditionChanged(object sender, EditionChangedEventArgs e)
		{
			// A single threshold chooses the permissions editor. For example, edition 1 shows only
			// the three-choice radio row, while edition 2 or higher shows the detailed pop-up row
			// and the group row instead.
			rowPermStd.Visible = (int)e.Edition < 2;
			rowPermPro.Visible = (int)e.Edition >= 2;
			rowGroup.Visible = (int)e.Edition >= 2;
		}

		/// <summary>
		/// Resolves the file-system node behind a tree node and caches it in Tag, so each tree node
		/// is looked up by its row's NodeID only once. A null tree node yields null.
		/// </summary>
		private FileSystemNode GetFileSystemNode(TreeListNode node)
		{
			if (node == null)
				return null;
			// The cached object stays in Tag for as long as the tree node exists.
			if (node.Tag == null)
				node.Tag = global::ServerHost.AdminServerLink.GetInstance().GetFileSystem().GetNode(global::ServerHost.AdminServerLink.GetInstance().GetSession(), ((ConfigDataSet.NodeRow)((DataRowView)fileTree.GetDataRecordByNode(node)).Row).NodeID);
			return (FileSystemNode)node.Tag;
		}

		private FileSystemNode FocusedFileSystemNode
		{
			get { return GetFileSystemNode(fileTree.FocusedNode); }
		}

		private ConfigDataSet.NodeRow FocusedNodeRow
		{
			get
			{
				DataRowView rowView = (DataRowView)fileTree.GetDataRecordByNode(fileTree.FocusedNode);
				return (ConfigDataSet.NodeRow)rowView.Row;
			}
		}

		/// <summary>
		/// contextMenuNode is null when the right-click landed on empty space; in that case the
		/// Delete item is disabled anyway.
		/// </summary>
		private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (contextMenuNode != null)
				DeleteNode(contextMenuNode);
		}

		/// <summary>
		/// Asks for confirmation, then deletes the node only when no user home folder and no site
		/// root refers to it or, per the message text, to any of its sub-folders. Otherwise it
		/// explains why it refused.
		/// </summary>
		private void DeleteNode(TreeListNode node)
		{
			FileSystemNode fsNode = GetFileSystemNode(node);
			string message = string.Format("Are you sure you want to delete {0}", fsNode.Name);
			// The child count only changes the wording of the question.
			if (fsNode.GetChildNodes(global::ServerHost.AdminServerLink.GetInstance().GetSession()).Count > 0)
				message += " and all its children";
			if (MessageBox.Show(this, message + "?", "Deleting File/Folder", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
			{
				ConfigDataSet.UserRow[] users = fsNode.GetNodeRow().GetRelatedUserRows(true);
				ConfigDataSet.SiteRow[] sites = fsNode.GetNodeRow().GetRelatedSiteRows(true);
				if (users.Length == 0 && sites.Length == 0)
				{
					fsNode.Delete(global::ServerHost.AdminServerLink.GetInstance().GetSession());
					return;
				}
				global::MessageBoxes.MessageDialog dialog = new global::MessageBoxes.MessageDialog();
				StringBuilder details = new StringBuilder();
				// When both users and sites refer to the node, only the users are listed, because
				// the branches are exclusive.
				if (users.Length > 0)
				{
					dialog.SetMessage("This folder cannot be deleted because it or one of its sub-folders is the home for one or more users.");
					foreach (ConfigDataSet.UserRow user in users)
						details.AppendLine(user.UserName);
				}
				else if (sites.Length > 0)
				{
					dialog.SetMessage("This folder cannot be deleted because it or one of its sub-folders is the users root folder of one or more sites.");
					foreach (ConfigDataSet.SiteRow site in sites)
						details.AppendLine(site.Name);
				}
				dialog.SetDetails(details.ToString());
				dialog.SetIcon(MessageBoxIcon.Hand);
				dialog.ShowMessage(this);
			}
		}

		/// <summary>
		/// A right-click records the node under the cursor, which may be null, as the target for
		/// the Add and Delete menu items and focuses it. A click elsewhere on empty space asks to
		/// clear focus, but treeFocusChanged then restores the previous node.
		/// </summary>
		private void OnTreeMouseUp(object sender, MouseEventArgs e)
		{
			Point point = new Point(e.X, e.Y);
			if (e.Button == MouseButtons.Right)
			{
				contextMenu.Show(fileTree.PointToScreen(point));
				contextMenuNode = fileTree.CalcHitInfo(point).Node;
				fileTree.FocusedNode = contextMenuNode;
				deleteToolStripMenuItem.Enabled = contextMenuNode != null;
				return;
			}
			if (fileTree.CalcHitInfo(point).Node == null)
				fileTree.FocusedNode = null;
		}

		/// <summary>
		/// Creates the configurable plug-in named by the node's type, for use in path descriptions,
		/// configuration dialogs and the Windows permission checks.
		/// </summary>
		private global::FileSystem.Plugins.IConfigurablePlugin GetPlugIn(FileSystemNode node)
		{
			IPlugIn plugIn = adapterManager.CreatePlugIn((IObjectProvider)global::ServerHost.AdminServerLink.GetInstance().GetSession(), node.NodeType.PlugInName, true);
			return (global::FileSystem.Plugins.IConfigurablePlugin)plugIn;
		}

		private void fileTree_GetNodeDisplayValue(object sender, GetNodeDisplayValueEventArgs e)
		{
			// The Path column has no bound field, so its text comes from the plug-in. A failure is
			// shown in the cell rather than thrown out of painting.
			if (e.Column == colPath)
			{
				try
				{
					global::FileSystem.Plugins.IConfigurablePlugin plugIn = GetPlugIn(GetFileSystemNode(e.Node));
					e.Value = plugIn != null ? plugIn.GetNodeConfigDescription(GetFileSystemNode(e.Node)) : "";
				}
				catch (Exception ex)
				{
					e.Value = "Error: " + ex.Message;
				}
			}
		}

		private void btnConfigClicked(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			global::FileSystem.Plugins.IConfigurablePlugin plugIn = GetPlugIn(FocusedFileSystemNode);
			if (plugIn != null && plugIn.IsUserConfigurable)
			{
				try
				{
					// The finally block restores the cursor even if the dialog throws.
					this.Cursor = Cursors.WaitCursor;
					plugIn.ShowConfigDialog(this, FocusedFileSystemNode);
				}
				finally
				{
					this.Cursor = Cursors.Default;
				}
			}
		}

		/// <summary>
		/// Adds a node of the type held in the menu item's Tag. It goes under contextMenuNode when
		/// that is set, and at the top level otherwise. The row is added first so that the file
		/// system can resolve the new node for the plug-in's dialog.
		/// </summary>
		private void OnAddNodeClicked(object sender, EventArgs e)
		{
			ToolStripItem item = (ToolStripItem)sender;
			ConfigDataSet.NodeTypeRow nodeType = (ConfigDataSet.NodeTypeRow)item.Tag;
			ConfigDataSet.NodeRow row = global::ServerHost.AdminServerLink.GetInstance().GetConfigData().Node.NewNodeRow();
			row.NodeID = Guid.NewGuid();
			row.NodeTypeRow = nodeType;
			if (contextMenuNode != null)
			{
				FileSystemNode parent = GetFileSystemNode(contextMenuNode);
				// The suggested name starts with the type name and a space; NewChildName works out
				// the rest among the parent's children.
				row.Name = parent.NewChildName(global::ServerHost.AdminServerLink.GetInstance().GetSession(), nodeType.Name + " ");
				// A parent whose type cannot have children gets no ParentNodeID on the new row.
				if (parent.NodeType.CanHaveChildren)
					row.ParentNodeID = parent.Identifier;
			}
			else
			{
				FileSystemNode root = global::ServerHost.AdminServerLink.GetInstance().GetFileSystem().RootNode;
				row.Name = root.NewChildName(global::ServerHost.AdminServerLink.GetInstance().GetSession(), nodeType.Name + " ");
				// Top-level nodes get explicit defaults, owner and group "770", plus the
				// well-known default owner and group. Nested nodes leave these null and inherit
				// them.
				row.Permissions = "770";
				row.OwnerID = global::SessionState.WellKnownIds.GetDefaultOwnerID();
				row.GroupID = global::SessionState.WellKnownIds.GetDefaultGroupID();
			}
			global::ServerHost.AdminServerLink.GetInstance().GetConfigData().Node.AddNodeRow(row);
			if (contextMenuNode != null)
				contextMenuNode.Expanded = true;
			FileSystemNode newNode = global::ServerHost.AdminServerLink.GetInstance().GetFileSystem().GetNode(global::ServerHost.AdminServerLink.GetInstance().GetSession(), row.NodeID);
			global::FileSystem.Plugins.IConfigurablePlugin plugIn = GetPlugIn(newNode);
			// When the configuration dialog returns false, the row just added is deleted again.
			// Types without a user-configurable plug-in are kept immediately.
			if (plugIn != null && plugIn.IsUserConfigurable && !plugIn.ShowConfigDialog(this, newNode))
				row.Delete();
		}

		private void addRootFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Clearing the target makes OnAddNodeClicked create a top-level node.
			contextMenuNode = null;
			// The menu opens at the link's right edge, halfway down. With the designer layout
			// (10,10), width 76 and height 13, that point is (86,16) in the panel's coordinates.
			contextMenuStrip1.Show(topSplit.Panel1.PointToScreen(new Point(newRootFolder.Right, newRootFolder.Top + newRootFolder.Height / 2)));
		}

		private void addSubfolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// A sub-folder needs a parent, which is taken from the focused node.
			if (fileTree.FocusedNode == null)
			{
				MessageBox.Show(this, "Please select a parent folder first.", "Creating sub-folder");
				return;
			}
			contextMenuNode = fileTree.FocusedNode;
			contextMenuStrip1.Show(topSplit.Panel1.PointToScreen(new Point(newSubfolder.Right, newSubfolder.Top + newSubfolder.Height / 2)));
		}

		private void deleteFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			DeleteNode(fileTree.FocusedNode);
		}

		private void treeFocusChanged(object sender, FocusedNodeChangedEventArgs e)
		{
			// Losing focus to null is undone, so once a node has been focused the tree always
			// keeps one.
			if (e.Node == null && e.OldNode != null)
			{
				fileTree.FocusedNode = e.OldNode;
				return;
			}
			// The property grid and the sub-folder and delete links are usable only while a node
			// is focused.
			folderProperties.Enabled = newSubfolder.Enabled = deleteFolder.Enabled = e.Node != null;
			if (e.Node != null)
			{
				global::FileSystem.Plugins.IConfigurablePlugin plugIn = GetPlugIn(GetFileSystemNode(e.Node));
				rowConfiguration.Enabled = plugIn != null && plugIn.IsUserConfigurable;
				// Windows adapters are detected by their plug-in's namespace. Only those show the
				// separate Windows access category, and both captions are reset because the same
				// rows serve every node.
				if (plugIn != null && plugIn.GetType().Namespace == "EnterpriseDT.Net.FtpServer.FileSystem.Windows")
				{
					catAccessNonWin.Properties.Caption = "Access (non-Windows users)";
					catAccessWin.Properties.Caption = "Access (Windows users)";
					catAccessWin.Visible = true;
					return;
				}
				catAccessNonWin.Properties.Caption = "Access (all users)";
				catAccessWin.Visible = false;
			}
		}

		private void deleteClicked(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			DeleteNode(fileTree.FocusedNode);
		}

		private void folderProperties_FocusedRowChanged(object sender, DevExpress.XtraVerticalGrid.Events.FocusedRowChangedEventArgs e)
		{
			// The help topic becomes the view name plus the row name, for example
			// "FileSysManView.rowOwner".
			helpBrowser1.Topic = this.GetType().Name + "." + e.Row.Name;
		}

		/// <summary>
		/// The Close button clears the owner, group and permissions together in one edit, so the
		/// node inherits all three again.
		/// </summary>
		private void ownerClicked(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Close)
			{
				FocusedNodeRow.BeginEdit();
				FocusedNodeRow.SetOwnerIDNull();
				FocusedNodeRow.SetGroupIDNull();
				FocusedNodeRow.SetPermissionsNull();
				FocusedNodeRow.EndEdit();
			}
		}

		/// <summary>
		/// This works exactly like ownerClicked, so clearing the group also clears the owner and
		/// permissions.
		/// </summary>
		private void groupClicked(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Close)
			{
				FocusedNodeRow.BeginEdit();
				FocusedNodeRow.SetOwnerIDNull();
				FocusedNodeRow.SetGroupIDNull();
				FocusedNodeRow.SetPermissionsNull();
				FocusedNodeRow.EndEdit();
			}
		}

		/// <summary>
		/// Clears the owner, group and permissions, returning the node to inherited permissions.
		/// </summary>
		private void permProEditor_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			if (e.Button.Kind == DevExpress.XtraEditors.Controls.ButtonPredefines.Close)
			{
				FocusedFileSystemNode.GetAppliedPermissions(global::ServerHost.AdminServerLink.GetInstance().GetSession());
				FocusedNodeRow.SetOwnerIDNull();
				FocusedNodeRow.SetGroupIDNull();
				FocusedNodeRow.SetPermissionsNull();
			}
		}

		private void onDebugClick(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// All three rows are set to the opposite of the current visibility of rowPermStd, so
			// they toggle together.
			rowPermStd.Visible = rowOwner.Visible = rowGroup.Visible = !rowPermStd.Visible;
		}

		/// <summary>
		/// Checks each item whose flag is set in the node's applied permissions, which may be
		/// inherited, for each of the owner, group and all-users tabs.
		/// </summary>
		private void permProPopup_Popup(object sender, EventArgs e)
		{
			NodePermissions permissions = FocusedFileSystemNode.GetAppliedPermissions(global::ServerHost.AdminServerLink.GetInstance().GetSession());
			for (int i = 0; i < permListOwner.Items.Count; i++)
			{
				PermissionBits bit = (PermissionBits)((ListBoxItem)permListOwner.Items[i]).Tag;
				permListOwner.SetItemChecked(i, (permissions.OwnerPermissionBits & bit) != 0);
			}
			for (int i = 0; i < permListGroup.Items.Count; i++)
			{
				PermissionBits bit = (PermissionBits)((ListBoxItem)permListGroup.Items[i]).Tag;
				permListGroup.SetItemChecked(i, (permissions.GroupPermissionBits & bit) != 0);
			}
			for (int i = 0; i < permListWorld.Items.Count; i++)
			{
				PermissionBits bit = (PermissionBits)((ListBoxItem)permListWorld.Items[i]).Tag;
				permListWorld.SetItemChecked(i, (permissions.WorldPermissionBits & bit) != 0);
			}
		}

		/// <summary>
		/// A new code is written only when the checked bits differ from the applied permissions in
		/// both PermissionCode form and Unix string form. An unchanged selection therefore leaves
		/// an inherited node inherited.
		/// </summary>
		private void permProPopup_QueryResultValue(object sender, DevExpress.XtraEditors.Controls.QueryResultValueEventArgs e)
		{
			NodePermissions applied = FocusedFileSystemNode.GetAppliedPermissions(global::ServerHost.AdminServerLink.GetInstance().GetSession());
			Permissions selected = new Permissions(GetCheckedBits(permListOwner), GetCheckedBits(permListGroup), GetCheckedBits(permListWorld));
			if (selected.PermissionCode != applied.PermissionCode && selected.GetUnixPermissionString(true) != applied.PermissionCode)
			{
				e.Value = selected.PermissionCode;
				// When the row was inheriting, the applied owner and group are copied in, so that
				// the row does not hold explicit permissions with a null owner or group.
				if (FocusedNodeRow.IsPermissionsNull())
				{
					FocusedNodeRow.OwnerID = applied.OwnerID;
					FocusedNodeRow.GroupID = applied.GroupID;
				}
			}
		}

		/// <summary>
		/// Combines the flags of the checked items with OR. No checks yields PermissionBits.None.
		/// </summary>
		private PermissionBits GetCheckedBits(CheckedListBox list)
		{
			PermissionBits bits = PermissionBits.None;
			foreach (ListBoxItem item in list.CheckedItems)
				bits |= (PermissionBits)item.Tag;
			return bits;
		}

		private void permProEditor_CloseUp(object sender, DevExpress.XtraEditors.Controls.CloseUpEventArgs e)
		{
			// The pop-up's value is accepted however it closes, because the pop-up has no close
			// button.
			e.AcceptValue = true;
		}

		private void groupPermEditor_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
		{
			// The first explicit group copies the applied owner and permission code into the row,
			// so that all three values become explicit together.
			if (e.OldValue is DBNull && !(e.NewValue is DBNull))
			{
				NodePermissions permissions = FocusedFileSystemNode.GetAppliedPermissions(global::ServerHost.AdminServerLink.GetInstance().GetSession());
				FocusedNodeRow.OwnerID = permissions.OwnerID;
				FocusedNodeRow.Permissions = permissions.PermissionCode;
			}
		}

		private void ownerEditor_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
		{
			// Mirrors the group handler: setting an owner on an inheriting row also fixes the
			// applied group and permission code.
			if (e.OldValue is DBNull && !(e.NewValue is DBNull))
			{
				NodePermissions permissions = FocusedFileSystemNode.GetAppliedPermissions(global::ServerHost.AdminServerLink.GetInstance().GetSession());
				FocusedNodeRow.GroupID = permissions.GroupID;
				FocusedNodeRow.Permissions = permissions.PermissionCode;
			}
		}

		private void ownerEditor_CustomDisplayText(object sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e)
		{
			try
			{
				if (FocusedFileSystemNode != null)
				{
					NodePermissions permissions = FocusedFileSystemNode.GetAppliedPermissions(global::ServerHost.AdminServerLink.GetInstance().GetSession());
					// The effective owner is shown even when the row's value is null, with "
					// (inherited)" added in that case.
					e.DisplayText = global::ServerHost.AdminServerLink.GetInstance().GetConfigData().User.FindByUserID(permissions.OwnerID).UserName;
					if (e.Value is DBNull)
						e.DisplayText += " (inherited)";
				}
				else
				{
					e.DisplayText = "";
				}
			}
			catch (Exception ex)
			{
				// On failure the editor keeps its default text.
				log.Error(ex);
			}
		}

		private void groupEditor_CustomDisplayText(object sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e)
		{
			try
			{
				if (FocusedFileSystemNode != null)
				{
					NodePermissions permissions = FocusedFileSystemNode.GetAppliedPermissions(global::ServerHost.AdminServerLink.GetInstance().GetSession());
					// The effective group name is resolved in the same way as for the owner.
					e.DisplayText = global::ServerHost.AdminServerLink.GetInstance().GetConfigData().Group.FindByGroupID(permissions.GroupID).Name;
					if (e.Value is DBNull)
						e.DisplayText += " (inherited)";
				}
				else
				{
					e.DisplayText = "";
				}
			}
			catch (Exception ex)
			{
				log.Error(ex);
			}
		}

		/// <summary>
		/// The code itself is never shown, only whether it is inherited and a prompt to open the
		/// pop-up.
		/// </summary>
		private void permProEditor_CustomDisplayText(object sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e)
		{
			try
			{
				if (FocusedFileSystemNode != null)
				{
					e.DisplayText = "";
					if (e.Value is DBNull)
						e.DisplayText = "Inherited ";
					e.DisplayText += "[Click to view]";
				}
				else
				{
					e.DisplayText = "";
				}
			}
			catch (Exception ex)
			{
				log.Error(ex);
			}
		}

		private void OnControlEnter(object sender, EventArgs e)
		{
			// The help topic follows the control's Name, for example
			// "FileSysManView.newRootFolder". Leaving a control falls back to the view-wide topic.
			helpBrowser1.Topic = this.GetType().Name + "." + ((Control)sender).Name;
		}

		private void OnControlLeave(object sender, EventArgs e)
		{
			helpBrowser1.Topic = this.GetType().Name;
		}

		private void AddWinPermission(string name, WindowsEffectivePermissions.PermissionType type)
		{
			ListViewItem item = new ListViewItem(name);
			item.Tag = type;
			// These two empty sub-items are the Allow and Deny cells, at indexes 1 and 2, that
			// winPermChecked fills in.
			item.SubItems.Add("");
			item.SubItems.Add("");
			winPermPermList.Items.Add(item);
		}

		private void winPermEditor_CustomDisplayText(object sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e)
		{
			try
			{
				if (FocusedFileSystemNode != null)
					e.DisplayText = "[Click to view]";
				else
					e.DisplayText = "";
			}
			catch (Exception ex)
			{
				log.Error(ex);
			}
		}

		private void winPermsEditor_Popup(object sender, EventArgs e)
		{
		}

		private void winPermPermList_Click(object sender, EventArgs e)
		{
			// The Windows permission list is view-only; clicking it only shows this notice.
			global::MessageBoxes.MessageDialog.Show(this, "CompleteFTP does not support editing of Windows permissions.  Please use Windows Explorer.", "Editing Not Supported", MessageBoxIcon.Hand);
		}

		/// <summary>
		/// Fills the Windows permissions pop-up before it opens, and cancels it when the plug-in
		/// reports that the folder's permissions depend on the logged-in user or when loading
		/// fails.
		/// </summary>
		private void winPermsEditor_QueryPopUp(object sender, CancelEventArgs e)
		{
			object plugIn = GetPlugIn(FocusedFileSystemNode);
			// The plug-in is assumed to implement IWindowsAdaptorEditor here. The pop-up is
			// reached only from the Windows category, which treeFocusChanged shows only for
			// Windows adapters.
			if (((IWindowsAdaptorEditor)plugIn).IsUserDependent(FocusedFileSystemNode))
			{
				global::MessageBoxes.MessageDialog.Show(this, "The permissions of this folder are dependent on which user is logged in and therefore cannot be viewed inside CompleteFTP Manager", "User-Dependent Folder Permissions", MessageBoxIcon.Hand);
				e.Cancel = true;
				return;
			}
			try
			{
				winPermUserList.Items.Clear();
				// The permissions are loaded for the node's Configuration value, with one entry
				// per user or group name.
				WindowsEffectivePermissions[] permissions = global::ServerHost.AdminServerLink.GetInstance().GetWindowsPermissions(FocusedFileSystemNode.Configuration);
				foreach (WindowsEffectivePermissions permission in permissions)
					winPermUserList.Items.Add(new ListBoxItem(permission.Name, permission));
				if (winPermUserList.Items.Count > 0)
				{
					// The list is sorted, so the first name alphabetically is selected and its
					// rights are shown.
					winPermUserList.SelectedIndex = 0;
					winPermChecked(sender, e);
				}
			}
			catch (DirectoryNotFoundException ex)
			{
				global::MessageBoxes.MessageDialog.Show(this, ex.Message, "Directory Not Found or Inaccessible", MessageBoxIcon.Hand);
				e.Cancel = true;
			}
			catch (Exception ex)
			{
				e.Cancel = true;
				global::MessageBoxes.MessageDialog.ShowError(this, "Cannot show permissions for this folder.\n" + ex.Message, ex, log);
			}
		}

		/// <summary>
		/// Shows "yes" in the Allow or Deny cell of each fixed permission row for the selected user
		/// or group, and blanks both columns when nothing is selected.
		/// </summary>
		private void winPermChecked(object sender, EventArgs e)
		{
			if (winPermUserList.SelectedItem != null)
			{
				ListBoxItem selected = (ListBoxItem)winPermUserList.SelectedItem;
				WindowsEffectivePermissions permissions = (WindowsEffectivePermissions)selected.Tag;
				winPermLabel2.Text = "Permissions for " + permissions.Name + ":";
				foreach (ListViewItem item in winPermPermList.Items)
				{
					WindowsEffectivePermissions.PermissionType type = (WindowsEffectivePermissions.PermissionType)item.Tag;
					item.SubItems[1].Text = permissions.GetAllow(type) ? "yes" : "";
					item.SubItems[2].Text = permissions.GetDeny(type) ? "yes" : "";
				}
			}
			else
			{
				foreach (ListViewItem item in winPermPermList.Items)
				{
					item.SubItems[1].Text = "";
					item.SubItems[2].Text = "";
				}
			}
		}
	}
}
