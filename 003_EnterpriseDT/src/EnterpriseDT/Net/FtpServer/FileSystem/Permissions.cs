/*
 * Holds owner, group and world PermissionBits and converts them between three forms: a Unix-style
 * digit code, a comma-separated hex code and an rwx listing string. PermissionCode writes the hex
 * form that the string constructor parses back, so a value stored as text round-trips.
 * GetEffectivePermissions merges the sets that apply to a user, and GetReadablePermission names
 * flags for messages.
 */
using System;
using System.Text;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	public class Permissions
	{
		/// <summary>
		/// ConvertIntToBits tests Flag4, Flag2 and Flag1 to read one digit of a Unix-style code.
		/// </summary>
		[Flags]
		private enum PermissionFlags
		{
			Flag256 = 256,
			Flag128 = 128,
			Flag64 = 64,
			Flag32 = 32,
			Flag16 = 16,
			Flag8 = 8,
			Flag4 = 4,
			Flag2 = 2,
			Flag1 = 1,
		}

		/// <summary>
		/// Shared preset instances. The owner gets All in each one, and the group gets None,
		/// AllRead or All. The world gets None in all three.
		/// </summary>
		private static readonly Permissions userOnly = new Permissions(PermissionBits.All, PermissionBits.None, PermissionBits.None);
		private static readonly Permissions groupRead = new Permissions(PermissionBits.All, PermissionBits.AllRead, PermissionBits.None);
		private static readonly Permissions groupFull = new Permissions(PermissionBits.All, PermissionBits.All, PermissionBits.None);

		protected PermissionBits ownerBits;
		protected PermissionBits groupBits;
		protected PermissionBits worldBits;

		public Permissions(string code)
		{
			// Deal with 4 character codes
			if (code.Length == 4)
				code = code.Substring(1);

			// Example: "0770" is cut to "770", so owner and group each get AllRead, AllWrite and
			// AllExecute and the world gets None. Each char is passed as its character code, whose
			// low three bits match the digit for 0 through 7.
			if (code.Length == 3)
			{
				ownerBits = ConvertIntToBits(code[0]);
				groupBits = ConvertIntToBits(code[1]);
				worldBits = ConvertIntToBits(code[2]);
			}
			else
			{
				// Any other length must be the form PermissionCode writes: three hex numbers
				// separated by commas. A wrong part count throws ArgumentException, and a part
				// that is not hex fails in Convert.ToInt32.
				string[] parts = code.Split(',');
				if (parts.Length != 3)
					throw new ArgumentException("Permission-code must contain 3 parts separated by commas", code);

				ownerBits = (PermissionBits) Convert.ToInt32(parts[0], 16);
				groupBits = (PermissionBits) Convert.ToInt32(parts[1], 16);
				worldBits = (PermissionBits) Convert.ToInt32(parts[2], 16);
			}
		}

		public Permissions(PermissionBits ownerBits, PermissionBits groupBits, PermissionBits worldBits)
		{
			this.ownerBits = ownerBits;
			this.groupBits = groupBits;
			this.worldBits = worldBits;
		}

		public static Permissions UserOnly
		{
			get { return userOnly; }
		}

		public static Permissions GroupRead
		{
			get { return groupRead; }
		}

		public static Permissions GroupFull
		{
			get { return groupFull; }
		}


		/// <summary>
		/// Maps an octal digit's read, write and execute bits to the broad AllRead, AllWrite and
		/// AllExecute groups. Other bits of val are ignored.
		/// </summary>
		PermissionBits ConvertIntToBits(int val)
		{
			PermissionBits ret = PermissionBits.None;

			if ((val & (int) PermissionFlags.Flag4) != 0)
				ret |= PermissionBits.AllRead;
			if ((val & (int) PermissionFlags.Flag2) != 0)
				ret |= PermissionBits.AllWrite;
			if ((val & (int) PermissionFlags.Flag1) != 0)
				ret |= PermissionBits.AllExecute;

			return ret;
		}

		public string GetUnixPermissionString(bool isFolder)
		{
			return ConvertBitsToString(ownerBits, isFolder)
				+ ConvertBitsToString(groupBits, isFolder)
				+ ConvertBitsToString(worldBits, isFolder);
		}

		/// <summary>
		/// Builds three characters for one set. Folders use DirList, DirDelete and DirChange for r,
		/// w and x, while files use FileRead, FileWrite and FileExecute, so the same bits can list
		/// differently for a file and a folder.
		/// </summary>
		private string ConvertBitsToString(PermissionBits bits, bool isFolder)
		{
			string ret = "";

			if (isFolder)
				ret += (bits & PermissionBits.DirList) != 0 ? "r" : "-";
			else
				ret += (bits & PermissionBits.FileRead) != 0 ? "r" : "-";
			
			if (isFolder)
				ret += (bits & PermissionBits.DirDelete) != 0 ? "w" : "-";
			else
				ret += (bits & PermissionBits.FileWrite) != 0 ? "w" : "-";
			
			if (isFolder)
				ret += (bits & PermissionBits.DirChange) != 0 ? "x" : "-";
			else
				ret += (bits & PermissionBits.FileExecute) != 0 ? "x" : "-";
			
			return ret;
		}

		public string PermissionCode
		{
			get { return string.Format("{0},{1},{2}", Convert.ToString((int) ownerBits, 16), Convert.ToString((int) groupBits, 16), Convert.ToString((int) worldBits, 16)); }
		}

		public PermissionBits OwnerPermissionBits
		{
			get { return ownerBits; }
		}

		public PermissionBits GroupPermissionBits
		{
			get { return groupBits; }
		}

		public PermissionBits WorldPermissionBits
		{
			get { return worldBits; }
		}

		/// <summary>
		/// Gets the resultant permission set of the current permissions for a user
		/// </summary>
		public EffectivePermissions GetEffectivePermissions(bool isOwner, bool isInGroup)
		{
			// Starts from the world bits and ORs in the group and owner bits as they apply. An
			// owner who is also in the group gets the union of all three sets.
			PermissionBits currentBits = worldBits;

			if (isInGroup)
				currentBits |= groupBits;

			if (isOwner)
				currentBits |= ownerBits;

			return new EffectivePermissions(currentBits);
		}

		public override bool Equals(object obj)
		{
			if (!(obj is Permissions))
				return false;

			Permissions model = (Permissions) obj;

			// Compares only the three bit sets, so NodePermissions with different owner or group
			// IDs but equal bits are equal.
			return this.OwnerPermissionBits == model.OwnerPermissionBits
				&& this.GroupPermissionBits == model.GroupPermissionBits
				&& this.WorldPermissionBits == model.WorldPermissionBits;
		}

		public static string GetReadablePermission(PermissionBits permissions)
		{
			StringBuilder sb = new StringBuilder();
			// Tests every defined PermissionBits value except None and adds a name for each value
			// whose bits are all present in permissions. Combined values reach the switch too, but
			// the switch names only the single flags it lists.
			foreach (PermissionBits pb in Enum.GetValues(typeof(PermissionBits)))
			{
				if (pb != PermissionBits.None && (permissions & pb) == pb)
				{
					if (sb.Length > 0)
						sb.Append(", ");

					switch (pb)
					{
						case PermissionBits.None:
							break;
						case PermissionBits.FileRead:
							sb.Append("file-read");
							break;
						case PermissionBits.FileWrite:
							sb.Append("file-write");
							break;
						case PermissionBits.FileRead | PermissionBits.FileWrite:
							break;
						case PermissionBits.FileAppend:
							sb.Append("file-append");
							break;
						case PermissionBits.FileRead | PermissionBits.FileAppend:
							break;
						case PermissionBits.FileWrite | PermissionBits.FileAppend:
							break;
						case PermissionBits.FileRead | PermissionBits.FileWrite | PermissionBits.FileAppend:
							break;
						case PermissionBits.FileRename:
							sb.Append("file-rename");
							break;
						case PermissionBits.FileDelete:
							sb.Append("file-delete");
							break;
						case PermissionBits.FileExecute:
							sb.Append("file-execute");
							break;
						case PermissionBits.DirList:
							sb.Append("folder-list");
							break;
						case PermissionBits.DirChange:
							sb.Append("folder-change");
							break;
						case PermissionBits.DirCreate:
							sb.Append("folder-creation");
							break;
						case PermissionBits.DirRename:
							sb.Append("folder-rename");
							break;
						case PermissionBits.DirDelete:
							sb.Append("folder-delete");
							break;
						default:
							break;
					}
				}
			}

			return sb.ToString();
		}

		public override string ToString()
		{
			return PermissionCode;
		}
	}
}
