namespace Util
{
	using System.Text;

	/// <summary>
	/// Formats names for display.
	/// </summary>
	internal static class InputFilter
	{
		/// <summary>
		/// An enumeration value's name with a space before each word after the first, e.g.
		/// "StartPending" becomes "Start Pending".
		/// </summary>
		internal static string GetFormattedEnumName(string name)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < name.Length; i++)
			{
				if (i > 0 && char.IsUpper(name[i]) && char.IsLower(name[i - 1]))
					sb.Append(' ');
				sb.Append(name[i]);
			}
			return sb.ToString();
		}
	}
}
