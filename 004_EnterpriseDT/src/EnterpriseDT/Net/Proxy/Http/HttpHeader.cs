using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace EnterpriseDT.Net.Proxy.Http
{
	/// <summary>
	/// The head of an HTTP message as a proxy connection exchanges it: the first line (request
	/// or status line), then "Name: value" fields, then an empty line.
	/// </summary>
	public class HttpHeader
	{
		protected string begin;
		private List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		/// <summary>The first line: the request line or the status line.</summary>
		public string GetHeaderBegin()
		{
			return begin;
		}

		/// <summary>Sets a field, replacing any field of the same name.</summary>
		public void SetHeaderField(string name, string value)
		{
			fields.RemoveAll(f => string.Equals(f.Key, name, StringComparison.OrdinalIgnoreCase));
			fields.Add(new KeyValuePair<string, string>(name, value));
		}

		/// <summary>The value of a field, or null.</summary>
		public string GetHeaderField(string name)
		{
			foreach (KeyValuePair<string, string> field in fields)
			{
				if (string.Equals(field.Key, name, StringComparison.OrdinalIgnoreCase))
					return field.Value;
			}
			return null;
		}

		/// <summary>The status code of a status line ("HTTP/1.1 200 OK" gives 200); -1 if none.</summary>
		public int GetStatusCode()
		{
			string[] parts = begin == null ? new string[0] : begin.Split(' ');
			int code;
			return parts.Length > 1 && int.TryParse(parts[1], out code) ? code : -1;
		}

		protected static string Base64Encode(string text)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
		}

		public override string ToString()
		{
			StringBuilder text = new StringBuilder(begin).Append("\r\n");
			foreach (KeyValuePair<string, string> field in fields)
				text.Append(field.Key).Append(": ").Append(field.Value).Append("\r\n");
			return text.Append("\r\n").ToString();
		}

		public byte[] ToByteArray()
		{
			return Encoding.ASCII.GetBytes(ToString());
		}

		/// <summary>
		/// Reads a head from a socket, byte by byte so that nothing after it is taken.
		/// </summary>
		public static HttpHeader Read(BaseSocket socket)
		{
			HttpHeader header = new HttpHeader();
			byte[] one = new byte[1];
			MemoryStream line = new MemoryStream();
			while (true)
			{
				if (socket.Receive(one) <= 0)
					throw new IOException("The proxy closed the connection");
				if (one[0] != '\n')
				{
					if (one[0] != '\r')
						line.WriteByte(one[0]);
					if (line.Length > 8192)
						throw new IOException("The proxy's answer is too long");
					continue;
				}
				string text = Encoding.ASCII.GetString(line.ToArray());
				line.SetLength(0);
				if (header.begin == null)
					header.begin = text;
				else if (text.Length == 0)
					return header;
				else if (text.IndexOf(':') > 0)
					header.SetHeaderField(text.Substring(0, text.IndexOf(':')).Trim(), text.Substring(text.IndexOf(':') + 1).Trim());
			}
		}
	}
}
