/*
 * Adds SSH2 decoding to the base reader: big integers read from a length-prefixed string or from a
 * bit count, and one-byte packet types.
 */
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Util;

namespace EnterpriseDT.Net.Ssh.Tallelio.SSHCV2
{
	public class SSH2DataReader : SSHDataReader
	{
		public SSH2DataReader(byte[] image)
		    : base(image)
		{
		}

		public SSH2DataReader(byte[] image, int offset, int length)
		    : base(image, offset, length)
		{
		}

		public BigInteger ReadBigIntWithBits()
		{
			int bits = ReadInt32(); //bits
			// Rounds the bit count up to whole bytes; for example, 1023 bits gives (1023+7)/8 =
			// 128 bytes.
			int bytes = (bits + 7) / 8;
			return new BigInteger(Read(bytes));
		}

		public override BigInteger ReadMPInt()
		{
			return new BigInteger(ReadString());
		}

		public PacketType ReadPacketType()
		{
			return (PacketType)ReadByte();
		}
	}
}
