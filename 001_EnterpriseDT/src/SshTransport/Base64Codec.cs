using System;
using System.Text;

/// <summary>
/// Base64 of key text and key blobs. Decode ignores line breaks and other white space.
/// </summary>
internal class Base64Codec
{
	internal static byte[] Encode(byte[] data)
	{
		return Encoding.ASCII.GetBytes(Convert.ToBase64String(data));
	}

	internal static byte[] Decode(byte[] text)
	{
		return Decode(Encoding.ASCII.GetString(text));
	}

	internal static byte[] Decode(string text)
	{
		StringBuilder clean = new StringBuilder(text.Length);
		foreach (char c in text)
		{
			if (!char.IsWhiteSpace(c))
				clean.Append(c);
		}
		return Convert.FromBase64String(clean.ToString());
	}
}
