/*
 * Holds byte codes, private bit flags and private type numbers as compile-time constants; the
 * compiler copies const values into the code that uses them, so changing one means recompiling its
 * users.
 */
using System.Net.Sockets;

namespace ProtocolConstants
{
	internal class ProtocolConstantsHolder
	{
		/// <summary>
		/// As bytes, these values must fit in 0 to 255: they run 1 to 20, then 101 to 105, then
		/// 200, 201 and 255, the byte maximum.
		/// </summary>
		internal const byte Code1       = 1;
		internal const byte Code2    = 2;
		internal const byte Code3      = 3;
		internal const byte Code4      = 4;
		internal const byte Code5     = 5;
		internal const byte Code6      = 6;
		internal const byte Code7  = 7;
		internal const byte Code8 = 8;
		internal const byte Code9   = 9;
		internal const byte Code10     = 10;
		internal const byte Code11   = 11;
		internal const byte Code12 = 12;
		internal const byte Code13 = 13;
		internal const byte Code14   = 14;
		internal const byte Code15 = 15;
		internal const byte Code16 = 16;
		internal const byte Code17 = 17;
		internal const byte Code18 = 18;
		internal const byte Code19 = 19;
		internal const byte Code20 = 20;
		internal const byte Code101  = 101;
		internal const byte Code102   = 102;
		internal const byte Code103  = 103;
		internal const byte Code104  = 104;
		internal const byte Code105     = 105;
		internal const byte Code200 = 200;
		internal const byte Code201 = 201;
		internal const byte Code255 = 255;

		/// <summary>
		/// Each flag is a distinct power of two, so OR-ing flags keeps their bits apart; for
		/// example, Flag02 | Flag08 gives 0xA.
		/// </summary>
		private const int Flag01   = 0x1;
		private const int Flag02   = 0x2;
		private const int Flag04  = 0x4;
		private const int Flag08  = 0x8;
		private const int Flag16  = 0x0010;
		private const int Flag32  = 0x0020;

		/// <summary>
		/// Unlike the flags these are plain sequential numbers, so Type3 has the same value as
		/// Flag01 | Flag02.
		/// </summary>
		private const int Type1 = 1;
		private const int Type2 = 2;
		private const int Type3 = 3;
	}
}
