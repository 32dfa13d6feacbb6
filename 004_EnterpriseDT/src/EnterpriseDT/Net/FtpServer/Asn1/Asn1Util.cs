using System;
using System.Text;

namespace EnterpriseDT.Net.FtpServer.Asn1
{
	public static class Asn1Util
	{
		/// <summary>
		/// The content of a DER INTEGER for an unsigned big-endian number: a leading zero byte
		/// keeps a number whose high bit is set positive.
		/// </summary>
		public static byte[] MakeIntegerValue(byte[] unsigned)
		{
			if (unsigned.Length == 0 || unsigned[0] < 0x80)
				return (byte[])unsigned.Clone();
			byte[] value = new byte[unsigned.Length + 1];
			Buffer.BlockCopy(unsigned, 0, value, 1, unsigned.Length);
			return value;
		}

		/// <summary>
		/// PEM text: the data in Base64 lines of 64 characters between BEGIN and END lines that
		/// carry the title.
		/// </summary>
		public static string BytesToPem(byte[] data, string title)
		{
			string base64 = Convert.ToBase64String(data);
			StringBuilder pem = new StringBuilder("-----BEGIN " + title + "-----\n");
			for (int i = 0; i < base64.Length; i += 64)
				pem.Append(base64, i, Math.Min(64, base64.Length - i)).Append('\n');
			return pem.Append("-----END " + title + "-----\n").ToString();
		}
	}
}
