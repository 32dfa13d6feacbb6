using System.Collections.Generic;

namespace EnterpriseDT.Net.FtpServer.Asn1
{
	/// <summary>
	/// Encodes object identifiers as the content of a DER OBJECT IDENTIFIER.
	/// </summary>
	public class Oid
	{
		/// <summary>
		/// "1.2.840.113549.1.1.1" gives 2A 86 48 86 F7 0D 01 01 01: the first two arcs in one
		/// byte, each further arc in base 128 with the high bit set on all but its last byte.
		/// </summary>
		public byte[] Encode(string oid)
		{
			string[] parts = oid.Split('.');
			List<byte> content = new List<byte>();
			content.Add((byte)(int.Parse(parts[0]) * 40 + int.Parse(parts[1])));
			for (int i = 2; i < parts.Length; i++)
			{
				long arc = long.Parse(parts[i]);
				List<byte> digits = new List<byte>();
				do
				{
					digits.Insert(0, (byte)((arc & 0x7F) | (digits.Count > 0 ? 0x80 : 0)));
					arc >>= 7;
				}
				while (arc > 0);
				content.AddRange(digits);
			}
			return content.ToArray();
		}
	}
}
