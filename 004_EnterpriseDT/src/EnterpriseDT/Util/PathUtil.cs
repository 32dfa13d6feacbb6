using System;

namespace EnterpriseDT.Util
{
	/// <summary>
	/// Helpers for the '/'-separated paths of FTP servers and of the virtual file system.
	/// </summary>
	public class PathUtil
	{
		/// <summary>Separator of remote and virtual paths.</summary>
		public const char SeparatorChar = '/';

		/// <summary>Separator of Windows paths.</summary>
		public const char WindowsSeparatorChar = '\\';

		/// <summary>
		/// Joins two paths with one separator. An absolute second path replaces the first, and an
		/// empty one leaves the first unchanged.
		/// </summary>
		public static string Combine(string path1, string path2)
		{
			if (path2 == null || path2.Length == 0)
				return path1;
			if (path1 == null || path1.Length == 0 || IsAbsolute(path2))
				return path2;
			return EnsureTrailingSeparator(path1) + path2.TrimStart(SeparatorChar);
		}

		/// <summary>True if the path starts at the root.</summary>
		public static bool IsAbsolute(string path)
		{
			return path != null && path.Length > 0 && (path[0] == SeparatorChar || path[0] == WindowsSeparatorChar);
		}

		/// <summary>True if the path does not start at the root.</summary>
		public static bool IsRelative(string path)
		{
			return !IsAbsolute(path);
		}

		/// <summary>Appends a '/' unless the path already ends with one.</summary>
		public static string EnsureTrailingSeparator(string path)
		{
			return EnsureTrailingSeparator(SeparatorChar, path);
		}

		/// <summary>Appends the separator unless the path already ends with it.</summary>
		public static string EnsureTrailingSeparator(char separator, string path)
		{
			if (path == null || path.Length == 0)
				return separator.ToString();
			return path[path.Length - 1] == separator ? path : path + separator;
		}

		/// <summary>The part after the last '/' (the whole path if there is none).</summary>
		public static string GetFileName(string path)
		{
			return GetFileName(SeparatorChar, path);
		}

		/// <summary>The part after the last separator (the whole path if there is none).</summary>
		public static string GetFileName(char separator, string path)
		{
			if (path == null)
				return null;
			return path.Substring(path.LastIndexOf(separator) + 1);
		}

		/// <summary>
		/// The part before the last '/': "/a/b.txt" gives "/a" and "/b.txt" gives "/"; a path
		/// without a '/', such as "b.txt", is given back unchanged.
		/// </summary>
		public static string GetFolderPath(string path)
		{
			if (path == null)
				return null;
			int i = path.LastIndexOf(SeparatorChar);
			if (i < 0)
				return path;
			return i == 0 ? SeparatorChar.ToString() : path.Substring(0, i);
		}

		/// <summary>The extension of the file name with its dot, or "" if it has none.</summary>
		public static string GetExtension(string path)
		{
			string name = GetFileName(path);
			if (name == null)
				return null;
			int i = name.LastIndexOf('.');
			return i < 0 ? "" : name.Substring(i);
		}

		/// <summary>The file name without its extension.</summary>
		public static string GetFileNameWithoutExtension(string path)
		{
			string name = GetFileName(path);
			if (name == null)
				return null;
			int i = name.LastIndexOf('.');
			return i < 0 ? name : name.Substring(0, i);
		}
	}
}
