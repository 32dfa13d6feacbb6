using System;
using System.Text;

namespace Codecs
{
	/// <summary>
	/// Turns key bytes into Base64 text (as ASCII bytes) for saved settings, and back.
	/// </summary>
	internal class KeyBlobDecoder
	{
		/// <summary>The Base64 text of the bytes, as ASCII bytes.</summary>
		internal static byte[] Encode(byte[] bytes)
		{
			return Encoding.ASCII.GetBytes(Convert.ToBase64String(bytes));
		}

		/// <summary>The bytes of Base64 text given as ASCII bytes.</summary>
		internal static byte[] Decode(byte[] text)
		{
			return Convert.FromBase64String(Encoding.ASCII.GetString(text));
		}
	}
}
