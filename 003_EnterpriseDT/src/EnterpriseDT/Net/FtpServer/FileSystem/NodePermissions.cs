/*
 * Extends the three permission bit sets with an owner and a group identifier. Both constructors
 * reject Guid.Empty for either one, so any instance carries a non-empty owner and group.
 */
using System;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	public class NodePermissions: Permissions
	{
		private Guid ownerID;
		private Guid groupID;

		public NodePermissions(PermissionBits ownerPermissions, PermissionBits groupPermissions, PermissionBits worldPermissions, Guid ownerID, Guid groupID)
			: base(ownerPermissions, groupPermissions, worldPermissions)
		{
			if (ownerID == System.Guid.Empty)
				throw new ArgumentNullException("ownerID");

			if (groupID == System.Guid.Empty)
				throw new ArgumentNullException("groupID");
			
			this.ownerID = ownerID;
			this.groupID = groupID;
		}

		/// <summary>
		/// Takes the stored text form of the bits. FileSystemNode rebuilds a node's permissions
		/// this way from the row's PermissionCode, OwnerID and GroupID columns.
		/// </summary>
		public NodePermissions(string code, Guid ownerID, Guid groupID)
			: base(code)
		{
			if (code == null)
				throw new ArgumentNullException("code");

			if (ownerID == System.Guid.Empty)
				throw new ArgumentNullException("ownerID");

			if (groupID == System.Guid.Empty)
				throw new ArgumentNullException("groupID");
			
			this.ownerID = ownerID;
			this.groupID = groupID;
		}

		public Guid OwnerID
		{
			get { return ownerID; }
		}

		public Guid GroupID
		{
			get { return groupID; }
		}
	}
}
