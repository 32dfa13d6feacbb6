/*
 * Lazily builds the hand cursor from an embedded resource on first use and caches it in a static
 * field, so later reads reuse the same Cursor.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;

namespace CursorResources
{
	/// <summary>
	/// Loads cursors from embedded resources.
	/// </summary>
	internal class Cursors2
	{
		private static Cursor handCursor = null;
		
		public static Cursor HandCursor
		{
			get
			{
				if (handCursor == null) {
					
					handCursor = loadCursor("hand.cur");
				}
				return handCursor;
			}
		}
		
		private static Cursor loadCursor(string strCursorFile)
		{
			Stream oStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(GetResourceName(strCursorFile));
			Cursor oCursor = new System.Windows.Forms.Cursor(oStream);
			return oCursor;
		}

		private static string GetResourceName(string strEndsWith)
		{
			foreach (string strResource in Assembly.GetExecutingAssembly().GetManifestResourceNames())
			{
				// Matching is by suffix, so the first manifest name ending in the file name wins,
				// whatever namespace prefix comes before "hand.cur".
				if (strResource.EndsWith(strEndsWith))
				{
					return strResource;
				}
			}
			throw new ArgumentException("Cannot find cursor " + strEndsWith);
		}
	}
}
