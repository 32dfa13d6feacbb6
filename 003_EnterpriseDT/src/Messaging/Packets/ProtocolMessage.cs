/*
 * Holds one framed message and converts it to and from a five-byte header followed by its payload.
 * The header is the content type byte, two version bytes, and a big-endian 16-bit payload length.
 */
using System;
using Switches2;
using Tokens;

namespace Messaging.Packets {
	internal class ProtocolMessage {

		public Switch MessageType;
		public TokenType ContentType;
		public ProtocolVersion Version;

		public ushort Length;
		public byte[] Payload;

		public ProtocolMessage(Switch messageType, TokenType contentType, ProtocolVersion version, byte[] bytes) {
			MessageType = messageType;
			ContentType = contentType;
			Version = version;
			if (bytes != null)
				Payload = bytes;
			else
				Payload = new byte[0];
			// The cast keeps only the low 16 bits, so a payload of 65536 bytes records a length of
			// 0.
			Length = (ushort) Payload.Length;
		}		

		public ProtocolMessage(byte[] bytes, int offset) {
			if (bytes == null)
				throw new ArgumentNullException();
			// Only the offset is range-checked; a buffer too short for the header or the stated
			// length makes the indexing or BlockCopy throw.
			if (offset < 0 || offset >= bytes.Length)
				throw new ArgumentException();
			// The message type is not part of the wire format, so parsed messages always get
			// Switch.Enabled.
			MessageType = Switch.Enabled;
			ContentType = (TokenType) bytes[offset];
			Version = new ProtocolVersion(bytes[offset + 1], bytes[offset + 2]);
			
			Length = (ushort) (bytes[offset + 3] * 256 + bytes[offset + 4]);

			Payload = new byte[Length];
			Buffer.BlockCopy(bytes, offset + 5, Payload, 0, Length);

		}
		
		public byte[] ToBytes() {
			byte[] bytes = new byte[Payload.Length + 5];

			bytes[0] = (byte) ContentType;
			bytes[1] = Version.Y6gnrrq2U;
			bytes[2] = Version.wSAPRYhGf;
			// Written from Length, not Payload.Length; a length of 300 gives the bytes 1 and 44.
			bytes[3] = (byte) (Length / 256);
			bytes[4] = (byte) (Length % 256);
			Buffer.BlockCopy(Payload, 0, bytes, 5, Payload.Length);
			return bytes;
		}
	}
}
