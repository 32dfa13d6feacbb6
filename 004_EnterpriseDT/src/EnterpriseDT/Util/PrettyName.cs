#region Using directives

using System;
using System.Text;
using log4net;

#endregion

namespace EnterpriseDT.Util
{

	/// <summary>
	/// Allows 'pretty' names to be generated for objects. Includes a mechanism
	/// for converting between pretty and 'variable-like' strings by adding spaces
	/// in the appropriate locations to separate words.
	/// </summary>
	public class PrettyName
	{
		#region Public Methods

		/// <summary>
		/// Returns a pretty name from a name in which upper and lower cases, digits
		/// and underscores indicate the start of a new word. New space delimiters
		/// are inserted at these points. 
		/// Note that certain formats are allowed for the rawName:
		/// <list type="bullet">
		/// <item>Canonical names, where a space is inserted before an upper case letter
		/// that follows a lower case letter, and before the first digit of a sequence
		/// of digits. The case of the characters is unchanged.
		/// <p>
		/// For example, GetPrettyName("getMyHTMLText") will return "get My HTMLText".
		/// </p></item>
		/// <item>Names consisting only of upper case letters, digits and underscores,
		/// where underscore ('_') characters are replaced by spaces and upper case
		/// letters following another upper case letter are made lower case.
		/// <p>
		/// For example, GetPrettyName("GET_MY_HTML_TEXT") will return "Get My Html Text".
		/// </p></item>
		/// </list>
		/// The first character is always kept as it is.
		/// </summary>
		/// <param name="rawName">the 'raw' name from which the pretty name is generated</param>
		/// <returns>A pretty name such as "Get Customer By ID"</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetPrettyName(string rawName)
		{
			return GetPrettyName(rawName,false);
		}
	
		/// <summary>
		/// Returns a pretty name from a name in which upper and lower cases, digits
		/// and underscores indicate the start of a new word. New space delimiters
		/// are inserted at these points. 
		/// Note that certain formats are allowed for the rawName:
		/// <list type="bullet">
		/// <item>Canonical names, where a space is inserted before an upper case letter
		/// that follows a lower case letter, and before the first digit of a sequence
		/// of digits. The case of the characters is unchanged.
		/// <p>
		/// For example, GetPrettyName("getMyHTMLText") will return "get My HTMLText".
		/// </p></item>
		/// <item>Names consisting only of upper case letters, digits and underscores,
		/// where underscore ('_') characters are replaced by spaces and, unless
		/// allowConsecutiveCaps is set, upper case letters following another upper
		/// case letter are made lower case.
		/// <p>
		/// For example, GetPrettyName("GET_MY_HTML_TEXT") will return "Get My Html Text".
		/// </p></item>
		/// </list>
		/// The first character is always kept as it is.
		/// </summary>
		/// <param name="rawName">the 'raw' name from which the pretty name is generated</param>
		/// <param name="allowConsecutiveCaps">specifies that two consecutive upper case characters
		/// should not be replaced with an upper case followed by a lower case character.</param>
		/// <returns>A pretty name such as "Get Customer By ID"</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetPrettyName(string rawName, bool allowConsecutiveCaps)
		{
			// A null rawName throws here on Length. The empty check must come before rawName[0] is
			// read.
			if (rawName.Length == 0)
			{
				return "";
			}

			StringBuilder sb = new StringBuilder();

			// First character is kept as it is
			sb.Append(rawName[0]);

			// The whole name is tested, including the first character. A name of only digits or
			// underscores also takes this branch, and so does "ABC1".
			if (AllUpperCaseAndUnderscores(rawName))
			{
				// An upper-cased name: underscores are replaced with spaces and,
				// unless consecutive caps are allowed, an upper case letter following
				// another upper case letter is made lower case
				for (int n = 1; n < rawName.Length; n++)
				{
					// The caps test runs before the underscore test but can never match an
					// underscore. With allowConsecutiveCaps false, "GET_MY_HTML_TEXT" gives "Get
					// My Html Text"; with it true, it gives "GET MY HTML TEXT". A letter after a
					// digit or underscore keeps its case.
					if (!allowConsecutiveCaps && char.IsUpper(rawName[n-1]) && char.IsUpper(rawName[n])) 
					{
						sb.Append(char.ToLower(rawName[n]));
					}
					else if (rawName[n] == '_')
					{
						sb.Append(' ');
					}
					else
					{
						sb.Append(rawName[n]);
					}
				}
			} 
			else 
			{
				// We don't add a space between two digits.
				// We don't add a space before a digit that is the last character
				for (int n = 1; n < rawName.Length; n++)
				{
					// A space goes only between a lower case letter and an upper case one, so a
					// run of capitals stays joined: "getMyHTMLText" gives "get My HTMLText".
					// Underscores are copied unchanged in this branch.
					if (char.IsLower(rawName[n-1]) && char.IsUpper(rawName[n]))
					{
						// This is a boundary between two words - add a space
						sb.Append(' ');
					}		
					// add a space only before the first digit of a sequence of digits
					else if (n < rawName.Length - 1 && !char.IsDigit(rawName[n-1]) && char.IsDigit(rawName[n]))  
					{
						// A digit gets a leading space only if it starts a run of digits and is
						// not the last character. So "item23" gives "item 23", while "item2" stays
						// "item2". Nothing is inserted after the digits, so "Page2Of" gives "Page
						// 2Of".
						sb.Append(' ');
					}		
						
					sb.Append(rawName[n]);
				}				
			}
		
			return sb.ToString();
		}

		/// <summary>
		/// returns true iff the string contains only upper case characters and
		/// digits and underscores
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool AllUpperCaseAndUnderscores(string a)
		{
			foreach (char c in a)
			{
				if (!char.IsUpper(c) && !char.IsDigit(c) && c != '_')
				{
					return false;
				}
			}

			return true;

		}

		/// <summary>
		/// Strips all occurrances of the given reserved characters from the raw name. This 
		/// allows things like UNIQUEID_KEY to be converted to UNIQUEIDKEY
		/// </summary>
		/// <param name="rawName">input raw text</param>
		/// <param name="reservedChars">a string consisting of all of the characters that are to be removed</param>
		/// <returns>a string with the reserved chars removed</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string RemoveReservedChars(string rawName, string reservedChars)
		{
			// Every occurrence is removed, so RemoveReservedChars("UNIQUEID_KEY", "_") gives
			// "UNIQUEIDKEY". A null rawName throws, and a null reservedChars throws once any
			// character is tested.
			StringBuilder b = new StringBuilder();

			foreach(char c in rawName)
			{
				if (reservedChars.IndexOf(c.ToString()) < 0)
				{
					b.Append(c);
				}
			}
   
			return b.ToString();
		}

		/// <summary>
		/// Strips all non-alphanumeric characters from a string
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string RemoveNonAlphaNumChars(string rawName)
		{
			return RemoveNonAlphaNumChars(rawName, "");
		}

		/// <summary>
		/// Strips all non-alphanumeric characters from a string. An additional string
		/// of characters to be allowed may be specified into which the inputted
		/// raw name will be compared
		/// </summary>
		/// <param name="rawName">input raw text</param>
		/// <param name="additionalAllowedChars">characters additional to letters and digits that are allowed</param>
		/// <returns>rawname, with all characters other than letters, digits and the additional characters stripped out</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string RemoveNonAlphaNumChars(string rawName, string additionalAllowedChars)
		{
			StringBuilder b = new StringBuilder();

			foreach(char c in rawName)
			{
				// char.IsLetterOrDigit is Unicode-aware, so accented and non-Latin letters and
				// digits are kept. RemoveNonAlphaNumChars("a-b_c", "_") gives "ab_c".
				if (char.IsLetterOrDigit(c) || additionalAllowedChars.IndexOf(c.ToString()) >= 0)
				{
					b.Append(c);
				}
			}
   
			return b.ToString();
		}

		#endregion

	}
}
