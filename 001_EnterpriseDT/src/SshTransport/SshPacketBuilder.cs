using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Net.Ssh.Tallelio.SSHCV2;

namespace Ssh.Packets
{
	/// <summary>
	/// Builds the payload of an SSH message: the message number, then its fields.
	/// </summary>
	internal class SshPacketBuilder : SshDataWriter
	{
		public void WritePacketType(PacketType type)
		{
			WriteByte((byte)type);
		}

		/// <summary>
		/// Writes a key or signature blob as a string.
		/// </summary>
		public void WriteBlob(byte[] blob)
		{
			WriteString(blob);
		}

		/// <summary>
		/// Writes bytes as a string (length first).
		/// </summary>
		public void WriteBytes(byte[] data)
		{
			WriteString(data);
		}
	}
}
