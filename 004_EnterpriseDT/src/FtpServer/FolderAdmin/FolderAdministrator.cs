/*
 * Lets an administrator add, reconfigure, re-own, re-permission and delete folders in the server's
 * virtual file system by editing node rows in the server's ConfigDataSet. Each operation resolves
 * a virtual path for the stored session through the virtual file system. It then either creates a
 * new NodeRow under the parent's node id or looks up the existing row by the node's identifier and
 * edits it. Only the Windows-folder path touches the disk, and only when asked to create the
 * directory. Parent lookup, owner and group resolution through the user manager, and
 * permission-string parsing are shared private helpers.
 */
namespace FtpServer.FolderAdmin
{
	using System;
	using System.IO;
	using EnterpriseDT.Net.FtpServer;
	using EnterpriseDT.Net.FtpServer.Admin;
	using EnterpriseDT.Net.FtpServer.Config;
	using EnterpriseDT.Net.FtpServer.Core;
	using EnterpriseDT.Net.FtpServer.FileSystem;
	using EnterpriseDT.Util.Debug;
	using UserGroups;
	
	internal class FolderAdministrator
	{
		static FolderAdministrator()
		{
			// The logger is shared by all instances and is only used by CreateDirectoryRecursive
			// to trace directory creation.
			log = Logger.GetLogger("FolderAdmin");
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal FolderAdministrator(Server server, SessionContracts.ISessionContext sessionContext)
		{
			this.server = server;
			this.sessionContext = sessionContext;
			this.configData = server.Config;
			// The dataset and file system are captured once here, but GetParentNodeId still asks
			// the server for the file system again when it reads the root node.
			this.fileSystem = server.GetVirtualFileSystem();
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AddFolder(FolderType folderType, string path, string configuration, string owner, string group, bool createDirectory)
		{
			// Only AddFolder normalises the path: "docs" becomes "/docs". The other entry points
			// pass their path to GetFile unchanged.
			if (!path.StartsWith("/"))
			{
				path = "/" + path;
			}
			// Any folder type other than VirtualFolder or NetworkMacroFolder takes the Windows
			// branch, where configuration is treated as the physical directory path.
			if (folderType == FolderType.VirtualFolder)
			{
				this.AddVirtualFolder(path, owner, group);
			}
			else if (folderType == FolderType.NetworkMacroFolder)
			{
				this.AddNetworkMacroFolder(path, configuration, owner, group);
			}
			else
			{
				this.AddWindowsFolder(path, configuration, owner, group, createDirectory);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AddVirtualFolder(string path, string owner, string group)
		{
			// Only the resolved file's name and its parent are used. The new row stores that name
			// under the parent's node id, or under no parent if the parent is the root.
			VirtualFiles.VirtualFile folder = this.fileSystem.GetFile(this.sessionContext, path);
			System.Nullable<System.Guid> parentId = this.GetParentNodeId(folder);
			// Plain virtual folders carry no configuration, so null is passed and the row's
			// Configuration is left unset.
			this.CreateNodeRow(SystemGuids.VirtualFolder, parentId, folder.Name, null, owner, group);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AddWindowsFolder(string path, string windowsPath, string owner, string group, bool createDirectory)
		{
			VirtualFiles.VirtualFile folder = this.fileSystem.GetFile(this.sessionContext, path);
			System.Nullable<System.Guid> parentId = this.GetParentNodeId(folder);
			// The row is added to the dataset before any directory is made, so a ConfigException
			// from CreateDirectoryRecursive, for example a missing drive, leaves the row in the
			// table.
			this.CreateNodeRow(SystemGuids.WindowsFolder, parentId, folder.Name, windowsPath, owner, group);
			if (createDirectory)
			{
				this.CreateDirectoryRecursive(windowsPath);
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void CreateDirectoryRecursive(string directory)
		{
			// The method walks up until it finds an existing ancestor, then creates directories on
			// the way back down. For example, with only C:\a present, a call for C:\a\b\c recurses
			// to C:\a\b, creates it, and then creates C:\a\b\c.
			log.Debug("CreateDirectory(" + directory + ")");
			DirectoryInfo dirInfo = new DirectoryInfo(directory);
			if (dirInfo.Exists)
			{
				log.Debug("Directory already exists");
				return;
			}
			// A missing drive is reported as a ConfigException on the first call, before any
			// directory is created.
			if (!dirInfo.Root.Exists)
			{
				throw new ConfigException("Drive not found: " + dirInfo.Root.Name, new object[0]);
			}
			// When this line is reached, Parent cannot be null: if the directory were its own
			// root, Exists would equal Root.Exists, and the earlier checks would already have
			// returned or thrown.
			if (!dirInfo.Parent.Exists)
			{
				log.Debug("Parent doesn't exist - creating");
				this.CreateDirectoryRecursive(dirInfo.Parent.FullName);
			}
			dirInfo.Create();
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AddNetworkMacroFolder(string path, string configuration, string owner, string group)
		{
			VirtualFiles.VirtualFile folder = this.fileSystem.GetFile(this.sessionContext, path);
			System.Nullable<System.Guid> parentId = this.GetParentNodeId(folder);
			// The macro configuration string is stored on the row exactly as given.
			this.CreateNodeRow(SystemGuids.NetworkMacroFolder, parentId, folder.Name, configuration, owner, group);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetFolderConfiguration(string path, string configuration)
		{
			VirtualFiles.VirtualFile folder = this.fileSystem.GetFile(this.sessionContext, path);
			// Paths that don't resolve to a virtual folder are rejected, as in every editing
			// method below.
			if (!folder.IsVirtualFolder())
			{
				throw new ConfigException("Folder '{0}' is not a virtual folder", new object[]
				{
					folder
				});
			}
			IFileSystemNode node = folder.Node;
			// A folder with no row of its own in the Node table is reported as not found.
			ConfigDataSet.NodeRow nodeRow = this.FindNodeRow(node.Identifier);
			if (nodeRow == null)
			{
				throw new ConfigException("Could not find '{0}'", new object[]
				{
					folder
				});
			}
			// Only Configuration changes; owner, group and permissions on the row are left as they
			// were.
			nodeRow.Configuration = configuration;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetFolderOwner(string path, string owner)
		{
			VirtualFiles.VirtualFile folder = this.fileSystem.GetFile(this.sessionContext, path);
			if (!folder.IsVirtualFolder())
			{
				throw new ConfigException("Folder '{0}' is not a virtual folder", new object[]
				{
					folder
				});
			}
			IFileSystemNode node = folder.Node;
			ConfigDataSet.NodeRow nodeRow = this.FindNodeRow(node.Identifier);
			if (nodeRow == null)
			{
				throw new ConfigException("Could not find '{0}'", new object[]
				{
					folder
				});
			}
			// A null owner is rejected below, so ownerId always has a value when it is assigned to
			// the row.
			System.Nullable<System.Guid> ownerId = default(System.Nullable<System.Guid>);
			if (owner != null)
			{
				// The user is looked up within the session's site, the same way CreateNodeRow does
				// it.
				Users.FtpUser user = this.server.UserManager.GetUser(this.sessionContext.Site, null, owner);
				if (user == null)
				{
					throw new ConfigException("Unknown user '{0}'", new object[]
					{
						owner
					});
				}
				ownerId = new System.Nullable<System.Guid>(user.UserID);
			}
			else
			{
				throw new ConfigException("No user provided", new object[0]);
			}
			nodeRow.OwnerID = ownerId.Value;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetFolderGroup(string path, string groupName)
		{
			VirtualFiles.VirtualFile folder = this.fileSystem.GetFile(this.sessionContext, path);
			if (!folder.IsVirtualFolder())
			{
				throw new ConfigException("Folder '{0}' is not a virtual folder", new object[]
				{
					folder
				});
			}
			IFileSystemNode node = folder.Node;
			ConfigDataSet.NodeRow nodeRow = this.FindNodeRow(node.Identifier);
			if (nodeRow == null)
			{
				throw new ConfigException("Could not find '{0}'", new object[]
				{
					folder
				});
			}
			System.Nullable<System.Guid> groupId = default(System.Nullable<System.Guid>);
			if (groupName != null)
			{
				// The group is looked up by name alone, unlike the user lookup, which also passes
				// the session's site.
				GroupItem group = this.server.UserManager.GetGroupByName(groupName);
				if (group == null)
				{
					throw new ConfigException("Unknown group '{0}'", new object[]
					{
						groupName
					});
				}
				groupId = new System.Nullable<System.Guid>(group.GroupID);
			}
			nodeRow.GroupID = groupId.Value;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetFolderPermissions(string path, string permissionSpec)
		{
			VirtualFiles.VirtualFile folder = this.fileSystem.GetFile(this.sessionContext, path);
			if (!folder.IsVirtualFolder())
			{
				throw new ConfigException("Folder '{0}' is not a virtual folder", new object[]
				{
					folder
				});
			}
			IFileSystemNode node = folder.Node;
			ConfigDataSet.NodeRow nodeRow = this.FindNodeRow(node.Identifier);
			if (nodeRow == null)
			{
				throw new ConfigException("Could not find '{0}'", new object[]
				{
					folder
				});
			}
			// The node's currently applied owner and group are copied onto the row, so they are
			// stored together with the new permission code.
			NodePermissions appliedPermissions = node.GetAppliedPermissions(this.sessionContext);
			nodeRow.OwnerID = appliedPermissions.OwnerID;
			nodeRow.GroupID = appliedPermissions.GroupID;
			// A spec made only of the digits 0–7, such as "750", is given to Permissions
			// unchanged. Anything else is read as comma-separated symbolic clauses. An empty spec
			// counts as octal because IsOctalPermissions finds no bad character.
			if (this.IsOctalPermissions(permissionSpec))
			{
				Permissions permissions = new Permissions(permissionSpec);
				nodeRow.Permissions = permissions.PermissionCode;
				return;
			}
			// Symbolic clauses start from the applied bits, and any class a clause does not name
			// keeps its current value.
			PermissionBits ownerBits = appliedPermissions.OwnerPermissionBits;
			PermissionBits groupBits = appliedPermissions.GroupPermissionBits;
			PermissionBits worldBits = appliedPermissions.WorldPermissionBits;
			string[] array = permissionSpec.Split(new char[]
			{
				','
			});
			// Each clause is a target letter, an action character and permission letters, applied
			// in order. For example, "u+w,o-rwx" adds write to the owner and clears all world
			// bits, and "g=r,g+w" leaves the group with read and write.
			foreach (string text in array)
			{
				char target = text[0];
				switch (target)
				{
				case 'g':
					groupBits = this.ApplyPermissionAction(groupBits, text[1], text.Substring(2));
					break;
				case 'o':
					worldBits = this.ApplyPermissionAction(worldBits, text[1], text.Substring(2));
					break;
				case 'u':
					ownerBits = this.ApplyPermissionAction(ownerBits, text[1], text.Substring(2));
					break;
				default:
					throw new ConfigException("Target must be one of u, g or o", new object[0]);
				}
			}
			// The three class masks are recombined into a single permission code for the row.
			Permissions permissions2 = new Permissions(ownerBits, groupBits, worldBits);
			nodeRow.Permissions = permissions2.PermissionCode;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private PermissionBits ApplyPermissionAction(PermissionBits bits, char action, string spec)
		{
			// The spec is parsed before the action is checked, so letters are read even when the
			// action turns out to be invalid.
			PermissionBits permissionBits = this.ParsePermissionBits(spec);
			if (action != '+')
			{
				if (action != '-')
				{
					if (action != '=')
					{
						throw new ConfigException("Action must be one of +,- or =", new object[0]);
					}
					bits = permissionBits;
				}
				else
				{
					// "-" clears only the named bits, so "u-w" on owner rwx leaves read and
					// execute.
					bits &= ~permissionBits;
				}
			}
			else
			{
				bits |= permissionBits;
			}
			return bits;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void ChangePermission(string path, string permissionSpec)
		{
			VirtualFiles.VirtualFile folder = this.fileSystem.GetFile(this.sessionContext, path);
			if (!folder.IsVirtualFolder())
			{
				throw new ConfigException("Folder '{0}' is not a virtual folder", new object[]
				{
					folder
				});
			}
			IFileSystemNode node = folder.Node;
			ConfigDataSet.NodeRow nodeRow = this.FindNodeRow(node.Identifier);
			if (nodeRow == null)
			{
				throw new ConfigException("Could not find '{0}'", new object[]
				{
					folder
				});
			}
			NodePermissions appliedPermissions = node.GetAppliedPermissions(this.sessionContext);
			PermissionBits permissionBits;
			// This method handles a single clause with the same target, action and letters format
			// as SetFolderPermissions, for example "g-w".
			char target = permissionSpec[0];
			if (target != 'g')
			{
				if (target != 'o')
				{
					if (target != 'u')
					{
						throw new ConfigException("Target must be one of u, g or o", new object[0]);
					}
					permissionBits = appliedPermissions.OwnerPermissionBits;
				}
				else
				{
					permissionBits = appliedPermissions.WorldPermissionBits;
				}
			}
			else
			{
				permissionBits = appliedPermissions.GroupPermissionBits;
			}
			// Only the current bits of the named class are changed; the other two classes come
			// from the applied permissions when the code is rebuilt below.
			PermissionBits permissionBitsFromString = this.ParsePermissionBits(permissionSpec.Substring(2));
			char action = permissionSpec[1];
			switch (action)
			{
			case '+':
				permissionBits |= permissionBitsFromString;
				break;
			case '-':
				permissionBits &= ~permissionBitsFromString;
				break;
			case '=':
				permissionBits = permissionBitsFromString;
				break;
			default:
				throw new ConfigException("Action must be one of +,- or =", new object[0]);
			}
			Permissions permissions = null;
			// The target is dispatched again to put the new bits in its slot. Unknown targets have
			// already thrown in the first switch.
			if (target != 'g')
			{
				if (target != 'o')
				{
					if (target != 'u')
					{
						throw new ConfigException("Target must be one of u, g or o", new object[0]);
					}
					permissions = new Permissions(permissionBits, appliedPermissions.GroupPermissionBits, appliedPermissions.WorldPermissionBits);
				}
				else
				{
					permissions = new Permissions(appliedPermissions.OwnerPermissionBits, appliedPermissions.GroupPermissionBits, permissionBits);
				}
			}
			else
			{
				permissions = new Permissions(appliedPermissions.OwnerPermissionBits, permissionBits, appliedPermissions.WorldPermissionBits);
			}
			nodeRow.Permissions = permissions.PermissionCode;
			// Here owner and group are copied after the permission code. SetFolderPermissions
			// copies them before, but the end state of the row is the same.
			nodeRow.OwnerID = appliedPermissions.OwnerID;
			nodeRow.GroupID = appliedPermissions.GroupID;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private PermissionBits ParsePermissionBits(string spec)
		{
			// ParsePermissionBits returns the combined masks for every letter present. Letters
			// other than r, w and x are ignored, so "rz" gives AllRead. Repeated letters have no
			// extra effect.
			PermissionBits permissionBits = PermissionBits.None;
			foreach (char c in spec)
			{
				if (c == 'r')
				{
					permissionBits |= PermissionBits.AllRead;
				}
				if (c == 'w')
				{
					permissionBits |= PermissionBits.AllWrite;
				}
				if (c == 'x')
				{
					permissionBits |= PermissionBits.AllExecute;
				}
			}
			return permissionBits;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool IsOctalPermissions(string spec)
		{
			// Each character is parsed as a separate number, so "755" gives true. Any digit above
			// 7 or any non-digit gives false, and a non-digit is caught through the parse
			// exception.
			foreach (char c in spec)
			{
				try
				{
					int num = int.Parse(c.ToString());
					if (num > 7)
					{
						return false;
					}
				}
				catch (Exception)
				{
					return false;
				}
			}
			return true;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void DeleteFolder(string path)
		{
			VirtualFiles.VirtualFile folder = this.fileSystem.GetFile(this.sessionContext, path);
			if (!folder.IsVirtualFolder())
			{
				throw new ConfigException("Folder '{0}' is not a virtual folder", new object[]
				{
					folder
				});
			}
			IFileSystemNode node = folder.Node;
			ConfigDataSet.NodeRow nodeRow = this.FindNodeRow(node.Identifier);
			if (nodeRow == null)
			{
				throw new ConfigException("Could not find '{0}'", new object[]
				{
					folder
				});
			}
			// Deletion is refused while any node row names this folder as its parent, so a tree
			// must be removed from the leaves upward.
			ConfigDataSet.NodeRow[] array = this.FindChildNodeRows(node.Identifier);
			if (array.Length > 0)
			{
				throw new ConfigException("Folder '{0}' has child folders", new object[]
				{
					folder
				});
			}
			// A folder that site users or sites still reference as their home or root cannot be
			// removed.
			ConfigDataSet.SiteUserRow[] relatedSiteUserRows = nodeRow.GetRelatedSiteUserRows(true);
			if (relatedSiteUserRows.Length > 0)
			{
				throw new ConfigException("Folder '{0}' (or one of its sub-folders) is a user home", new object[]
				{
					folder
				});
			}
			ConfigDataSet.SiteRow[] relatedSiteRows = nodeRow.GetRelatedSiteRows(true);
			if (relatedSiteRows.Length > 0)
			{
				throw new ConfigException("Folder '{0}' (or one of its sub-folders) is a site user root", new object[]
				{
					folder
				});
			}
			// Delete marks the row in the ConfigDataSet; nothing on disk is removed.
			nodeRow.Delete();
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private System.Nullable<System.Guid> GetParentNodeId(VirtualFiles.VirtualFile folder)
		{
			VirtualFiles.VirtualFile parent = folder.GetParent(this.sessionContext);
			// The parent must be a virtual folder, otherwise no row is created.
			if (!parent.IsVirtualFolder())
			{
				throw new ConfigException("Parent folder '{0}' does not exist", new object[]
				{
					parent
				});
			}
			System.Guid identifier = parent.Node.Identifier;
			// Top-level folders get no ParentNodeID. For "/docs" the parent is the root, so the
			// result is null; for "/docs/a" it is the node id of "/docs".
			if (identifier.Equals(this.server.GetVirtualFileSystem().RootNode.Identifier))
			{
				return default(System.Nullable<System.Guid>);
			}
			return new System.Nullable<System.Guid>(identifier);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CreateNodeRow(System.Guid nodeTypeId, System.Nullable<System.Guid> parentId, string name, string configuration, string owner, string groupName)
		{
			// Owner and group names are resolved before the row is built, so an unknown name
			// throws before anything is added to the table.
			System.Nullable<System.Guid> ownerId = default(System.Nullable<System.Guid>);
			if (owner != null)
			{
				Users.FtpUser user = this.server.UserManager.GetUser(this.sessionContext.Site, null, owner);
				if (user == null)
				{
					throw new ConfigException("Unknown user '{0}'", new object[]
					{
						owner
					});
				}
				ownerId = new System.Nullable<System.Guid>(user.UserID);
			}
			System.Nullable<System.Guid> groupId = default(System.Nullable<System.Guid>);
			if (groupName != null)
			{
				GroupItem group = this.server.UserManager.GetGroupByName(groupName);
				if (group == null)
				{
					throw new ConfigException("Unknown group '{0}'", new object[]
					{
						groupName
					});
				}
				groupId = new System.Nullable<System.Guid>(group.GroupID);
			}
			ConfigDataSet.NodeRow nodeRow = this.configData.Node.NewNodeRow();
			// Each new folder gets a fresh node id; the virtual file's own identifier is not
			// reused.
			nodeRow.NodeID = System.Guid.NewGuid();
			// The node type row is found by id in the NodeType table, which fixes the folder kind
			// the row records.
			nodeRow.NodeTypeRow = this.configData.NodeType.FindByNodeTypeID(nodeTypeId);
			if (parentId.HasValue)
			{
				nodeRow.ParentNodeID = parentId.Value;
			}
			nodeRow.Name = name;
			if (ownerId.HasValue)
			{
				nodeRow.OwnerID = ownerId.Value;
			}
			if (groupId.HasValue)
			{
				nodeRow.GroupID = groupId.Value;
			}
			if (configuration != null)
			{
				nodeRow.Configuration = configuration;
			}
			// New folders start with permission code "770" no matter which owner or group is
			// given.
			nodeRow.Permissions = "770";
			nodeRow.System = false;
			nodeRow.Hidden = false;
			// The row joins the Node table only here, after every field has been set.
			this.configData.Node.AddNodeRow(nodeRow);
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private ConfigDataSet.NodeRow FindNodeRow(System.Guid nodeId)
		{
			// DataTable.Select filters on the GUID's string form. The first match is returned, or
			// null if there is none.
			string filterExpression = string.Format("NodeID='{0}'", nodeId);
			ConfigDataSet.NodeRow[] array = (ConfigDataSet.NodeRow[])this.configData.Node.Select(filterExpression);
			if (array.Length <= 0)
			{
				return null;
			}
			return array[0];
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private ConfigDataSet.NodeRow[] FindChildNodeRows(System.Guid parentId)
		{
			// Rows whose ParentNodeID equals the given id are returned, and the array is empty
			// when there are none.
			string filterExpression = string.Format("ParentNodeID='{0}'", parentId);
			return (ConfigDataSet.NodeRow[])this.configData.Node.Select(filterExpression);
		}
		
		private static Logger log;
		
		private Server server;
		
		/// <summary>
		/// The session context decides how paths resolve and which site is used for user lookups.
		/// </summary>
		private SessionContracts.ISessionContext sessionContext;
		
		/// <summary>
		/// The server's configuration dataset, which holds all the node rows these methods add,
		/// edit and delete.
		/// </summary>
		private ConfigDataSet configData;
		
		private Transports.VirtualFileSystem fileSystem;
	}
}
