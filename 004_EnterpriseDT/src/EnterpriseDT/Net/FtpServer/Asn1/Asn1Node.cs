using System.Collections.Generic;
using System.IO;

namespace EnterpriseDT.Net.FtpServer.Asn1
{
	/// <summary>
	/// A node that takes children.
	/// </summary>
	public interface IAsn1Node
	{
		void AddChild(Asn1Node child);
	}

	/// <summary>
	/// One DER-encoded value: its tag and either its content bytes or its children, which are
	/// encoded in the order they were added. A BIT STRING's content gets its leading count of
	/// unused bits (0) when it is saved.
	/// </summary>
	public class Asn1Node : IAsn1Node
	{
		private List<Asn1Node> children = new List<Asn1Node>();

		public byte Tag { get; set; }

		public byte[] Data { get; set; }

		public void AddChild(Asn1Node child)
		{
			children.Add(child);
		}

		/// <summary>
		/// Writes the node with its tag and definite length.
		/// </summary>
		public void SaveData(Stream output)
		{
			MemoryStream content = new MemoryStream();
			if (Tag == Asn1UniversalType.BIT_STRING)
				content.WriteByte(0);
			if (Data != null)
				content.Write(Data, 0, Data.Length);
			foreach (Asn1Node child in children)
				child.SaveData(content);
			output.WriteByte(Tag);
			WriteLength(output, (int)content.Length);
			content.WriteTo(output);
		}

		private static void WriteLength(Stream output, int length)
		{
			if (length < 128)
			{
				output.WriteByte((byte)length);
				return;
			}
			int bytes = 0;
			for (int rest = length; rest > 0; rest >>= 8)
				bytes++;
			output.WriteByte((byte)(128 | bytes));
			for (int i = bytes - 1; i >= 0; i--)
				output.WriteByte((byte)(length >> (8 * i)));
		}
	}
}
