/*
 * Joins the string forms of the items, putting the separator only between them.
 */
using System.Text;
using System.Collections.Generic;

namespace App.Text
{
	class ListJoiner
	{
		internal static string JoinItems<T>( List<T> items, string separator)
		{
			StringBuilder stringBuilder;
			stringBuilder = new StringBuilder();
			foreach (T item in items)
			{
				// An empty output buffer marks the first item, so no separator goes in front of
				// it; an empty list returns "".
				if (stringBuilder.Length > 0)
				{
					stringBuilder.Append(separator);
				}
				stringBuilder.Append(item.ToString());
			}
			return stringBuilder.ToString();
		}
	}
}
