using System.Text;

/// <summary>
/// Hex text of bytes for the packet trace.
/// </summary>
internal class HexConverter
{
	internal static string ToHex(byte[] data)
	{
		StringBuilder text = new StringBuilder(data.Length * 3);
		for (int i = 0; i < data.Length; i++)
		{
			if (i > 0)
				text.Append(i % 16 == 0 ? '\n' : ' ');
			text.Append(data[i].ToString("X2"));
		}
		return text.ToString();
	}
}
