using System;
using System.IO;
using BlockCiphers;
using Core.Listeners;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using Ssh.Packets;

/// <summary>
/// The binary packet protocol of one SSH connection: frames outgoing payloads, and takes the
/// bytes received in any chunks, decrypts them, checks their MAC, decompresses them and hands
/// each whole packet to its listener in order.
/// </summary>
internal class SshTransport
{
	private const int MaxPacketLength = 256 * 1024;

	private ISessionListener listener;
	private MemoryStream pending = new MemoryStream();
	private BlockTransformBase cipher;
	private Crypto.HashAlgorithmBase mac;
	private Ssh.Compression.ICompressor decompressor;
	private bool encryptionEnabled = true;
	private int sequence;
	// the decrypted first block of the packet being read, or null
	private byte[] head;

	internal SshTransport(ISessionListener listener)
	{
		this.listener = listener;
	}

	/// <summary>
	/// Frames a payload for sending (see SshPacket).
	/// </summary>
	internal SshPacket BuildPacket(byte[] payload, int blockSize, bool randomPadding)
	{
		return new SshPacket(payload, blockSize, randomPadding);
	}

	/// <summary>
	/// Turns the incoming cipher and MAC on or off.
	/// </summary>
	internal void SetEncryptionEnabled(bool enabled)
	{
		encryptionEnabled = enabled;
	}

	/// <summary>
	/// The cipher and MAC of the packets that follow (set when the peer's NEWKEYS arrives).
	/// </summary>
	internal void SetIncomingKeys(BlockTransformBase incomingCipher, Crypto.HashAlgorithmBase incomingMac)
	{
		cipher = incomingCipher;
		mac = incomingMac;
	}

	internal void SetDecompressor(Ssh.Compression.ICompressor incomingDecompressor)
	{
		decompressor = incomingDecompressor;
	}

	/// <summary>
	/// Takes received bytes; every packet they complete goes to the listener.
	/// </summary>
	internal void ProcessData(byte[] data, int offset, int count)
	{
		pending.Seek(0, SeekOrigin.End);
		pending.Write(data, offset, count);
		byte[] buffer = pending.GetBuffer();
		int available = (int)pending.Length;
		int used = 0;
		while (true)
		{
			BlockTransformBase inCipher = encryptionEnabled ? cipher : null;
			Crypto.HashAlgorithmBase inMac = encryptionEnabled ? mac : null;
			int blockSize = inCipher == null ? 8 : inCipher.BlockSize;
			if (head == null)
			{
				if (available - used < blockSize)
					break;
				head = new byte[blockSize];
				if (inCipher != null)
					inCipher.DecryptBlock(buffer, used, blockSize, head, 0);
				else
					Buffer.BlockCopy(buffer, used, head, 0, blockSize);
			}
			int packetLength = head[0] << 24 | head[1] << 16 | head[2] << 8 | head[3];
			if (packetLength < 5 || packetLength > MaxPacketLength || (packetLength + 4) % blockSize != 0)
				throw new SSHException("Invalid packet length " + packetLength);
			int macLength = inMac == null ? 0 : inMac.Size;
			int total = packetLength + 4;
			if (available - used < total + macLength)
				break;
			byte[] plain = new byte[total];
			Buffer.BlockCopy(head, 0, plain, 0, blockSize);
			if (inCipher != null)
				inCipher.DecryptBlock(buffer, used + blockSize, total - blockSize, plain, blockSize);
			else
				Buffer.BlockCopy(buffer, used + blockSize, plain, blockSize, total - blockSize);
			if (inMac != null)
			{
				byte[] expected = inMac.ComputeHash(SshPacket.MacInput(sequence, plain, 0, total));
				for (int i = 0; i < macLength; i++)
				{
					if (expected[i] != buffer[used + total + i])
						throw new SSHException("MAC error in packet " + sequence);
				}
			}
			used += total + macLength;
			head = null;
			int paddingLength = plain[4];
			int payloadLength = packetLength - paddingLength - 1;
			if (payloadLength < 1)
				throw new SSHException("Invalid padding length " + paddingLength);
			byte[] payload = new byte[payloadLength];
			Buffer.BlockCopy(plain, 5, payload, 0, payloadLength);
			if (decompressor != null && encryptionEnabled)
				payload = decompressor.Decompress(payload);
			SshPacket packet = new SshPacket(payload, sequence);
			sequence = sequence == int.MaxValue ? int.MinValue : sequence + 1;
			listener.OnSession(packet);
		}
		// keep the unread bytes
		byte[] rest = new byte[available - used];
		Buffer.BlockCopy(buffer, used, rest, 0, rest.Length);
		pending.SetLength(0);
		pending.Write(rest, 0, rest.Length);
	}
}
