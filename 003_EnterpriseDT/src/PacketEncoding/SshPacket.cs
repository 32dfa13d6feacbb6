using System;
using Commands;

namespace PacketEncoding
{
	/// <summary>
	/// A typed payload written with a one byte type and a three byte length
	/// </summary>
	internal class SshPacket
	{
		public CommandCode PacketType;
		public byte[] payload;

		public SshPacket(CommandCode type, byte[] bytes)
		{
			PacketType = type;
			payload = bytes;
		}

		/// <summary>
		/// Output is the type byte followed by a three-byte big-endian length, then the payload.
		/// For example, a length of 70000 becomes bytes 1, 17, 112.
		/// </summary>
		public byte[] ToBytes()
		{
			// A null payload throws here, before any bytes are built.
			int length = payload.Length;
			byte[] packet = new byte[length + 4];
			packet[0] = (byte)PacketType;
			// Only lengths below 16777216 fit in the three length bytes.
			packet[1] = (byte)(length / 65536);
			packet[2] = (byte)(length % 65536 / 256);
			packet[3] = (byte)(length % 256);
			Buffer.BlockCopy(payload, 0, packet, 4, length);
			return packet;
		}
	}
}
