/*
 * Holds a fixed byte table and writes a string as lines of at most 70 characters, optionally
 * ending each non-final line with a backslash.
 */
using System.IO;

namespace PemEncoding
{
	internal class PemWriter
	{
		internal static readonly byte[] DigestInfoPrefix;

		static PemWriter()
		{
			byte[] array = new byte[] { 48, 33, 48, 9, 6, 5, 43, 14, 3, 2, 26, 5, 0, 4, 20 };
			PemWriter.DigestInfoPrefix = array;
		}

		internal static void WriteBase64Lines(StreamWriter sw, string ex, bool is_brpt)
		{
			char[] charArray = ex.ToCharArray();
			for (int i = 0; i < charArray.Length; i += 70)
			{
				if (70 >= charArray.Length - i)
				{
					sw.WriteLine(charArray, i, charArray.Length - i);
				}
				else if (is_brpt)
				{
					sw.Write(charArray, i, 69);
					sw.WriteLine('\\');
					// Steps back one so the next chunk starts 69 characters on, matching the 69
					// written before the backslash.
					i--;
				}
				else
				{
					sw.WriteLine(charArray, i, 70);
				}
			}
		}
	}
}
