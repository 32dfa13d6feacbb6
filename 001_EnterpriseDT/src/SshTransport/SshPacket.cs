using System;
using System.Security.Cryptography;
using BlockCiphers;

namespace Ssh.Packets
{
	/// <summary>
	/// One binary packet of the SSH transport (RFC 4253 section 6): packet length, padding
	/// length, payload, random padding, then the MAC of the sequence number and the unencrypted
	/// packet.
	/// </summary>
	internal class SshPacket : IDisposable
	{
		private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

		private byte[] packet;
		private byte[] payload;
		private byte[] mac;
		private int sequence;

		/// <summary>
		/// A received packet: its payload and sequence number.
		/// </summary>
		internal SshPacket(byte[] payload, int sequence)
		{
			this.payload = payload;
			this.sequence = sequence;
		}

		/// <summary>
		/// Frames <paramref name="payload"/> for sending: padding brings the length to a multiple
		/// of <paramref name="blockSize"/> (at least 4 bytes of it).
		/// </summary>
		internal SshPacket(byte[] payload, int blockSize, bool randomPadding)
		{
			this.payload = payload;
			int padding = blockSize - (payload.Length + 5) % blockSize;
			if (padding < 4)
				padding += blockSize;
			packet = new byte[payload.Length + 5 + padding];
			int length = packet.Length - 4;
			packet[0] = (byte)(length >> 24);
			packet[1] = (byte)(length >> 16);
			packet[2] = (byte)(length >> 8);
			packet[3] = (byte)length;
			packet[4] = (byte)padding;
			Buffer.BlockCopy(payload, 0, packet, 5, payload.Length);
			if (randomPadding)
			{
				byte[] pad = new byte[padding];
				lock (random)
					random.GetBytes(pad);
				Buffer.BlockCopy(pad, 0, packet, 5 + payload.Length, padding);
			}
		}

		/// <summary>
		/// The message: message number and fields.
		/// </summary>
		internal byte[] GetData()
		{
			return payload;
		}

		internal int Sequence
		{
			get { return sequence; }
		}

		/// <summary>
		/// Length of the framed packet without the MAC.
		/// </summary>
		internal int Length
		{
			get { return packet != null ? packet.Length : payload.Length; }
		}

		internal byte[] GetMac()
		{
			return mac;
		}

		/// <summary>
		/// Computes the MAC over the sequence number and the unencrypted packet.
		/// </summary>
		internal void ComputeMac(Crypto.HashAlgorithmBase algorithm, int sequenceNumber)
		{
			sequence = sequenceNumber;
			mac = algorithm.ComputeHash(MacInput(sequenceNumber, packet, 0, packet.Length));
		}

		internal static byte[] MacInput(int sequenceNumber, byte[] data, int offset, int length)
		{
			byte[] input = new byte[length + 4];
			input[0] = (byte)(sequenceNumber >> 24);
			input[1] = (byte)(sequenceNumber >> 16);
			input[2] = (byte)(sequenceNumber >> 8);
			input[3] = (byte)sequenceNumber;
			Buffer.BlockCopy(data, offset, input, 4, length);
			return input;
		}

		/// <summary>
		/// The bytes that go on the wire: the packet, encrypted when a cipher is given, then the
		/// MAC.
		/// </summary>
		internal byte[] Encrypt(BlockTransformBase cipher)
		{
			int macLength = mac == null ? 0 : mac.Length;
			byte[] data = new byte[packet.Length + macLength];
			if (cipher != null)
				cipher.EncryptBlock(packet, 0, packet.Length, data, 0);
			else
				Buffer.BlockCopy(packet, 0, data, 0, packet.Length);
			if (mac != null)
				Buffer.BlockCopy(mac, 0, data, packet.Length, macLength);
			return data;
		}

		public void Dispose()
		{
			packet = null;
		}
	}
}
