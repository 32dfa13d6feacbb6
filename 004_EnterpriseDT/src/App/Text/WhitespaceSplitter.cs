using System;
using System.Collections;

namespace App.Text
{
	/// <summary>
	/// Collection of string utility functions
	/// </summary>
	internal class WhitespaceSplitter
	{
		/// <summary>
		/// Splits the string buffer supplied at whitespace boundaries 
		/// and returns an array of tokens.
		/// </summary>
		/// <param name="sb">string to split</param>
		/// <returns>array of words</returns>
		public static string[] SplitWords(string sb)
		{
			// Splitting with a null separator breaks at every whitespace character, leaving empty
			// strings wherever whitespace runs together.
			ArrayList list = new ArrayList(sb.Split(null));
			// Going backwards keeps the remaining indexes valid while empty items are removed.
			for (int i=list.Count-1; i >= 0; i--)
			{
				if (((string)list[i]).Trim().Length == 0)
					list.RemoveAt(i);
			}
			return (string[])list.ToArray(typeof(string));		
		}
	}
}
